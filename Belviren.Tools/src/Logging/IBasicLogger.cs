/*
 * The logger surface shared by the file logger, the module loggers and the mail item layers:
 * one formatted event line plus the four level shortcuts and exception logging.
 */
using System;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    public interface IBasicLogger
    {
        void LogString(string ev, string data, string info = "", long time = -1, EGupLogType logType = EGupLogType.LogDebug);
        void LogException(Exception ex);
        void LogNormal(string msg);
        void LogAlways(string msg);
        void LogDetail(string msg);
        void LogError(string msg);
    }
}
