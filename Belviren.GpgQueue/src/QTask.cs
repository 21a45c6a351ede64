/*
 * Runs one GnuPG command as a unit of work. The caller fills InputData, then Start (or ExecuteTask
 * or StartAsync) rewinds it, builds a GnuPGWrapper21 from the task config and the global language
 * setting, and executes it into a memory stream. The exit code, status string, output and elapsed
 * time go into a QTaskResult, which replaces the default result the constructor created.
 * WorkingStatus moves to Started on entry and to Stopped in the finally block, and Stop polls for
 * that. Dispose clears config and result, so Result reads null afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Belviren.GPG;
using Belviren.Tools;
using Belviren.GPGWrapper;
using Belviren.GpgQueue;

namespace Belviren.GpgQueue
{
    public class QTask : IQTask, IDisposable
    {
        /// <summary>
        /// Raised by SetWorkingStatus only when the status value actually differs from the previous
        /// one.
        /// </summary>
        public event EventHandler WorkingStatusChanged;
        #region Implementierung IQTask

        private Guid guid;
        private QTaskWorkingStatus workingstatus;

        /// <summary>
        /// A new Guid is assigned lazily on the first read and then kept, so every later read
        /// returns that same value.
        /// </summary>
        public Guid Id
        {
            get
            {
                if (guid == Guid.Empty)
                {
                    guid = Guid.NewGuid();
                }

                return guid;
            }
        }

        private DateTime createdAt;
        public DateTime CreatedAt
        {
            get
            {
                return createdAt;
            }
        }
        private void _SetCreatedAt( DateTime createdAt )
        {
            this.createdAt = createdAt;
        }

        QTaskConfig config;

        private protected QTaskConfig GetConfig()
        {
            return this.config;
        }

        private protected void SetConfig( QTaskConfig config )
        {
            this.config = config;
        }

        private Stream _InputData;
        public Stream InputData
        {
            get
            {
                return _InputData;
            }
            set
            {
                _InputData = value;
            }
        }

        IQTaskResult result;
        private IQTaskResult _Result
        {
            get
            {
                return result;
            }
        }
        private void _SetResult( IQTaskResult result )
        {
            this.result = result;
        }

        public IQTaskResult Result
        {
            get
            {
                return _Result;
            }
        }

        public QTaskWorkingStatus WorkingStatus
        {
            get
            {
                return workingstatus;
            }
        }
        /// <summary>
        /// Stores the new status every time but compares against the old value first, so setting
        /// Started twice fires the event once.
        /// </summary>
        internal void SetWorkingStatus( QTaskWorkingStatus newstatus )
        {
            bool changed = false;
            if ( this.workingstatus != newstatus )
                changed = true;

            this.workingstatus = newstatus;
            if ( changed )
            {
                _OnWorkingStatusChanged( this.WorkingStatus );
            }
        }
        #endregion

        /// <summary>
        /// The args carry the status passed in; with no subscribers the null check makes the call
        /// do nothing.
        /// </summary>
        private void _OnWorkingStatusChanged( QTaskWorkingStatus workingstatus )
        {
            if ( WorkingStatusChanged != null )
                WorkingStatusChanged( this, new QTaskStatusChangedEventArgs( workingstatus ) );
        }

        /// <summary>
        /// CreatedAt records local time, and a default QTaskResult is set, so Result is non-null
        /// before Start runs.
        /// </summary>
        public QTask( QTaskConfig config )
        {
            _SetCreatedAt( DateTime.Now );
            SetConfig( config );

            // An empty MemoryStream is the default input; callers write into it or replace it
            // before Start.
            InputData = new MemoryStream();
            _SetResult( new QTaskResult() );
        }

        /// <summary>
        /// The finalizer calls the virtual Dispose, so any override also runs on the finalizer
        /// thread.
        /// </summary>
        ~QTask()
        {
            Dispose();
        }

        /// <summary>
        /// Only clears references; after this, GetConfig and Result both return null.
        /// </summary>
        public virtual void Dispose()
        {
            SetConfig( null );
            _SetResult( null );
        }

        /// <summary>
        /// The language is written to the static GnuPGWrapper.GpgLanguage, so it applies beyond
        /// this one wrapper instance.
        /// </summary>
        protected virtual GnuPGWrapper21 CreateGpgWrapper( QTaskConfig config )
        {
            String language = Belviren.GpgQueue.Environment.GetConfig().Language;
            // Default is mapped to English before it reaches the wrapper.
            if ( language == LanguageTypes.Default )
            {
                language = LanguageTypes.English;
            }
            GnuPGWrapper.GpgLanguage = language;

            // Version 2.2 is requested and the result is cast to GnuPGWrapper21; a wrapper of
            // another type would throw InvalidCastException here.
            GnuPGWrapper21 gpgwrapper = (GnuPGWrapper21)GnuPG.GetGnuPGWrapper( new Version( 2, 2 ), true ); ;
            gpgwrapper.LoggingMethod = new Belviren.GPGWrapper.GnuPGWrapper.LoggingDelegate( Belviren.Tools.Logging.GupLogger.LogString );
            gpgwrapper.HomeDir = config.OpenPGP_HomeDir;
            // One configured path is split in two, for example /opt/gpg/bin/gpg gives the
            // BinDirectory /opt/gpg/bin and the executable gpg.
            gpgwrapper.BinDirectory = Path.GetDirectoryName( config.OpenPGP_Executable );
            gpgwrapper.GPGExecutable = Path.GetFileName( config.OpenPGP_Executable );
            gpgwrapper.StatusFile = GupFileDirectory.GetGpgp4oTempFilename();
            gpgwrapper.ProcessTimeOutMilliseconds = config.ProcessTimeoutMilliseconds;
            gpgwrapper.Command = config.OpenPGP_Command;
            return gpgwrapper;
        }

        public virtual bool Start()
        {
            DateTime dtStarted = DateTime.Now;
            GnuPGWrapper21 gnupgWrapper = null;
            MemoryStream msWrapperOut = new MemoryStream();

            try
            {
                SetWorkingStatus( QTaskWorkingStatus.Started );

                // This exception lands in the general catch below, which stores it as the result
                // and rethrows; finally still sets Stopped.
                if (InputData == null)
                {
                    throw new System.InvalidOperationException("InputData is null");
                }

                // Resetting the input data stream to the beginning
                InputData.Position = 0;

                gnupgWrapper = CreateGpgWrapper( GetConfig() );
                gnupgWrapper.Execute( InputData, msWrapperOut, GetConfig().CodePage );

                // The default result is replaced only after Execute returns, and success means
                // exit code zero.
                _SetResult( EvalWrapperResult( gnupgWrapper, msWrapperOut, dtStarted ) );
                return Result.TaskSucceeded;
            }
            catch ( GnuPGCommandException _ex )
            {
                // Some commands cannot be controlled therefore they throw random exceptions
                // here we handle those exceptions and try to find what went wrong

                // Exceptions are thrown due to stderr warnings
                _SetResult( EvalWrapperResult( gnupgWrapper, msWrapperOut, dtStarted ) );

                // DELETE / MOVE commands use --show-file-name for output
                // if the file is found but not allowed to be caught they will rise an exception
                //   e. g. on 2 files are found & allowed and 1 file is found but not allowed:
                //   exception will be thown but 2 files were found (--show-file-name lists found files)
                if ( GetConfig().OpenPGP_Command == Commands.Delete || GetConfig().OpenPGP_Command == Commands.Move )
                {
                    // Overrides the status computed from the exit code, so these two commands
                    // count as succeeded even when gpg reported a failure.
                    Result.Status = QTaskResultStatus.OkRestricted;
                }

                // Exception is thrown also when the command succeeds, if debug is enabled
                if ( !Result.TaskSucceeded ||
                    Belviren.Tools.Logging.GupLogger.LogLevelEnabled( Belviren.Tools.Logging.GupLogger.EGupLogType.LOG_DEBUG ) )
                {
                    Belviren.Tools.Logging.GupLogger.LogException( _ex, true );
                }

                return Result.TaskSucceeded;
            }
            catch(GnuPGDefaultKeyException)
            {
                // The stored result and the thrown exception are separate instances carrying the
                // same missing-key message.
                Belviren.GPGWrapper.GnuPGException ExGnuPG = new Belviren.GPGWrapper.GnuPGException(Belviren.GPG.Properties.Resources.STR_MISSING_KEY_EXCEPTION);
                _SetResult(new QTaskResult(ExGnuPG));
                throw new Belviren.GPGWrapper.GnuPGException(Belviren.GPG.Properties.Resources.STR_MISSING_KEY_EXCEPTION);
            }
            catch ( GnuPGException ex )
            {
                // The exception is kept in Result and then rethrown, so callers see both the throw
                // and a failed result.
                _SetResult( new QTaskResult( ex ) );
                throw;
            }
            catch (Exception ex)
            {
                _SetResult( new QTaskResult( ex ) );
                throw;
            }
            finally
            {
                // Note: This is to allow result processing even when
                // the task instance is disposed.
                // The resulting stream will be closed later.
                SetWorkingStatus( QTaskWorkingStatus.Stopped );
                // This runs after the status is already Stopped, so a thread waiting in Stop can
                // wake before the flag is set.
                Result.CloseOutputStreamOnDispose = true;
            }
        }

        /// <summary>
        /// Runs the task (the name its callers use for <see cref="Start"/>).
        /// </summary>
        public bool ExecuteTask()
        {
            // Same return value and exceptions as Start.
            return Start();
        }

        /// <summary>
        /// Interrupts the running gpg process of the task; with waitForTermination it returns once the task stopped.
        /// </summary>
        public bool Stop( bool waitForTermination )
        {
            // When the task is not Started or Running there is nothing to interrupt, and the call
            // returns true.
            if ( WorkingStatus != QTaskWorkingStatus.Started && WorkingStatus != QTaskWorkingStatus.Running )
                return true;

            // The call goes to the static GnuPGWrapper rather than to this task's wrapper
            // instance.
            GnuPGWrapper.InterruptExecute();
            // Polls every 20 ms until Start's finally block sets Stopped; without
            // waitForTermination it returns right away.
            while ( waitForTermination && WorkingStatus != QTaskWorkingStatus.Stopped )
                System.Threading.Thread.Sleep( 20 );

            return WorkingStatus == QTaskWorkingStatus.Stopped;
        }

        /// <summary>
        /// Runs Start on the thread pool. The bool it returns is dropped, and exceptions surface
        /// through the returned Task.
        /// </summary>
        public virtual Task StartAsync()
        {
            return Task.Factory.StartNew( () => Start() );
        }

        /// <summary>
        /// Duration is measured from the dtStarted that Start captured, so it includes wrapper
        /// creation as well as the gpg run.
        /// </summary>
        protected virtual QTaskResult EvalWrapperResult( GnuPGWrapper21 wrapper, Stream wrapperOut, DateTime dtStarted )
        {
            return new QTaskResult()
            {
                Duration = DateTime.Now.Subtract( dtStarted ),
                OutputData = wrapperOut,
                GnupgStatusString = wrapper.LastStatusString,
                GnupgExitCode = wrapper.Exitcode,
                Status = GetTaskStatus( wrapper )
            };
        }

        /// <summary>
        /// Exit code 0 gives Ok, and any other value, negative included, gives Failed.
        /// </summary>
        protected QTaskResultStatus GetTaskStatus( GnuPGWrapper21 wrapper )
        {
            if ( wrapper.Exitcode != 0 )
            {
                return QTaskResultStatus.Failed;
            }
            else
            {
                return QTaskResultStatus.Ok;
            }
        }
    }
}
