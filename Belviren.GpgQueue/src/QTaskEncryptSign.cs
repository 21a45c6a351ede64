using Belviren.GPG;
using Belviren.GPGWrapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Belviren.Tools.Extensions;
using Commands = Belviren.GPGWrapper.Commands;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// Queue task to processe GnuPG cryptographic operations with GpgMeQueue processes.
    /// This gets picked up by the GpgMeQueue thread and it configured. The task gets actived
    /// and returned the result in an asynchronous way.
    /// </summary>
    public class QTaskEncryptSign : QTask
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSign"/> class.
        /// </summary>
        public QTaskEncryptSign()
            : base(new QTaskConfig())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSign"/> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="data">The data.</param>
        public QTaskEncryptSign(IEnumerable<string> keys, byte[] data)
            : base(new QTaskConfig())
        {
            this.Recipients = (keys != null ? new List<string>(keys) : new List<string>());
            this.InputData = new MemoryStream(data);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSign" /> class.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <param name="data">The data.</param>
        public QTaskEncryptSign(IEnumerable<string> keys, Stream data)
            : base(new QTaskConfig())
        {
            this.Recipients = (keys != null ? new List<string>(keys) : new List<string>());
            this.InputData = data;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskEncryptSign" /> class.
        /// </summary>
        /// <param name="originator">The originator.</param>
        /// <param name="data">The data.</param>
        public QTaskEncryptSign(string originator, Stream data)
            : this()
        {
            this.Originator = originator;
            this.InputData = data;
        }

        /// <summary>
        /// Gets result of the <see cref="QTaskEncryptSign"/>.
        /// </summary>
        public new IQTaskResultEncryptSign Result { get { return base.Result as IQTaskResultEncryptSign; } }

        /// <summary>
        /// Gets or sets if the ASCII armor should be added.
        /// If this option is not set, gnupg returns the encrypted session key encoded in 7-bit ASCII, but the message data
        /// is handled binary.
        /// </summary>
        public bool AsciiArmor
        {
            get { return this.GetConfig().AsciiArmor; }
            set { this.GetConfig().AsciiArmor = value; }
        }

        /// <summary>
        /// Gets or sets the real filename property of the input data for gpg to encode into armor headers.
        /// </summary>
        public string RealFilename
        {
            get { return this.GetConfig().RealFilename; }
            set { this.GetConfig().RealFilename = value; }
        }

        /// <summary>
        /// Gets the (mandatory) list of recipients.
        /// </summary>
        public List<string> Recipients
        {
            get { return this.GetConfig().Recipients; }
            set { this.GetConfig().Recipients = value; }
        }

        /// <summary>
        /// Gets or sets the OpenPGP message originator.
        /// </summary>
        public string Originator
        {
            get { return this.GetConfig().Originator; }
            set { this.GetConfig().Originator = value; }
        }

        /// <summary>
        /// Gets or sets if all recipients should be handled as trusted. Should be used for test purpose only. Do not use in release!
        /// </summary>
        public bool AlwaysTrusKeys
        {
            get { return this.GetConfig().AlwaysTrust; }
            set { this.GetConfig().AlwaysTrust = value; }
        }

        /// <summary>
        /// Sets the encrypt sign command.
        /// </summary>
        /// <param name="doEncrypt">The do encrypt.</param>
        /// <param name="doSign">The do sign.</param>
        /// <param name="doDetachSign">The do detach sign.</param>
        public void SetEncryptSignCommand(bool doEncrypt, bool doSign, bool doDetachSign)
        {
            if (doEncrypt && doSign)
                this.GetConfig().OpenPGP_Command = Commands.SignAndEncrypt;
            else if (doEncrypt)
                this.GetConfig().OpenPGP_Command = Commands.Encrypt;
            else if (doSign)
                this.GetConfig().OpenPGP_Command =
                   doDetachSign ? Commands.DetachSign : Commands.OpaqueSign;
        }

        /// <summary>
        /// Starts synchronous or asynchronous gnupg wrapper execution.
        /// </summary>
        /// <returns>True on success otherwise false.</returns>
        public override bool Start()
        {
            return (base.Start() && this.Result.CryptoOperationOK);
        }

        /// <summary>
        /// Creates and configures the GnuPG wrapper for the task.
        /// </summary>
        /// <param name="config">The task configuration. (<see cref="IQTaskConfigBase"/> object)</param>
        /// <returns>A configured and initilized <see cref="GnuPGWrapper21"/>.</returns>
        protected override GnuPGWrapper21 CreateGpgWrapper(QTaskConfig config)
        {
            GnuPGWrapper21 wrapper = base.CreateGpgWrapper(config);

            if (config != null)
            {
                if (!config.AsciiArmor)
                    config.HideGnuPGVersion = true;

                wrapper.AlwaysTrust = config.AlwaysTrust;
                wrapper.AsciiArmor = config.AsciiArmor;
                wrapper.Comment = config.Comment;
                wrapper.EncryptWithMdc = config.EncryptWithMdc;
                wrapper.HideGnuPGVersion = config.HideGnuPGVersion;
                wrapper.NoAutoKeyLocate = config.NoAutoKeyLocate;
                wrapper.NoAutoKeyRetrieve = config.NoAutoKeyRetrieve;
                wrapper.Originator = config.Originator;
                wrapper.Passphrase = config.Passphrase;
                wrapper.SetFileName = config.RealFilename;

                if (config.IsEncryptCommand && !string.IsNullOrEmpty(config.Originator))
                    config.Recipients.AddIfNotExists(config.Originator);

                wrapper.Recipients = config.Recipients;
            }
            return wrapper;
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
            QTaskResultEncryptSign result = new QTaskResultEncryptSign(base.EvalWrapperResult(wrapper, wrapperOut, dtStarted));

            if (this.GetConfig().IsEncryptCommand)
                result.EncryptResult = StatusEvaluator.EvalStatusInfoAfterEncrypt(result.GnupgStatusString);
            if (this.GetConfig().IsSignCommand)
                result.SignResult = StatusEvaluator.EvalStatusInfoAfterSign(result.GnupgStatusString, true);

            string stopLine = "-----BEGIN PGP SIGNATURE-----";
            if (this.GetConfig().IsSignCommand && !this.GetConfig().IsEncryptCommand)
                stopLine = "-----END PGP SIGNED MESSAGE-----";

            if (this.GetConfig().AsciiArmor)
                result.OutputData = CorrectMessageArmor(result.OutputData, this.GetConfig().Charset, stopLine);

            return result;
        }
        /// <summary>
        /// Hot fix to insert a charset line after the first empty line following the stop line.
        /// </summary>
        private static Stream CorrectMessageArmor(Stream msgStream, Encoding encoding, string stopLine)
        {
            MemoryStream ms = new MemoryStream();
            msgStream.Seek(0, SeekOrigin.Begin);
            using (StreamReader sr = new StreamReader(msgStream))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (line != stopLine)
                    {
                        byte[] buf = encoding.GetBytes(line + System.Environment.NewLine);
                        ms.Write(buf, 0, buf.Length);
                    }
                    else
                    {
                        byte[] buf = encoding.GetBytes(line + System.Environment.NewLine);
                        ms.Write(buf, 0, buf.Length);

                        bool emptyLineAdded = false;

                        while (!sr.EndOfStream)
                        {
                            line = sr.ReadLine();

                            if (!emptyLineAdded && string.IsNullOrEmpty(line))
                            {
                                emptyLineAdded = true;

                                byte[] encbuf = encoding.GetBytes(CoreStaticConstants.AppMixedContentTypeDescription + encoding.BodyName + System.Environment.NewLine);
                                ms.Write(encbuf, 0, encbuf.Length);
                            }

                            buf = encoding.GetBytes(line + System.Environment.NewLine);
                            ms.Write(buf, 0, buf.Length);
                        }

                        return ms;
                    }
                }

                return ms;
            }
        }
    }
}
