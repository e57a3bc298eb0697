namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One step of a tick size scheme: the tick size that applies to prices up to HighPrice.
    /// </summary>
    public sealed class TickSizeSchemeBaseData
    {
        public int SchemeId { get; set; }
        public double HighPrice { get; set; }
        public double TickSize { get; set; }
    }
}
