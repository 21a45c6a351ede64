/*
 * The window functions the tools call, written over WinForms and managed threads (no user32 or
 * kernel32 under Mono): timers are WinForms timers that deliver WM_TIMER to the window's message
 * procedure, posted messages go through the window thread's synchronization context (or Mono's
 * message queue of the thread that created the window), thread ids are managed thread ids.
 * Only the members 009 itself uses are here so far; other parts add the ones they call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Belviren.Tools
{
    public static partial class GupWinAPI
    {
        public static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

        public const int WM_TIMER = 0x0113;

        private sealed class WindowTimer
        {
            internal IntPtr Hwnd;
            internal IntPtr Id;
            internal System.Windows.Forms.Timer FormsTimer;
            internal System.Threading.Timer ThreadTimer;

            internal void Dispose()
            {
                FormsTimer?.Dispose();
                ThreadTimer?.Dispose();
            }
        }

        private static readonly object sLock = new object();
        private static readonly Dictionary<string, WindowTimer> sTimers = new Dictionary<string, WindowTimer>();
        private static readonly Dictionary<IntPtr, int> sWindowThreads = new Dictionary<IntPtr, int>();
        private static readonly Dictionary<IntPtr, SynchronizationContext> sWindowContexts = new Dictionary<IntPtr, SynchronizationContext>();
        private static readonly MethodInfo sWndProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo sControlWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The control behind hwnd; null for other windows (Mono throws for NativeWindow handles).</summary>
        public static Control ControlOf(IntPtr hwnd)
        {
            try
            {
                return Control.FromHandle(hwnd);
            }
            catch (InvalidCastException)
            {
                return null;
            }
        }

        private const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Assembly sForms = typeof(Control).Assembly;
        private static readonly Type sHwnd = sForms.GetType("System.Windows.Forms.Hwnd");
        private static readonly MethodInfo sHwndFromHandle = sHwnd?.GetMethod("ObjectFromHandle", BindingFlags.Static | AnyMember);
        private static readonly PropertyInfo sHwndQueue = sHwnd?.GetProperty("Queue", BindingFlags.Instance | AnyMember);
        private static readonly PropertyInfo sQueueThread = sForms.GetType("System.Windows.Forms.XEventQueue")?.GetProperty("Thread", BindingFlags.Instance | AnyMember);
        private static readonly Type sMsgType = sForms.GetType("System.Windows.Forms.Msg");
        private static readonly MethodInfo sXplatPostMessage = sForms.GetType("System.Windows.Forms.XplatUI")?.GetMethod("PostMessage", BindingFlags.Static | AnyMember, null, new[] { typeof(IntPtr), sMsgType, typeof(IntPtr), typeof(IntPtr) }, null);

        /// <summary>The thread that created the window (Mono keeps a message queue per window thread); null when unknown.</summary>
        private static Thread OwnerThread(IntPtr hwnd)
        {
            object window = sHwndFromHandle?.Invoke(null, new object[] { hwnd });
            object queue = window == null ? null : sHwndQueue?.GetValue(window);
            return queue == null ? null : sQueueThread?.GetValue(queue) as Thread;
        }

        private static string TimerKey(IntPtr hwnd, IntPtr id)
        {
            return hwnd.ToInt64() + ":" + id.ToInt64();
        }

        /// <summary>
        /// Calls the message procedure of the window (NativeWindow or control) behind hwnd. As in
        /// WinForms' window callback, an exception from it goes to Application.OnThreadException.
        /// </summary>
        private static bool Deliver(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Message m = Message.Create(hwnd, msg, wParam, lParam);
            object[] args = { m };
            NativeWindow window = NativeWindow.FromHandle(hwnd);
            Control control = window == null ? ControlOf(hwnd) : null;
            if (window == null && control == null)
            {
                return false;
            }
            try
            {
                (window != null ? sWndProc : sControlWndProc).Invoke((object)window ?? control, args);
            }
            catch (TargetInvocationException ex)
            {
                Application.OnThreadException(ex.InnerException);
            }
            return true;
        }

        private static void RememberWindowThread(IntPtr hwnd)
        {
            Thread owner = OwnerThread(hwnd);
            if (owner != null && owner != Thread.CurrentThread)
            {
                return;
            }
            lock (sLock)
            {
                if (!sWindowThreads.ContainsKey(hwnd))
                {
                    sWindowThreads[hwnd] = Thread.CurrentThread.ManagedThreadId;
                    if (SynchronizationContext.Current != null)
                    {
                        sWindowContexts[hwnd] = SynchronizationContext.Current;
                    }
                }
            }
        }

        public static uint GetCurrentThreadId()
        {
            return (uint)Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>The managed id of the thread that owns the window.</summary>
        public static uint GetWindowThreadProcessId(IntPtr hwnd, out uint processId)
        {
            processId = (uint)Process.GetCurrentProcess().Id;
            Control control = ControlOf(hwnd);
            if (control != null && !control.InvokeRequired)
            {
                return GetCurrentThreadId();
            }
            lock (sLock)
            {
                int thread;
                if (sWindowThreads.TryGetValue(hwnd, out thread))
                {
                    return (uint)thread;
                }
            }
            Thread owner = OwnerThread(hwnd);
            if (owner != null)
            {
                return (uint)owner.ManagedThreadId;
            }
            return control != null ? 0u : GetCurrentThreadId();
        }

        public static bool IsWindow(IntPtr hwnd)
        {
            return hwnd != IntPtr.Zero && (NativeWindow.FromHandle(hwnd) != null || ControlOf(hwnd) != null);
        }

        /// <summary>
        /// Starts a timer that sends WM_TIMER with wParam = id to the window every interval ms and
        /// returns id (0 when the window is unknown). Set on a thread with a message loop it ticks on
        /// that thread, otherwise on a worker thread.
        /// </summary>
        public static IntPtr SetTimer(IntPtr hwnd, IntPtr id, uint interval, IntPtr timerProc)
        {
            if (!IsWindow(hwnd))
            {
                return IntPtr.Zero;
            }
            RememberWindowThread(hwnd);
            KillTimer(hwnd, id);
            var timer = new WindowTimer { Hwnd = hwnd, Id = id };
            int ms = (int)Math.Max(1u, Math.Min(interval, int.MaxValue));
            if (Application.MessageLoop || SynchronizationContext.Current is WindowsFormsSynchronizationContext)
            {
                timer.FormsTimer = new System.Windows.Forms.Timer { Interval = ms };
                timer.FormsTimer.Tick += (s, e) => Deliver(hwnd, WM_TIMER, id, IntPtr.Zero);
                timer.FormsTimer.Start();
            }
            else
            {
                timer.ThreadTimer = new System.Threading.Timer(_ => PostMessage(hwnd, WM_TIMER, id, IntPtr.Zero), null, ms, ms);
            }
            lock (sLock)
            {
                sTimers[TimerKey(hwnd, id)] = timer;
            }
            return id;
        }

        public static bool KillTimer(IntPtr hwnd, IntPtr id)
        {
            WindowTimer timer;
            lock (sLock)
            {
                string key = TimerKey(hwnd, id);
                if (!sTimers.TryGetValue(key, out timer))
                {
                    return false;
                }
                sTimers.Remove(key);
            }
            timer.Dispose();
            return true;
        }

        /// <summary>
        /// Queues the message for the window's thread (or delivers it at once when that thread has
        /// no message queue); false, as in Win32, when the window or its queue is gone.
        /// </summary>
        public static bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (!IsWindow(hwnd))
            {
                return false;
            }
            SynchronizationContext context;
            lock (sLock)
            {
                sWindowContexts.TryGetValue(hwnd, out context);
            }
            Control control = ControlOf(hwnd);
            try
            {
                if (control != null)
                {
                    control.BeginInvoke(new Action(() => Deliver(hwnd, msg, wParam, lParam)));
                    return true;
                }
                if (context != null)
                {
                    context.Post(_ => Deliver(hwnd, msg, wParam, lParam), null);
                    return true;
                }
            }
            catch (Exception)
            {
                // the queue is gone (e.g. its thread ended)
                return false;
            }
            Thread owner = OwnerThread(hwnd);
            if (owner != null && owner != Thread.CurrentThread)
            {
                return owner.IsAlive && (bool)sXplatPostMessage.Invoke(null, new object[] { hwnd, Enum.ToObject(sMsgType, msg), wParam, lParam });
            }
            return Deliver(hwnd, msg, wParam, lParam);
        }

        /// <summary>Milliseconds since the system started.</summary>
        public static ulong GetTickCount64()
        {
            return (ulong)(Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000));
        }
    }
}
