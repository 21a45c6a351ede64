/*
 * Keeps a timer's next due time and last run time in two DateTime configuration properties, so its
 * schedule is held in configuration rather than only in memory. Both constructors pass the hook,
 * interval and data to the base timer and then call Init, which rejects a null accessor or an
 * empty name and binds the properties. NextEvent reads and writes ticks straight through the
 * stored next-due value.
 */
using System;

namespace Belviren.Tools
{
    // class to store its state in configuration
    public class FensatecPersistentTimer : FensatecTimer
    {
        private string timerNamex;
        private DateTimeConfigProperty nextDue;
        private DateTimeConfigProperty lastRunx;

        public FensatecPersistentTimer(IPropAccessor propAccessor, string timerName, EventHandler timerEventHook, int milliseconds = 1000, object timerData = null) : base(timerEventHook, milliseconds, timerData)
        {
            Init(propAccessor, timerName);
        }

        public FensatecPersistentTimer(IPropAccessor propAccessor, string timerName, FensatecTimerEventHandler timerEventHookFensaTec, int milliseconds = 1000, object timerData = null) : base(timerEventHookFensaTec, milliseconds, timerData)
        {
            Init(propAccessor, timerName);
        }

        private void Init(IPropAccessor propAccessor, string timerName)
        {
            if (string.IsNullOrEmpty(timerName))
            {
                throw new ArgumentException("timerName is a mandatory reference parameter");
            }

            if (propAccessor == null)
            {
                throw new ArgumentException("propAccessor is a mandatory reference parameter");
            }

            timerNamex = timerName;
            // Both properties share the path built from "Timers" and the timer name, so two timers
            // given the same name read and write the same stored values.
            nextDue = PropHandler.GetPropObjConfPath<DateTimeConfigProperty>(propAccessor, "NextDue", PropHandler.CombinePath("Timers", timerNamex), DateTime.Now, true);
            lastRunx = PropHandler.GetPropObjConfPath<DateTimeConfigProperty>(propAccessor, "LastRun", PropHandler.CombinePath("Timers", timerNamex), DateTime.Now, true);
        }

        protected override long NextEvent
        {
            get => nextDue.Value.Ticks;
            set
            {
                NextRun = nextDue.Value = new DateTime(value);
                // Zero ticks (DateTime.MinValue) also stamps the current time as the last run.
                if (value == default)
                {
                    LastRun = lastRunx.Value = DateTime.Now;
                }
            }
        }
    }
}
