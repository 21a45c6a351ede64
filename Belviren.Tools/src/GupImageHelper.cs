/*
 * Combines images into one bitmap placed side by side, each preceded by spacing pixels, and can
 * widen the result to a minimum width.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.Tools
{
  public static class GupImageHelper
  {
    public static Bitmap GetSingleBitmapFromImageList(List<Image> images, int spacing = 2, int minWidth = -1,
      LeftRightAlignment alignment = LeftRightAlignment.Right)
    {
      var width = 0;
      var height = 0;
      foreach (Image image in images)
      {
        height = System.Math.Max(height, image.Height);
        width += image.Width + spacing;
      }
      // E.g. two 16-pixel images with spacing 2 give width 36; minWidth 50 widens this and, with
      // right alignment, shifts the images by 14. The images must yield a nonzero size, because a
      // zero-sized Bitmap cannot be created.
      int iOffset = 0;
      if  (minWidth>-1 && width<minWidth)
      {
        if (alignment==LeftRightAlignment.Right)
          iOffset = minWidth-width;
        width = minWidth;
      }

      var result = new Bitmap(width, height);
      using (var g = Graphics.FromImage(result))
      {
        var bmpOfset = iOffset+ spacing;
        foreach (Image image in images)
        {
          g.DrawImage(image, new Rectangle(bmpOfset, 0, image.Width, image.Height));
          bmpOfset += image.Width + spacing;
        }
      }

      return result;
    }
  }
}
