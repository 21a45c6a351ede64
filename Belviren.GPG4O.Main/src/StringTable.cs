/*
 * Accessor of the add-in's coded strings. The table behind the ids is not part of the project: each
 * accessor returns its key, the id's decimal text, and decodes nothing.
 */
using System.Globalization;

internal static class StringTable
{
    public static string Get(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string jp(int id) => Get(id);

    public static string GetString(int id) => Get(id);
}
