using System;
using System.IO;
using Belviren.GPG;
using Belviren.GPGWrapper;
using Belviren.Tools;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task for GpgMeQueue processes with encrypted and signed file.
    /// This stores a file name instead of a memory buffer as input data.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskDecryptVerifyFile : QTaskDecryptVerify
    {
        private string inputFilename;
        private string resultFilename;
        private bool preferRealFileName = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerifyFile" /> class.
        /// </summary>
        /// <param name="statusEvaluatorModel">The StatusEvaluatorModel with one statusline.</param>
        public QTaskDecryptVerifyFile(StatusEvaluatorModel statusEvaluatorModel)
            : base(new QTaskConfig(), statusEvaluatorModel)
        {
            this.SetDecryptVerifyCommand(true, true, true);
        }

        /// <summary>
        /// Initializes a new instance of the<see cref="QTaskDecryptVerifyFile" /> class from the base class <see cref="QTaskDecryptVerify" />.
        /// </summary>
        /// <param name="config">The task configuration. (<see cref="IQTaskConfigBase" /> object)</param>
        public QTaskDecryptVerifyFile(QTaskConfig config, StatusEvaluatorModel statusEvaluatorModels)
            : base(config, statusEvaluatorModels)
        {
            this.SetDecryptVerifyCommand(true, true, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskDecryptVerifyFile" /> class.
        /// </summary>
        /// <param name="filename">The filename with input data.</param>
        public QTaskDecryptVerifyFile(string filename, StatusEvaluatorModel statusEvaluatorModel, string outputFilename = null)
            : this(statusEvaluatorModel)
        {
            this.InputFilename = filename;
            this.OutputFilename = outputFilename;
        }

        /// <summary>
        /// Gets the result of the <see cref="QTaskDecryptVerifyFile"/>.
        /// </summary>
        public new IQTaskResultDecryptVerifyFile Result
        {
            get { return base.Result as IQTaskResultDecryptVerifyFile; }
        }

        /// <summary>
        /// Gets or sets input filename for decryption.
        /// </summary>
        public string InputFilename
        {
            get { return this.inputFilename; }
            set { this.inputFilename = value; }
        }

        /// <summary>
        /// Gets or sets the output filename for decryption.
        /// </summary>
        public string OutputFilename
        {
            get { return this.resultFilename; }
            set { this.resultFilename = value; }
        }

        /// <summary>
        /// Gets or sets if the file name stored in the encrypted data is preferred
        /// as output filename after decryption.
        /// </summary>
        public bool PreferRealFileName
        {
            get { return this.preferRealFileName; }
            set { this.preferRealFileName = value; }
        }

        /// <summary>
        /// Starts synchronous or asynchronous gnupg wrapper execution.
        /// </summary>
        /// <returns>True on success otherwise false.</returns>
        public override bool Start()
        {
            bool fileAsInput = false;

            if (!string.IsNullOrEmpty(this.InputFilename) && this.GetConfig().OpenPGP_Command != Commands.VerifyDetached)
            {
                if (!File.Exists(this.InputFilename))
                    throw new InvalidOperationException("File doesn't exist.");

                this.InputData = new FileStream(this.InputFilename, FileMode.Open, FileAccess.Read);
                fileAsInput = true;
            }

            try
            {
                return (base.Start() && this.Result.CryptoOperationOK);
            }
            finally
            {
                if (fileAsInput)
                    this.InputData.Close();
            }
        }

        /// <summary>
        /// Evaluates the GnuPG wrapper result on exit. Called from base class.
        /// </summary>
        /// <param name="wrapper">The wrapper instance used for threading.</param>
        /// <param name="wrapperOut">The output data.</param>
        /// <param name="dtStarted">The datetime the thread process was started.</param>
        /// <returns>A <see cref="QTaskResult"/> object.</returns>
        protected override QTaskResult EvalWrapperResult(GnuPGWrapper21 wrapper, Stream wrapperOut, DateTime dtStarted)
        {
            QTaskResultDecryptVerifyFile result = new QTaskResultDecryptVerifyFile(base.EvalWrapperResult(wrapper, wrapperOut, dtStarted) as QTaskResultDecryptVerify);
            if (this.GetConfig().OpenPGP_Command != Commands.Verify && this.GetConfig().OpenPGP_Command != Commands.VerifyDetached)
            {
                result.RealFilename = result.DecryptionResult.RealFilename;
                result.Filename = this.GetResultFilename(result.RealFilename);
                FileStream fs = new FileStream(result.Filename, FileMode.Create);
                try
                {
                    result.OutputData.CopyTo(fs);
                }
                finally
                {
                    fs.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Determines the output filename.
        /// It takes the name chosen by the sender, if set in the encrypted packet,
        /// without any directory part.
        /// </summary>
        /// <param name="realFilename">The real filename.</param>
        /// <returns>A persistent filename for the output data.</returns>
        protected virtual string GetResultFilename(string realFilename)
        {
            string filename = string.Empty;
            if (this.PreferRealFileName)
                filename = GetBareFileName(realFilename);

            if (string.IsNullOrEmpty(filename))
                filename = this.OutputFilename;

            return TempFileHelper.GetPersistentFileName(filename, true, true);
        }

        /// <summary>
        /// Returns the file name part of the given name, or an empty string if there is none.
        /// </summary>
        private static string GetBareFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            try
            {
                name = Path.GetFileName(name);
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }

            if (name == "." || name == "..")
                return string.Empty;

            return name;
        }
    }
}
