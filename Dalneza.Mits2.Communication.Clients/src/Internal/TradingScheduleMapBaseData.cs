namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// Maps an instrument to its trading schedule; ScheduleId -1 means none.
    /// </summary>
    public sealed class TradingScheduleMapBaseData
    {
        public TradingScheduleMapBaseData()
        {
            ScheduleId = -1;
        }

        public int Uic { get; set; }
        public int ScheduleId { get; set; }
    }
}
