/*
 * Creates trade adapters. Open-order item adapters are constructed directly. Instrument adapters
 * can be any type with a parameterless constructor and are initialized with the given shell,
 * services and factories before they are returned.
 */
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    internal class AdapterFactory : IAdapterFactory
    {
        public IOpenOrderItemAdapter CreateOpenOrderItemAdapter()
        {
            return new OpenOrderItemAdapter();
        }

        /// <summary>
        /// The new() constraint lets any adapter type be built here, and Initialize runs before the
        /// adapter is handed back.
        /// </summary>
        public IInstrumentTradeAdapter CreateTradeAdapter<T>(IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke, 
            ITradeInterfaceFactory tradeInterfaceFactory, ITradeLogicFactory tradeLogicFactory) where T : IInstrumentTradeAdapter, new()
        {
            IInstrumentTradeAdapter result = new T();
            result.Initialize(shell, serviceProvider, synchronizeInvoke, tradeInterfaceFactory, tradeLogicFactory);
            return result;
        }
    }
}
