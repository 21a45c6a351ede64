/*
 * String helpers for HTML: converting a color to hex notation, writing numeric character
 * references for non-ASCII text, and inserting or extracting content around the body and head
 * tags.
 */
using System;
using System.Drawing;
using System.Text;
using Belviren.Tools.Extensions;

namespace Belviren.Tools
{
  public static class GupHtml
  {
    public static string HexValuesFromColor(Color col)
    {
      // Alpha is ignored; e.g. R 255, G 128, B 0 gives "#FF8000".
      return string.Format(@"#{0}{1}{2}", col.R.ToString("X2"), col.G.ToString("X2"), col.B.ToString(@"X2"));
    }

    public static string HtmlEncodeSpecialChars(string htmlCode, bool insertHexCode)
    {
      var result = new StringBuilder();
      for (int pos = 0; pos < htmlCode.Length; pos++)
      {
        char c = htmlCode[pos];
        if (c > 127)
        {
          int code = c;
          // A valid surrogate pair becomes one reference to its code point; e.g. U+1F600 gives
          // "&#128512;" or "&#x1F600;". A lone surrogate is encoded as its own value. htmlCode
          // must not be null.
          if (char.IsHighSurrogate(c) && pos + 1 < htmlCode.Length && char.IsLowSurrogate(htmlCode[pos + 1]))
            code = char.ConvertToUtf32(c, htmlCode[++pos]);
          if (!insertHexCode)
            result.Append(@"&#" + code + @";");
          else
          {
            result.Append(@"&#x" + code.ToString(@"X") + @";");
          }
        }
        else
          result.Append(c);
      }
      return result.ToString();
    }

    public static string FullHtmlEncodeText(string txtToEncode)
    {
      if (!string.IsNullOrEmpty(txtToEncode))
      {

        // < is replaced before the numeric encoding and > after it; & is left as it is. Null or
        // empty input gives an empty string.
        txtToEncode = txtToEncode.Replace(@"<", @"&lt;");
        txtToEncode = HtmlEncodeSpecialChars(txtToEncode, false);
        txtToEncode =txtToEncode.Replace(@">", @"&gt;");
        txtToEncode =txtToEncode.Replace(@"<br>", @"<br />");

        txtToEncode = txtToEncode.Replace(@"""", @"&quot;");
        return txtToEncode;

      }
      return string.Empty;
    }

    public static string InsertHtmlCodeIntoMailbody(string codeToInsert, string htmlToExtend, bool atTheEnd = false)
    {
      if (string.IsNullOrEmpty(codeToInsert))
        return htmlToExtend;

      // Without atTheEnd, the code goes right after the > that closes the opening body tag; with
      // it, the code goes right before the last </body. When there is no such tag, the HTML is
      // returned unchanged.
      int iIdx = (atTheEnd ? htmlToExtend.ToLower().LastIndexOf(@"</body") : htmlToExtend.ToLower().IndexOf(@"<body"));
      if (iIdx >= 0 && !atTheEnd)
      {
        iIdx = htmlToExtend.IndexOf(@">", iIdx, StringComparison.Ordinal);
        if (iIdx >= 0)
          iIdx++;

      }

      if (iIdx >= 0)
        htmlToExtend = htmlToExtend.Insert(iIdx, codeToInsert);

      return htmlToExtend;
    }

    public static string GetHeadContentFromHtml(string htmlBody)
    {
      string strHeader;
      if (htmlBody.ToLower().Contains(@"<head"))
        strHeader = htmlBody.Between("<head", "</head", true).Behind(@">", false).Trim();
      else
      {
        //no head-tags, only header tags
        strHeader = htmlBody.Between("<html", "</head", true).Trim();
        strHeader = strHeader.Behind(@">", false).Trim();
      }
      if (string.IsNullOrEmpty(strHeader))
        return string.Empty;
      return strHeader;
    }
  }
}
