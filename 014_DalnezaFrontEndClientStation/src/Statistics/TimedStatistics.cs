namespace Dalneza.FrontEnd.ClientStation.Statistics
{
    public enum TimedStatistics
    {
        /// <summary>
        /// NotTimed is 0, the default.
        /// </summary>
        NotTimed = 0,
        Timed = 1
    }
}
