/*
 * Collects usage statistics items into a tree of contexts; one lock per context guards all of that
 * context's lists and maps. Plain, counted and duration items are added only while the context is
 * active. Duration items stay pending, and are held back, until the matching stop call. Collect
 * drains the finished items of this context and then of its registered sub-contexts, recursively,
 * and removes sub-contexts that have ended. EndContext raises ContextClosing, may add the
 * context's own duration item, and then stops all further recording.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    /// <summary>
    /// A context that records usage statistics items. Sub-contexts hand their items to the context
    /// that collects them; an ended context records nothing more.
    /// </summary>
    public class StatisticsContext : IStatisticsContext
    {
        /// <summary>
        /// An ended context: whatever is tracked through it is dropped.
        /// </summary>
        public static readonly IStatisticsContext NullContext = CreateNullContext();

        /// <summary>
        /// Guards _items, _subContexts, _durations, _counts and the change of Active from true to
        /// false.
        /// </summary>
        private readonly object _sync = new object();
        private readonly List<IStatisticsItem> _items = new List<IStatisticsItem>();
        private readonly List<StatisticsContext> _subContexts = new List<StatisticsContext>();
        /// <summary>
        /// Holds one start time per name, so only one duration per name is timed at a time.
        /// </summary>
        private readonly Dictionary<string, DateTime> _durations = new Dictionary<string, DateTime>();
        /// <summary>
        /// Maps a name-plus-parameters key to its running count item. It is emptied by Collect, so
        /// counting starts again after each drain.
        /// </summary>
        private readonly Dictionary<string, StatisticsItem> _counts = new Dictionary<string, StatisticsItem>();
        private readonly TimedStatistics _timed;

        public StatisticsContext(string name, IStatisticsContext parent, TimedStatistics timed = TimedStatistics.NotTimed)
        {
            Name = name;
            Parent = parent;
            _timed = timed;
            // The creation time is the start point for the context's own duration in EndContext.
            Timestamp = DateTime.Now;
            Parameters = new Dictionary<string, string>();
            Active = true;
        }

        public event EventHandler<ContextClosingEventArgs> ContextClosing;

        public string Name { get; private set; }

        public DateTime Timestamp { get; private set; }

        public IDictionary<string, string> Parameters { get; private set; }

        public bool Active { get; private set; }

        public IStatisticsContext Parent { get; private set; }

        public void Track(string name, string parameterName, string paramenterValue)
        {
            Track(name, ToDictionary(parameterName, paramenterValue));
        }

        public void Track(string name, IDictionary<string, string> parameters = null)
        {
            // Add drops the item silently once the context has ended.
            Add(new StatisticsItem(name, DateTime.Now, parameters));
        }

        public void TrackCount(string name, string parameterName, string paramenterValue)
        {
            TrackCount(name, ToDictionary(parameterName, paramenterValue));
        }

        /// <summary>
        /// One item per name and parameter set, whose "Count" parameter grows by one per call.
        /// </summary>
        public void TrackCount(string name, IDictionary<string, string> parameters = null)
        {
            lock (_sync)
            {
                if (!Active)
                    return;

                // The parameters are sorted by key so that their order does not matter. Example:
                // name "Open" with {b=2, a=1} gives "Open|a=1|b=2"; with no parameters it gives
                // "Open|".
                string key = name + "|" + string.Join("|", (parameters ?? new Dictionary<string, string>()).OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
                StatisticsItem item;
                if (!_counts.TryGetValue(key, out item))
                {
                    item = new StatisticsItem(name, DateTime.Now, parameters);
                    // The new item goes into _items at once, so the same object is collected later
                    // with whatever count it has reached.
                    item.Parameters["Count"] = "0";
                    _counts.Add(key, item);
                    _items.Add(item);
                }

                // The count is kept as an invariant-culture string, because parameters are
                // string-valued.
                item.Parameters["Count"] = (int.Parse(item.Parameters["Count"], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        public void TrackStartDuration(string name, string parameterName, string paramenterValue)
        {
            TrackStartDuration(name, ToDictionary(parameterName, paramenterValue));
        }

        /// <summary>
        /// The item is recorded by TrackStopDuration with the same name, carrying these parameters.
        /// </summary>
        public void TrackStartDuration(string name, IDictionary<string, string> parameters = null)
        {
            lock (_sync)
            {
                if (!Active)
                    return;

                // A second start with the same name resets the start time and adds another pending
                // item. The stop call completes only the latest of them.
                _durations[name] = DateTime.Now;
                _items.Add(new StatisticsItem(name, DateTime.Now, parameters) { Pending = true });
            }
        }

        public void TrackStopDuration(string name)
        {
            lock (_sync)
            {
                DateTime start;
                // A stop call without a matching start, or after the context has ended, is
                // ignored.
                if (!Active || !_durations.TryGetValue(name, out start))
                    return;

                _durations.Remove(name);
                // OfType is needed because _items can also hold item types added by Merge. Only
                // this class's own items carry Pending.
                StatisticsItem item = _items.OfType<StatisticsItem>().LastOrDefault(i => i.Pending && i.Name == name);
                if (item != null)
                {
                    item.Pending = false;
                    // Whole milliseconds, truncated: 1234.9 ms is stored as "1234".
                    item.Parameters["Duration"] = ((long)(DateTime.Now - start).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public IStatisticsContext CreateSubContext(string name, TimedStatistics timed = TimedStatistics.NotTimed)
        {
            // The child is created even when this context has ended. It is then not registered, so
            // Collect on this context never reaches its items.
            var context = new StatisticsContext(name, this, timed);
            lock (_sync)
            {
                if (Active)
                    _subContexts.Add(context);
            }

            return context;
        }

        /// <summary>
        /// Raises ContextClosing, records the context's own duration when it is timed, and stops
        /// recording. Its items stay until they are collected.
        /// </summary>
        public void EndContext()
        {
            // A second call returns here, so the event and the duration item happen at most once.
            // This check is made before the lock is taken.
            if (!Active)
                return;

            // The delegate is copied so that a handler removed at the same moment cannot leave a
            // null to invoke. Handlers run while the context is still active and can still track
            // into it.
            EventHandler<ContextClosingEventArgs> handler = ContextClosing;
            if (handler != null)
                handler(this, new ContextClosingEventArgs(this));

            lock (_sync)
            {
                // The context's own duration item is stamped with the creation time and named
                // after the context.
                if (_timed != TimedStatistics.NotTimed && _timed != TimedStatistics.None)
                    _items.Add(new StatisticsItem(Name, Timestamp, ToDictionary("Duration", ((long)(DateTime.Now - Timestamp).TotalMilliseconds).ToString(CultureInfo.InvariantCulture))));

                Active = false;
            }
        }

        /// <summary>
        /// Takes the finished items of this context and its sub-contexts; ended sub-contexts are dropped.
        /// </summary>
        public List<IStatisticsItem> Collect()
        {
            var result = new List<IStatisticsItem>();
            lock (_sync)
            {
                // Pending duration items are left behind until their stop call marks them
                // finished.
                result.AddRange(_items.Where(i => !(i is StatisticsItem) || !((StatisticsItem)i).Pending));
                // Removes exactly the items that were just taken, so a later Collect never returns
                // them again.
                _items.RemoveAll(i => result.Contains(i));
                // After a drain the next TrackCount builds a fresh item starting at 1, instead of
                // counting on an item that has already been collected.
                _counts.Clear();
                // Iterates over a snapshot because ended sub-contexts are removed from the list
                // inside the loop.
                foreach (StatisticsContext subContext in _subContexts.ToArray())
                {
                    result.AddRange(subContext.Collect());
                    // An ended sub-context is drained one last time and then dropped; active ones
                    // stay for the next Collect.
                    if (!subContext.Active)
                        _subContexts.Remove(subContext);
                }
            }

            return result;
        }

        public void Merge(IStatisticsContext context)
        {
            // Null and this context itself are ignored.
            if (context == null || context == this)
                return;

            // The other context is drained before this one's lock is taken, so the two locks are
            // never held at the same time. The items are appended even when this context has
            // ended.
            List<IStatisticsItem> items = context.Collect();
            lock (_sync)
            {
                _items.AddRange(items);
            }
        }

        public void Dispose()
        {
            // Lets a using block end the context.
            EndContext();
        }

        private void Add(IStatisticsItem item)
        {
            lock (_sync)
            {
                if (Active)
                    _items.Add(item);
            }
        }

        private static IDictionary<string, string> ToDictionary(string parameterName, string parameterValue)
        {
            return new Dictionary<string, string> { { parameterName, parameterValue } };
        }

        private static IStatisticsContext CreateNullContext()
        {
            // Has no parent and starts inactive. Every Track call on it returns early, and its
            // sub-contexts are never registered.
            var context = new StatisticsContext("NullContext", null);
            context.Active = false;
            return context;
        }

        private sealed class StatisticsItem : IStatisticsItem
        {
            public StatisticsItem(string name, DateTime timestamp, IDictionary<string, string> parameters)
            {
                Name = name;
                Timestamp = timestamp;
                // Copies the caller's dictionary. Later edits by the caller do not reach the item,
                // and the Count and Duration writes do not reach the caller.
                Parameters = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
            }

            public string Name { get; private set; }

            public DateTime Timestamp { get; private set; }

            public IDictionary<string, string> Parameters { get; private set; }

            /// <summary>
            /// True only between TrackStartDuration and the matching TrackStopDuration; Collect
            /// skips pending items.
            /// </summary>
            public bool Pending { get; set; }
        }
    }
}
