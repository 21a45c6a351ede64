/*
 * Hosts the page shown after a failed uninstall, binding an UninstallFinishErrorPageViewModel made
 * from the shared RootViewModel before loading its XAML.
 */
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for UninstallFinishErrorPageView.xaml
    /// </summary>
    public partial class UninstallFinishErrorPageView : MetroContentControl
    {
        public UninstallFinishErrorPageView(RootViewModel rootViewModel)
        {
            DataContext = new UninstallFinishErrorPageViewModel(rootViewModel);
            InitializeComponent();
        }
    }
}
