/*
 * Lists the instrument market properties: Bid, Ask, Volume, Traded and PercentChange.
 */
namespace Dalneza.PriceAlerter.SharedCommon
{
    public enum InstrumentPropertyType
    {
        Bid,
        Ask,
        Volume,
        Traded,
        PercentChange,
    }
}
