/*
 * Factory that supplies a stock-specific OrderTradeLogic to code that asks the
 * OrderTradeLogicFactory base for one.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class StockOrderTradeLogicFactory : OrderTradeLogicFactory
    {
        public override OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
        {
            // Uses the overload that creates and owns a new StockTradeLogic for each call.
            return new StockOrderTradeLogic(serviceProvider, positionsAndOrdersCache, control);
        }
    }
}
