using System;
using System.Collections.Generic;
using System.IO;
using Belviren.GPGWrapper;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task to process GnuPG cryptographic operation with GpgMeQueue processes.
    /// This stores the file name of the original file instead of a memory buffer.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskEncryptFile : QTaskEncryptSignFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptFile"/> class.
        /// </summary>
        /// <param name="keys">The keys to encrypt for.</param>
        /// <param name="data">The data to encrypt.</param>
        /// <param name="inputFilename">Name of the file where the data is stored in.</param>
        /// <param name="outputFilename">The name of the output file. If no filename is set 
        /// the file gets the same filename as the <see param="inputFilename"/> plus
        /// a '.gpg' extension.</param>
        public QTaskEncryptFile(IEnumerable<string> keys, byte[] data, string inputFilename, string outputFilename = "")
            : base(keys, string.Empty, data, inputFilename, outputFilename)
        {
            this.GetConfig().OpenPGP_Command = Commands.EncryptFile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptFile"/> class.
        /// </summary>
        /// <param name="keys">The keys to encrypt for.</param>
        /// <param name="data">Input stream, which is read since start.</param>
        /// <param name="inputFilename">Name of the file where the data is stored in.</param>
        /// <param name="outputFilename">The name of the output file. If no filename is set 
        /// the file gets the same filename as the <see param="inputFilename"/> plus
        /// a '.gpg' extension.</param>
        public QTaskEncryptFile(IEnumerable<string> keys, Stream data, string inputFilename, string outputFilename = "")
            : base(keys, string.Empty, data, inputFilename, outputFilename)
        {
            this.GetConfig().OpenPGP_Command = Commands.EncryptFile;
        }

        /// <summary>
        /// Gets the result of the <see cref="QTaskEncryptFile"/>.
        /// </summary>
        public new IQTaskResultEncryptSignFile Result
        {
            get { return base.Result; }
        }

        /// <summary>
        /// Starts synchronous or asynchronous gnupg wrapper execution.
        /// </summary>
        /// <returns>True on success otherwise false.</returns>
        public override bool Start()
        {
            if (string.IsNullOrEmpty(this.RealFilename))
                throw new InvalidOperationException("No valid input filename set");

            return (base.Start() && this.Result.CryptoOperationOK);
        }
    }
}
