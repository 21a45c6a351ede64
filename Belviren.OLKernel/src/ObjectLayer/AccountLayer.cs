/*
 * Wraps one Outlook account in a layer. The layer either holds the Account it was built with, or,
 * when created under an accounts-collection layer, finds its Account again on each access by
 * matching a key made of SMTP address and account type. Most properties are read through GetProp.
 * SmtpAddress and CurrentUser are kept in fields after their first successful read.
 * GetEmailFromAccount uses these values: it prefers the account's SMTP address and falls back to
 * the current user's address.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel.ObjectLayer
{
    [LayerInterface(typeof(IRecipientLayer), false)]
    public class AccountLayer : OlAbstractLayer, IAccountLayer
    {
        /// <summary>
        /// Key built by BuildUniqueId; only the parent-based constructor sets it, so it stays null
        /// for layers built directly from an Account.
        /// </summary>
        private string m_UniqueId;
        private IRecipientLayer m_CurrentUser;
        private string m_smtpAddress=string.Empty;

        public AccountLayer(Account account) : base(account)
        {
        }

        /// <summary>
        /// The parent's Item must be an Outlook Accounts collection, because OlItem reads it as
        /// one.
        /// </summary>
        public AccountLayer(OlAbstractLayer parent, string uniqueId) : base(parent)
        {
            m_UniqueId = uniqueId;
        }



        protected override object OlItem
        {
            get
            {
                // Without a usable parent or a key there is nothing to search, so the layer falls
                // back to the base item.
                if (ParentLayer == null
                    || !ParentLayer.IsValidObj)
                    return base.OlItem;

                if (string.IsNullOrEmpty(UniqueId))
                {
                    return base.OlItem;
                }
                
                return OlTools.ExecSynchronized(() =>
                {
                    using (var accounts = new OlReferenceHelper<Accounts>(ParentLayer.Item))
                    {
                        // Outlook collections are indexed from 1 through Count; if two accounts
                        // share address and type, the first one found wins.
                        for (var i = 1; i <= accounts.OlObj.Count; i++)
                        {
                            using (var acc = new OlReferenceTraceHelper<Account>(accounts.OlObj[i]))
                            {
                                if (UniqueId == BuildUniqueId(acc.OlObj))
                                {
                                    return acc.ReferenceNoRelease;
                                }
                            }
                        }
                        // No account matched the key, so the base item is returned instead.
                        return base.OlItem;
                    }
                });
            }
        }

        public string UniqueId => m_UniqueId;

        public static string BuildUniqueId(Account acc)
        {
            return acc.SmtpAddress + "|" + acc.AccountType.ToString();
        }

        public OlAccountType AccountType => GetProp<OlAccountType>("AccountType");

        public string DisplayName => GetProp<string>("DisplayName");

        public string UserName => GetProp<string>("UserName");

        public string SmtpAddress
        {
            get
            {
                // Cached only once non-empty; a null or empty result is fetched again on the next
                // read.
                if (string.IsNullOrEmpty(m_smtpAddress))
                    m_smtpAddress = GetProp<string>("SmtpAddress");

                return m_smtpAddress;
                
            } 
        }


        [ExcludeFromCache]
        public IRecipientLayer CurrentUser
        {
            get
            {
                try
                {
                    // Created on first read; if construction throws, the field stays null and the
                    // next read tries again, so callers may receive null.
                    if (m_CurrentUser == null)
                        m_CurrentUser = new RecipientLayerByProperty(this, "CurrentUser");
                }
                catch
                {
                    // ignored
                }

                return m_CurrentUser;
            }
        }

        [ExcludeFromCache]
        public Store DeliveryStore => GetProp<Store>("DeliveryStore");

        public OlExchangeConnectionMode ExchangeConnectionMode => GetProp<OlExchangeConnectionMode>("ExchangeConnectionMode");

        public string ExchangeMailboxServerName => GetProp<string>("ExchangeMailboxServerName");

        public string ExchangeMailboxServerVersion => GetProp<string>("ExchangeMailboxServerVersion");


        public override void Dispose()
        {
            base.Dispose();
        }


        public string GetEmailFromAccount()
        {
            // The result is either an address that passes IsValidEmail or an empty string.
            var smtpAddress = SmtpAddress;
            if (!FensatecString.IsValidEmail(smtpAddress))
            {
                // try via the current user, sometimes the smtpAddress is not set (bad config)
                smtpAddress = CurrentUser.Address;
            }

            if (!FensatecString.IsValidEmail(smtpAddress))
            {
                smtpAddress = string.Empty;
                // The display name is passed through CryptString before it is written to the log.
                FensatecLogger.LogString("Account could not be resolved. [Name: " + FensatecString.CryptString(DisplayName, 3, '*') + ", Email: ---].", FensatecLogger.EFensatecLogType.Warn);
            }

            return smtpAddress;
        }

    }
}
