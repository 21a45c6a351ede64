using Belviren.GPG;
using static Belviren.GPG.GnuPG;
using Belviren.GPGWrapper;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Provides the result (data and status) of the <see cref="QTaskDecryptVerify"/>.
    /// </summary>
    public class QTaskResultDecryptVerify : QTaskResult, IQTaskResultDecryptVerify
    {
        private StatusEvaluator.VerifyResult verifyResult;
        private StatusEvaluator.DecryptionResult decryptionResult;
        private string moreInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskResultDecryptVerify"/> class.
        /// </summary>
        public QTaskResultDecryptVerify()
            : base()
        {
        }

        public QTaskResultDecryptVerify(IQTaskResult result) :
            base(result)
        {
        }

        /// <summary>
        /// Gets a value indicating whether GnuPG completly succeeded.
        /// </summary>
        /// <value><c>true</c> if gnu pg run succeeded; otherwise, <c>false</c>.</value>
        public override bool TaskSucceeded
        {
            get { return base.TaskSucceeded && CryptoOperationOK; }
        }

        /// <summary>
        /// Gets a value indicating whether GnuPG completly succeeded.
        /// </summary>
        /// <value><c>true</c> if decryption or verification succeeded; otherwise, <c>false</c>.</value>
        public bool CryptoOperationOK
        {
            get
            {
                if (this.DecryptionResult != null)
                    return !(this.DecryptionResult.EncryptionInfo == EncryptionInfo.EncryptionFailed);

                if (this.VerifyResult != null)
                    return (!(this.VerifyResult.SignatureStatus == SignInfo.SignBad));

                return false;
            }
        }

        /// <summary>
        /// Gets or sets the result of decryption.
        /// </summary>
        public StatusEvaluator.DecryptionResult DecryptionResult
        {
            get { return this.decryptionResult; }
            set { this.decryptionResult = value; }
        }

        /// <summary>
        /// Gets or sets the verification result.
        /// </summary>
        public StatusEvaluator.VerifyResult VerifyResult
        {
            get
            { if (this.DecryptionResult != null)
                    return this.DecryptionResult.VerifyResult;

                return this.verifyResult;
            }

            set
            {
                if (this.DecryptionResult != null)
                    this.DecryptionResult.VerifyResult = value;

                this.verifyResult = value;
            }
        }

        /// <summary>
        /// Gets or sets more info string to be able to overwiew the ToString evaluation.
        /// </summary>
        /// <value>The more info.</value>
        public string MoreInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(this.moreInfo))
                    return this.moreInfo;

                if (this.DecryptionResult == null)
                    return StatusEvaluatorVerification.GetEvaluatedStringAfterVerify(this.VerifyResult);

                return StatusEvaluator.GetEvaluatedStringAfterDecrypt(this.DecryptionResult, false);
            }

            set { this.moreInfo = value; }
        }
    }
}
