/*
 * Writes message texts to the log and optionally shows them in message boxes, and drives Outlook
 * dialog controls through Win32 window handles. The MSG helpers always log first and display only
 * when show is true, using the short product name when no caption is given. The button and text
 * helpers locate a visible child window under a parent handle by control id and class. Clicking
 * then sends a button-down and a button-up message, while GetText reads the control's window text.
 */
using System;
using System.Windows.Forms;
using Belviren.GPG.Properties;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Belviren.Tools.Logging;

namespace Belviren.OLCryptoEngine
{
    public static partial class Tools
    {
        /// <summary>
        /// Standard Win32 mouse message ids, used to press and release the left button on a found
        /// control.
        /// </summary>
        private const uint WM_LBUTTONDOWN = 0x0201;
        private const uint WM_LBUTTONUP = 0x0202;

        public static void MSGOK(string txt, string caption = null, bool show = true)
        {
            GupLogger.LogString(txt, GupLogger.EGupLogType.Info);
            if (show) { caption = caption ?? Resources.ProductNameShort; MessageBox.Show(new ParentWin32Window(), txt, caption); }
        }

        public static void MSGERR(string txt, string caption = null, bool show = true)
        {
            GupLogger.LogString(txt, GupLogger.EGupLogType.Error);
            if (show) { caption = caption ?? Resources.ProductNameShort; MessageBox.Show(new ParentWin32Window(), txt, caption, MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        public static DialogResult MSGYESNO(string txt, string caption = null, bool show = true)
        {
            // Returned unchanged when show is false, so callers can tell that no answer was given.
            var msgResult = DialogResult.None;
            GupLogger.LogString(txt, GupLogger.EGupLogType.Error);
            if (show) { caption = caption ?? Resources.ProductNameShort; msgResult = MessageBox.Show(new ParentWin32Window(), txt, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question); }

            return msgResult;
        }

        internal static DialogResult MSGOKCANCEL(string txt, string caption = null, bool show = true)
        {
            var msgResult = DialogResult.None;
            GupLogger.LogString(txt, GupLogger.EGupLogType.Error);
            if (show) { caption = caption ?? Resources.ProductNameShort; msgResult = MessageBox.Show(new ParentWin32Window(), txt, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question); }

            return msgResult;
        }

        public static IntPtr FindOutlookChild(IntPtr parentHandle, int controlId, string className = "")
        {
            const bool visibleOnly = true;
            // A zero parent returns zero without searching; only visible children match, filtered
            // by control id and class name.
            return parentHandle == IntPtr.Zero ? IntPtr.Zero : WindowFinder.FindOutlookChild(parentHandle, string.Empty, className, string.Empty, visibleOnly, controlId);
        }

        public static bool ClickOlButton(object window, int controlId, string className = "Button")
        {
            if (null == window) { return false; }
            // The window object is wrapped to obtain its native handle, then the handle-based
            // overload does the work.
            var parentHWnd = new ParentWin32Window(window).Handle;
            return ClickOlButton(parentHWnd, controlId, className);
        }

        public static bool ClickOlButton(IntPtr parentHandle, int controlId, string className = "Button")
        {
            using (new GupAutomaticLogger())
            {
                if (parentHandle != IntPtr.Zero)
                {
                    var btnHandleOk = FindOutlookChild(parentHandle, controlId, className);
                    if (btnHandleOk != IntPtr.Zero)
                    {
                        // SendMessage is synchronous, so the control has handled both messages
                        // when this returns; wParam 1 flags the left button as held during the
                        // press.
                        GupWinAPI.SendMessage(btnHandleOk, WM_LBUTTONDOWN, new IntPtr(1), new IntPtr(1));
                        GupWinAPI.SendMessage(btnHandleOk, WM_LBUTTONUP, new IntPtr(0), new IntPtr(1));
                        return true;
                    }
                }
                // False covers both a zero parent and the absence of a matching visible child.
                return false;
            }
        }

        public static string GetText(IntPtr parentHandle, int controlId, string className = "")
        {
            if (parentHandle != IntPtr.Zero)
            {
                var hwnd = FindOutlookChild(parentHandle, controlId, className);
                if (hwnd != IntPtr.Zero)
                {
                    // Room for 256 characters plus the terminating null; longer window texts are
                    // cut to this capacity.
                    var winText = new System.Text.StringBuilder(256 + 1);
                    if (GupWinAPI.GetWindowText(hwnd, winText, winText.Capacity) > 0)
                        return winText.ToString();
                }
            }
            // An empty string covers a zero parent, a missing control and a control without text
            // alike.
            return string.Empty;
        }

    }
}
