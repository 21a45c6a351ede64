/*
 * Model for the uninstall error page SetNextPage picks; adds nothing to its base.
 */
namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class UninstallFinishErrorPageViewModel : FinishErrorPageViewModel
    {
        public UninstallFinishErrorPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
        }
    }
}
