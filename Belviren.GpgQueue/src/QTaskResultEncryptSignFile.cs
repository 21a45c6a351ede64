using Belviren.GPG;
using Belviren.Tools;
using System;

namespace Belviren.GpgQueue
{
    public class QTaskResultEncryptSignFile : QTaskResultEncryptSign, IQTaskResultEncryptSignFile
    {
        string FilenameInner = String.Empty;

        public QTaskResultEncryptSignFile() : base() { }
        public QTaskResultEncryptSignFile(IQTaskResult result) : base(result) { }

        public QTaskResultEncryptSignFile(QTaskResultEncryptSign result) : base(result)
        {
            EncryptResult = result.EncryptResult;
            SignResult = result.SignResult;
        }

        /// <summary>
        /// Dispose all objects used
        /// </summary>
        public override void Dispose()
        {
            GupFileDirectory.DeleteFile(Filename, false, false);
            base.Dispose();
        }

        /// <summary>
        /// Gets/Sets the file name of the Output file
        /// </summary>
        /// <returns>
        /// File name as string
        /// </returns>
        public string Filename
        {
            get
            {
                return FilenameInner;
            }
            set
            {
                FilenameInner = value;
            }
        }
    }
}
