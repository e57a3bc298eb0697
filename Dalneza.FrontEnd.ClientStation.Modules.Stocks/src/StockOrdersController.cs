/*
 * Stock order controller that adds nothing of its own: the constructor passes every collaborator
 * unchanged to OrdersFormBaseController, so all order-form behaviour comes from that base class.
 */
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public class StockOrdersController : OrdersFormBaseController
	{
		public StockOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters)
			: base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters)
		{
		}
	}
}
