/*
 * Trade validation data for forex: minimum forward date, option contract size, available liquidity
 * and market order duration type.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ForexTradeValidationData : TradeValidationData
	{
		public ForexTradeValidationData()
		{
			// Liquidity starts as NaN, not zero, until a value is assigned.
			AvailableLiquidity = double.NaN;
		}

		public DateTime MinForwardDate { get; set; }

		public double OptionContractSize { get; set; }

		public double AvailableLiquidity { get; set; }

		public DurationType MarketOrderDurationType { get; set; }
	}
}
