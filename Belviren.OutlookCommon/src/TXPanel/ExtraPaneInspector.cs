/*
 * Injects a PaneForm of type T into an inspector window. Unlike the explorer variants, it stops at
 * once when SetMainHWndMainAndDpiContext reports failure. It then requires a valid direct child
 * with control ID 103 and a valid NetUIDocking top dock before it builds the form from data and
 * hands it to InjectForm. A Win32Exception is logged and the partly built form disposed; otherwise
 * null means no injection.
 */
using Belviren.OutlookCommon.Properties;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belviren.OutlookCommon.TXPanel
{
    public class ExtraPaneInspector : ExtraPaneInjected
    {
        public ExtraPaneInspector()
        {
        }

        public T Show<T>(object insp, object data) where T : PaneForm
        {
            if (SetMainHWndMainAndDpiContext(insp))
            {
                IntPtr hWndDockWindow = WindowFinder.Find(WindowFinder.EWindow.MailInspectorCompose, HWndMain);
                IntPtr hWndTopDock = WindowFinder.Find(WindowFinder.EWindow.MailInspectorTopDock, HWndMain);
                if (ExtraPane.IsValidHandle(hWndDockWindow) && ExtraPane.IsValidHandle(hWndTopDock))
                {
                    T oPaneForm = null;
                    try
                    {
                        oPaneForm = Activator.CreateInstance(typeof(T), data) as T;
                        // Here the main window is the first argument, whereas the reading variants
                        // pass a dock window there.
                        InjectForm(oPaneForm, HWndMain, hWndDockWindow, hWndTopDock, hWndDockWindow);
                        return oPaneForm;
                    }
                    catch (Win32Exception ex)
                    {
                        Environment.LogTxPanel.LogString(Resources.ExtraPane, Resources.ExtraPaneShow, ex.ToString(), -1, GupLogger.EGupLogType.Error);
                        oPaneForm?.Dispose();
                    }
                }
            }
            return null;
        }
    }
}
