/*
 * Subclasses a window (NativeWindow) and hands chosen messages to hooks first; a hook that returns
 * true swallows the message. Over WinForms the host's windows are forms and controls in this process.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Belviren.Tools
{
    public abstract class SubClassWndMessagesBase<TSelf> : NativeWindow, IDisposable where TSelf : SubClassWndMessagesBase<TSelf>
    {
        public delegate bool WndMessageHook(TSelf subClass, ref Message m);

        private static readonly List<SubClassWndMessagesBase<TSelf>> subClassed = new List<SubClassWndMessagesBase<TSelf>>();
        private readonly Dictionary<int, WndMessageHook> hooks = new Dictionary<int, WndMessageHook>();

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

        public new void AssignHandle(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return;
            base.AssignHandle(handle);
            subClassed.Add(this);
        }

        public override void ReleaseHandle()
        {
            subClassed.Remove(this);
            if (Handle != IntPtr.Zero) base.ReleaseHandle();
        }

        /// <summary>Ends every subclassing of this window.</summary>
        public static void ReleaseSubclassingWindow(IntPtr handle)
        {
            foreach (var s in subClassed.FindAll(d => d.Handle == handle)) s.ReleaseHandle();
        }

        protected override void WndProc(ref Message m)
        {
            if (hooks.TryGetValue(m.Msg, out var hook) && hook((TSelf)this, ref m)) return;
            base.WndProc(ref m);
        }

        public void Dispose()
        {
            ReleaseHandle();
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
