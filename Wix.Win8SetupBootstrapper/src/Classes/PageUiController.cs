using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Classes
{
    public class PageUiController : PageController
    {
        private RootViewModel _rootViewModel;

        public PageUiController(RootViewModel rootViewModel) : base(rootViewModel)
        {
            _rootViewModel = rootViewModel;
        }

        /// <summary>
        /// Gets the name of the Xml Configuration Node that contains the Page Sequence.
        /// </summary>
        /// <param name="uninstallMode">Determine if uninstall mode is selected.</param>
        protected override string GetSequenceBaseNodeName(bool uninstallMode)
        {
            return uninstallMode ? "/ns:BootstrapperConfig/ns:Sequences/ns:UninstallUiSequence" : "/ns:BootstrapperConfig/ns:Sequences/ns:InstallUiSequence";
        }
    }
}
