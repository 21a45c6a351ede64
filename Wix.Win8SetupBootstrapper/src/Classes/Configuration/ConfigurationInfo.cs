/*
 * One Configuration entry of the configuration page. Caption, description and package ids come
 * from attributes, and each nested WixVariable element adds a VariableInfo.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    public class ConfigurationInfo
    {
        [XmlAttribute("Caption")]
        public string Caption { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Kept as the single attribute string; nothing here splits it into separate ids.
        /// </summary>
        [XmlAttribute("PackageIds")]
        public string PackageIds { get; set; }

        [XmlElement("WixVariable")]
        public List<VariableInfo> WixVariables { get; set; }
    }
}
