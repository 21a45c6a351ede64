/*
 * Hosts the license page and lets the caller point its XmlDataProvider resource named Lang at the
 * selected language file, so bindings against that provider reload in the new language.
 */
using System;
using System.Windows.Data;
using MahApps.Metro.Controls;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for LicensePageView.xaml
    /// </summary>
    public partial class LicensePageView : MetroContentControl
    {
        public LicensePageView(RootViewModel rootViewModel)
        {
            // Here the XAML loads before the view model is set, the reverse of the other page
            // constructors.
            InitializeComponent();
            DataContext = new LicensePageViewModel(rootViewModel);
        }

        public void UpdateLang()
        {
            try
            {
                var selLangFullPath = LanguageManager.GetSelLangFullPath();
                var staticResource = (XmlDataProvider)FindResource("Lang");
                staticResource.Source = new Uri(selLangFullPath, UriKind.Absolute);
            }
            catch (Exception ex)
            {
                // FindResource throws when Lang cannot be found, and a bad path fails the Uri;
                // both are only logged at verbose level, leaving the previous language shown.
                WixBootstrapper.Model.Engine.Log(LogLevel.Verbose, "Failed to find Lang resource");
                WixBootstrapper.Model.Engine.Log(LogLevel.Verbose, "Exception message: " + ex.Message);
            }
        }
    }
}
