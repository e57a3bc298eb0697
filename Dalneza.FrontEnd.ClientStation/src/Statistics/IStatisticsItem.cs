/*
 * A recorded statistic: its name, timestamp and string parameters.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    public interface IStatisticsItem
    {
        string Name { get; }
        DateTime Timestamp { get; }
        IDictionary<string, string> Parameters { get; }
    }
}
