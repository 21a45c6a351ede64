/*
 * Reads the registry export file: each k element (name = full key path) with its v elements
 * (name, value, type = RegistryValueKind number), nested k elements included.
 */
using System.Collections.Generic;
using System.Xml;

namespace Belviren.Tools.RegistryXML
{
    public class xmlReader
    {
        /// <summary>The keys of the file, each with its values.</summary>
        public List<KeyValuePair<string, List<keyValue>>> read(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            var keys = new List<KeyValuePair<string, List<keyValue>>>();
            foreach (XmlElement key in document.GetElementsByTagName(xmlRegistry.cKey))
            {
                var values = new List<keyValue>();
                foreach (XmlNode node in key.ChildNodes)
                {
                    var value = node as XmlElement;
                    if (value != null && value.Name == xmlRegistry.cValue)
                    {
                        var kv = new keyValue();
                        kv.setKeyValue(value.GetAttribute("name"), value.GetAttribute("value"), int.Parse(value.GetAttribute("type")));
                        values.Add(kv);
                    }
                }
                keys.Add(new KeyValuePair<string, List<keyValue>>(key.GetAttribute("name"), values));
            }
            return keys;
        }
    }
}
