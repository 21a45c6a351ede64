/*
 * Code-behind for the uninstall finish page; it binds a new view model before InitializeComponent,
 * so bindings find their source as soon as they are created.
 */
using System.Windows;
using Wix.Win8SetupBootstrapper.ViewModels;
using Wix.Win8SetupBootstrapper.Enums;
using MahApps.Metro.Controls;
namespace Wix.Win8SetupBootstrapper.Views
{
    /// <summary>
    /// Interaction logic for UninstallFinishPageView.xaml
    /// </summary>
    public partial class UninstallFinishPageView : MetroContentControl
    {
        public UninstallFinishPageView(RootViewModel rootViewModel)
        {
            DataContext = new UninstallFinishPageViewModel(rootViewModel);
            InitializeComponent();
        }

    }
}
