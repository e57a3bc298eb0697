/*
 * Creates each ticket view model on demand from its model, with a new instance on every call and
 * no state kept in the factory. The order, margin, underlying legs and related orders view models
 * each receive their own new FormattingMonoState, so no two share one. Arguments are passed
 * straight to the constructors, so null handling is whatever each constructor does.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// Makes the ticket's view models over their models; formatting goes through
    /// <see cref="FormattingMonoState"/>.
    /// </summary>
    public class ViewModelFactory : IViewModelFactory
    {
        /// <summary>
        /// The argument is the ticket controller; the view model's constructor throws
        /// ArgumentNullException when it is null.
        /// </summary>
        public ITradeTicketViewModel CreateTradeTicketViewModel(ITradeTicketController tradeTicketModel)
        {
            return new TradeTicketViewModel(tradeTicketModel);
        }

        public ISpotTradeViewModel CreateSpotTradeViewModel(ISpotTradeModel model)
        {
            return new SpotTradeViewModel(model);
        }

        public IOrderViewModel CreateOrderViewModel(IOrderModel model)
        {
            // A FormattingMonoState is created for each call rather than shared.
            return new OrderViewModel(model, new FormattingMonoState());
        }

        public IOptionViewModel CreateOptionViewModel(IForexOptionModel model)
        {
            return new OptionViewModel(model);
        }

        public IAlgorithmicOrderViewModel CreateAlgorithmicOrderViewModel(IAlgorithmicOrderModel model)
        {
            return new AlgorithmicOrderViewModel(model);
        }

        public IAmountPanelViewModel CreateAmountViewModel(IInformationModel model)
        {
            return new AmountPanelViewModel(model);
        }

        public IAllocationViewModel CreateAllocationViewModel(IAllocationModel model)
        {
            return new AllocationViewModel(model);
        }

        public IMarginViewModel CreateMarginViewModel(IMarginModel models)
        {
            // As with orders, the margin view model gets a formatting object of its own.
            return new MarginViewModel(models, new FormattingMonoState());
        }

        public IInformationViewModel CreateInformationViewModel(IInformationModel model)
        {
            return new InformationViewModel(model);
        }

        public IGreeksViewModel CreateGreeksViewModel(IGreeksModel model)
        {
            return new GreeksViewModel(model);
        }

        public IUnderlyingLegsViewModel CreateUnderlyingLegsViewModel(IInstrumentHandler instrumentHandler, IUnderlyingLegsModel model)
        {
            // The instrument handler and model are passed on with a new formatting object and a
            // new grid view model, in this argument order.
            return new UnderlyingLegsViewModel(instrumentHandler, model, new FormattingMonoState(), new UnderlyingLegsViewModel.UnderlyingLegsGridViewModel());
        }

        public IRelatedOrdersViewModel CreateRelatedOrdersViewModel(IRelatedOrdersModel model)
        {
            // The related orders view model also gets its own new formatting object.
            return new RelatedOrdersViewModel(model, new FormattingMonoState());
        }

        public IMarketRatesAndGreeksViewModel CreateMarketRatesAndGreeksViewModel(IMarketRatesAndGreeksModel model)
        {
            return new MarketRatesAndGreeksViewModel(model);
        }

        public IDarkBlockPostingViewModel CreateDarkBlockPostingViewModel(IDarkBlockPostingModel model)
        {
            return new DarkBlockPostingViewModel(model);
        }

        public ITimeConfigurationViewModel CreateTimeConfigurationViewModel(ITimeConfigurationModel model)
        {
            // The constructor throws ArgumentNullException for a null model.
            return new TimeConfigurationViewModel(model);
        }

        public IStrategyBrokerViewModel CreateStrategyBrokerViewModel(IStrategyBrokerModel model)
        {
            return new StrategyBrokerViewModel(model);
        }

        public IDisplayQuantityViewModel CreateDisplayQuantityViewModel(IDisplayQuantityModel model)
        {
            return new DisplayQuantityViewModel(model);
        }

        public IContractOptionsSelectorViewModel CreateContractOptionsViewModel(IContractOptionsModel model)
        {
            return new ContractOptionsSelectorViewModel(model);
        }

        public ITradeMakerViewModel CreateTradeMakerViewModel(ITradeMakerModel model)
        {
            return new TradeMakerViewModel(model);
        }

        public IAaopInfoViewModel CreateAaopInfoViewModel(IAaopInfoModel model)
        {
            return new AaopInfoViewModel(model);
        }

        public IMarketDepthViewModel CreateMarketDepthViewModel(IMarketDepthModel model)
        {
            return new MarketDepthViewModel(model);
        }
    }
}
