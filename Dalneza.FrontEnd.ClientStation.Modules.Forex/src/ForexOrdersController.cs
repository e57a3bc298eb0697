using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>Logic for forex orders</summary>
    public class ForexOrdersController : OrdersFormBaseController
    {
        /// <summary>
        /// Passes every dependency unchanged to the base controller, so forex orders follow the
        /// shared order form behaviour.
        /// </summary>
        public ForexOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters)
            : base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters)
        {
        }
    }
}
