/*
 * Hosts the features page, binding a FeaturesPageViewModel made from the shared RootViewModel
 * before its XAML content is loaded.
 */
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for FeaturesPageView.xaml
    /// </summary>
    public partial class FeaturesPageView : MetroContentControl
    {
        public FeaturesPageView(RootViewModel rootViewModel)
        {
            DataContext = new FeaturesPageViewModel(rootViewModel);
            InitializeComponent();
        }
    }
}
