/*
 * Creates the feed's counter category when it is missing, then opens one writable counter per row
 * of Counters and exposes them as four properties. The order of the rows fixes which property gets
 * which counter, so the rows and the index assignments must change together. Any exception while
 * creating or opening is caught and logged as a warning.
 */
using System.Diagnostics;
using News.Common;

namespace News.Feed.Common
{
    /// <summary>
    /// The feed's performance counters, in one custom category created on first use. Creating the
    /// category needs administrator rights; where the counters cannot be had, the error is logged
    /// once and every counter stays null, which callers check for.
    /// </summary>
    public class PerformanceCounters : Singleton<PerformanceCounters>
    {
        private const string CategoryName = "News Feed";
        private const string CategoryHelp = "Connections and subscriptions of the news feed.";

        /// <summary>
        /// Each row is a counter name and its help text; the number of rows sets how many counters
        /// are created and opened.
        /// </summary>
        private static readonly string[,] Counters =
        {
            { "Connections", "Connections open to the news server." },
            { "Streaming subscriptions", "Streaming news alerts in use." },
            { "Historical subscriptions", "Historical searches in use." },
            { "Fetch story subscriptions", "Story reads in use." }
        };

        public CounterNumberOfItems ConnectionCount { get; private set; }
        public CounterNumberOfItems StreamingSubscriptionCount { get; private set; }
        public CounterNumberOfItems HistoricalSubscriptionCount { get; private set; }
        public CounterNumberOfItems FetchStorySubscriptionCount { get; private set; }

        public PerformanceCounters()
        {
            // The factory is made for CounterNumberOfItems, and CreateCounter's results are cast
            // to that type below.
            CustomCounterFactory factory = CustomCounterFactory.CreateFactory(typeof(CounterNumberOfItems));
            try
            {
                // An existing category is used as it is, so a row added to Counters later is not
                // created in it, and opening that counter throws into the catch.
                if (!PerformanceCounterCategory.Exists(CategoryName))
                {
                    var creationData = new CounterCreationDataCollection();
                    for (int i = 0; i < Counters.GetLength(0); i++)
                    {
                        creationData.AddRange(factory.GetCounterCreationData(Counters[i, 0], Counters[i, 1]));
                    }
                    PerformanceCounterCategory.Create(CategoryName, CategoryHelp, PerformanceCounterCategoryType.SingleInstance, creationData);
                }

                // All four counters are opened before any property is set, so a failure part way
                // leaves every property null rather than only some.
                var counters = new CounterNumberOfItems[Counters.GetLength(0)];
                for (int i = 0; i < counters.Length; i++)
                {
                    counters[i] = (CounterNumberOfItems)factory.CreateCounter(CategoryName, Counters[i, 0]);
                }
                ConnectionCount = counters[0];
                StreamingSubscriptionCount = counters[1];
                HistoricalSubscriptionCount = counters[2];
                FetchStorySubscriptionCount = counters[3];
            }
            catch (System.Exception e)
            {
                // The log is optional here; without a registered ILog the failure passes without a
                // trace.
                ILog log = ServiceLocator.Instance.GetService<ILog>();
                if (log != null)
                {
                    log.WarnException(NewsLogEventId.PerformanceCounterError, "Performance counters are not available; the feed runs without them.", e);
                }
            }
        }
    }
}
