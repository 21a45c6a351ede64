/*
 * The window calls of Win32 the panes use, written over WinForms: a handle is the Handle of a form or
 * control of this process (Control.FromHandle); positions are the controls' bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Belviren.Tools
{
    /// <summary>
    /// Emulates a few Win32 window and drawing calls. SetWindowPos and GetWindowRect set or read a
    /// control's bounds. SetViewportOrgEx, MoveToEx and LineTo keep a viewport origin and a pen
    /// position for each device context in two static dictionaries keyed by the raw HDC value.
    /// LineTo combines both to draw a black line through GDI+, using whatever earlier calls left
    /// for that HDC and (0,0) when there is none.
    /// </summary>
    public static class FensatecWinAPI
    {
        /// <summary>
        /// These bit values equal Win32's SWP_NOSIZE and SWP_NOMOVE, so callers can pass their
        /// usual flags.
        /// </summary>
        public const int SWP_NOSIZE = 1, SWP_NOMOVE = 2;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECTWINAPI
        {
            public int Left, Top, Right, Bottom;
            public int Width() => Right - Left;
            public int Height() => Bottom - Top;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd, hwndInsertAfter;
            public int x, y, cx, cy;
            public uint flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X, Y;
        }

        /// <summary>
        /// Viewport origin per HDC, written by SetViewportOrgEx and added to both ends of each
        /// LineTo.
        /// </summary>
        private static readonly Dictionary<IntPtr, Point> origins = new Dictionary<IntPtr, Point>();
        /// <summary>
        /// Current pen position per HDC, set by MoveToEx and moved to the end point by each LineTo.
        /// </summary>
        private static readonly Dictionary<IntPtr, Point> positions = new Dictionary<IntPtr, Point>();

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
        {
            Control c = GupWinAPI.ControlOf(hWnd);
            if (c == null) return false;
            // For example, flags 2 (NOMOVE) gives Size only, flags 0 gives Location and Size, and
            // flags 3 gives None, so SetBounds changes nothing.
            BoundsSpecified what = ((flags & SWP_NOMOVE) == 0 ? BoundsSpecified.Location : BoundsSpecified.None)
                                 | ((flags & SWP_NOSIZE) == 0 ? BoundsSpecified.Size : BoundsSpecified.None);
            c.SetBounds(x, y, cx, cy, what);
            return true;
        }

        /// <summary>The window's rectangle in screen coordinates.</summary>
        public static bool GetWindowRect(HandleRef hWnd, ref RECTWINAPI rect)
        {
            Control c = GupWinAPI.ControlOf(hWnd.Handle);
            if (c == null) return false;
            // A child's Bounds are relative to its parent and are converted to screen coordinates;
            // a control without a parent uses its Bounds as they are.
            Rectangle r = c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
            rect = new RECTWINAPI { Left = r.Left, Top = r.Top, Right = r.Right, Bottom = r.Bottom };
            return true;
        }

        public static bool SetViewportOrgEx(IntPtr hdc, int x, int y, ref POINT previous)
        {
            // An HDC seen for the first time reports (0,0) as the previous origin.
            origins.TryGetValue(hdc, out Point old);
            previous = new POINT { X = old.X, Y = old.Y };
            origins[hdc] = new Point(x, y);
            return true;
        }

        public static bool MoveToEx(IntPtr hdc, int x, int y, IntPtr previous)
        {
            positions[hdc] = new Point(x, y);
            return true;
        }

        public static bool LineTo(IntPtr hdc, int x, int y)
        {
            origins.TryGetValue(hdc, out Point o);
            positions.TryGetValue(hdc, out Point from);
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                // Trace: origin (10,5), MoveToEx(2,3) and LineTo(7,3) draw from (12,8) to (17,8).
                g.DrawLine(Pens.Black, from.X + o.X, from.Y + o.Y, x + o.X, y + o.Y);
            }
            // Moving the pen to the end point makes consecutive LineTo calls draw a connected
            // polyline.
            positions[hdc] = new Point(x, y);
            return true;
        }
    }
}
