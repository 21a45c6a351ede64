/*
 * Priority levels; implicit values run from Ultimate = 0 to Low = 3.
 */
namespace Belviren.OutlookCommon.Notifications
{
    public enum ENotificationPriority
    {
        Ultimate,
        High,
        Medium,
        Low,
    }
}
