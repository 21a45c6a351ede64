/*
 * Page ids. The names must match element names in the sequence XML, and None marks that there is
 * no neighbouring page.
 */
namespace Wix.Win8SetupBootstrapper.Enums
{
    public enum Pages
    {
        WelcomePage,
        LicensePage,
        FeaturesPage,
        ConfigurationPage,
        ProgressPage,
        FinishPage,
        FinishErrorPage,
        UninstallPage,
        UninstallFinishPage,
        UninstallFinishErrorPage,
        None
    }
}
