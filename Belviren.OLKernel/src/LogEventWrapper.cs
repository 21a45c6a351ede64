/*
 * Writes one event log line for a wrapper. LogCommon.FormatLog combines the title, the wrapper's
 * ToString, the info and the time, and the result goes to the cEvents group.
 */
using Belviren.Tools;
using Belviren.Tools.Logging;
using Belviren.OLKernel.EventWrapper;

namespace Belviren.OLKernel
{
    public static class LogEventWrapper
    {
        public static void LogString(ItemEventWrapper ev, string evTitle, string info = "", long time = -1, GupLogger.EGupLogType logType = GupLogger.EGupLogType.eCONSOLE)
        {
            string s = LogCommon.FormatLog(evTitle, ev.ToString(), info, time);
            Environment.Library.LogGroup(LogCommon.cEvents).LogString(s, logType, false, false, null);
        }
    }
}
