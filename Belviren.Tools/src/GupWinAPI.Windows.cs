/*
 * The window calls of Win32 that the Outlook parts make, written over WinForms: a handle is the Handle of a
 * form or control of this process (the host's explorer and inspector windows are such forms). A control's
 * class name is its Name, its control id its Tag when that is an int.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Belviren.Tools
{
    public static partial class GupWinAPI
    {
        private const int WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, GW_HWNDNEXT = 2, GW_CHILD = 5;
        private static readonly Dictionary<string, uint> registeredMessages = new Dictionary<string, uint>();

        public static IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            Control c = ControlOf(hWnd);
            if (c == null) return IntPtr.Zero;
            if (c is IButtonControl button && (Msg == WM_LBUTTONDOWN || Msg == WM_LBUTTONUP))
            {
                if (Msg == WM_LBUTTONUP) button.PerformClick();
                return IntPtr.Zero;
            }
            Deliver(hWnd, (int)Msg, wParam, lParam);
            return IntPtr.Zero;
        }

        public static bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam) => PostMessage(hWnd, (int)Msg, wParam, lParam);

        public static int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount)
        {
            string text = GupWinApiHelper.GetWindowText(hWnd);
            if (text.Length >= nMaxCount) text = text.Substring(0, Math.Max(0, nMaxCount - 1));
            lpString.Clear().Append(text);
            return text.Length;
        }

        public static bool IsWindowVisible(IntPtr hWnd) => ControlOf(hWnd)?.Visible == true;

        public static IntPtr GetParent(IntPtr hWnd) => ControlOf(hWnd)?.Parent?.Handle ?? IntPtr.Zero;

        public static IntPtr GetWindow(IntPtr hWnd, uint uCmd)
        {
            Control c = ControlOf(hWnd);
            if (c == null) return IntPtr.Zero;
            if (uCmd == GW_CHILD) return c.Controls.Count > 0 ? c.Controls[0].Handle : IntPtr.Zero;
            if (uCmd == GW_HWNDNEXT && c.Parent != null)
            {
                int i = c.Parent.Controls.IndexOf(c) + 1;
                return i < c.Parent.Controls.Count ? c.Parent.Controls[i].Handle : IntPtr.Zero;
            }
            return IntPtr.Zero;
        }

        public static int GetWindowLong(IntPtr hWnd, int nIndex)
        {
            Control c = ControlOf(hWnd);
            return nIndex == WinApi.GWL_ID && c?.Tag is int id ? id : 0;
        }

        /// <summary>The next child of <paramref name="hWndParent"/> after <paramref name="hWndChildAfter"/> with this class and text (null matches any).</summary>
        public static IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, string lpszClass, string lpszWindow)
        {
            Control parent = ControlOf(hWndParent);
            if (parent == null) return IntPtr.Zero;
            bool started = hWndChildAfter == IntPtr.Zero;
            foreach (Control child in parent.Controls)
            {
                if (!started) { started = child.Handle == hWndChildAfter; continue; }
                if ((lpszClass == null || child.Name == lpszClass) && (lpszWindow == null || child.Text == lpszWindow)) return child.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>A message number unique to the name within this process (0xC000 upwards, as Windows hands out).</summary>
        public static uint RegisterWindowMessage(string lpString)
        {
            lock (registeredMessages)
            {
                if (!registeredMessages.TryGetValue(lpString, out uint id))
                {
                    id = (uint)(0xC000 + registeredMessages.Count);
                    registeredMessages[lpString] = id;
                }
                return id;
            }
        }
    }
}
