/*
 * Describes one mail account and a collection of such accounts. An account exposes its Exchange
 * connection mode, server name and version, delivery store, account type, current user and name
 * and address strings. IAccountsLayer is enumerable, also exposes an Accounts property of the same
 * element type, and offers lookups by email address or store ID.
 */
using System.Collections.Generic;

namespace Belviren.OLKernel.ObjectLayer
{
    public interface IAccountLayer
    {
        Microsoft.Office.Interop.Outlook.OlExchangeConnectionMode ExchangeConnectionMode { get; }

        string ExchangeMailboxServerName { get; }

        string ExchangeMailboxServerVersion { get; }

        Microsoft.Office.Interop.Outlook.Store DeliveryStore { get; }

        Microsoft.Office.Interop.Outlook.OlAccountType AccountType { get; }

        IRecipientLayer CurrentUser { get; }

        string DisplayName { get; }

        string UserName { get; }

        string SmtpAddress { get; }

        string GetEmailFromAccount ();
    }

    public interface IAccountsLayer : IEnumerable<IAccountLayer>
    {
        [LayerInterface(typeof(IAccountsLayer), true)]
        IEnumerable<IAccountLayer> Accounts { get; }

        /// <summary>
        /// Answers with a bool for the same email key that FindAccount uses to return the account
        /// itself.
        /// </summary>
        bool HaveAccount (string emailAddress);

        IAccountLayer FindAccount (string emailAddress);

        IAccountLayer FindAccountStoreId (string storeId);
    }
}
