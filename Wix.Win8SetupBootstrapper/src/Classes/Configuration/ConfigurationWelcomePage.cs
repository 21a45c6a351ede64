using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
  /// <summary>
  /// Welcome page settings, read from one InstallDirVariable child element as plain text.
  /// </summary>
  public class ConfigurationWelcomePage
  {
    [XmlElement("InstallDirVariable")]
    public string InstallDirVariable { get; set; }
  }
}
