/*
 * Run modes. Undefined comes first, so a default value of this enum is Undefined.
 */
namespace Wix.Win8SetupBootstrapper.Enums
{
    public enum InstallationMode
    {
        Undefined,
        Install,
        Uninstall,
        Repair,
        Cancel
    }
}
