/*
 * Turns a text schedule into one bit per minute of a Monday-first week (7 × 1440 = 10080 bits,
 * index = day × 1440 + minute) and arms a one-shot timer for the next set minute. InitScheduler
 * stops any pending run, rebuilds the bits and arms the timer. Each tick re-arms through
 * SetupNextRun before raising Schedule, so the chain keeps itself going. The constructor chooses a
 * WinForms timer, a thread-pool timer or no timer, and StopScheduler, StartScheduler and Dispose
 * all branch on which one exists.
 */
using Belviren.Tools.Logging;
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace Belviren.Tools
{
    public class FensatecScheduler : FensatecDisposeHelper
    {
        private const int MinutesPerDay = 1440;
        private const int MaxMinOfWeek = 7 * MinutesPerDay;
        private const int SecondsPerMinute = 60;

        private string[] DayOfWeekNames;
        private BitArray weekTimes;
        private System.Threading.Timer schedulerTimer;
        private System.Windows.Forms.Timer schedulerFormsTimer;
        public EventHandler Schedule;

        /// <summary>
        /// Both flags true gives a WinForms timer. Only useInternalTimer gives a
        /// System.Threading.Timer. With useInternalTimer false both stay null, so starting and
        /// stopping do nothing.
        /// </summary>
        public FensatecScheduler(bool useFormsTimer = true, bool useInternalTimer = true)
        {
            DayOfWeekNames = Enum.GetNames(typeof(DayOfWeek));

            if (useFormsTimer && useInternalTimer)
            {
                schedulerFormsTimer = new System.Windows.Forms.Timer();
                schedulerFormsTimer.Tick += OnScheduleFormTick;
            }
            else if (useInternalTimer)
            {
                schedulerTimer = new System.Threading.Timer(RunSchedulerThreaded);
            }
        }

        /// <summary>
        /// Serves as the thread-pool timer callback. Like the forms tick, it computes and arms the
        /// next run first and then raises Schedule.
        /// </summary>
        public void RunSchedulerThreaded(object state)
        {
            SetupNextRun();
            Schedule?.Invoke(this, new EventArgs());
        }

        private void OnScheduleFormTick(object sender, EventArgs e)
        {
            SetupNextRun();
            Schedule?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Example: "Mo-Fr@0800#30,1200;Sa@1000" gives Monday to Friday at 08:00 and then every 30
        /// minutes, plus 12:00, and Saturday at 10:00. Entries split on ';' or '|', and each splits
        /// into days and times on '@'. A null or empty string leaves every bit clear and the timer
        /// stopped.
        /// </summary>
        public void InitScheduler(string times)
        {
            ModuleLog.GetGuplogicLogger().LogString("Scheduler.InitScheduler(" + times, FensatecLogger.EFensatecLogType.LogDebug);
            StopScheduler();
            weekTimes = new BitArray(MaxMinOfWeek, false);

            if (!string.IsNullOrEmpty(times))
            {
                var days = times.Split(new[] { ';', '|' }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < days.Length; i++)
                {
                    var dayratio = days[i].Split('@');
                    if (dayratio.Length != 2)
                    {
                        ModuleLog.GetGuplogicLogger().LogString("Scheduler.InitScheduler(Invalid Day Value: " + days[i], FensatecLogger.EFensatecLogType.LogError);
                        continue;
                    }

                    var dayParts = dayratio[0].Split(',');
                    foreach (var dpart in dayParts)
                    {
                        var dayrange = dpart.Split('-');
                        if (dayrange.Length < 1) { continue; }
                        var day = GetDayNrFromName(dayrange[0]);
                        var dayrangeTo = dayrange.Length > 1 ? GetDayNrFromName(dayrange[1]) : day;
                        if (day > -1 && dayrangeTo > -1)
                        {
                            // Walks from day to dayrangeTo inclusive and wraps past Sunday:
                            // "Sa-Mo" gives 5, then (0 − 5 + 7) % 7 = 2 more steps, so days 5, 6
                            // and 0.
                            for (int n = 0, d = day; n <= (dayrangeTo - day + 7) % 7; n++, d = (d + 1) % 7)
                            {
                                InitDayOfTheWeek(d, dayratio[1]);
                            }
                        }
                        else
                        {
                            ModuleLog.GetGuplogicLogger().LogString("Scheduler.InitScheduler(Invalid DayRange: " + days[i], FensatecLogger.EFensatecLogType.LogError);
                        }
                    }
                }
                SetupNextRun();
            }
        }

        private void InitDayOfTheWeek(int day, string dayparts)
        {
            var parts = dayparts.Split(',');
            string[] minutes;
            int time, minutesbetween;
            foreach (var p in parts)
            {
                minutes = p.Split('#');
                if (minutes.Length == 0) { continue; }
                // Times are HHmm numbers: "0830" parses to 830, which is hour 8, minute 30, and
                // sets bit 510 of that day. Values such as 2400 or 1260 fail the range check and
                // are dropped without a log entry.
                if (int.TryParse(minutes[0], out time))
                {
                    var hour = time / 100;
                    var min = time % 100;
                    if (hour <= 23 && min <= 59)
                    {
                        var minOfDay = hour * 60 + min;
                        weekTimes[day * MinutesPerDay + minOfDay] = true;

                        //are there repeating executions defined, so lets add this too
                        if (minutes.Length > 1)
                        {
                            if (int.TryParse(minutes[1], out time) && time > 0)
                            {
                                minutesbetween = minOfDay + time;
                                // Repeats stop at the end of the day: 2330#45 sets only 23:30,
                                // since 1410 + 45 is past 1440.
                                while (minutesbetween < MinutesPerDay)
                                {
                                    weekTimes[day * MinutesPerDay + minutesbetween] = true;
                                    minutesbetween += time;
                                }
                            }
                        }
                    }
                }
                else
                {
                    ModuleLog.GetGuplogicLogger().LogString("Scheduler.InitScheduler(Invalid HHmm: " + minutes[0], FensatecLogger.EFensatecLogType.LogError);
                }
            }
        }

        /// <summary>
        /// Matches the name as a case-insensitive prefix against the DayOfWeek names in enum order,
        /// Sunday first, so "S" resolves to Sunday and "T" to Tuesday. (i + 6) % 7 shifts the
        /// result to Monday = 0 … Sunday = 6. No match returns -1.
        /// </summary>
        private int GetDayNrFromName(string name)
        {
            for (int i = 0; i < DayOfWeekNames.Length; i++)
            {
                if (DayOfWeekNames[i].StartsWith(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return (i + 6) % 7;
                }
            }
            return -1;
        }

        private void StopScheduler()
        {
            if (schedulerFormsTimer != null) { schedulerFormsTimer.Stop(); }
            else
            {
                schedulerTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Interval in millisecond
        /// </summary>
        private void StartScheduler(int interval)
        {
            StopScheduler();
            if (schedulerFormsTimer != null)
            {
                schedulerFormsTimer.Interval = interval;
                schedulerFormsTimer.Start();
            }
            else
            {
                schedulerTimer?.Change(interval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Searches from the minute after now and wraps around the week. Example: Monday
        /// 08:00:20.500 gives MinuteOfWeek 480 and curMin 481. If bit 510 is the first set one, cnt
        /// is 29, so the sleep is 30 × 60000 − 20500 = 1779500 ms, firing at 08:30:00. If only the
        /// current minute is set, the scan reaches it after 10079 steps, a week ahead. With no bit
        /// set, the timer stays stopped.
        /// </summary>
        private void SetupNextRun()
        {
            StopScheduler();
            var curMin = MinuteOfWeek + 1;
            for (int cnt = 0; cnt < MaxMinOfWeek; cnt++)
            {
                var nextpos = (curMin + cnt) % MaxMinOfWeek;
                if (weekTimes[nextpos] != true) { continue; }

                var sleepDuration = ((1 + cnt) * SecondsPerMinute) * 1000;
                var now = DateTime.Now;
                sleepDuration = sleepDuration - (now.TimeOfDay.Seconds * 1000 + now.TimeOfDay.Milliseconds); //first sleep till start of next minute. dont trust 'now'
                StartScheduler(sleepDuration);
                var nextex = now.AddMilliseconds(sleepDuration);
                ModuleLog.GetGuplogicLogger().LogString("Script will run at:" + nextex.DayOfWeek.ToString() + "|" + nextex.ToShortDateString() + "|" + nextex.ToShortTimeString(), FensatecLogger.EFensatecLogType.LogDebug);
                break;
            }
        }

        private int MinOfWeek(DateTime date)
        {
            // TotalMinutes is added before the int cast, so seconds are truncated. The day name
            // goes through GetDayNrFromName to get the Monday-first day number.
            return (int)(GetDayNrFromName(date.DayOfWeek.ToString()) * MinutesPerDay + date.TimeOfDay.TotalMinutes);
        }

        private int MinuteOfWeek => MinOfWeek(DateTime.Now);

        /// <summary>
        /// Stops the pending run before disposing whichever timer the constructor created.
        /// </summary>
        public override void Dispose(bool freeManagedResources)
        {
            if (freeManagedResources)
            {
                StopScheduler();
                if (schedulerFormsTimer != null)
                {
                    schedulerFormsTimer.Dispose();
                }
                else
                {
                    schedulerTimer?.Dispose();
                }
            }
        }
    }
}
