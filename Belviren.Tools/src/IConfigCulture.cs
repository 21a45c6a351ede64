/*
 * The configuration that owns the UI language: it raises LanguageChanged with the new culture,
 * which every library host passes on to its library.
 */
using System;
using System.Globalization;

namespace Belviren.Tools
{
    public delegate void LanguageChangedHandler(object sender, LanguageArgs e);

    public class LanguageArgs : EventArgs
    {
        public LanguageArgs(CultureInfo cultureInfo, string language)
        {
            CultureInfo = cultureInfo;
            Language = language;
        }

        public CultureInfo CultureInfo { get; private set; }

        public string Language { get; private set; }
    }

    public interface IConfigCulture
    {
        event LanguageChangedHandler LanguageChanged;
    }
}
