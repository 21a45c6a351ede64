/*
 * Checks file names against PGP-related extensions chosen by flag. Reload lets the generic base
 * checker reload its list, then adds four default extensions with their flags. HasFileExtension
 * asks the base class first. If that throws, it logs the failure once and falls back to a fixed
 * local comparison.
 */
using System;
using System.IO;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    public class PGPFileExtensionChecker : GupFileExtensionChecker<PGPFileExtensionChecker.EPGPFileExtension>
    {
        /// <summary>
        /// set the allowed pgp extensions
        /// </summary>
        [Flags]
        public enum EPGPFileExtension
        {
            /// <summary>
            /// Each value is a single bit so the values can be combined; AllBinaryAndAscii is 3 and
            /// All is 15.
            /// </summary>
            Binary          = 1,

            Ascii           = 2,

            Signature       = 4,

            License         = 8,

            AllBinaryAndAscii = Binary | Ascii,

            All =             Binary | Ascii | Signature | License
        }


        /// <summary>
        /// Reloads all file extensions from regstry or sets default values
        /// </summary>
        public PGPFileExtensionChecker()
        {
            this.Reload();
        }

        /// <summary>
        /// Reloads all file extensions from regstry or sets default values, if the property accessor is not set, the extensions will also be set as directly.
        /// </summary>
        public PGPFileExtensionChecker(IPropAccessor ipropAccessor, string name = "PGPFileExtensions")
            : base(ipropAccessor, name, false)
        {
            this.Reload();
        }

        public void Reload()
        {
            // The four defaults are added after base.Reload on every reload.
            base.Reload();

            this.AddExtension(".pgp",     EPGPFileExtension.Binary);
            this.AddExtension(".asc",     EPGPFileExtension.Ascii);
            this.AddExtension(".asc.sig", EPGPFileExtension.Signature);
            this.AddExtension(".key",     EPGPFileExtension.License);
        }

        /// <summary>
        /// Checks the file stream for the allowed {extension} list submitted.
        /// </summary>
        /// <returns></returns>
        public bool HasFileExtension(string filename, EPGPFileExtension extension = EPGPFileExtension.All)
        {
            try
            {
                // An exception of any type, not only a registry error, switches to the local
                // check.
                return base.HasFileExtension(filename, extension, true);
            }
            catch (Exception e)
            {
                GupLogger.LogStringOnce("Registry call failed (will use default extensions, instead): " + e.Message, GupLogger.EGupLogType.LogError, false, false);
            }

            return PGPFileExtensionHasFileExtensionLocal(filename, extension);
        }

        private bool PGPFileExtensionHasFileExtensionLocal(string filename, EPGPFileExtension extension)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }

            // ext stays null if the extraction inside the logging wrapper fails, and the method
            // then returns false.
            string ext = null;

            GupLogger.LogExpressionEX(new GupLogger.DelegateExceptionLogger(() =>
            {
                ext = Path.GetExtension(filename);
            }));

            if (ext == null)
            {
                return false;
            }

            // Each selected flag ORs its own test into result, so a name passes if any selected
            // group matches; the comparisons are exact and case-sensitive, so ".PGP" does not
            // match.
            bool result = false;

            // isAll holds only when all four bits are set, and then every branch below runs.
            bool isAll = (extension & EPGPFileExtension.All) == EPGPFileExtension.All;

            if ((extension & EPGPFileExtension.Ascii) == EPGPFileExtension.Ascii || isAll)
            {
                result |= ext.Equals(".pgp");
            }

            // .pgp and .pub
            if ((extension & EPGPFileExtension.Binary) == EPGPFileExtension.Binary || isAll)
            {
                result |= ext.Equals(".pgp") || ext.Equals(".pub");
            }

            if ((extension & EPGPFileExtension.Signature) == EPGPFileExtension.Signature || isAll)
            {
                result |= ext.Equals(".asc");
            }

            if ((extension & EPGPFileExtension.License) == EPGPFileExtension.License || isAll)
            {
                result |= ext.Equals(".key");
            }

            return result;
        }
    }
}
