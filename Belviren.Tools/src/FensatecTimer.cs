/*
 * A timer that runs its handler when NextEvent (ticks of the due time) is reached and then again
 * after each interval. Subclasses may keep NextEvent elsewhere (FensatecPersistentTimer keeps it
 * in the configuration, so a due time survives a restart). Setting NextEvent to 0 records a run.
 */
using System;
using System.Threading;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    public delegate void FensatecTimerEventHandler(FensatecTimer timer, object timerData);

    public class FensatecTimer : IDisposable
    {
        private readonly EventHandler _eventHook;
        private readonly FensatecTimerEventHandler _timerHook;
        private readonly object _timerData;
        private readonly object _lock = new object();
        private readonly int _interval;
        private long _nextEvent;
        private Timer _timer;

        public FensatecTimer(EventHandler timerEventHook, int milliseconds = 1000, object timerData = null)
        {
            _eventHook = timerEventHook;
            _interval = milliseconds;
            _timerData = timerData;
        }

        public FensatecTimer(FensatecTimerEventHandler timerEventHook, int milliseconds = 1000, object timerData = null)
        {
            _timerHook = timerEventHook;
            _interval = milliseconds;
            _timerData = timerData;
        }

        public DateTime NextRun { get; protected set; }

        public DateTime LastRun { get; protected set; }

        public int Interval
        {
            get { return _interval; }
        }

        public object TimerData
        {
            get { return _timerData; }
        }

        public bool Enabled
        {
            get { return _timer != null; }
        }

        /// <summary>Ticks of the next due time; 0 when none (setting 0 records a run).</summary>
        protected virtual long NextEvent
        {
            get { return _nextEvent; }
            set
            {
                _nextEvent = value;
                NextRun = new DateTime(value);
                if (value == 0)
                {
                    LastRun = DateTime.Now;
                }
            }
        }

        /// <summary>Runs the handler after milliseconds, then every Interval.</summary>
        public void Restart(int milliseconds)
        {
            Schedule(DateTime.Now.AddMilliseconds(milliseconds));
        }

        /// <summary>
        /// Keeps a pending due time that is at most milliseconds away (a due time already passed
        /// runs at once); otherwise the handler runs after milliseconds. Then every Interval.
        /// </summary>
        public void RestartRemaining(int milliseconds)
        {
            DateTime latest = DateTime.Now.AddMilliseconds(milliseconds);
            long next = NextEvent;
            Schedule(next != 0 && next <= latest.Ticks ? new DateTime(next) : latest);
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void Schedule(DateTime due)
        {
            lock (_lock)
            {
                NextEvent = due.Ticks;
                long wait = Math.Max(0, (long)(due - DateTime.Now).TotalMilliseconds);
                wait = Math.Min(wait, int.MaxValue - 1);
                if (_timer == null)
                {
                    _timer = new Timer(OnTimer, null, wait, Timeout.Infinite);
                }
                else
                {
                    _timer.Change(wait, Timeout.Infinite);
                }
            }
        }

        private void OnTimer(object state)
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    return;
                }
                if (DateTime.Now.Ticks < NextEvent)
                {
                    // woke early (wait capped): wait for the rest
                    Schedule(new DateTime(NextEvent));
                    return;
                }
                NextEvent = 0;
            }
            try
            {
                if (_timerHook != null)
                {
                    _timerHook(this, _timerData);
                }
                else
                {
                    _eventHook?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
            }
            lock (_lock)
            {
                if (_timer != null && _interval > 0)
                {
                    Schedule(DateTime.Now.AddMilliseconds(_interval));
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
