using System.Diagnostics;

namespace News.Feed.Common
{
    /// <summary>
    /// An average time (AverageTimer32) with the base counter it needs, named counterName + " base".
    /// </summary>
    public class CounterAverageTime : CustomCounter
    {
        private const string BaseSuffix = " base";
        private readonly PerformanceCounter _averageTimer;
        private readonly PerformanceCounter _averageBase;

        public CounterAverageTime(string categoryName, string counterName)
        {
            _averageTimer = new PerformanceCounter(categoryName, counterName, false);
            _averageBase = new PerformanceCounter(categoryName, counterName + BaseSuffix, false);
        }

        /// <summary>
        /// The base counter must directly follow its average counter in the category.
        /// </summary>
        public static CounterCreationData[] GetCounterCreationData(string counterName, string counterHelp)
        {
            return new[]
            {
                new CounterCreationData(counterName, counterHelp, PerformanceCounterType.AverageTimer32),
                new CounterCreationData(counterName + BaseSuffix, counterHelp, PerformanceCounterType.AverageBase)
            };
        }
    }
}
