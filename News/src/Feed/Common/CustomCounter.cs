/*
 * Defines a member-less base type for custom performance counters and an internal factory that
 * maps a counter type to an object producing that type's CounterCreationData and counter
 * instances. CreateFactory recognises CounterAverageTime and CounterNumberOfItems. Each concrete
 * factory only forwards to the counter type's static GetCounterCreationData or to its constructor.
 */
using System.Diagnostics;

namespace News.Feed.Common
{
    public abstract class CustomCounter
    {

    }

    internal abstract class CustomCounterFactory
    {
        public abstract CounterCreationData[] GetCounterCreationData(string counterName, string counterHelp);
        public abstract CustomCounter CreateCounter(string categoryName, string counterName);

        public static CustomCounterFactory CreateFactory(System.Type type)
        {
            // Any other type, including null, leaves factory null, so callers get null rather than
            // an exception.
            CustomCounterFactory factory = null;
            if (type == typeof(CounterAverageTime))
                factory = new CounterAverageTimeFactory();
            else if (type == typeof(CounterNumberOfItems))
                factory = new CounterNumberOfItemsFactory();
            return factory;
        }
    }

    internal class CounterAverageTimeFactory : CustomCounterFactory
    {
        public override CounterCreationData[] GetCounterCreationData(string counterName, string counterHelp)
        {
            return CounterAverageTime.GetCounterCreationData(counterName, counterHelp);
        }

        public override CustomCounter CreateCounter(string categoryName, string counterName)
        {
            return new CounterAverageTime(categoryName, counterName);
        }
    }

    internal class CounterNumberOfItemsFactory : CustomCounterFactory
    {
        public override CounterCreationData[] GetCounterCreationData(string counterName, string counterHelp)
        {
            return CounterNumberOfItems.GetCounterCreationData(counterName, counterHelp);
        }

        public override CustomCounter CreateCounter(string categoryName, string counterName)
        {
            return new CounterNumberOfItems(categoryName, counterName);
        }
    }
}
