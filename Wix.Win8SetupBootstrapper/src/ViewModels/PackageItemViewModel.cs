namespace Wix.Win8SetupBootstrapper.ViewModels
{
    /// <summary>
    /// A package of the bundle on the features page; only selected packages are installed.
    /// </summary>
    public class PackageItemViewModel
    {
        public PackageItemViewModel(string packageId)
        {
            PackageId = packageId;
            IsSelected = true;
        }

        public string PackageId { get; private set; }

        public bool IsSelected { get; set; }
    }
}
