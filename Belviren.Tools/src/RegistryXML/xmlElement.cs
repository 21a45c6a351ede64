/*
 * One element of the registry export file with its attributes.
 */
using System.Collections.Generic;
using System.Text;

namespace Belviren.Tools.RegistryXML
{
    public class xmlElement
    {
        private readonly string name;
        private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

        public xmlElement(string name)
        {
            this.name = name;
        }

        public void addAttribute(string attributeName, string value)
        {
            attributes.Add(new KeyValuePair<string, string>(attributeName, value));
        }

        /// <summary>Writes the opening tag (or, with isEmpty, the whole empty element) and changes the depth by indentDelta.</summary>
        public void write(xmlWriter w, int indentDelta, bool isEmpty, bool newLine)
        {
            var sb = new StringBuilder("<").Append(name);
            foreach (var attribute in attributes)
            {
                sb.Append(' ').Append(attribute.Key).Append("=\"").Append(xmlWriter.escape(attribute.Value)).Append('"');
            }
            sb.Append(isEmpty ? "/>" : ">");
            w.writeLine(sb.ToString(), indentDelta, newLine);
        }

        public void writeClosingTag(xmlWriter w, int indentDelta, bool isEmpty, bool newLine)
        {
            if (!isEmpty)
            {
                w.writeLine("</" + name + ">", indentDelta, newLine);
            }
        }
    }
}
