/*
 * Defines the contract a trade-ticket tab presents for algorithmic orders. It extends
 * ITradeTicketTabViewModel with strategy parameters, order duration and order type. Parameter
 * values sit beside read-only visibility flags. Urgency, volume reference and execution style also
 * have dictionaries of allowed keys. Mandatory and enabled state is queried and switched per
 * AlgorithmicOrderMetaParameter key. Through this interface, duration and order type are read-only
 * properties and change only through setter methods that take a userInteraction flag.
 */
using System;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IAlgorithmicOrderViewModel : ITradeTicketTabViewModel
    {
        bool Enabled { get; }
        bool Initialized { get; }
        BuySellType BuySell { get; set; }        
        double MinimumValidOrderQuantity { get; }

        bool UrgencyVisible { get; }
        bool MinimumVolumeVisible { get; }
        bool LimitPriceVisible { get; }
        bool MinimumQuantityVisible { get; }
        bool VolumeLimitVisible { get; }
        bool VolumeReferenceVisible { get; }
        bool IWouldThresholdVisible { get; }
        bool DarkPostingVisible { get; }
        bool TimeConfigurationVisible { get; }
        bool DisplayQuantityVisible { get; }
        bool DarkAccessVisible { get; }
        bool ExecutionStyleVisible { get; }
        string VolumeLimitText { get; }

        /// <summary>
        /// Each dictionary is keyed by the same type as a settable property below (Urgency,
        /// VolumeReference, ExecutionStyle) and pairs every key with a string.
        /// </summary>
        Dictionary<AlgorithmicOrderStrategyUrgency, string> SupportedUrgencyLevels { get; }
        Dictionary<VolumeReference, string> SupportedVolumeReferences { get; }
        Dictionary<string, string> SupportedExecutionStyles { get; }

        AlgorithmicOrderStrategyUrgency Urgency { get; set;}
        double MinimumVolume { get; set; }
        double Price { get; set; }
        double MinimumQuantity { get; set; }        
        double VolumeLimit { get; set; }
        VolumeReference VolumeReference { get; set; }
        double IWouldLevel { get; set; }
        DarkPostingStrategy DarkPostingStrategy { get; set; }        
        string ExecutionStyle { get; set; }
        
        string OrderPriceLabelText { get; }

        /// <summary>
        /// All three members take the same AlgorithmicOrderMetaParameter key, so mandatory state,
        /// enabled state and switching are addressed per parameter rather than through the
        /// individual value properties.
        /// </summary>
        bool IsMandatory(AlgorithmicOrderMetaParameter param);
        bool IsParameterEnabled(AlgorithmicOrderMetaParameter param);
        void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable);

        /// <summary>
        /// Takes the duration type together with a date and a period, so either kind of end is set
        /// in one call, and the userInteraction flag travels with the change.
        /// </summary>
        void SetOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction);

        #region IOrderTradeBase

        bool OrderButtonsVisible { get; }
        string OrderButtonText { get; }
        bool CanPlaceOrder { get; }
        bool CanEnablePlaceOrder { get; }

        /// <summary>
        /// EnablePlaceOrder returns a bool, and CanEnablePlaceOrder is its read-only counterpart
        /// that can be checked before the call.
        /// </summary>
        bool EnablePlaceOrder();

        bool EnableBeforeOrder { get; }
        bool IsEditingOrders { get; }

        /// <summary>
        /// ProcessOrder returns only a bool; approval and the pre-trade disclaimer are surfaced
        /// through the two events below, so a view must subscribe to them to respond.
        /// </summary>
        bool ProcessOrder();
        event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
        event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        OrderDuration OrderDuration { get; }
        DurationType[] SupportedOrderDurations { get; }
        Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates { get; }
        bool OrderDurationEnabled { get; }
        bool IsOrderDurationSetByUser { get; }

        OrderType[] SupportedOrderTypes { get; }
        OrderType OrderType { get; }
        /// <summary>
        /// OrderType is getter-only here, so changes go through SetOrderType, with
        /// SupportedOrderTypes as the array exposed next to it.
        /// </summary>
        void SetOrderType(OrderType orderType, bool userInteraction);

        #endregion

    }
}
