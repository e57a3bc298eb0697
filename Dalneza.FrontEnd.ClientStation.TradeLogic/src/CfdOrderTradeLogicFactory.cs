/*
 * Overrides the base factory so that each request for order trade logic gets a new
 * CfdOrderTradeLogic.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class CfdOrderTradeLogicFactory: OrderTradeLogicFactory
    {
        public override OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
        {
            // Passes all three arguments on unchanged and caches nothing between calls.
            return new CfdOrderTradeLogic(serviceProvider, positionsAndOrdersCache, control);
        }
    }
}
