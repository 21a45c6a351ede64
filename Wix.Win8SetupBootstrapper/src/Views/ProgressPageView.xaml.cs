/*
 * Hosts the progress page, binding a ProgressPageViewModel made from the shared RootViewModel
 * before its XAML content is loaded.
 */
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml
    /// </summary>
    public partial class ProgressPageView : MetroContentControl
    {
        public ProgressPageView(RootViewModel rootViewModel)
        {
            DataContext = new ProgressPageViewModel(rootViewModel);
            InitializeComponent();
        }
    }
}
