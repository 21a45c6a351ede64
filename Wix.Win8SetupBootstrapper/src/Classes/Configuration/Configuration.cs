/*
 * The root of the configuration XML. XmlSerializer only accepts the file when its elements use the
 * namespace set on XmlRoot.
 */
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    [XmlRoot("BootstrapperConfig", IsNullable = false, Namespace= "http://config.example/BootstrapperConfiguration.xsd")]
    public class Configuration
    {
        [XmlElement("Culture")]
        public string Culture { get; set; }

        [XmlElement("UI")]
        public ConfigurationUi Ui { get; set; }
    }
}
