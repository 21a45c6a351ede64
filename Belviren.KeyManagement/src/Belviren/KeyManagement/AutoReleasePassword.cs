/*
 * Keeps one static timeout callback and one static stack of parent windows, shared by all
 * instances. While the instance count is above zero, the first call of CheckTimeout returns true
 * and switches the callback to AlwaysRelease, which returns false on every later call. When
 * Dispose brings the count back to zero, the callback is reset to CheckTimeout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Belviren.GPG;

namespace Belviren.KeyManagement
{
    /// <summary>
    /// This class controls the timeout check callback of the GnuPG API
    /// and keeps track of the parent windows
    /// </summary>
    public class AutoReleasePassword: IDisposable
    {
        #region Construction
        /// <summary>
        /// This method implements Dispose pattern as recommended
        /// </summary>
        public void Dispose()
        {
            lock (_sync)
            {
                if (_instances > 0)
                {
                    _instances--;
                }

                if (_instances == 0)
                {
                    // Reset to standard behavior
                    CheckTimeoutCallBack = CheckTimeout;
                }

                // Each Dispose removes the top window, so disposals must match earlier pushes one
                // for one; Stack.Pop on an empty stack throws InvalidOperationException.
                _parentWhindows.Pop();
            }
        }

        #endregion

        #region Methods

        private static bool AlwaysRelease()
        {
            return false;
        }

        private static bool CheckTimeout()
        {
            if (_instances > 0)
            {
                CheckTimeoutCallBack = AlwaysRelease;
            }
            return true;
        }

        #endregion

        #region Attributes
        private static int _instances;
        private static object _sync = new object();
        public static CheckTimeOutDelegate CheckTimeoutCallBack = CheckTimeout;
        static private Stack<IWin32Window> _parentWhindows = new Stack<IWin32Window>();
        #endregion

        #region Properties
        /// <summary>
        /// Gets the window that is the parent of the sender of the current children or null
        /// </summary>
        public static IWin32Window ParentWindow
        {
            get
            {
                if (_parentWhindows.Count > 0)
                {
                    // Returns the most recently pushed window; the check above yields null instead
                    // of letting Peek throw on an empty stack.
                    return _parentWhindows.Peek();
                }

                return null;
            }
        }

        #endregion
    }
}
