/*
 * Accessor of the part's hidden strings. The strings are not decoded: each id gives back its
 * own decimal text.
 */
using System.Globalization;

internal static class StringResolver
{
    internal static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
