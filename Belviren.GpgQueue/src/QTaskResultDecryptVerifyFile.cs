/*
 * Decrypt-or-verify result for file work, adding a real file name and a file name to the base
 * result. It can be built from any task result. It can also be built from a decrypt-verify result,
 * and then that result's decryption and verification outcomes are copied across as well.
 */
using System;


namespace Belviren.GpgQueue
{
    public class QTaskResultDecryptVerifyFile : QTaskResultDecryptVerify, IQTaskResultDecryptVerifyFile

    {
        string m_RealFilename = String.Empty;
        string m_Filename = String.Empty;
        public QTaskResultDecryptVerifyFile(IQTaskResult result) : base(result)
        {
        }
        public QTaskResultDecryptVerifyFile(QTaskResultDecryptVerify result) : base(result)
        {
            DecryptionResult = result.DecryptionResult;
            VerifyResult = result.VerifyResult;
        }

        public string RealFilename
        {
            get { return m_RealFilename; }
            set { m_RealFilename = value; }
        }

        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }
    }
}
