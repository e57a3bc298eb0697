/*
 * Creates a trade interface of type T, which must have a parameterless constructor, and passes it
 * the trade logic factory, the interface type, the shell, the service provider and the
 * synchronizing invoker.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ITradeInterfaceFactory
    {
        ITradeInterface CreateTradeInterface<T>(ITradeLogicFactory tradeLogicFactory,
            TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider,
            ISynchronizeInvoke synchronizeInvoke) where T : ITradeInterface, new();
    }
}
