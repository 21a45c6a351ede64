using System.Globalization;

namespace Belviren.OLCryptoEngine
{
    /// <summary>
    /// Accessor of the engine's hidden strings. Nothing is decoded here: each id returns its key,
    /// the id's decimal text.
    /// </summary>
    internal static class StringLookup
    {
        public static string ee(int id) => id.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Accessor of the engine's encoded hidden strings; returns the id's decimal text, like
    /// <see cref="StringLookup"/>.
    /// </summary>
    internal static class EncodedStringLookup
    {
        public static string ee(int id) => id.ToString(CultureInfo.InvariantCulture);
    }
}
