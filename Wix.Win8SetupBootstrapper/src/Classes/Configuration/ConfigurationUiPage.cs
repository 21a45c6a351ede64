using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    /// <summary>
    /// Groups the welcome, features and configuration page settings. Each property maps one child
    /// element and stays null when that element is absent from the file.
    /// </summary>
    public class ConfigurationUiPage
    {
        [XmlElement("WelcomePage")]
        public ConfigurationWelcomePage Welcome { get; set; }

        [XmlElement("FeaturesPage")]
        public ConfigurationFeaturesPage FeaturePage { get; set; }

        [XmlElement("ConfigurationPage")]
        public ConfigurationPage ConfigurationPage { get; set; }
    }
}
