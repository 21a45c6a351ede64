/*
 * Per-account configuration: send options looked up by account email address, an existence check
 * for an account, and an event raised when settings change.
 */
namespace Belviren.OLCryptoEngine
{
    using Belviren.OLCryptoEngine.SendOptionsProcessing;
    using System;

    public interface IConfigAccountSettings
    {
        event EventHandler AccountSettingsChanged;

        SendOptions GetAccountSendOptions(string accountEmailaddress);
        void AssertAccountExists(string accountEmailaddress, string displayName);
    }
}
