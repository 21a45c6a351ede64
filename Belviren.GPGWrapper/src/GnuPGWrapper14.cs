using System;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Implements the support on services of GnuPG 1.4 or GnuPG 2.0(compatible mode).
    /// </summary>
    public class GnuPGWrapper14 : GnuPGWrapper
    {
        /// <summary>
        /// Implements the GnuPG Wrapper Class for GnuPG 1.4 usage.
        /// </summary>
        public GnuPGWrapper14()
        {
            this.VersionUsed = new Version(1, 4, 0);
            this.UsePinEntry = false;
        }
    }
}
