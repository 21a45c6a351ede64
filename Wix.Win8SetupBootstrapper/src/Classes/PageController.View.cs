/*
 * Builds the control for a setup page: each Pages value gets a new view, every one handed the same
 * root view model, and the control goes back to the caller through the ref argument.
 */
using System.Windows;
using Wix.Win8SetupBootstrapper.Enums;
using Wix.Win8SetupBootstrapper.Views;

namespace Wix.Win8SetupBootstrapper.Classes
{
    public abstract partial class PageController
    {
        partial void CreatePageView(Pages newPage, ref FrameworkElement newUiControl)
        {
            // A value with no case leaves newUiControl as the caller passed it, so a new Pages
            // member needs its own line here. Every call builds a fresh control, so a revisited
            // page gets a new view.
            switch (newPage)
            {
                case Pages.WelcomePage: newUiControl = new WelcomePageView(_rootViewModel); break;
                case Pages.UninstallPage: newUiControl = new UninstallPageView(_rootViewModel); break;
                case Pages.LicensePage: newUiControl = new LicensePageView(_rootViewModel); break;
                case Pages.FeaturesPage: newUiControl = new FeaturesPageView(_rootViewModel); break;
                case Pages.ConfigurationPage: newUiControl = new ConfigurationPageView(_rootViewModel); break;
                case Pages.ProgressPage: newUiControl = new ProgressPageView(_rootViewModel); break;
                case Pages.FinishPage: newUiControl = new FinishPageView(_rootViewModel); break;
                case Pages.UninstallFinishPage: newUiControl = new UninstallFinishPageView(_rootViewModel); break;
                case Pages.FinishErrorPage: newUiControl = new FinishErrorPageView(_rootViewModel); break;
                case Pages.UninstallFinishErrorPage: newUiControl = new UninstallFinishErrorPageView(_rootViewModel); break;
            }
        }
    }
}
