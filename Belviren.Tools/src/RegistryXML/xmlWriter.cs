/*
 * Writes the registry export file: XML lines indented by the current depth.
 */
using System.IO;
using System.Security;
using System.Text;

namespace Belviren.Tools.RegistryXML
{
    public class xmlWriter
    {
        private StreamWriter writer;
        private int indent;

        public void open(string path)
        {
            writer = new StreamWriter(path, false, new UTF8Encoding(false));
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            indent = 0;
        }

        public void close()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }

        /// <summary>Changes the depth by delta (before writing when it shrinks, after when it grows).</summary>
        internal void writeLine(string text, int delta, bool newLine)
        {
            if (delta < 0)
            {
                indent += delta;
            }
            writer.Write(new string(' ', 2 * System.Math.Max(0, indent)) + text);
            if (newLine)
            {
                writer.WriteLine();
            }
            if (delta > 0)
            {
                indent += delta;
            }
        }

        internal static string escape(string text)
        {
            // line breaks as character references, so attribute values keep them when read back
            return SecurityElement.Escape(text ?? string.Empty).Replace("\r", "&#13;").Replace("\n", "&#10;");
        }
    }
}
