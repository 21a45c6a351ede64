using System;
using System.IO;
using System.Text;
using static Belviren.GPG.GnuPG;
using Belviren.GPG;

namespace Belviren.GpgQueue
{
    /// <summary>
    /// A base queue task result.
    /// </summary>
    public class QTaskResult : IQTaskResult, IDisposable
    {
        private QTaskResultStatus status;
        private TimeSpan duration;
        private Stream outputData;
        private string gnupgStatusString;
        private int exitCode;
        private bool closeOutputStreamOnDispose;

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskResult"/> class.
        /// </summary>
        public QTaskResult()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskResult"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        public QTaskResult(IQTaskResult result)
            : this()
        {
            this.GnupgExitCode = result.GnupgExitCode;
            this.Duration = result.Duration;
            this.GnupgStatusString = result.GnupgStatusString;
            this.OutputData = result.OutputData;
            this.Status = result.Status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QTaskResult"/> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public QTaskResult(Exception exception)
            : this()
        {
            this.GnupgExitCode = -255;
            this.GnupgStatusString = exception.Message;
            this.Status = QTaskResultStatus.Exception;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="QTaskResult" /> class.
        /// </summary>
        ~QTaskResult()
        {
            this.Dispose();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.outputData != null)
            {
                if (this.CloseOutputStreamOnDispose)
                    this.outputData.Close();
                this.outputData = null;
            }
        }

        /// <summary>
        /// Gets or sets the status of the task.
        /// </summary>
        public QTaskResultStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        /// <summary>
        /// Gets a value indicating whether GnuPG completly succeeded.
        /// </summary>
        /// <value><c>true</c> if gnu pg run succeeded; otherwise, <c>false</c>.</value>
        public virtual bool TaskSucceeded
        {
            get
            {
                return (this.Status == QTaskResultStatus.Ok ||
                        this.Status == QTaskResultStatus.OkRestricted);
            }
        }

        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        public TimeSpan Duration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }

        /// <summary>
        /// Gets or sets the output data of the task.
        /// </summary>
        public Stream OutputData
        {
            get
            {
                if (this.outputData == null)
                    return this.outputData;

                try
                {
                    if (this.outputData.CanSeek)
                        this.outputData.Position = 0;
                }
                catch
                {
                    this.outputData = null;
                }

                return this.outputData;
            }
            set
            {
                this.outputData = value;
            }
        }

        /// <summary>
        /// Gets or sets the GnuPG status string.
        /// </summary>
        public string GnupgStatusString
        {
            get { return this.gnupgStatusString; }
            set { this.gnupgStatusString = value; }
        }

        /// <summary>
        /// Gets or sets the gnupg exit code.
        /// </summary>
        public int GnupgExitCode
        {
            get { return this.exitCode; }
            set { this.exitCode = value; }
        }

        /// <summary>
        /// Convinient method to gives the body in a string object.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <returns>A string with body text.</returns>
        public string ToString(Encoding encoding)
        {
            if (this.OutputData != null)
                return new StreamReader(this.OutputData, encoding).ReadToEnd();

            return null;
        }

        /// <summary>
        /// Gets the failure of the task as an exception: its message is the GnuPG status or the caught exception's message.
        /// </summary>
        public Exception GetException()
        {
            return new Belviren.GPGWrapper.GnuPGException(this.GnupgStatusString);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the OutputData stream, if available should be closed on dispose operation.
        /// </summary>
        /// <value><c>true</c> if [close output stream on dispose]; otherwise, <c>false</c>.</value>
        public bool CloseOutputStreamOnDispose
        {
            get { return this.closeOutputStreamOnDispose; }
            set { this.closeOutputStreamOnDispose = value; }
        }
    }
}
