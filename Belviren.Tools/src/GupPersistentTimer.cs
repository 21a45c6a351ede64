/*
 * GupPersistentTimer is FensatecPersistentTimer under its second name.
 */
using System;

namespace Belviren.Tools
{
    /// <summary>
    /// Both constructors pass every argument unchanged to FensatecPersistentTimer, so either name
    /// builds the same timer.
    /// </summary>
    public class GupPersistentTimer : FensatecPersistentTimer
    {
        public GupPersistentTimer(IPropAccessor propAccessor, string timerName, EventHandler timerEventHook, int milliseconds = 1000, object timerData = null)
            : base(propAccessor, timerName, timerEventHook, milliseconds, timerData) { }

        /// <summary>
        /// This overload takes the handler that receives the timer and its TimerData, instead of an
        /// EventHandler.
        /// </summary>
        public GupPersistentTimer(IPropAccessor propAccessor, string timerName, FensatecTimerEventHandler timerEventHook, int milliseconds = 1000, object timerData = null)
            : base(propAccessor, timerName, timerEventHook, milliseconds, timerData) { }
    }
}
