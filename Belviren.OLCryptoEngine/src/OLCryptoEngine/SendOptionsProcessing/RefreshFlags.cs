using System;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    /// <summary>
    /// Work the send options worker has pending.
    /// </summary>
    [Flags]
    public enum RefreshFlags
    {
        NoPendingWork = 0,
        DropRecipientResolverCache = 1,
        CheckForNewSendOptionsAndInvoke = 2
    }
}
