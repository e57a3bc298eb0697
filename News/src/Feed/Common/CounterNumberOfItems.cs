/*
 * Wraps one writable performance counter of type NumberOfItems64 and passes reads, writes,
 * increments and decrements straight to it. GetCounterCreationData supplies the data needed to
 * create such a counter in a category.
 */
using System.Diagnostics;

namespace News.Feed.Common
{
    /// <summary>
    /// A writable count of items (NumberOfItems64) in a custom performance counter category.
    /// </summary>
    public class CounterNumberOfItems : CustomCounter
    {
        private readonly PerformanceCounter _counter;

        public CounterNumberOfItems(string categoryName, string counterName)
        {
            // The false argument opens the counter writable; the category and counter must already
            // exist, or the PerformanceCounter constructor throws.
            _counter = new PerformanceCounter(categoryName, counterName, false);
        }

        public static CounterCreationData[] GetCounterCreationData(string counterName, string counterHelp)
        {
            return new[] { new CounterCreationData(counterName, counterHelp, PerformanceCounterType.NumberOfItems64) };
        }

        public long RawValue
        {
            get { return _counter.RawValue; }
            set { _counter.RawValue = value; }
        }

        public void Increment()
        {
            _counter.Increment();
        }

        public void Decrement()
        {
            _counter.Decrement();
        }
    }
}
