/*
 * The file logger behind GupLogger and the module loggers: filters by level, masks private data
 * unless told not to, and appends one line per entry to the log file once logging is started
 * (and to the debug trace).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    /// <summary>
    /// Keeps one writer and a set of messages already logged, both under _lock; the level is read
    /// and set without the lock.
    /// </summary>
    public class GupFastLogger : IBasicLogger
    {
        private readonly object _lock = new object();
        /// <summary>
        /// Keys used by LogStringOnce, shortName and message joined by "|"; entries are never
        /// removed.
        /// </summary>
        private readonly HashSet<string> _loggedOnce = new HashSet<string>();
        private StreamWriter _writer;
        /// <summary>
        /// Holds the name as it was set, which may be an alias; every comparison goes through
        /// BaseLevel.
        /// </summary>
        private EGupLogType _logLevel = cDefaultLogType;

        public void StartLogging(string fileName)
        {
            lock (_lock)
            {
                // Closes any file already open, so calling StartLogging again switches files
                // instead of keeping a second writer.
                StopLogging();
                string dir = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // Appends to an existing file, lets other handles read and write it meanwhile, and
                // flushes after each line so every entry is on disk at once.
                _writer = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8) { AutoFlush = true };
            }
        }

        public void StopLogging()
        {
            lock (_lock)
            {
                if (_writer != null)
                {
                    _writer.Dispose();
                    _writer = null;
                }
            }
        }

        /// <summary>
        /// The level of a log type on the scale None (0) .. LogStack (8). The names callers use
        /// besides the nine base levels are placed on that scale; a value no name has (for example
        /// an or-ed combination) counts as the most detailed level.
        /// </summary>
        internal static EGupLogType BaseLevel(EGupLogType type)
        {
            switch (type)
            {
                case EGupLogType.None:
                case EGupLogType.LogAlways:
                case EGupLogType.LogFatal:
                case EGupLogType.LogError:
                case EGupLogType.LogDebug:
                case EGupLogType.LogInfo:
                case EGupLogType.LogFunc:
                case EGupLogType.LogTime:
                case EGupLogType.LogStack:
                    return type;
                case EGupLogType.Always:
                case EGupLogType.eCONSOLE:
                case EGupLogType.Quiet:
                case EGupLogType.Application:
                    return EGupLogType.LogAlways;
                case EGupLogType.Fatal:
                case EGupLogType.Corruption:
                case EGupLogType.eHighError:
                case EGupLogType.Severe:
                    return EGupLogType.LogFatal;
                case EGupLogType.Error:
                case EGupLogType.eConfigError:
                case EGupLogType.Exception:
                case EGupLogType.Config:
                case EGupLogType.Warning:
                case EGupLogType.Warn:
                case EGupLogType.WARN:
                case EGupLogType.eWarning:
                case EGupLogType.MajorWarning:
                case EGupLogType.Gpg:
                    return EGupLogType.LogError;
                case EGupLogType.Debug:
                case EGupLogType.DEBUG:
                case EGupLogType.LOG_DEBUG:
                case EGupLogType.Normal:
                case EGupLogType.eNormal:
                case EGupLogType.Log:
                case EGupLogType.LAuto:
                    return EGupLogType.LogDebug;
                case EGupLogType.Info:
                case EGupLogType.Information:
                case EGupLogType.TechInfo:
                case EGupLogType.Notice:
                    return EGupLogType.LogInfo;
                case EGupLogType.Detail:
                case EGupLogType.eTrace:
                case EGupLogType.GPGLogging:
                case EGupLogType.OLCryptoMediatorLogging:
                    return EGupLogType.LogFunc;
                case EGupLogType.DebugBulk:
                    return EGupLogType.LogTime;
                default:
                    return EGupLogType.LogStack;
            }
        }

        public bool LogLevelEnabled(EGupLogType logType)
        {
            EGupLogType level = BaseLevel(logType);
            // Both sides pass through BaseLevel, so an alias such as Warning is compared as
            // LogError against the setting's base level by numeric value; a type that maps to None
            // is never logged.
            return level != EGupLogType.None && level <= BaseLevel(_logLevel);
        }

        public void SetLogLevel(EGupLogType logLevel, bool force)
        {
            // Without force the level may only become more detailed.
            if (force || BaseLevel(logLevel) > BaseLevel(_logLevel))
            {
                // Stores the requested name itself, which GetLogLevel then returns; a request at
                // the same base level is ignored unless forced.
                _logLevel = logLevel;
            }
        }

        public EGupLogType GetLogLevel()
        {
            return _logLevel;
        }

        public void LogString(string str, int logType, int modifyString)
        {
            // A modifyString of 0 disables masking; any other value keeps it on.
            LogString(str, (EGupLogType)logType, modifyString == 0);
        }

        public void LogString(string str, EGupLogType logType = EGupLogType.LogFunc, bool disableMaskingData = false, bool showCallStack = false, string shortName = "", GupAutomaticLogger usedLogger = null)
        {
            // Filtering first skips masking and formatting for messages that would be dropped
            // anyway.
            if (!LogLevelEnabled(logType))
            {
                return;
            }
            // Masking runs before the function name and call stack are added, so those parts are
            // written unmasked.
            str = maskSetupLogStr(str ?? string.Empty, disableMaskingData);
            if (usedLogger != null)
            {
                str = usedLogger.FunctionName + ": " + str;
            }
            if (showCallStack)
            {
                str += System.Environment.NewLine + System.Environment.StackTrace;
            }
            // Line layout: local time to the millisecond, the managed thread id right-aligned in
            // three columns (thread 7 gives "[  7]"), the base level name padded to nine, then the
            // optional short name and the message.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1,3}] {2,-9} {3}{4}", DateTime.Now, Thread.CurrentThread.ManagedThreadId,
                BaseLevel(logType), string.IsNullOrEmpty(shortName) ? string.Empty : shortName + ": ", str);
            // Goes to the trace outside the lock, even before StartLogging or after StopLogging.
            System.Diagnostics.Trace.WriteLine(line);
            lock (_lock)
            {
                // At process exit the runtime may already have finalized the file stream.
                if (_writer != null && _writer.BaseStream.CanWrite)
                {
                    _writer.WriteLine(line);
                }
            }
        }

        public void LogStringOnce(string str, EGupLogType logType = EGupLogType.LogFunc, bool disableMaskingData = false, bool showCallStack = false, string shortName = "", GupAutomaticLogger usedLogger = null)
        {
            lock (_lock)
            {
                // The key is added before LogString checks the level, so a message filtered out
                // once is not written later even after the level changes.
                if (!_loggedOnce.Add(shortName + "|" + str))
                {
                    return;
                }
            }
            LogString(str, logType, disableMaskingData, showCallStack, shortName, usedLogger);
        }

        public void LogException(Exception ex, bool bError, bool bInner)
        {
            EGupLogType type = bError ? EGupLogType.LogError : EGupLogType.LogDebug;
            // With bInner the loop walks the InnerException chain, one entry per exception,
            // outermost first; without it only ex itself is logged, and a null ex logs nothing.
            for (Exception e = ex; e != null; e = bInner ? e.InnerException : null)
            {
                // Masking is disabled for exception text.
                LogString(e.GetType().FullName + ": " + e.Message + System.Environment.NewLine + e.StackTrace, type, true);
            }
        }

        #region IBasicLogger
        public void LogString(string ev, string data, string info = "", long time = -1, EGupLogType logType = EGupLogType.LogDebug)
        {
            // Formats the event through LogCommon.FormatLog and logs it at the given type, with
            // masking on.
            LogString(LogCommon.FormatLog(ev, data, info, time), logType);
        }

        public void LogException(Exception ex)
        {
            // Logs the whole inner-exception chain at the error level.
            LogException(ex, true, true);
        }

        public void LogNormal(string msg)
        {
            LogString(msg, EGupLogType.LogDebug);
        }

        public void LogAlways(string msg)
        {
            LogString(msg, EGupLogType.LogAlways);
        }

        public void LogDetail(string msg)
        {
            LogString(msg, EGupLogType.LogFunc);
        }

        public void LogError(string msg)
        {
            LogString(msg, EGupLogType.LogError);
        }
        #endregion
    }
}
