using Belviren.GPG;
using Belviren.GPGWrapper;
using System;
using System.IO;
using System.Text;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task for GpgMeQueue processes.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskDecryptVerify : QTask
    {
        private StatusEvaluatorModel statusEvaluatorModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerify" /> class.
        /// </summary>
        public QTaskDecryptVerify(StatusEvaluatorModel statusEvaluatorModel)
            : base(new QTaskConfig())
        {
            this.GetConfig().OpenPGP_Command = GPGWrapper.Commands.Decrypt;
            this.statusEvaluatorModel = statusEvaluatorModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerify" /> class.
        /// </summary>
        public QTaskDecryptVerify(QTaskConfig config, StatusEvaluatorModel statusEvaluatorModel)
            : this(statusEvaluatorModel)
        {
            this.SetConfig(config);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerify" /> class.
        /// </summary>
        public QTaskDecryptVerify(Stream data, StatusEvaluatorModel statusEvaluatorModel)
            : this(statusEvaluatorModel)
        {
            this.InputData = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerify"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="encoding">The encoding.</param>
        public QTaskDecryptVerify(string data, Encoding encoding, StatusEvaluatorModel statusEvaluatorModel)
            : this(statusEvaluatorModel)
        {
            this.GetConfig().Charset = encoding;
            this.InputData = new MemoryStream(encoding.GetBytes(data));
        }

        /// <summary>
        /// Gets the result of the <see cref="QTaskDecryptVerify"/>.
        /// </summary>
        public new QTaskResultDecryptVerify Result
        {
            get { return base.Result as QTaskResultDecryptVerify; }
        }

        /// <summary>
        /// Sets the <see cref="QTaskConfig.IgnoreMdcError"/> property.
        /// Tells the GnuPG wrapper to still succeed after a MDC check error.
        /// </summary>
        /// <param name="ignoreMdcError">Set to true if MDC check should be ignored.</param>
        public void SetIgnoreMdcError(bool ignoreMdcError)
        {
            this.GetConfig().IgnoreMdcError = ignoreMdcError;
        }

        /// <summary>
        /// Sets the decrypt verify command.
        /// </summary>
        /// <param name="doDecrypt">The do decrypt.</param>
        /// <param name="doVerify">The do verify.</param>
        public void SetDecryptVerifyCommand(bool doDecrypt, bool doVerify, bool verifyFileDetached = false)
        {
            if (doDecrypt)
                this.GetConfig().OpenPGP_Command = Commands.Decrypt;
            else if (doVerify)
            {
                this.GetConfig().OpenPGP_Command = verifyFileDetached ? Commands.VerifyDetached : Commands.Verify;
            }
        }

        /// <summary>
        /// Creates and configures the GnuPG wrapper for the task.
        /// </summary>
        /// <param name="config">The task configuration. (<see cref="IQTaskConfigBase" /> object)</param>
        /// <returns>A configured and initilized <see cref="GnuPGWrapper21" />.</returns>
        protected override GnuPGWrapper21 CreateGpgWrapper(QTaskConfig config)
        {
            GnuPGWrapper21 wrapper = base.CreateGpgWrapper(config);

            if (config.Charset != null)
                wrapper.Charset = config.Charset.BodyName;

            wrapper.IgnoreMdcError = config.IgnoreMdcError;
            wrapper.NoAutoKeyRetrieve = config.NoAutoKeyRetrieve;

            return wrapper;
        }

        /// <summary>
        /// Evaluates the GnuPG wrapper result on exit. Called from base class.
        /// </summary>
        /// <param name="wrapper">The wrapper instance used for threading.</param>
        /// <param name="wrapperOut">The output data.</param>
        /// <param name="dtStarted">The datetime the thread process was started.</param>
        /// <returns>A <see cref="QTaskResult" /> object.</returns>
        protected override QTaskResult EvalWrapperResult(GnuPGWrapper21 wrapper, Stream wrapperOut, DateTime dtStarted)
        {
            QTaskResultDecryptVerify result = new QTaskResultDecryptVerify(base.EvalWrapperResult(wrapper, wrapperOut, dtStarted));
            statusEvaluatorModel.RawStatusData = result.GnupgStatusString;
            switch (this.GetConfig().OpenPGP_Command)
            {
                case GPGWrapper.Commands.Decrypt:
                case Commands.DecryptVerifyFile:
                    result.DecryptionResult = StatusEvaluator.EvalStatusInfoAfterDecrypt(statusEvaluatorModel);
                    break;

                case GPGWrapper.Commands.Verify:
                case Commands.VerifyDetached:
                    result.VerifyResult = StatusEvaluatorVerification.EvalStatusInfoAfterVerify(statusEvaluatorModel);
                    if (result.VerifyResult.VerificationInfo.HasFlag(GPG.GnuPG.VerificationInfo.SignerKeyRevoked))
                        result.Status = QTaskResultStatus.OkRestricted;

                    // a non-detached verification has the signed data as output
                    if (this.GetConfig().OpenPGP_Command == GPGWrapper.Commands.Verify)
                        result.OutputData = wrapper.SignedData;

                    break;
            }

            return result;
        }
    }
}
