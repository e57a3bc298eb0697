/*
 * Overrides the order trade logic factory method so that callers receive forex-specific trade
 * logic.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    using System.ComponentModel;

    using Dalneza.Mits2.Communication.Clients;

    public class ForexOrderTradeLogicFactory : OrderTradeLogicFactory
    {
        public override OrderTradeLogic CreateOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
        {
            // All three arguments are passed through unchanged, and the factory keeps no state, so
            // each call returns a new instance.
            return new ForexOrderTradeLogic(serviceProvider, positionsAndOrdersCache, control);
        }
    }
}
