/*
 * Sets up the "Kernel" library host: its init handler stores the first argument as the Outlook
 * application in OlTools and then creates the synchronization context, and two properties expose
 * named log groups.
 */
using System;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel
{
	public static class Environment
	{


    #region Library Members

    public static LibraryHost Library = new LibraryHost("Kernel")
      {
      InitHandler = delegate (object[] args)
        {
          LibraryHost.CheckArg(1, args);

          object arg0 = args[0];
          // An argument that is not an Application leaves OlTools.Application null, because the as
          // cast yields null.
          OlTools.Application = arg0 as Application;

          OlTools.CreateSynchronizationContext();
        }

      };

    public static ModuleLogger LogDataMap { get { return Library.LogGroup("DataMap"); } }
    public static ModuleLogger LogLayer { get { return Library.LogGroup("DataLayer"); } }

    #endregion
  }

}
