/*
 * Scope logger: logs entering a function when created and leaving it, with the elapsed time, when
 * disposed (used in using blocks). The function name is the caller's unless one is given.
 */
using System;
using System.Diagnostics;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    public class GupAutomaticLogger : IDisposable
    {
        private readonly IBasicLogger _logger;
        private readonly EGupLogType _logType;
        private readonly string _info;
        /// <summary>
        /// Started by the field initializer, before the constructor body runs, so the elapsed time
        /// covers the enter line and everything up to Dispose.
        /// </summary>
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private string _functionName;
        /// <summary>
        /// Captured only when no name was given and the type is enabled, so disabled loggers skip
        /// the stack walk; FunctionName turns it into a name only when first asked.
        /// </summary>
        private StackFrame _caller;
        private bool _disposed;

        public GupAutomaticLogger()
            : this(null, EGupLogType.LogFunc, null, null, 2)
        { }

        public GupAutomaticLogger(string functionName)
            : this(null, EGupLogType.LogFunc, functionName, null, 2)
        { }

        public GupAutomaticLogger(EGupLogType logType, string functionName, string info)
            : this(null, logType, functionName, info, 2)
        { }

        public GupAutomaticLogger(IBasicLogger logger, EGupLogType logType, string functionName, string info)
            : this(logger, logType, functionName, info, 2)
        { }

        private GupAutomaticLogger(IBasicLogger logger, EGupLogType logType, string functionName, string info, int skipFrames)
        {
            _logger = logger ?? GetBasicLogger();
            _logType = logType;
            _functionName = functionName;
            _info = info;
            if (string.IsNullOrEmpty(functionName) && GupLogger.LogLevelEnabled(logType))
            {
                // Frame 0 is this constructor, 1 the public constructor that chained here and 2
                // its caller; a derived class adds one more frame through LogFrameOffset, whose
                // override already answers here, before the derived constructor body runs.
                _caller = new StackFrame(skipFrames + LogFrameOffset(), false);
            }
            // The enter line carries time -1, meaning none; the leave line in Dispose carries the
            // elapsed milliseconds.
            Log("enter", -1);
        }

        /// <summary>Extra frames between the public constructor and its caller (derived constructors).</summary>
        protected virtual int LogFrameOffset()
        {
            return 0;
        }

        public string FunctionName
        {
            get
            {
                if (string.IsNullOrEmpty(_functionName) && _caller != null)
                {
                    var method = _caller.GetMethod();
                    // Cached in _functionName, so the frame is resolved only once; for example a
                    // caller Form1.OnLoad gives "Form1.OnLoad", and a frame without a method gives
                    // "?".
                    _functionName = method == null ? "?" : method.DeclaringType?.Name + "." + method.Name;
                }
                // Empty when a name was neither given nor captured.
                return _functionName ?? string.Empty;
            }
        }

        public long ElapsedMilliseconds
        {
            get { return _watch.ElapsedMilliseconds; }
        }

        private void Log(string ev, long time)
        {
            if (GupLogger.LogLevelEnabled(_logType))
            {
                _logger.LogString(ev, FunctionName, _info ?? string.Empty, time, _logType);
            }
        }

        public void LogElapsedTime(string text, EGupLogType logType)
        {
            // Checks the level passed here, not the logger's own type, so a timing line can be
            // written at a different level than enter and leave.
            if (GupLogger.LogLevelEnabled(logType))
            {
                _logger.LogString("TIME", FunctionName, text, ElapsedMilliseconds, logType);
            }
        }

        public void LogNormal(string msg)
        {
            // Not gated by this class's level check; any filtering is left to the underlying
            // logger.
            _logger.LogString("FUNC", FunctionName, msg, -1, EGupLogType.LogDebug);
        }

        public virtual void Dispose()
        {
            // Repeated Dispose calls write only one leave line.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Log("leave", ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Scope logger whose lines carry the elapsed time (time category).
    /// </summary>
    public class GupAutoLoggerTimeStamp : GupAutomaticLogger
    {
        public GupAutoLoggerTimeStamp()
            : base(EGupLogType.LogTime, null, null)
        { }

        public GupAutoLoggerTimeStamp(string functionName, string info)
            : base(EGupLogType.LogTime, functionName, info)
        { }

        protected override int LogFrameOffset()
        {
            // One extra frame: this constructor sits between the base public constructor and the
            // real caller.
            return 1;
        }
    }

    /// <summary>
    /// The same scope logger under its second name.
    /// </summary>
    public class FensatecAutomaticLogger : GupAutomaticLogger
    {
        public FensatecAutomaticLogger()
            : base(EGupLogType.LogFunc, null, null)
        { }

        protected override int LogFrameOffset()
        {
            return 1;
        }
    }
}
