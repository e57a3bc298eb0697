/*
 * View model for the options order-entry panel. It exposes order type, duration, buy/sell type,
 * price and trailing-stop values that are stored in ContractOptionTradeLogic. Setters forward each
 * value to the trade logic and turn any ArgumentException into a per-field message event. Changes
 * reported by the trade logic are copied into ModuleProperties and raised again to the view. Saved
 * settings read in UpdateFromModuleProperties are held in temporary fields and applied once the
 * trade logic reports which order types, durations and buy/sell types it supports; each held value
 * is then cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Controls;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class OptionOrdersAreaViewModel : TradeViewModelBase
    {
        /// <summary>
        /// Bound list that LoadBuySellTypes clears and refills in place, so bindings keep pointing
        /// at this same instance.
        /// </summary>
        private readonly BindingList<OrderBuySellType> _supportedBuySellTypes = new BindingList<OrderBuySellType>();

        /// <summary>
        /// Starts as OrderBuySellType.None, and the setter maps null to None, so the rest of the
        /// class does not have to handle a null selection.
        /// </summary>
        private OrderBuySellType _selectedBuySellType = OrderBuySellType.None;
        /// <summary>
        /// Saved buy/sell type waiting for the supported list to load. SelectDefaultBuySellType
        /// applies it and then resets it to None.
        /// </summary>
        private OrderBuySellType _tmpSelectedBuySellType = OrderBuySellType.None;
        /// <summary>
        /// Saved duration waiting for the "SupportedOrderDurations" notification. None means
        /// nothing is pending.
        /// </summary>
        private Mits2.Communication.Clients.OrderDuration _tmpOrderDuration = Mits2.Communication.Clients.OrderDuration.None;
        /// <summary>
        /// Saved order type waiting for the "SupportedOrderTypes" notification. Zero means nothing
        /// is pending.
        /// </summary>
        private Mits2.Communication.OrderType _tmpOrderType;
        /// <summary>
        /// Used only to turn a saved allocation key id back into an allocation key.
        /// </summary>
        private readonly Mits2.Communication.Clients.IClientInformation _clientInformation;

        public OptionOrdersAreaViewModel(IProvideAdvancedModuleProperties moduleProperties,
            IProvideDefaultAmounts provideDefaultAmounts,
            ContractOptionsTradeLogic contractOptionTradeLogicOrders,
            Mits2.Communication.Clients.IClientInformation clientInformation)
            : base(moduleProperties, provideDefaultAmounts, contractOptionTradeLogicOrders)
        {
            _clientInformation = clientInformation;
        }

        /// <summary>
        /// The panel flags have no backing fields. Each reads and writes ModuleProperties directly
        /// and raises a notification only when the value actually changes.
        /// </summary>
        public bool PanelOrdersCollapsed
        {
            get { return ModuleProperties.PanelOrdersCollapsed; }
            set
            {
                if (ModuleProperties.PanelOrdersCollapsed == value) return;

                ModuleProperties.PanelOrdersCollapsed = value;
                OnPropertyChanged("PanelOrdersCollapsed");
            }
        }

        public bool PanelMarginCollapsed
        {
            get { return ModuleProperties.PanelOrderMarginCollapsed; }
            set
            {
                if (ModuleProperties.PanelOrderMarginCollapsed == value) return;

                ModuleProperties.PanelOrderMarginCollapsed = value;
                OnPropertyChanged("PanelOrderMarginCollapsed");
            }
        }

        public bool PanelOrdersVisible
        {
            get { return ModuleProperties.PanelOrdersVisible; }
            set
            {
                if (ModuleProperties.PanelOrdersVisible == value) return;

                ModuleProperties.PanelOrdersVisible = value;
                OnPropertyChanged("PanelOrdersVisible");
            }
        }

        public override bool PanelSummaryCollapsed
        {
            get { return ModuleProperties.PanelOrderSummaryCollapsed; }
            set
            {
                if (ModuleProperties.PanelOrderSummaryCollapsed == value) return;

                ModuleProperties.PanelOrderSummaryCollapsed = value;
                OnPropertyChanged("PanelOrderSummaryCollapsed");
            }
        }

        public Mits2.Communication.OrderType[] SupportedOrderTypes
        {
            get { return ContractOptionTradeLogic.SupportedOrderTypes; }
        }

        /// <summary>
        /// An ArgumentException from the trade logic is reported through InvalidOrderTypeSelected
        /// instead of reaching the binding. In that case RaiseUserChangedTradeDetails is skipped.
        /// </summary>
        public Mits2.Communication.OrderType OrderType
        {
            get { return ContractOptionTradeLogic.OrderType; }
            set
            {
                if (ContractOptionTradeLogic.OrderType == value) return;
                try
                {
                    ContractOptionTradeLogic.OrderType = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidOrderType(e.Message);
                }
            }
        }

        /// <summary>
        /// Works like the OrderType setter but passes the userInteraction flag on to the trade
        /// logic, so callers can say whether the user made the change.
        /// </summary>
        public void SetOrderType(Mits2.Communication.OrderType orderType, bool userInteraction)
        {
            if (ContractOptionTradeLogic.OrderType == orderType) return;

            try
            {
                ContractOptionTradeLogic.SetOrderType(orderType, userInteraction);
                RaiseUserChangedTradeDetails();
            }
            catch (ArgumentException e)
            {
                RaiseInvalidOrderType(e.Message);
            }
        }

        public Mits2.Communication.DurationType[] SupportedDurationTypes
        {
            get { return ContractOptionTradeLogic.SupportedOrderDurations; }
        }

        /// <summary>
        /// Rejected durations are reported with MessageType.Information rather than Error.
        /// </summary>
        public Mits2.Communication.Clients.OrderDuration OrderDuration
        {
            get { return ContractOptionTradeLogic.OrderDuration; }
            set
            {
                if (ContractOptionTradeLogic.OrderDuration == value) return;
                try
                {
                    ContractOptionTradeLogic.OrderDuration = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidDurationType(e.Message);
                }
            }
        }

        /// <summary>
        /// Duration counterpart of SetOrderType, with the same early return, userInteraction
        /// pass-through and error handling.
        /// </summary>
        public void SetOrderDuration(Mits2.Communication.Clients.OrderDuration orderDuration, bool userInteraction)
        {
            if (ContractOptionTradeLogic.OrderDuration == orderDuration) return;
            try
            {
                ContractOptionTradeLogic.SetOrderDuration(orderDuration, userInteraction);
                RaiseUserChangedTradeDetails();
            }
            catch (ArgumentException e)
            {
                RaiseInvalidDurationType(e.Message);
            }
        }

        public bool IsOrderDurationSetByUser
        {
            get { return ContractOptionTradeLogic.IsOrderDurationSetByUser; }
        }

        public Dictionary<DurationPeriod, DateTime> DurationPeriodEndDates
        {
            get { return ContractOptionTradeLogic.SupportedOrderDurationPeriodEndDates; }
        }

        public BindingList<OrderBuySellType> SupportedBuySellTypes
        {
            get { return _supportedBuySellTypes; }
        }

        /// <summary>
        /// The trade logic is updated before the value is saved to ModuleProperties and announced.
        /// If the trade logic reports BuySell or OpenClose during this call, the handler re-enters
        /// this setter. The field is already assigned, so the equality check returns early for the
        /// same value.
        /// </summary>
        public OrderBuySellType SelectedBuySellType
        {
            get { return _selectedBuySellType; }
            set
            {
                if (_selectedBuySellType == value) return;
                _selectedBuySellType = value ?? OrderBuySellType.None;

                ContractOptionTradeLogic.UpdateBuySellOpenClose(_selectedBuySellType);
                ModuleProperties.ContractOptionsBuySellType = _selectedBuySellType;
                OnPropertyChanged("SelectedBuySellType");

                RaiseUserChangedTradeDetails();
            }
        }

        /// <summary>
        /// There is no equality check here, so every assignment reaches the trade logic and raises
        /// RaiseUserChangedTradeDetails, even when the price is unchanged.
        /// </summary>
        public double OrderPrice
        {
            get { return ContractOptionTradeLogic.OrderPrice; }
            set
            {
                try
                {
                    ContractOptionTradeLogic.OrderPrice = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidOrderPrice(e.Message);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no exception handling and raises no user-change
        /// notification.
        /// </summary>
        public TrailingStopMode TrailingStopMode
        {
            get { return ContractOptionTradeLogic.TrailingStopMode; }
            set { ContractOptionTradeLogic.TrailingStopMode = value; }
        }

        public bool CanPlaceOrder
        {
            get { return ContractOptionTradeLogic.CanPlaceOrder; }
        }

        public bool EnableBeforeOrder
        {
            get { return ContractOptionTradeLogic.EnableBeforeOrder; }
        }

        public virtual bool CanEnableOrder
        {
            get { return ContractOptionTradeLogic.CanEnableOrder; }
        }

        /// <summary>
        /// A rejected distance is reported through InvalidPriceDistancePriceSelected as
        /// Information.
        /// </summary>
        public double TrailingStopPriceDistance
        {
            get { return ContractOptionTradeLogic.TrailingStopPriceDistance; }
            set
            {
                try
                {
                    ContractOptionTradeLogic.TrailingStopPriceDistance = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidPriceDistancePrice(e.Message);
                }
            }
        }

        /// <summary>
        /// A rejected threshold is reported through InvalidTrailingStepPriceSelected as
        /// Information.
        /// </summary>
        public double TrailingStopPriceChangeThreshold
        {
            get { return ContractOptionTradeLogic.TrailingStopPriceChangeThreshold; }
            set
            {
                try
                {
                    ContractOptionTradeLogic.TrailingStopPriceChangeThreshold = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidTrailingStepPrice(e.Message);
                }
            }
        }

        /// <summary>
        /// A rejected second price level is reported through InvalidStopLimitPriceSelected as
        /// Error.
        /// </summary>
        public double PriceLevel2
        {
            get { return ContractOptionTradeLogic.PriceLevel2; }
            set
            {
                try
                {
                    ContractOptionTradeLogic.PriceLevel2 = value;
                    RaiseUserChangedTradeDetails();
                }
                catch (ArgumentException e)
                {
                    RaiseInvalidStopLimitPrice(e.Message);
                }
            }
        }

        /// <summary>
        /// Maps trade-logic property names to this view model's names. Some values are also saved
        /// to ModuleProperties, and the held values are applied once the matching supported list
        /// changes. Names not listed here still reach the base handler.
        /// </summary>
        protected override void ContractOptionTradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SupportedOrderTypes":
                    OnPropertyChanged("SupportedOrderTypes");
                    // The held order type goes through the OrderType setter, so it is applied only
                    // if supported and can still raise InvalidOrderTypeSelected. It is cleared
                    // either way, so it is tried at most once.
                    if (_tmpOrderType == 0) break;
                    if (ContractOptionTradeLogic.IsSupportedOrderType(_tmpOrderType))
                    {
                        OrderType = _tmpOrderType;
                    }
                    _tmpOrderType = 0;
                    break;
                case "OrderType":
                    // The order type is saved whether it came from the user, from a held value or
                    // from the trade logic itself.
                    ModuleProperties.OrderType = ContractOptionTradeLogic.OrderType;
                    OnPropertyChanged("OrderType");
                    break;
                // Saves the duration, expiry date and period separately. No property-changed event
                // is raised here for OrderDuration.
                case "OrderDuration":
                    ModuleProperties.DurationType = ContractOptionTradeLogic.OrderDuration.Duration;
                    ModuleProperties.OrderExpiryDate = ContractOptionTradeLogic.OrderDuration.ExpiryDate;
                    ModuleProperties.OrderDurationPeriod = ContractOptionTradeLogic.OrderDuration.DurationPeriod;
                    break;
                case "SupportedOrderDurations":
                    // The trade-logic name "SupportedOrderDurations" is announced under this
                    // class's name "SupportedDurationTypes".
                    OnPropertyChanged("SupportedDurationTypes");
                    // The held duration is applied only if its Duration kind is supported, and is
                    // cleared afterwards either way.
                    if (_tmpOrderDuration != Mits2.Communication.Clients.OrderDuration.None)
                    {
                        if (ContractOptionTradeLogic.IsSupportedOrderDuration(_tmpOrderDuration.Duration))
                        {
                            OrderDuration = _tmpOrderDuration;
                        }
                        _tmpOrderDuration = Mits2.Communication.Clients.OrderDuration.None;
                    }
                    break;
                case "SupportedOrderBuySellTypes":
                    LoadBuySellTypes();
                    break;
                // A change to either BuySell or OpenClose makes the code look for the matching
                // supported pair again.
                case "BuySell":
                case "OpenClose":
                    SetBuySellTypeFromTradeLogic();
                    break;
                // An instrument change also refreshes and saves the displayed price.
                case "Instrument":
                case "OrderPrice":
                    ModuleProperties.OrderPrice = ContractOptionTradeLogic.OrderPrice;
                    OnPropertyChanged("OrderPrice");
                    break;
                case "TrailingStopPriceChangeThreshold":
                    OnPropertyChanged("TrailingStopPriceChangeThreshold");
                    break;
                case "TrailingStopPriceDistance":
                    OnPropertyChanged("TrailingStopPriceDistance");
                    break;
                case "TrailingStopMode":
                    ModuleProperties.OrderTrailingStopMode = ContractOptionTradeLogic.TrailingStopMode;
                    OnPropertyChanged("TrailingStopMode");
                    break;
            }
            // The base handler runs after the cases above, for every property name.
            base.ContractOptionTradeLogicPropertyChanged(sender, e);
        }

        public event EventHandler<MessageEventArgs> InvalidOrderTypeSelected;

        private void RaiseInvalidOrderType(string message)
        {
            // Reported with Error severity.
            InvalidOrderTypeSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Error));
        }

        public event EventHandler<MessageEventArgs> InvalidDurationTypeSelected;

        private void RaiseInvalidDurationType(string message)
        {
            // Reported with Information severity.
            InvalidDurationTypeSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Information));
        }

        public event EventHandler<MessageEventArgs> InvalidOrderPriceSelected;

        private void RaiseInvalidOrderPrice(string message)
        {
            InvalidOrderPriceSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Error));
        }

        public event EventHandler<MessageEventArgs> InvalidTrailingStepPriceSelected;

        private void RaiseInvalidTrailingStepPrice(string message)
        {
            InvalidTrailingStepPriceSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Information));
        }

        public event EventHandler<MessageEventArgs> InvalidPriceDistancePriceSelected;

        private void RaiseInvalidPriceDistancePrice(string message)
        {
            InvalidPriceDistancePriceSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Information));
        }

        public event EventHandler<MessageEventArgs> InvalidStopLimitPriceSelected;

        private void RaiseInvalidStopLimitPrice(string message)
        {
            InvalidStopLimitPriceSelected.SafeInvoke(this, new MessageEventArgs(message, MessageType.Error));
        }

        /// <summary>
        /// Fills the selector from the trade logic through TradeLogicHelper.
        /// </summary>
        public void InitializeDurationSelector(OrderDurationSelector orderDurationSelector)
        {
            TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, ContractOptionTradeLogic);
        }

        /// <summary>
        /// Listeners are told about the current trade details before the order request goes to the
        /// trade logic.
        /// </summary>
        public void RequestPlaceOrder()
        {
            RaiseUserChangedTradeDetails();
            ContractOptionTradeLogic.RequestPlaceOrder();
        }

        /// <summary>
        /// Same order as RequestPlaceOrder: notify first, then hand over to the trade logic.
        /// </summary>
        public void EnableOrder()
        {
            RaiseUserChangedTradeDetails();
            ContractOptionTradeLogic.EnableOrder();
        }

        /// <summary>
        /// List-change events are turned off during the refill, so bound controls get a single
        /// reset instead of one event per Clear and Add. The finally block turns them back on even
        /// if enumeration throws.
        /// </summary>
        private void LoadBuySellTypes()
        {
            SupportedBuySellTypes.RaiseListChangedEvents = false;
            try
            {
                SupportedBuySellTypes.Clear();
                foreach (var orderBuySellType in ContractOptionTradeLogic.SupportedOrderBuySellTypes)
                {
                    SupportedBuySellTypes.Add(orderBuySellType);
                }
            }
            finally
            {
                SupportedBuySellTypes.RaiseListChangedEvents = true;
                SupportedBuySellTypes.ResetBindings();
            }
            OnPropertyChanged("SupportedBuySellTypes");
            // The selection is checked only after the list is complete, so it is tested against
            // the new set of types.
            SelectDefaultBuySellType();
        }

        /// <summary>
        /// Applies a held saved type first, then makes sure the selection is in the list. It
        /// prefers a type with the same BuySell, then the first type. Example: the selection is
        /// Buy/Close and the list holds Sell/Open and Buy/Open, so Buy/Open is chosen. With an
        /// empty list FirstOrDefault gives null, which the setter turns into None.
        /// </summary>
        private void SelectDefaultBuySellType()
        {
            if (_tmpSelectedBuySellType != OrderBuySellType.None)
            {
                SelectedBuySellType = _tmpSelectedBuySellType;
                _tmpSelectedBuySellType = OrderBuySellType.None;
            }
            if (!SupportedBuySellTypes.Contains(SelectedBuySellType))
            {
                SelectedBuySellType = SupportedBuySellTypes.FirstOrDefault(x => x.BuySell == SelectedBuySellType.BuySell)
                    ?? SupportedBuySellTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Selects the first supported type whose BuySell and OpenClose both match the trade logic.
        /// If none matches, the current selection stays as it is.
        /// </summary>
        private void SetBuySellTypeFromTradeLogic()
        {
            foreach (var type in SupportedBuySellTypes)
            {
                if (type.BuySell == ContractOptionTradeLogic.BuySell &&
                    type.OpenClose == ContractOptionTradeLogic.OpenClose)
                {
                    SelectedBuySellType = type;
                    return;
                }
            }
        }

        /// <summary>
        /// A zero amount, allocation key id or price is treated as not saved and skipped. Buy/sell
        /// type, order type and duration are only held here because they depend on the supported
        /// lists. Trailing stop mode is applied at once.
        /// </summary>
        protected override void UpdateFromModuleProperties()
        {
            if (ModuleProperties.OrderAmount > 0)
            {
                Amount = ModuleProperties.OrderAmount;
            }

            _tmpSelectedBuySellType = ModuleProperties.ContractOptionsBuySellType;
            _tmpOrderType = ModuleProperties.OrderType;
            // Rebuilds the duration from the three parts saved separately in the "OrderDuration"
            // case.
            _tmpOrderDuration = new Mits2.Communication.Clients.OrderDuration(ModuleProperties.DurationType, ModuleProperties.OrderExpiryDate, ModuleProperties.OrderDurationPeriod);
            TrailingStopMode = ModuleProperties.OrderTrailingStopMode;

            if (ModuleProperties.AllocationKeyId > 0)
            {
                AllocationKey = _clientInformation.GetAllocationKey(ModuleProperties.AllocationKeyId);
            }
            if (ModuleProperties.OrderPrice > 0)
            {
                OrderPrice = ModuleProperties.OrderPrice;
            }
        }

        /// <summary>
        /// Raises a change for PanelOrdersVisible alone, so bound views read it again after
        /// ModuleProperties has been changed elsewhere.
        /// </summary>
        public void UpdateVisibility()
        {
            OnPropertyChanged("PanelOrdersVisible");
        }
    }
}
