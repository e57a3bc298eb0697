/*
 * Declares the factory that creates each model the trade ticket uses, plus its controller. The
 * order, spot trade, forex option, algorithmic order and Level 2 models are built from the shell,
 * module properties and client information, together with alerter and adapter factories. The
 * margin, contract options, related orders, strategy broker and AAOP info models are built from a
 * provider interface. Several methods also take an ISynchronizeInvoke, the standard .NET hook for
 * marshalling calls onto a chosen thread.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

using System.ComponentModel;



namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	
	public interface IModelFactory
	{
		ModulePropertiesBase CreateModuleProperties(TradeTicket tradeTicket); 
		/// <summary>
		/// The controller is handed an IModelFactory among its arguments, so the object it builds
		/// holds a factory of the same kind that creates the models.
		/// </summary>
		ITradeTicketController CreateTradeTicketController(ISynchronizeInvoke synchronizeInvoke,
			IModelFactory modelFactory, ITradeTicketModuleProperties moduleProperties, IShell shell,IServiceProviderExt serviceProvider);
		ISpotTradeModel CreateSpotTradeModel(IInstrumentAlerterFactory factory, ITradeTicketModuleProperties moduleProperties, IShell shell,
			IAdapterFactory adapterFactory, IClientInformation clientInfo);
		IOrderModel CreateOrderModel(IInstrumentAlerterFactory factory, ITradeTicketModuleProperties moduleProperties, 
			IPositionsAndOrdersCache cache, IShell shell, IAdapterFactory adapterFactory,IClientInformation clientInfo, ISynchronizeInvoke synchronizeInvoke);
		IForexOptionModel CreateForexOptionModel(IInstrumentAlerterFactory factory, ITradeTicketModuleProperties moduleProperties,
			IShell shell, IClientInformation clientInfo);


		IAlgorithmicOrderModel CreateAlgorithmicOrderModel(IInstrumentAlerterFactory alerterFactory, ITradeTicketModuleProperties moduleProperties,
			IShell shell, IClientInformation clientInfo);

		/// <summary>
		/// Returns the same IOrderModel type as CreateOrderModel and takes an identical parameter
		/// list, so a caller gets an order model either way.
		/// </summary>
		IOrderModel CreateLevel2Model(IInstrumentAlerterFactory factory, ITradeTicketModuleProperties moduleProperties,
			IPositionsAndOrdersCache cache, IShell shell, IAdapterFactory adapterFactory,IClientInformation clientInfo, ISynchronizeInvoke synchronizeInvoke);

		IStrategyBrokerModel CreateStrategyBrokerModel(IStrategyProvider strategySource);

		/// <summary>
		/// IMarginProvider also declares its own CreateMarginModel taking only a synchronizer; this
		/// overload adds the shell.
		/// </summary>
		IMarginModel CreateMarginModel(IMarginProvider marginProvider, ISynchronizeInvoke syncInvoke, IShell shell);

		IContractOptionsModel CreateContractOptionsModel(IContractOptionsProvider provider, ISynchronizeInvoke syncInvoke, IShell shell);

		/// <summary>
		/// The related orders and AAOP info models take module properties where the margin and
		/// contract options models take a synchronizer instead.
		/// </summary>
		IRelatedOrdersModel CreateRelatedOrdersModel(IRelatedOrdersProvider provider, IShell shell, ITradeTicketModuleProperties moduleProperties);

		IAaopInfoModel CreateAaopInfoModel(IAaopInfoProvider provider, IShell shell, ITradeTicketModuleProperties moduleProperties);
	}

}
