using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    /// <summary>
    /// One WixVariable element, holding its Name attribute and its Caption attribute, both as
    /// strings.
    /// </summary>
    public class VariableInfo
    {
        [XmlAttribute("Caption")]
        public string Caption { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }
    }
}
