/*
 * Passes the key manager's "key list updated" on to the crypto engine, which recomputes the send
 * options of open mails when the keys change.
 */
using System;
using Belviren.OLCryptoEngine;

namespace Belviren.GPG4O.Main
{
    public sealed class KeyDataNotificationAdapter : IKeyDataNotification
    {
        public static readonly KeyDataNotificationAdapter Instance = new KeyDataNotificationAdapter();

        public event EventHandler KeyListChanged;

        private KeyDataNotificationAdapter()
        {
        }

        public void OnKeyListChanged(object sender, EventArgs e)
        {
            KeyListChanged?.Invoke(sender, e);
        }
    }
}
