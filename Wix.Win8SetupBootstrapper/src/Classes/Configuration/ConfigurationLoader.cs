/*
 * Finds Configuration.xml beside the running assembly and reads it in two ways. Load deserializes
 * a fresh Configuration on every call. GetConfigurationNode runs XPath queries against one
 * XmlDocument cached in static fields, and its namespace manager binds the prefix ns to the schema
 * namespace, so every element in a query path needs ns:.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace Wix.Win8SetupBootstrapper.Classes.Configuration
{
    internal static class ConfigurationLoader
    {
        private static XmlDocument _doc;
        private static XmlNamespaceManager _nsmgr;

        public static Configuration Load()
        {
            Configuration configuration;
            try
            {
                var pathToFile = GetConfigurationPathFileName();
                var serializer = new XmlSerializer(typeof(Configuration));
                using (var fileStream = new FileStream(pathToFile, FileMode.Open))
                using (var reader = XmlReader.Create(fileStream))
                {
                    configuration = (Configuration) serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, bad XML or a wrong root namespace, ends up
                // here. The message is shown and Load returns null, so callers must handle null.
                MessageBox.Show("Could not load configuration.xml : " + ex.Message, "Configuration load error",
                    MessageBoxButton.OK);
                configuration = null;
            }
            return configuration;
        }

        public static XmlDocument GetConfigurationXmlDocument()
        {
            if (_doc == null)
            {
                // The field is set before Load runs. If Load throws, later calls return this
                // unloaded document and do not read the file again.
                _doc = new XmlDocument();
                _doc.Load(GetConfigurationPathFileName());
            }
            return _doc;
        }

        public static XmlNode GetConfigurationNode(string xPathToNode)
        {
            if (_nsmgr == null)
            {
                _nsmgr = new XmlNamespaceManager(GetConfigurationXmlDocument().NameTable);
                _nsmgr.AddNamespace("ns", "http://config.example/BootstrapperConfiguration.xsd");
            }

            // Uses _doc directly rather than calling GetConfigurationXmlDocument. This works
            // because whenever _nsmgr is set, _doc was set while _nsmgr was created.
            return _doc.SelectSingleNode(xPathToNode, _nsmgr);
        }

        private static string GetConfigurationPathFileName()
        {
            string fileName = "Configuration.xml";
            string pathToFile =
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), fileName);
            return pathToFile;
        }
    }
}
