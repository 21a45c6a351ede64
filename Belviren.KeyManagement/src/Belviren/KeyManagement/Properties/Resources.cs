/*
 * Log texts of the key server search. The resource texts are not in the first commit: each member
 * returns its own name.
 */
namespace Belviren.KeyManagement.Properties
{
    internal static class Resources
    {
        internal static string SearchOnKeyServerLog_WorkerInitiated => nameof(SearchOnKeyServerLog_WorkerInitiated);

        internal static string SearchOnKeyServerLog_WorkerFinished => nameof(SearchOnKeyServerLog_WorkerFinished);
    }
}
