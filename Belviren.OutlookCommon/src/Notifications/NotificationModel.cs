/*
 * Keeps the notices shown to the user. NotificationController.Add accepts a processable notice and
 * hands it to its NotificationListModel. The list links the notice back to itself and raises
 * PropertyChanged so that registered handlers can update. A notice later removes itself through
 * Close using that back-link.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Belviren.OutlookCommon.Notifications
{
    /// <summary>A notice for the user with its actions; Close takes it off the controller's list.</summary>
    public class NotificationModel
    {
        public List<NotificationAction> Actions { get; } = new List<NotificationAction>();

        public string Message { get; set; } = string.Empty;

        public ENotificationType Type { get; set; }

        /// <summary>
        /// When false, NotificationController.Add refuses the notice and nothing is listed.
        /// </summary>
        public bool IsProcessable { get; set; } = true;

        /// <summary>
        /// Set by AddNotification and cleared by Close; null means the notice is in no list.
        /// </summary>
        internal NotificationListModel List { get; set; }

        public void Close()
        {
            // Calling Close again, or on a notice that was never added, does nothing, because List
            // is then null.
            List?.Remove(this);
            List = null;
        }
    }

    /// <summary>The notices shown; raises PropertyChanged("Add") when one is added.</summary>
    public class NotificationListModel : List<NotificationModel>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void AddNotification(NotificationModel note)
        {
            // The back-link is set before Add and before the event, so handlers already see a
            // linked notice.
            note.List = this;
            Add(note);
            // Only additions raise the event; removal through Close raises none.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Add"));
        }
    }

    public class NotificationController
    {
        private readonly NotificationListModel notifications = new NotificationListModel();

        public NotificationListModel Notifications => notifications;

        /// <summary>Shows the notice if it is processable; false otherwise.</summary>
        public bool Add(NotificationModel note, NotificationAction.EActionType actionType, object data = null)
        {
            // A null or unprocessable notice is refused with false.
            if (note == null || !note.IsProcessable) return false;
            notifications.AddNotification(note);
            return true;
        }

        /// <summary>
        /// Handlers attach to the list model itself, so they hear about every later notice until
        /// they are unregistered.
        /// </summary>
        public void RegisteredNotificationChangedHandler(PropertyChangedEventHandler handler) => notifications.PropertyChanged += handler;

        public void UnRegisteredNotificationChangedHandler(PropertyChangedEventHandler handler) => notifications.PropertyChanged -= handler;
    }

    public static class ExplorerNotification
    {
        /// <summary>A plain notice with a text and one action that closes it.</summary>
        public class GeneralNotification : NotificationModel
        {
            public GeneralNotification(string text, object image, object data, string title, bool closeable, ENotificationType type)
            {
                Message = text;
                Type = type;
                if (closeable)
                {
                    // The action closes the notice it is given and reports true.
                    Actions.Add(new NotificationAction(NotificationAction.EActionType.Ok) { MethodToCall = n => { n.Close(); return true; } });
                }
            }
        }
    }
}
