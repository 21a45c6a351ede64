/*
 * Event arguments that carry an optional view-source object, null by default, set once by the
 * constructor and exposed read-only.
 */
using System;

namespace Belviren.OutlookCommon.Notifications
{
    public class AddNotificationEventArgs : EventArgs
    {
        #region Fields

        private object viewSource;
        #endregion

        public AddNotificationEventArgs(object viewSource = null)
        {
            this.SetViewSource( viewSource );
        }

        public object ViewSource { get { return this.viewSource; } }

        #region Protected and Private

        private void SetViewSource(object value)
        {
            this.viewSource = value;
        }
        #endregion

    }
}
