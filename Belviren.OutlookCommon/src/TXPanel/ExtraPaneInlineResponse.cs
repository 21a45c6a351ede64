/*
 * Injects a PaneForm of type T into the mail reading area of an explorer. It takes the main window
 * and DPI context from the explorer, then looks up the reading area's NetUIDockWindow child and
 * the NetUIDockWindow nested inside that one. When both are valid it builds the form from data and
 * passes it to the inherited InjectForm. A Win32Exception is logged and the form disposed, and
 * null is returned whenever nothing was injected.
 */
using Belviren.OutlookCommon.Properties;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.ComponentModel;
using Belviren.Tools.Logging;
using Belviren.Tools;
using System.Windows.Forms;

namespace Belviren.OutlookCommon.TXPanel
{
    public class ExtraPaneInlineResponse : ExtraPaneInjected
    {
        public ExtraPaneInlineResponse()
        {
        }

        public T Show<T>(object exp, object data) where T : PaneForm
        {
            SetMainHWndMainAndDpiContext(exp);
            IntPtr hWndDockWindow = WindowFinder.Find(WindowFinder.EWindow.MailReadingAreaFirstChild, HWndMain);
            IntPtr hWndReadingBody = WindowFinder.Find(WindowFinder.EWindow.MailReadingAreaSecondChild, HWndMain);
            if (ExtraPane.IsValidHandle(hWndDockWindow) && ExtraPane.IsValidHandle(hWndReadingBody))
            {
                T oPaneForm = null;
                try
                {
                    // Activator needs a public constructor of T that accepts data; a
                    // MissingMethodException is not caught by the handler below.
                    oPaneForm = Activator.CreateInstance(typeof(T), data) as T;
                    // Unlike ExtraPaneReading, the dock window fills both of the first two
                    // arguments and no separator is required.
                    InjectForm(oPaneForm, hWndDockWindow, hWndDockWindow, IntPtr.Zero, hWndReadingBody);
                    return oPaneForm;
                }
                catch (Win32Exception ex)
                {
                    Environment.LogTxPanel.LogString(Resources.ExtraPane, Resources.ExtraPaneShow, ex.ToString(), -1, GupLogger.EGupLogType.Error);
                    oPaneForm?.Dispose();
                }
            }

            return null;
        }
    }
}
