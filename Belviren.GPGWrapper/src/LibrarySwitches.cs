/*
 * Hands a culture to the GPG wrapper by setting its resources' Culture.
 */
using System.Globalization;

namespace Belviren.GPGWrapper
{
    public class LibrarySwitches
    {
        public static void SetLibCulture(CultureInfo ci)
        {
            Properties.Resources.Culture = ci;
        }
    }
}
