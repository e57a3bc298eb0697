/*
 * Describes the full state of a trade ticket module as settable properties. These cover the order
 * itself, option and forex option details, panel collapse and visibility flags, and a second set
 * of algorithmic order fields. Beyond the properties, it exposes import and export of persisted
 * state, import from module parameters or from an existing order, filling module parameters
 * together with related orders, and equality comparison. It also has a switch to suspend and
 * resume property setters. CommonVisualPropertyChanged is the single event it declares.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using AlgorithmicOrderMetaParameter = Dalneza.Mits2.Communication.Clients.Enums.AlgorithmicOrderMetaParameter;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public interface ITradeTicketModuleProperties
    {
        event EventHandler CommonVisualPropertyChanged;
                
        string Account { get; set; }
        int ClientId { get; set; }
        InstrumentData Instrument { get; set; }
        InstrumentData InitialUnderlyingInstrument { get; set; }
        double Amount { get; set; }
        double OptionAmount { get; set; }
        double AmountValue { get; set; }
        AmountInputFormat AmountValueFormat { get; set; }
        ForwardDate ForwardDate { get; set; }
        double Price { get; set; }
        /// <summary>
        /// OrderType, OrderDuration, OrderExpiryDate and OrderDurationPeriod are distinct from the
        /// algorithmic members of the same kind further down, so the two sets hold separate values.
        /// </summary>
        OrderType OrderType { get; set; }
        DurationType OrderDuration { get; set; }
        DateTime OrderExpiryDate { get; set; }
        DurationPeriod OrderDurationPeriod { get; set; }
        BuySellType BuySellType { get; set; }
        OpenCloseType OpenCloseType { get; set; }
        double TrailingStep { get; set; }

        string SelectedView { get; set; }

        bool MarketRatesAndGreeksCollapsed { get; set; }

        bool MarketRatesAndGreeksVisible { get; set; }

        bool MarginPanelVisible { get; set; }

        bool MarginPanelCollapsed { get; set; }

        bool RelatedOrdersPanelCollapsed { get; set; }

        bool RelatedOrdersPanelVisible { get; set; }

        bool AaopInfoPanelCollapsed { get; set; }

        bool MarketDepthPanelCollapsed { get; set; }

        bool MarketDepthPanelVisible { get; set; }

        bool InformationPanelCollapsed { get; set; }
        bool GreeksPanelCollapsed { get; set; }

        GreekPresentation GreekPresentation { get; set; }

        bool ShowDeltaHedge { get; set; }

        bool CashSettled { get; set; }

        OptionType OptionType { get; set; }
        DateTime OptionExpiryDate { get; set; }

        bool ShowAddRelatedOrders { get; set; }

        /// <summary>
        /// A separate flag from ShowAddRelatedOrders, so whether the value was set by the user is
        /// kept apart from the value itself.
        /// </summary>
        bool ShowAddRelatedOrdersSetByUser { get; set; }

        bool ShowJoinBidOffer { get; set; }

        int AllocationKeyId { get; set; }

        bool AllocationPositionBuildUp { get; set; }

        bool AllocationKeyAuto { get; set; }

        int OrderId { get; set; }

        ContractParameters ContractParameters { get; set; }

        string EditOrdersErrorMessage { get; set; }

        InstrumentTypes ActualInstrumentType { get; set; }

        ForexOptionModuleMode ForexOptionModuleMode { get; set; }

        BuySellType OptionsBoardBuySell { get; set; }
        double OptionContractSize { get; set; }
        int OptionContractId { get; set; }
        ForexOptionStrategyTypes OptionStrategyType { get; set; }

        ExpirationCut ExpirationCut { get; set; }

        InstrumentTypes SupportedInstrumentTypes { get; set; }


        PriceValueFormat LimitPriceFormat { get; set; }
        PriceValueFormat StopPriceFormat { get; set; }
        /// <summary>
        /// Only the defaults are read-only; the current limit and stop formats can be set
        /// independently of them.
        /// </summary>
        PriceValueFormat DefaultLimitPriceFormat { get; }
        PriceValueFormat DefaultStopPriceFormat { get; }

        bool EnableNotify { get; set; }


                                
        string StrategyName { get; set; }

        string BrokerName { get; set; }

        
        AlgorithmicOrderStrategyUrgency Urgency { get; set; }

        double MinimumVolume { get; set; }

        double LimitPrice { get; set; }

        double MinimumQuantity { get; set; }

        double VolumeLimit { get; set; }

        
        VolumeReference VolumeReference { get; set; }

        DarkPostingStrategy DarkPostingStrategy { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        bool UseDefaultStartTime { get; set; }

        bool UseDefaultEndTime { get; set; }

        IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions { get; set; }

        string IncludedAuctions { get; set; }
        bool UseTargetSchedule { get; set; }

        bool DisplayQuantityChecked { get; set; }

        DisplayQuantityMode DisplayQuantityMode { get; set; }

        double DisplayQuantityShares { get; set; }

        double DisplayQuantityAverageDepth { get; set; }

        double IWouldLevel { get; set; }

        bool UseDarkBlockCross { get; set; }

        bool UseDarkBlockPosting { get; set; }

        double DarkBlockLimitPrice { get; set; }

        double NighthawkAllocationRate { get; set; }

        string ExecutionStyle { get; set; }
        /// <summary>
        /// Separate from OrderType and the other plain order fields above, so an algorithmic order
        /// keeps its own type, duration, expiry and duration period.
        /// </summary>
        OrderType AlgoritmicOrderType { get; set; }
        DurationType AlgoritmicOrderDuration { get; set; }
        DateTime AlgoritmicOrderExpiryDate { get; set; }
        DurationPeriod AlgoritmicOrderDurationPeriod { get; set; }
        /// <summary>
        /// The element type is the communication-layer AlgorithmicOrderMetaParameter enum, selected
        /// through the using alias at the top, not any same-named type from the imported front-end
        /// namespaces.
        /// </summary>
        List<AlgorithmicOrderMetaParameter> EnabledParameters { get; set; }

        bool TimeConfigurationPanelCollapsed { get; set; }

        bool DisplayQuantityPanelCollapsed { get; set; }

        bool DarkBlockPostingPanelCollapsed { get; set; }

        /// <summary>
        /// Export writes to a persisted-data setter and import reads from a getter, so together
        /// they form a round trip of module state.
        /// </summary>
        void ExportModuleState(IPersistedDataSetter data);
        void ImportModuleState(IPersistedDataGetter data);
        /// <summary>
        /// One of two ImportParameters overloads: this one takes module parameters, and the other
        /// takes an existing order's information.
        /// </summary>
        void ImportParameters(ModuleParameters parameters);
        void ResetParameters();
        bool AreEqual(ModulePropertiesBase properties);
        void SuspendPropertySetters();
        void ResumePropertySetters();
        /// <summary>
        /// The read side of the suspend and resume pair above.
        /// </summary>
        bool AreSettersSwitchedOn { get; }
        int ConfigMode { get; }

        /// <summary>
        /// relatedOrders is a params array, so callers may pass none, one or several related order
        /// items.
        /// </summary>
        void PopulateModuleParameters(ModuleParameters mp, params IOpenOrderItemAdapter[] relatedOrders);
        void PopulateStopLossOrder(IOpenOrderItemAdapter item);
        void PopulateTakeProfitOrder(IOpenOrderItemAdapter item);

        void ImportParameters(OrderInfo orderInfo);

        bool UseIncludedAuctions { get; set; }

        /// <summary>
        /// Nullable, so besides on and off it can hold no setting at all. The slippage format and
        /// value are kept in the two members below.
        /// </summary>
        bool? UseMaxSlippage { get; set; }

        DistanceFormat MaxSlippageFormat { get; set; }
        double MaxSlippageValue { get; set; }
    }
}
