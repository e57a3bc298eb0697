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
    }
}
