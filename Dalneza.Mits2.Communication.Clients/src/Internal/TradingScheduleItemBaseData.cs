namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One state change of a trading schedule, at a UTC time.
    /// </summary>
    public sealed class TradingScheduleItemBaseData
    {
        public int ScheduleId { get; set; }
        public ExchangeTradeState State { get; set; }
        public System.DateTime Time { get; set; }
    }
}
