/*
 * What the tools know of the running platform: its configuration object (the one the library
 * hosts get in InitCulture). Internal (seen by the GnuPG part, which reads it), so that parts
 * importing both System and Belviren.Tools keep Environment meaning System.Environment.
 */
namespace Belviren.Tools
{
    internal static class Environment
    {
        public static object Platform { get; set; }
    }
}
