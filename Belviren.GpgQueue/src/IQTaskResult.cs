/*
 * Result of a task run: status, duration, output stream, the tool's status text and exit code, and
 * whether dispose closes the output.
 */
using System;
using System.IO;

namespace Belviren.GpgQueue
{
    public interface IQTaskResult : IDisposable
    {
        QTaskResultStatus Status { get; set; }

        TimeSpan Duration { get; set; }

        Stream OutputData { get; set; }

        string GnupgStatusString { get; set; }

        int GnupgExitCode { get; set; }

        bool TaskSucceeded { get; }

        bool CloseOutputStreamOnDispose { get; set; }
    }
}
