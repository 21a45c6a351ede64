/*
 * Event data carrying a task's new working status.
 */
using System;

namespace Belviren.GpgQueue
{
    public class QTaskStatusChangedEventArgs : EventArgs
    {
        public QTaskWorkingStatus Status;

        /// <summary>
        /// Leaves Status at its default, None, until the field is set.
        /// </summary>
        public QTaskStatusChangedEventArgs()
        {
        }

        public QTaskStatusChangedEventArgs(QTaskWorkingStatus status)
        {
            Status = status;
        }
    }
}
