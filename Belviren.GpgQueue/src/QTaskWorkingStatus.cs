/*
 * Lifecycle states of a task: none, started, running, stopped.
 */
namespace Belviren.GpgQueue
{
    public enum QTaskWorkingStatus
    {
        None = 0,
        Started = 1,
        Running = 2,
        Stopped = 3,
    }
}
