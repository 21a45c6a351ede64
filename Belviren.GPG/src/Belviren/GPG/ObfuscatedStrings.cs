using System.Globalization;

namespace Belviren.GPG
{
    /// <summary>
    /// Accessor of the library's hidden strings. Nothing is decoded: each id is returned as its decimal text.
    /// </summary>
    internal static class ObfuscatedStrings
    {
        internal static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
