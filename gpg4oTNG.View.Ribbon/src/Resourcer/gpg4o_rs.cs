/*
 * The add-in's resource class for the ribbon's labels and images. The first commit holds neither
 * it nor its resource file: each string member returns its own name, each icon member a blank
 * 16x16 placeholder.
 */
using System.Drawing;

namespace gpg4oTNG.Resourcer
{
	/// <summary>
	/// Each label is its member's own name, so the settings button reads LabelSettings, and
	/// GetProductName gives "Caption_min (OutlookRestart)" when startup completed but the add-in
	/// did not initialize.
	/// </summary>
	internal static class gpg4o_rs
	{
		/// <summary>
		/// Made once, on the class's first use, from a new 16x16 bitmap; each of the 16 icon
		/// members returns this same Icon instance.
		/// </summary>
		private static readonly Icon blank = Icon.FromHandle(new Bitmap(16, 16).GetHicon());

		/// <summary>
		/// The ribbon's Replace calls on LabelHelpAbout and LabelHelpCenter change nothing with
		/// these values, since neither name holds the text they search for.
		/// </summary>
		internal static string LabelHelpMenu => nameof(LabelHelpMenu);
		internal static string LabelLinkSupport => nameof(LabelLinkSupport);
		internal static string LabelLinkSales => nameof(LabelLinkSales);
		internal static string LabelLinkFaq => nameof(LabelLinkFaq);
		internal static string LabelLinkMainPage => nameof(LabelLinkMainPage);
		internal static string LabelLinkShop => nameof(LabelLinkShop);
		internal static string LabelManageLicenses => nameof(LabelManageLicenses);
		internal static string LabelHelpAbout => nameof(LabelHelpAbout);
		internal static string LabelHelpCenter => nameof(LabelHelpCenter);
		internal static string Caption => nameof(Caption);
		internal static string Caption_min => nameof(Caption_min);
		internal static string OutlookRestart => nameof(OutlookRestart);
		internal static string LabelCryptography => nameof(LabelCryptography);
		internal static string LabelBasics => nameof(LabelBasics);
		internal static string LabelOpenCPT => nameof(LabelOpenCPT);
		internal static string LabelSettings => nameof(LabelSettings);
		internal static string LabelKeyManagement => nameof(LabelKeyManagement);
		internal static string LabelImportLicense => nameof(LabelImportLicense);
		internal static string LabelImportPublicKey => nameof(LabelImportPublicKey);
		internal static string LabelMailRules => nameof(LabelMailRules);
		internal static string LabelSignVerify => nameof(LabelSignVerify);
		internal static string LabelSaveDecrypted => nameof(LabelSaveDecrypted);

		/// <summary>
		/// GetImage converts some of these with an explicit 16 by 16 size and some without; with
		/// one shared icon, every ribbon image comes from the same blank picture.
		/// </summary>
		internal static Icon Help_16x16 => blank;
		internal static Icon Icon_email => blank;
		internal static Icon Icon_web => blank;
		internal static Icon gpg4o_info => blank;
		internal static Icon gpg4o_help_clear => blank;
		internal static Icon gpg4o => blank;
		internal static Icon gpg4o_key_small => blank;
		internal static Icon gpg4o_help => blank;
		internal static Icon ClipboardIcon => blank;
		internal static Icon SettingsIcon => blank;
		internal static Icon BusinessCard => blank;
		internal static Icon Glass_certificate_error => blank;
		internal static Icon Rating => blank;
		internal static Icon NewDialogIcon => blank;
		internal static Icon Pen2 => blank;
		internal static Icon Savepicture => blank;
	}
}
