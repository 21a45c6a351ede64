using System.Windows.Input;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// Closing page after a successful run. Back and Cancel are hidden, and Next is relabelled as
    /// close and returns the close command.
    /// </summary>
    public class FinishPageViewModel : PageViewModelBase
    {

        public FinishPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            NextButtonText = LanguageManager.ResolveText("ButtonInstallClose");
            CancelButtonVisible = false;
            BackButtonVisible = false;
        }


        public override ICommand NextCommand
        {
            get
            {
                return CloseCommand;
            }
        }

    }
}
