/*
 * Adds spot bid and ask prices to the trade validation market data.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public class ForexTradeValidationMarketData : TradeValidationMarketData
	{
		public double SpotBid { get; set; }

		public double SpotAsk { get; set; }
	}
}
