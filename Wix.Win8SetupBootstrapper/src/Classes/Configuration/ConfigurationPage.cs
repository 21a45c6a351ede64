/*
 * Each repeated Configuration element under the configuration page becomes one ConfigurationInfo
 * in the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    public class ConfigurationPage
    {
        [XmlElement("Configuration")]
        public List<ConfigurationInfo> ConfigurationDetails { get; set; }
    }
}
