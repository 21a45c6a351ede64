/*
 * Keeps one backup run's log record as public serializable fields; the full constructor fills them
 * all and stamps the current local time when no time is passed.
 */
using System;

namespace Belviren.GPG {
    [Serializable]
    public class BackUpLogData {
        public enum EStatus {
            BackupCreationSucceeded,
            BackupCreationIncomplete,
            BackupDeleteError,
            BackupUNAVAILABLE,
            BackupCreationFailed,
            BackupAlreadyExists,
            BackupDeleted,
            BackupChanged,
            BackupMissing
        }

        public bool   Success;
        /// <summary>
        /// Stored as int, so EStatus values need a cast to go in or out.
        /// </summary>
        public int    Status;
        public int    BackupType;
        public string MD5;
        public string Destination;
        public long   TimeStamp;

        public BackUpLogData() { }

        public BackUpLogData(bool success, int status, int typ, string md5, string destination, long timeStamp = 0) {
            Success     = success;
            Status      = status;
            BackupType  = typ;
            MD5         = md5;
            Destination = destination;
            // Zero means no time was given, so an explicit 0 always becomes the current local time
            // in DateTime ticks.
            if (timeStamp == 0)
                TimeStamp = DateTime.Now.Ticks;
            else
                TimeStamp = timeStamp;
        }
    }
}
