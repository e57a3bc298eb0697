/*
 * Futures orders controller that adds no members or overrides of its own, so all order-form
 * behaviour comes from OrdersFormBaseController.
 */
using Dalneza.FrontEnd.ClientStation.Netting;
using System.Windows.Forms;

// ReSharper disable CheckNamespace
namespace Dalneza.FrontEnd.ClientStation.Modules
// ReSharper restore CheckNamespace
{
    /// <summary>Logic for futures orders</summary>
    public class FuturesOrdersController : OrdersFormBaseController
    {
        /// <summary>
        /// Every dependency goes unchanged, in the same order, to the base constructor, and the
        /// empty body means all setup happens there.
        /// </summary>
        public FuturesOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters) : base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters)
        {

        }
    }    
}
