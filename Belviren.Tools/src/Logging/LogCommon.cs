/*
 * Builds the fixed-width event line that GupFastLogger writes for its event-style entries.
 */
using System;
using System.Management;
using static Belviren.Tools.Logging.GupLogger;


namespace Belviren.Tools.Logging
{
    public static class LogCommon
    {
        public static string FormatLog(string ev, string data, string info = "", long time = -1)
        {
            // Events that do not start with FUNC, TIME or STACK get FUNC put in front.
            bool onEv = ev.StartsWith("FUNC") || ev.StartsWith("TIME") || ev.StartsWith("STACK");
            if(time < 0)
            {
                time = 0;
            }
            ev = String.Format( "{0}{1}", ev, time.ToString().PadLeft( 4, '0' ) ); // EV(Func),END(step) or PASSED(step)
            bool bInfo = !string.IsNullOrEmpty(info);
            // For example ev "enter", time -1 and data "A.B" give "FUNC", then "enter0000" padded
            // to 16, then "A.B" padded to 36.
            String evStr = String.Format("{0}{1}{2}{3}", (onEv ? String.Empty : "FUNC"), ev.PadRight(16), data.PadRight(36), (bInfo ? ") REMARK) " + info : string.Empty));
            return evStr;
        }
    }
}
