/*
 * Creates open order item adapters and instrument trade adapters. CreateTradeAdapter builds a T
 * with a parameterless constructor from the shell, the service provider, the synchronizing
 * invoker, and the trade interface and trade logic factories.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces
{
    public interface IAdapterFactory
    {
        IOpenOrderItemAdapter CreateOpenOrderItemAdapter();

        IInstrumentTradeAdapter CreateTradeAdapter<T>(IShell shell, Dalneza.Mits2.Communication.Clients.IServiceProviderExt serviceProvider,
            System.ComponentModel.ISynchronizeInvoke synchronizeInvoke, Model.Interfaces.ITradeInterfaceFactory tradeInterfaceFactory,
            Model.Interfaces.ITradeLogicFactory tradeLogicFactory) where T : IInstrumentTradeAdapter, new();
    }
}
