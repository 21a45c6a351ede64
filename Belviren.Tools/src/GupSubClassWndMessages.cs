/*
 * Subclasses a window (NativeWindow) and hands chosen messages to hooks first; a hook that returns
 * true swallows the message. The host's windows are forms and controls of this process, whose messages
 * Mono does not route through a NativeWindow: for them the hooks get the messages from the control's
 * events (FormClosing: WM_CLOSE, or WM_QUERYENDSESSION and WM_ENDSESSION at shutdown; HandleDestroyed:
 * WM_DESTROY), and a hook that returns true cancels the closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Belviren.Tools
{
    /// <summary>
    /// The type parameter is the concrete subclass, so hooks receive that type, and each closed
    /// type (Gup or Fensatec) has its own static registry of subclassed windows.
    /// </summary>
    public abstract class SubClassWndMessagesBase<TSelf> : NativeWindow, IDisposable where TSelf : SubClassWndMessagesBase<TSelf>
    {
        public delegate bool WndMessageHook(TSelf subClass, ref Message m);

        /// <summary>
        /// Every instance with an assigned handle, on either path; ReleaseSubclassingWindow looks
        /// instances up here by Handle.
        /// </summary>
        private static readonly List<SubClassWndMessagesBase<TSelf>> subClassed = new List<SubClassWndMessagesBase<TSelf>>();
        private const int WM_DESTROY = 0x02, WM_CLOSE = 0x10, WM_QUERYENDSESSION = 0x11, WM_ENDSESSION = 0x16;
        /// <summary>
        /// One hook per message number, so setting a hook again for the same message replaces the
        /// earlier one.
        /// </summary>
        private readonly Dictionary<int, WndMessageHook> hooks = new Dictionary<int, WndMessageHook>();
        private Control control;
        /// <summary>
        /// Needed because base.Handle stays zero when a control's events are used instead of real
        /// subclassing.
        /// </summary>
        private IntPtr controlHandle;

        protected SubClassWndMessagesBase()
        {
        }

        protected SubClassWndMessagesBase(IntPtr handle)
        {
            AssignHandle(handle);
        }

        public object Tag { get; set; }

        public void SetHookForMessage(int message, WndMessageHook hook)
        {
            hooks[message] = hook;
        }

        public new IntPtr Handle => control != null ? controlHandle : base.Handle;

        public new void AssignHandle(IntPtr handle)
        {
            // A zero handle registers nothing and leaves the instance out of the registry.
            if (handle == IntPtr.Zero) return;
            // ControlOf gives null for windows that are not controls, and those go through
            // NativeWindow subclassing instead.
            control = GupWinAPI.ControlOf(handle);
            if (control != null)
            {
                controlHandle = handle;
                if (control is Form form) form.FormClosing += OnFormClosing;
                control.HandleDestroyed += OnHandleDestroyed;
            }
            else
            {
                base.AssignHandle(handle);
            }
            subClassed.Add(this);
        }

        public override void ReleaseHandle()
        {
            subClassed.Remove(this);
            if (control != null)
            {
                if (control is Form form) form.FormClosing -= OnFormClosing;
                control.HandleDestroyed -= OnHandleDestroyed;
                control = null;
                controlHandle = IntPtr.Zero;
            }
            else if (base.Handle != IntPtr.Zero)
            {
                base.ReleaseHandle();
            }
        }

        private bool Hooked(int message, int wParam = 0)
        {
            if (!hooks.TryGetValue(message, out var hook)) return false;
            // The message is built with the control's handle. Any change the hook makes to m is
            // dropped, and only its return value counts.
            Message m = Message.Create(controlHandle, message, new IntPtr(wParam), IntPtr.Zero);
            return hook((TSelf)this, ref m);
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                // When no WM_QUERYENDSESSION hook refuses, WM_ENDSESSION follows with wParam 1
                // (the session is ending). Its hook's result is ignored, so the close goes ahead.
                if (Hooked(WM_QUERYENDSESSION)) e.Cancel = true;
                else Hooked(WM_ENDSESSION, 1);
            }
            else if (Hooked(WM_CLOSE))
            {
                e.Cancel = true;
            }
        }

        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            Hooked(WM_DESTROY);
        }

        /// <summary>Ends every subclassing of this window.</summary>
        public static void ReleaseSubclassingWindow(IntPtr handle)
        {
            // FindAll works on a copy, because ReleaseHandle removes entries from subClassed while
            // the loop runs.
            foreach (var s in subClassed.FindAll(d => d.Handle == handle)) s.ReleaseHandle();
        }

        protected override void WndProc(ref Message m)
        {
            // A hook that returns true skips base.WndProc, so the default processing never sees
            // the message.
            if (hooks.TryGetValue(m.Msg, out var hook) && hook((TSelf)this, ref m)) return;
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            ReleaseHandle();
            // Clearing the hooks after the release means that reusing this instance starts with no
            // hooks.
            hooks.Clear();
        }
    }

    public class GupSubClassWndMessages : SubClassWndMessagesBase<GupSubClassWndMessages>
    {
        public GupSubClassWndMessages() { }
        public GupSubClassWndMessages(IntPtr handle) : base(handle) { }
    }

    /// <summary>The same subclassing under its other name.</summary>
    public class FensatecSubClassWndMessages : SubClassWndMessagesBase<FensatecSubClassWndMessages>
    {
        public FensatecSubClassWndMessages() { }
        public FensatecSubClassWndMessages(IntPtr handle) : base(handle) { }
    }
}
