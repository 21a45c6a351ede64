/*
 * Reads the bundle data file beside the running assembly and turns it into a BundleInfo through
 * XmlSerializer. Nothing is caught here, so a missing file or bad XML throws to the caller of
 * Load.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes
{
    public class BundleInfoLoader
    {
        public static BundleInfo Load()
        {
            var fileName = "BootstrapperApplicationData.xml";
            var pathToFile = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
            var serializer = new XmlSerializer(typeof(BundleInfo));
            BundleInfo info;
            using (var fileStream = new FileStream(pathToFile, FileMode.Open))
            using (var reader = XmlReader.Create(fileStream))
            {
                info = (BundleInfo)serializer.Deserialize(reader);
            }
            return info;
        }
    }
}
