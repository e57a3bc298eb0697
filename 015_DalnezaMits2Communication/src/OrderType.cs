using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Defines strategies for ordering.
	/// </summary>
	[Serializable]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
	public enum OrderType
	{
		/// <summary>
		/// Base order types are small codes. Trailing (1&lt;&lt;30) and Algorithmic (1&lt;&lt;29)
		/// are modifier bits ORed onto them, e.g. TrailingStopLimit = 0x40000007 and
		/// AlgorithmicLimit = 0x20000002.
		/// </summary>
		None            = 0,
		[ComAliasName("ClmMarketOrder")]
		Market          = 1,
		[ComAliasName("ClmLimitOrder")]
		Limit           = 2,
		[ComAliasName("ClmStopIfBidOrder")]
		StopIfBid       = 3,
		/// <summary>
		/// Trailing is defined further down. value &amp; ~(Trailing | Algorithmic) gives back the
		/// base code, so base codes must stay below 1&lt;&lt;29.
		/// </summary>
		TrailingStopIfBid = Trailing|StopIfBid,
		[ComAliasName("ClmStopIfAskOrder")]
        [Obsolete("Use StopIfOffered instead.")]
		StopIfAsk       = 4,
		/// <summary>
		/// StopIfOffered shares 4 with the obsolete StopIfAsk, so the two compare equal.
		/// </summary>
		[ComAliasName("ClmStopIfOffered")]
		StopIfOffered = 4,
		TrailingStopIfOffered = Trailing|StopIfOffered,
		[ComAliasName("ClmStopIfTradedOrder")]
		StopIfTraded    = 5,
		TrailingStopIfTraded = Trailing|StopIfTraded,
		[ComAliasName("ClmGuaranteedStopOrder")]
		GuaranteedStop  = 6,
		TrailingGuaranteedStop  = Trailing|GuaranteedStop,
		[ComAliasName("ClmStopLimitOrder")]
		StopLimit       = 7,
		TrailingStopLimit       = Trailing|StopLimit,
        [ComAliasName("ClmMarketStopOut")]
		MarketStopOut   = 8,
        LimitNotice     = 12,
        StopNotice      = 13,
        MarketExpiry    = 14,
		/// <summary>
		/// AlgorithmicOrder is plain code 15. It is not the Algorithmic modifier bit.
		/// </summary>
		[ComAliasName("ClmAlgorithmicOrder")]
		AlgorithmicOrder                = 15,
		AlgorithmicStopIfTraded         = Algorithmic|StopIfTraded,
		AlgorithmicMarket               = Algorithmic|Market,
		AlgorithmicLimit                = Algorithmic|Limit,
        PreviouslyQuoted = 16,
        MarketDefault    = 17,
        PeggedToMid      = 18,
        Switch           = 19,
        Traspaso         = 20,
        TraspasoOut      = 21,
        Algorithmic=1<<29,
        Trailing=1<<30,
		AtMarket = Market,
		NotApplicable = None,
		Unknown = None,
		sTrO_PlaceMarket = Market,
		sTrO_PlaceLimit = Limit,
		sTrO_PlaceStopBid = StopIfBid,
		sTrO_PlaceStopOffer = StopIfOffered,
		sTrO_PlaceStopTraded = StopIfTraded,
		sTrO_PlaceGoodStop = GuaranteedStop,
		sTrO_PlaceStopLimit = StopLimit,
		StopBid = StopIfBid,
		StopOffer = StopIfOffered,
		StopTraded = StopIfTraded,
		Stop = StopIfTraded,
		TrailingStop = TrailingStopIfTraded,
		StopTrailing = TrailingStopIfTraded,
		StopMarket = StopIfOffered,
		StopTrailingMarket = TrailingStopIfOffered,
		TakeProfitMarket = StopIfBid,
		TakeProfitTrailingMarket = TrailingStopIfBid,
		StopTrailingLimit = TrailingStopLimit,
		TakeProfitLimit = 22,
		TakeProfitTrailingLimit = Trailing | TakeProfitLimit,
		MarketProtected = 23,
		PreviousClose = 24,
		Close = 25,
		Peg = 26,
		OnBalanceSheet = 27,
		WholesalerOrder = 28,
		Pegged = PeggedToMid,
		TrailingBaseFlag = Trailing,
		AlgorithmicOrderFlag = Algorithmic,
		BasicAlgorithmic = AlgorithmicOrder,
		BasicAlgorithmicMarket = AlgorithmicMarket,
		BasicAlgorithmicLimit = AlgorithmicLimit,
		BasicAlgorithmicStop = AlgorithmicStopIfTraded,
		AlgorithmicStopTraded = AlgorithmicStopIfTraded,
		IsClosingOrder = 1 << 28,
	}
}
