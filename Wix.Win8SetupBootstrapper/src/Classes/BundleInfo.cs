using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes
{
    /// <summary>
    /// BootstrapperApplicationData.xml, which Burn writes beside the bootstrapper application.
    /// </summary>
    [XmlRoot("BootstrapperApplicationData", IsNullable = false, Namespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData")]
    public class BundleInfo
    {
        [XmlElement("WixPackageProperties")]
        public List<PackageInfo> Packages { get; set; }
    }
}
