/*
 * The add-in's start class, the one the host loads: it is created with the host's application
 * object, hands the host its ribbon extensibility object, starts the add-in's library on Startup
 * and frees it on Shutdown.
 */
using Belviren.OutlookCommon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace gpg4oTNG
{
	public class ThisAddIn : IThisAddin
	{
		private gpg4oTNG.View.Ribbon.Ribbon _ribbon;

		public ThisAddIn(Application application)
		{
			Application = application;
		}

		public Application Application { get; }

		public object CustomTaskPanes => null;

		public IRibbonUI Ribbon => _ribbon?.GetRibbonUI();

		public IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			return _ribbon = new gpg4oTNG.View.Ribbon.Ribbon();
		}

		public void Startup()
		{
			Belviren.GPG4O.Main.Environment.Library.Init(new object[] { this });
		}

		public void Shutdown()
		{
			Belviren.GPG4O.Main.Environment.Library.Free();
		}
	}
}
