/*
 * Turns each instrument family into a new trade logic object and passes along the service provider
 * and synchronize-invoke object the caller supplies. The factory keeps no state. Every call builds
 * a new instance, so two calls for the same family give two separate logics, and caching one per
 * family is up to the caller. All six methods share the same shape.
 */
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Makes the trade logic of each instrument family for the ticket's trade interfaces.
    /// </summary>
    public class TradeLogicFactory : ITradeLogicFactory
    {
        /// <summary>
        /// The concrete type is returned only as ITradeLogic, so callers reach its family-specific
        /// members only by casting.
        /// </summary>
        public ITradeLogic CreateCfdTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new CfdTradeLogic(serviceProvider, synchronizeInvoke);
        }

        public ITradeLogic CreateContractOptionsTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new ContractOptionsTradeLogic(serviceProvider, synchronizeInvoke);
        }

        public ITradeLogic CreateForexTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new ForexTradeLogic(serviceProvider, synchronizeInvoke);
        }

        public ITradeLogic CreateFuturesTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new FuturesTradeLogic(serviceProvider, synchronizeInvoke);
        }

        public ITradeLogic CreateFuturesStrategiesTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new FuturesStrategiesTradeLogic(serviceProvider, synchronizeInvoke);
        }

        public ITradeLogic CreateStockTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke)
        {
            return new StockTradeLogic(serviceProvider, synchronizeInvoke);
        }
    }
}
