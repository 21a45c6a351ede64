/*
 * Notification kinds, numbered implicitly from Information = 0 to Collocation = 6.
 */
namespace Belviren.OutlookCommon.Notifications
{
    public enum ENotificationType
    {
        Information,
        Question,
        Warning,
        Error,
        Info,
        InfoLong,
        Collocation,
    }
}
