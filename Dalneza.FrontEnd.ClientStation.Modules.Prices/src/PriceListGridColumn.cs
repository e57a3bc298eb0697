/*
 * Enumerates the columns a price list table can show. TradeType is fixed at zero, and each later
 * member takes the next integer in declaration order.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Lists the column that will be visible on the price display module price table.
    /// </summary>
    public enum PriceListGridColumn
    {
        #region Fields
        /// <summary>
        /// Inserting a member anywhere but the end shifts the number of every column after it. For
        /// example, Symbol is 3 because it is the fourth member.
        /// </summary>
        TradeType = 0,

        NetPositionNotification,

        TradeMakerNotification,

        Symbol,

        Description,

        InstrumentGroupName,

        Amount,

        EnableTrading,

        Bid,

        Ask,

        Provider,

        High,

        Low,

        NetChange,

        PctChange,

        AskSize,

        BidSize,

        AskYield,

        BidYield,

        LastClose,

        Open,

        LotSize,

        ExpiryDate,

        Volume,

        Delay,

        LastUpdatedDate,

        LastUpdated,

        LastTraded,

        Country,

        Currency,

        Exchange,

        ExchangeMarket,

        Market,

        NetPosition,

        Spread,

        ValueDate,

        Instrument,

        SwapBid,

        SwapAsk,

        ForwardSpotBid,

        ForwardSpotAsk,

        NewsAlert,

        InstrumentForGrouping,

        TradeTypeForSorting,

        OpenInterest,

        NoticeDate,

        CountryName,

        LastPriceUpdated,

        VolatilityMid,

        GreekDelta,

        GreekGamma,

        GreekRho,

        GreekTheta,

        GreekVega,

        LastTradingDate,

        /// <summary>
        /// As the last member it takes the value 55 (TradeType at 0 plus 55 steps), so a column
        /// appended after it leaves every existing number unchanged.
        /// </summary>
        InstrumentAlert
        #endregion  
    }
}
