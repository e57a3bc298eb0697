using Dalneza.Fix.CSpecificMethods;
using Dalneza.Fix.CSpecificMethods.Base;
using Dalneza.Fix.Dictionary.Enums;
using Dalneza.Fix.Dictionary.FieldTypes;
using Dalneza.Fix.FrontEnd.Adapters;
using Dalneza.Fix.FrontEnd.Adapters.OrderList;
using Dalneza.Fix.FrontEnd.Formular.Handlers;
using Dalneza.Fix.FrontEnd.Module;
using Dalneza.Fix.FrontEnd.OrderForm;
using Dalneza.Fix.FrontEnd.OrderList.Logic;
using Dalneza.Fix.FrontEnd.Typing;
using Dalneza.Fix.Trading.Lp;
using Dalneza.Fix.Trading.Lp.trading;
using Dalneza.Fix.Trading.Lp.trading.lps;
using Dalneza.Fix.Trading.Mapped.LpAdapter;
using Dalneza.Fix.Trading.Mapped.LpAdapter.Service;
using Dalneza.Fix.Trading.Mapped.SourcedDataAdapter;
using Dalneza.Fix.Trading.Mapped.SourcedDataAdapter.Service;
using Dalneza.FrontEnd.ClientStation.Definitions;
using Dalneza.FrontEnd.ClientStation.Modules.Settings;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Fix.Other.Delegates;
using System.Collections.Generic;
using Depth = Dalneza.Fix.Dictionary.Enums.Depth;
using Dalneza.Fix.Trading.Lp.sides;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Controller for the CFD orders form. It adds no members or overrides, so every order form
    /// behaviour comes from OrdersFormBaseController; any CFD-specific handling must be added here.
    /// </summary>
    public class CfdOrdersController : OrdersFormBaseController  {
        /// <summary>
        /// All seven dependencies pass straight to the base constructor unchanged and in the same
        /// order, so the base class sets the rules for null or invalid arguments.
        /// </summary>
        public CfdOrdersController(IOrderFormView orderFormView, INetOrdersAlerter netOrdersAlerter, IOrderTradeLogic items, IShellMethods shellMethods, IModuleHost moduleHost, IOrdersFormBase owner, IOrdersFormBaseUIAdapters ordersFormBaseUIAdapters) : base(orderFormView, netOrdersAlerter, items, shellMethods, moduleHost, owner, ordersFormBaseUIAdapters) {

        }
    }
}
