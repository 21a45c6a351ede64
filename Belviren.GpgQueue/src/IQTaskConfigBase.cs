/*
 * Shared settings for a task that runs an OpenPGP executable: the command, home directory, process
 * timeout, expiry time, and text encoding with its code page.
 */
using Belviren.GPGWrapper;
using System;
using System.Text;

namespace Belviren.GpgQueue
{
    public interface IQTaskConfigBase
    {
        string OpenPGP_Executable { get; set; }

        string OpenPGP_HomeDir { get; set; }

        Commands OpenPGP_Command { get; set; }

        int ProcessTimeoutMilliseconds { get; set; }

        DateTime ExpiresAt { get; set; }

        TimeSpan ExpiresIn { get; set; }

        Encoding Charset { get; set; }

        int CodePage { get; }
    }
}
