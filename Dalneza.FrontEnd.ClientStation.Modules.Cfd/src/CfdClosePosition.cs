/*
 * Runs a dialog for closing one open position or one net position on index-type instruments. The
 * close is done either as an immediate trade on the first tab or as an order on the second tab.
 * ModuleInitialize connects a CfdTradeLogic, a net-orders alerter, the exchange-rate services and
 * the positions cache, then asks the cache to refresh. The cache callbacks find and validate the
 * position and load its account, instrument, amount and opposite side into the trade logic. From
 * then on, trade-logic events drive UpdateUIData (prices, profit/loss, cost, info rows) and
 * UpdateUIState (enabling, cursor, buttons), and the exchange-rate and net-order feeds update the
 * estimates and the summary. A placed order or an executed trade ends in ClosingTradeCompleted,
 * which may launch order cancellation and then closes the module.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    internal partial class CfdClosePosition : ModulePlugIn {
        /// <summary>
        /// Instrument type bits for which UpdateUIData shows the expiry as a UTC day instead of an
        /// exchange-local date and time. The test is "any shared bit", so CashIndex alone,
        /// IndexFutures alone, or both combined all qualify.
        /// </summary>
        const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.CashIndex | InstrumentTypes.IndexFutures | InstrumentTypes.IndexOption;
        /// <summary>
        /// Central trade state and commands. It is created in ModuleInitialize and set to null in
        /// Dispose, which is why several UI methods check it for null before using it.
        /// </summary>
        CfdTradeLogic _tradeLogic;
        /// <summary>
        /// Source of position and net position data. Its refresh calls answer through the
        /// PositionsListUpdated and NetPositionsListUpdated callbacks, not through return values.
        /// </summary>
        IPositionsAndOrdersCache _positionsAndOrdersCache;
        /// <summary>
        /// Tracks orders for the current instrument contract and account. Its Orders list feeds the
        /// related-orders warning, the enabling of the cancel-orders checkboxes, and the
        /// cancellation launched after a close.
        /// </summary>
        INetOrdersAlerter _netOrderAlerter;
        /// <summary>
        /// Latest net order totals that match the current instrument and account. It is null until
        /// a matching alert arrives or when the match fails, and UpdateTradeSummary then shows
        /// "..." for both totals.
        /// </summary>
        NetOrders _netOrders;
        /// <summary>
        /// True only when two successive non-null net order totals differ in Long or Short.
        /// UpdateTradeSummary uses it to choose the "net order details have changed" message.
        /// </summary>
        bool _netOrdersChanged;
        IExchangeRateManager _exchangeRateManager;
        IExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;
        /// <summary>
        /// Set when the instrument changes. It is cleared by UpdateTradeMode once a valid price
        /// arrives for the trade side, so the tab switch and the related-orders check happen once
        /// per instrument.
        /// </summary>
        bool _isFirstPriceUpdate;
        /// <summary>
        /// Price display flags. They are taken from the instrument in SelectPosition, left at None
        /// on the net position path, and cleared by Reset.
        /// </summary>
        PriceFormatFlags _priceFormat;
        /// <summary>
        /// Receives the module parameters in ModuleInitialize so that two module instances can be
        /// compared by the position they close.
        /// </summary>
        readonly ClosePositionModuleProperties _moduleProperties;
        /// <summary>
        /// Instrument-to-account conversion rate. It stays NaN until RefreshExchangeRates sets 1.0
        /// for equal currencies or until a matching feed update arrives, and it is passed as-is to
        /// the profit/loss calculations.
        /// </summary>
        double CurrentExchangeRateInstrumentToAccountRaw { get; set; } = double.NaN;
        /// <summary>
        /// Cut stored as a fraction, for example a feed value of 2.5 percent becomes 0.025. It
        /// stays NaN until a matching cut update arrives, or is 0.0 when both currencies are equal.
        /// </summary>
        double CurrentExchangeRateInstrumentToAccountCutPercent { get; set; } = double.NaN;

        /// <summary>
        /// Single-position data. The instance is reused and reset or updated in place, never
        /// replaced, so code holding a reference to it sees every change.
        /// </summary>
        readonly OpenPositionData _positionData = new OpenPositionData();
        /// <summary>
        /// Net position data, reset and updated in place. SelectNetPosition copies it before each
        /// reload so UpdateTradeSummary can tell when the details changed.
        /// </summary>
        readonly OpenNetPositionData _netPositionData = new OpenNetPositionData();
        readonly OrderType[] _supportedOrderTypes = { OrderType.Limit, OrderType.Market };

        /// <summary>
        /// InitializeComponent must run first: it creates the controls and applies the designer
        /// size, which the last line records as the preferred module size.
        /// </summary>
        public CfdClosePosition() {
            InitializeComponent();
            // Properties is typed as the base class. The cast yields null if it is another type,
            // and ModuleInitialize later calls ImportParameters through this field.
            _moduleProperties = Properties as ClosePositionModuleProperties;

            // Font-based scaling from a 6 by 13 base lets the fixed-size layout follow the system
            // font.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ModulePreferredSize = SizeMatters.FromSize(Size);
        }

        /// <summary>
        /// Each service is unsubscribed or has its handlers removed before it is disposed, so it
        /// stops calling back into this module. Each field is then set to null, so the null checks
        /// elsewhere treat the module as released.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                if(components != null) {
                    components.Dispose();
                }

                // Removes every subscription this module made through RefreshExchangeRates before
                // the manager is disposed.
                if(_exchangeRateManager != null) {
                    _exchangeRateManager.UnsubscribeAll(this);
                    _exchangeRateManager.Dispose();
                    _exchangeRateManager = null;
                }

                if(_exchangeRateCutPercentageManager != null) {
                    _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate -= ExchangeRateCutPercentageManager_CutPercentageChanged;
                    _exchangeRateCutPercentageManager.Dispose();
                    _exchangeRateCutPercentageManager = null;
                }

                if(_tradeLogic != null) {
                    _tradeLogic.Dispose();
                    _tradeLogic = null;
                }

                // The cache comes from the service provider, so it is only unsubscribed here and
                // not disposed.
                if(null != _positionsAndOrdersCache) {
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache = null;
                }

                // Both alerter handlers are removed before disposal, matching the two
                // subscriptions made in ModuleInitialize.
                if(_netOrderAlerter != null) {
                    _netOrderAlerter.UserError -= NetOrderAlerterOnUserError;
                    _netOrderAlerter.SomethingChanged -= NetOrderAlerterOnSomethingChanged;
                    _netOrderAlerter.Dispose();
                    _netOrderAlerter = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Setup runs in this order: services and handlers, trade logic, the cache refresh that
        /// starts position loading, then validation and the first UI pass. The position itself
        /// arrives later, in a cache callback.
        /// </summary>
        protected override void ModuleInitialize() {
            try {
                _exchangeRateManager = ServiceProvider.GetService<IExchangeRateManager>();

                _exchangeRateCutPercentageManager = ServiceProvider.GetService<IExchangeRateCutPercentageManager>();
                // The cut manager answers requests asynchronously through this event;
                // RefreshExchangeRates issues those requests.
                _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate += ExchangeRateCutPercentageManager_CutPercentageChanged;

                // The second argument is passed as true. The alerter is kept for the module's
                // lifetime and is re-pointed at each new instrument and account in
                // TradeLogic_PropertyChanged.
                _netOrderAlerter = new NetOrdersAlerter(ServiceProvider, true);
                _netOrderAlerter.SomethingChanged += NetOrderAlerterOnSomethingChanged;
                _netOrderAlerter.UserError += NetOrderAlerterOnUserError;

                // The trade logic starts in Advanced mode, which matches tab 0 being selected by
                // the designer code.
                _tradeLogic = new CfdTradeLogic(ServiceProvider, this);
                _tradeLogic.TradeMode = TradeMode.Advanced;
                _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;

                // Sets the Enter and Esc buttons for the Advanced tab. This does nothing if
                // ParentForm is not yet assigned, and it runs again on every trade mode change.
                UpdateParentFormButtons();

                // Handlers are attached after the first property assignments, so any change
                // notices raised by those assignments do not reach this module.
                _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
                _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
                _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
                _tradeLogic.UserMessage += TradeLogic_UserMessage;
                _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
                _tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
                _tradeLogic.TradeObject.OrderPlaced += TradeObject_OrderPlaced;
                _tradeLogic.TradeObject.TradeExecuted += TradeObject_TradeExecuted;

                _positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();

                // Both price controls start with undefined type and side until an instrument is
                // loaded and UpdateUIData supplies real data.
                UIHelper.SetupPriceControl(priceBidAsk, InstrumentTypes.Undefined, MarketSide.Undefined);
                UIHelper.SetupPriceControl(priceBidAskOrder, InstrumentTypes.Undefined, MarketSide.Undefined);

                // With neither id valid, the error is shown but setup continues, so the dialog
                // opens empty and the cache result below is still checked.
                if(!Parameters.IsPositionIdValid && !Parameters.IsNetPositionIdValid) {
                    ClientStation.Log.Warn("CfdClosePosition.ModuleInitialize() - No position or net position was specified.");
                    ShellShowMessage(ClientStation.Strings.ErrorNoPositionSpecified, UserMessageType.Error);
                }

                // Stays Undefined when no branch makes a request, for example a valid client id
                // without a position id, and is then reported as a retrieval error below.
                var result = CacheResult.Undefined;
                if(Parameters.IsAccountValid) {
                    if(Parameters.IsNetPositionIdValid) {
                        // A net position needs an account. Its callback selects the net position
                        // and then requests the account's position list, which fills in the
                        // related positions.
                        result = _positionsAndOrdersCache.RefreshNetPositionsList(Parameters.Account, PositionsAndOrdersCache_NetPositionsListUpdated, true, -1);
                    } else {
                        // The look-ahead data names the wanted position id; the callback then
                        // selects or revalidates that position.
                        result = _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account, PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId });
                    }
                } else if(Parameters.IsClientIdValid) {
                    if(Parameters.IsPositionIdValid) {
                        result = _positionsAndOrdersCache.RefreshPositionsList(Parameters.ClientId, PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId });
                    }
                } else if(Parameters.IsPositionIdValid) {
                    // With no account or client id given, the lookup falls back to the connected
                    // client's own id.
                    result = _positionsAndOrdersCache.RefreshPositionsList(ServerConnection.ClientId, PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { PositionId = Parameters.PositionId });
                }

                // Only these three results count as failures; any other result means the callback
                // is expected to run later.
                switch(result) {
                case CacheResult.Undefined:
                case CacheResult.Failed:
                case CacheResult.NotConnected:
                    ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
                    ClientStation.Log.Warn("CfdClosePosition: Unable to refresh position/net position list. Cache result = " + result);
                    break;
                }

                // Copies only the parameters that are valid into the properties object, which
                // compares modules by account, client, position and net position ids.
                _moduleProperties.ImportParameters(Parameters);

                InitializeInformationPanel();
                InitializeValidation();
                UpdateUIData();
                UpdateUIState();
                // The wait cursor stays until a positions or net positions callback resets it to
                // the default.
                Cursor = Cursors.WaitCursor;
            } catch(Exception ex) {
                // Critical exceptions propagate. Any other exception is logged and reported, and
                // the module stays open in whatever state it reached.
                if(Util.IsCriticalException(ex)) {
                    throw;
                }

                ClientStation.Log.Error("CfdClosePosition.ModuleInitialize() - error initializing module.", ex);
                UserMessage.Error(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorInitializingModule1, ModuleItem.ModuleName), ex);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e) {
            // Events that don't apply to this module fall through the switch and are ignored.
            switch(e.EventType) {
            // Disabling the whole module blocks input while the gateway is down; the next "up"
            // event enables it again.
            case ClientStationEvent.GatewayConnectionDown:
                Enabled = false;
                break;
            case ClientStationEvent.GatewayConnectionUp:
                Enabled = true;
                break;
            // Trading can be switched on or off at shell level; the trade logic mirrors that flag,
            // and the UI is refreshed because button texts and tooltips depend on it.
            case ClientStationEvent.TradingEnableChanged:
                if(_tradeLogic != null) {
                    _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                }

                UpdateUIData();
                break;
            case ClientStationEvent.TradingSafetySettings:
                if(_tradeLogic != null) {
                    _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                }
                break;
            case ClientStationEvent.PreTradeDisclaimersChanged:
                // Disclaimer changes are ignored until an instrument is loaded.
                if(_tradeLogic == null || _tradeLogic.Instrument == null) {
                    return;
                }

                // Without a rule, the change is always forwarded. With a rule, it is dropped only
                // when neither the instrument's type nor its subtype is compatible with the rule.
                var rule = e.Data as PreTradeDisclaimerRule;
                if(rule != null && !rule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) && !rule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType)) {
                    return;
                }

                _tradeLogic.PreTradedeDisclaimersChanged();
                break;
            case ClientStationEvent.PriceColorsSettingsChanged: {
                    var data = e.Data;
                    // Only the setting named in this string is forwarded; other colour changes are
                    // ignored here.
                    if(data.ToString() == "UseSecondAlternativePriceColors") {
                        _tradeLogic.PriceColorSettingsChanged();
                    }
                    break;
                }
            }
        }

        protected override ModulePropertiesBase ModuleCreateProperties() {
            return new ClosePositionModuleProperties(this);
        }

        /// <summary>
        /// Puts focus on the first usable amount box, trade tab first. It returns null when neither
        /// box is both enabled and visible, which is the case for single positions, whose amount
        /// boxes are disabled.
        /// </summary>
        protected override Control GetControlToFocusOnCreation() {
            if(amountSelector.Enabled && amountSelector.Visible) {
                return amountSelector;
            }
            if(amountSelectorOrder.Enabled && amountSelectorOrder.Visible) {
                return amountSelectorOrder;
            }
            return null;
        }

        #region Module Validation

        /// <summary>
        /// The trade logic acts as the validator: errors it reports by property name are shown at
        /// the controls mapped below.
        /// </summary>
        void InitializeValidation() {
            validationProvider.Validator = _tradeLogic;
            UIHelper.InitializeValidationProvider(validationProvider);

            InitializeValidationMappings();
        }

        void InitializeValidationMappings() {
            // The map depends on the trade mode when this runs. ModuleInitialize sets Advanced
            // before calling it, so at that point the trade tab controls receive the error icons.
            if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                // Errors on AllocationKey, PositionBuildUp and the empty catch-all name go to the
                // OK button because they have no input control of their own.
                validationProvider.AddMapping("AllocationKey", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("PositionBuildUp", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("Amount", amountSelector, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("MarketPrice", priceBidAsk, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping(string.Empty, buttonOK, ErrorIconAlignment.MiddleLeft, 2);
            } else {
                validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("AllocationKey", buttonOKOrder, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("PositionBuildUp", buttonOKOrder, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("Amount", amountSelectorOrder, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping("MarketPrice", priceBidAskOrder, ErrorIconAlignment.MiddleLeft, 2);
                validationProvider.AddMapping(string.Empty, buttonOKOrder, ErrorIconAlignment.MiddleLeft, 2);
            }
        }

        #endregion Module Validation

        #region Information

        void InitializeInformationPanel() {
            // Both information panels start collapsed and are kept in step by the CollapsedChanged
            // handlers.
            panelInfoOrder.Collapsed = panelInfo.Collapsed = true;
            infoDetails.SetToolTipProvider(ModuleToolTip);
            infoDetailsOrder.SetToolTipProvider(ModuleToolTip);
        }

        /// <summary>
        /// Rebuilds the rows of one details control. The row keys BidAsk, EstCfdPrice, ValueDate
        /// and ExpiryDate are the names later used by UpdateUIData, UpdateEstimatedCfdPrice and
        /// UpdatePriceButtonTooltips.
        /// </summary>
        void InitializeInformationControl(InformationDetailsControl details) {
            // With no valid position or no valid instrument, the control is emptied and the module
            // is re-measured, so a failed selection leaves no stale rows.
            if((!_positionData.IsValid && !_netPositionData.IsValid) || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid) {
                details.RemoveAllItems();
                UpdatePreferredSize();
                return;
            }

            details.SuspendLayout();
            try {
                // EndChanges sits in a finally block so the control leaves batch mode even if
                // adding a row throws. ResumeLayout then lays out the finished set at once.
                details.BeginChanges();
                details.RemoveAllItems();
                details.AddItem("BidAsk", ClientStation.Strings.InformationItemBidAsk1, _tradeLogic.Instrument);
                details.SetVisibility("BidAsk", true);

                details.AddItem("EstCfdPrice", ClientStation.Strings.InformationItemEstimatedCfdPrice);
                // The estimated CFD price row is visible only on the order tab, when the estimated
                // price is in use and the price is dirty; UpdateEstimatedCfdPrice re-applies the
                // same rule on each state change.
                bool visible = _tradeLogic.TradeMode == TradeMode.Orders && _tradeLogic.UseEstimatedCfdPrice && _tradeLogic.IsDirtyPrice;
                details.SetVisibility("EstCfdPrice", visible);

                details.AddItem("ValueDate", ClientStation.Strings.InformationItemValueDate);
                details.SetVisibility("ValueDate", true);

                details.AddItem("ExpiryDate", ClientStation.Strings.InformationItemExpiryDate);
                // The expiry row is visible only when the type is exactly IndexOption, not a
                // combination that includes it.
                details.SetVisibility("ExpiryDate", _tradeLogic.Instrument.Type == InstrumentTypes.IndexOption);
            } finally {
                details.EndChanges();
            }

            details.ResumeLayout();
            UpdatePreferredSize();
        }

        #endregion Information

        /// <summary>
        /// Clears the instrument and the single position. The flag decides whether the net position
        /// is cleared too; SelectNetPosition passes false when it rejects reserved positions, which
        /// keeps the loaded net data.
        /// </summary>
        void Reset(bool resetNetPositionData) {
            _tradeLogic.Instrument = null;
            _positionData.Reset();
            if(resetNetPositionData) {
                _netPositionData.Reset();
            }

            _priceFormat = PriceFormatFlags.None;
        }

        /// <summary>
        /// Refreshes every data display in three stages: estimates (only when a position is valid
        /// and the trade data is valid), instrument-dependent rows and caption (only when an
        /// instrument is set), then the price controls and labels, which run in every case.
        /// </summary>
        void UpdateUIData() {
            // With no valid position, the text fields are emptied and the information rows are
            // rebuilt, which removes them.
            if(!_positionData.IsValid && !_netPositionData.IsValid) {
                textBoxPositionSummary.Text = string.Empty;
                textBoxCostOrder.Text = textBoxCost.Text = string.Empty;
                textBoxEstProfitLossOrder.Text = textBoxEstProfitLoss.Text = string.Empty;
                InitializeInformationControl(infoDetails);
                InitializeInformationControl(infoDetailsOrder);
            } else if(_tradeLogic.IsTradeDataValid) {
                double profitLoss;
                double exchangeRate;
                // Each mode fills only its own tab's profit/loss box, so the other tab's box keeps
                // its last value until that mode is active.
                if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                    // A net position passes the amount being closed and whether the cancel-orders
                    // box is unchecked. A single position closes in full, so neither value is
                    // passed. In both cases the price and cost follow the ticket side: a sell
                    // close uses the sell price and sell cost.
                    profitLoss = Parameters.IsNetPositionIdValid
                        ? _netPositionData.CalculateProfitLoss(_tradeLogic.AccountObject, _tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice, _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell, _tradeLogic.Instrument, _tradeLogic.Amount, !checkCancelOrdersAfterTrade.Checked, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out exchangeRate)
                        : _positionData.CalculateProfitLoss(_tradeLogic.AccountObject, _tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice, _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell, _tradeLogic.Instrument, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out exchangeRate);

                    // For an account currency with no decimals, the estimate is rounded to a whole
                    // number before formatting, for example 12.4 becomes 12, and the formatter is
                    // told it was rounded.
                    var roundProfitLoss = !CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode);
                    if(roundProfitLoss) {
                        profitLoss = Rounding.RoundToDecimals(profitLoss, 0);
                    }

                    textBoxEstProfitLoss.Text = Formatting.FormatCurrency(profitLoss, AccountBaseCurrencyCode, roundProfitLoss);
                    // Only a negative estimate is drawn in the warning colour; zero uses the
                    // normal text colour.
                    textBoxEstProfitLoss.ForeColor = profitLoss < 0.0 ? ClientStation.Resources.GetColor(ColorType.NegativeValueWarning) : SystemColors.WindowText;
                } else {
                    // The order tab estimate uses the order type, both dealer prices, the order
                    // price and the order cost, so a Market and a Limit order can give different
                    // estimates for the same position.
                    profitLoss = Parameters.IsNetPositionIdValid
                        ? _netPositionData.CalculateProfitLoss(_tradeLogic.AccountObject, _tradeLogic.OrderType, _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice, _tradeLogic.OrderPrice, _tradeLogic.OrderCost, _tradeLogic.Instrument, _tradeLogic.Amount, !checkCancelOrdersAfterTradeOrder.Checked, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out exchangeRate)
                        : _positionData.CalculateProfitLoss(_tradeLogic.AccountObject, _tradeLogic.OrderType, _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice, _tradeLogic.OrderPrice, _tradeLogic.OrderCost, _tradeLogic.Instrument, CurrentExchangeRateInstrumentToAccountRaw, CurrentExchangeRateInstrumentToAccountCutPercent, out exchangeRate);

                    var roundProfitLoss = !CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode);
                    if(roundProfitLoss) {
                        profitLoss = Rounding.RoundToDecimals(profitLoss, 0);
                    }

                    textBoxEstProfitLossOrder.Text = Formatting.FormatCurrency(profitLoss, AccountBaseCurrencyCode, roundProfitLoss);
                    textBoxEstProfitLossOrder.ForeColor = profitLoss < 0.0 ? ClientStation.Resources.GetColor(ColorType.NegativeValueWarning) : SystemColors.WindowText;
                }

                var profitLossTooltip = new StringBuilder();
                // The tooltip explains a conversion only when a rate is known and is not 1.0,
                // which means the instrument and account currencies differ. Otherwise it is empty,
                // which clears any earlier tooltip.
                if(!double.IsNaN(exchangeRate) && exchangeRate != 1.0) {
                    // A zero estimate uses the loss wording; only strictly positive values use the
                    // profit wording. The rate is shown with 8 decimals.
                    if(profitLoss > 0.0) {
                        profitLossTooltip.AppendFormat(ClientStation.Strings.TooltipProfitBaseCurrency1, Formatting.FormatPrice(exchangeRate, 8));
                    } else {
                        profitLossTooltip.AppendFormat(ClientStation.Strings.TooltipLossBaseCurrency1, Formatting.FormatPrice(exchangeRate, 8));
                    }

                    profitLossTooltip.Append("\n");
                    // The disclaimer depends on whether the account locks the conversion rate.
                    if(!_tradeLogic.AccountObject.IsLockingOfConversionRateEnabled) {
                        profitLossTooltip.Append(ClientStation.Strings.ToolTipExchangeRateEODDisclaimerOpenPosition);
                    } else {
                        profitLossTooltip.Append(ClientStation.Strings.ToolTipExchangeRateLockingDisclaimerOpenPosition);
                    }
                }

                if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                    UIHelper.SetToolTip(ModuleToolTip, textBoxEstProfitLoss, profitLossTooltip.ToString());
                } else {
                    UIHelper.SetToolTip(ModuleToolTip, textBoxEstProfitLossOrder, profitLossTooltip.ToString());
                }

                if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                    // The cost shown matches the ticket side, is formatted in the instrument
                    // currency, and is not converted to the account currency.
                    double cost = _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell;
                    textBoxCost.Text = Formatting.FormatCurrency(cost, InstrumentCurrencyCode);
                } else {
                    textBoxCostOrder.Text = Formatting.FormatCurrency(_tradeLogic.OrderCost, InstrumentCurrencyCode);
                }
            }

            // Stays NoPrice without an instrument, so the price controls below are cleared rather
            // than left showing old prices.
            Price tradePrice = Price.NoPrice;
            if(_tradeLogic.Instrument != null) {
                tradePrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
                infoDetails.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument, _tradeLogic.DealerBidPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType), _tradeLogic.DealerAskPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType), _tradeLogic.IsDmaPrice);
                infoDetails.SetMarketPriceText("EstCfdPrice", _tradeLogic.EstimatedCfdPrice, _tradeLogic.Instrument, _tradeLogic.IsDmaPrice);
                infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ValueDate", _tradeLogic.ValueDate, DateTimeFormatType.DateTime, "");
                infoDetailsOrder.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument, _tradeLogic.DealerBidPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType), _tradeLogic.DealerAskPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType), _tradeLogic.IsDmaPrice);
                infoDetailsOrder.SetMarketPriceText("EstCfdPrice", _tradeLogic.EstimatedCfdPrice, _tradeLogic.Instrument, _tradeLogic.IsDmaPrice);
                infoDetailsOrder.SetExchangeLocalDateTimeTextAndTooltip("ValueDate", _tradeLogic.ValueDate, DateTimeFormatType.DateTime, "");

                // A flag test rather than an equality test, so any combination containing one of
                // the three index bits uses the UTC day format.
                bool codeCompatibleInstrument = (_tradeLogic.Instrument.Type & CodeCompatibleInstrumentTypes) != InstrumentTypes.Undefined;
                if(codeCompatibleInstrument) {
                    infoDetails.SetUtcDateTimeTextAndTooltip("ExpiryDate", _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.InteractiveDay, "");
                    infoDetailsOrder.SetUtcDateTimeTextAndTooltip("ExpiryDate", _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.InteractiveDay, "");
                } else {
                    infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ExpiryDate", _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.DateTime, "");
                    infoDetailsOrder.SetExchangeLocalDateTimeTextAndTooltip("ExpiryDate", _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.DateTime, "");
                }

                // The caption and amount label are refreshed only when an instrument is set,
                // because both read instrument or trade-logic details.
                UpdateCaption();
                UpdateExtraInformation();
            }

            // The movement arrow follows the side that the close trades at: the ask for a buy, the
            // bid for a sell.
            var movement = _tradeLogic.BuySell == BuySellType.Buy ? _tradeLogic.AskPriceMovement : _tradeLogic.BidPriceMovement;
            var side = Util.MarketSideFromBuySell(_tradeLogic.BuySell);
            // The last argument tells the control whether an instrument is loaded.
            UIHelper.UpdatePriceControlData(priceBidAsk, side, tradePrice, movement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, _priceFormat, TradingState.Undefined, 0, _tradeLogic.Instrument != null);
            UIHelper.UpdatePriceControlData(priceBidAskOrder, side, tradePrice, movement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, _priceFormat, TradingState.Undefined, 0, _tradeLogic.Instrument != null);

            // The slippage selector gets the instrument and the dealer bid; its final flag is true
            // only when both Market and Limit orders are supported.
            maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice, _tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Limit));
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
            UpdateCostLabels();
        }

        /// <summary>
        /// Changes visibility and re-measures only when the value really changes, which avoids
        /// redundant re-layouts on the frequent UpdateUIState calls.
        /// </summary>
        void SetDockedPanelVisible(Panel panel, bool visible) {
            if(panel != null && panel.Visible != visible) {
                panel.Visible = visible;
                UpdatePreferredSize();
            }
        }

        /// <summary>
        /// Writes the read-only summary line. A valid net position takes priority; otherwise the
        /// single position is described. The optional previous net data is used only to choose the
        /// change notice.
        /// </summary>
        void UpdateTradeSummary(InstrumentData instrument, OpenNetPositionData prevNetPositionData) {
            if(_netPositionData.IsValid) {
                string prefix = _netPositionData.BuySell == BuySellType.Buy ? Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.LongPosition2 : Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.ShortPosition2;
                // The amount is formatted with 0 to 16 decimals, so fractional amounts show
                // without padding.
                string net = string.Format(CultureInfo.CurrentCulture, prefix, Formatting.FormatAmount(_netPositionData.Amount, 0, 16), Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false));

                string orders;
                if(_netOrders == null) {
                    orders = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.NetOrders2, "...", "...");
                } else {
                    orders = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.NetOrders2, Formatting.FormatAmount(_netOrders.Long, 0, 16), Formatting.FormatAmount(_netOrders.Short, 0, 16));
                }

                string text = string.Format(CultureInfo.CurrentCulture, Strings.CfdCloseNetPositionSummary5, instrument.Symbol, _netPositionData.Account, instrument.Description, net, orders);
                // A notice is shown only when a summary existed before and its text changed, so
                // the first fill after loading never shows one.
                bool showPopup = textBoxPositionSummary.Text.Length > 0 && textBoxPositionSummary.Text != text;
                textBoxPositionSummary.Text = text;

                // An open shell message is never replaced. A change in position details takes
                // priority over a change in net orders.
                if(showPopup && !ShellIsShowingMessage()) {
                    if(prevNetPositionData != null && prevNetPositionData.IsValid && !prevNetPositionData.Equals(_netPositionData)) {
                        ShellShowMessage(ClientStation.Strings.PositionDetailsHaveChanged, UserMessageType.Information);
                    } else if(_netOrdersChanged) {
                        ShellShowMessage(ClientStation.Strings.NetOrderDetailsHaveChanged, UserMessageType.Information);
                    }
                }
            } else {
                string prefix = _positionData.BuySell == BuySellType.Buy ? Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.LongPosition3 : Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.ShortPosition3;
                // The single-position branch reads _positionData.Instrument, so it relies on a
                // valid position having been loaded before it is called.
                string pos = string.Format(CultureInfo.CurrentCulture, prefix, Formatting.FormatAmount(_positionData.Amount, 0, 16), _positionData.Instrument.Symbol, Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false));
                string text = string.Format(CultureInfo.CurrentCulture, Strings.CfdClosePositionSummary4, _positionData.PositionId, _positionData.Account, instrument.Description, pos);
                textBoxPositionSummary.Text = text;
            }
        }

        /// <summary>
        /// Adds the direct market access marker to the caption when the trade logic reports a DMA
        /// price, and removes it otherwise.
        /// </summary>
        void UpdateCaption() {
            var dma = (_tradeLogic.IsDmaPrice) ? " " + ClientStation.Strings.DirectMarketAccessMode : "";
            ShellSetCaption(ModuleItem.DisplayName + dma);
        }

        /// <summary>
        /// Re-applies all enabling and visibility rules from the trade logic. It is called after
        /// every state change and every selection, inside one suspended layout pass.
        /// </summary>
        void UpdateUIState() {
            SuspendLayout();

            // The wait cursor shows while a trade or order request is pending.
            if(_tradeLogic.IsTradePending) {
                Cursor = Cursors.WaitCursor;
            } else {
                Cursor = Cursors.Default;
            }

            SetDockedPanelVisible(panelMaxSlippage, _tradeLogic.SupportsMaxSlippage);
            panelMaxSlippage.Enabled = _tradeLogic.SupportsMaxSlippage && _tradeLogic.EnableMaxSlippage;

            // The cancel-orders option exists only for net positions whose instrument supports
            // orders. The checkboxes are enabled only when the alerter actually holds orders.
            bool supportRelatedOrders = Parameters.IsNetPositionIdValid && _tradeLogic.Instrument != null && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType);
            SetDockedPanelVisible(panelCancelOrders, supportRelatedOrders);
            SetDockedPanelVisible(panelCancelOrdersOrder, supportRelatedOrders);
            checkCancelOrdersAfterTradeOrder.Enabled = checkCancelOrdersAfterTrade.Enabled = supportRelatedOrders && _netOrderAlerter.Orders != null && _netOrderAlerter.Orders.Any();

            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAsk, _tradeLogic.CanRequestQuote, _tradeLogic.CanCancelQuoteRequest, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade);
            // On the order tab the quote link is never offered; only the order enabling commands
            // are.
            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAskOrder, false, false, _tradeLogic.CanEnableOrder, _tradeLogic.CanCancelEnableOrder);

            // The ternary binds last: in Orders mode with a net position, the order inputs follow
            // the net position's validity; in every other case they follow the single position's
            // validity.
            bool enable = _tradeLogic.TradeMode == TradeMode.Orders && Parameters.IsNetPositionIdValid ? _netPositionData.IsValid : _positionData.IsValid;
            orderTypeSelector.Enabled = enable;
            orderDurationSelector.Enabled = enable;
            // The order price is editable only for non-Market orders.
            priceUpDownOrderPrice.Enabled = enable && !(_tradeLogic.OrderType == OrderType.Market);
            // Amounts are editable only for a valid net position; a single position is closed in
            // full at the amount SelectPosition loads.
            amountSelectorOrder.Enabled = amountSelector.Enabled = Parameters.IsNetPositionIdValid && _netPositionData.IsValid;

            UpdateEstimatedCfdPrice();
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();

            // The OK button of each tab follows its own trade-logic check, independent of the
            // selected tab.
            buttonOK.Enabled = _tradeLogic.CanQuickTrade(_tradeLogic.BuySell);
            buttonOKOrder.Enabled = _tradeLogic.CanPlaceOrder;
            ResumeLayout(true);
        }

        /// <summary>
        /// Chooses the OK button wording. For a net position: closing less than the whole amount
        /// reduces it, for example 4 of 10; closing all 10 or more squares it. For a single
        /// position: a tradeable price closes it, and any other price type places an order.
        /// </summary>
        void UpdateActionButtonText() {
            Price tradePrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
            if(Parameters.IsNetPositionIdValid) {
                if(_tradeLogic.Amount < _netPositionData.Amount) {
                    buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionReduceNetPosition;
                } else {
                    buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionSquareNetPosition;
                }
            } else if(tradePrice.Type == PriceType.Tradeable) {
                buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionClosePosition;
            } else {
                buttonOKOrder.Text = buttonOK.Text = ClientStation.Strings.ActionPlaceOrder;
            }
        }

        /// <summary>
        /// Refreshes only the price control of the active mode; without trade logic, both controls
        /// are reset to their default texts.
        /// </summary>
        void UpdatePriceButtonText() {
            if(_tradeLogic != null) {
                if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                    // In Advanced mode the shown price is the slippage-limited price for the
                    // ticket side: the sell price for a sell, the buy price for a buy.
                    UIHelper.UpdatePriceControlTexts(priceBidAsk, false, _tradeLogic.BuySell, _tradeLogic.CanQuickTrade(_tradeLogic.BuySell), _tradeLogic.SupportsDirectTrade(_tradeLogic.BuySell), _tradeLogic.UseMaxSlippage, _tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.MaxSlippageAdvancedTradeSellPrice : _tradeLogic.MaxSlippageAdvancedTradeBuyPrice, _tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)), _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage, _tradeLogic.IsDmaPrice, false);
                } else {
                    // In order mode the shown price is the estimated CFD price when that is in
                    // use, otherwise the order price. The limit flag is true only for Limit
                    // orders.
                    UIHelper.UpdatePriceControlTexts(priceBidAskOrder, false, _tradeLogic.BuySell, _tradeLogic.CanPlaceOrderInRelatedToPositionMode, false, _tradeLogic.OrderType == OrderType.Limit, _tradeLogic.UseEstimatedCfdPrice ? _tradeLogic.EstimatedCfdPrice : _tradeLogic.OrderPrice, _tradeLogic.Instrument, true, _tradeLogic.CanEnableOrder || _tradeLogic.CanCancelEnableOrder, true, _tradeLogic.IsDmaPrice, false);
                }
            } else {
                UIHelper.ResetPriceControlTexts(priceBidAsk);
                UIHelper.ResetPriceControlTexts(priceBidAskOrder);
            }
        }

        void UpdatePriceButtonTooltips() {
            if(_tradeLogic != null && _tradeLogic.Instrument != null) {
                if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                    // The order parameters are passed only when a direct trade is not possible, so
                    // the tooltip describes the order that the quick trade would place instead.
                    UIHelper.SetToolTip(ModuleToolTip, buttonOK, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanQuickTrade(_tradeLogic.BuySell), _tradeLogic.Instrument, _tradeLogic.CanDirectTrade(_tradeLogic.BuySell) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)), false, false, _tradeLogic.UseEstimatedCfdPrice ? (_tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.MaxSlippageAdvancedTradeSellPrice : _tradeLogic.MaxSlippageAdvancedTradeBuyPrice) : double.NaN, _tradeLogic.IsDmaPrice));
                } else {
                    UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanPlaceOrderInRelatedToPositionMode, _tradeLogic.Instrument, _tradeLogic.GetOrderParameters(), false, false, _tradeLogic.UseEstimatedCfdPrice ? _tradeLogic.EstimatedCfdPrice : double.NaN, _tradeLogic.IsDmaPrice));
                }

                // The source attribution text is flattened to one line by removing line breaks
                // before it is used as a row tooltip.
                string tooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true).Replace(Environment.NewLine, string.Empty);
                infoDetails.SetToolTip("BidAsk", tooltip);
                infoDetailsOrder.SetToolTip("BidAsk", tooltip);
            } else {
                // Without an instrument, button tooltips are cleared and row tooltips set to
                // empty, so no stale text remains after a failed selection.
                UIHelper.SetToolTip(ModuleToolTip, buttonOK, null);
                UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, null);

                infoDetails.SetToolTip("BidAsk", string.Empty);
                infoDetailsOrder.SetToolTip("BidAsk", string.Empty);
            }
        }

        /// <summary>
        /// Runs once per instrument, at the first valid price on the ticket side. If the trade tab
        /// is showing and has neither an offer/bid price nor a market price for that side, the
        /// module switches to the order tab. Changing the tab index sets TradeMode through the tab
        /// handler.
        /// </summary>
        void UpdateTradeMode() {
            if(_isFirstPriceUpdate) {
                if(_tradeLogic.HasValidPrice(_tradeLogic.BuySell == BuySellType.Buy ? MarketSide.Ask : MarketSide.Bid)) {
                    if(tabControlTradeType.SelectedIndex == 0 && tabControlTradeType.Contains(tabPageOrder)) {
                        if((_tradeLogic.BuySell == BuySellType.Buy && (!_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.BuyOffer) && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.BuyMarket)))
                            || (_tradeLogic.BuySell == BuySellType.Sell && (!_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.SellBid) && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.SellMarket)))) {
                            tabControlTradeType.SelectedIndex = 1;
                        }
                    }

                    // The related-orders warning waits for this first price because the
                    // single-position check depends on the price type.
                    CheckRelatedOrdersWhenClosingPositions();
                    _isFirstPriceUpdate = false;
                }
            }
        }

        /// <summary>
        /// Keeps the estimated price row and the order price label in line with the trade logic.
        /// The label names a share price when the price is dirty and a CFD price otherwise.
        /// </summary>
        void UpdateEstimatedCfdPrice() {
            infoDetailsOrder.SetMarketPriceText("EstCfdPrice", _tradeLogic.EstimatedCfdPrice, _tradeLogic.Instrument, _tradeLogic.IsDmaPrice);
            bool visible = _tradeLogic.TradeMode == TradeMode.Orders && _tradeLogic.UseEstimatedCfdPrice && _tradeLogic.IsDirtyPrice;
            infoDetailsOrder.SetVisibility("EstCfdPrice", visible);
            if(_tradeLogic.IsDirtyPrice) {
                labelOrderPrice.Text = Strings.SharePriceWShortCut + ":";
            } else {
                labelOrderPrice.Text = Strings.CFDPriceWShortCut + ":";
            }
        }

        /// <summary>
        /// Sizes the module to fit the active tab's visible panels. It is skipped while hidden or
        /// before the trade logic exists. For example, padding Y 3, tab height 20 and margin 6 give
        /// 6 + 20 + 6 - 4 = 28; with 250 of content the tab control becomes 278, and a 40 pixel top
        /// panel makes the module 318 high.
        /// </summary>
        void UpdatePreferredSize() {
            if(!Visible || _tradeLogic == null) {
                return;
            }

            // Determine our tab control space
            int height = 0;
            height += 2 * tabControlTradeType.Padding.Y;
            height += tabControlTradeType.ItemSize.Height;
            height += tabControlTradeType.Margin.Vertical;
            height -= 4;

            // Determine our common UI
            int contentHeight = 0;
            // Only one of the two mode blocks runs. Panels that are always shown are added without
            // a visibility check; optional ones are counted only when visible.
            if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                if(panelCost.Visible) {
                    contentHeight += panelCost.Height;
                }

                if(panelProfitLoss.Visible) {
                    contentHeight += panelProfitLoss.Height;
                }

                if(panelAmount.Visible) {
                    contentHeight += panelAmount.Height;
                }

                contentHeight += panelMain.Height;

                if(panelMaxSlippage.Visible) {
                    contentHeight += panelMaxSlippage.Height;
                }

                if(panelCancelOrders.Visible) {
                    contentHeight += panelCancelOrders.Height;
                }

                contentHeight += panelButtons.Height;

                if(panelInfo.Visible) {
                    contentHeight += panelInfo.Height;
                }

                tabPageTrade.Size = new Size(tabPageTrade.Size.Width, contentHeight);
            }

            if(_tradeLogic.TradeMode == TradeMode.Orders) {
                if(panelCostOrder.Visible) {
                    contentHeight += panelCostOrder.Height;
                }

                if(panelProfitLossOrder.Visible) {
                    contentHeight += panelProfitLossOrder.Height;
                }

                if(panelAmountOrder.Visible) {
                    contentHeight += panelAmountOrder.Height;
                }

                contentHeight += panelOrderInput.Height;
                contentHeight += panelMainOrder.Height;

                if(panelCancelOrdersOrder.Visible) {
                    contentHeight += panelCancelOrdersOrder.Height;
                }

                contentHeight += panelButtonsOrder.Height;

                if(panelInfoOrder.Visible) {
                    contentHeight += panelInfoOrder.Height;
                }

                // Only the height comes from the content; the width is taken from the trade tab.
                tabPageOrder.Size = new Size(tabPageTrade.Size.Width, contentHeight);
            }

            height += contentHeight;

            tabControlTradeType.Size = new Size(tabControlTradeType.Size.Width, height);

            // The rest
            int totalHeight = panelTop.Height;
            totalHeight += tabControlTradeType.Size.Height;

            // Only the height is recomputed; the preferred width is kept.
            ModulePreferredSize = new ModuleSize(ModulePreferredSize.Width, totalHeight);
        }

        void UpdateExtraInformation() {
            // The unit text is derived from the instrument and the current label text; with no
            // instrument the label is emptied.
            labelAmount.Text = (_tradeLogic.Instrument != null) ? UIHelper.GetUnitText(_tradeLogic.Instrument, labelAmount.Text, LabelFormat.Long) : "";
        }

        /// <summary>
        /// Shows at most one warning and never replaces a message already showing. A net position
        /// warns whenever the alerter holds orders. A single position is checked in Orders mode, or
        /// when the trade data is valid but the price is not tradeable.
        /// </summary>
        void CheckRelatedOrdersWhenClosingPositions() {
            if(ShellIsShowingMessage()) {
                return;
            }

            if(Parameters.IsNetPositionIdValid) {
                if(_netOrderAlerter.Orders != null && _netOrderAlerter.Orders.Any()) {
                    ShellShowMessage(ClientStation.Strings.ErrorNetPositionHasRelatedOrders, UserMessageType.Warning);
                }
            } else if(Parameters.IsPositionIdValid) {
                Price tradePrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
                if((_tradeLogic.IsTradeDataValid && tradePrice.Type != PriceType.Tradeable) || _tradeLogic.TradeMode == TradeMode.Orders) {
                    string message;
                    // The trade logic supplies the warning text through the out parameter when its
                    // check fails.
                    if(!_tradeLogic.CheckRelatedOrdersWhenClosingPositions(out message)) {
                        ShellShowMessage(message, UserMessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Loads one position into _positionData, reached by account when one is given and
        /// otherwise by client id, and reports the first problem found. Callers that pass an
        /// account pass -1 as the client id.
        /// </summary>
        bool FindAndValidatePosition(int positionId, string accountId, int clientId, out string message) {
            message = string.Empty;
            var gatewayErrorCode = 0;

            // Resets first so that any failure, including a swallowed exception, leaves the data
            // invalid and yields the unknown-position message.
            _positionData.Reset();
            try {
                PositionInfo positionInfo = !string.IsNullOrEmpty(accountId) ? _positionsAndOrdersCache.GetPositionInfo(positionId, accountId, out gatewayErrorCode, false) : _positionsAndOrdersCache.GetPositionInfo(positionId, clientId, out gatewayErrorCode, false);
                // The result is used only when the gateway reported no error; the trade logic also
                // receives the position as its related position.
                if(gatewayErrorCode == 0) {
                    _positionData.Update(positionInfo);
                    _tradeLogic.RelatedPosition = positionInfo;
                }
            } catch(Exception ex) {
                if(Util.IsCriticalException(ex)) {
                    throw;
                }

                ClientStation.Log.Error("CfdClosePosition.FindAndValidatePosition() - failed to get position data", ex);
            }

            bool success = _positionData.IsValid;
            // Messages are checked in order: a gateway error first, then unknown position,
            // unsupported type, and finally a closed position. The last two turn an otherwise
            // valid lookup into a failure.
            if(gatewayErrorCode != 0) {
                message = UIHelper.GetServerErrorCodeText(gatewayErrorCode);
            } else if(!_positionData.IsValid) {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownPosition1, positionId);
            } else if(!IsSupportedInstrumentType(_positionData.Instrument.Type)) {
                message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                success = false;
            } else if(!_positionData.IsOpen) {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosed1, positionId);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Loads a single position into the ticket. Every rejection is raised as
        /// ClientStationException, so there is one place that resets the data, refreshes the UI and
        /// shows the reason. UpdateUIState runs at the end in every case.
        /// </summary>
        void SelectPosition(int openPositionId, string accountId, int clientId) {
            Reset(true);

            try {
                string message;
                if(!FindAndValidatePosition(openPositionId, accountId, clientId, out message)) {
                    throw new ClientStationException(message);
                }

                // A second type check against the trade logic's own supported types, in addition
                // to the static one inside FindAndValidatePosition.
                if(!_tradeLogic.IsSupportedInstrumentType(_positionData.Instrument.Type)) {
                    throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
                }

                var instrumentData = Shell.Instruments.GetInstrument(_positionData.Instrument);
                if(!instrumentData.IsValid) {
                    throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrumentData.Symbol));
                }

                // The instrument type must allow orders related to closing a position.
                if((instrumentData.GetInstrumentTypeOrderRelationTypes() & OrderRelationTypes.PositionClose) == 0) {
                    throw new ClientStationException(ClientStation.Strings.ErrorClosePositionNotSupported);
                }

                _priceFormat = PriceAid.GetFormatFlagsFromInstrumentData(instrumentData);
                // The summary is written before the trade logic is loaded; a null previous value
                // means no change notice is possible here.
                UpdateTradeSummary(instrumentData, null);

                // The amount is capped at the position size, and the trade logic below starts at
                // that full amount.
                amountSelectorOrder.Maximum = amountSelector.Maximum = _positionData.Amount;

                try {
                    // Assignments between BeginInit and EndInit form one batch. EndInit is in a
                    // finally block so the batch is closed even when a setter throws.
                    _tradeLogic.BeginInit();
                    _tradeLogic.Account = _positionData.Account;
                    _tradeLogic.Instrument = instrumentData;
                    _tradeLogic.AllowDecimalAmount = true;
                    _tradeLogic.Amount = _positionData.Amount;
                    // The close trades against the position: a long position is closed by a sell,
                    // a short one by a buy.
                    _tradeLogic.BuySell = TradeHelper.OppositeBuySell(_positionData.BuySell);
                    _tradeLogic.SingleSidedTicket = true;
                    _tradeLogic.ClosePositionId = _positionData.PositionId;
                    _tradeLogic.RelatedPosition = _positionData.PositionInfo;
                    // The order type defaults to Market, with a Day duration that keeps the
                    // current expiry date, unless the user already chose an order type.
                    if(_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser) {
                        _tradeLogic.OrderType = OrderType.Market;
                        if(_tradeLogic.IsSupportedOrderDuration(DurationType.Day)) {
                            _tradeLogic.OrderDuration = new OrderDuration(DurationType.Day, _tradeLogic.OrderDuration.ExpiryDate);
                        }
                    }
                } finally {
                    _tradeLogic.EndInit();
                }
            } catch(ClientStationException ex) {
                ClientStation.Log.Warn("CfdClosePosition.SelectPosition - cannot select position: '" + openPositionId.ToString(CultureInfo.InvariantCulture) + "'", ex);
                Reset(true);
                UpdateUIData();
                ShellShowMessage(ex.Message, UserMessageType.Error);
            } catch(ArgumentException ex) {
                ClientStation.Log.Error("CfdClosePosition.SelectPosition() - error looking up position", ex);
                Reset(true);
                UpdateUIData();
                ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId), UserMessageType.Error);
            }

            UpdateUIState();
        }

        /// <summary>
        /// Accepts exactly CashIndex, CashIndex combined with IndexFutures, or IndexOption.
        /// IndexFutures alone, or IndexOption combined with other bits, is rejected.
        /// </summary>
        static bool IsSupportedInstrumentType(InstrumentTypes instrumentType) {
            switch(instrumentType) {
            case InstrumentTypes.CashIndex:
            case InstrumentTypes.CashIndex | InstrumentTypes.IndexFutures:
                return true;
            default:
                return (instrumentType == InstrumentTypes.IndexOption);
            }
        }

        /// <summary>
        /// Finds a net position by id in the account's list, limited to the trade logic's supported
        /// types. Unlike the single-position path, there is no open or closed check.
        /// </summary>
        bool FindAndValidateNetPosition(string netPositionId, string accountId, out string message) {
            message = string.Empty;
            var gatewayErrorCode = 0;

            try {
                // The null argument leaves the list unfiltered by instrument; the gateway error is
                // returned through the out parameter.
                NetPositionInfoList netPositionInfoList = _positionsAndOrdersCache.GetNetPositionInfoList(accountId, null, _tradeLogic.SupportedInstrumentTypes, out gatewayErrorCode);
                if(netPositionInfoList != null) {
                    // The net position id is matched with ordinal string equality.
                    NetPositionInfo netPositionInfo = netPositionInfoList.Find(o => o.NetPositionId == netPositionId);
                    _netPositionData.Update(netPositionInfo);
                }
            } catch(Exception ex) {
                if(Util.IsCriticalException(ex)) {
                    throw;
                }

                ClientStation.Log.Error("CfdCloseNetPosition.FindAndValidateNetPosition() - failed to get net position data", ex);
            }

            bool success = _netPositionData.IsValid;
            // The gateway error message takes priority over the unknown and unsupported messages,
            // as in FindAndValidatePosition.
            if(gatewayErrorCode != 0) {
                message = UIHelper.GetServerErrorCodeText(gatewayErrorCode);
            } else if(!_netPositionData.IsValid) {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, netPositionId);
            } else if(!IsSupportedInstrumentType(_netPositionData.Instrument.Type)) {
                message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Loads a net position into the ticket, following the same pattern of throwing and
        /// catching as SelectPosition. It is called both at first load and again whenever the
        /// related positions change.
        /// </summary>
        void SelectNetPosition(string netPositionId, string accountId) {
            // The copy is taken before the reset so that UpdateTradeSummary can compare old and
            // new data and show a change notice.
            OpenNetPositionData prevNetPositionData = new OpenNetPositionData(_netPositionData);
            _netPositionData.Reset();

            try {
                string message;
                if(!FindAndValidateNetPosition(netPositionId, accountId, out message)) {
                    throw new ClientStationException(message);
                }

                if(!_tradeLogic.IsSupportedInstrumentType(_netPositionData.Instrument.Type)) {
                    throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
                }

                var instrumentData = Shell.Instruments.GetInstrument(_netPositionData.Instrument);
                if(!instrumentData.IsValid) {
                    throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrumentData.Symbol));
                }

                // Net positions use default price formatting rather than flags taken from the
                // instrument.
                _priceFormat = PriceFormatFlags.None;
                UpdateTradeSummary(instrumentData, prevNetPositionData);

                amountSelectorOrder.Maximum = amountSelector.Maximum = _netPositionData.Amount;

                // Net positions that contain reserved positions cannot be closed here. The
                // instrument and single data are cleared, the net data is kept, and the method
                // returns before UpdateUIState runs.
                if(_netPositionData.ContainsReservedPositions) {
                    Reset(false);
                    ShellShowMessage(ClientStation.Strings.ReservedPositionsError, UserMessageType.Error);
                    return;
                }

                try {
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = _netPositionData.Account;
                    _tradeLogic.Instrument = instrumentData;
                    _tradeLogic.AllowDecimalAmount = true;
                    _tradeLogic.Amount = _netPositionData.Amount;
                    // The trade logic gets the signed net amount and the average open price; a
                    // change to this property updates the amount boxes and the to-cover value in
                    // TradeLogic_PropertyChanged.
                    _tradeLogic.NetPosition = new NetPosition(AmountHelper.SignedAmount(_netPositionData.Amount, _netPositionData.BuySell), _netPositionData.AverageOpenPrice);
                    _tradeLogic.BuySell = TradeHelper.OppositeBuySell(_netPositionData.BuySell);
                    _tradeLogic.SingleSidedTicket = true;
                    if(_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser) {
                        _tradeLogic.OrderType = OrderType.Market;
                        if(_tradeLogic.IsSupportedOrderDuration(DurationType.Day)) {
                            _tradeLogic.OrderDuration = new OrderDuration(DurationType.Day, _tradeLogic.OrderDuration.ExpiryDate);
                        }
                    }
                } finally {
                    // UpdateUIData runs inside the batch, before EndInit, whether or not an
                    // exception was thrown.
                    UpdateUIData();

                    _tradeLogic.EndInit();
                }
            } catch(ClientStationException ex) {
                ClientStation.Log.Warn("CfdCloseNetPosition.SelectNetPosition - cannot select net position: '" + netPositionId.ToString(CultureInfo.InvariantCulture) + "'", ex);
                Reset(true);
                UpdateUIData();
                ShellShowMessage(ex.Message, UserMessageType.Error);
            } catch(ArgumentException ex) {
                ClientStation.Log.Error("CfdCloseNetPosition.SelectNetPosition() - error looking up net position", ex);
                Reset(true);
                UpdateUIData();
                ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, netPositionId), UserMessageType.Error);
            }

            UpdateUIState();
        }

        /// <summary>
        /// Maps trade-logic message types to shell message types; any other type is shown as None.
        /// </summary>
        void ShowUserMessage(MessageEventArgs e) {
            var interactiveMessageType = UserMessageType.None;
            switch(e.MessageType) {
            case MessageType.Info:
                interactiveMessageType = UserMessageType.Information;
                break;
            case MessageType.Warning:
                interactiveMessageType = UserMessageType.Warning;
                break;
            case MessageType.Error:
                interactiveMessageType = UserMessageType.Error;
                break;
            }

            ShellShowMessage(e.Text, interactiveMessageType);
        }

        /// <summary>
        /// Sets the Enter and Esc buttons to those of the active tab, because each tab has its own
        /// OK and Cancel buttons.
        /// </summary>
        void UpdateParentFormButtons() {
            if(ParentForm == null || _tradeLogic == null) {
                return;
            }

            if(_tradeLogic.TradeMode == TradeMode.Advanced) {
                ParentForm.AcceptButton = buttonOK;
                ParentForm.CancelButton = buttonCancel;
            } else if(_tradeLogic.TradeMode == TradeMode.Orders) {
                ParentForm.AcceptButton = buttonOKOrder;
                ParentForm.CancelButton = buttonCancelOrder;
            }
        }

        #region Netting

        /// <summary>
        /// Prepares conversion from the instrument currency to the account currency. With equal
        /// currencies the rate is 1.0 and the cut 0.0, and no pair is subscribed. Otherwise both
        /// values are set to NaN until the feeds answer.
        /// </summary>
        void RefreshExchangeRates() {
            var currencyPairs = new HashSet<CurrencyPair>();
            var cutRequests = new HashSet<ExchangeRateCutRequest>();

            if(InstrumentCurrencyCode == AccountBaseCurrencyCode) {
                CurrentExchangeRateInstrumentToAccountRaw = 1.0;
                CurrentExchangeRateInstrumentToAccountCutPercent = 0.0;
            } else {
                CurrentExchangeRateInstrumentToAccountRaw = double.NaN;
                CurrentExchangeRateInstrumentToAccountCutPercent = double.NaN;
                var instrumentToAccountConversion = new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode);
                // The pair is added only when its text form is non-empty.
                if(!string.IsNullOrEmpty(instrumentToAccountConversion.ToString())) {
                    currencyPairs.Add(instrumentToAccountConversion);
                }

                // A cut is requested only when the account has a currency cut profile and an
                // instrument is loaded; the contract type is derived from the instrument type.
                if(_tradeLogic.AccountObject.CurrencyCutProfileId != 0 && _tradeLogic.Instrument != null) {
                    cutRequests.Add(new ExchangeRateCutRequest {
                        CurrencyPair = instrumentToAccountConversion,
                        CurrencyCutProfileId = _tradeLogic.AccountObject.CurrencyCutProfileId,
                        ContractTypeOfPosition = InstrumentData.GetContractType(_tradeLogic.Instrument.Type)
                    });

                    _exchangeRateCutPercentageManager.RequestExchangeRateCutPercentages(cutRequests);
                }
            }

            // Called on every instrument or account change. The subscription set is empty when the
            // currencies match.
            _exchangeRateManager.SubscribeList(ExchangeRateManager_PriceChanged, currencyPairs);
        }

        /// <summary>
        /// Picks the instrument currency from the first available source: the loaded instrument,
        /// then the first related position of a net position (the earliest by execution time), then
        /// the single position. It returns null if none of these exists.
        /// </summary>
        string InstrumentCurrencyCode {
            get {
                if(_tradeLogic.Instrument != null) {
                    return _tradeLogic.Instrument.Currency;
                }
                if(Parameters.IsNetPositionIdValid && _netPositionData.IsValid && _netPositionData.RelatedPositions != null) {
                    return _netPositionData.RelatedPositions[0].CurrencyCode;
                }
                if(Parameters.IsPositionIdValid && _positionData.IsValid) {
                    return _positionData.PositionInfo.CurrencyCode;
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the account object without a null check, so it depends on the trade logic and its
        /// account object being available.
        /// </summary>
        string AccountBaseCurrencyCode {
            get {
                return _tradeLogic.AccountObject.BaseCurrency;
            }
        }

        /// <summary>
        /// The cost link is usable only with a valid instrument, an account, and the trading
        /// conditions module available in the shell, because Cost_LinkClicked launches that module.
        /// </summary>
        void UpdateCostLabels() {
            labelCostOrder.Enabled = labelCost.Enabled = _tradeLogic != null
                && _tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid
                && !string.IsNullOrEmpty(_tradeLogic.Account)
                && Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true) != null;
        }

        /// <summary>
        /// Keeps _netOrders in line with alerts. It is cleared when there is no usable instrument
        /// or account, and a non-matching alert or an instrument without order support also gives
        /// null.
        /// </summary>
        void NetOrderAlerterOnSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> eventArgs) {
            if(_tradeLogic == null || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid || _tradeLogic.Account == null) {
                _netOrders = null;
                PopulateToCover();
                return;
            }

            NetOrders netOrders;

            if(NetOrdersAlerter.NetOrdersMatches(eventArgs.Data, _tradeLogic.Instrument, null, _tradeLogic.Account) && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType)) {
                netOrders = eventArgs.Data.NetOrders;
            } else {
                netOrders = null;
            }

            // The change flag is computed before the old totals are overwritten, and only when
            // both old and new totals exist.
            _netOrdersChanged = _netOrders != null && netOrders != null && (_netOrders.Long != netOrders.Long || _netOrders.Short != netOrders.Short);
            _netOrders = netOrders;

            // The current net data is passed as the previous value, so only the net orders flag
            // can trigger a notice from here.
            UpdateTradeSummary(_tradeLogic.Instrument, _netPositionData);
            PopulateToCover();
            CheckRelatedOrdersWhenClosingPositions();
        }

        /// <summary>
        /// Computes the amount to cover as the net orders' ToCover plus the net position amount
        /// held by the selector, for example 3 plus 10 gives 13. With no net orders the value is
        /// NaN. Both amount boxes receive the same value.
        /// </summary>
        void PopulateToCover() {
            double toCoverAmount;

            if(_netOrders == null || amountSelector.NetPositionAmount == double.NaN) {
                toCoverAmount = double.NaN;
            } else {
                toCoverAmount = _netOrders.ToCover + amountSelector.NetPositionAmount;
            }

            amountSelectorOrder.ToCoverAmount = amountSelector.ToCoverAmount = toCoverAmount;
        }

        void NetOrderAlerterOnUserError(object sender, ErrorMessageEventArgs e) {
            ShellShowMessage(e.Message, UserMessageType.Error);
        }

        /// <summary>
        /// Handles a positions refresh. For a net position it recomputes the related orders,
        /// reserved positions and related positions, and reselects only when something changed. For
        /// a single position it selects the position at first load and revalidates it after that.
        /// </summary>
        void PositionsAndOrdersCache_PositionsListUpdated(object sender, CacheUpdatedEventArgs e) {
            if(Parameters.IsNetPositionIdValid && _netPositionData.IsValid) {
                int gatewayErrorCode;
                // Lists positions for the net position's account, symbol and type; only entries
                // with the same net position id are considered below.
                PositionInfoList positionInfoList = _positionsAndOrdersCache.GetPositionInfoList(_netPositionData.Account, _netPositionData.Instrument.Symbol, _netPositionData.Instrument.Type, out gatewayErrorCode);
                var containsRelatedOrders = false;
                var containsReservedPositions = false;
                foreach(PositionInfo info in positionInfoList) {
                    if(info.NetPositionId == _netPositionData.NetPositionId) {
                        // A related order is any positive first or second related order id; a
                        // reserved position is any positive trade maker id.
                        containsRelatedOrders = containsRelatedOrders || info.RelatedOrderId > 0 || info.SecondRelatedOrderId > 0;
                        containsReservedPositions = containsReservedPositions || info.TradeMakerId > 0;
                    }
                }

                // Related positions are sorted by execution time, which makes the first entry the
                // earliest; InstrumentCurrencyCode reads that first entry.
                var relatedPositions = new PositionInfoList(positionInfoList.Where(p => p.NetPositionId == _netPositionData.NetPositionId).OrderBy(p => p.ExecutionTime), true);

                // Reselecting only on real change avoids reloading the ticket, and any user edits
                // to it, on every cache update.
                bool aleardyHasSamePositions = (_netPositionData.ContainsRelatedOrders == containsRelatedOrders) && (_netPositionData.ContainsReservedPositions == containsReservedPositions) && Algorithms.AreEquivalent(_netPositionData.RelatedPositions, relatedPositions);
                if(!aleardyHasSamePositions) {
                    _netPositionData.ContainsRelatedOrders = containsRelatedOrders;
                    _netPositionData.ContainsReservedPositions = containsReservedPositions;
                    _netPositionData.RelatedPositions = relatedPositions;
                    SelectNetPosition(_netPositionData.NetPositionId, _netPositionData.Account);
                    UpdateUIData();
                }
            } else if(Parameters.IsPositionIdValid) {
                // Need to repopulate position
                if(_positionData.PositionId == 0) {
                    if(Parameters.IsPositionIdValid) {
                        SelectPosition(Parameters.PositionId, Parameters.IsAccountValid ? Parameters.Account : "", Parameters.IsClientIdValid ? Parameters.ClientId : ServerConnection.ClientId);
                    }
                } else {
                    string message;
                    // Later refreshes only revalidate by account. A position that has disappeared
                    // or closed resets the ticket and shows the reason.
                    if(!FindAndValidatePosition(_positionData.PositionId, _positionData.Account, -1, out message)) {
                        Reset(true);
                        ShellShowMessage(message, UserMessageType.Error);
                        UpdateUIData();
                        UpdateUIState();
                    }
                }

                CheckRelatedOrdersWhenClosingPositions();
            }

            // Ends the wait cursor set in ModuleInitialize.
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Second step of net position loading: select the net position, then refresh the account's
        /// positions so that PositionsListUpdated can fill in the related positions and flags.
        /// </summary>
        void PositionsAndOrdersCache_NetPositionsListUpdated(object sender, CacheUpdatedEventArgs e) {
            if(Parameters.IsNetPositionIdValid) {
                SelectNetPosition(Parameters.NetPositionId, Parameters.Account);
                if(_netPositionData.IsValid) {
                    // A new list request is made only when the net position was found; otherwise
                    // the error from SelectNetPosition stands.
                    var result = _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account, PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { AccountId = Parameters.Account });
                    switch(result) {
                    case CacheResult.Undefined:
                    case CacheResult.Failed:
                    case CacheResult.NotConnected:
                        ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, UserMessageType.Error);
                        ClientStation.Log.Warn("CfdClosePosition: Unable to refresh position list. Cache result = " + result);
                        break;
                    }
                }
            } else {
                // Reached when this callback runs without a valid net position id in the
                // parameters; the ticket is reset and reported as unknown.
                string message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, Parameters.NetPositionId);
                Reset(true);
                ShellShowMessage(message, UserMessageType.Error);
                UpdateUIData();
                UpdateUIState();
            }

            Cursor = Cursors.Default;
        }

        #endregion Netting

        #region Events

        void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(e.PropertyName) {
            case TradeLogic.PropertyNameTradeMode:
                // The default buttons, price texts and size depend on the tab.
                UpdateParentFormButtons();
                UpdateUIData();
                UpdatePreferredSize();
                break;
            case TradeLogic.PropertyNameInstrument:
                // A new instrument re-enables the one-time check made on the first usable price.
                _isFirstPriceUpdate = true;
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogic.Instrument);
                _netOrderAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);
                RefreshExchangeRates();
                break;
            case TradeLogic.PropertyNameAccount:
                _netOrderAlerter.SetSingleSubscription(_tradeLogic.GetInstrumentContract(), _tradeLogic.Account);
                RefreshExchangeRates();
                break;
            // Mirrors the trade-logic amount into both amount boxes and re-chooses between the
            // reduce and square wording.
            case TradeLogic.PropertyNameAmount:
                amountSelectorOrder.Amount = amountSelector.Amount = _tradeLogic.Amount;
                UpdateActionButtonText();
                break;
            case TradeLogic.PropertyNameNetPosition:
                // Without a net position, the amount boxes receive NaN.
                amountSelectorOrder.NetPositionAmount = amountSelector.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
                PopulateToCover();
                break;
            }
        }

        /// <summary>
        /// The action text is left unchanged while a request is pending; the first-price check in
        /// UpdateTradeMode runs on every data update until it fires.
        /// </summary>
        void TradeLogic_TradeDataUpdated(object sender, EventArgs e) {
            if(!_tradeLogic.IsTradePending) {
                UpdateActionButtonText();
            }

            UpdateUIData();
            UpdateTradeMode();
        }

        /// <summary>
        /// State changes refresh enabling and texts. While a request is pending, the action text
        /// and the first-price check are both deferred.
        /// </summary>
        void TradeLogic_TradeStateUpdated(object sender, EventArgs e) {
            UpdateUIState();
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
            if(!_tradeLogic.IsTradePending) {
                UpdateActionButtonText();
                UpdateTradeMode();
            }
        }

        /// <summary>
        /// An order placed through the ticket closes the dialog like a trade; its order id is
        /// excluded from the cancellation list built afterwards.
        /// </summary>
        void TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e) {
            ClosingTradeCompleted(e.Account, e.OrderId);
        }

        void TradeObject_TradeExecuted(object sender, TradeExecutedEventArgs e) {
            ClosingTradeCompleted(e.Account);
        }

        /// <summary>
        /// Finishes a close. It notifies the shell, launches a cancel-orders module for the
        /// alerter's remaining orders when the active tab's checkbox is ticked, then closes this
        /// module. An excluded id of -1 excludes nothing.
        /// </summary>
        void ClosingTradeCompleted(string accountId, int excluedOrderId = -1) {
            Cursor = Cursors.Default;
            if(Parameters.IsPositionIdsValid) {
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.TradeCompleted, Parameters.PositionId));
            }

            // The checkbox is read from the active tab; the two boxes are kept in step by their
            // click handlers.
            if((_tradeLogic.TradeMode == TradeMode.Advanced && checkCancelOrdersAfterTrade.Checked)
                || (_tradeLogic.TradeMode == TradeMode.Orders && checkCancelOrdersAfterTradeOrder.Checked)) {
                var moduleParameters = new ModuleParameters { Account = accountId };
                foreach(var orderInfo in _netOrderAlerter.Orders) {
                    if(orderInfo.OrderId != excluedOrderId) {
                        moduleParameters.OrderIds.Add(orderInfo.OrderId);
                    }
                }

                // The cancellation module is launched visible, so the user sees and confirms it
                // before any order is cancelled.
                Shell.LaunchModule("Trade.All.CancelOrders", moduleParameters, LaunchState.Visible, ModuleStatistics, null);
            }

            // Closes the module in every case, whether or not cancellation was launched.
            ShellKillMe();
        }

        void TradeLogic_UserMessage(object sender, MessageEventArgs e) {
            ShowUserMessage(e);
        }

        void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e) {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e) {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }

        /// <summary>
        /// Traces every update, but stores and redraws only when the pair is instrument to account
        /// currency, an account currency exists, and the mid rate actually changed.
        /// </summary>
        void ExchangeRateManager_PriceChanged(object sender, ExchangeRateUpdateEventArgs args) {
            ClientStation.Log.TraceFormat("Exchange rate feed update for {0}/{1}: {2}", args.CurrencyPair.FromCurrency, args.CurrencyPair.ToCurrency, args.Mid);

            if(args.CurrencyPair.FromCurrency == InstrumentCurrencyCode && args.CurrencyPair.ToCurrency == AccountBaseCurrencyCode
               && !string.IsNullOrEmpty(AccountBaseCurrencyCode) && CurrentExchangeRateInstrumentToAccountRaw != args.Mid) {
                CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
                UpdateUIData();
            }
        }

        /// <summary>
        /// Accepts a cut only when pair, cut profile and contract type all match the current
        /// request and the fraction differs from the stored one. The feed value is a percentage and
        /// is divided by 100.
        /// </summary>
        void ExchangeRateCutPercentageManager_CutPercentageChanged(object sender, ExchangeRateCutPercentageUpdateEventArgs args) {
            if(args.CutRequest.CurrencyPair == new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode) &&
               _tradeLogic.AccountObject.CurrencyCutProfileId != 0 &&
               args.CutRequest.CurrencyCutProfileId == _tradeLogic.AccountObject.CurrencyCutProfileId &&
               _tradeLogic.Instrument != null &&
               string.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(_tradeLogic.Instrument.Type)) == 0 &&
               CurrentExchangeRateInstrumentToAccountCutPercent != args.CutPercentage / 100.0) {
                CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100.0;
                UpdateUIData();
            }
        }

        /// <summary>
        /// Hides any shell message first so that messages produced by the request are not confused
        /// with older ones.
        /// </summary>
        void buttonOK_Click(object sender, EventArgs e) {
            ShellHideMessage(false);
            _tradeLogic.RequestQuickTrade(_tradeLogic.BuySell);
        }

        void buttonOKOrder_Click(object sender, EventArgs e) {
            ShellHideMessage(false);
            _tradeLogic.RequestPlaceOrder();
        }

        void buttonCancel_Click(object sender, EventArgs e) {
            ShellKillMe();
        }

        /// <summary>
        /// One link serves four commands, tried in priority order: cancel a pending quote, request
        /// a quote, cancel quick trade enabling, enable quick trade.
        /// </summary>
        void priceBidAsk_LinkLabelClicked(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic.CanCancelQuoteRequest) {
                _tradeLogic.CancelQuoteRequest();
            } else if(_tradeLogic.CanRequestQuote) {
                _tradeLogic.RequestQuote();
            } else if(_tradeLogic.CanCancelEnableQuickTrade) {
                _tradeLogic.CancelEnableQuickTrade();
            } else if(_tradeLogic.CanEnableQuickTrade) {
                _tradeLogic.EnableQuickTrade();
            }
        }

        /// <summary>
        /// The cancel button only withdraws: a pending quote request first, otherwise quick trade
        /// enabling.
        /// </summary>
        void priceBidAsk_CancelButtonClicked(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic.CanCancelQuoteRequest) {
                _tradeLogic.CancelQuoteRequest();
            } else if(_tradeLogic.CanCancelEnableQuickTrade) {
                _tradeLogic.CancelEnableQuickTrade();
            }
        }

        void priceBidAskOrder_LinkLabelClicked(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic.CanCancelEnableOrder) {
                _tradeLogic.CancelEnableOrder();
            } else if(_tradeLogic.CanEnableOrder) {
                _tradeLogic.EnableOrder();
            }
        }

        void priceBidAskOrder_CancelButtonClicked(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic.CanCancelEnableOrder) {
                _tradeLogic.CancelEnableOrder();
            }
        }

        /// <summary>
        /// Clicking a price with a valid instrument asks the shell to make sure trading is enabled.
        /// </summary>
        void Price_PriceControlClicked(object sender, EventArgs e) {
            if(_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid) {
                UIHelper.EnsureTradingEnabled(Shell);
            }
        }

        void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e) {
            ShellHideMessage(false);
            // Any user edit stops the timer, so its tick no longer switches the ticket back to
            // Advanced.
            if(timer.Enabled) {
                timer.Enabled = false;
            }

            if(_tradeLogic != null) {
                try {
                    // The user-interaction flag is passed on, since the trade logic tracks whether
                    // the order type was set by the user; selection defaults check that before
                    // choosing Market.
                    _tradeLogic.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                } catch(ArgumentException ex) {
                    ShellShowMessage(ex.Message, UserMessageType.Error);
                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogic.OrderType;
                    orderTypeSelector.EndUpdate();
                }
            }
        }

        void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic != null) {
                if(timer.Enabled) {
                    timer.Enabled = false;
                }

                try {
                    _tradeLogic.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
                } catch(ArgumentException ex) {
                    // A rejected duration is reported as a warning and the selector is repopulated
                    // from the trade logic.
                    ShellShowMessage(ex.Message, UserMessageType.Warning);
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
                }
            }
        }

        void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic != null) {
                if(timer.Enabled) {
                    timer.Enabled = false;
                }

                try {
                    // A rejected price puts the trade logic's current price back into the control
                    // before reporting the error.
                    _tradeLogic.OrderPrice = priceUpDownOrderPrice.Price;
                } catch(ArgumentException ex) {
                    priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
                    ShellShowMessage(ex.Message, UserMessageType.Error);
                }
            }
        }

        /// <summary>
        /// When enabled, this fires after the 60000 millisecond interval set in
        /// InitializeComponent. It moves an order ticket back to Advanced mode and stops the timer,
        /// so it fires at most once per enabling.
        /// </summary>
        void timer_Tick(object sender, EventArgs e) {
            if(_tradeLogic.TradeMode == TradeMode.Orders) {
                _tradeLogic.TradeMode = TradeMode.Advanced;
            }
            timer.Enabled = false;
        }

        /// <summary>
        /// Keeps both tabs' information panels collapsed or expanded together; a collapsed panel's
        /// details drop out of the tab order.
        /// </summary>
        void panelInfo_CollapsedChanged(object sender, EventArgs e) {
            infoDetails.TabStop = !panelInfo.Collapsed;
            panelInfoOrder.Collapsed = panelInfo.Collapsed;
            UpdatePreferredSize();
        }

        void panelInfoOrder_CollapsedChanged(object sender, EventArgs e) {
            infoDetailsOrder.TabStop = !panelInfoOrder.Collapsed;
            panelInfo.Collapsed = panelInfoOrder.Collapsed;
            UpdatePreferredSize();
        }

        /// <summary>
        /// The panel height is its minimum (header) height plus, when expanded, the details height
        /// and margins, for example 20 + 80 + 6 = 106. A collapsed panel uses the minimum alone.
        /// </summary>
        void infoDetails_SizeChanged(object sender, EventArgs e) {
            int height = panelInfo.MinimumHeight;
            if(!panelInfo.Collapsed) {
                height += infoDetails.GetHeight();
                height += infoDetails.Margin.Vertical;
            }
            panelInfo.Height = height;
            UpdatePreferredSize();
        }

        void infoDetailsOrder_SizeChanged(object sender, EventArgs e) {
            int height = panelInfoOrder.MinimumHeight;
            if(!panelInfoOrder.Collapsed) {
                height += infoDetailsOrder.GetHeight();
                height += infoDetailsOrder.Margin.Vertical;
            }
            panelInfoOrder.Height = height;
            UpdatePreferredSize();
        }

        void amountSelector_AmountSelected(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(timer.Enabled) {
                timer.Enabled = false;
            }

            if(_tradeLogic != null) {
                try {
                    // A rejected amount is reported and the box is set back to the trade logic's
                    // value. The matching order tab handler works the same way but does not touch
                    // the timer.
                    _tradeLogic.Amount = amountSelector.Amount;
                } catch(ArgumentException ex) {
                    ShellShowMessage(ex.Message, UserMessageType.Error);
                    amountSelector.Amount = _tradeLogic.Amount;
                }
            }
        }

        void amountSelectorOrder_AmountSelected(object sender, EventArgs e) {
            ShellHideMessage(false);
            if(_tradeLogic != null) {
                try {
                    _tradeLogic.Amount = amountSelectorOrder.Amount;
                } catch(ArgumentException ex) {
                    ShellShowMessage(ex.Message, UserMessageType.Error);
                    amountSelectorOrder.Amount = _tradeLogic.Amount;
                }
            }
        }

        /// <summary>
        /// Tab 0 is Advanced and tab 1 is Orders; the resulting TradeMode change updates the
        /// buttons, data and size in TradeLogic_PropertyChanged.
        /// </summary>
        void tabControlTradeType_SelectedIndexChanged(object sender, EventArgs e) {
            switch(tabControlTradeType.SelectedIndex) {
            case 0:
                _tradeLogic.TradeMode = TradeMode.Advanced;
                break;
            case 1:
                _tradeLogic.TradeMode = TradeMode.Orders;
                break;
            }
        }

        /// <summary>
        /// The two cancel-orders boxes mirror each other, so ClosingTradeCompleted reads the same
        /// choice from either tab.
        /// </summary>
        void checkCancelOrdersAfterTrade_Click(object sender, EventArgs e) {
            checkCancelOrdersAfterTradeOrder.Checked = checkCancelOrdersAfterTrade.Checked;
        }

        void checkCancelOrdersAfterTradeOrder_Click(object sender, EventArgs e) {
            checkCancelOrdersAfterTrade.Checked = checkCancelOrdersAfterTradeOrder.Checked;
        }

        /// <summary>
        /// Forwards each slippage setting to the trade logic by property name; other names are
        /// ignored.
        /// </summary>
        void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(e.PropertyName) {
            case "UseMaxSlippage":
                _tradeLogic.UseMaxSlippage = maxSlippage.UseMaxSlippage;
                break;
            case "MaxSlippageFormat":
                _tradeLogic.MaxSlippageFormat = maxSlippage.MaxSlippageFormat;
                break;
            case "MaxSlippageValue":
                _tradeLogic.MaxSlippageValue = maxSlippage.MaxSlippageValue;
                break;
            }
        }

        /// <summary>
        /// Opens the trading conditions report as a modal dialog near this module, for the current
        /// account (empty when there is none) and the instrument when one is loaded.
        /// </summary>
        void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            var parameters = new ModuleParameters { Account = _tradeLogic.Account ?? string.Empty };
            if(_tradeLogic.Instrument != null) {
                parameters.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.Modal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        #endregion Events

        #region Otherstuff

        /// <summary>
        /// Required designer variable.
        /// </summary>
        IContainer components;

        /// <summary>
        /// Ties control back colours to theme colour types, so the summary, estimate and cost boxes
        /// follow the theme instead of a fixed white.
        /// </summary>
        ColorProvider colorProvider;
        Panel panelTop;
        /// <summary>
        /// Read-only summary written by UpdateTradeSummary. Its previous non-empty text is what
        /// detects a changed summary.
        /// </summary>
        TextBox textBoxPositionSummary;
        /// <summary>
        /// Shows the trade logic's validation errors at the controls mapped in
        /// InitializeValidationMappings.
        /// </summary>
        ValidationProvider validationProvider;

        /// <summary>
        /// Initializes the component.
        /// </summary>
        void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CfdClosePosition));
            colorProvider = new ColorProvider(components);
            textBoxPositionSummary = new TextBox();
            tabControlTradeType = new TabControl();
            tabPageTrade = new TabPage();
            panelInfo = new CollapsiblePanel();
            infoDetails = new InformationDetailsControl();
            panelButtons = new Panel();
            buttonOK = new Button();
            buttonCancel = new Button();
            panelCancelOrders = new Panel();
            checkCancelOrdersAfterTrade = new CheckBox();
            panelMaxSlippage = new Panel();
            maxSlippage = new MaxSlippageSelector();
            panelMain = new Panel();
            priceBidAsk = new PriceControl();
            panelAmount = new Panel();
            labelAmount = new Label();
            amountSelector = new AmountSelector();
            panelProfitLoss = new Panel();
            textBoxEstProfitLoss = new TextBox();
            labelEstProfit = new Label();
            panelCost = new Panel();
            labelCost = new LinkLabel();
            textBoxCost = new TextBox();
            tabPageOrder = new TabPage();
            panelInfoOrder = new CollapsiblePanel();
            infoDetailsOrder = new InformationDetailsControl();
            panelButtonsOrder = new Panel();
            buttonOKOrder = new Button();
            buttonCancelOrder = new Button();
            panelCancelOrdersOrder = new Panel();
            checkCancelOrdersAfterTradeOrder = new CheckBox();
            panelMainOrder = new Panel();
            priceBidAskOrder = new PriceControl();
            panelOrderInput = new Panel();
            orderTypeSelector = new OrderTypeSelector();
            orderDurationSelector = new OrderDurationSelector();
            labelOrderPrice = new Label();
            labelOrderType = new Label();
            labelOrderDuration = new Label();
            priceUpDownOrderPrice = new PriceUpDown();
            panelAmountOrder = new Panel();
            labelAmountOrder = new Label();
            amountSelectorOrder = new AmountSelector();
            panelProfitLossOrder = new Panel();
            textBoxEstProfitLossOrder = new TextBox();
            labelEstProfitOrder = new Label();
            panelCostOrder = new Panel();
            labelCostOrder = new LinkLabel();
            textBoxCostOrder = new TextBox();
            panelTop = new Panel();
            validationProvider = new ValidationProvider(components);
            timer = new Timer(components);
            tabControlTradeType.SuspendLayout();
            tabPageTrade.SuspendLayout();
            panelInfo.SuspendLayout();
            panelButtons.SuspendLayout();
            panelCancelOrders.SuspendLayout();
            panelMaxSlippage.SuspendLayout();
            panelMain.SuspendLayout();
            panelAmount.SuspendLayout();
            panelProfitLoss.SuspendLayout();
            panelCost.SuspendLayout();
            tabPageOrder.SuspendLayout();
            panelInfoOrder.SuspendLayout();
            panelButtonsOrder.SuspendLayout();
            panelCancelOrdersOrder.SuspendLayout();
            panelMainOrder.SuspendLayout();
            panelOrderInput.SuspendLayout();
            panelAmountOrder.SuspendLayout();
            panelProfitLossOrder.SuspendLayout();
            panelCostOrder.SuspendLayout();
            panelTop.SuspendLayout();
            ((ISupportInitialize)validationProvider).BeginInit();
            SuspendLayout();
            //
            // textBoxPositionSummary
            //
            resources.ApplyResources(textBoxPositionSummary, "textBoxPositionSummary");
            textBoxPositionSummary.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxPositionSummary, ColorType.WindowColor);
            textBoxPositionSummary.BorderStyle = BorderStyle.FixedSingle;
            textBoxPositionSummary.Name = "textBoxPositionSummary";
            textBoxPositionSummary.ReadOnly = true;
            textBoxPositionSummary.TabStop = false;
            //
            // tabControlTradeType
            //
            colorProvider.SetBackColorType(tabControlTradeType, ColorType.FormColor);
            tabControlTradeType.Controls.Add(tabPageTrade);
            tabControlTradeType.Controls.Add(tabPageOrder);
            resources.ApplyResources(tabControlTradeType, "tabControlTradeType");
            tabControlTradeType.Name = "tabControlTradeType";
            tabControlTradeType.SelectedIndex = 0;
            tabControlTradeType.SelectedIndexChanged += tabControlTradeType_SelectedIndexChanged;
            //
            // tabPageTrade
            //
            tabPageTrade.BackColor = SystemColors.Window;
            tabPageTrade.Controls.Add(panelInfo);
            tabPageTrade.Controls.Add(panelButtons);
            tabPageTrade.Controls.Add(panelCancelOrders);
            tabPageTrade.Controls.Add(panelMaxSlippage);
            tabPageTrade.Controls.Add(panelMain);
            tabPageTrade.Controls.Add(panelAmount);
            tabPageTrade.Controls.Add(panelProfitLoss);
            tabPageTrade.Controls.Add(panelCost);
            resources.ApplyResources(tabPageTrade, "tabPageTrade");
            tabPageTrade.Name = "tabPageTrade";
            //
            // panelInfo
            //
            panelInfo.Controls.Add(infoDetails);
            resources.ApplyResources(panelInfo, "panelInfo");
            panelInfo.HeaderStyle = PanelHeaderStyle.Flat;
            panelInfo.Name = "panelInfo";
            panelInfo.CollapsedChanged += panelInfo_CollapsedChanged;
            //
            // infoDetails
            //
            resources.ApplyResources(infoDetails, "infoDetails");
            infoDetails.BackColor = SystemColors.Window;
            infoDetails.Name = "infoDetails";
            infoDetails.SizeChanged += infoDetails_SizeChanged;
            //
            // panelButtons
            //
            panelButtons.Controls.Add(buttonCancel);
            panelButtons.Controls.Add(buttonOK);
            resources.ApplyResources(panelButtons, "panelButtons");
            panelButtons.Name = "panelButtons";
            //
            // buttonOK
            //
            resources.ApplyResources(buttonOK, "buttonOK");
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Name = "buttonOK";
            buttonOK.Click += buttonOK_Click;
            //
            // buttonCancel
            //
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Click += buttonCancel_Click;
            //
            // panelCancelOrders
            //
            panelCancelOrders.Controls.Add(checkCancelOrdersAfterTrade);
            resources.ApplyResources(panelCancelOrders, "panelCancelOrders");
            panelCancelOrders.Name = "panelCancelOrders";
            //
            // checkCancelOrdersAfterTrade
            //
            resources.ApplyResources(checkCancelOrdersAfterTrade, "checkCancelOrdersAfterTrade");
            checkCancelOrdersAfterTrade.Name = "checkCancelOrdersAfterTrade";
            checkCancelOrdersAfterTrade.UseVisualStyleBackColor = true;
            checkCancelOrdersAfterTrade.Click += checkCancelOrdersAfterTrade_Click;
            //
            // panelMaxSlippage
            //
            panelMaxSlippage.Controls.Add(maxSlippage);
            resources.ApplyResources(panelMaxSlippage, "panelMaxSlippage");
            panelMaxSlippage.Name = "panelMaxSlippage";
            //
            // maxSlippage
            //
            resources.ApplyResources(maxSlippage, "maxSlippage");
            maxSlippage.BackColor = Color.Transparent;
            maxSlippage.MaxSlippageFormatWidth = 58;
            maxSlippage.Name = "maxSlippage";
            maxSlippage.PropertyChanged += maxSlippage_PropertyChanged;
            //
            // panelMain
            //
            panelMain.Controls.Add(priceBidAsk);
            resources.ApplyResources(panelMain, "panelMain");
            panelMain.Name = "panelMain";
            //
            // priceBidAsk
            //
            priceBidAsk.AlignPriceToButtonBounds = true;
            priceBidAsk.BackColor = Color.Transparent;
            priceBidAsk.DisplayDecimals = 5;
            resources.ApplyResources(priceBidAsk, "priceBidAsk");
            priceBidAsk.ImageIndexDown = 0;
            priceBidAsk.ImageIndexUp = 0;
            priceBidAsk.InfoTextAlignment = ContentAlignment.TopRight;
            priceBidAsk.Name = "priceBidAsk";
            priceBidAsk.PriceAlignment = ContentAlignment.MiddleCenter;
            priceBidAsk.PriceBackColor = SystemColors.Window;
            priceBidAsk.PriceButtonTextAlignment = ContentAlignment.BottomLeft;
            priceBidAsk.PriceFont = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            priceBidAsk.ReserveLinkLabelSpace = false;
            priceBidAsk.ShowPriceMovementInButton = true;
            priceBidAsk.ToolTipProvider = ModuleToolTip;
            priceBidAsk.LinkLabelClicked += priceBidAsk_LinkLabelClicked;
            priceBidAsk.CancelButtonClicked += priceBidAsk_CancelButtonClicked;
            priceBidAsk.PriceControlClicked += Price_PriceControlClicked;
            //
            // panelAmount
            //
            panelAmount.Controls.Add(amountSelector);
            panelAmount.Controls.Add(labelAmount);
            resources.ApplyResources(panelAmount, "panelAmount");
            panelAmount.Name = "panelAmount";
            //
            // labelAmount
            //
            resources.ApplyResources(labelAmount, "labelAmount");
            labelAmount.Name = "labelAmount";
            //
            // amountSelector
            //
            resources.ApplyResources(amountSelector, "amountSelector");
            amountSelector.Increment = 1;
            amountSelector.Name = "amountSelector";
            amountSelector.AmountSelected += amountSelector_AmountSelected;
            //
            // panelProfitLoss
            //
            panelProfitLoss.Controls.Add(textBoxEstProfitLoss);
            panelProfitLoss.Controls.Add(labelEstProfit);
            resources.ApplyResources(panelProfitLoss, "panelProfitLoss");
            panelProfitLoss.Name = "panelProfitLoss";
            //
            // textBoxEstProfitLoss
            //
            textBoxEstProfitLoss.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxEstProfitLoss, ColorType.WindowColor);
            textBoxEstProfitLoss.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxEstProfitLoss, "textBoxEstProfitLoss");
            textBoxEstProfitLoss.Name = "textBoxEstProfitLoss";
            textBoxEstProfitLoss.ReadOnly = true;
            textBoxEstProfitLoss.TabStop = false;
            //
            // labelEstProfit
            //
            resources.ApplyResources(labelEstProfit, "labelEstProfit");
            labelEstProfit.Name = "labelEstProfit";
            //
            // panelCost
            //
            panelCost.Controls.Add(textBoxCost);
            panelCost.Controls.Add(labelCost);
            resources.ApplyResources(panelCost, "panelCost");
            panelCost.Name = "panelCost";
            //
            // labelCost
            //
            resources.ApplyResources(labelCost, "labelCost");
            labelCost.Name = "labelCost";
            labelCost.LinkClicked += Cost_LinkClicked;
            //
            // textBoxCost
            //
            textBoxCost.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxCost, ColorType.WindowColor);
            textBoxCost.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxCost, "textBoxCost");
            textBoxCost.Name = "textBoxCost";
            textBoxCost.ReadOnly = true;
            textBoxCost.TabStop = false;
            //
            // tabPageOrder
            //
            tabPageOrder.BackColor = SystemColors.Window;
            tabPageOrder.Controls.Add(panelInfoOrder);
            tabPageOrder.Controls.Add(panelButtonsOrder);
            tabPageOrder.Controls.Add(panelCancelOrdersOrder);
            tabPageOrder.Controls.Add(panelMainOrder);
            tabPageOrder.Controls.Add(panelOrderInput);
            tabPageOrder.Controls.Add(panelAmountOrder);
            tabPageOrder.Controls.Add(panelProfitLossOrder);
            tabPageOrder.Controls.Add(panelCostOrder);
            resources.ApplyResources(tabPageOrder, "tabPageOrder");
            tabPageOrder.Name = "tabPageOrder";
            //
            // panelInfoOrder
            //
            panelInfoOrder.Controls.Add(infoDetailsOrder);
            resources.ApplyResources(panelInfoOrder, "panelInfoOrder");
            panelInfoOrder.HeaderStyle = PanelHeaderStyle.Flat;
            panelInfoOrder.Name = "panelInfoOrder";
            panelInfoOrder.CollapsedChanged += panelInfoOrder_CollapsedChanged;
            //
            // infoDetailsOrder
            //
            resources.ApplyResources(infoDetailsOrder, "infoDetailsOrder");
            infoDetailsOrder.BackColor = SystemColors.Window;
            infoDetailsOrder.Name = "infoDetailsOrder";
            infoDetailsOrder.SizeChanged += infoDetailsOrder_SizeChanged;
            //
            // panelButtonsOrder
            //
            panelButtonsOrder.Controls.Add(buttonCancelOrder);
            panelButtonsOrder.Controls.Add(buttonOKOrder);
            resources.ApplyResources(panelButtonsOrder, "panelButtonsOrder");
            panelButtonsOrder.Name = "panelButtonsOrder";
            //
            // buttonOKOrder
            //
            resources.ApplyResources(buttonOKOrder, "buttonOKOrder");
            buttonOKOrder.DialogResult = DialogResult.OK;
            buttonOKOrder.Name = "buttonOKOrder";
            buttonOKOrder.Click += buttonOKOrder_Click;
            //
            // buttonCancelOrder
            //
            resources.ApplyResources(buttonCancelOrder, "buttonCancelOrder");
            buttonCancelOrder.DialogResult = DialogResult.Cancel;
            buttonCancelOrder.Name = "buttonCancelOrder";
            buttonCancelOrder.Click += buttonCancel_Click;
            //
            // panelCancelOrdersOrder
            //
            panelCancelOrdersOrder.Controls.Add(checkCancelOrdersAfterTradeOrder);
            resources.ApplyResources(panelCancelOrdersOrder, "panelCancelOrdersOrder");
            panelCancelOrdersOrder.Name = "panelCancelOrdersOrder";
            //
            // checkCancelOrdersAfterTradeOrder
            //
            resources.ApplyResources(checkCancelOrdersAfterTradeOrder, "checkCancelOrdersAfterTradeOrder");
            checkCancelOrdersAfterTradeOrder.Name = "checkCancelOrdersAfterTradeOrder";
            checkCancelOrdersAfterTradeOrder.UseVisualStyleBackColor = true;
            checkCancelOrdersAfterTradeOrder.Click += checkCancelOrdersAfterTradeOrder_Click;
            //
            // panelMainOrder
            //
            panelMainOrder.Controls.Add(priceBidAskOrder);
            resources.ApplyResources(panelMainOrder, "panelMainOrder");
            panelMainOrder.Name = "panelMainOrder";
            //
            // priceBidAskOrder
            //
            priceBidAskOrder.AlignPriceToButtonBounds = true;
            priceBidAskOrder.BackColor = Color.Transparent;
            priceBidAskOrder.DisplayDecimals = 5;
            resources.ApplyResources(priceBidAskOrder, "priceBidAskOrder");
            priceBidAskOrder.ImageIndexDown = 0;
            priceBidAskOrder.ImageIndexUp = 0;
            priceBidAskOrder.InfoTextAlignment = ContentAlignment.TopRight;
            priceBidAskOrder.Name = "priceBidAskOrder";
            priceBidAskOrder.PriceAlignment = ContentAlignment.MiddleCenter;
            priceBidAskOrder.PriceBackColor = SystemColors.Window;
            priceBidAskOrder.PriceButtonTextAlignment = ContentAlignment.BottomLeft;
            priceBidAskOrder.PriceFont = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            priceBidAskOrder.ReserveLinkLabelSpace = false;
            priceBidAskOrder.ShowPriceMovementInButton = true;
            priceBidAskOrder.ToolTipProvider = ModuleToolTip;
            priceBidAskOrder.LinkLabelClicked += priceBidAskOrder_LinkLabelClicked;
            priceBidAskOrder.CancelButtonClicked += priceBidAskOrder_CancelButtonClicked;
            priceBidAskOrder.PriceControlClicked += Price_PriceControlClicked;
            //
            // panelOrderInput
            //
            panelOrderInput.Controls.Add(orderDurationSelector);
            panelOrderInput.Controls.Add(labelOrderDuration);
            panelOrderInput.Controls.Add(priceUpDownOrderPrice);
            panelOrderInput.Controls.Add(labelOrderPrice);
            panelOrderInput.Controls.Add(orderTypeSelector);
            panelOrderInput.Controls.Add(labelOrderType);
            resources.ApplyResources(panelOrderInput, "panelOrderInput");
            panelOrderInput.Name = "panelOrderInput";
            //
            // orderTypeSelector
            //
            orderTypeSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(orderTypeSelector, "orderTypeSelector");
            orderTypeSelector.Name = "orderTypeSelector";
            orderTypeSelector.ToolTipProvider = ModuleToolTip;
            orderTypeSelector.SelectionChanged += orderTypeSelector_SelectionChanged;
            //
            // orderDurationSelector
            //
            orderDurationSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(orderDurationSelector, "orderDurationSelector");
            orderDurationSelector.Name = "orderDurationSelector";
            orderDurationSelector.ToolTipProvider = ModuleToolTip;
            orderDurationSelector.SelectionChanged += orderDurationSelector_SelectionChanged;
            //
            // labelOrderPrice
            //
            resources.ApplyResources(labelOrderPrice, "labelOrderPrice");
            labelOrderPrice.Name = "labelOrderPrice";
            //
            // labelOrderType
            //
            resources.ApplyResources(labelOrderType, "labelOrderType");
            labelOrderType.Name = "labelOrderType";
            //
            // labelOrderDuration
            //
            resources.ApplyResources(labelOrderDuration, "labelOrderDuration");
            labelOrderDuration.Name = "labelOrderDuration";
            //
            // priceUpDownOrderPrice
            //
            resources.ApplyResources(priceUpDownOrderPrice, "priceUpDownOrderPrice");
            priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            priceUpDownOrderPrice.UseRounding = false;
            priceUpDownOrderPrice.PriceSelected += priceUpDownOrderPrice_PriceSelected;
            //
            // panelAmountOrder
            //
            panelAmountOrder.Controls.Add(amountSelectorOrder);
            panelAmountOrder.Controls.Add(labelAmountOrder);
            resources.ApplyResources(panelAmountOrder, "panelAmountOrder");
            panelAmountOrder.Name = "panelAmountOrder";
            //
            // labelAmountOrder
            //
            resources.ApplyResources(labelAmountOrder, "labelAmountOrder");
            labelAmountOrder.Name = "labelAmountOrder";
            //
            // amountSelectorOrder
            //
            resources.ApplyResources(amountSelectorOrder, "amountSelectorOrder");
            amountSelectorOrder.Increment = 1;
            amountSelectorOrder.Name = "amountSelectorOrder";
            amountSelectorOrder.AmountSelected += amountSelectorOrder_AmountSelected;
            //
            // panelProfitLossOrder
            //
            panelProfitLossOrder.Controls.Add(textBoxEstProfitLossOrder);
            panelProfitLossOrder.Controls.Add(labelEstProfitOrder);
            resources.ApplyResources(panelProfitLossOrder, "panelProfitLossOrder");
            panelProfitLossOrder.Name = "panelProfitLossOrder";
            //
            // textBoxEstProfitLossOrder
            //
            textBoxEstProfitLossOrder.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxEstProfitLossOrder, ColorType.WindowColor);
            textBoxEstProfitLossOrder.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxEstProfitLossOrder, "textBoxEstProfitLossOrder");
            textBoxEstProfitLossOrder.Name = "textBoxEstProfitLossOrder";
            textBoxEstProfitLossOrder.ReadOnly = true;
            textBoxEstProfitLossOrder.TabStop = false;
            //
            // labelEstProfitOrder
            //
            resources.ApplyResources(labelEstProfitOrder, "labelEstProfitOrder");
            labelEstProfitOrder.Name = "labelEstProfitOrder";
            //
            // panelCostOrder
            //
            panelCostOrder.Controls.Add(textBoxCostOrder);
            panelCostOrder.Controls.Add(labelCostOrder);
            resources.ApplyResources(panelCostOrder, "panelCostOrder");
            panelCostOrder.Name = "panelCostOrder";
            //
            // labelCostOrder
            //
            resources.ApplyResources(labelCostOrder, "labelCostOrder");
            labelCostOrder.Name = "labelCostOrder";
            labelCostOrder.LinkClicked += Cost_LinkClicked;
            //
            // textBoxCostOrder
            //
            textBoxCostOrder.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxCostOrder, ColorType.WindowColor);
            textBoxCostOrder.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxCostOrder, "textBoxCostOrder");
            textBoxCostOrder.Name = "textBoxCostOrder";
            textBoxCostOrder.ReadOnly = true;
            textBoxCostOrder.TabStop = false;
            //
            // panelTop
            //
            panelTop.BackColor = SystemColors.Control;
            panelTop.Controls.Add(textBoxPositionSummary);
            resources.ApplyResources(panelTop, "panelTop");
            panelTop.Name = "panelTop";
            //
            // timer
            //
            timer.Interval = 60000;
            timer.Tick += timer_Tick;
            //
            // CfdClosePosition
            //
            Controls.Add(tabControlTradeType);
            Controls.Add(panelTop);
            resources.ApplyResources(this, "$this");
            ModuleResizable = false;
            Name = "CfdClosePosition";
            tabControlTradeType.ResumeLayout(false);
            tabPageTrade.ResumeLayout(false);
            panelInfo.ResumeLayout(false);
            panelInfo.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelCancelOrders.ResumeLayout(false);
            panelMaxSlippage.ResumeLayout(false);
            panelMain.ResumeLayout(false);
            panelAmount.ResumeLayout(false);
            panelProfitLoss.ResumeLayout(false);
            panelProfitLoss.PerformLayout();
            panelCost.ResumeLayout(false);
            panelCost.PerformLayout();
            tabPageOrder.ResumeLayout(false);
            panelInfoOrder.ResumeLayout(false);
            panelInfoOrder.PerformLayout();
            panelButtonsOrder.ResumeLayout(false);
            panelCancelOrdersOrder.ResumeLayout(false);
            panelMainOrder.ResumeLayout(false);
            panelOrderInput.ResumeLayout(false);
            panelAmountOrder.ResumeLayout(false);
            panelProfitLossOrder.ResumeLayout(false);
            panelProfitLossOrder.PerformLayout();
            panelCostOrder.ResumeLayout(false);
            panelCostOrder.PerformLayout();
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ((ISupportInitialize)validationProvider).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Trade tab details; its rows are keyed by name and rebuilt by
        /// InitializeInformationControl.
        /// </summary>
        InformationDetailsControl infoDetails;
        Panel panelButtons;
        Button buttonOK;
        Button buttonCancel;
        CollapsiblePanel panelInfo;
        Panel panelCancelOrders;
        /// <summary>
        /// Mirrors checkCancelOrdersAfterTradeOrder; it is enabled only for net positions that have
        /// orders.
        /// </summary>
        CheckBox checkCancelOrdersAfterTrade;
        Panel panelMaxSlippage;
        MaxSlippageSelector maxSlippage;
        Panel panelMain;
        PriceControl priceBidAsk;
        Panel panelAmount;
        Label labelAmount;
        /// <summary>
        /// Besides the amount, it holds the net position amount and the to-cover amount that
        /// PopulateToCover computes from it.
        /// </summary>
        AmountSelector amountSelector;
        Panel panelProfitLoss;
        TextBox textBoxEstProfitLoss;
        Label labelEstProfit;
        Panel panelOrderInput;
        OrderTypeSelector orderTypeSelector;
        OrderDurationSelector orderDurationSelector;
        Label labelOrderPrice;
        Label labelOrderType;
        Label labelOrderDuration;
        PriceUpDown priceUpDownOrderPrice;
        LinkLabel labelCost;
        TextBox textBoxCost;
        /// <summary>
        /// One-shot switch from the order tab back to Advanced; user edits disable it.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Index 0 holds tabPageTrade (Advanced) and index 1 holds tabPageOrder (Orders), an order
        /// that UpdateTradeMode and the index handler rely on.
        /// </summary>
        TabControl tabControlTradeType;
        TabPage tabPageOrder;
        TabPage tabPageTrade;
        Panel panelCost;
        CollapsiblePanel panelInfoOrder;
        InformationDetailsControl infoDetailsOrder;
        Panel panelButtonsOrder;
        Button buttonOKOrder;
        Button buttonCancelOrder;
        Panel panelCancelOrdersOrder;
        CheckBox checkCancelOrdersAfterTradeOrder;
        Panel panelMainOrder;
        PriceControl priceBidAskOrder;
        Panel panelAmountOrder;
        Label labelAmountOrder;
        /// <summary>
        /// Order tab twin of amountSelector; the same values are written to both.
        /// </summary>
        AmountSelector amountSelectorOrder;
        Panel panelProfitLossOrder;
        TextBox textBoxEstProfitLossOrder;
        Label labelEstProfitOrder;
        Panel panelCostOrder;
        LinkLabel labelCostOrder;
        TextBox textBoxCostOrder;

        /// <summary>
        /// Module properties identify a dialog by the position it closes. Two instances compare
        /// equal when account, client id, position id and net position id all match, with strings
        /// compared through StringHelper.
        /// </summary>
        class ClosePositionModuleProperties : ModulePropertiesBase {
            public ClosePositionModuleProperties(ModulePlugIn module)
                : base(module) {
            }

            protected override bool DoAreEqual(ModulePropertiesBase properties) {
                var p = properties as ClosePositionModuleProperties;
                return p != null
                    && StringHelper.AreEqual(p.AccountId, AccountId)
                    && p.ClientId == ClientId
                    && p.PositionId == PositionId
                    && StringHelper.AreEqual(p.NetPositionId, NetPositionId);
            }

            string AccountId { get; set; }

            int ClientId { get; set; }

            int PositionId { get; set; }

            string NetPositionId { get; set; }

            /// <summary>
            /// No module state is written or read, so a restored module starts only from its launch
            /// parameters.
            /// </summary>
            protected override void DoExportModuleState(IPersistedDataSetter data) {
            }

            protected override void DoImportModuleState(IPersistedDataGetter data) {
            }

            /// <summary>
            /// Only the valid parameters are copied, so any field not supplied keeps its reset
            /// value.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters) {
                if(parameters.IsAccountValid) {
                    AccountId = parameters.Account;
                }

                if(parameters.IsClientIdValid) {
                    ClientId = parameters.ClientId;
                }

                if(parameters.IsPositionIdValid) {
                    PositionId = parameters.PositionId;
                }

                if(parameters.IsNetPositionIdValid) {
                    NetPositionId = parameters.NetPositionId;
                }
            }

            /// <summary>
            /// Resets to empty strings and zero ids, the values that DoAreEqual compares when a
            /// parameter was not supplied.
            /// </summary>
            protected override void DoResetParameters() {
                AccountId = "";
                ClientId = 0;
                PositionId = 0;
                NetPositionId = "";
            }
        }

        #endregion Otherstuff
    }
}
