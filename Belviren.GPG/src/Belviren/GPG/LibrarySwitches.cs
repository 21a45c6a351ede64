using System.Globalization;

namespace Belviren.GPG
{
    public class LibrarySwitches
    {
        /// <summary>
        /// Hands the culture on to the wrapper library below.
        /// </summary>
        public static void SetLibCulture(CultureInfo ci)
        {
            Belviren.GPGWrapper.LibrarySwitches.SetLibCulture(ci);
        }
    }
}
