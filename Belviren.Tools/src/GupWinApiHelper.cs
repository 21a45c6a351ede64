/*
 * Window text, class name and relative positions over WinForms. A control's class name is its Name
 * (the host names its panes after the window classes the add-in looks for).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Belviren.Tools
{
    public static class GupWinApiHelper
    {
        public static string GetWindowText(IntPtr hWnd) => GupWinAPI.ControlOf(hWnd)?.Text ?? string.Empty;

        public static string GetClassName(IntPtr hWnd) => GupWinAPI.ControlOf(hWnd)?.Name ?? string.Empty;
    }

    public static class FensatecWinApiHelper
    {
        /// <summary>The window's rectangle in the client coordinates of <paramref name="hWndParent"/>.</summary>
        public static FensatecWinAPI.RECTWINAPI GetWindowRectRelative(IntPtr hWnd, IntPtr hWndParent)
        {
            var rect = default(FensatecWinAPI.RECTWINAPI);
            FensatecWinAPI.GetWindowRect(new System.Runtime.InteropServices.HandleRef(null, hWnd), ref rect);
            ScreenToClient(hWndParent, ref rect);
            return rect;
        }

        /// <summary>Turns a screen rectangle into client coordinates of the window.</summary>
        public static bool ScreenToClient(IntPtr hWnd, ref FensatecWinAPI.RECTWINAPI rect)
        {
            Control c = GupWinAPI.ControlOf(hWnd);
            if (c == null) return false;
            Point p = c.PointToClient(new Point(rect.Left, rect.Top));
            rect = new FensatecWinAPI.RECTWINAPI { Left = p.X, Top = p.Y, Right = p.X + rect.Width(), Bottom = p.Y + rect.Height() };
            return true;
        }
    }

    public static class WinApi
    {
        public const int GWL_ID = -12;
    }

    public static class GupDpiAPI
    {
        /// <summary>The dots per inch of the window's display (96 where there is no window).</summary>
        public static int GetDpiForWindow(IntPtr hWnd)
        {
            Control c = GupWinAPI.ControlOf(hWnd);
            if (c == null) return 96;
            using (Graphics g = c.CreateGraphics())
            {
                return (int)g.DpiX;
            }
        }
    }

    public static class GupDpiHelper
    {
        [ThreadStatic]
        private static int threadDpi;

        /// <summary>DPI the current thread works with, taken from the last window given.</summary>
        public static int ThreadDpi => threadDpi == 0 ? 96 : threadDpi;

        public static void SetThreadDPIContexWnd(IntPtr hWnd)
        {
            threadDpi = GupDpiAPI.GetDpiForWindow(hWnd);
        }
    }
}
