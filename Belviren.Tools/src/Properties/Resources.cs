/*
 * The tools' resource strings (the trace processors' message formats). Each string member
 * returns its own name.
 */
namespace Alrivia.Properties
{
    internal static class Resources
    {
        internal static string BAYTRACE_REGISTER_TYPE
        {
            get { return nameof(BAYTRACE_REGISTER_TYPE); }
        }

        internal static string BAYTRACE_OUT_SERVER_RETURN_VALUE
        {
            get { return nameof(BAYTRACE_OUT_SERVER_RETURN_VALUE); }
        }
    }
}
