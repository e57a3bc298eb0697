/*
 * Builds the trade ticket's properties object, controller and models, with each call constructing
 * a new instance from the arguments it is given. The spot, order, level 2, forex option and
 * algorithmic models receive this factory as their first argument, so they can create further
 * models through it. The margin, contract options, related orders, info and strategy broker models
 * receive only their provider and shared services.
 */
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    public class ModelFactory : IModelFactory
    {
        #region Interface IModelFactory

        /// <summary>
        /// Wraps the given ticket in a TradeTicketModuleProperties, returned through its
        /// ModulePropertiesBase type.
        /// </summary>
        public ModulePropertiesBase CreateModuleProperties(TradeTicket tradeTicket)
        {
            return new TradeTicketModuleProperties(tradeTicket);
        }

        /// <summary>
        /// The controller receives a factory through its modelFactory parameter rather than this
        /// instance, so the caller chooses which factory the controller uses.
        /// </summary>
        public ITradeTicketController CreateTradeTicketController(
            ISynchronizeInvoke synchronizeInvoke,
            IModelFactory modelFactory,
            ITradeTicketModuleProperties moduleProperties,
            IShell shell,
            IServiceProviderExt serviceProvider)
        {
            return new TradeTicketController(
                synchronizeInvoke,
                modelFactory,
                moduleProperties,
                shell,
                serviceProvider);
        }

        public ISpotTradeModel CreateSpotTradeModel(
            IInstrumentAlerterFactory factory,
            ITradeTicketModuleProperties moduleProperties,
            IShell shell,
            IAdapterFactory adapterFactory,
            IClientInformation clientInfo)
        {
            // This factory is passed first, ahead of the alerter factory.
            return new SpotTradeModel(this, factory, moduleProperties, shell, adapterFactory, clientInfo);
        }

        public IOrderModel CreateOrderModel(
            IInstrumentAlerterFactory factory,
            ITradeTicketModuleProperties moduleProperties,
            IPositionsAndOrdersCache cache,
            IShell shell,
            IAdapterFactory adapterFactory,
            IClientInformation clientInfo,
            ISynchronizeInvoke synchronizeInvoke)
        {
            return new OrderModel(this, factory, moduleProperties, cache, shell, adapterFactory, clientInfo, synchronizeInvoke);
        }

        public IForexOptionModel CreateForexOptionModel(
            IInstrumentAlerterFactory factory,
            ITradeTicketModuleProperties moduleProperties,
            IShell shell,
            IClientInformation clientInfo)
        {
            return new ForexOptionModel(this, factory, moduleProperties, shell, clientInfo);
        }

        /// <summary>
        /// Builds the same OrderModel type with the same arguments as CreateOrderModel; the two
        /// differ only in which interface method the caller uses.
        /// </summary>
        public IOrderModel CreateLevel2Model(
            IInstrumentAlerterFactory factory,
            ITradeTicketModuleProperties moduleProperties,
            IPositionsAndOrdersCache cache,
            IShell shell,
            IAdapterFactory adapterFactory,
            IClientInformation clientInfo,
            ISynchronizeInvoke synchronizeInvoke)
        {
            return new OrderModel(this, factory, moduleProperties, cache, shell, adapterFactory, clientInfo, synchronizeInvoke);
        }

        public IAlgorithmicOrderModel CreateAlgorithmicOrderModel(
            IInstrumentAlerterFactory alerterFactory,
            ITradeTicketModuleProperties moduleProperties,
            IShell shell,
            IClientInformation clientInfo)
        {
            return new AlgorithmicOrderModel(this, alerterFactory, moduleProperties, shell, clientInfo);
        }

        public IStrategyBrokerModel CreateStrategyBrokerModel(
            IStrategyProvider strategySource)
        {
            return new StrategyBrokerModel(strategySource);
        }

        /// <summary>
        /// Uses MarginModel's three-argument constructor, which resolves IMarginInfo from the
        /// shell's services and builds its own one-second timer, raised through syncInvoke.
        /// </summary>
        public IMarginModel CreateMarginModel(
            IMarginProvider marginProvider,
            ISynchronizeInvoke syncInvoke,
            IShell shell)
        {
            return new MarginModel(marginProvider, syncInvoke, shell);
        }

        public IContractOptionsModel CreateContractOptionsModel(
            IContractOptionsProvider provider,
            ISynchronizeInvoke syncInvoke,
            IShell shell)
        {
            // Gets the same provider, synchronizer and shell arguments that the margin model gets.
            return new ContractOptionsModel(provider, syncInvoke, shell);
        }

        public IRelatedOrdersModel CreateRelatedOrdersModel(
            IRelatedOrdersProvider provider,
            IShell shell,
            ITradeTicketModuleProperties moduleProperties)
        {
            return new RelatedOrdersModel(provider, shell, moduleProperties);
        }

        public IAaopInfoModel CreateAaopInfoModel(
            IAaopInfoProvider provider,
            IShell shell,
            ITradeTicketModuleProperties moduleProperties)
        {
            return new AaopInfoModel(provider, shell, moduleProperties);
        }

        #endregion //Interface IModelFactory
    }
}
