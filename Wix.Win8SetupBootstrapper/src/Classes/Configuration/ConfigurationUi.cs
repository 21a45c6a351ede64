using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    /// <summary>
    /// The UI element of the configuration. It holds its own Culture value and the Pages element
    /// with the per-page settings.
    /// </summary>
    public class ConfigurationUi
    {
        [XmlElement("Culture")]
        public string Culture { get; set; }

        [XmlElement("Pages")]
        public ConfigurationUiPage Pages { get; set; }
    }
}
