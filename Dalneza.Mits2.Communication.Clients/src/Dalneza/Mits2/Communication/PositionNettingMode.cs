namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants that identify the way client positions are kept.
    /// </summary>
    public enum PositionNettingMode
    {
        /// <summary>
        /// Client positions are kept on daily base, end of day balance will show profit/loss of the position
        /// and give client an option to rollover position to the next trading day. 
        /// </summary>
        EndOfDay = 0,

        /// <summary>
        /// Client positions are kept during a trading day only. At the end of the day client positions are closed and
        /// realized profit/loss is included into the cash balance.
        /// </summary>
        Intraday = 1,

        /// <summary>
        /// Unknown is -1 so that the zero default still means EndOfDay. Values are not ordered by
        /// meaning.
        /// </summary>
        Unknown = -1,
        Netting = Intraday,
        IntradayNetting = Intraday,

        // Names the client modules use: the modes above, and new modes
        AverageCost = 2,
        Account = 3,
        PerInstrument = 4,
        Exposure = 5,
        Source = 6,
        Net = Intraday,
        NetPosition = Intraday,
        RealTime = Intraday,
        RealtimeNetting = Intraday,
        DelayedNetting = EndOfDay,
        Consolidated = EndOfDay
    }
}
