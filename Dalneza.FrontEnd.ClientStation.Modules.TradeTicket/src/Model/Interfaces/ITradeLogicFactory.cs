/*
 * Declares one factory method for each of six instrument families: Cfd, contract options, forex,
 * futures, futures strategies and stock. Each method builds an ITradeLogic from the same two
 * inputs, a service provider and an ISynchronizeInvoke. The caller chooses which method to call.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface ITradeLogicFactory
    {
        ITradeLogic CreateCfdTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke);
        ITradeLogic CreateContractOptionsTradeLogic(IServiceProviderExt serviceProvider,
            ISynchronizeInvoke synchronizeInvoke);
        ITradeLogic CreateForexTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke);
        ITradeLogic CreateFuturesTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke);
        ITradeLogic CreateFuturesStrategiesTradeLogic(IServiceProviderExt serviceProvider,
            ISynchronizeInvoke synchronizeInvoke);
        ITradeLogic CreateStockTradeLogic(IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeInvoke);
    }
}
