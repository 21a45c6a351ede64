using System;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(Wix.Win8SetupBootstrapper.WixBootstrapper))]

namespace Wix.Win8SetupBootstrapper
{
    /// <summary>
    /// The bootstrapper application Burn loads: shows the root view and runs its dispatcher until the setup ends.
    /// </summary>
    public partial class WixBootstrapper : BootstrapperApplication
    {
        private int _exitCode;

        public static IntPtr WindowHandle { get; set; }

        /// <summary>The bundle's uninstall key, set when the bundle is being uninstalled.</summary>
        public static string UninstallGuid { get; set; }

        /// <summary>The running bootstrapper application.</summary>
        public static WixBootstrapper Model { get; private set; }

        protected override void Run()
        {
            Model = this;
            Engine.Log(LogLevel.Verbose, "Launching the setup UI");
            if (Command.Action == LaunchAction.Uninstall)
            {
                UninstallGuid = Engine.StringVariables["WixBundleProviderKey"];
            }
            ShowRootView();
            Engine.Detect();
            Dispatcher.Run();
            Engine.Quit(_exitCode);
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs args)
        {
            _exitCode = args.Status;
            base.OnApplyComplete(args);
        }

        // Shows the root view; written in WixBootstrapper.View.cs, which is built with the views.
        partial void ShowRootView();
    }
}
