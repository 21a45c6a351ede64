using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;
using gpg4oTNG.Resourcer;
using Belviren.GPG4O.Main;
using static Belviren.GPG4O.Main.Environment;
using Belviren.Tools;
using Belviren.Tools.Drawing;
using Belviren.Tools.Logging;
using MainConfig = Belviren.GPG4O.Main.Config.Config;


namespace gpg4oTNG.View.Ribbon
{
	[ComVisible(true)]
	public class Ribbon : IRibbonExtensibility
	{
		private IRibbonUI _ribbon;
		#region Constructor

		internal Ribbon()
		{
		}

		internal IRibbonUI GetRibbonUI()
		{
			return _ribbon;
		}

		#region IRibbonExtensibility Member

		public string GetCustomUI(string ribbonId)
		{
			try
			{
				#region Delete configured function elements

				var stringRibbon = GetResourceText("gpg4oTNG.Ribbon.Ribbon.xml");

				if (ribbonId != "Microsoft.Outlook.Explorer" && ribbonId != "Microsoft.Outlook.Mail.Compose")
				{
					var xmlStart = stringRibbon.IndexOf("<!--KeyManagement_StartTag-->");
					var xmlEnd = stringRibbon.IndexOf("<!--KeyManagement_EndTag-->", xmlStart) + 27;
					stringRibbon = stringRibbon.Remove(xmlStart, xmlEnd - xmlStart);
				}
				#endregion Delete configured function elements

				return stringRibbon;
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}

			return String.Empty;
		}
		private static string GetResourceText(string resourceName)
		{
			try
			{
				var asmbly = Assembly.GetExecutingAssembly();
				var manifestResourceNames = asmbly.GetManifestResourceNames();
				for (var idx = 0; idx < manifestResourceNames.Length; idx++)
				{
					if (string.Compare(resourceName, manifestResourceNames[idx], StringComparison.OrdinalIgnoreCase) == 0)
					{
						using (var resourceReader = new StreamReader(asmbly.GetManifestResourceStream(manifestResourceNames[idx])))
						{
							return resourceReader.ReadToEnd();
						}
					}
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}

			return null;
		}

		internal void InvalidateRibbon()
		{
			if (_ribbon != null)
				_ribbon.Invalidate();
		}

		#endregion

		#endregion

		#region RibbonCallback

		public void Ribbon_Load(IRibbonUI ribbonUi)
		{
			try
			{
				_ribbon = ribbonUi;
				InvalidateRibbon();
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
		}
		#endregion RibbonCallback

		#region Button Events

		public void OnTestTrigger(IRibbonControl control)
		{
			RibbonProxy.Instance.OnTestTrigger(control, GetRibbonUI());
		}
		public void OnOptions(IRibbonControl control)
		{
			RibbonProxy.Instance.OnOptions(control, GetRibbonUI());
		}
		public void OnSendingRules(IRibbonControl control)
		{
			RibbonProxy.Instance.OnSendingRules(control, GetRibbonUI());
		}
		public void OnKeyManagement(IRibbonControl control)
		{
			RibbonProxy.Instance.OnKeyManagement(control, GetRibbonUI());
		}
		public void OnDecryptFolder(IRibbonControl control)
		{
			RibbonProxy.Instance.OnDecryptFolder(control, GetRibbonUI());
		}
		private void HelpAbout(IRibbonControl control)
		{
			RibbonProxy.Instance.OnOpenAboutDlg(control, null);
		}
		public void Helpcenter_OnClick(IRibbonControl control)
		{
			switch (control.Id.ToLower())
			{
				case "ribbonhelpmanual":
LoadManual();
					break;
				case "ribbonsupportlink":
					Tools.SendMailToSupport();
					break;
				case "ribbonsaleslink":
					Tools.SendMailToSales();
					break;
				case "ribbonfaqlink":
					Process.Start(UrlConstants.UrlProductFaq((string)MainConfig.Instance.Language));
					break;
				case "ribbonlinkmainpage":
					Process.Start(UrlConstants.UrlProductMainPage((string)MainConfig.Instance.Language));
					break;
				case "ribbonshoplink":
					Process.Start(UrlConstants.UrlProductShop((string)MainConfig.Instance.Language));
					break;
				case "ribbonmanagelicenses":
					Process.Start(UrlConstants.UrlLicenseManagement((string)MainConfig.Instance.Language));
					break;
				case "ribbonhelpabout":
					HelpAbout(control);
					break;
				default:
					MessageBox.Show(control.Id + ": unknown command");
					break;
			}
		}

		private static void LoadManual()
		{
			Process.Start(UrlConstants.UrlProductManuals((string)MainConfig.Instance.Language));
		}

		public void ImportPublicKey(IRibbonControl control)
		{
			RibbonProxy.Instance.OnImportPublicKey(control, null);
		}
		public void ImportLicenseFile(IRibbonControl control)
		{
			RibbonProxy.Instance.OnImportLicenseFile(control, null);
		}
		#endregion Button Events

		#region Solve reference problem to the config object

		public string GetLabelForControl(IRibbonControl control)
		{
			try
			{
				switch (control.Id)
				{
					case "RibbonHelpManual":
						return gpg4o_rs.LabelHelpMenu;
					case "RibbonSupportLink":
					return gpg4o_rs.LabelLinkSupport;
					case "RibbonSalesLink":
					return gpg4o_rs.LabelLinkSales;
					case "RibbonFaqLink":
					return gpg4o_rs.LabelLinkFaq;
					case "RibbonLinkMainPage":
					return gpg4o_rs.LabelLinkMainPage;
					case "RibbonShopLink":
						return gpg4o_rs.LabelLinkShop;
					case "RibbonManageLicenses":
						return gpg4o_rs.LabelManageLicenses;
					case "RibbonHelpAbout":
					return gpg4o_rs.LabelHelpAbout.Replace("gpg4o",gpg4o_rs.Caption_min);
					case "RibbonHelpcenter":
					return gpg4o_rs.LabelHelpCenter.Replace("gpg4o",gpg4o_rs.Caption_min);
					case "RibbonOption":
					return gpg4o_rs.Caption_min;
					case "RibbonCryptography":
					return gpg4o_rs.LabelCryptography;
					case "RibbonHelp":
						return gpg4o_rs.LabelBasics;
					case "RibbonOpenCPT":
						return gpg4o_rs.LabelOpenCPT;
					case "RibbonOptions":
						return gpg4o_rs.LabelSettings;
					case "RibbonKeyManagement":
						return gpg4o_rs.LabelKeyManagement;
					case "RibbonImportLicenseFile":
						return gpg4o_rs.LabelImportLicense;
					case "RibbonImportPublicKey":
						return gpg4o_rs.LabelImportPublicKey;
					case "RibbonSendingRules":
						return gpg4o_rs.LabelMailRules;
					case "RibbonDecryptFolder":
						return gpg4o_rs.LabelSignVerify;
					case "RibbonSaveDecryptedAttachment":
						return gpg4o_rs.LabelSaveDecrypted;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
			return null;
		}
		/// <summary>
		/// Returns gpg4o
		/// </summary>
		/// <returns>gpg4o</returns>
		public string GetProductName(IRibbonControl control)
		{
			var productName = gpg4o_rs.Caption;
			if (GlobalAddin.StartupCompleted() && GlobalAddin.AddInInitialized == false)
				productName = gpg4o_rs.Caption_min + " (" + gpg4o_rs.OutlookRestart + ")";

			if ((bool)Config.ShowBuildInRibbon)
				productName = productName + " " + Gpg4oVersion().Revision.ToString("d");

			return productName;
		}

		public stdole.IPictureDisp GetImage(string image)
		{
			try
			{
				var size = new Size(16, 16);
				switch (image)
				{
					case "RibbonHelpManual":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Help_16x16, size);
					case "RibbonSupportLink":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_email, size);
					case "RibbonSalesLink":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_email, size);
					case "RibbonLinkMainPage":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_web, size);
					case "RibbonFaqLink":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_web, size);
					case "RibbonShopLink":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_web, size);
					case "RibbonManageLicenses":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Icon_web, size);
					case "RibbonHelpAbout":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.gpg4o_info, size);
					case "RibbonHelpcenter":
					return PictureConverter.IconToPictureDisp(gpg4o_rs.gpg4o_help_clear);
					case "RibbonOption":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.gpg4o);
					case "RibbonCryptography":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.gpg4o_key_small);
					case "RibbonHelp":
					return PictureConverter.IconToPictureDisp(gpg4o_rs.gpg4o_help);
					case "RibbonOpenCPT":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.ClipboardIcon);
					case "RibbonOptions":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.SettingsIcon);
					case "RibbonKeyManagement":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.BusinessCard);
					case "RibbonImportLicenseFile":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Glass_certificate_error);
					case "RibbonImportPublicKey":
							return PictureConverter.IconToPictureDisp(gpg4o_rs.Rating);
					case "RibbonSendingRules":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.NewDialogIcon);
					case "RibbonDecryptFolder":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Pen2);
					case "RibbonSaveDecryptedAttachment":
						return PictureConverter.IconToPictureDisp(gpg4o_rs.Savepicture);
				}
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex, true, false);
			}
			return null;
		}

		#endregion

		public bool IsRibbonVisible(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsRibbonVisible(control, null);
		}
		public bool IsGnuPGStarted(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsGnuPGStarted(control,null);
		}

		public bool IsGroupEnabled(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsGroupEnabled(control, null);
		}

		public bool IsActiveMode(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsActiveMode(control, null);
		}

		public bool IsDisabledMode(IRibbonControl control)
		{
			return !IsActiveMode(control);
		}

		public bool IsDebugMode(IRibbonControl control)
		{
#if DEBUG
			return true;
#else
			return false;
#endif
		}

		public bool IsExportDecryptedVisible(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsExportDecryptedVisible(control, null);
		}

		#region Internal Methods	

		public bool IsPublicKey(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsPublicKey(control, null);
		}

		public bool IsLicenseFile(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsLicenseFile(control, null);
		}

		public bool IsEncryptedFile(IRibbonControl control)
		{
			return RibbonProxy.Instance.IsEncryptedFile(control, null);
		}


		public void SaveDecryptedAttachment(IRibbonControl control)
		{
			RibbonProxy.Instance.OnSaveDecryptedAttachment(control, null);
		}
		#endregion Internal Methods
	}
}
