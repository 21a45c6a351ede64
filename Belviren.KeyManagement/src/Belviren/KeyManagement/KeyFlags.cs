/*
 * State of the key manager's selection, from which the menus and the ribbon are enabled: kind of
 * the selected keys, how many are selected, which list they come from, whether all are enabled or
 * all disabled.
 */
using System;

namespace Belviren.KeyManagement
{
    [Flags]
    internal enum KeyFlags
    {
        None = 0,
        PublicKey = 1,
        SecretKey = 2,
        SingleSelected = 4,
        MultipleSelected = 8,
        KeyringSelected = 16,
        KeyserverSelected = 32,
        AllEnabled = 64,
        AllDisabled = 128
    }
}
