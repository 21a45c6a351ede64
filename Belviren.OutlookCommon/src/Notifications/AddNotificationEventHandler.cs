/*
 * Delegate shape for handlers receiving a sender and AddNotificationEventArgs.
 */
namespace Belviren.OutlookCommon.Notifications
{
    public delegate void AddNotificationEventHandler(object sender, AddNotificationEventArgs e);
}
