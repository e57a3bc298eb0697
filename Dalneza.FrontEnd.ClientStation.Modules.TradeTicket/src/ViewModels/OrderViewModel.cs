// ReSharper disable once CheckNamespace

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>
    /// Presents an IOrderModel to a trade ticket tab. It forwards properties and commands to the
    /// model, formats instrument dates through IFormatting, and works out visibility and enabled
    /// flags from the primary order's type and trailing stop mode.
    /// </summary>
    public class OrderViewModel : TradeTicketTabViewModelBase<IOrderModel>, IOrderViewModel
    {
        /// <summary>
        /// These are property names for callers of this view model. OrderPriceLabelTextProperty is
        /// also raised when the model reports "PriceData".
        /// </summary>
        public const string SupportedOrderTypesProperty = "SupportedOrderTypes";
        public const string CanPlaceOrderProperty = "CanPlaceOrder";
        public const string BidAskProperty = "BidAsk";
        public const string ValidationProviderProperty = "ValidationProvider";
        public const string IsEditingOrdersProperty = "IsEditingOrders";
        public const string OrderPriceLabelTextProperty = "OrderPriceLabelText";

        /// <summary>
        /// Used only to format the instrument's expiry and notice dates. The constructor rejects
        /// null, so it is always set.
        /// </summary>
        private readonly IFormatting _formatting;

        /// <summary>
        /// Set from outside this class; nothing here computes it. The setter notifies only when the
        /// value changes.
        /// </summary>
        private bool _orderIsValid;

        /// <summary>
        /// Only formatting is checked for null here. The constructor subscribes to five model
        /// events, and Dispose removes exactly those five.
        /// </summary>
        public OrderViewModel(IOrderModel model, IFormatting formatting)
            : base(model)
        {
            if (formatting == null)
            {
                throw new ArgumentNullException("formatting");
            }

            _formatting = formatting;

            model.PropertyChanged += ModelPropertyChanged;
            model.ApproveOrders += ModelApproveOrders;
            model.ShowPreTradeDisclaimer += ModelShowPreTradeDisclaimer;
            model.TradeDataUpdated += ModelTradeDataUpdated;
            model.LocaleChanged += ModelLocaleChanged;
        }

        /// <summary>
        /// Raised instead of a property change when the model reports "AllProperties".
        /// </summary>
        public event EventHandler RefreshState;

        public event EventHandler<ApproveOrdersEventArgs> ApproveOrders;

        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        /// <summary>
        /// The margin panel entry comes first and only when the model enables it from state. The
        /// related orders entry is always last, so the list has 1 or 2 entries.
        /// </summary>
        public override IEnumerable<string> GetContextMenuItems()
        {
            var result = new List<string>();

            if (Model.MarginPanelEnabledFromState)
            {
                result.Add("ContextMenuMarginPanelVisible");
            }
            result.Add("ContextMenuRelatedOrdersVisible");

            return result;
        }

        /// <summary>
        /// True only when neither the stop loss nor the take profit secondary order is active.
        /// </summary>
        public bool RelatedOrderMenuItemEnabled()
        {
            return !Model.StopLossOrder.Active
                   && !Model.TakeProfitOrder.Active;
        }

        public bool OrderIsValid
        {
            get
            {
                return _orderIsValid;
            }

            set
            {
                if (_orderIsValid != value)
                {
                    _orderIsValid = value;
                    OnPropertyChanged("OrderIsValid");
                }
            }
        }

        public bool Enabled
        {
            get { return Model.Enabled; }
        }

        /// <summary>
        /// Uses the share price label when the model reports a dirty price and the plain price
        /// label otherwise. The view is told to re-read it when the model raises "PriceData".
        /// </summary>
        public string OrderPriceLabelText
        {
            get
            {
                if (!Model.IsDirtyPrice)
                {
                    return Strings.PriceLabel;
                }

                return Strings.SharePriceLabel;
            }
        }

        public OrderRelationTypes SupportedOrderRelationTypes
        {
            get { return Model.SupportedOrderRelationTypes; }
        }

        public IOpenOrderItemAdapter PrimaryOrder
        {
            get { return Model.PrimaryOrder; }
        }

        public IOpenOrderItemAdapter SecondaryStopLossOrder
        {
            get { return Model.StopLossOrder; }
        }

        public IOpenOrderItemAdapter SecondaryTakeProfitOrder
        {
            get { return Model.TakeProfitOrder; }
        }

        public bool IsEditingOrders
        {
            // Read through the model's IRelatedOrdersProvider side. OrderButtonText and
            // EditOrdersPanelVisible both follow it.
            get { return ((IRelatedOrdersProvider)Model).IsEditingOrders; }
        }

        /// <summary>
        /// The primary order's price must be enabled. A trailing stop order in TrailingStopAdvanced
        /// mode hides the up/down control; for example, a trailing stop in simple mode with price
        /// enabled gives true.
        /// </summary>
        public bool PriceUpDownVisible
        {
            get
            {
                return (Model.PrimaryOrder.TrailingStopMode != TrailingStopMode.TrailingStopAdvanced
                        || !TradeHelper.IsTrailingStopOrder(Model.PrimaryOrder.OrderType))
                       && PrimaryOrder.PriceEnabled;
            }
        }

        public bool TrailingStopPriceDistanceEnabled
        {
            get
            {
                return Model.PrimaryOrder.PriceEnabled
                    && TradeHelper.IsTrailingStopOrder(Model.PrimaryOrder.OrderType);
            }
        }

        /// <summary>
        /// PriceEnabled plays no part here. A StopProfitOrder always hides the field. A trailing
        /// stop order hides it only in TrailingStopSimple mode. Every other order type shows it.
        /// </summary>
        public bool TrailingStopPriceDistanceVisible
        {
            get
            {
                var item = Model.PrimaryOrder;

                var isStopOrder = item.OrderType == OrderType.StopProfitOrder;
                var isTrailingStopOrder = TradeHelper.IsTrailingStopOrder(item.OrderType);

                if (isStopOrder)
                {
                    return false;
                }

                if (isTrailingStopOrder && item.TrailingStopMode == TrailingStopMode.TrailingStopSimple)
                {
                    return false;
                }

                return true;
            }
        }

        public bool TrailingStopPriceChangeThresholdEnabled
        {
            get
            {
                return Model.PrimaryOrder.PriceEnabled
                    && TradeHelper.IsTrailingStopOrder(Model.PrimaryOrder.OrderType);
            }
        }

        /// <summary>
        /// Shown only for a StopProfitOrder whose price is enabled. The separate StopLimitEnabled
        /// follows the order's LimitPriceEnabled.
        /// </summary>
        public bool StopLimitVisible
        {
            get
            {
                return Model.PrimaryOrder.PriceEnabled
                    && Model.PrimaryOrder.OrderType == OrderType.StopProfitOrder;
            }
        }

        public bool StopLimitEnabled
        {
            get
            {
                return Model.PrimaryOrder.LimitPriceEnabled;
            }
        }

        /// <summary>
        /// A flag test on the instrument type. Any one of the Future, OptionOnFx or OptionFuture
        /// bits is enough. The null check runs before the cast.
        /// </summary>
        public bool ContractOptionsSelectorVisible
        {
            get
            {
                return Instrument != null
                       && (((Instrument)Instrument).Type
                           & (InstrumentTypes.Future | InstrumentTypes.OptionOnFx | InstrumentTypes.OptionFuture)) != 0;
            }
        }

        /// <summary>
        /// True when the instrument type has the Option bit set.
        /// </summary>
        public bool NoticeDateVisible
        {
            get
            {
                return Instrument != null && (((Instrument)Instrument).Type & InstrumentTypes.Option) != 0;
            }
        }

        /// <summary>
        /// Shows "-" when there is no instrument. Otherwise the expiry date is formatted through
        /// IFormatting. NoticeDate follows the same rule.
        /// </summary>
        public string ExpiryDate
        {
            get
            {
                return Instrument == null ? "-" : _formatting.FormatDate(Instrument.ExpiryDate);
            }
        }

        public string NoticeDate
        {
            get
            {
                return Instrument == null ? "-" : _formatting.FormatDate(Instrument.NoticeDate);
            }
        }

        /// <summary>
        /// Instruments can be chosen only for an order item that exists and has order id 0.
        /// </summary>
        public bool CanSelectInstruments
        {
            get
            {
                return Model.PrimaryOrder.Item != null && Model.PrimaryOrder.Item.OrderId == 0;
            }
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

        public double OrderId
        {
            get { return Model.OrderId; }
        }

        public string OrderButtonText
        {
            get { return IsEditingOrders ? Strings.ChangeOrder : Strings.PlaceOrder; }
        }

        public bool EditOrdersPanelVisible
        {
            get { return IsEditingOrders; }
        }

        public bool UnderlyingLegsPanelVisible
        {
            get { return Model.SupportsUnderlyingLegs; }
        }

        public bool MarginPanelEnabledFromSettings
        {
            get
            {
                return Model.MarginPanelEnabledFromSettings;
            }

            set
            {
                Model.MarginPanelEnabledFromSettings = value;
            }
        }

        public bool RelatedOrdersPanelEnabledFromSettings
        {
            get
            {
                return Model.RelatedOrdersPanelEnabledFromSettings;
            }

            set
            {
                Model.RelatedOrdersPanelEnabledFromSettings = value;
            }
        }

        public bool ShowMarketDepth
        {
            get { return Model.ShowMarketDepth; }
        }

        /// <summary>
        /// "AllProperties" raises RefreshState and no property change. "PriceData" is raised only
        /// as OrderPriceLabelText, not under its own name. Every other name is forwarded unchanged.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AllProperties":
                    OnRefreshState();
                    break;

                case "PriceData":
                    OnPropertyChanged(OrderPriceLabelTextProperty);
                    break;

                default:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        private void ModelApproveOrders(object sender, ApproveOrdersEventArgs e)
        {
            OnApproveOrders(e);
        }

        private void ModelShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        private void ModelTradeDataUpdated(object sender, EventArgs e)
        {
            OnTradeDataUpdated();
        }

        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            NotifyLocaleChanged();
        }

        public void ProcessEditOrder()
        {
            Model.ProcessEditOrder();
        }

        public void ProcessCancelOrder()
        {
            Model.ProcessCancelOrder();
        }

        private void OnRefreshState()
        {
            RefreshState.SafeInvoke(this, EventArgs.Empty);
        }

        private void OnApproveOrders(ApproveOrdersEventArgs e)
        {
            ApproveOrders.SafeInvoke(this, e);
        }

        #region IOrderViewModel implementation

        public void SetPrimaryOrderType(OrderType type, bool userInteraction)
        {
            Model.SetPrimaryOrderType(type, userInteraction);
        }

        public void SetPrimaryOrderBuySellOpenCloseType(BuySellType buySell, OpenCloseType openClose)
        {
            Model.SetPrimaryOrderBuySellOpenCloseType(buySell, openClose);
        }

        public void SetPrimaryOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction)
        {
            Model.SetPrimaryOrderDuration(type, date, period, userInteraction);
        }

        public void SetPrimaryOrderTrailingStep(double price, bool setByUser)
        {
            Model.SetPrimaryOrderTrailingStep(price, setByUser);
        }

        #endregion IOrderViewModel implementation

        /// <summary>
        /// Runs base.Dispose first, then removes the five handlers added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            Model.PropertyChanged -= ModelPropertyChanged;
            Model.ApproveOrders -= ModelApproveOrders;
            Model.ShowPreTradeDisclaimer -= ModelShowPreTradeDisclaimer;
            Model.LocaleChanged -= ModelLocaleChanged;
            Model.TradeDataUpdated -= ModelTradeDataUpdated;
        }
    }
}
