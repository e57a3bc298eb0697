/*
 * Order validation data for contract options, adding open orders, an instrument reject reason and
 * a close-position flag.
 */
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ContractOptionValidationData : OrderValidationData
	{
		public NetOrders NetOrders { get; set; }

		public string InstrumentRejectReason { get; set; }

		public bool IsClosePositionOrder { get; set; }
	}
}
