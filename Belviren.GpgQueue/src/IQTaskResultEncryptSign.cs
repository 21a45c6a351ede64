/*
 * Result of an encrypt or sign run, adding the encryption and signing outcomes and a readable
 * summary.
 */
using Belviren.GPG;

namespace Belviren.GpgQueue
{
    public interface IQTaskResultEncryptSign : IQTaskResult
    {
        bool CryptoOperationOK { get; }

        StatusEvaluator.EncryptionResult EncryptResult { get; set; }

        StatusEvaluator.SignResult SignResult { get; set; }

        string MoreInfo { get; }
    }
}
