/*
 * Formats event lines with LogCommon.FormatLog and sends them to an IBasicLogger chosen by level,
 * falling back to GupLogger's shared logger when none is given. DurationLog logs a line when
 * created and an "end" line with the elapsed milliseconds when disposed, both at LogDebug through
 * logDuration; DurationBasicLogger builds a GupAutomaticLogger at LogFunc.
 */
using System;
using System.Management;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    public static class LogEvent
    {

        // everybody should use GupLogger.LogLevelEnabled(GupLogger.EGupLogType.LogError)...
        public static void LogString( IBasicLogger logger, string evTitle, string data, string info = "", long time = -1, EGupLogType logType = EGupLogType.LogDebug)
        {
            string evStr = LogCommon.FormatLog(evTitle, data, info, time);

            IBasicLogger usedLogger =( logger != null) ?logger: GupLogger.GetBasicLogger();
            switch( GupFastLogger.BaseLevel( logType ) )
            {
                case EGupLogType.LogAlways:
                    usedLogger.LogAlways(evStr);
                    break;
                case EGupLogType.LogFatal:
                case EGupLogType.LogError:
                    usedLogger.LogError(evStr);
                    break;
                case EGupLogType.LogDebug:
                case EGupLogType.LogInfo:
                    usedLogger.LogNormal(evStr);
                    break;
                case EGupLogType.LogFunc:
                case EGupLogType.LogTime:
                case EGupLogType.LogStack:
                    usedLogger.LogDetail(evStr);
                    break;
                default:
                    break;
            }
        }

        public static void LogString( string ev, string data, string info = "", long time = -1)
        {
            LogString( null, ev, data, info, time, EGupLogType.LogDebug);
        }

        /// <summary>
        /// Elapsed time is Environment.TickCount minus the start, in milliseconds; e.g. start 1000
        /// and now 1250 log 250. A null or empty title becomes "time".
        /// </summary>
        static void logDuration( IBasicLogger userLogger, int startTime, string title, string data, string info )
        {
            title = String.IsNullOrEmpty( title ) ? "time" : title;
            userLogger.LogString( title, data, info, (System.Environment.TickCount - startTime), EGupLogType.LogDebug );
        }

        public class DurationBasicLogger : GupAutomaticLogger
        {
            /// <summary>
            /// The logger's ToString() becomes the fourth base argument, or null when no logger is
            /// given.
            /// </summary>
            public DurationBasicLogger( string evTitle, IBasicLogger logger = null )
                : base( logger, EGupLogType.LogFunc, evTitle, (logger == null) ?null: logger.ToString() )
            { }
        }

        public class DurationLog : IDisposable
        {
            string _evTitle;
            string _data;
            string _info;
            long _startTime;
            IBasicLogger _useLogger;
            public DurationLog( string data, IBasicLogger logger = null )
            {
                InitBase( null, data, string.Empty, logger );
            }
            public DurationLog( string evTitle, string data, string info = null, IBasicLogger logger = null)
            {
                InitBase(evTitle, data, info, logger);
            }
            protected void InitBase(string evTitle, string data, string info, IBasicLogger logger = null)
            {
                this._evTitle = evTitle;
                this._data = data;
                _info = info;
                _useLogger = (logger == null) ? GupLogger.GetBasicLogger() : logger;
                _startTime = System.Environment.TickCount;
                // Logged at construction, so the start line carries the few milliseconds since
                // TickCount was read.
                logDuration( _useLogger, (int)this._startTime, this._evTitle, this._data, _info );
            }
            public void Dispose()
            {
                // A _startTime of zero marks an instance already disposed, so a second Dispose
                // writes no second "end" line.
                if( _startTime != 0 )
                {
                    logDuration( _useLogger, (int)this._startTime, "end", this._data, this._info );
                    this._startTime = 0;
                }
            }
        }

    }
}
