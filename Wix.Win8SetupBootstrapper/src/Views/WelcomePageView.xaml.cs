/*
 * Code-behind for the welcome page. It keeps its own view model and starts that model's checks
 * from the Loaded handler, so they run once the view is in the visual tree rather than at
 * construction.
 */
using System.Windows;
using Wix.Win8SetupBootstrapper.ViewModels;
using MahApps.Metro.Controls;
namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for WelcomePageView.xaml
    /// </summary>
    public partial class WelcomePageView : MetroContentControl
    {
        private WelcomePageViewModel viewModel;
        public WelcomePageView(RootViewModel rootViewModel)
        {
            InitializeComponent();
            viewModel = new WelcomePageViewModel(rootViewModel);
            DataContext = viewModel;

        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again if the view is re-added to the tree, and each time the checks
            // run again.
            if (viewModel != null)
            {
                viewModel.ExecuteChecks();
            }
        }
    }
}
