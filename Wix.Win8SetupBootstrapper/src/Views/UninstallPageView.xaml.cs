/*
 * Code-behind for the uninstall page. It binds a new view model and, unless the bundle is detected
 * as present, hides the uninstall panel and shows the nothing-found panel instead.
 */
using System.Windows;
using Wix.Win8SetupBootstrapper.ViewModels;
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.Enums;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for UninstallPageView.xaml
    /// </summary>
    public partial class UninstallPageView : MetroContentControl
    {

        public UninstallPageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            DataContext = new UninstallPageViewModel(rootViewModel);
            // Any state other than Present, including absent or unknown, leads to the
            // nothing-found view.
            if (rootViewModel.BurnInstallationState != BurnInstallationState.Present)
            {
                UninstallStackPanel.Visibility = Visibility.Collapsed;
                NothingFoundStackPanel.Visibility = Visibility.Visible;
            }
        }
    }
}
