using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
  /// <summary>
  /// One Feature entry that ties an MsiPackageId attribute to a WixVariable attribute. Both are
  /// kept as strings.
  /// </summary>
  public class FeatureDetails
  {
    [XmlAttribute("MsiPackageId")]
    public string PackageId { get; set; }

    [XmlAttribute("WixVariable")]
    public string WixVariable { get; set; }
  }
}
