/*
 * Install outcomes. Unknown comes first, so an unset result defaults to Unknown.
 */
namespace Wix.Win8SetupBootstrapper.Enums
{
    public enum InstallationResult
    {
        Unknown,
        Success,
        SuccessRestartRequired,
        Canceled,
        Error
    }
}
