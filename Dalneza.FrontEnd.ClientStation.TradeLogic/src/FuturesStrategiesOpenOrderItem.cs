/*
 * Open order item for futures strategies that adds initial and maintenance margin figures to the
 * base order item.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public class FuturesStrategiesOpenOrderItem : OpenOrderItem
	{
		#region Constructors
		public FuturesStrategiesOpenOrderItem(IOrderTradeLogic items)
			: base(items)
		{ }

		public FuturesStrategiesOpenOrderItem(IOrderTradeLogic items, OrderInfo original)
			: base(items, original)
		{ }
		#endregion Constructors

		#region Public Properties
		/// <summary>
		/// Margins can be written only from within this assembly, where
		/// FuturesStrategiesOrderTradeLogic copies them from its trade logic.
		/// </summary>
		public double InitialMargin { get; internal set; }
		public double MaintenanceMargin { get; internal set; }
		#endregion Public Properties
	}
}
