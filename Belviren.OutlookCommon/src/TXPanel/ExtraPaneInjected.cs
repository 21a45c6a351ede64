using System;
using System.Windows.Forms;
using Belviren.Tools;

namespace Belviren.OutlookCommon.TXPanel
{
    /// <summary>
    /// A pane put into one of Outlook's windows: a container docked at the top of the dock window,
    /// holding the pane form.
    /// </summary>
    public abstract class ExtraPaneInjected
    {
        private Panel container;

        public IntPtr HWndMain { get; private set; }

        public IntPtr Handle => container?.Handle ?? IntPtr.Zero;

        public int Height
        {
            set
            {
                if (container != null) container.Height = value;
            }
        }

        public bool SetMainHWndMainAndDpiContext(object explorerOrInspector)
        {
            HWndMain = new ParentWin32Window(explorerOrInspector).Handle;
            GupDpiHelper.SetThreadDPIContexWnd(HWndMain);
            return ExtraPane.IsValidHandle(HWndMain);
        }

        /// <summary>Puts the form into <paramref name="hWndDock"/>, above <paramref name="hWndAnchor"/>.</summary>
        protected void InjectForm(PaneForm form, IntPtr hWndDock, IntPtr hWndBody, IntPtr hWndTopDock, IntPtr hWndAnchor)
        {
            Control dock = GupWinAPI.ControlOf(hWndDock);
            if (dock == null) return;
            container = new Panel { Dock = DockStyle.Top, Height = form.GetScaledParentHeight() };
            form.SetParent(this);
            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
            container.Controls.Add(form);
            dock.Controls.Add(container);
            dock.Controls.SetChildIndex(container, dock.Controls.Count - 1);
            form.FormClosed += (s, e) => { dock.Controls.Remove(container); container.Dispose(); container = null; };
            form.Show();
        }
    }

    /// <summary>A pane shown as a custom task pane of the add-in.</summary>
    public class ExtraPaneCTP
    {
        public ExtraPaneCTP(object customTaskPane)
        {
            CustomTaskPane = customTaskPane;
        }

        public object CustomTaskPane { get; }

        public void Hide()
        {
            if (CustomTaskPane != null) ((dynamic)CustomTaskPane).Visible = false;
        }
    }

    public static class ExtraPane
    {
        public static bool IsValidHandle(IntPtr hWnd) => hWnd != IntPtr.Zero && GupWinAPI.IsWindow(hWnd);
    }
}
