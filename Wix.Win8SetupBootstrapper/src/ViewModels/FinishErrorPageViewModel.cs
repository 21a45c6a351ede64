using System.Windows.Input;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// Closing page shown after a failed run. Its only active button is Next, which is relabelled
    /// with the localized close text and bound to the close command.
    /// </summary>
    public class FinishErrorPageViewModel : PageViewModelBase
    {

        public FinishErrorPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            NextButtonText = LanguageManager.ResolveText("ButtonInstallClose");
            CancelButtonVisible = false;
            BackButtonVisible = false;
            // Set explicitly here, whereas the normal finish page leaves it to the base default.
            CanNext = true;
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
