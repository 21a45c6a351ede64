/*
 * Opens the root window; Run calls this before starting detection.
 */
using Wix.Win8SetupBootstrapper.Views;

namespace Wix.Win8SetupBootstrapper
{
    public partial class WixBootstrapper
    {
        partial void ShowRootView()
        {
            new RootView(this).Show();
        }
    }
}
