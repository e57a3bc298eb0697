using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Makes a trade interface of type T for one screen type; the interface makes its own trade
    /// logic through the logic factory.
    /// </summary>
    public class TradeInterfaceFactory : ITradeInterfaceFactory
    {
        public ITradeInterface CreateTradeInterface<T>(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType,
            IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke) where T : ITradeInterface, new()
        {
            var tradeInterface = new T();
            tradeInterface.Initialize(tradeLogicFactory, tradeInterfaceType, shell, serviceProvider, synchronizeInvoke);
            return tradeInterface;
        }
    }
}
