/*
 * Keeps one mail account's encryption and signing preferences, keyed by an email address that is
 * looked up as an Outlook account only when needed through GupAccountsHelper.FindAccountForSmtp.
 * Every method that does this lookup and keeps the result releases that COM object with
 * GupCom.ReleaseComObject in a finally block, so it is freed even on early return. Two settings
 * objects are equal when their addresses match, ignoring case. Cloning rebuilds the object from
 * the address and default key, then copies the send options across.
 */
using System;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLCryptoEngine
{
    public class AccountSettings : IEquatable<AccountSettings>, ICloneable
    {
        #region Fields and Properties
        /// <summary>
        /// Every constructor sets this to true and sets IsGnupgActive, EncryptByDefault and
        /// SignByDefault to false.
        /// </summary>
        public bool EncryptToMyself;
        public bool EncryptByDefault;
        public bool SignByDefault;
        public string DefaultKey;
        public SendOptionsProcessing.SendOptions.PgpStyle PreferredPGPStyle;
        public readonly string AccountEmailAddress;
        /// <summary>
        /// Used only when no Outlook account matches the address; it stays empty unless the
        /// three-argument constructor supplies it.
        /// </summary>
        internal readonly string _displayName;

        public bool SMimeIntegration;

        private bool _isGnupgActive;
        public bool IsGnupgActive
        {
            get => _isGnupgActive;
            set
            {
                _isGnupgActive = value;
            }
        }

        public string DisplayName
        {
            // Prefers the live account's current name and falls back to the stored one; the
            // finally block releases the looked-up account even after the return.
            get
            {
                Account account = null;
                try
                {
                    account = GetAccount();
                    if (account != null)
                    {
                        return account.DisplayName;
                    }

                    return _displayName;
                }
                finally
                {
                    GupCom.ReleaseComObject(account, false);
                }
            }
        }
        #endregion Fields and Properties


        /// <summary>
        /// The address comes from the given account, and the display name is left empty, so
        /// DisplayName relies on finding that account again later.
        /// </summary>
        public AccountSettings(Account account, string defaultKey)
        {
            AccountEmailAddress = GupAccountsHelper.GetEmailFromAccount(account);
            IsGnupgActive = EncryptByDefault = SignByDefault = false;
            EncryptToMyself = true;
            DefaultKey = defaultKey;

            _displayName = String.Empty;

        }


        public AccountSettings(string email, string defaultKey)
        {
            AccountEmailAddress = email;
            IsGnupgActive = EncryptByDefault = SignByDefault = false;
            EncryptToMyself = true;
            DefaultKey = defaultKey;
            _displayName = String.Empty;
        }

        /// <summary>
        /// The chained constructor runs first, and then the display name is replaced; a null or
        /// empty name falls back to the email address.
        /// </summary>
        public AccountSettings(string email, string defaultKey, string displayName) : this(email, defaultKey)
        {
            _displayName = String.IsNullOrEmpty(displayName) ? email : displayName;
        }

        internal Account GetAccount()
        {
            return GupAccountsHelper.FindAccountForSmtp(AccountEmailAddress);
        }

        /// <summary>
        /// Returns true only when the address still resolves to an Outlook account; the found
        /// object is released before the result is returned.
        /// </summary>
        public bool IsRealAccount()
        {
            Account account = null;
            try
            {
                account = GetAccount();
                return account != null;
            }
            finally
            {
                GupCom.ReleaseComObject(account, false);
            }
        }


        /// <summary>
        /// Converting to string yields the ToString summary, which leaves out the address and
        /// display name.
        /// </summary>
        public static implicit operator string(AccountSettings a)
        {
            return a.ToString();
        }

        public override string ToString()
        {
            return "IsGnupgActive: " + IsGnupgActive.ToString() + ", defaultKey: " + (DefaultKey ?? string.Empty) +
                   ", encryptByDefault: " + EncryptByDefault.ToString() +
                   ", signByDefault: " + SignByDefault.ToString() +
                   ", encryptToMyself: " + EncryptToMyself.ToString() +
                   ", SMimeIntegration: " + SMimeIntegration.ToString() +
                   ", ";
        }

        public object Clone()
        {
            return CloneSettings();
        }
        private AccountSettings CloneSettings()
        {
            AccountSettings newAccount;
            // Both constructors used here leave the display name empty, so a clone keeps no name
            // given through the three-argument constructor.
            if (GetAccount() != null)
            {
                newAccount = new AccountSettings(GetAccount(), DefaultKey);
            }
            else
            {
                newAccount = new AccountSettings(AccountEmailAddress, DefaultKey);
            }

            CopySendOptions(newAccount);

            return newAccount;
        }

        /// <summary>
        /// Copies every option except DefaultKey, the address and the display name, which only
        /// constructors set.
        /// </summary>
        public void CopySendOptions(AccountSettings destAccount)
        {
            destAccount.EncryptByDefault = this.EncryptByDefault;
            destAccount.EncryptToMyself = this.EncryptToMyself;
            destAccount.IsGnupgActive = this.IsGnupgActive;
            destAccount.SignByDefault = this.SignByDefault;
            destAccount.PreferredPGPStyle = this.PreferredPGPStyle;
            destAccount.SMimeIntegration = this.SMimeIntegration;
        }

        public bool Equals(AccountSettings compareSettings)
        {
            // A null argument gives false rather than throwing.
            return compareSettings != null &&
                   String.Compare(AccountEmailAddress, compareSettings.AccountEmailAddress, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
