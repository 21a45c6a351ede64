/*
 * Runs the apply phase: constructing the page subscribes to Burn's plan, package, progress and
 * apply-complete events and starts planning at once, so creating it begins the install or
 * uninstall. A successful plan leads to Apply; a failed plan or a finished apply both go through
 * Finish, which records the result on the root view model and then moves on through the UI
 * thread's dispatcher.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.Enums;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// Plans and applies the install or uninstall, shows Burn's progress and goes on to the finish page.
    /// </summary>
    public class ProgressPageViewModel : PageViewModelBase
    {
        // HRESULT_FROM_WIN32(ERROR_INSTALL_USEREXIT): Burn's status when the user cancelled.
        private const int ErrorInstallUserExit = unchecked((int)0x80070642);
        private int _progress;
        private string _message;

        public ProgressPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
            Bootstrapper.PlanComplete += OnPlanComplete;
            Bootstrapper.ExecutePackageBegin += OnExecutePackageBegin;
            Bootstrapper.Progress += OnProgress;
            Bootstrapper.ApplyComplete += OnApplyComplete;
            // Set before planning, so from here a close request becomes a cancel flag rather than
            // a shutdown.
            rootViewModel.BurnInstallationState = BurnInstallationState.Applying;
            Bootstrapper.Engine.Plan(rootViewModel.UninstallMode ? LaunchAction.Uninstall : LaunchAction.Install);
        }

        public int Progress
        {
            get { return _progress; }
            set { _progress = value; OnPropertyChanged(nameof(Progress)); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged(nameof(Message)); }
        }

        private void OnPlanComplete(object sender, PlanCompleteEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, "Plan complete, status: " + e.Status);
            // A negative HRESULT means planning failed: Finish records it without restart and
            // Apply never runs.
            if (e.Status >= 0)
            {
                Bootstrapper.Engine.Apply(RootViewModel.Hwnd);
            }
            else
            {
                Finish(e.Status, false);
            }
        }

        private void OnExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            Message = e.PackageId;
            // Cancel reaches the engine only through these callbacks: the flag set by
            // RequestCancel during apply is answered at the next package start or progress tick.
            if (RootViewModel.CancelRequested)
            {
                e.Result = Result.Cancel;
            }
        }

        private void OnProgress(object sender, ProgressEventArgs e)
        {
            Progress = e.OverallPercentage;
            if (RootViewModel.CancelRequested)
            {
                e.Result = Result.Cancel;
            }
        }

        private void OnApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Bootstrapper.Engine.Log(LogLevel.Standard, "Apply complete, status: " + e.Status);
            Finish(e.Status, e.Restart == ApplyRestart.RestartRequired);
        }

        private void Finish(int status, bool restartRequired)
        {
            RootViewModel.BurnInstallationState = status >= 0 ? BurnInstallationState.Applied : BurnInstallationState.Failed;
            if (status >= 0)
            {
                RootViewModel.InstallationResult = restartRequired ? InstallationResult.SuccessRestartRequired : InstallationResult.Success;
            }
            else
            {
                // Only the user-exit HRESULT counts as Canceled; any other failure, a plan error
                // included, is Error, which on install also shows the prerequisites block.
                RootViewModel.InstallationResult = status == ErrorInstallUserExit ? InstallationResult.Canceled : InstallationResult.Error;
            }
            // a failed install points the user at the prerequisites
            RootViewModel.ShowPrereqirementsURLBlock = RootViewModel.InstallationResult == InstallationResult.Error && !RootViewModel.UninstallMode;
            // Burn's callbacks can arrive off the UI thread, so the page switch goes through the
            // dispatcher; a pending cancel ends the setup with RequestCancel(false) instead of
            // showing a finish page.
            RootViewModel.Dispatcher.Invoke(new Action(() =>
            {
                if (RootViewModel.CancelRequested)
                {
                    RootViewModel.RequestCancel(false);
                }
                else
                {
                    RootViewModel.SetNextPage();
                }
            }));
        }
    }
}
