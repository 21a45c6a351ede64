/*
 * Outcomes a task result can report, from not run to exception.
 */
namespace Belviren.GpgQueue
{
    public enum QTaskResultStatus
    {
        NotRun = 0,
        Ok = 1,
        OkRestricted = 2,
        Failed = 3,
        Aborted = 4,
        Expired = 5,
        Exception = 6,
    }
}
