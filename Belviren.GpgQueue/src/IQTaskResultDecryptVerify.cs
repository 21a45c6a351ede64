/*
 * Result of a decrypt or verify run, adding the decryption and verification outcomes and a
 * readable summary.
 */
using Belviren.GPG;

namespace Belviren.GpgQueue
{
    public interface IQTaskResultDecryptVerify : IQTaskResult
    {
        bool CryptoOperationOK { get; }

        StatusEvaluator.DecryptionResult DecryptionResult { get; set; }

        StatusEvaluator.VerifyResult VerifyResult { get; set; }

        string MoreInfo { get; }
    }
}
