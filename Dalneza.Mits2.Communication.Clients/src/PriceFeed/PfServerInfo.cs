/*
 * Defines serializable price-feed subscription sub-function codes and a four-value subscription
 * status.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
	[Serializable]
	enum SubscribeSubFunc
	{
		None = 0,
		Update = 2,
		Suspend = 4,
		Resume = 5,
		Close = 6,
		Trade2 = 8,
		UnSubscribeAll = 10,
		SubscribeMulti2 = 14,
		UnSubscribeMulti2 = 15,
		TradeMulti2 = 16,
		/// <summary>
		/// These last four members are aliases that share values with earlier members, so one
		/// switch cannot have case labels for both names.
		/// </summary>
		SubscribeEx = SubscribeMulti2,
		Unsubscribe = UnSubscribeMulti2,
		DisposePriceFeed = Close,
		PriceFeedTrade = Trade2
	}


	[Serializable]
	enum SubscribeStatus
	{
		None	= 0,
		Pending = 1,
		OK = 2,
		Error = 3
	}
}
