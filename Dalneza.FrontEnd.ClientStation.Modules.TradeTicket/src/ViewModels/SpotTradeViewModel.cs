/*
 * Adapts the spot trade model for binding: nearly every property and method reads from or forwards
 * to the model, and the trading keyboard state is the only state the view model keeps itself. The
 * constructor subscribes to seven model events and re-raises each one with this object as sender.
 * Property changes keep the same name, and trade state and locale changes go through base-class
 * notifiers. Dispose must be called to detach these handlers; until then the model keeps this view
 * model reachable and keeps forwarding to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// View model of the spot trade tab over its model: the direct trade at the dealer prices,
    /// the value date, max slippage and the price request.
    /// </summary>
    public class SpotTradeViewModel : TradeTicketTabViewModelBase<ISpotTradeModel>, ISpotTradeViewModel
    {
        /// <summary>
        /// Held only here, never in the model, and changed only through the TradingKeyboardState
        /// setter, which notifies on real changes.
        /// </summary>
        private TradingKeyboardState _tradingKeyboardState;

        public SpotTradeViewModel(ISpotTradeModel model)
            : base(model)
        {
            // Every handler attached here is detached in Dispose, so a new subscription needs a
            // matching removal there.
            model.PropertyChanged += ModelPropertyChanged;
            model.ShowPreTradeDisclaimer += ModelShowPreTradeDisclaimer;
            model.ApproveOrders += ModelApproveOrders;
            model.TradeStateUpdated += ModelTradeStateUpdated;
            model.QuotesUpdated += ModelQuotesUpdated;
            model.ModuleLaunchRequired += ModelModuleLaunchRequired;
            model.LocaleChanged += ModelLocaleChanged;
        }

        /// <summary>
        /// These four events are raised only from the model handlers below, with this view model as
        /// sender and the model's event args passed on as they are.
        /// </summary>
        public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;
        public event EventHandler PriceQuotesUpdated;
        public event EventHandler<ModuleLaunchEventArgs> TradeExecuted;

        public override IEnumerable<string> GetContextMenuItems()
        {
            // The join bid/offer item is always first; the other two are appended in this fixed
            // order. For example, related orders supported with the margin panel off gives two
            // items: join bid/offer, then open related orders.
            var result = new List<string> { "ContextMenuShowJoinBidOffer" };
            if (Model.RelatedOrdersSupportedByInstrument)
                result.Add("ContextMenuOpenRelatedOrders");
            if (Model.MarginPanelEnabledFromState)
                result.Add("ContextMenuMarginPanelVisible");
            return result;
        }

        public bool Enabled { get { return Model.Enabled; } }
        public bool ForwardInfoVisible { get { return Model.ForwardInfoVisible; } }
        public bool ValueDateSelectorVisible { get { return Model.ValueDateSelectorVisible; } }
        public ForwardDate[] SupportedForwardDates { get { return Model.SupportedForwardDates; } }
        public ForwardDate ForwardDate { get { return Model.ForwardDate; } }
        public DateTime SpotValueDate { get { return Model.SpotValueDate; } }
        public DateTime MinForwardDate { get { return Model.MinForwardDate; } }
        public bool JoinBidEnabled { get { return Model.JoinBidEnabled; } }
        public bool JoinOfferEnabled { get { return Model.JoinOfferEnabled; } }
        public bool SupportsRelatedOrders { get { return Model.RelatedOrdersSupportedByInstrument; } }

        public bool AddRelatedOrdersDialogChecked
        {
            get { return Model.OpenRelatedOrdersAfterTrade; }
            set
            {
                Model.OpenRelatedOrdersAfterTrade = value;
                // Any assignment through this property marks the choice as the user's, even
                // assigning false or the value already held; reading leaves the flag untouched.
                Model.OpenRelatedOrdersAfterTradeSetByUser = true;
            }
        }

        public bool ShowJoinBidOffer
        {
            get { return Model.ShowJoinBidOffer; }
            set { Model.ShowJoinBidOffer = value; }
        }

        public bool MarginPanelEnabledFromSettings
        {
            get { return Model.MarginPanelEnabledFromSettings; }
            set { Model.MarginPanelEnabledFromSettings = value; }
        }

        public void SetValueDate(ForwardDate forwardDate, ForwardDateType type)
        {
            Model.SetValueDate(forwardDate, type);
        }

        public void SetIsApprovingOrders(bool approvingOrders)
        {
            Model.SetIsApprovingOrders(approvingOrders);
        }

        /// <summary>
        /// Instruments traded on request show a request-price button.
        /// </summary>
        public bool PriceRequestHasSpecialUi { get { return Model.SupportsRequestQuote; } }
        /// <summary>
        /// The button stays enabled while a quote can be either requested or cancelled.
        /// GetRequestPriceText picks the cancel label whenever cancelling is possible, so that
        /// label wins if both are true.
        /// </summary>
        public bool RequestPriceEnabled { get { return Model.CanRequestQuote || Model.CanCancelQuote; } }

        public string GetRequestPriceText()
        {
            return Model.CanCancelQuote ? ClientStation.Strings.LabelCancelPriceRequest : ClientStation.Strings.ButtonRequestLivePrice;
        }

        public bool ShowMaxSlippage { get { return Model.ShowMaxSlippage; } }
        public bool EnableMaxSlippage { get { return Model.EnableMaxSlippage; } }
        /// <summary>
        /// Returns exactly EnableMaxSlippage, so switching max slippage on and off is offered
        /// exactly when max slippage is enabled.
        /// </summary>
        public bool SupportsSwitchingUseMaxSlippage { get { return Model.EnableMaxSlippage; } }

        public DistanceFormat MaxSlippageFormat
        {
            get { return Model.MaxSlippageFormat; }
            set { Model.MaxSlippageFormat = value; }
        }

        public double MaxSlippageValue
        {
            get { return Model.MaxSlippageValue; }
            set { Model.MaxSlippageValue = value; }
        }

        public bool UseMaxSlippage
        {
            get { return Model.UseMaxSlippage; }
            set { Model.UseMaxSlippage = value; }
        }

        public double MaxSlippageAdvancedTradeSellPrice { get { return Model.MaxSlippageAdvancedTradeSellPrice; } }
        public double MaxSlippageAdvancedTradeBuyPrice { get { return Model.MaxSlippageAdvancedTradeBuyPrice; } }
        public bool UseEstimatedCfdPrice { get { return Model.UseEstimatedCfdPrice; } }

        public double GetMaxSlippageValue(DistanceFormat format)
        {
            return Model.GetMaxSlippageValue(format);
        }

        #region IDirectTradeViewModel

        public bool ShowSpreadLabel { get { return Model.ShowSpreadLabel; } }
        public bool ProcessLink() { return Model.ProcessLink(); }
        /// <summary>
        /// Both ProcessTrade overloads and ProcessLink return the model's boolean unchanged; no
        /// check is added here before trading.
        /// </summary>
        public bool ProcessTrade(AdvancedTradeType type) { return Model.ProcessTrade(type); }
        public bool ProcessTrade(BuySellType type) { return Model.ProcessTrade(type); }
        public void ProcessCancel() { Model.ProcessCancel(); }
        public bool CanQuickTrade(BuySellType buySell) { return Model.CanQuickTrade(buySell); }
        public bool GetHasAdvancedOrderPrices(AdvancedTradeType type) { return Model.GetHasAdvancedOrderPrices(type); }
        public AdvancedTradeType CurrentQuickTrade(BuySellType buySell) { return Model.CurrentQuickTrade(buySell); }
        public bool SupportsDirectTrade(BuySellType buySell) { return Model.SupportsDirectTrade(buySell); }
        public bool CanDirectTrade(BuySellType buySell) { return Model.CanDirectTrade(buySell); }
        public bool CanAdvancedOrderTrade(AdvancedTradeType trade) { return Model.CanAdvancedOrderTrade(trade); }
        public bool CanRequestQuote { get { return Model.CanRequestQuote; } }
        public bool CanCancelQuote { get { return Model.CanCancelQuote; } }
        public bool CanEnableQuickTrade { get { return Model.CanEnableQuickTrade; } }
        public bool CanCancelEnableQuickTrade { get { return Model.CanCancelEnableQuickTrade; } }
        public PriceMovement BidPriceMovement { get { return Model.BidPriceMovement; } }
        public PriceMovement AskPriceMovement { get { return Model.AskPriceMovement; } }
        public PriceAttributes PriceAttributes { get { return Model.PriceAttributes; } }
        public bool PriceBidEnabled { get { return Model.PriceBidEnabled; } }
        public bool PriceAskEnabled { get { return Model.PriceAskEnabled; } }
        /// <summary>
        /// Bid and ask are always shown regardless of the model; whether they can be clicked comes
        /// from PriceBidEnabled and PriceAskEnabled.
        /// </summary>
        public bool ShowBidPrice { get { return true; } }
        public bool ShowAskPrice { get { return true; } }
        public int DisplayExchangeId { get { return Model.DisplayExchangeId; } }

        public TradingState TradingState
        {
            // Only Allowed or Blocked is ever produced here, depending on the model's
            // trading-enabled flag.
            get { return Model.IsTradingEnabled ? TradingState.Allowed : TradingState.Blocked; }
        }

        public TradingKeyboardState TradingKeyboardState
        {
            get { return _tradingKeyboardState; }
            set
            {
                // The equality check keeps repeated assignments of the same state from raising
                // notifications.
                if (_tradingKeyboardState != value)
                {
                    _tradingKeyboardState = value;
                    OnPropertyChanged("TradingKeyboardState");
                }
            }
        }

        public OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
        {
            return Model.GetAdvancedOrderTradeOrderParameters(trade);
        }

        #endregion IDirectTradeViewModel

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The model's property name is passed on unchanged, so a property here is refreshed
            // only when the model raises that same name. For example, a model change to
            // "MaxSlippageValue" refreshes MaxSlippageValue.
            OnPropertyChanged(e.PropertyName);
        }

        private void ModelShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        private void ModelApproveOrders(object sender, ApproveOrderTradeEventArgs e)
        {
            ApproveOrders.SafeInvoke(this, e);
        }

        private void ModelTradeStateUpdated(object sender, EventArgs e)
        {
            // No arguments are passed on; the base class's trade-state notification does the work.
            OnTradeStateUpdated();
        }

        private void ModelQuotesUpdated(object sender, EventArgs e)
        {
            PriceQuotesUpdated.SafeInvoke(this, e);
        }

        private void ModelModuleLaunchRequired(object sender, ModuleLaunchEventArgs e)
        {
            // A module launch request from the model reaches listeners as TradeExecuted.
            TradeExecuted.SafeInvoke(this, e);
        }

        private void ModelLocaleChanged(object sender, EventArgs e)
        {
            NotifyLocaleChanged();
        }

        public override void Dispose()
        {
            // The base class is disposed first; after the detaching below, the model no longer
            // calls into this view model.
            base.Dispose();
            Model.PropertyChanged -= ModelPropertyChanged;
            Model.ShowPreTradeDisclaimer -= ModelShowPreTradeDisclaimer;
            Model.ApproveOrders -= ModelApproveOrders;
            Model.TradeStateUpdated -= ModelTradeStateUpdated;
            Model.QuotesUpdated -= ModelQuotesUpdated;
            Model.ModuleLaunchRequired -= ModelModuleLaunchRequired;
            Model.LocaleChanged -= ModelLocaleChanged;
        }
    }
}
