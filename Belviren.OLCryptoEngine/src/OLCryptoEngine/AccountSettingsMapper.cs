/*
 * Wraps an AccountSettings object so that each property write goes to that object and raises a
 * matching change event. The constructor attaches one handler to four of these events, and that
 * handler forwards each of them to SendOptionsChanged, so a listener subscribes once to hear about
 * any of the four. Settings has to be assigned before any property is used.
 */
using System;

namespace Belviren.OLCryptoEngine
{
    public class AccountSettingsMapper
    {
        /// <summary>
        /// No constructor sets this; while it is null, every property getter and setter throws
        /// NullReferenceException.
        /// </summary>
        public AccountSettings Settings;

        internal event EventHandler IsGnuPGActiveChanged;

        internal event EventHandler EncryptByDefaultChanged;
        internal event EventHandler SignByDefaultChanged;
        internal event EventHandler DefaultKeyChanged;
        internal event EventHandler SendOptionsChanged;

        public AccountSettingsMapper()
        {
            this.EncryptByDefaultChanged += check_SendOptionsChanged;
            this.SignByDefaultChanged += check_SendOptionsChanged;
            this.DefaultKeyChanged += check_SendOptionsChanged;
            this.IsGnuPGActiveChanged += check_SendOptionsChanged;
        }

        /// <summary>
        /// Passes on the sender and arguments it receives unchanged, so SendOptionsChanged
        /// listeners get the new value as sender.
        /// </summary>
        private void check_SendOptionsChanged(object sender, EventArgs e)
        {
            if (SendOptionsChanged != null)
            {
                SendOptionsChanged(sender, e);
            }
        }

        public bool IsGnuPGActive
        {
            get { return Settings.IsGnupgActive; }
            set
            {
                Settings.IsGnupgActive = value;
                // The sender is the new value, boxed, for example true, not the mapper itself.
                IsGnuPGActiveChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        public bool EncryptByDefault
        {
            get { return Settings.EncryptByDefault; }
            set
            {
                Settings.EncryptByDefault = value;
                EncryptByDefaultChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        public bool SignByDefault
        {
            get { return Settings.SignByDefault; }
            set
            {
                Settings.SignByDefault = value;
                SignByDefaultChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        public string DefaultKey
        {
            get { return Settings.DefaultKey; }
            set
            {
                Settings.DefaultKey = value;
                DefaultKeyChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        public bool EncryptToMyself
        {
            get { return Settings.EncryptToMyself; }
            set
            {
                // No event is raised here, so changing this option does not trigger
                // SendOptionsChanged.
                Settings.EncryptToMyself = value;
            }
        }
    }
}
