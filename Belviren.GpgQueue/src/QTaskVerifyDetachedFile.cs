/*
 * Task that checks a detached signature against the file it signs, with both names taken from the
 * model passed in. Start validates both files before handing off to the base task. It reports
 * success only if the base run succeeds and the crypto outcome is OK. CreateGpgWrapper gives the
 * wrapper the signature as its first file and the signed data as its second. EvalWrapperResult
 * turns the base outcome into a file result and lowers the status to OkRestricted when a symmetric
 * verify meets an unknown signature.
 */
using Belviren.GPG;
using Belviren.GPGWrapper;
using System;
using System.IO;

namespace Belviren.GpgQueue
{
    public class QTaskVerifyDetachedFile : QTaskDecryptVerifyFile
    {
        // Field-Access to private fields
        string m_InputFilenameDetachedSignature;

        public QTaskVerifyDetachedFile(StatusEvaluatorDetachedFileOperationModel statusEvaluatorDetachedFileOperationModel)
            : base(new QTaskConfig(), statusEvaluatorDetachedFileOperationModel)
        {
            InputFilename = statusEvaluatorDetachedFileOperationModel.FileName;
            InputFilenameDetachedSignature = statusEvaluatorDetachedFileOperationModel.FileNameSignature;
            SetDecryptVerifyCommand(false, true, true);
        }


        /// <summary>
        /// Gets QTaskResultDecryptVerifyFile
        /// </summary>
        public new IQTaskResultDecryptVerifyFile Result
        {
            get
            {
                return (IQTaskResultDecryptVerifyFile)base.Result;
            }
        }

        /// <summary>
        ///  Filename of the Detached Signature
        /// </summary>
        public string InputFilenameDetachedSignature
        {
            get { return m_InputFilenameDetachedSignature; }
            set { m_InputFilenameDetachedSignature = value; }
        }
        public override bool Start()
        {
            //if File to decrypt & verify does not exists -> OpenPGP Process will not be started
            if (!String.IsNullOrEmpty(InputFilename) && !File.Exists(InputFilename))
            {
                throw new InvalidOperationException("Can not invoke Start() while 'InputFilename does not exists'");
            }
            //if Detached Signature does not exists -> OpenPGP Process will not be started
            else if ((InputFilenameDetachedSignature == null) || (!File.Exists(InputFilenameDetachedSignature)))
            {
                throw new InvalidOperationException("Can not invoke Start() while 'InputFilename for detached signature is null'");
            }
            else
            {
                // also check the CryptoOperation in Result
                return base.Start() && Result.CryptoOperationOK;
            }

        }
        protected override GnuPGWrapper21 CreateGpgWrapper(QTaskConfig config)
        {
            GnuPGWrapper21 wrapper = base.CreateGpgWrapper(config);
            // With a null config, the wrapper from the base is returned without these settings.
            if (config != null)
            {
                wrapper.AlwaysTrust = config.AlwaysTrust;
                wrapper.NoAutoKeyRetrieve = config.NoAutoKeyRetrieve;
                // The signature goes in FileName and the signed data in SecondFileName; swapping
                // these two lines would hand the files to the wrapper in the opposite roles.
                wrapper.FileName = InputFilenameDetachedSignature;
                wrapper.SecondFileName = InputFilename;
                wrapper.Passphrase = config.Passphrase;
            }

            return wrapper;
        }


        protected override QTaskResult EvalWrapperResult(GnuPGWrapper21 wrapper, Stream wrapperOut, DateTime dtStarted)
        {
            // The base result is cast with as and passed to the constructor overload that also
            // copies its decryption and verification outcomes.
            QTaskResultDecryptVerifyFile result = new QTaskResultDecryptVerifyFile(base.EvalWrapperResult(wrapper, wrapperOut, dtStarted) as QTaskResultDecryptVerify);
            if (GetConfig().OpenPGP_Command == Commands.VerifySymmetric || GetConfig().OpenPGP_Command == Commands.DecryptAndVerifySymmetricOrPublicKey)
            {
                // For example, command VerifySymmetric with SignatureStatus SignUnknown sets
                // Status to OkRestricted; any other status or command keeps the base status.
                if (result.VerifyResult.SignatureStatus == GnuPG.SignInfo.SignUnknown)
                {
                    result.Status = QTaskResultStatus.OkRestricted;
                }
            }

            return result;
        }
    }
}
