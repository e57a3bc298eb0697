/*
 * Declares the abstract factory that callers use to get an OrderTradeLogic, so subclasses can
 * choose the concrete trade logic.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public abstract class OrderTradeLogicFactory
    {
        public abstract OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control);
    }
}
