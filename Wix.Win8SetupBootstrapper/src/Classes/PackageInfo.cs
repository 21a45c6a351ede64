using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes
{
    /// <summary>
    /// One package record read from XML attributes. The Package attribute fills Id. Vital and
    /// EnableFeatureSelection stay raw strings rather than booleans, so any parsing happens in the
    /// caller.
    /// </summary>
    public class PackageInfo
    {
        [XmlAttribute("Package")]
        public string Id { get; set; }

        [XmlAttribute("Vital")]
        public string Vital { get; set; }

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("EnableFeatureSelection")]
        public string EnableFeatureSelection { get; set; }
    }
}
