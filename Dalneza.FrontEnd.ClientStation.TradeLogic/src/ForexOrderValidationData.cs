/*
 * Order validation data for forex, adding a guaranteed stop order size limit and available
 * liquidity.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public class ForexOrderValidationData : OrderValidationData
	{
		public double MaxGuaranteedStopOrderSize { get; set; }

		public double AvailableLiquidity { get; set; }
	}
}
