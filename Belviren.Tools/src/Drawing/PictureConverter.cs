/*
 * Converts between .NET images or icons and OLE IPictureDisp objects by calling the protected
 * static converters of AxHost. Only a derived class can reach those converters, so the class
 * derives from AxHost, and its private constructor keeps it from being instantiated. Icons are
 * first turned into bitmaps, optionally at a chosen size, and then converted like any other image.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.Tools.Drawing
{
	/// <summary>
	/// Class to import Icon/Image from resource files and convert them to Picture/IPictureDisp
	/// Class to convert Picture/IPictureDisp back to Icon/Image
	/// </summary>
	/// <seealso cref="System.Windows.Forms.AxHost"/>
	public class PictureConverter : AxHost
	{
		/// <summary>
		/// The standard constructor has been declared private. 
		/// So a new instance cannot be created and you have to use one of the static methods.
		/// </summary>
		PictureConverter() : base(string.Empty)
		{
		}

		/// <summary>
		/// Converts an Image to a Ole/COM IPictureDisp, that is Picture in Visual Basic.
		/// </summary>
		/// <param name="image">An instance of an image object to convert to IPictureDisp.</param>
		/// <returns>An object that is usually expected as type 'Picture' in Visual Basic 6.0.</returns>
		public static stdole.IPictureDisp ImageToPictureDisp(Image image)
		{
			// GetIPictureDispFromPicture returns object, so the result is cast to the stdole
			// interface.
			return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
		}

		/// <summary>
		/// Converts an Icon to a Ole/COM IPictureDisp, that is Picture in Visual Basic (VB6).
		/// </summary>
		/// <param name="icon">An instance of an image object to convert to IPictureDisp.</param>
		/// <returns>An object that is usually expected as type 'Picture' in Visual Basic 6.0</returns>
		public static stdole.IPictureDisp IconToPictureDisp(Icon icon)
		{
			// The icon becomes a Bitmap at its own current size before conversion.
			using (Bitmap bitmap = icon.ToBitmap())
			{
				return ImageToPictureDisp(bitmap);
			}
		}

		/// <summary>
		/// Converts an Icon to a Ole/COM IPictureDisp, that is Picture in Visual Basic (VB6).
		/// </summary>
		/// <param name="icon">An instance of an image object to convert to IPictureDisp.</param>
		/// <param name="size">The size to which the icon should be (down-)scaled.</param>
		/// <returns>An object that is usually expected as type 'Picture' in Visual Basic 6.0</returns>
		public static stdole.IPictureDisp IconToPictureDisp(Icon icon, Size size)
		{
			// new Icon(icon, size) selects the image in the icon closest to the requested size
			// before it becomes a bitmap. For example, asking for 16x16 from an icon that holds
			// 16x16 and 32x32 images uses the 16x16 one.
			using (Icon sizedIcon = new Icon(icon, size))
			using (Bitmap bitmap = sizedIcon.ToBitmap())
			{
				return ImageToPictureDisp(bitmap);
			}
		}

		/// <summary>
		/// Converts Ole/COM objects to Image.
		/// Usually they are handled in VB 6.0 as type 'Picture'.
		/// </summary>
		/// <param name="picture">Usually an instance of type Picture in Visual Basic 6.0</param>
		/// <returns>An image object.</returns>
		public static Image PictureDispToImage(stdole.IPictureDisp picture)
		{
			// GetPictureFromIPicture does the reverse conversion and returns the image built from
			// the OLE picture.
			return GetPictureFromIPicture(picture);
		} // PictureDispToImage()

	} // class PictureConverter
}
