/*
 * Builds a small HTML notice from a product name and a text, optionally turning one phrase of the
 * text into a link. The caller sets the properties first; HtmlCode then assembles the page. The
 * page holds an h1 with the product name and a dashed box with the encoded text, styled with
 * FontName and BackColor. The constructor sets the default font and background color.
 */
using System.Drawing;

namespace Belviren.Tools
{
	public class GnuPGHtmlState
	{
		public GnuPGHtmlState()
		{
			FontName = "Arial";
			BackColor = ColorTranslator.FromHtml("#0c0c0c");
		}

		private string productName;
		public string ProductName
		{
			get { return productName; }
			set { productName = value; }
		}

		private string textToShow;
		public string TextToShow
		{
			get { return textToShow; }
			set { textToShow = value; }
		}

		private string fontName;
		public string FontName
		{
			get { return fontName; }
			set { fontName = value; }
		}

		private Color backColor;
		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		private Hyperlink textAsLink;
		public Hyperlink TextAsLink
		{
			get { return textAsLink; }
			set { textAsLink = value; }
		}

		/// <summary>
		/// In the link, Text is the phrase searched for and shown, Link goes into href, and ToolTip
		/// becomes the title attribute.
		/// </summary>
		public class Hyperlink
		{
			public string Text;
			public string Link;
			public string ToolTip;
		}

		public string HtmlCode()
		{
			// Only TextToShow passes through GupHtml.FullHtmlEncodeText. TextAsLink.Text must
			// therefore match the text as it looks after that step, and every occurrence of it
			// becomes the anchor.
			var textToInsert = GupHtml.FullHtmlEncodeText(TextToShow);

			if (TextAsLink != null)
				textToInsert = textToInsert.Replace(TextAsLink.Text,
					string.Format("<a href=\"{0}\" style=\"text-decoration:underline\" title=\"{2}\" target=\"_blank\">{1}</a>",
					TextAsLink.Link,
					TextAsLink.Text,
					TextAsLink.ToolTip));

			var res = string.Empty;

			res += @"<html><head><style> body  {font-family: " + FontName + ";}</style></head>";
			res += @"<body>";
			// The [if mso] conditional comments are read only by renderers that honour them. Those
			// renderers wrap the content in a full-width table with its own background; all others
			// ignore the markup.
			res += @"<!--[if mso]><table width=""100%"" role=""presentation"" border=""0"" cellspacing=""0"" cellpadding=""0"" bgcolor=""#d1e7fd""><tbody>  <tr><td align=""center"" valign=""top"" width=""100%"">  <![endif]-->";
			res += @"<div><h1 style=""font-size:16px"">" + ProductName + "</h1>";
			res += @"</div>";
			// BackColor is turned into the CSS background-color by GupHtml.HexValuesFromColor. The
			// text box has a fixed width of 648px.
			res += @"<div style=""border-style: dashed; border-width:1px; width:648px; padding: 10px; background-color:" + GupHtml.HexValuesFromColor(BackColor) + @"; font-size:14px"">" + textToInsert + "</div>";
			res += @"<!--[if mso]></td></tr></tbody></table>  <![endif]-->";
			res += @"</body></html>";

			return res;
		}

	}
}
