using System.Collections.Generic;
using System.IO;
using Belviren.GPGWrapper;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task to process GnuPG cryptographic operation with GpgMeQueue processes.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskEncrypt : QTaskEncryptSign
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncrypt"/> class with an encrypt command as default.
        /// </summary>
        public QTaskEncrypt()
        {
            this.GetConfig().OpenPGP_Command = Commands.Encrypt;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncrypt"/> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="data">The data.</param>
        public QTaskEncrypt(IEnumerable<string> keys, byte[] data)
            : base(keys, data) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncrypt" /> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="data">The data.</param>
        public QTaskEncrypt(IEnumerable<string> keys, Stream data)
            : base(keys, data) { }
    }
}
