/*
 * Defines byte-backed serializable enums for trade message sub-functions and for incremental
 * subscription commands and flags, so every value must fit in 0 to 255.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{

	[Serializable]
	enum MsgTradeExtSubFunc : byte
	{
		None = 0,
		TradeDataExt = 1,
	}


	[Serializable]
	enum MsgTradeSupportSubFunc : byte
	{
		None = 0,
		TradeSupSpotDate = 2,
		TradeSupCfdIrEx = 3,
		TradeSupCfdBorrowingCost = 4,
		TradeSupChangeCashSettled = 5,
		TradeSupCurrencyCut = 6,
		/// <summary>
		/// This member shares value 3 with TradeSupCfdIrEx, so the two names cannot both be case
		/// labels in one switch.
		/// </summary>
		TradeSupCfdInterestRatesRequestEx = TradeSupCfdIrEx
	}


	/// <summary>
	/// Flags combine with |; setting both gives 0x03.
	/// </summary>
	[Serializable]
	[Flags]
	enum IncrementalSubscriptionFlags : byte
	{
		None = 0x00,
		RequireTradableInstrument = 0x01,
		ExchangeRateSubscription = 0x02
	}

	[Serializable]
	enum IncrementalSubscriptionCommand : byte
	{
		None = 0,
		Subscribe = 1,
		SubscribeReplace = 2,
		Unsubscribe = 3,
		UnsubscribeAll = 4,
		Suspend = 5,
		Resume = 6,
		ForceFullUpdate = 7,
		SendFieldListTest = 8,
	}
}
