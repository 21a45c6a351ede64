/*
 * Task that signs input given as bytes or a stream and writes the result to a named output file.
 * It reuses the encrypt-or-sign file task, passing null and an empty string for two of its
 * arguments. Each constructor switches the configured command to Sign and records the output name
 * as the real file name. Start refuses to run until that name is non-empty, then defers to the
 * base task.
 */
using Belviren.GPGWrapper;
using System;
using System.IO;

namespace Belviren.GpgQueue
{
    public class QTaskSignFile : QTaskEncryptSignFile
    {
        public QTaskSignFile(string originator, byte[] data, string outputFilename)
            : base(null, originator, data, String.Empty, outputFilename)
        {
            GetConfig().OpenPGP_Command = Commands.Sign;
            RealFilename = outputFilename;
        }

        public QTaskSignFile(string originator, Stream data, string outputFilename)
            : base(null, originator, data, String.Empty, outputFilename)
        {
            GetConfig().OpenPGP_Command = Commands.Sign;
            RealFilename = outputFilename;
        }

        /// <summary>
        /// Gets QTaskResultEncryptSignFile
        /// </summary>
        public new IQTaskResultEncryptSignFile Result
        {
            get
            {
                // This is a hard cast, so a base result of another type throws
                // InvalidCastException instead of yielding null.
                return (IQTaskResultEncryptSignFile)base.Result;
            }
        }

        public override bool Start()
        {
            // Catches an empty output name passed to a constructor, or a RealFilename cleared
            // after construction.
            if (String.IsNullOrEmpty(RealFilename))
            {
                throw new InvalidOperationException("Can not invoke Start() while 'RealFilename is not set'");
            }
            return base.Start();
        }
    }
}
