using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.Enums;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class WelcomePageViewModel : PageViewModelBase
    {
        public WelcomePageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            CanCancel = true;
        }

        /// <summary>
        /// Lets the setup go on unless Burn found a newer version of the bundle installed.
        /// </summary>
        public void ExecuteChecks()
        {
            var newerInstalled = RootViewModel.BurnInstallationState == BurnInstallationState.Newer;
            Bootstrapper.Engine.Log(LogLevel.Standard, "Welcome page checks, newer version installed: " + newerInstalled);
            CanNext = !newerInstalled;
        }
    }
}
