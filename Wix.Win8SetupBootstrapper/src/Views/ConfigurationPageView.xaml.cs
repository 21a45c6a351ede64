/*
 * Hosts the configuration page, setting a ConfigurationViewModel built from the shared
 * RootViewModel as data context before its XAML content is initialized.
 */
using MahApps.Metro.Controls;
using Wix.Win8SetupBootstrapper.ViewModels;

namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationPageView.xaml
    /// </summary>
    public partial class ConfigurationPageView : MetroContentControl
    {
        public ConfigurationPageView(RootViewModel rootViewModel)
        {
            DataContext = new ConfigurationViewModel(rootViewModel);
            InitializeComponent();
        }
    }
}
