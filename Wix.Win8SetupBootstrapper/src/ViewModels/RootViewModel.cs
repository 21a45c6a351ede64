/*
 * Central state of the setup: it turns Burn's detect and plan callbacks into an installation state
 * and package choices, starts the page controller once detection completes, and routes Next and
 * Cancel. Pages read and write its shared fields, such as BurnInstallationState,
 * InstallationResult and CancelRequested, which ProgressPageViewModel sets during apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.Classes;
using Wix.Win8SetupBootstrapper.Classes.Configuration;
using Wix.Win8SetupBootstrapper.Enums;
using Wix.Win8SetupBootstrapper.Helpers;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// The main window's model: the bundle's state as Burn detects it, the page sequence and the window's buttons.
    /// </summary>
    public partial class RootViewModel : ViewModelBase
    {
        private readonly PageUiController _pageController;
        private object _currentControl;
        private Classes.Configuration.Configuration _configuration;

        internal RootViewModel(WixBootstrapper bootstrapper) : base(bootstrapper)
        {
            // Captures the dispatcher of the constructing thread so Burn's callbacks can hand work
            // back to it.
            Dispatcher = Dispatcher.CurrentDispatcher;
            InstallationMode = bootstrapper.Command.Action == LaunchAction.Uninstall ? InstallationMode.Uninstall : InstallationMode.Install;
            // One item per package in BootstrapperApplicationData.xml, each selected at first.
            PackagesList = BundleInfoLoader.Load().Packages.Select(package => new PackageItemViewModel(package.Id)).ToList();
            // DetectBegin sets Present or NotPresent; a downgrade related bundle reported after it
            // overrides that with Newer, which makes the welcome page block Next.
            bootstrapper.DetectBegin += (sender, e) =>
                BurnInstallationState = e.Installed ? BurnInstallationState.Present : BurnInstallationState.NotPresent;
            bootstrapper.DetectRelatedBundle += (sender, e) =>
            {
                if (e.Operation == RelatedOperation.Downgrade)
                {
                    BurnInstallationState = BurnInstallationState.Newer;
                }
            };
            // The first page depends on the detected state, so it is chosen only when detection
            // ends; _pageController is assigned at the end of this constructor, before that
            // handler can use it.
            bootstrapper.DetectComplete += (sender, e) => Dispatcher.Invoke(new Action(_pageController.SetFirstPage));
            bootstrapper.PlanPackageBegin += (sender, e) =>
            {
                // Packages cleared on the features page get RequestState.None so the plan skips
                // them; ids not in the list keep Burn's own request.
                if (PackagesList.Any(package => package.PackageId == e.PackageId && !package.IsSelected))
                {
                    e.State = RequestState.None;
                }
            };
            _pageController = new PageUiController(this);
        }

        public Dispatcher Dispatcher { get; private set; }

        public IntPtr Hwnd { get; set; }

        /// <summary>Configuration.xml's model, loaded when the configuration page first reads it.</summary>
        public Classes.Configuration.Configuration Configuration => _configuration ?? (_configuration = ConfigurationLoader.Load());

        public List<PackageItemViewModel> PackagesList { get; private set; }

        public InstallationMode InstallationMode { get; private set; }

        public bool UninstallMode => InstallationMode == InstallationMode.Uninstall;

        public BurnInstallationState BurnInstallationState { get; set; }

        /// <summary>
        /// True only while Applying; Finish moves the state to Applied or Failed.
        /// </summary>
        public bool IsApplying => BurnInstallationState == BurnInstallationState.Applying;

        public InstallationResult InstallationResult { get; set; }

        public bool CancelRequested { get; private set; }

        public bool ShowPrereqirementsURLBlock { get; set; }

        public object CurrentControl
        {
            get { return _currentControl; }
            set { _currentControl = value; OnPropertyChanged(nameof(CurrentControl)); }
        }

        public bool IsCloseButtonVisible { get; private set; }

        public bool IsNextButtonVisible { get; private set; }

        public bool IsLangSelectionBoxEnabled { get; private set; }

        public void ShowCloseButton() { IsCloseButtonVisible = true; OnPropertyChanged(nameof(IsCloseButtonVisible)); }

        public void HideCloseButton() { IsCloseButtonVisible = false; OnPropertyChanged(nameof(IsCloseButtonVisible)); }

        public void ShowNextButton() { IsNextButtonVisible = true; OnPropertyChanged(nameof(IsNextButtonVisible)); }

        public void HideNextButton() { IsNextButtonVisible = false; OnPropertyChanged(nameof(IsNextButtonVisible)); }

        public void EnableLangSelectionBox() { IsLangSelectionBoxEnabled = true; OnPropertyChanged(nameof(IsLangSelectionBoxEnabled)); }

        public void DisableLangSelectionBox() { IsLangSelectionBoxEnabled = false; OnPropertyChanged(nameof(IsLangSelectionBoxEnabled)); }

        /// <summary>
        /// Goes to the next page of the sequence; after the progress page to the error page when the setup failed.
        /// </summary>
        public void SetNextPage()
        {
            // A failed or canceled run leaves the normal sequence: Canceled after the progress
            // page in uninstall mode leads to UninstallFinishErrorPage.
            var nextPage = _pageController.NextPage;
            if (_pageController.CurrentPage == Pages.ProgressPage &&
                InstallationResult != InstallationResult.Success && InstallationResult != InstallationResult.SuccessRestartRequired)
            {
                nextPage = UninstallMode ? Pages.UninstallFinishErrorPage : Pages.FinishErrorPage;
            }
            _pageController.SetPage(nextPage);
        }

        /// <summary>
        /// While Burn applies, asks it to cancel at its next callback; otherwise ends the setup.
        /// </summary>
        public void RequestCancel(bool isApplying)
        {
            // ProgressPageViewModel's next package or progress callback picks up the flag, and its
            // Finish later calls back with false to end the setup.
            if (isApplying)
            {
                CancelRequested = true;
                return;
            }
            // Ends Dispatcher.Run in WixBootstrapper.Run, which then quits the engine with the
            // stored exit code.
            Dispatcher.InvokeShutdown();
        }

        public void UpdateLang()
        {
            UpdateViewLang();
        }

        // Hands the selected language to the views; written in RootViewModel.View.cs, which is built with the views.
        partial void UpdateViewLang();
    }
}
