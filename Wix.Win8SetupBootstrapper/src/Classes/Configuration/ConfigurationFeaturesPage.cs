/*
 * Holds the features page settings. Each repeated Feature element becomes one FeatureDetails in
 * the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
  public sealed class ConfigurationFeaturesPage
  {
    [XmlElement("Feature")]
    public List<FeatureDetails> FeatureDetails { get; set; }
  }
}
