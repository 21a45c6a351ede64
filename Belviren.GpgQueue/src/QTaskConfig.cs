using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools;
using System;
using System.Collections.Generic;
using System.Text;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Stores the configuration to be used by the QTask.
    /// </summary>
    public class QTaskConfig : IQTaskConfigBase, IQTaskConfigEncryptSign, IQTaskConfigDecryptVerify
    {
        private string openPGP_executable;
        private string openPGP_HomeDir;
        private GPGWrapper.Commands openPGP_command;
        private List<string> recipients;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskConfig"/> class.
        /// </summary>
        public QTaskConfig()
        {
            this.OpenPGP_Executable = Environment.GetConfig().OpenPGP_PathToExecutable;
            this.OpenPGP_HomeDir = Environment.GetConfig().GnuPGHomeDir;
            this.ProcessTimeoutMilliseconds = Environment.GetConfig().GPGTimeout;
            this.AlwaysTrust = Environment.GetConfig().OpenPGP_AlwaysTrustKeys;

            this.EncryptWithMdc = true;

            // from config
            this.HideGnuPGVersion = Environment.GetConfig().OpenPGP_HideGnuPGHeaders;
            this.Comment = Environment.GetConfig().GnuPGComment;
        }

        #region Interface Members

        #region IQTaskConfigBase

        /// <summary>
        /// Gets or sets the path to the GnuPG executable.
        /// If not set, the GnuPG default path will be used.
        /// </summary>
        public string OpenPGP_Executable
        {
            get { return this.openPGP_executable; }
            set { this.openPGP_executable = value; }
        }

        /// <summary>
        /// Gets or sets the GnuPG home directory path, where the keyring and configuration files are stored.
        /// If it is not set, the GnuPG default path will be used.
        /// </summary>
        public string OpenPGP_HomeDir
        {
            get { return this.openPGP_HomeDir; }
            set { this.openPGP_HomeDir = value; }
        }

        /// <summary>
        /// Gets or sets the GnuPG command to use for thes task.
        /// </summary>
        public GPGWrapper.Commands OpenPGP_Command
        {
            get { return this.openPGP_command; }
            set { this.openPGP_command = value; }
        }

        /// <summary>
        /// Specifies the time in milliseconds that the wrapper class should wait for GnuPG to return.
        /// </summary>
        public int ProcessTimeoutMilliseconds { get; set; } = 15000;

        /// <summary>
        /// Expiration <see cref="DateTime"/> for the QTask to fail the subsequent action if
        /// it is already outdated on start.
        /// </summary>
        public DateTime ExpiresAt { get; set; } = DateTime.MaxValue;

        /// <summary>
        /// Same as <see cref="ExpiresAt" />, specified as <see cref="TimeSpan"/>.
        /// ExpiresIn gets/sets the <see cref=" TimeSpan"/> value for <see cref="ExpiresAt"/>.
        /// In fact, it is just an interface given as property.
        /// </summary>
        public TimeSpan ExpiresIn
        {
            get { return this.ExpiresAt.Subtract(DateTime.Now); }
            set { this.ExpiresAt = DateTime.Now.Add(value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Encoding"/> of the input data.
        /// </summary>
        public Encoding Charset { get; set; } = Encoding.UTF8;

        /// <summary>
        /// Gets the code page number of the <see cref="Charset"/>.
        /// </summary>
        public int CodePage
        {
            get
            {
                if (this.Charset == null)
                    return 0;

                return this.Charset.CodePage;
            }
        }

        #endregion

        #region IQTaskConfigEncryptCommand

        /// <summary>
        /// Gets or sets if encryption is made with MDC (Modification Detection Code).
        /// </summary>
        public bool EncryptWithMdc { get; set; } = true;

        /// <summary>
        /// Disables automatic locating of keys. This means that no key servers are queried.
        /// </summary>
        public bool NoAutoKeyLocate { get; set; } = true;

        /// <summary>
        /// Disables automatic retrieving of keys. This means that no key servers are queried.
        /// </summary>
        public bool NoAutoKeyRetrieve { get; set; } = true;

        /// <summary>
        /// Gets or sets if all public keys should be trusted. Do never use this except in test.
        /// </summary>
        public bool AlwaysTrust { get; set; } = true;

        /// <summary>
        /// Gets or sets if the input/output data should be translated into 7-bit ASCII.
        /// </summary>
        public bool AsciiArmor { get; set; } = false;

        /// <summary>
        /// Disables main gpg headers to indicate usage of gnupg.
        /// </summary>
        public bool HideGnuPGVersion { get; set; } = false;

        /// <summary>
        /// The tagline for this message
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the OpenPGP message originator.
        /// </summary>
        public string Originator { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a passphrase for accessing the keyring on GnuPG.
        /// This is used when encrypting or signing the message.
        /// </summary>
        public string Passphrase { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the real filename of the input data that is passed to GnuPG.
        /// </summary>
        public string RealFilename { get; set; } = string.Empty;

        /// <summary>
        /// Gets the (mandatory) list of recipients.
        /// </summary>
        public List<string> Recipients
        {
            get
            {
                if (this.recipients == null)
                    this.recipients = new List<string>();

                return this.recipients;
            }
            set
            {
                if (value != null)
                    this.recipients = new List<string>(value);
                else
                    this.recipients = new List<string>();
            }
        }

        #endregion
        #region IQTaskConfigDecryptVerifyCommand
        /// <summary>
        /// Gets or sets if an MDC check error should result in a
        /// success result anyway.
        /// </summary>
        public bool IgnoreMdcError { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Gets a value indicating whether the command encrypts.
        /// </summary>
        public bool IsEncryptCommand
        {
            get
            {
                return (this.OpenPGP_Command == GPGWrapper.Commands.Encrypt ||
                    this.OpenPGP_Command == Commands.EncryptFile ||
                    this.OpenPGP_Command == GPGWrapper.Commands.SignAndEncrypt ||
                    this.OpenPGP_Command == Commands.SignAndEncryptFile);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command signs.
        /// </summary>
        public bool IsSignCommand
        {
            get
            {
                return (this.OpenPGP_Command == GPGWrapper.Commands.OpaqueSign ||
                    this.OpenPGP_Command == GPGWrapper.Commands.DetachSign ||
                    this.OpenPGP_Command == GPGWrapper.Commands.SignAndEncrypt ||
                    this.OpenPGP_Command == Commands.SignAndEncryptFile);
            }
        }
    }
}
