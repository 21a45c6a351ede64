/*
 * The copyright line shown in the about and info windows: the entry assembly's (else this
 * assembly's) AssemblyCopyright.
 */
using System.Reflection;

namespace Belviren.Tools
{
    public static class Copyright
    {
        public static string Info
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(Copyright).Assembly;
                var attribute = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>() ?? typeof(Copyright).Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
                return attribute == null ? string.Empty : attribute.Copyright;
            }
        }
    }
}
