using Belviren.GPG;

namespace Belviren.GpgQueue
{
    public class QTaskResultEncryptSign : QTaskResult, IQTaskResultEncryptSign
    {
        StatusEvaluator.SignResult SignResultInner;
        StatusEvaluator.EncryptionResult EncryptResultInner;

        public QTaskResultEncryptSign() : base() { }
        public QTaskResultEncryptSign(IQTaskResult result) : base(result) { }

        public override bool TaskSucceeded
        {
            get
            {
                return base.TaskSucceeded && CryptoOperationOK;
            }
        }

        /// <summary>
        /// Determines whether CryptoOperation is OK (eg Signing or Encryption was OK)
        /// </summary>
        /// <returns>
        ///   <c>true</c> if EncryptionStatus or SignStatus is not info; otherwise, <c>false</c>.
        /// </returns>
        public bool CryptoOperationOK
        {
            get
            {
                bool bEncryptYes = EncryptResult != null;
                bool bSignYes = SignResult != null;

                // no crypto operation
                if (!bEncryptYes && !bSignYes)
                {
                    return false;
                }
                //Enctyption Yes? -> OK?
                bool bEncyrptOk = bEncryptYes && !(EncryptResult.EncryptionInfo == GnuPG.EncryptionInfo.NotProcessed);
                // Sign Yes? -> OK?
                bool bSignOk = bSignYes && !(SignResult.SignInfo == GnuPG.SignInfo.NotProccessed);

                return (!bEncryptYes || bEncyrptOk) && (!bSignYes || bSignOk);
            }
        }

        public StatusEvaluator.EncryptionResult EncryptResult
        {
            get
            {
                return EncryptResultInner;
            }
            set
            {
                EncryptResultInner = value;
            }
        }

        public StatusEvaluator.SignResult SignResult
        {
            get
            {
                if (EncryptResult != null) return EncryptResult.SignResult;

                return SignResultInner;
            }
            set
            {
                SignResultInner = value;
            }
        }

        public string MoreInfo
        {
            get
            {
                if (EncryptResult != null)
                {
                    return StatusEvaluator.GetEvaluatedStringAfterEncrypt(EncryptResult);
                }
                else
                {
                    return StatusEvaluator.GetEvaluatedStringAfterSign(SignResult,false);
                }

            }
        }
    }
}
