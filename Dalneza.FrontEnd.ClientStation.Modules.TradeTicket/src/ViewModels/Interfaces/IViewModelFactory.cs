/*
 * Creates the trade ticket's view models, one method per view model type. Each method takes the
 * matching model interface and returns the view model interface.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IViewModelFactory
    {
        /// <summary>
        /// The top-level ticket view model is built from a controller rather than from a plain
        /// model.
        /// </summary>
        ITradeTicketViewModel CreateTradeTicketViewModel(ITradeTicketController tradeTicketModel);

        ISpotTradeViewModel CreateSpotTradeViewModel(ISpotTradeModel model);

        IOrderViewModel CreateOrderViewModel(IOrderModel model);

        IOptionViewModel CreateOptionViewModel(IForexOptionModel model);

        IAlgorithmicOrderViewModel CreateAlgorithmicOrderViewModel(IAlgorithmicOrderModel model);

        /// <summary>
        /// Amount and information view models are both built from an IInformationModel.
        /// </summary>
        IAmountPanelViewModel CreateAmountViewModel(IInformationModel model);

        IAllocationViewModel CreateAllocationViewModel(IAllocationModel model);

        IMarginViewModel CreateMarginViewModel(IMarginModel models);

        IInformationViewModel CreateInformationViewModel(IInformationModel model);

        IGreeksViewModel CreateGreeksViewModel(IGreeksModel model);

        /// <summary>
        /// Unlike the other methods, this one takes an IInstrumentHandler as well as its model.
        /// </summary>
        IUnderlyingLegsViewModel CreateUnderlyingLegsViewModel(IInstrumentHandler instrumentHandler, IUnderlyingLegsModel model);

        IRelatedOrdersViewModel CreateRelatedOrdersViewModel(IRelatedOrdersModel model);

        IMarketRatesAndGreeksViewModel CreateMarketRatesAndGreeksViewModel(IMarketRatesAndGreeksModel model);

        IDarkBlockPostingViewModel CreateDarkBlockPostingViewModel(IDarkBlockPostingModel model);

        /// <summary>
        /// The time configuration and strategy broker view models created here are both
        /// IDisposable, so whoever holds them should dispose of them.
        /// </summary>
        ITimeConfigurationViewModel CreateTimeConfigurationViewModel(ITimeConfigurationModel model);

        IStrategyBrokerViewModel CreateStrategyBrokerViewModel(IStrategyBrokerModel model);

        IDisplayQuantityViewModel CreateDisplayQuantityViewModel(IDisplayQuantityModel model);

        /// <summary>
        /// Contract options are created from an IContractOptionsModel but returned as a selector
        /// view model.
        /// </summary>
        IContractOptionsSelectorViewModel CreateContractOptionsViewModel(IContractOptionsModel model);

        ITradeMakerViewModel CreateTradeMakerViewModel(ITradeMakerModel model);

        IAaopInfoViewModel CreateAaopInfoViewModel(IAaopInfoModel model);

        IMarketDepthViewModel CreateMarketDepthViewModel(IMarketDepthModel model);
    }
}
