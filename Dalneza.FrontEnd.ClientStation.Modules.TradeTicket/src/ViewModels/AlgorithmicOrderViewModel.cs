/*
 * Presents an algorithmic order ticket tab by passing nearly every property, command and query
 * through to an IAlgorithmicOrderModel. Field visibility is worked out on each read from the
 * capabilities of the model's current Strategy, so with no strategy selected every strategy-driven
 * field and the order buttons are hidden. Model property changes are re-raised under the same
 * name, with a few derived names raised first. The model's approval and disclaimer events are
 * re-raised with this view model as sender. Subscriptions made in the constructor are removed in
 * Dispose, so the model holds a reference to this instance until Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class AlgorithmicOrderViewModel : TradeTicketTabViewModelBase<IAlgorithmicOrderModel>, IAlgorithmicOrderViewModel
    {
        public const string UIProperties = "UIProperties";
        public const string LimitPriceVisibleProperty = "LimitPriceVisible";

        /// <summary>
        /// Subscribes to four model events, each of which Dispose detaches again.
        /// </summary>
        public AlgorithmicOrderViewModel(IAlgorithmicOrderModel model) : base(model)
        {
            Model.PropertyChanged += ModelPropertyChanged;
            Model.LocaleChanged += ModelLocaleChanged;
            Model.ApproveOrders += ModelApproveOrders;
            Model.ShowPreTradeDisclaimer += ModelShowPreTradeDisclaimer;
        }

        /// <summary>
        /// Always null, so this tab offers no net position.
        /// </summary>
        public override NetPosition NetPosition
        {
            get { return null; }
        }

        public BuySellType BuySell
        {
            get
            {
                return Model.BuySell;
            }
            set
            {
                Model.SetBuySell(value);
            }
        }

        public bool Initialized
        {
            get { return Model.Initialized; }
        }

        public bool Enabled
        {
            get { return Model.Enabled; }
            // Only code in this class can change it, and the model is written and Enabled raised
            // only when the value actually differs.
            private set
            {
                if (Model.Enabled != value)
                {
                    Model.Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public string OrderPriceLabelText
        {
            get
            {
                // The label depends on the model's IsDirtyPrice flag and is re-notified whenever
                // the model raises PriceData.
                if (Model.IsDirtyPrice)
                {
                    return Strings.SharePriceLabel;
                }
                else
                {
                    return Strings.PriceLabel;
                }
            }
        }

        public AlgorithmicOrderStrategyUrgency Urgency
        {
            get
            {
                return Model.Urgency;
            }
            set
            {
                Model.Urgency = value;
            }
        }

        public string ExecutionStyle
        {
            get
            {
                return Model.ExecutionStyle;
            }
            set
            {
                Model.ExecutionStyle = value;
            }
        }

        public double MinimumVolume
        {
            get
            {
                return Model.MinimumVolume;
            }
            set
            {
                Model.MinimumVolume = value;
            }
        }

        public double Price
        {
            get
            {
                return Model.Price;
            }
            set
            {
                // A zero is dropped while PriceHelper reports the current model price as NaN or
                // the auto-suggest value, so the model keeps that state. Any other value is
                // stored, including zero over an ordinary price. For example, a current NaN with a
                // new 0 leaves NaN, while a current 101.5 with a new 0 stores 0.
                if (PriceHelper.IsNaNOrAutoSuggestPriceValue(Model.Price) && value == 0)
                {
                    return;
                }
                Model.Price = value;
            }
        }

        public double MinimumQuantity 
        {
            get
            {
                return Model.MinimumQuantity;
            }
            set
            {
                Model.MinimumQuantity = value;
            }
        }
        
        public double VolumeLimit
        {
            get
            {
                return Model.VolumeLimit;
            }
            set
            {
                Model.VolumeLimit = value;
            }
        }
        
        public VolumeReference VolumeReference 
        {
            get
            {
                return Model.VolumeReference;
            }
            set
            {
                Model.VolumeReference = value;
            }
        }

        public double IWouldLevel
        { 
            get
            {
                return Model.IWouldLevel;
            }
            set
            {
                Model.IWouldLevel = value;
            }
        }

        public DarkPostingStrategy DarkPostingStrategy
        {
            get
            {
                return Model.DarkPostingStrategy;
            }
            set
            {
                Model.DarkPostingStrategy = value;
            }
        }

        public bool UrgencyVisible
        {
            get
            {
                // Each strategy-driven Visible flag re-reads Model.Strategy and is false when it
                // is null. These flags are notified only through the property names the model
                // itself raises, because ModelPropertyChanged adds derived names just for the
                // price label and the limit price.
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsUrgency;
            }
        }

        public bool MinimumVolumeVisible
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsMinimumVolume;
            }
        }

        public bool LimitPriceVisible
        {
            get
            {
                var strategy = Model.Strategy;
                // Needs both strategy support and the model's LimitPriceEnabled switch, and a
                // LimitPriceEnabled change from the model also raises LimitPriceVisible.
                return strategy != null && strategy.SupportsLimitPrice && Model.LimitPriceEnabled;
            }
        }

        public bool MinimumQuantityVisible
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsMinimumQuantity;
            }
        }

        public bool VolumeLimitVisible
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsVolumeLimit;
            }
        }

        public bool VolumeReferenceVisible
        {
            get
            { 
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsVolumeReferences;
            }
        }

        public bool IWouldThresholdVisible 
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsIWouldLevel;
            }
        }

        public bool DarkPostingVisible 
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsDarkPosting;
            }
        }

        public bool TimeConfigurationVisible
        { 
            // This flag and the two panel flags after it come from model state, not from the
            // strategy's capabilities.
            get { return Model.IsTimeConfigurationPanelEnabledFromState; }
        }

        public bool DisplayQuantityVisible
        {
            get { return Model.IsDisplayQuantityPanelEnabledFromState; }
        }

        public bool DarkAccessVisible
        {
            get { return Model.IsDarkAccessPanelEnabledFromState; }
        }

        public void SetOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction)
        {
            Model.SetOrderDuration(type, date, period, userInteraction);
        }

        public bool OrderButtonsVisible
        {
            // The order buttons appear as soon as any strategy is selected, whatever that strategy
            // supports.
            get { return Model.Strategy != null; }
        }

        public bool ExecutionStyleVisible
        {
            get
            {
                var strategy = Model.Strategy;
                return strategy != null && strategy.SupportsExecutionStyle;
            }
        }

        public string VolumeLimitText
        {
            get
            {
                // Returns empty text rather than null when no strategy is selected.
                return Model.Strategy != null ? Model.Strategy.VolumeLimitText : string.Empty;
            }
        }

        public Dictionary<AlgorithmicOrderStrategyUrgency, string> SupportedUrgencyLevels
        { 
            get
            {
                // Without a strategy, a new empty dictionary is built on every read, so bindings
                // see no options instead of null.
                return Model.Strategy != null ? Model.Strategy.SupportedUrgencyLevels
                    : new Dictionary<AlgorithmicOrderStrategyUrgency, string>();
            }
        } 

        public Dictionary<VolumeReference, string> SupportedVolumeReferences
        {
            get
            {
                return Model.Strategy != null ? Model.Strategy.SupportedVolumeReferences
                    : new Dictionary<VolumeReference, string>();
            }
        }

        public Dictionary<string, string> SupportedExecutionStyles
        {
            get
            {
                return Model.Strategy != null ? Model.Strategy.SupportedExecutionStyles
                    : new Dictionary<string, string>();
            }
        }

        public string OrderButtonText
        {
            get { return Strings.AlgorithmicOrderButtonText; }
        }

        public bool CanPlaceOrder
        {
            get { return Model.CanPlaceOrder; }
        }

        public bool CanEnablePlaceOrder
        {
            get { return Model.CanEnablePlaceOrder; }
        }

        public bool EnablePlaceOrder()
        {
            return Model.EnablePlaceOrder();
        }

        public bool EnableBeforeOrder
        {
            get { return Model.EnableBeforeOrder; }
        }

        public bool IsEditingOrders
        {
            get
            {
                // Fixed at false, so this view model never reports that it is editing existing
                // orders.
                return false;
            }
        }

        public double MinimumValidOrderQuantity
        {
            get { return Model.MinimumValidOrderQuantity; }
        }

        public bool ProcessOrder()
        {
            return Model.ProcessOrder();
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Derived names are raised before the original one, so a PriceData change yields
            // OrderPriceLabelText and then PriceData.
            switch (e.PropertyName)
            {
                case "PriceData":
                    OnPropertyChanged("OrderPriceLabelText");
                    break;

                case "LimitPriceEnabled":
                    OnPropertyChanged(LimitPriceVisibleProperty);
                    break;
            }
            // Every model property name is forwarded unchanged, including names with no matching
            // property on this class.
            OnPropertyChanged(e.PropertyName);
        }

        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            NotifyLocaleChanged();
        }

        public override IEnumerable<string> GetContextMenuItems()
        {
            // Returns an empty list, so this tab adds no context menu entries.
            return new List<string>
            {
                
            };
        }

        public bool IsMandatory(AlgorithmicOrderMetaParameter param)
        {
            return Model.IsMandatory(param);
        }

        public bool IsParameterEnabled(AlgorithmicOrderMetaParameter param)
        {
            return Model.IsParameterEnabled(param);
        }

        public void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable)
        {
            Model.EnableParameter(param, enable);
        }

        public override void Dispose()
        {
            // Base disposal runs first, then the four model subscriptions made in the constructor
            // are removed.
            base.Dispose();
            Model.PropertyChanged -= ModelPropertyChanged;
            Model.LocaleChanged -= ModelLocaleChanged;
            Model.ApproveOrders -= ModelApproveOrders;
            Model.ShowPreTradeDisclaimer -= ModelShowPreTradeDisclaimer;
        }

        private void ModelApproveOrders(object sender, ApproveOrderTradeEventArgs e)
        {
            // Re-raised with this view model as sender, so listeners see the tab rather than the
            // model, and the event args are passed on as received.
            ApproveOrders.SafeInvoke(this, e);
        }

        private void ModelShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        public OrderDuration OrderDuration
        { 
            get { return Model.OrderDuration; } 
        }
        public bool IsOrderDurationSetByUser
        {
            get
            {
                return Model.IsOrderDurationSetByUser;
            }
        }

        public bool OrderDurationEnabled
        {
            // Always true, so duration selection is never disabled here.
            get { return true; }
        }

        public DurationType[] SupportedOrderDurations
        {
            get
            {
                // A null from the model becomes an empty array so the duration list can be bound
                // directly. SupportedOrderTypes below returns whatever the model returns, null
                // included.
                return Model.SupportedOrderDurations ?? new DurationType[0];
            }
        }

        public Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates
        {
            get
            {
                return Model.SupportedOrderDurationPeriodEndDates ?? new Dictionary<DurationPeriod, DateTime>();
            }
        }

        public OrderType[] SupportedOrderTypes
        {
            get
            {
                return Model.SupportedOrderTypes;
            }
        }
        public OrderType OrderType
        {
            get
            {
                return Model.OrderType;
            }
        }
        public void SetOrderType(OrderType orderType, bool userInteraction)
        {
            Model.SetOrderType(orderType, userInteraction);
        }
    }
}
