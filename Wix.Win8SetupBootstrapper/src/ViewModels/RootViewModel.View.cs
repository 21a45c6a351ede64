/*
 * View-side part of RootViewModel: a constructor that ignores its view argument, and the license
 * page's language refresh.
 */
using Wix.Win8SetupBootstrapper.Views;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public partial class RootViewModel
    {
        public RootViewModel(RootView rootView, WixBootstrapper bootstrapper) : this(bootstrapper)
        {
        }

        partial void UpdateViewLang()
        {
            (CurrentControl as LicensePageView)?.UpdateLang();
        }
    }
}
