/*
 * Renderer of the ribbon's tool strips. Its colour table takes the ribbon background from a
 * theme XML: <RibbonTheme><RibbonBackground>#rrggbb</RibbonBackground></RibbonTheme>.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Belviren.GUI.Ribbon
{
    public class RibbonProfessionalRenderer : ToolStripProfessionalRenderer
    {
        public RibbonProfessionalRenderer()
            : base(new RibbonProfessionalColorTable())
        {
            // Square corners; the strip is drawn flat.
            RoundedEdges = false;
        }

        /// <summary>
        /// Hides the base property and returns the same table cast to the derived type, so callers
        /// can set RibbonBackground; the cast holds because the constructor passes that type.
        /// </summary>
        public new RibbonProfessionalColorTable ColorTable => (RibbonProfessionalColorTable)base.ColorTable;
    }

    public class RibbonProfessionalColorTable : ProfessionalColorTable
    {
        public Color RibbonBackground { get; set; } = SystemColors.Control;

        /// <summary>
        /// The three gradient stops and the border all return RibbonBackground, so the strip is one
        /// flat colour with its border blended in.
        /// </summary>
        public override Color ToolStripGradientBegin => RibbonBackground;

        public override Color ToolStripGradientMiddle => RibbonBackground;

        public override Color ToolStripGradientEnd => RibbonBackground;

        public override Color ToolStripBorder => RibbonBackground;

        /// <summary>Reads the colours of a theme given as XML text.</summary>
        public void ReadThemeXmlFile(string themeXml)
        {
            var document = new XmlDocument();
            // Malformed XML makes LoadXml throw XmlException; a missing element leaves the colour
            // unchanged.
            document.LoadXml(themeXml);
            XmlNode background = document.SelectSingleNode("/RibbonTheme/RibbonBackground");
            if (background != null)
            {
                // FromHtml reads "#rrggbb" text such as "#DFE9F5"; pages already coloured keep
                // their old colour.
                RibbonBackground = ColorTranslator.FromHtml(background.InnerText.Trim());
            }
        }
    }
}
