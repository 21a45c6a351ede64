/*
 * Hosts the finish page, binding a FinishPageViewModel made from the shared RootViewModel before
 * its XAML content is loaded.
 */
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for FinishPageView.xaml
    /// </summary>
    public partial class FinishPageView : MetroContentControl
    {
        public FinishPageView(RootViewModel rootViewModel)
        {
            DataContext = new FinishPageViewModel(rootViewModel);
            InitializeComponent();
        }
    }
}
