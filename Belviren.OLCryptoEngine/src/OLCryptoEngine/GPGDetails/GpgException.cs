using System;
using Belviren.Tools.Logging;

namespace Belviren.OLCryptoEngine.GPGDetails
{
    internal static class GpgException
    {
        /// <summary>
        /// Logs the exception of a failed gpg task; the caller reports the failure.
        /// </summary>
        public static void HandleException(Exception exception, bool showUser)
        {
            if (exception != null)
                GupLogger.LogException(exception, showUser, false);
        }
    }
}
