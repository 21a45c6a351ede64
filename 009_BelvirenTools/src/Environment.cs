/*
 * What the tools know of the running platform: its configuration object (the one the library
 * hosts get in InitCulture).
 */
namespace Belviren.Tools
{
    public static class Environment
    {
        public static object Platform { get; set; }
    }
}
