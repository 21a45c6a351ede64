/*
 * Exports a registry key (values and subkeys) to XML and imports such a file back into the
 * registry. Key paths are full paths starting with the hive name (HKEY_CURRENT_USER\...).
 */
using System;
using System.Globalization;
using System.Linq;
using Belviren.Tools.Logging;
using Microsoft.Win32;

namespace Belviren.Tools.RegistryXML
{
    /// <summary>
    /// Export and import share the k and v element names, so a file written by saveAsXml is read
    /// back by loadAsXml through xmlReader.
    /// </summary>
    public class xmlRegistry
    {
        internal const string cKey = "k";
        internal const string cValue = "v";

        private static RegistryKey hive(string fullPath, out string subPath)
        {
            // Splits at the first backslash: "HKCU\Software\X" gives Registry.CurrentUser and
            // "Software\X", and a path with no backslash leaves the sub path empty. Hive names
            // match case-insensitively, and only HKCU and HKLM have short forms.
            int split = fullPath.IndexOf('\\');
            string hiveName = split < 0 ? fullPath : fullPath.Substring(0, split);
            subPath = split < 0 ? string.Empty : fullPath.Substring(split + 1);
            switch (hiveName.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
                case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
                case "HKEY_USERS": return Registry.Users;
                default: throw new ArgumentException("unknown registry hive: " + hiveName);
            }
        }

        public static bool keyExists(string fullPath)
        {
            string subPath;
            // Opened read-only and disposed at once; only whether it exists matters.
            using (RegistryKey key = hive(fullPath, out subPath).OpenSubKey(subPath, false))
            {
                return key != null;
            }
        }

        private static string toText(object value, RegistryValueKind kind)
        {
            switch (kind)
            {
                // Binary values become base64 and multi-strings are joined by line feeds; other
                // kinds, such as DWord, use the invariant culture so the number reads back the
                // same on any locale.
                case RegistryValueKind.Binary: return Convert.ToBase64String((byte[])value);
                case RegistryValueKind.MultiString: return string.Join("\n", (string[])value);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object fromText(string text, RegistryValueKind kind)
        {
            switch (kind)
            {
                case RegistryValueKind.Binary: return Convert.FromBase64String(text);
                // An empty text means an empty array, since Split would otherwise give one empty
                // string.
                case RegistryValueKind.MultiString: return text.Length == 0 ? new string[0] : text.Split('\n');
                case RegistryValueKind.DWord: return int.Parse(text, CultureInfo.InvariantCulture);
                case RegistryValueKind.QWord: return long.Parse(text, CultureInfo.InvariantCulture);
                default: return text;
            }
        }

        /// <summary>
        /// Writes the key as a k element: its values whose name contains filter (all when empty)
        /// and, unless skipSubKeys is set, its subkeys.
        /// </summary>
        public void saveAsXml(xmlWriter w, bool skipSubKeys, string fullPath, string filter)
        {
            string subPath;
            using (RegistryKey key = hive(fullPath, out subPath).OpenSubKey(subPath, false))
            {
                // A missing key writes nothing, not even an empty element.
                if (key == null)
                {
                    return;
                }
                var element = new xmlElement(cKey);
                element.addAttribute("name", fullPath);
                // Opens the k element and goes one level deeper, so the values and nested keys are
                // indented under it.
                element.write(w, 1, false, true);
                foreach (string name in key.GetValueNames())
                {
                    // The filter is a case-insensitive substring of the value name, and it also
                    // applies to the values of every subkey.
                    if (!string.IsNullOrEmpty(filter) && name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        continue;
                    }
                    RegistryValueKind kind = key.GetValueKind(name);
                    var value = new xmlElement(cValue);
                    value.addAttribute("name", name);
                    // Expandable strings are read with their variables unexpanded, so importing
                    // restores the same text.
                    value.addAttribute("value", toText(key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), kind));
                    value.addAttribute("type", ((int)kind).ToString(CultureInfo.InvariantCulture));
                    value.write(w, 0, true, true);
                }
                if (!skipSubKeys)
                {
                    foreach (string sub in key.GetSubKeyNames())
                    {
                        // Subkeys nest inside this element and are always written with their own
                        // subkeys, so skipSubKeys only stops recursion at the top key; the reader
                        // finds k elements at any depth.
                        saveAsXml(w, false, fullPath + "\\" + sub, filter);
                    }
                }
                // Steps back one level before writing the closing tag.
                element.writeClosingTag(w, -1, false, true);
            }
        }

        /// <summary>Writes every key and value of the file into the registry; false when the file cannot be read or written.</summary>
        public bool loadAsXml(xmlReader reader, string path)
        {
            try
            {
                foreach (var key in reader.read(path))
                {
                    string subPath;
                    // Creates the key when it is missing or opens it for writing; values of the
                    // same name are overwritten, and other values are left as they are.
                    using (RegistryKey target = hive(key.Key, out subPath).CreateSubKey(subPath))
                    {
                        foreach (keyValue value in key.Value)
                        {
                            // The type attribute holds the RegistryValueKind number, cast back the
                            // same way it was written.
                            var kind = (RegistryValueKind)value.getType();
                            target.SetValue(value.getName(), fromText(value.getValue(), kind), kind);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Keys and values written before the failing one stay in the registry.
                GupLogger.LogException(ex);
                return false;
            }
        }
    }
}
