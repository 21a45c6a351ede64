using System.Globalization;

namespace Belviren.GPGWrapper.Properties
{
    /// <summary>
    /// The wrapper's resource strings; each string member returns its own name (no resource file exists).
    /// </summary>
    internal class Resources
    {
        internal static CultureInfo Culture { get; set; }

        internal static string STR_PROCCESSTIMEOUT { get { return nameof(STR_PROCCESSTIMEOUT); } }

        internal static string STR_ERROR { get { return nameof(STR_ERROR); } }
    }
}
