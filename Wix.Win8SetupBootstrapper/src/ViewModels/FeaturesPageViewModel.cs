/*
 * Feature selection page that shows the root's package list directly, so selections made here are
 * the same objects later read by other pages. Back, Cancel and Next are always enabled.
 */
using System.Collections.Generic;

namespace Wix.Win8SetupBootstrapper.ViewModels
{
    public class FeaturesPageViewModel : PageViewModelBase
    {

        public List<PackageItemViewModel> PackagesList { get { return RootViewModel.PackagesList; } }
        public override bool CanBack
        {
            get
            {
                return true;
            }
        }

        public override bool CanCancel
        {
            get
            {
                return true;
            }
        }

        public override bool CanNext
        {
            get
            {
                return true;
            }
        }

        public FeaturesPageViewModel(RootViewModel rootViewModel) : base(rootViewModel)
        {
        }
    }

}
