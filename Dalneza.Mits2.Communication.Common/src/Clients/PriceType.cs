using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// What kind of market price is shown (translated from the C# typemap in ms/mt/MitsMessages/mtmessages.h).
    /// </summary>
    [Serializable]

    public enum PriceType
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        None = 0,

        /// <summary>
        /// No access to price for this instrument.
        /// </summary>
        NoAccess = 1,

        /// <summary>
        /// Subscribe just given an indicative price value (soon to be removed)
        /// the price value may be ok on in a volatile market.
        /// </summary>
        OldIndicative = 2,

        /// <summary>
        /// Indicative. Overriden spot spread event type prices, or
        /// available spot spread prices because of an custom spot spread is
        /// usedip on the trading account are <c>Indicative</c>
        /// </summary>
        Indicative = 3,

        /// <summary>
        /// Live tradable.
        /// </summary>
        Tradable = 4,

        /// <summary>
        /// Client is blocked: mi2 is awaiting prices from external sources.
        /// </summary>
        Pending = 5,

        /// <summary>
        /// No market on the underlying pricing instrument (e.g. no market on Reuters).
        /// </summary>
        NoMarket = 6,
        Unknown = None,
        NotValid = None,
        Old = OldIndicative,
        Live = Tradable,
        DataWithheld = NoAccess,
        EOD = 7,
        SuspendedExchange = 8,
        Exchange = 9,
        Hybrid = 10,
        Stream = 11,
        BackUpStream = 12,
        RatioStream = 13,
        LastTrade = 14,
        Settlement = 15,
        UnderlyingCash = 16,
        Undefined = None,
        Unspecified = None,
        Unset = None,
        Empty = None,
        NoType = None,
        Invalid = None,
        Tradeable = Tradable,
        Executable = Tradable,
        Firm = Indicative,   // the live price of a contract future (ContractFuturesTrade reports it as indicative, as StockTrade does for Market)
        Valid = Tradable,
        RealTime = Tradable,
        Realtime = Indicative,   // an exchange's real-time price, live unless delayed (the ClientStation framework's GridViewPriceColumn draws it live at delay 0): the indicative price StockTrade reports
        Streaming = Tradable,
        Stale = OldIndicative,
        Delayed = OldIndicative,
        NotAvailable = NoAccess,
        NoPrice = NoMarket,
        Last = Indicative,   // a last traded price as StockTrade reports a live exchange price (TradeHelper.GetLastTradedPriceType keeps it)
        Trade = Tradable,   // a price to trade on (a dealer's live quote), which the price grids draw as live
        ALL = 17,
        AdjOffHours = 18,
        Ask = Indicative,   // the close price of a position valued at an indicative (exchange) price: live, as the open positions' close button takes it
        Bid = Stream,   // a price streamed by the feed (the type a streamed last or high/low price carries): live
        CFDSynthetic = 21,
        CFDSyntheticFixedSpread = 22,
        Cfd = 23,
        CfdRtc = 24,
        Close = 25,
        Closing = 26,
        ClosingPrice = 27,
        ColorCalculated = 28,
        Deferred = 29,
        DelayedClosingPrice = 30,
        DoNotQuote = 31,
        EmptyOrderBook = 32,
        Error = 33,
        External = 34,
        FairMarketValue = 35,
        Fixed = Indicative,   // a listed option's current price (OptionTrade reports it as indicative; old prices as Old)
        FullMarket = Tradable,
        Ignore = 38,
        Level1 = 39,
        Locked = 40,
        Market = Indicative,   // the live price of an exchange-traded instrument (StockTrade reports it as indicative)
        MarketPriceUnavailable = 42,
        Mid = Tradable,   // a live tradable price (a mid of tradable bid and ask is tradable): shown as real-time
        NoTickets = 44,
        NonMarketValue = 45,
        Nonexistent = 46,
        NotQueried = 47,
        NotQuoted = 48,
        OffHours = 49,
        OneSided = 50,
        Open = 51,
        PreviousClose = 52,
        PriceTypeToPriceValidity = 53,
        Problem = 54,
        Quote = 55,
        RFC = 56,
        Review = 57,
        Snap = 58,
        StreamingEvenIfNotAligned = 59,
        Synthetic = 60,
        Theoretical = 61,
        Tick = 62,
        Time = 63,
        TradableCross = 64,
        Unreliable = 65,
        WebBookLockPriceInProgress = 66,
        Manual = 67,
        MarketClosed = 68,
        MarketOpen = 69,
    }
}
