/*
 * Counters for live objects (forms, event logics, COM objects, layers): each change is logged with
 * the counter's name, so leaks show in the log.
 */
using System;
using System.Collections.Generic;
using static Belviren.Tools.Logging.GupLogger;

namespace Belviren.Tools.Logging
{
    /// <summary>
    /// Callers assign the count directly; every assignment, including one that leaves the value
    /// unchanged, is logged at the LogStack type as "name count=value".
    /// </summary>
    public class CounterLogging
    {
        private readonly string _name;
        private int _counter;

        public CounterLogging(string name)
        {
            _name = name;
        }

        public int Counter
        {
            get { return _counter; }
            set
            {
                _counter = value;
                GupLogger.LogString(string.Format("{0} count={1}", _name, value), EGupLogType.LogStack);
            }
        }
    }

    /// <summary>
    /// Counts live objects per type name; an optional filter decides which ids are also tracked
    /// one by one.
    /// </summary>
    public class CounterTypeLogging<T>
    {
        private readonly string _name;
        private readonly Func<T, bool> _trackId;
        /// <summary>
        /// Keyed by type name, with a null name stored under the empty string; a name that was
        /// never changed reads 0.
        /// </summary>
        private readonly Dictionary<string, int> _counters = new Dictionary<string, int>();
        /// <summary>
        /// Ids currently counted as live, each held once; only ids that pass the filter enter it,
        /// or every non-null id when there is no filter.
        /// </summary>
        private readonly HashSet<T> _ids = new HashSet<T>();

        public CounterTypeLogging(string name)
            : this(name, null)
        { }

        public CounterTypeLogging(string name, Func<T, bool> trackId)
        {
            _name = name;
            _trackId = trackId;
        }

        public int GetCounter(string typeName)
        {
            lock (_counters)
            {
                int count;
                return _counters.TryGetValue(typeName ?? string.Empty, out count) ? count : 0;
            }
        }

        public void IncCounter(string typeName, T id = default(T))
        {
            Change(typeName, id, 1);
        }

        public void DecCounter(string typeName, T id = default(T))
        {
            Change(typeName, id, -1);
        }

        private void Change(string typeName, T id, int delta)
        {
            int count;
            lock (_counters)
            {
                typeName = typeName ?? string.Empty;
                _counters.TryGetValue(typeName, out count);
                // There is no lower bound: decrementing a name that was never incremented stores
                // -1.
                count += delta;
                _counters[typeName] = count;
                if (id != null && (_trackId == null || _trackId(id)))
                {
                    if (delta > 0) _ids.Add(id); else _ids.Remove(id);
                }
            }
            // Logged outside the lock with the local count, so the line shows the value after this
            // call; for example, on a logger named "Live", two IncCounter("Form") calls and one
            // DecCounter log Live.Form count=1, count=2, then count=1.
            GupLogger.LogString(string.Format("{0}.{1} count={2}", _name, typeName, count), EGupLogType.LogStack);
        }
    }
}
