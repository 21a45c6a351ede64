/*
 * Runs a delegate on its own thread and lets callers block on it through two manual-reset events
 * that are waited on with WaitHelper. Start returns only once RunThread has signalled that it
 * began. RunThread signals the running event after the delegate returns or throws, and keeps any
 * exception so Join can rethrow it on the caller's thread. Handle exposes that event's native
 * handle for outside waits.
 */
using System;
using System.Threading;

namespace Belviren.GPGWrapper
{
    internal class BlockingThread
    {
        private ThreadStart _threadWorker;
        public IntPtr Handle;
        public Thread Thread { get; private set; }
        private ManualResetEvent taskRunningSem;
        private ManualResetEvent taskStartSem;
        private Exception _threadEx = null;
        public BlockingThread(ThreadStart threadStart)
        {
            _threadWorker = threadStart;
            this.Thread = new Thread(this.RunThread);
            this.taskStartSem = new ManualResetEvent(false);
            this.taskRunningSem = new ManualResetEvent(false);
            this.Handle = taskRunningSem.Handle;
        }

        public void Start()
        {
            taskStartSem.Reset();
            Thread.Start();
            new WaitHelper(taskStartSem).Wait();
        }

        public bool Join(int milliSeconds = WaitHelper.INFINITE)
        {
            WaitHelper wait = new WaitHelper(taskRunningSem);
            bool result = wait.Wait(milliSeconds);
            if (this._threadEx != null)
                throw this._threadEx;
            return result;
        }

        /// <summary>
        /// An infinite wait joins the thread, then calls Join to rethrow any worker exception; a
        /// finite wait only returns Thread.Join's result.
        /// </summary>
        public bool NativeJoin(int milliSeconds = WaitHelper.INFINITE)
        {
            if (milliSeconds == WaitHelper.INFINITE)
            {
                Thread.Join();
                return this.Join();
            }
            return Thread.Join(new TimeSpan(0, 0, 0, 0, milliSeconds));
        }

        private void RunThread()
        {
            try
            {
                _threadEx = null;
                // Reset before signalling start, so a Join issued right after Start cannot see an
                // earlier signalled state.
                taskRunningSem.Reset();
                taskStartSem.Set();
                if (_threadWorker != null)
                    _threadWorker();
            }
            catch (Exception ex)
            {
                _threadEx = ex;
            }
            // Set after the catch so waiters wake on success and failure alike.
            taskRunningSem.Set();
        }

        public static bool WaitThread(ThreadStart threadMethod, int milliSeconds = WaitHelper.INFINITE)
        {
            var th = new BlockingThread(threadMethod);
            th.Start();
            return th.Join(milliSeconds);
        }

        /// <summary>
        /// Any argument that is neither Thread nor BlockingThread yields null.
        /// </summary>
        public static Thread GetNativeThread(dynamic thread)
        {
            if (thread is Thread)
                return thread;
            if (thread is BlockingThread)
                return thread.Thread;
            return null;
        }
    }
}
