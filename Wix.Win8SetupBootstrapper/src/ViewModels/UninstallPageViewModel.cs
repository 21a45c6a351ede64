/*
 * Cancel is always allowed; Next only when Burn detected the bundle installed, so NotPresent or
 * Newer blocks uninstalling.
 */
using Wix.Win8SetupBootstrapper.Enums;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class UninstallPageViewModel : PageViewModelBase
    {
        public UninstallPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            CanCancel = true;
            CanNext = rootViewModel.BurnInstallationState == BurnInstallationState.Present;
        }
    }
}
