/*
 * Model for the uninstall finish page; adds nothing to FinishPageViewModel.
 */
namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class UninstallFinishPageViewModel : FinishPageViewModel
    {
        public UninstallFinishPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
        }
    }
}
