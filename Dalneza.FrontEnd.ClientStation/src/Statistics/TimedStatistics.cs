namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    public enum TimedStatistics
    {
        /// <summary>
        /// NotTimed is 0, the default.
        /// </summary>
        NotTimed = 0,
        Timed = 1,

        // Further members the callers use.
        Daily = 2,
        ModulePeriod = 3,
        None = 4,
        StartTime = 5,
    }
}
