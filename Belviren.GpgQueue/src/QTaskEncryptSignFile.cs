using Belviren.GPGWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using Belviren.Tools;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task to process GnuPG cryptographic operation with GpgMeQueue processes.
    /// This stores the file name of the original file instead of a memory buffer.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskEncryptSignFile : QTaskEncryptSign
    {
        private string resultFilename;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSignFile" /> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="originator">The originator for signing.</param>
        /// <param name="data">The data.</param>
        /// <param name="inputFilename">Name of the input file.</param>
        /// <param name="outputFilename">Name of the output file.</param>
        public QTaskEncryptSignFile(IEnumerable<string> keys, string originator, byte[] data, string inputFilename, string outputFilename = "")
            : base(keys, data)
        {
            this.SetEncryptSignFileCommand(originator, inputFilename, outputFilename);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSignFile" /> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="originator">The originator for signing.</param>
        /// <param name="data">The data.</param>
        /// <param name="inputFilename">Name of the input file.</param>
        /// <param name="outputFilename">Name of the output file.</param>
        public QTaskEncryptSignFile(IEnumerable<string> keys, string originator, Stream data, string inputFilename, string outputFilename = "")
            : base(keys, data)
        {
            this.SetEncryptSignFileCommand(originator, inputFilename, outputFilename);
        }

        /// <summary>
        /// Gets the result of the <see cref="QTaskEncryptSignFile"/>.
        /// </summary>
        public new IQTaskResultEncryptSignFile Result
        {
            get { return base.Result as IQTaskResultEncryptSignFile; }
        }

        /// <summary>
        /// Gets or sets the signature type of a signed message.
        /// </summary>
        public QTaskSignatureType SignatureType
        {
            get
            {
                if (this.GetConfig().OpenPGP_Command == Commands.OpaqueSign)
                    return QTaskSignatureType.ClearSigned;

                if (this.GetConfig().OpenPGP_Command == Commands.DetachSign)
                    return QTaskSignatureType.Detached;

                return QTaskSignatureType.ClearSigned;
            }
            set
            {
                if (value == QTaskSignatureType.ClearSigned)
                {
                    this.GetConfig().OpenPGP_Command = Commands.OpaqueSign;
                    this.AsciiArmor = true;
                    return;
                }

                if (value == QTaskSignatureType.Detached)
                    this.GetConfig().OpenPGP_Command = Commands.DetachSign;
            }
        }

        /// <summary>
        /// Gets or sets the input filename of the file to encrypt.
        /// </summary>
        public new string RealFilename
        {
            get { return this.GetConfig().RealFilename; }
            set
            {
                string filename = value;
                if (Path.IsPathRooted(filename))
                {
                    filename = Path.GetFileName(filename);
                }

                this.GetConfig().RealFilename = filename;

                this.SetOutputFilename(filename);
            }
        }

        /// <summary>
        /// Gets the output filename.
        /// </summary>
        public string OutputFilename { get { return this.resultFilename; } }

        /// <summary>
        /// Sets the name of the output filename.
        /// </summary>
        /// <param name="outputFilename">The name of the output filename.</param>
        private protected void SetOutputFilename(string outputFilename)
        {
            this.resultFilename = outputFilename;
        }

        /// <summary>
        /// Sets the sign and encrypt command, the originator and the input and output filenames.
        /// </summary>
        /// <param name="originator">The originator.</param>
        /// <param name="inputFilename">Name of the input file.</param>
        /// <param name="outputFilename">Name of the output filename.</param>
        private void SetEncryptSignFileCommand(string originator, string inputFilename, string outputFilename)
        {
            this.GetConfig().OpenPGP_Command = Commands.SignAndEncrypt;
            this.GetConfig().Originator = originator;
            this.RealFilename = inputFilename;
            if (!string.IsNullOrEmpty(outputFilename))
            {
                this.SetOutputFilename(outputFilename);
            }
        }

        /// <summary>
        /// Starts synchronous or asynchronous gnupg wrapper execution.
        /// </summary>
        /// <returns>True on success otherwise false.</returns>
        public override bool Start()
        {
            if (string.IsNullOrEmpty(this.RealFilename))
                throw new InvalidOperationException("No valid input filename set");

            return (base.Start() && this.Result.CryptoOperationOK);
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
            QTaskResultEncryptSignFile result = new QTaskResultEncryptSignFile(base.EvalWrapperResult(wrapper, wrapperOut, dtStarted) as QTaskResultEncryptSign);

            result.Filename = this.GetResultFilename();

            FileStream fs = new FileStream(result.Filename, FileMode.Create);
            try
            {
                result.OutputData.CopyTo(fs);
            }
            finally
            {
                fs.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Determines the output filename.
        /// </summary>
        /// <returns>A persistent filename with the matching extension or the user set filename.</returns>
        protected virtual string GetResultFilename()
        {
            string filename = string.Empty;

            if (this.GetConfig().IsEncryptCommand)
            {
                filename = this.RealFilename + (this.AsciiArmor ? ".asc" : ".gpg");
            }
            else if (this.GetConfig().IsSignCommand)
            {
                filename = this.RealFilename + ".sig";
            }

            if (!string.IsNullOrEmpty(this.OutputFilename) && this.OutputFilename != this.RealFilename)
                filename = this.OutputFilename;

            return TempFileHelper.GetPersistentFileName(filename, true, true);
        }
    }
}
