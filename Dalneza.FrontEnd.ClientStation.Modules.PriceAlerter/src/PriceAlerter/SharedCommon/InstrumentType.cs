/*
 * Instrument categories with explicit numeric values. The numbering has gaps (10 to 12 and 14 are
 * unused), so code must not treat the values as a dense range or use them as array indexes.
 */
namespace Dalneza.PriceAlerter.SharedCommon
{
    public enum InstrumentType
    {
        None = 0,
        Stocks = 1,
        Futures = 2,
        Forex = 3,
        Bonds = 4,
        StockOptions = 5,
        Indices = 6,
        CFD = 7,
        InterestRates = 8,
        FuturesOptions = 9,
        CFDIndices = 13,
        ForexVolatility = 15,
        ForexSwaps = 16,
        ManagedFund = 17,
        CFDFutures   = 18,
        StockIndexOptions = 19
    }
}
