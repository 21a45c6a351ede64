/*
 * Forwards a culture chosen by the host to UiResources.SetCulture; instances hold no state.
 */
using System.Globalization;

namespace Belviren.KeyManagement
{
    public class LibrarySwitches
    {
        public LibrarySwitches()
        {
        }
        public static void SetLibCulture(CultureInfo ci)
        {
            UiResources.SetCulture(ci);
        }

    }
}
