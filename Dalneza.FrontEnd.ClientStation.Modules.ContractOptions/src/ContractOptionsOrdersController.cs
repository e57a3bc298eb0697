using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The controller of the option orders form: the base controller's behaviour, nothing added.
    /// </summary>
    public class ContractOptionsOrdersController : OrdersFormBaseController
    {
        public ContractOptionsOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters)
            : base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters)
        {
        }
    }
}
