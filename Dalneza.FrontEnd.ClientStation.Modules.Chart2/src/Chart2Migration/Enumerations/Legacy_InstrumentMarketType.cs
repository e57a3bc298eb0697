/*
 * Lists legacy instrument market types; it is public, unlike the other legacy enums.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.Enumerations
{
    public enum Legacy_InstrumentMarketType
    {
        Forex,
        Stocks,
        CFD,
        Futures,
        Indices,
        ManagedFunds,
        CfdOnFutures
    }
}
