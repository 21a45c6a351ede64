/*
 * Lists the language files beside the running assembly, offers their cultures' native names for
 * selection, keeps the chosen language in static fields, and answers text ids from that language's
 * XML, loaded on first lookup and cached until SetSelLang.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Wix.Win8SetupBootstrapper
{
    /// <summary>
    /// The setup's languages: one file Lang_&lt;code&gt;.xml beside the bootstrapper for each (like EULA_&lt;code&gt;.rtf),
    /// holding &lt;String Id="..."&gt;text&lt;/String&gt; elements.
    /// </summary>
    public static class LanguageManager
    {
        private static string _selLangCode;
        private static string _selLangFullPath;
        private static XmlDocument _selLangDocument;

        private static string LanguageFolder => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        private static string[] GetLangCodes()
        {
            // The code is the file name between "Lang_" and ".xml", so Lang_DE.xml gives DE; a
            // folder without such files gives an empty array.
            return Directory.GetFiles(LanguageFolder, "Lang_*.xml")
                .Select(file => Path.GetFileNameWithoutExtension(file).Substring("Lang_".Length)).ToArray();
        }

        public static string[] GetShortLangs()
        {
            return GetLangCodes().Select(GetShortNativeNameFromLangCode).ToArray();
        }

        public static string GetShortNativeNameFromLangCode(string langCode)
        {
            // The CultureInfo constructor throws CultureNotFoundException for a name .NET does not
            // know, so each Lang_ file must carry a valid culture name.
            return new CultureInfo(langCode).NativeName;
        }

        public static string GetLangCodeFromShortName(string shortName)
        {
            // Builds the native name of every code to find the match; an unmatched name gives an
            // empty string, not null.
            return GetLangCodes().FirstOrDefault(code => GetShortNativeNameFromLangCode(code) == shortName) ?? string.Empty;
        }

        /// <summary>
        /// The selected language; at first the user's UI language where a file holds it, else the first language.
        /// </summary>
        public static string GetSelLangCode()
        {
            // Chosen once and kept until SetSelLang: the file whose code matches the UI's
            // two-letter code ignoring case, else the first file, else that code upper-cased; UI
            // "de" with only Lang_EN.xml gives EN.
            if (_selLangCode == null)
            {
                var langCodes = GetLangCodes();
                var uiLangCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                _selLangCode = langCodes.FirstOrDefault(code => string.Equals(code, uiLangCode, System.StringComparison.OrdinalIgnoreCase))
                               ?? langCodes.FirstOrDefault() ?? uiLangCode.ToUpper();
            }
            return _selLangCode;
        }

        public static void SetSelLang(string langCode, string langFullPath)
        {
            _selLangCode = langCode;
            // An empty path counts as none, so GetSelLangFullPath builds it from the code.
            _selLangFullPath = string.IsNullOrEmpty(langFullPath) ? null : langFullPath;
            // The next ResolveText then loads the newly chosen file.
            _selLangDocument = null;
        }

        public static string GetSelLangFullPath()
        {
            return _selLangFullPath ?? Path.Combine(LanguageFolder, "Lang_" + GetSelLangCode() + ".xml");
        }

        /// <summary>
        /// The selected language's text for the id; empty where the language has none.
        /// </summary>
        public static string ResolveText(string textId)
        {
            if (_selLangDocument == null)
            {
                if (!File.Exists(GetSelLangFullPath()))
                {
                    return string.Empty;
                }
                _selLangDocument = new XmlDocument();
                _selLangDocument.Load(GetSelLangFullPath());
            }
            var node = _selLangDocument.SelectSingleNode("//String[@Id='" + textId + "']");
            return node != null ? node.InnerText : string.Empty;
        }
    }
}
