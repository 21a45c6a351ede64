/*
 * Reads and writes INI-file values through the Win32 private-profile functions. ReadIniFileKey
 * fetches one value into a fixed 4096-character buffer. ReadIniFileSection asks the API for every
 * key name in a section, then calls ReadIniFileKey once per name and builds a dictionary with
 * upper-cased keys.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Belviren.Tools
{
    public static class PrivateProfile
    {
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnedString, int nSize, string lpFileName);

        [DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Schreibt den Wert value des Schlüssels key in den Abschnitt section der Datei iniFile.
        /// </summary>
        /// <param name="iniFile">Konfigurationsdatei</param>
        /// <param name="section">Abschnitt der Datei</param>
        /// <param name="key">Schlüssel</param>
        /// <param name="value">Wert des Schlüssels</param>
        /// <returns>true, wenn erfolgreich, ansonsten false</returns>
        public static bool WriteIniFileKey(string iniFile, string section, string key, string value)
        {
            // The API returns nonzero on success, so any positive result maps to true.
            return WritePrivateProfileString(section, key, value, iniFile) > 0;
        }

        /// <summary>
        /// Ließt den Wert des Schlüssels key aus dem Abschnitt section in der Datei iniFile aus.
        /// </summary>
        /// <param name="iniFile">Konfigurationsdatei</param>
        /// <param name="section">Abschnitt der Datei</param>
        /// <param name="key">Schlüssel</param>
        /// <returns>Wert des Schlüssels oder defaultVal, wenn der Schlüssel nicht existiert</returns>
        public static string ReadIniFileKey(string iniFile, string section, string key, string defaultVal = "")
        {
            // The string serves as the output buffer, so values longer than 4095 characters come
            // back cut off.
            string s = new string(' ', 4096);
            // For a missing key the API copies defaultVal into the buffer, so a positive count can
            // still mean the default; a zero count means both key and default were empty.
            if (GetPrivateProfileString(section, key, defaultVal, s, 4096, iniFile) > 0)
            {
                // The returned text ends at the first NUL and the rest of the buffer stays spaces,
                // so "abc\0   ..." splits with "abc" as element 0.
                var result = new List<string>(s.Split('\0'));
                if (result.Count > 0 && !String.IsNullOrEmpty(result[0])) { return result[0]; }
            }
            return defaultVal;
        }

        /// <summary>
        /// Retrieves all the keys and values for the specified section of an initialization file.
        /// </summary>
        /// <param name="iniFile">Konfigurationsdatei</param>
        /// <param name="section">Abschnitt der Datei</param>
        public static Dictionary<string, string> ReadIniFileSection(string iniFile, string section)
        {
            var resultList = new Dictionary<string, string>();

            var s = new string(' ', 32768);

            // A null key name makes the API list all key names of the section, each ended by a
            // NUL, with an extra NUL after the last.
            if (GetPrivateProfileString(section, null, null, s, 32768, iniFile) > 0)
            {
                var result = new List<string>(s.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
                // The last entry is the untouched space padding: "a\0b\0\0   " splits into "a",
                // "b" and the spaces, so dropping it leaves only the names.
                result.RemoveAt(result.Count - 1);
                foreach (var aValue in result)
                {
                    if (!String.IsNullOrEmpty(aValue))
                    {
                        var aKeyResult = ReadIniFileKey(iniFile, section, aValue, String.Empty);
                        // Keys with empty values are skipped; Add throws if two names upper-case
                        // to the same key.
                        if (!String.IsNullOrEmpty(aKeyResult)) { resultList.Add(aValue.ToUpper(), aKeyResult); }
                    }
                }
            }
            return resultList;
        }
    }
}
