using System;
using System.Runtime.InteropServices;

namespace Belviren.GPGWrapper
{
    /// <summary>
    /// Helps in waiting for some kind of synchronisation objects in a dynamic way
    /// All required handles are automatically determined from the input object
    /// Any object exposing a Handle property is supported, e.g.:
    ///     - ManualResetEvent
    ///     - AutoResetEvent
    /// </summary>
    internal class WaitHelper
    {
        private const uint WAIT_ABANDONED = 0x00000080;
        private const uint WAIT_ABANDONED_0 = 0x00000080;
        private const uint WAIT_OBJECT_0 = 0x00000000;
        private const uint WAIT_TIMEOUT = 0x00000102;
        public const int INFINITE = -1; // 0xFFFFFFFF;

        /// <summary>
        /// The handle reference, contains a handle to the object itself and one to the native handle
        /// </summary>
        private HandleRef _handleReference;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitHelper"/> class. 
        /// </summary>
        /// <param name="objectToWait">the object to wait on</param>
        /// <param name="handle"></param>
        public WaitHelper(dynamic objectToWait, IntPtr? handle = null)
        {
            if (handle == null || handle == IntPtr.Zero)
                handle = objectToWait.Handle;
            _handleReference = new HandleRef(objectToWait, (IntPtr)handle);
        }

        /// <summary>
        /// Gets the handle for this object.
        /// </summary>
        public IntPtr Handle => _handleReference.Handle;

        /// <summary>
        /// Blocks on the signaling state of this object.
        /// </summary>
        /// <param name="milliSeconds">The maximum amount of time in milliseconds to wait for the cancel event.</param>
        /// <returns></returns>
        public bool Wait(int milliSeconds = INFINITE)
        {
            return WAIT_TIMEOUT != WaitForSingleObject(_handleReference.Handle, (uint)milliSeconds);
        }

        /// <summary>
        /// Blocks the specified objects waiting for all objects to be signalled.
        /// </summary>
        /// <param name="objectToWait">the objects to wait on</param>
        /// <param name="milliSeconds">the time in milliseconds to wait</param>
        /// <returns>true, if all objects were signaled in time, otherwise false</returns>
        public static bool WaitForAll(object[] objectToWait, int milliSeconds = INFINITE)
        {
            var length = objectToWait.Length;
            var handles = new IntPtr[length];
            var waits = new WaitHelper[length];
            for (int i = 0; i < length; i++)
            {
                waits[i] = new WaitHelper(objectToWait[i]);
                handles[i] = waits[i].Handle;
            }
            var result = WaitForMultipleObjects(length, handles, 1, (uint)milliSeconds);//TRUE=1
            return result >= 0 && result < length;
        }

        /// <summary>
        /// Blocks the specified objects waiting for any object to be signalled.
        /// </summary>
        /// <param name="objectToWait">the objects to wait on</param>
        /// <param name="milliSeconds">the time in milliseconds to wait</param>
        /// <returns></returns>
        public static int WaitForAny(object[] objectToWait, int milliSeconds = INFINITE)
        {
            var length = objectToWait.Length;
            var handles = new IntPtr[length];
            var waits = new WaitHelper[length];
            for (var i = 0; i < length; i++)
            {
                waits[i] = new WaitHelper(objectToWait[i]);
                handles[i] = waits[i].Handle;
            }
            var result = WaitForMultipleObjects(length, handles, 0, (uint)milliSeconds);//FALSE=0
            if (result < 0 || result >= length)
                return -1;
            return result;
        }

        #region Win32 external functions

        [DllImport("kernel32.dll", CharSet = CharSet.None, ExactSpelling = false, SetLastError = true)]
        private static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WaitForMultipleObjects(int nCount, IntPtr[] lpHandles, int bWaitAll, uint dwMilliseconds);

        #endregion

    }
}
