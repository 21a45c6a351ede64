/*
 * Reads the build tag and build date an assembly carries as AssemblyMetadata("BuildTag", ...) and
 * AssemblyMetadata("BuildDate", ...); the assembly is the one that declares T.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Belviren.Tools
{
    /// <summary>
    /// Looks up AssemblyMetadata attributes by key on the assembly that declares T, taking the
    /// first value whose key matches exactly. The two public readers report through their bool
    /// result whether a value was found, and they write the ref argument only in that case. The
    /// build date must parse in the invariant culture, and RoundtripKind keeps a trailing Z as a
    /// Utc Kind.
    /// </summary>
    public static class AssemblyBuildHelper
    {
        public const string cBuildTag = "BuildTag";
        public const string cBuildDate = "BuildDate";

        private static string GetMetadata<T>(string key)
        {
            return typeof(T).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Where(a => a.Key == key).Select(a => a.Value).FirstOrDefault();
        }

        public static bool GetAssemblyBuildTagAttribute<T>(ref string buildTag)
        {
            string value = GetMetadata<T>(cBuildTag);
            if (value == null)
            {
                return false;
            }
            buildTag = value;
            return true;
        }

        public static bool GetAssemblyBuildDateAttribute<T>(ref DateTime buildDate)
        {
            DateTime value;
            // A missing attribute passes null, which TryParse rejects, so both absence and
            // unparsable text return false.
            if (!DateTime.TryParse(GetMetadata<T>(cBuildDate), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                return false;
            }
            buildDate = value;
            return true;
        }
    }
}
