using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes
{
  /// <summary>
  /// One feature record read from XML attributes. Package fills PackageId and Feature fills
  /// FeatureId. Size stays a string, not a number.
  /// </summary>
  public class FeatureInfo
  {
    [XmlAttribute("Package")]
    public string PackageId { get; set; }

    [XmlAttribute("Feature")]
    public string FeatureId { get; set; }

    [XmlAttribute("Size")]
    public string Size { get; set; }

    [XmlAttribute("Title")]
    public string Title { get; set; }

    [XmlAttribute("Description")]
    public string Description { get; set; }
  }
}
