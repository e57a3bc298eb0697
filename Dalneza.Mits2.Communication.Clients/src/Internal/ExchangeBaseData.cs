/*
 * Settable record of one exchange: its id, names, country, currency, delay and time zone, plus
 * three support tables. The constructor creates the support tables, so they are never null. Their
 * setters are private, so readers fill the existing objects rather than replace them.
 */
namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One exchange record of the exchanges instrument file, with the order, duration and order
    /// relation types it supports per instrument type.
    /// </summary>
    public sealed class ExchangeBaseData
    {
        public ExchangeBaseData()
        {
            // The id starts at -1 and keeps that value until a reader assigns one.
            ExchangeId = -1;
            OrderTypeSupport = new OrderTypeSupport();
            DurationTypeSupport = new DurationTypeSupport();
            OrderRelationTypesSupport = new OrderRelationTypesSupport();
        }

        public int ExchangeId { get; set; }
        public string Symbol { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string MarketName { get; set; }
        public string ShortMarketName { get; set; }
        public string SourceAttributionDescription { get; set; }
        public string ExchangeName { get; set; }
        public string ShortExchangeName { get; set; }
        public string Country { get; set; }
        public string Currency { get; set; }
        public int Delay { get; set; }
        public TimeZoneId TimeZoneId { get; set; }
        public OrderTypeSupport OrderTypeSupport { get; private set; }
        public DurationTypeSupport DurationTypeSupport { get; private set; }
        public OrderRelationTypesSupport OrderRelationTypesSupport { get; private set; }
    }
}
