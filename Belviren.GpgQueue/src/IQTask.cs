/*
 * Contract for a queued task: an input stream goes in, Start and Stop run it, status changes raise
 * an event, and a result comes out.
 */
using System;
using System.IO;

namespace Belviren.GpgQueue
{
    public interface IQTask : IDisposable
    {
        event EventHandler WorkingStatusChanged;

        QTaskWorkingStatus WorkingStatus { get; }

        Guid Id { get; }

        DateTime CreatedAt { get; }

        Stream InputData { get; set; }

        IQTaskResult Result { get; }

        bool Start();

        bool Stop(bool waitForTermination);
    }
}
