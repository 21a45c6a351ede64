/*
 * Main installer window. It creates the root view model and, given a bootstrapper, forces the
 * native window handle into existence early so both the bootstrapper and the view model can use
 * it. It also keeps the language drop-down in step with the language manager. User actions are
 * forwarded to the view model: closing the window, switching language and opening a single
 * reusable About window.
 */
using MahApps.Metro.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Wix.Win8SetupBootstrapper.Helpers;
using Wix.Win8SetupBootstrapper.ViewModels;
using Wix.Win8SetupBootstrapper.Windows;
using LogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for RootView.xaml
    /// </summary>
    public partial class RootView : MetroWindow
    {
        private WixBootstrapper _wixBootstrapper;
        private RootViewModel _viewModel;
        private AboutWindow _aboutWindow;
        /// <summary>
        /// Filled by a property initializer, so the short language names exist before either
        /// constructor body runs.
        /// </summary>
        public string[] AppLanguages { get; set; } = LanguageManager.GetShortLangs();
        public RootView()
        {
            InitializeComponent();
            // Without a bootstrapper the view model is created with null and no window handle is
            // taken.
            DataContext = new RootViewModel(this, null);

        }

        public RootView(WixBootstrapper wixBootstrapper)
        {
            InitializeComponent();
            _wixBootstrapper = wixBootstrapper;
            _wixBootstrapper.Engine.Log(LogLevel.Error, "RootView instantiated");
            var handle = IntPtr.Zero;
            try
            {
                // EnsureHandle creates the Win32 window without showing it. The handle is stored
                // both statically on the bootstrapper class and on the view model. If this fails,
                // both keep IntPtr.Zero.
                handle = new WindowInteropHelper(this).EnsureHandle();
                WixBootstrapper.WindowHandle = handle;
            }
            catch (Exception ex)
            {
                _wixBootstrapper.Engine.Log(LogLevel.Error, "Failed to get Window handle");
                _wixBootstrapper.Engine.Log(LogLevel.Error, "Exception: " + ex.Message);
            }
            _viewModel = new RootViewModel(this, wixBootstrapper) { Hwnd = handle }; 
            DataContext = _viewModel;
            UpdateAppLanguageSelectionBox();
        }
        public RootViewModel ViewModel
        {
            get { return (RootViewModel)DataContext; }
        }


        #region handle user events
        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Passes whether an apply is running, so the view model can decide how to cancel. The
            // close event itself is not cancelled here.
            ViewModel.RequestCancel(ViewModel.IsApplying);
        }

        private void LaunchAboutWindow(object sender, RoutedEventArgs e)
        {
            // A closed WPF window cannot be shown again, so a new one is made when none exists or
            // the old one is no longer loaded; otherwise the open instance is shown again.
            if (_aboutWindow == null || !_aboutWindow.IsLoaded)
            {
                _aboutWindow = new AboutWindow()
                {
                    Owner = this
                };
            }
            try
            {
                _aboutWindow.Show();
            }
            catch (Exception ex)
            {
                _wixBootstrapper.Engine.Log(LogLevel.Error, "Failed to LaunchAboutWindow");
                _wixBootstrapper.Engine.Log(LogLevel.Error, "Exception: " + ex.ToString());
            }
        }

        private void LanguageSelectionBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            var newLang = LanguageSelectionBox.SelectedItem as string;
            // The drop-down holds short names, which are turned back into a language code before
            // the selection is stored. UpdateLang then refreshes the texts.
            LanguageManager.SetSelLang(LanguageManager.GetLangCodeFromShortName(newLang), String.Empty);
            ViewModel.UpdateLang();
        }

        public void UpdateAppLanguageSelectionBox()
        {
            LanguageSelectionBox.ItemsSource = AppLanguages;
            var sellang = LanguageManager.GetSelLangCode();
            string newLangCode = LanguageManager.GetLangCodeFromShortName(LanguageSelectionBox.SelectedItem as string);
            // The comparison ignores case and only changes the selection when the box disagrees
            // with the language manager, so the current selection is left alone when both already
            // match.
            if (sellang.ToLower() != newLangCode.ToLower())
            {
                LanguageSelectionBox.SelectedItem = LanguageManager.GetShortNativeNameFromLangCode(sellang);
            }
            var initializingMsg = LanguageManager.ResolveText("InitializingPleaseWait");
            // The title changes only when a translation for the waiting message exists, so a
            // missing text keeps the existing title.
            if (!string.IsNullOrEmpty(initializingMsg))
            {
                Title = initializingMsg;
            }
        }
        #endregion


    }
}
