/*
 * Declares a controller that adds no members of its own, so all its behaviour comes from
 * OrdersFormBaseController.
 */
using Dalneza.FrontEnd.ClientStation.Netting;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class CfdOrdersController : OrdersFormBaseController  {
        /// <summary>
        /// Passes all seven dependencies to the base constructor unchanged and in order, and the
        /// empty body adds no setup.
        /// </summary>
        public CfdOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters) : base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters) {

        }
    }
}
