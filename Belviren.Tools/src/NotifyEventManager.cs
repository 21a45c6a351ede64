/*
 * Lets objects implementing INotify share one notification channel, kept in step between the
 * allNotifiers list and the private multicast event. NotifyAll first drops each notifier whose
 * NotifierDisposed is true, stores the sender and arguments as the last notification, then invokes
 * the event. RegisterNotifier can replay that stored notification to a newcomer at once. Dispose
 * unregisters every notifier and sets the list to null, which is what IsDisposed tests; after that
 * every public method returns without effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belviren.Tools.Extensions;

namespace Belviren.Tools
{
    /// <summary>
    /// Use this evenet system on top of the build-in .net-framework event system. Is comperable to a property changed event.
    /// </summary>
    public class NotifyEventManager : IDisposable
    {
        public interface INotify
        {
            bool NotifierDisposed { get; }

            void Notify(object sender, EventArgs args);
        }

        #region Private variables
        private event EventHandler subscribers;
        private List<INotify> allNotifiers;

        private object lastSender = null;
        private EventArgs lastArgs = null;
        #endregion Private variables

        public NotifyEventManager()
        {
            allNotifiers = new List<INotify>();
        }
        
        public void RegisterNotifier(INotify notifier, bool rethrowLastNotificationNow = false)
        {
            // A notifier already in the list is ignored, so its Notify is never added to the event
            // twice.
            if (notifier == null || IsDisposed || allNotifiers.Contains(notifier))
            {
                return;
            }

            allNotifiers.AddIfNotExists(notifier);
            subscribers += notifier.Notify;

            // rethrow last notification
            if (rethrowLastNotificationNow)
            {
                // If NotifyAll has not run yet, the replay passes a null sender and null args.
                notifier.Notify(lastSender, lastArgs);
            }
        }

        public void UnRegisterNotifier(INotify notifier)
        {
            if (IsDisposed || !allNotifiers.Contains(notifier))
            {
                return;
            }

            allNotifiers.Remove(notifier);
            subscribers -= notifier.Notify;
        }

        public void NotifyAll(object sender, EventArgs args = null)
        {
            if (IsDisposed)
            {
                return;
            }

            // remove outdated notifiers (and the their inner method reference)
            while(allNotifiers.Any(e => e.NotifierDisposed))
            {
                // The list is searched again on each pass because UnRegisterNotifier removes from
                // the same list being searched.
                UnRegisterNotifier(allNotifiers.First(e => e.NotifierDisposed));
            }
            
            // store last notification
            this.lastSender = sender;
            this.lastArgs = args;

            // notify all former subscribers
            subscribers?.Invoke(sender, args);
        }

        public bool IsDisposed => allNotifiers == null;

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            while (allNotifiers.AnyOrDefault())
            {
                this.UnRegisterNotifier(allNotifiers.First());
            }

            // Setting the list to null is the disposed marker read by IsDisposed.
            allNotifiers = null;
        }
    }
}
