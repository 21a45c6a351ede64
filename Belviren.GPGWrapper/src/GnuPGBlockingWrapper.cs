using System;
using System.Threading;
using System.Threading.Tasks;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Implements the support for blocking calbacks of Encrypt or Decrypt services of GnuPG.
    /// </summary>
    public class GnuPGBlockingWrapper : GnuPGWrapper, IGnuPGBlockingWrapper
    {
        public static readonly Version FixVersion = new Version(0, 1, 0);
        private IGnuPGBlocking _blockingInterface;

        /// <summary>
        /// Implements the blocking wrapper object
        /// </summary>
        public GnuPGBlockingWrapper()
        {
            this.VersionUsed = FixVersion;
            this.UsePinEntry = false;
            _blockingInterface = null;
        }

        /// <summary>
        /// Always looks if a running blocking process is still active and stop it.
        /// </summary>
        public override void Dispose()
        {
            this.StopBlockingGnuPG();
        }

        private bool DoBlockingCallBack => (_blockingInterface != null);

        /// <summary>
        /// Stops the blocking encrypt or decrypt operation performed last. 
        /// </summary>
        public void StopBlockingGnuPG()
        {
            if (BlockingGnuPG)
                InterruptExecute();
        }
        /// <summary>
        /// Start a asynchronous call to Encrypt/Decrypt service and blocking.
        /// If the call does not end in a asynchronous manner, a later stop Encrypt/Decrypt is done.
        /// </summary>
        /// <param name="millisecondsTimeout">The given timeout, if the timeout is exceeded a call to stop is done and a last callback is called.</param>
        /// <param name="blockStopInterface">If given an instance will get a callback to start, stop normal, timeout</param>
        /// <returns>returns true if the process normaly ends, otherwise false!</returns>
        public bool StartBlockingGnuPG(int millisecondsTimeout, IGnuPGBlocking blockStopInterface = null)
        {
            StopBlockingGnuPG();
            _blockingInterface = blockStopInterface;
            return StartNoOperationTask(this, millisecondsTimeout);
        }

        /// <summary>
        /// Vote a No-OP in the processing command line, because this 
        /// implementation shall support a direct blocking and waiting on result.
        /// </summary>
        private static bool StartNoOperationTask(GnuPGBlockingWrapper wrapper, int millisecondsTimeout)
        {
            if (!wrapper.UseExecuteSynchronisation)
                return false;
            var taskRunningSem = new ManualResetEvent(false);
            var interruptEvent = new ManualResetEvent(false);
            var waitAnyEvent = new WaitHandle[] { InterruptWrapperSem, interruptEvent };
            Task task = new Task(() =>//start interruptible execution "cmd" & wait
            {
                int result = -1;
                lock (LockObjectExec)
                {
                    try
                    {
                        taskRunningSem.Set();
                        CurrentExecutionWrapper = wrapper;
                        if (wrapper.DoBlockingCallBack)
                            wrapper._blockingInterface.BlockingStarted();
                        result = WaitHandle.WaitAny(waitAnyEvent, millisecondsTimeout);
                    }
                    finally
                    {
                        CurrentExecutionWrapper = null;
                        if (wrapper.DoBlockingCallBack)
                        {
                            if (result == 0)
                                wrapper._blockingInterface.BlockingStoppedNormal();
                            else
                                wrapper._blockingInterface.BlockingStoppedTimeout();
                        }
                    }
                }
            });
            try {
                task.Start();
                if (taskRunningSem.WaitOne(millisecondsTimeout < 0 ? 3000 : millisecondsTimeout))
                    return true;
            } catch{}
            interruptEvent.Set();
            return false;
        }

        /// <summary>
        /// Simulates a not supported execute via stdin file
        /// </summary>
        /// <param name="outputString">Error message</param>
        /// <param name="codepage">no concern</param>
        /// <param name="inputStrings">no concern</param>
        /// <exception cref="GnuPGCommandException"></exception>
        public override void Execute(out string outputString, int codepage = 0, params string[] inputStrings)
        {
            outputString = "No excution for blocking Wrapper!";
            throw new GnuPGCommandException(outputString);
        }

        /// <summary>
        /// Simulates a not supported execute via stdin, memory stream
        /// </summary>
        /// <param name="outputString">Error message</param>
        /// <param name="fileContent">no concern</param>
        /// <param name="codepage">no concern</param>
        /// <param name="inputStrings">no concern</param>
        /// <exception cref="GnuPGCommandException"></exception>
        public override void Execute(out string outputString, byte[] fileContent, int codepage = 0, params string[] inputStrings)
        {
            outputString = "No excution for blocking Wrapper!";
            throw new GnuPGCommandException(outputString);
        }
    }
}
