/*
 * Holds a mutable list of queued tasks, returned by reference without copying.
 */
using System.Collections.Generic;
using Belviren.GpgQueue;

internal sealed class PendingTasks
{
    private List<IQTask> tasks = new List<IQTask>();

    public PendingTasks()
    {
    }

    internal List<IQTask> GetTasks()
    {
        return this.tasks;
    }
}
