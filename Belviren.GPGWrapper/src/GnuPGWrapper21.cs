using System;
using System.Text;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Implements the support on services of GnuPG 2.1
    /// </summary>
    public class GnuPGWrapper21 : GnuPGWrapper
    {
        /// <summary>
        /// Implements the GnuPG 2.1 and or higher service wrapper.
        /// </summary>
        /// <param name="usePinEntry">Forces support on the use of pin-entry for passwords.</param>
        public GnuPGWrapper21(bool usePinEntry)
        {
            this.VersionUsed = new Version(2, 1, 0);
            this.UsePinEntry = usePinEntry;
        }

        /// <summary>
        /// Adds a loop-back pinentry-mode for GnuPG 2.1 support
        /// </summary>
        /// <param name="commandAndParams">the command string builder</param>
        /// <param name="options">the options string builder</param>
        protected override void BuildCommand(StringBuilder commandAndParams, StringBuilder options)
        {
            base.BuildCommand(commandAndParams, options);
            if (this.PassphraseIsRequiredByCommand && !this.UsePinEntry)
                options.Append("--pinentry-mode=loopback ");
        }
    }

}
