/*
 * Supplies the contract-options variant of order trade logic by passing the service provider,
 * positions-and-orders cache and synchronizing control straight into a new
 * ContractOptionsOrderTradeLogic.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ContractOptionsOrderTradeLogicFactory : OrderTradeLogicFactory
    {
        public override OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
        {
            return new ContractOptionsOrderTradeLogic(serviceProvider, positionsAndOrdersCache, control);
        }
    }
}
