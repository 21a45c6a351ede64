using System;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Implements the support on services of GnuPG 2.0
    /// </summary>
    public class GnuPGWrapper20 : GnuPGWrapper
    {
        /// <summary>
        /// Implements the GnuPG 2.0 service wrapper.
        /// </summary>
        /// <param name="usePinEntry">Forces support on the use of pin-entry for passwords.</param>
        public GnuPGWrapper20(bool usePinEntry)
        {
            this.VersionUsed = new Version(2, 0, 0);
            this.UsePinEntry = usePinEntry;
        }
    }
}
