namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One trade region record: a name for a set of country codes.
    /// </summary>
    public sealed class TradeRegionBaseData
    {
        public int TradeRegionId { get; set; }
        public string Name { get; set; }
        public string CountryCodes { get; set; }
    }
}
