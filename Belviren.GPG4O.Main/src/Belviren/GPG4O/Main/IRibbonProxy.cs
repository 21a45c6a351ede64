/*
 * Ribbon callback contract: void members run a command for the clicked control, and bool members
 * answer a state query about a control. Every member takes the ribbon control and an optional
 * ribbon UI.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Belviren.GPG4O.Main
{
	public interface IRibbonProxy
	{
		/// <summary>
		/// ribbonUi defaults to null, so a caller that holds no ribbon UI reference can leave it
		/// out.
		/// </summary>
		void OnOpenAboutDlg(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnTestTrigger(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnOptions(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnSendingRules(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnKeyManagement(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnImportLicenseFile(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnImportPublicKey(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnSaveDecryptedAttachment(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		void OnDecryptFolder(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		/// <summary>
		/// From here on, members take the same arguments but return a bool answer for the given
		/// control instead of running an action.
		/// </summary>
		bool IsRibbonVisible(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsGroupEnabled(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsActiveMode(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsGnuPGStarted(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsPublicKey(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsLicenseFile(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsExportDecryptedVisible(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);

		bool IsEncryptedFile(Microsoft.Office.Core.IRibbonControl control, Microsoft.Office.Core.IRibbonUI ribbonUi = null);
	}
}
