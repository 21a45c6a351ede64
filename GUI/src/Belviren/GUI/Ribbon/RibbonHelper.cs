/*
 * Style and theme of the ribbon bars: the orb style and the theme XML embedded in this assembly.
 */
using System.IO;

namespace Belviren.GUI.Ribbon
{
    public static class RibbonHelper
    {
        public static RibbonOrbStyle GetRibbonStyle()
        {
            return RibbonOrbStyle.Office_2010;
        }

        public static string GetThemeXml()
        {
            using (Stream stream = typeof(RibbonHelper).Assembly.GetManifestResourceStream("Belviren.GUI.Ribbon.RibbonTheme.xml"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
