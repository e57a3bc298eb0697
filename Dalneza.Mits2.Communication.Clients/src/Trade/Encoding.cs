/*
 * Defines four serializable encoding modes; the WOrders members have the odd values, and the
 * Vertical members are 2 and 3.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	[Serializable]
	enum Encoding
	{
		NoComp = 0,
		NoCompWOrders = 1,
		Vertical = 2,
		VerticalWOrders = 3
	}
}
