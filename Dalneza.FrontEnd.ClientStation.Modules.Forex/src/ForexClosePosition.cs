#region


using Dalneza.FrontEnd.ClientStation.ObmeTor;
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.Utils;
using IPersistedDataGetter = Dalneza.FrontEnd.ClientStation.IPersistedDataGetter;
using IPersistedDataSetter = Dalneza.FrontEnd.ClientStation.IPersistedDataSetter;
using System.Collections.Generic;

#endregion


namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using MessageType = UserMessageType;
    /// <summary>
    /// Summary description for ClosePosition.
    /// </summary>
    internal partial class ForexClosePosition : ModulePlugIn
    {
        #region Class ClosePositionModuleProperties

        /// <summary>
        /// Holds the launch parameters that identify which position this module instance works on.
        /// DoAreEqual compares them, so two launches with the same account, client, position and
        /// net position ids count as equal properties. Export and import of module state write and
        /// read nothing, so these four ids are the whole of the state.
        /// </summary>
        private class ClosePositionModuleProperties : ModulePropertiesBase
        {
            #region Constructors
            
            /// <summary>
            /// Passes the owning module to the base class; the four ids keep their defaults until
            /// DoImportParameters or DoResetParameters runs.
            /// </summary>
            public ClosePositionModuleProperties(ModulePlugIn module)
                : base(module)
            {
            }

            #endregion


            #region Private Properties (4)

            /// <summary>
            /// The four ids are filled only by DoImportParameters, cleared by DoResetParameters and
            /// read only by DoAreEqual; the rest of the module reads the same values straight from
            /// Parameters.
            /// </summary>
            private string AccountId { get; set; }

            private int ClientId { get; set; }

            private int PositionId { get; set; }

            private string NetPositionId { get; set; }

            #endregion //Private Properties

            /// <summary>
            /// Returns true only when the other object is a ClosePositionModuleProperties with the
            /// same four ids. For example, two instances with account "A", client 0, position 17
            /// and net position "" are equal; changing the position id of one to 18 makes them
            /// unequal.
            /// </summary>
            protected override bool DoAreEqual(
                ModulePropertiesBase properties)
            {
                // The as-cast yields null for any other properties type, and the next check turns
                // that into "not equal" instead of an exception.
                ClosePositionModuleProperties props = properties as ClosePositionModuleProperties;
                
                if (props == null)
                {
                    return false;
                }

                // The two string ids go through StringHelper.AreEqual while the two integer ids
                // are compared by value.
                return StringHelper.AreEqual(props.AccountId, AccountId)
                       && props.ClientId == ClientId && props.PositionId == PositionId
                       && StringHelper.AreEqual(props.NetPositionId, NetPositionId);
            }

            /// <summary>
            /// Writes nothing to the persisted data.
            /// </summary>
            protected override void DoExportModuleState(
                IPersistedDataSetter data)
            {
            }

            /// <summary>
            /// Reads nothing back, so a restored instance keeps whatever the launch parameters give
            /// it.
            /// </summary>
            protected override void DoImportModuleState(
                IPersistedDataGetter data)
            {
            }

            /// <summary>
            /// Copies each id only when its validity flag is set. An id whose flag is not set keeps
            /// its earlier value, which after DoResetParameters is "" or 0.
            /// </summary>
            protected override void DoImportParameters(
                ModuleParameters parameters)
            {
                if (parameters.IsAccountValid)
                    AccountId = parameters.Account;
                if (parameters.IsClientIdValid)
                    ClientId = parameters.ClientId;
                if (parameters.IsPositionIdValid)
                    PositionId = parameters.PositionId;
                if (parameters.IsNetPositionIdValid)
                    NetPositionId = parameters.NetPositionId;
            }

            /// <summary>
            /// Restores the defaults that DoImportParameters leaves in place for ids without a
            /// valid flag: empty strings for the account and net position, zero for the client and
            /// position.
            /// </summary>
            protected override void DoResetParameters()
            {
                this.AccountId = "";
                this.ClientId = 0;
                this.PositionId = 0;
                this.NetPositionId = "";
            }
        }


        #endregion //Class ClosePositionModuleProperties

        #region Constructors (1)

        /// <summary>
        /// Constructor
        /// </summary>
        public ForexClosePosition()
            : base()
        {
            //
            // Required for Windows Forms designer support
            //
            InitializeComponent();

            // ModuleCreateProperties returns a ClosePositionModuleProperties, so this cast is
            // expected to yield that same instance; the as-cast leaves the field null instead of
            // throwing if Properties is of some other type.
            _moduleProperties = Properties as ClosePositionModuleProperties;

            // Font-based autoscaling with a 6 by 13 base is set after InitializeComponent, so the
            // designer layout is scaled from those dimensions.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            // The starting preferred size comes from the designer size; UpdatePreferredSize later
            // changes only the height and keeps this width.
            this.ModulePreferredSize
                = SizeMatters.FromSize(this.Size);
        }

        #endregion //Constructors

        #region Private Properties (2)

        /// <summary>
        /// Rate from the instrument currency to the account base currency. NaN means not known yet:
        /// RefreshExchangeRates sets it to 1 when both currencies match and to NaN otherwise, and
        /// ExchangeRateManager_PriceChanged stores each new mid rate. Both profit/loss calculations
        /// in UpdateUIData receive it.
        /// </summary>
        private double CurrentExchangeRateInstrumentToAccountRaw { get; set; } = double.NaN;

        /// <summary>
        /// Cut percentage stored as a fraction, not as a percent: the cut handler divides by 100,
        /// so 25 is stored as 0.25. It is 0 when both currencies match and NaN while a cut is still
        /// awaited.
        /// </summary>
        private double CurrentExchangeRateInstrumentToAccountCutPercent { get; set; } = double.NaN;



        #endregion //Private Properties

        #region Overrides

        /// <summary>
        /// Releases, when disposing, the components, both exchange-rate managers, the trade logic
        /// and the net order alerter, and drops the cache subscription. Each field is set to null
        /// afterwards, so later null checks such as the one in UpdatePreferredSize treat it as
        /// gone.
        /// </summary>
        protected override void Dispose(
            bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_exchangeRateManager != null)
                {
                    // Removes this module's exchange-rate subscriptions before the manager is
                    // disposed, so no rate update calls back into a disposed control.
                    _exchangeRateManager.UnsubscribeAll(this);
                    _exchangeRateManager.Dispose();
                    _exchangeRateManager = null;
                }
                if (_exchangeRateCutPercentageManager != null)
                {
                    // The cut-percentage handler is detached before disposal for the same reason
                    // as the exchange-rate subscriptions.
                    _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate -= ExchangeRateCutPercentageManager_CutPercentageChanged;
                    _exchangeRateCutPercentageManager.Dispose();
                    _exchangeRateCutPercentageManager = null;
                }
                if (_tradeLogic != null)
                {
                    _tradeLogic.Dispose();
                    _tradeLogic = null;
                }
                if (_positionsAndOrdersCache != null)
                {
                    // The cache is only unsubscribed and dropped here, not disposed.
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache = null;
                }
                if (_netOrderAlerter != null)
                {
                    // Both alerter handlers are detached before disposal so that no error or
                    // change event reaches this module afterwards.
                    _netOrderAlerter.UserError -= NetOrderAlerterOnUserError;
                    _netOrderAlerter.SomethingChanged -= NetOrderAlerterOnSomethingChanged;
                    _netOrderAlerter.Dispose();
                    _netOrderAlerter = null;
                }
            }
            // The base Dispose runs last, with the same flag, whether or not managed resources
            // were released above.
            base.Dispose(disposing);
        }

        #region Modules notification

        /// <summary>
        /// Applies shell-wide notifications that this module cares about; event types not listed
        /// here are ignored.
        /// </summary>
        protected override void ModuleOnNotify(
            object sender,
            NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.LostConnectionToServer:
                    {
                        // Disabling the whole control while the server connection is lost blocks
                        // every input and trade button until reconnection re-enables it.
                        this.Enabled = false;
                        break;
                    }
                case ClientStationEvent.ReconnectedToServer:
                    {
                        this.Enabled = true;
                        break;
                    }
                case ClientStationEvent.InstrumentsChanged:
                    {
                        if (_tradeLogic != null)
                        {
                            // The trading-enabled flag is pushed into the trade logic before
                            // UpdateUIData, because UpdateUIData derives the price controls'
                            // tradable state from _tradeLogic.IsTradingEnabled.
                            _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                        }
                        UpdateUIData();
                        break;
                    }
                case ClientStationEvent.TradingSafetySettingsChanged:
                    {
                        // New safety settings are copied into the trade logic; nothing is redrawn
                        // here.
                        if (_tradeLogic != null)
                            _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                        break;
                    }
                case ClientStationEvent.ExchangeRateRulesChanged:
                    {

                        break;
                    }
                case ClientStationEvent.PreTradeDisclaimerRuleUpdated:
                    {
                        if (_tradeLogic != null
                            && _tradeLogic.Instrument != null)
                        {
                            // When the event data is not a PreTradeDisclaimerRule, rule is null
                            // and the disclaimers are refreshed anyway; otherwise only a rule
                            // whose instrument types or sub-types match the current instrument
                            // triggers the refresh.
                            PreTradeDisclaimerRule rule = e.Data as PreTradeDisclaimerRule;
                            if (rule == null
                                || rule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type)
                                || rule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                            {
                                _tradeLogic.PreTradedeDisclaimersChanged();
                            }
                        }
                        break;
                    }
                case ClientStationEvent.PriceColorSettingsChanged:
                    // Only this one setting name, compared through ToString of the event data,
                    // makes the trade logic refresh its price colours.
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                    {
                        _tradeLogic.PriceColorSettingsChanged();
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Supplies the properties type that the constructor casts Properties to.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ClosePositionModuleProperties(this);
        }

        /// <summary>
        /// Chooses the initial focus: the quick-trade amount selector if enabled and visible, then
        /// the order one, else no control. UpdateUIState enables both selectors only for a valid
        /// net position, so for a single position close this returns null.
        /// </summary>
        protected override System.Windows.Forms.Control GetControlToFocusOnCreation()
        {
            if (amountSelector.Enabled && amountSelector.Visible)
            {
                return amountSelector;
            }
            if (amountSelectorOrder.Enabled && amountSelectorOrder.Visible)
            {
                return amountSelectorOrder;
            }

            return null;
        }

        #endregion //Overrides

        #region Validation

        /// <summary>
        /// Makes the trade logic the validator and then maps its property names onto controls. The
        /// mappings depend on the trade mode at the time of this call, so it has to run after the
        /// mode is settled or errors attach to the other tab's controls.
        /// </summary>
        private void InitializeValidation()
        {
            validationProvider.Validator = _tradeLogic;
            UIHelper.InitializeValidationProvider(validationProvider);
            InitializeValidationMappings();
        }

        /// <summary>
        /// Maps validation property names to the controls that show their errors. In quick-trade
        /// mode most contract fields go to the OK button, since this tab has no editors for them;
        /// in order mode the order type, duration and price go to their own selectors.
        /// </summary>
        private void InitializeValidationMappings()
        {
            if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
            {
                validationProvider.AddMapping("AllocationKey", buttonOK);
                validationProvider.AddMapping("PositionBuildUp", buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.Amount), amountSelector);
                validationProvider.AddMapping("MarketPrice", priceBidAsk);
                // Errors reported under an empty property name are also attached to the
                // quick-trade OK button.
                validationProvider.AddMapping("", buttonOK);
                validationProvider.AddMapping("ExpirationCut", buttonOK);
                validationProvider.AddMapping("Barrier", buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.LowerBarrier), buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.PutCallType), buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.Strike), buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.UpperBarrier), buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.ExpiryDate), buttonOK);
                validationProvider.AddMapping(nameof(_tradeLogic.CashSettled), buttonOK);
            }
            else
            {
                validationProvider.AddMapping(nameof(_tradeLogic.OrderType), orderTypeSelector);
                validationProvider.AddMapping(nameof(_tradeLogic.OrderDuration), orderDurationSelector);
                validationProvider.AddMapping(nameof(_tradeLogic.OrderPrice), priceUpDownOrderPrice);
                validationProvider.AddMapping("AllocationKey", buttonOKOrder);
                validationProvider.AddMapping("PositionBuildUp", buttonOKOrder);
                validationProvider.AddMapping(nameof(_tradeLogic.Amount), amountSelectorOrder);
                validationProvider.AddMapping("MarketPrice", priceBidAskOrder);
                // The order tab maps the empty property name to its own OK button.
                validationProvider.AddMapping("", buttonOKOrder);
            }
        }

        #endregion //Validation

        #region Enabling UI

        /// <summary>
        /// Both info panels start collapsed, and both details controls use the module tooltip. The
        /// collapse handlers further down copy the state from one panel to the other.
        /// </summary>
        private void InitializeInformationPanel()
        {
            panelInfoOrder.Collapsed = panelInfo.Collapsed = true;

            infoDetails.SetToolTipProvider(ModuleToolTip);
            infoDetailsOrder.SetToolTipProvider(ModuleToolTip);
        }

        /// <summary>
        /// Rebuilds the BidAsk and ValueDate items of one details control. With no valid position
        /// or net position, or with no valid instrument, it only clears the items.
        /// UpdatePreferredSize follows in both cases because the item count changes the panel
        /// height.
        /// </summary>
        private void InitializeInformationControl(
            InformationDetailsControl details)
        {
            if ((!_positionData.IsValid && !_netPositionData.IsValid)
                || _tradeLogic.Instrument == null
                || !_tradeLogic.Instrument.IsValid)
            {
                // Clearing the items without adding new ones leaves an empty panel until a valid
                // position and instrument are present.
                details.RemoveAllItems();
                UpdatePreferredSize();
                return;
            }

            details.SuspendLayout();
            try
            {
                // BeginChanges and EndChanges bracket the rebuild in try/finally, so EndChanges
                // runs even if adding an item throws.
                details.BeginChanges();

                details.RemoveAllItems();

                details.AddItem("BidAsk", ClientStation.Strings.InformationItemBidAsk1);
                details.SetVisibility("BidAsk", true);

                details.AddItem("ValueDate", ClientStation.Strings.InformationItemValueDate);
                // The ValueDate item is hidden for one-touch and no-touch barrier options and
                // shown for every other trade type.
                details.SetVisibility("ValueDate",
                    _tradeType != InstrumentTypes.ForexBarrierOneTouchOption
                    && _tradeType != InstrumentTypes.ForexBarrierNoTouchOption);


            }
            finally
            {
                details.EndChanges();
            }
            details.ResumeLayout();

            UpdatePreferredSize();
        }

        #endregion //Enabling UI

        #region Private Methods (29)

        /// <summary>
        /// Clears the instrument, trade type, side and single position data. Passing false keeps
        /// _netPositionData, which SelectNetPosition does when the net position contains reserved
        /// positions so that its summary data stays.
        /// </summary>
        private void Reset(
            bool resetNetPositionData)
        {
            _tradeLogic.Instrument = null;
            _tradeType = InstrumentTypes.None;
            _buySell = BuySellType.None;
            _positionData.Reset();
            if (resetNetPositionData)
            {
                _netPositionData.Reset();
            }
        }

        /// <summary>
        /// Updates any UI controls based on variables/parameters set
        /// </summary>
        private void UpdateUIData()
        {
            // With neither a valid position nor a valid net position, every computed text is
            // cleared and both info controls are emptied. When a position is valid but the trade
            // data is not, the previous texts are left as they are.
            if (!_positionData.IsValid && !_netPositionData.IsValid)
            {
                textBoxPositionSummary.Text = string.Empty;
                textBoxCostOrder.Text = textBoxCost.Text = string.Empty;
                textBoxEstProfitLossOrder.Text = textBoxEstProfitLoss.Text = string.Empty;
                this.textBoxForwardSwap.Text = string.Empty;
                this.textBoxForwardSpot.Text = string.Empty;
                this.InitializeInformationControl(infoDetails);
                this.InitializeInformationControl(infoDetailsOrder);
            }
            else if (_tradeLogic.IsTradeDataValid)
            {
                // Both locals are assigned in every branch below through the out parameter of
                // CalculateProfitLoss.
                double estimatedProfitLoss;
                double exchangeRateInstrumentToAccount;
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    // A net position close uses _netPositionData and also passes the trade amount
                    // and the inverse of the cancel-orders checkbox. A single position close uses
                    // _positionData without an amount.
                    if (this.Parameters.IsNetPositionIdValid)
                    {
                        // The closing price is chosen by side: AdvancedTradeSellPrice when
                        // selling, AdvancedTradeBuyPrice otherwise.
                        estimatedProfitLoss = _netPositionData.CalculateProfitLoss(
                            _tradeLogic.AccountObject,
                            _tradeLogic.BuySell == BuySellType.Sell ?
                                _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice,
                            _tradeLogic.Cost, _tradeLogic.Instrument,
                            _tradeLogic.Amount,
                            !this.checkCancelOrdersAfterTrade.Checked,
                            this.CurrentExchangeRateInstrumentToAccountRaw, this.CurrentExchangeRateInstrumentToAccountCutPercent,
                            out exchangeRateInstrumentToAccount
                        );
                    }
                    else
                    {
                        estimatedProfitLoss = _positionData.CalculateProfitLoss(
                            _tradeLogic.AccountObject,
                            _tradeLogic.BuySell == BuySellType.Sell ?
                                _tradeLogic.AdvancedTradeSellPrice : _tradeLogic.AdvancedTradeBuyPrice,
                            _tradeLogic.Cost, _tradeLogic.Instrument,
                            this.CurrentExchangeRateInstrumentToAccountRaw, this.CurrentExchangeRateInstrumentToAccountCutPercent,
                            out exchangeRateInstrumentToAccount
                        );
                    }

                    // For an account currency without decimals the estimate is rounded to whole
                    // units and formatted with showFullDecimals set; for example, -1234.6 becomes
                    // -1235.
                    bool showFullDecimals = !CurrencyHelper.CurrencyHasDecimals(this.AccountBaseCurrencyCode);
                    if (showFullDecimals)
                        estimatedProfitLoss = Rounding.RoundToDecimals(estimatedProfitLoss, 0);
                    textBoxEstProfitLoss.Text = Formatting.FormatCurrency(estimatedProfitLoss, this.AccountBaseCurrencyCode, showFullDecimals);

                    // Negative estimates use the negative-currency colour; zero and positive
                    // values use the normal window text colour.
                    textBoxEstProfitLoss.ForeColor = estimatedProfitLoss < 0 ? ClientStation.Resources.GetColor(ColorType.NegativeCurrencyForColour) : SystemColors.WindowText;
                }
                else
                {
                    // Order mode uses the order type, dealer bid and ask and the order price in
                    // place of the quick-trade price.
                    if (this.Parameters.IsNetPositionIdValid)
                    {
                        estimatedProfitLoss = _netPositionData.CalculateProfitLoss(
                            _tradeLogic.AccountObject,
                            _tradeLogic.OrderType,
                            _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice,
                            _tradeLogic.OrderPrice,
                            _tradeLogic.Cost, _tradeLogic.Instrument,
                            _tradeLogic.Amount,
                            !this.checkCancelOrdersAfterTradeOrder.Checked,
                            this.CurrentExchangeRateInstrumentToAccountRaw, this.CurrentExchangeRateInstrumentToAccountCutPercent,
                            out exchangeRateInstrumentToAccount
                        );
                    }
                    else
                    {
                        estimatedProfitLoss = _positionData.CalculateProfitLoss(
                            _tradeLogic.AccountObject,
                            _tradeLogic.OrderType,
                            _tradeLogic.DealerBidPrice, _tradeLogic.DealerAskPrice,
                            _tradeLogic.OrderPrice,
                            _tradeLogic.Cost, _tradeLogic.Instrument,
                            this.CurrentExchangeRateInstrumentToAccountRaw, this.CurrentExchangeRateInstrumentToAccountCutPercent,
                            out exchangeRateInstrumentToAccount
                        );
                    }

                    bool showFullDecimals = !CurrencyHelper.CurrencyHasDecimals(this.AccountBaseCurrencyCode);
                    if (showFullDecimals)
                        estimatedProfitLoss = Rounding.RoundToDecimals(estimatedProfitLoss, 0);
                    textBoxEstProfitLossOrder.Text = Formatting.FormatCurrency(estimatedProfitLoss, this.AccountBaseCurrencyCode, showFullDecimals);

                    textBoxEstProfitLossOrder.ForeColor = estimatedProfitLoss < 0 ? ClientStation.Resources.GetColor(ColorType.NegativeCurrencyForColour) : SystemColors.WindowText;

                }

                // The conversion tooltip is built only when the rate is known and is not 1, that
                // is when a currency conversion applies. Otherwise an empty string is set, which
                // replaces any earlier tooltip.
                StringBuilder exchangeRateToolTip = new StringBuilder();
                if (!double.IsNaN(exchangeRateInstrumentToAccount) && exchangeRateInstrumentToAccount != 1.0)
                {
                    // Only a positive estimate uses the profit wording; zero and negative
                    // estimates use the loss wording.
                    if (estimatedProfitLoss > 0)
                    {
                        exchangeRateToolTip.AppendFormat(ClientStation.Strings.TooltipProfitBaseCurrency1, Formatting.FormatPrice(exchangeRateInstrumentToAccount, 8));
                    }
                    else
                    {
                        exchangeRateToolTip.AppendFormat(ClientStation.Strings.TooltipLossBaseCurrency1, Formatting.FormatPrice(exchangeRateInstrumentToAccount, 8));
                    }
                    exchangeRateToolTip.Append("\n");
                    // The second tooltip line depends on whether the account locks the conversion
                    // rate.
                    if (!_tradeLogic.AccountObject.IsLockingOfConversionRateEnabled)
                    {
                        exchangeRateToolTip.Append(ClientStation.Strings.ToolTipExchangeRateEODDisclaimerOpenPosition);
                    }
                    else
                    {
                        exchangeRateToolTip.Append(ClientStation.Strings.ToolTipExchangeRateLockingDisclaimerOpenPosition);
                    }
                }
                // The tooltip goes only onto the profit/loss box of the tab that matches the
                // current trade mode.
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    UIHelper.SetToolTip(this.ModuleToolTip, textBoxEstProfitLoss, exchangeRateToolTip.ToString());
                }
                else
                {
                    UIHelper.SetToolTip(this.ModuleToolTip, textBoxEstProfitLossOrder, exchangeRateToolTip.ToString());
                }

                // The cost is formatted in the instrument currency and written to both tabs.
                textBoxCostOrder.Text = textBoxCost.Text = Formatting.FormatCurrency(_tradeLogic.Cost, this.InstrumentCurrencyCode);

                // For forwards the spot and swap parts are picked for _buySell. The spot part is
                // formatted with the spot instrument of the same symbol, the swap part with the
                // forward instrument itself.
                if (_tradeType == InstrumentTypes.Forward)
                {
                    var spot = PriceHelper.GetTradePrice(_buySell, _tradeLogic.SpotBid, _tradeLogic.SpotAsk);
                    var forwardSwap = PriceHelper.GetTradePrice(_buySell, _tradeLogic.SwapBid, _tradeLogic.SwapAsk);
                    var underlyingInstrument = this.Shell.Instruments.GetInstrument(_tradeLogic.Instrument.Symbol, InstrumentTypes.Spot);

                    textBoxForwardSpot.Text = Formatting.FormatMarketPrice((double)spot, underlyingInstrument, false);
                    textBoxForwardSwap.Text = Formatting.FormatMarketPrice((double)forwardSwap, _tradeLogic.Instrument, false);
                }
            }

            // With no instrument the selected price stays NoPrice, and the price controls below
            // receive false as their last argument.
            Price selectedPrice = Price.NoPrice;
            if (_tradeLogic.Instrument != null)
            {
                selectedPrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell,
                    _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());

                // update the info control
                this.infoDetails.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument,
                _tradeLogic.DealerBidPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType),
                _tradeLogic.DealerAskPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType),
                _tradeLogic.IsDmaPrice);

                // For no-touch options the expiry date is written into the ValueDate item instead
                // of the value date.
                this.infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ValueDate",
                    _tradeType == InstrumentTypes.ForexBarrierNoTouchOption ? _tradeLogic.ExpiryDate : _tradeLogic.ValueDate,
                    DateTimeFormatType.DateShortYearMonthAndDay);

                this.infoDetailsOrder.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument,
                _tradeLogic.DealerBidPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType),
                _tradeLogic.DealerAskPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType),
                _tradeLogic.IsDmaPrice);

                this.infoDetailsOrder.SetExchangeLocalDateTimeTextAndTooltip("ValueDate",
                    _tradeType == InstrumentTypes.ForexBarrierNoTouchOption ? _tradeLogic.ExpiryDate : _tradeLogic.ValueDate,
                    DateTimeFormatType.DateShortYearMonthAndDay);

                // The caption and the amount unit label are refreshed only when an instrument is
                // set.
                this.UpdateCaption();

                this.UpdateExtraInformation();
            }

            // Price movement is taken from the ask side when buying and from the bid side
            // otherwise, including when the side is None.
            PriceMovement priceMovement = _buySell == BuySellType.Buy ? _tradeLogic.AskPriceMovement : _tradeLogic.BidPriceMovement;

            var side = Util.MarketSideFromBuySell(_buySell);

            // The tradable state shown in the price controls follows the trade logic's
            // trading-enabled flag.
            TradingState state = _tradeLogic.IsTradingEnabled ? TradingState.Tradable : TradingState.NonTradable;
            var priceFormat = PriceAid.GetFormatFlagsFromInstrumentData(_tradeLogic.Instrument);

            // Both tabs' price controls get the same data, so either tab shows current prices when
            // it becomes active.
            UIHelper.UpdatePriceControlData(priceBidAsk, side, selectedPrice,
                priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, priceFormat, state,
                0, _tradeLogic.Instrument != null);

            UIHelper.UpdatePriceControlData(priceBidAskOrder, side, selectedPrice,
                priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, priceFormat, state,
                0, _tradeLogic.Instrument != null);

            // Max slippage values are shown against the dealer bid. The last argument is true only
            // when the trade logic supports both market price and limit orders.
            this.maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice,
                _tradeLogic.IsSupportedOrderType(OrderType.MarketPrice)
                && _tradeLogic.IsSupportedOrderType(OrderType.Limit));

            // Button texts, tooltips and the cost link are refreshed at the end of every call.
            this.UpdatePriceButtonText();

            this.UpdatePriceButtonTooltips();

            this.UpdateCostLabels();
        }

        /// <summary>
        /// Changes a panel's visibility and re-measures the module only when the value actually
        /// changes, which avoids a size recalculation on every state update; a null panel is
        /// ignored.
        /// </summary>
        private void SetDockedPanelVisible(Panel panel, bool visible)
        {
            if (panel != null
                && panel.Visible != visible)
            {
                panel.Visible = visible;
                this.UpdatePreferredSize();
            }
        }

        /// <summary>
        /// Builds the read-only summary text for the net position when it is valid, otherwise for
        /// the single position. For each trade type it picks a type label and fills a position
        /// format with amount, price and, for options, contract terms. An option whose put/call is
        /// neither Put nor Call throws ArgumentException; SelectPosition and SelectNetPosition
        /// catch that in their outer handlers, reset and show a failure message.
        /// </summary>
        private void UpdateTradeSummary(InstrumentData instrument, OpenNetPositionData prevNetPositionData)
        {
            if (this._netPositionData.IsValid)
            {
                // If _tradeType matches none of the branches below, the type label and position
                // text stay empty.
                string positionString = string.Empty, tradeType = string.Empty;
                DateTime valueDate = _netPositionData.ValueDate;

                if (_tradeType == InstrumentTypes.FxSpot)
                {
                    tradeType = Strings.ForexTradeSpot;

                    // Net position formats take two arguments, the amount and the average open
                    // price, without the symbol.
                    string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? PublicStrings.LongPosition2 : PublicStrings.ShortPosition2;
                    positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                        Formatting.FormatAmount(_netPositionData.Amount),
                        Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false));
                }
                else if ((_tradeType == InstrumentTypes.Forward))
                {
                    tradeType = Strings.ForexTradeForward;

                    string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? PublicStrings.LongPosition2 : PublicStrings.ShortPosition2;
                    positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                        Formatting.FormatAmount(_netPositionData.Amount),
                        Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false));
                }
                else
                {
                    // Every non-spot, non-forward type switches both price controls to PointsSplit
                    // with a 15.75 pt price font, a 12 pt deci-pips font, no pips font and centred
                    // alignment.
                    priceBidAskOrder.DisplayMode = priceBidAsk.DisplayMode = PriceDisplayMode.PointsSplit;
                    Font priceFont = new Font(priceBidAsk.PriceFont.FontFamily, 15.75F);
                    Font pipsFont = new Font(priceBidAsk.PriceFont.FontFamily, 12.0F);
                    priceBidAskOrder.PriceFont = priceBidAsk.PriceFont = priceFont;
                    priceBidAskOrder.PipsFont = priceBidAsk.PipsFont = null;
                    priceBidAskOrder.DeciPipsFont = priceBidAsk.DeciPipsFont = pipsFont;
                    priceBidAskOrder.PriceAlignment = priceBidAsk.PriceAlignment = priceBidAskOrder.PriceButtonPriceAlignment = priceBidAsk.PriceButtonPriceAlignment = ContentAlignment.MiddleCenter;


                    if (_tradeType == InstrumentTypes.ForexOption)
                    {
                        tradeType = Strings.ForexTradeOption;
                        
                        // The vanilla option format receives seven arguments in this order:
                        // put/call text, amount, symbol, strike, expiry date, expiration cut text
                        // and average open price.
                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition7 : Strings.ForexOptionShortPosition7;
                        string strikeFormat;
                        if (_netPositionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_netPositionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException("Invalid put/call");

                        // The expiration cut is turned into its long display text by StringHelper.
                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);
                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_netPositionData.Contract.Strike, instrument), Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );
                    }
                    else if ((_tradeType == InstrumentTypes.ForexBinary))
                    {
                        tradeType = Strings.ForexTradeBinaryOption;

                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition7 : Strings.ForexOptionShortPosition7;
                        string strikeFormat;
                        if (_netPositionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_netPositionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();

                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);
                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_netPositionData.Contract.Strike, instrument), Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );
                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierKnockInOption)
                    {
                        tradeType = Strings.ForexTradeKnockInOption;

                        // Knock-in and knock-out formats receive nine arguments: the vanilla list
                        // with the barrier wording and barrier values inserted after the strike.
                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition9 : Strings.ForexOptionShortPosition9;
                        string strikeFormat;
                        if (_netPositionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_netPositionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();
                        // GetBarrierFormat picks single or double barrier wording from which
                        // barrier values are positive, and GetBarrierValue formats the values.
                        string formatBarrier = GetBarrierFormat(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);
                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_netPositionData.Contract.Strike, instrument), formatBarrier, valueBarrier, Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );

                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierKnockOutOption)
                    {
                        tradeType = Strings.ForexTradeKnockOutOption;

                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition9 : Strings.ForexOptionShortPosition9;
                        string strikeFormat;
                        if (_netPositionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_netPositionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();
                        string formatBarrier = GetBarrierFormat(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);
                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_netPositionData.Contract.Strike, instrument), formatBarrier,  valueBarrier, Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );
                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierNoTouchOption)
                    {
                        tradeType = Strings.ForexTradeNoTouchOption;

                        // One-touch and no-touch formats have no strike: amount, symbol, barrier
                        // wording, barrier values, expiry, cut and open price.
                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongNoStrikePosition7 : Strings.ForexOptionShortNoStrikePosition7;

                        string formatBarrier = GetBarrierFormat(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol, formatBarrier, valueBarrier, Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );

                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierOneTouchOption)
                    {
                        tradeType = Strings.ForexTradeOneTouchOption;

                        string positionTypeFormat = (_netPositionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongNoStrikePosition7 : Strings.ForexOptionShortNoStrikePosition7;

                        string formatBarrier = GetBarrierFormat(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_netPositionData.Contract.LowerBarrier, _netPositionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_netPositionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                            Formatting.FormatAmount(_netPositionData.Amount), instrument.Symbol, formatBarrier, valueBarrier, Formatting.FormatDate(_netPositionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument, false)
                            );
                    }
                }

                string netOrdersString;
                // Until the net order alerter reports matching orders, both order amounts show as
                // "..."; NetOrderAlerterOnSomethingChanged rebuilds this summary when they arrive.
                if (_netOrders == null)
                {
                    // will get updated when net orders are updated
                    netOrdersString = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.NetOrders2, "...", "...");
                }
                else
                {
                    netOrdersString = string.Format(CultureInfo.CurrentCulture, Dalneza.FrontEnd.ClientStation.ObmeTor.PublicStrings.NetOrders2,
                        Formatting.FormatAmount(_netOrders.Long), Formatting.FormatAmount(_netOrders.Short));
                }

                string netPositionSummaryText;
                // Spot, and forwards with RTC prices, show net orders and the value date. Forwards
                // without them show only the value date. Vanilla options show cash or spot
                // exercise. Every other type uses the four-argument summary.
                switch (_tradeType)
                {
                    case InstrumentTypes.FxSpot:
                        netPositionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexCloseNetPositionSummaryWithForwardAndOrders6,
                            _netPositionData.Instrument.Symbol, _netPositionData.Account, tradeType, positionString, netOrdersString, Formatting.FormatDate(valueDate, DateTimeFormatFlags.DateLongMonthAndDay));
                        break;
                    case InstrumentTypes.Forward:
                        if (_tradeLogic.HasForexRtcPrices)
                        {
                            netPositionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexCloseNetPositionSummaryWithForwardAndOrders6,
                                _netPositionData.Instrument.Symbol, _netPositionData.Account, tradeType, positionString, netOrdersString, Formatting.FormatDate(valueDate, DateTimeFormatFlags.DateLongMonthAndDay));
                        }
                        else
                        {
                            netPositionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexCloseNetPositionSummaryWithForward5,
                                _netPositionData.Instrument.Symbol, _netPositionData.Account, tradeType, positionString, Formatting.FormatDate(valueDate, DateTimeFormatFlags.DateLongMonthAndDay));
                        }
                        break;
                    case InstrumentTypes.ForexOption:
                        // The exercise method comes from the contract's CashSettled flag: cash
                        // when set, spot otherwise.
                        string cashSettled = _netPositionData.Contract.CashSettled ? ClientStation.Strings.ExerciseMethodTypeCash : ClientStation.Strings.ExerciseMethodTypeSpot;
                        netPositionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexCloseNetPositionSummaryWithExcercise5,
                            _netPositionData.Instrument.Symbol, _netPositionData.Account, tradeType, positionString, cashSettled);
                        break;

                    default:
                        netPositionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexCloseNetPositionSummary4,
                            _netPositionData.Instrument.Symbol, _netPositionData.Account, tradeType, positionString);
                        break;
                }

                // firstLoad is true only when the box already held text and the new text differs,
                // so the very first fill never raises a message.
                bool firstLoad = textBoxPositionSummary.Text.Length > 0 && textBoxPositionSummary.Text != netPositionSummaryText;
                textBoxPositionSummary.Text = netPositionSummaryText;

                // A change message appears only if the shell is not already showing one. A changed
                // position takes priority over changed net orders.
                // NetOrderAlerterOnSomethingChanged passes the current data as the previous one,
                // so from there only the net-orders message can appear.
                if (firstLoad
                    && !ShellIsShowingMessage())
                {
                    if (prevNetPositionData != null && prevNetPositionData.IsValid
                        && !prevNetPositionData.Equals(_netPositionData))
                    {
                        ShellShowMessage(ClientStation.Strings.PositionDetailsHaveChanged, MessageType.Information);
                    }
                    else if (_netOrdersChanged)
                    {
                        ShellShowMessage(ClientStation.Strings.NetOrderDetailsHaveChanged, MessageType.Information);
                    }
                }
            }
            else
            {
                // The single position branch uses the position's own open price and value date;
                // option types below replace the value date with the spot date.
                string positionString = string.Empty, tradeType = string.Empty;
                DateTime valueDate = _positionData.ValueDate;

                if (_tradeType == InstrumentTypes.FxSpot)
                {
                    tradeType = Strings.ForexTradeSpot;
                    // Single position formats take three arguments, amount, symbol and open price,
                    // unlike the two-argument net versions.
                    string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? PublicStrings.LongPosition3 : PublicStrings.ShortPosition3;
                    positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                        Formatting.FormatAmount(_positionData.Amount), instrument.Symbol,
                        Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false));
                }
                else if (_tradeType == InstrumentTypes.Forward)
                {
                    tradeType = Strings.ForexTradeForward;

                    string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? PublicStrings.LongPosition3 : PublicStrings.ShortPosition3;
                    positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                        Formatting.FormatAmount(_positionData.Amount), instrument.Symbol,
                        Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false));
                    valueDate = _positionData.ValueDate;
                }
                else
                {
                    priceBidAskOrder.DisplayMode = priceBidAsk.DisplayMode = PriceDisplayMode.PointsSplit;
                    Font priceFont = new Font(priceBidAsk.PriceFont.FontFamily, 15.75F);
                    Font pipsFont = new Font(priceBidAsk.PriceFont.FontFamily, 12.0F);
                    priceBidAskOrder.PriceFont = priceBidAsk.PriceFont = priceFont;
                    priceBidAskOrder.PipsFont = priceBidAsk.PipsFont = null;
                    priceBidAskOrder.DeciPipsFont = priceBidAsk.DeciPipsFont = pipsFont;
                    priceBidAskOrder.PriceAlignment = priceBidAsk.PriceAlignment = priceBidAskOrder.PriceButtonPriceAlignment = priceBidAsk.PriceButtonPriceAlignment = ContentAlignment.MiddleCenter;

                    if (_tradeType == InstrumentTypes.ForexOption)
                    {
                        // Vanilla, binary, knock-in and knock-out options show the spot date in
                        // the summary instead of the value date.
                        valueDate = _positionData.SpotDate;
                        tradeType = Strings.ForexTradeOption;
                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition7 : Strings.ForexOptionShortPosition7;
                        string strikeFormat;
                        if (_positionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_positionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException("Invalid put/call");
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                         Formatting.FormatAmount(_positionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_positionData.Contract.Strike, instrument), Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay),
                            expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );
                    }
                    else if (_tradeType == InstrumentTypes.ForexBinary)
                    {
                        valueDate = _positionData.SpotDate;
                        tradeType = Strings.ForexTradeBinaryOption;
                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition7 : Strings.ForexOptionShortPosition7;
                        string strikeFormat;
                        if (_positionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_positionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat,
                         Formatting.FormatAmount(_positionData.Amount), instrument.Symbol,
                            Formatting.FormatStrikePrice(_positionData.Contract.Strike, instrument), Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay),
                            expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );
                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierKnockInOption)
                    {
                        valueDate = _positionData.SpotDate;
                        tradeType = Strings.ForexTradeKnockInOption;

                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition9 : Strings.ForexOptionShortPosition9;
                        string strikeFormat;
                        if (_positionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_positionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();
                        string formatBarrier = GetBarrierFormat(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat, Formatting.FormatAmount(_positionData.Amount), instrument.Symbol, Formatting.FormatStrikePrice(_positionData.Contract.Strike, instrument), formatBarrier, valueBarrier, Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay),
                           expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );


                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierKnockOutOption)
                    {
                        valueDate = _positionData.SpotDate;
                        tradeType = Strings.ForexTradeKnockOutOption;

                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongPosition9 : Strings.ForexOptionShortPosition9;
                        string strikeFormat;
                        if (_positionData.Contract.PutCallType == PutCallType.Put)
                            strikeFormat = Strings.ForexOptionPut;
                        else if (_positionData.Contract.PutCallType == PutCallType.Call)
                            strikeFormat = Strings.ForexOptionCall;
                        else
                            throw new ArgumentException();
                        string formatBarrier = GetBarrierFormat(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat, strikeFormat, Formatting.FormatAmount(_positionData.Amount), instrument.Symbol, Formatting.FormatStrikePrice(_positionData.Contract.Strike, instrument), formatBarrier, valueBarrier, Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay),
                            expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );
                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierNoTouchOption)
                    {
                        // One-touch and no-touch keep the value date, but their summary format
                        // below has no date field.
                        tradeType = Strings.ForexTradeNoTouchOption;

                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongNoStrikePosition7 : Strings.ForexOptionShortNoStrikePosition7;

                        string formatBarrier = GetBarrierFormat(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                            Formatting.FormatAmount(_positionData.Amount), instrument.Symbol, formatBarrier, valueBarrier, Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );

                    }
                    else if (_tradeType == InstrumentTypes.ForexBarrierOneTouchOption)
                    {
                        tradeType = Strings.ForexTradeOneTouchOption;

                        string positionTypeFormat = (_positionData.BuySell == BuySellType.Buy) ? Strings.ForexOptionLongNoStrikePosition7 : Strings.ForexOptionShortNoStrikePosition7;

                        string formatBarrier = GetBarrierFormat(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier);
                        string valueBarrier = GetBarrierValue(_positionData.Contract.LowerBarrier, _positionData.Contract.UpperBarrier, instrument);
                        string expirationCushion = StringHelper.GetLongString(_positionData.Contract.ExpirationCut);

                        positionString = string.Format(CultureInfo.CurrentCulture, positionTypeFormat,
                            Formatting.FormatAmount(_positionData.Amount), instrument.Symbol, formatBarrier, valueBarrier, Formatting.FormatDate(_positionData.Contract.ExpiryDate, DateTimeFormatFlags.DateLongMonthAndDay), expirationCushion,
                            Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument, false)
                            );
                    }

                }

                // Vanilla options add the exercise method from PositionInfo and the date;
                // one-touch and no-touch omit the date; every other type ends with the value date.
                string positionSummaryText;
                if (_tradeType == InstrumentTypes.ForexOption)
                {
                    string cashSettled = _positionData.PositionInfo.CashSettled ? ClientStation.Strings.ExerciseMethodTypeCash : ClientStation.Strings.ExerciseMethodTypeSpot;
                    positionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexClosePositionSummary5, _positionData.PositionId,
                        _positionData.Account, tradeType, positionString, cashSettled, Formatting.FormatDate(valueDate, DateTimeFormatFlags.DateLongMonthAndDay));
                }
                else if (_tradeType == InstrumentTypes.ForexBarrierOneTouchOption ||
                         _tradeType == InstrumentTypes.ForexBarrierNoTouchOption)
                {
                    positionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexClosePositionSummary3, _positionData.PositionId,
                        _positionData.Account, tradeType, positionString);
                }
                else
                {
                    positionSummaryText = string.Format(CultureInfo.CurrentCulture, Strings.ForexClosePositionSummary4, _positionData.PositionId,
                        _positionData.Account, tradeType, positionString, Formatting.FormatDate(valueDate, DateTimeFormatFlags.DateLongMonthAndDay));
                }
                textBoxPositionSummary.Text = positionSummaryText;
            }
        }

        /// <summary>
        /// Sets the shell caption to the module's display name, " - " and a type text: fixed texts
        /// for spot and forward, the option type derived from put/call and barriers for everything
        /// else, or "..." when no instrument is set.
        /// </summary>
        private void UpdateCaption()
        {
            string typeOption;
            if (this._tradeLogic.Instrument != null)
            {
                switch (this._tradeLogic.Instrument.Type)
                {
                    case InstrumentTypes.FxSpot:
                        typeOption = ClientStation.Strings.ModuleExtraTitleSpot;
                        break;

                    case InstrumentTypes.Forward:
                        typeOption = ClientStation.Strings.ModuleExtraTitleForward;
                        break;

                    default:
                        // TradeHelper.GetOptionType receives the current put/call and barrier
                        // values from the trade logic, so the caption follows the selected
                        // contract.
                        OptionType optPos = TradeHelper.GetOptionType(_tradeLogic.Instrument.Type,
                            _tradeLogic.PutCallType, _tradeLogic.LowerBarrier, _tradeLogic.UpperBarrier);
                        typeOption = optPos.GetString();
                        break;
                }
            }
            else
            {
                typeOption = "...";
            }

            this.ShellSetCaption(this.ModuleItem.DisplayName + " - " + typeOption);
        }

        /// <summary>
        /// Updates any UI controls with their enabled state, visibility and format state, based on variables/parameters set
        /// </summary>
        private void UpdateUIState()
        {
            this.SuspendLayout();

            // Cursor priority: a pending trade shows the wait cursor, a pending quote shows the
            // app-starting cursor, and the default is restored only if one of those two was
            // showing, so other cursors are left alone.
            if (_tradeLogic.IsTradePending)
            {
                this.Cursor = Cursors.WaitCursor;
            }
            else if (_tradeLogic.IsQuotePending)
            {
                this.Cursor = Cursors.AppStarting;
            }
            else if (this.Cursor == Cursors.WaitCursor || this.Cursor == Cursors.AppStarting)
            {
                this.Cursor = Cursors.Default;
            }

            // The forwards panel is shown only for forwards, and the max slippage panel only when
            // the trade logic supports it; the panel is enabled only when max slippage is also
            // enabled.
            this.SetDockedPanelVisible(panelForwards, _tradeType == InstrumentTypes.Forward);
            this.SetDockedPanelVisible(panelMaxSlippage, _tradeLogic.SupportsMaxSlippage);
            this.panelMaxSlippage.Enabled = _tradeLogic.SupportsMaxSlippage && _tradeLogic.EnableMaxSlippage;

            // Related-order options apply only to net position closes whose instrument supports
            // orders for the trade sub-type. The checkboxes are enabled only if the alerter has at
            // least one order for the same contract.
            bool haveRelatedOrders = (this.Parameters.IsNetPositionIdValid && _tradeLogic.Instrument != null
                && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType));
            this.SetDockedPanelVisible(this.panelCancelOrders, haveRelatedOrders);
            this.SetDockedPanelVisible(this.panelCancelOrdersOrder, haveRelatedOrders);
            this.checkCancelOrdersAfterTradeOrder.Enabled = this.checkCancelOrdersAfterTrade.Enabled
                = haveRelatedOrders && (_netOrderAlerter.Orders != null && _netOrderAlerter.Orders.Any(order => order.Contract.SameContractAs(_tradeLogic.GetContractParameters(), order.Instrument.Type)));

            // The quick-trade price control can request or cancel quotes and enable quick trade.
            // The order control is given false for both quote actions and only the enable-order
            // actions.
            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAsk,
                _tradeLogic.CanRequestQuote,
                _tradeLogic.CanCancelQuoteRequest,
                _tradeLogic.CanEnableQuickTrade,
                _tradeLogic.CanCancelEnableQuickTrade);

            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAskOrder,
                false,
                false, _tradeLogic.CanEnableOrder,
                _tradeLogic.CanCancelEnableOrder);

            // Parsed as (order mode and net position parameter) ? net data valid : single position
            // data valid, so quick-trade mode and single position closes depend on _positionData.
            bool haveData = _tradeLogic.TradeMode == TradeMode.PlaceOrder && this.Parameters.IsNetPositionIdValid ?
                _netPositionData.IsValid : _positionData.IsValid;

            this.orderTypeSelector.Enabled = haveData;
            this.orderDurationSelector.Enabled = haveData;
            // The order price is editable only for non-market order types.
            this.priceUpDownOrderPrice.Enabled = haveData && _tradeLogic.OrderType != OrderType.MarketPrice;
            // The amount is editable only for a valid net position; a single position close keeps
            // the full amount set in SelectPosition.
            amountSelectorOrder.Enabled = amountSelector.Enabled = this.Parameters.IsNetPositionIdValid && _netPositionData.IsValid;

            this.UpdatePriceButtonText();
            this.UpdatePriceButtonTooltips();
            this.buttonOK.Enabled = _tradeLogic.CanQuickTrade(_buySell);
            this.buttonOKOrder.Enabled = _tradeLogic.CanPlaceOrder;

            // ResumeLayout(true) runs the layout held back since SuspendLayout at the start.
            this.ResumeLayout(true); // needed to execute any pending layout...
        }

        /// <summary>
        /// For a net position the button reads "reduce" when the amount is below the net amount and
        /// "square" otherwise; for example, a net amount of 100,000 with an amount of 40,000 gives
        /// reduce, and 100,000 gives square. For a single position the close text is used unless
        /// the price is a DMA price, in which case the place-order text is used.
        /// </summary>
        private void UpdateActionButtonText()
        {
            if (this.Parameters.IsNetPositionIdValid)
            {
                buttonOKOrder.Text = buttonOK.Text = (_tradeLogic.Amount < _netPositionData.Amount) ? ClientStation.Strings.ActionReduceNetPosition : ClientStation.Strings.ActionSquareNetPosition;
            }
            else
            {
                buttonOKOrder.Text = buttonOK.Text = (!_tradeLogic.IsDmaPrice) ? ClientStation.Strings.ActionClosePosition : ClientStation.Strings.ActionPlaceOrder;
            }
        }

        /// <summary>
        /// Updates only the price control of the active mode. Quick trade passes the max-slippage
        /// price for the current side and whether an advanced order price exists; order mode passes
        /// whether the order type is limit, and the order price. With no trade logic both controls
        /// are reset.
        /// </summary>
        private void UpdatePriceButtonText()
        {
            if (_tradeLogic != null)
            {
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    UIHelper.UpdatePriceControlTexts(this.priceBidAsk, false, _tradeLogic.BuySell,
                        _tradeLogic.CanQuickTrade(_tradeLogic.BuySell),
                        _tradeLogic.SupportsDirectTrade(_tradeLogic.BuySell),
                        _tradeLogic.UseMaxSlippage,
                        _tradeLogic.BuySell == BuySellType.Sell ?
                            _tradeLogic.MaxSlippageAdvancedTradeSellPrice : _tradeLogic.MaxSlippageAdvancedTradeBuyPrice,
                        _tradeLogic.Instrument,
                        _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)),
                        _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade,
                        _tradeLogic.EnableMaxSlippage, false, false);
                }
                else
                {
                    UIHelper.UpdatePriceControlTexts(this.priceBidAskOrder, false, _tradeLogic.BuySell,
                        _tradeLogic.CanPlaceOrderInRelatedToPositionMode, false, _tradeLogic.OrderType == OrderType.Limit,
                        _tradeLogic.OrderPrice, _tradeLogic.Instrument, true,
                        _tradeLogic.CanEnableOrder || _tradeLogic.CanCancelEnableOrder, true, false, false);
                }
            }
            else
            {
                UIHelper.ResetPriceControlTexts(priceBidAsk);
                UIHelper.ResetPriceControlTexts(priceBidAskOrder);
            }
        }

        /// <summary>
        /// Quick trade: the OK tooltip includes advanced order parameters only when a direct trade
        /// is not possible, and null otherwise. Order mode: the tooltip is built from the order
        /// parameters. Both tooltips are cleared when there is no instrument.
        /// </summary>
        private void UpdatePriceButtonTooltips()
        {
            if (_tradeLogic != null
                && _tradeLogic.Instrument != null)
            {
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    UIHelper.SetToolTip(this.ModuleToolTip, buttonOK,
                        UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell,
                                _tradeLogic.CanQuickTrade(_tradeLogic.BuySell),
                                _tradeLogic.Instrument,
                                _tradeLogic.CanDirectTrade(_tradeLogic.BuySell) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)),
                                false, false, double.NaN, false));
                }
                else
                {
                    UIHelper.SetToolTip(this.ModuleToolTip, buttonOKOrder,
                        UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell,
                                _tradeLogic.CanPlaceOrderInRelatedToPositionMode,
                                _tradeLogic.Instrument,
                                _tradeLogic.GetOrderParameters(),
                                false, false, double.NaN, false));
                }
            }
            else
            {
                UIHelper.SetToolTip(this.ModuleToolTip, buttonOK, null);
                UIHelper.SetToolTip(this.ModuleToolTip, buttonOKOrder, null);
            }
        }

        /// <summary>
        /// On the first valid price for the closing side, switches once to the order tab when the
        /// price is DMA or there are RTC prices, the quick-trade tab is selected, the order tab
        /// exists and the side has no advanced order prices. The flag is cleared once a valid price
        /// arrives, whether or not the tab switched; without a valid price the check repeats on the
        /// next data update.
        /// </summary>
        private void UpdateTradeMode()
        {
            if (_isFirstPriceUpdate)
            {
                if (_tradeLogic.HasValidPrice(_tradeLogic.BuySell == BuySellType.Buy ? MarketSide.Ask : MarketSide.Bid))
                {
                    if (_tradeLogic.IsDmaPrice || _tradeLogic.HasForexRtcPrices)
                    {
                        if (tabControlTradeType.SelectedIndex == 0 && tabControlTradeType.Contains(tabPageOrder))
                        {
                            // if no advanced prices
                            if (_tradeLogic.BuySell == BuySellType.Buy
                                && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.OrderTrade)
                                && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopBreakout))
                            {
                                // Selecting index 1 raises
                                // tabControlTradeType_SelectedIndexChanged, which sets the trade
                                // mode to PlaceOrder.
                                this.tabControlTradeType.SelectedIndex = 1;
                            }
                            else if (_tradeLogic.BuySell == BuySellType.Sell
                                && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopLoss)
                                && !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.LimitBreakout))
                            {
                                this.tabControlTradeType.SelectedIndex = 1;
                            }
                        }
                    }
                    _isFirstPriceUpdate = false;
                }
            }
        }

        /// <summary>
        /// Updates the preffered size of this module to contain all the displayed information.
        /// </summary>
        private void UpdatePreferredSize()
        {
            // Returns while the control is hidden or before the trade logic exists.
            if (!this.Visible || _tradeLogic == null)
                return; // we need a little protection when this is called when still initializing...


            // Starts with the tab header height: twice the vertical padding, plus the item height,
            // plus the vertical margin, minus 4. For example, padding 3, item height 18 and margin
            // 6 give 6 + 18 + 6 - 4 = 26.
            int tabControlHeight = 0;

            //calculating the tabControlTradeType height
            tabControlHeight += 2 * this.tabControlTradeType.Padding.Y;
            tabControlHeight += this.tabControlTradeType.ItemSize.Height;
            tabControlHeight += this.tabControlTradeType.Margin.Vertical;
            tabControlHeight -= 4; //because the control is inside the tab control, it's not actually visible

            int tabHeight = 0;

            // Only the active mode's tab is measured. Optional panels count only when visible; the
            // main and button panels, and on the order tab the order input panel, are always
            // counted.
            if (this._tradeLogic.TradeMode == TradeMode.QuickTrade)
            {

                if (panelCost.Visible)
                {
                    tabHeight += panelCost.Height;
                }

                if (panelProfitLoss.Visible)
                {
                    tabHeight += panelProfitLoss.Height;
                }

                if (panelAmount.Visible)
                {
                    tabHeight += panelAmount.Height;
                }

                if (panelForwards.Visible)
                {
                    tabHeight += panelForwards.Height;
                }

                tabHeight += panelMain.Height;

                if (panelMaxSlippage.Visible)
                {
                    tabHeight += panelMaxSlippage.Height;
                }

                if (this.panelCancelOrders.Visible)
                {
                    tabHeight += this.panelCancelOrders.Height;
                }

                tabHeight += panelButtons.Height;

                if (this.panelInfo.Visible)
                {
                    tabHeight += this.panelInfo.Height;
                }

                // Only the height of the tab page changes; its width stays as it is.
                tabPageTrade.Size = new Size(tabPageTrade.Size.Width, tabHeight);
            }
            if (this._tradeLogic.TradeMode == TradeMode.PlaceOrder)
            {
                if (panelCostOrder.Visible)
                {
                    tabHeight += panelCostOrder.Height;
                }

                if (panelProfitLossOrder.Visible)
                {
                    tabHeight += panelProfitLossOrder.Height;
                }

                if (panelAmountOrder.Visible)
                {
                    tabHeight += panelAmountOrder.Height;
                }

                tabHeight += panelOrderInput.Height;
                tabHeight += panelMainOrder.Height;

                if (this.panelCancelOrdersOrder.Visible)
                {
                    tabHeight += this.panelCancelOrdersOrder.Height;
                }

                tabHeight += panelButtonsOrder.Height;

                if (this.panelInfoOrder.Visible)
                {
                    tabHeight += this.panelInfoOrder.Height;
                }

                tabPageOrder.Size = new Size(tabPageTrade.Size.Width, tabHeight);

            }

            // now setting the total height of this control
            tabControlHeight += tabHeight;

            // The total is the header plus tab content. Continuing the example, 26 + 300 of
            // content gives 326, and a 60-pixel top panel makes the module height 386.
            tabControlTradeType.Size = new Size(tabControlTradeType.Size.Width, tabControlHeight);

            int moduleHeight = this.panelTop.Height;
            moduleHeight += this.tabControlTradeType.Size.Height;

            // The preferred width stays as it is; only the height follows the content.
            this.ModulePreferredSize = new ModuleSize(this.ModulePreferredSize.Width, moduleHeight);
        }

        private void UpdateExtraInformation()
        {
            // The amount label gets the unit text for the instrument, built from its current text,
            // or becomes empty without an instrument.
            this.labelAmount.Text = _tradeLogic.Instrument != null ?
                UIHelper.GetUnitText(_tradeLogic.Instrument, this.labelAmount.Text, LabelFormat.Correct) : "";
        }

        /// <summary>
        /// Warns about orders that are linked to what is being closed, but only if the shell is not
        /// already showing a message. Net positions warn when the alerter holds an order for the
        /// same contract. Single positions ask the trade logic, unless it supports quote requests,
        /// in which case the check is skipped.
        /// </summary>
        private void CheckRelatedOrdersWhenClosingPositions()
        {
            if (!ShellIsShowingMessage())
            {
                if (this.Parameters.IsNetPositionIdValid)
                {
                    if (_netOrderAlerter.Orders != null && _netOrderAlerter.Orders.Any(order => order.Contract.SameContractAs(_tradeLogic.GetContractParameters(), order.Instrument.Type)))
                    {
                        ShellShowMessage(ClientStation.Strings.ErrorNetPositionHasRelatedOrders, MessageType.Warning);
                    }
                }
                else if (this.Parameters.IsPositionIdValid)
                {
                    string message;
                    bool rsqIsResposible = _tradeLogic.SupportsRequestQuote;
                    if (!rsqIsResposible
                        && !_tradeLogic.CheckRelatedOrdersWhenClosingPositions(out message))
                    {
                        ShellShowMessage(message, MessageType.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a single position into _positionData and reports why it cannot be closed. The
        /// lookup is by account id when one is given, otherwise by client id. Messages in priority
        /// order: server error text, unknown position, unsupported instrument type, closed
        /// position. The result is the data's validity, forced to false for unsupported or closed
        /// positions.
        /// </summary>
        private bool FindAndValidatePosition(
            int positionId,
            string accountId,
            int clientId,
            out string message)
        {
            message = string.Empty;
            int errorCode = 0;

            // The data is reset first, so a failed lookup cannot leave an earlier position looking
            // valid.
            _positionData.Reset();

            try
            {
                PositionInfo positionInfo;
                if (!string.IsNullOrEmpty(accountId))
                {
                    positionInfo = _positionsAndOrdersCache.GetPositionInfo(positionId, accountId, out errorCode);
                }
                else
                {
                    positionInfo = _positionsAndOrdersCache.GetPositionInfo(positionId, clientId, out errorCode);
                }
                // The data and the trade logic's related position are updated only when the server
                // returns error code 0.
                if (errorCode == 0)
                {
                    _positionData.Update(positionInfo);
                    _tradeLogic.RelatedPosition = positionInfo;
                }
            }
            catch (Exception e)
            {
                // Critical exceptions propagate; any other failure is logged and then reported as
                // an unknown position, because the data stays reset.
                if (Util.IsCriticalException(e))
                    throw;
                ClientStation.Log.Error("ForexClosePosition.FindAndValidatePosition() - failed to get position data", e);
            }

            bool valid = _positionData.IsValid;
            if (errorCode != 0)
            {
                message = UIHelper.GetServerErrorCodeText(errorCode);
            }
            else if (!_positionData.IsValid)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownPosition1, positionId);
            }
            else if (!IsSupportedInstrumentType(_positionData.Instrument.Type))
            {
                message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                valid = false;
            }
            else if (!_positionData.IsOpen)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosed1, positionId);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Loads a single position and sets up the trade logic to close it. Validation failures are
        /// thrown as ClientStationException and handled below by resetting, redrawing and showing
        /// the message. UpdateUIState runs at the end after success and after handled failures, but
        /// not when the user cancels the trade maker prompt.
        /// </summary>
        private void SelectPosition(int openPositionId, string accountId, int clientId)
        {
            this.Reset(true); // reset position data so that everyting is given a chance to refresh when update functions are called

            try
            {
                string errorString;

                if (!FindAndValidatePosition(openPositionId, accountId, clientId, out errorString))
                {
                    throw new ClientStationException(errorString);
                }

                // The closing side is the opposite of the position's side, so a long position is
                // closed by selling.
                _buySell = TradeHelper.OppositeBuySell(_positionData.BuySell);
                _tradeType = _positionData.Instrument.Type;

                InstrumentData instrument = this.Shell.Instruments.GetInstrument(_positionData.Instrument.Symbol, _tradeType);

                if (!instrument.IsValid)
                {
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
                }

                this.UpdateTradeSummary(instrument, null);
                // The amount cannot exceed the position amount in either selector.
                amountSelectorOrder.Maximum = amountSelector.Maximum = _positionData.Amount;

                // Positions with a trade maker id ask for confirmation first; choosing Cancel
                // closes the module and returns before the trade logic is touched.
                if (_positionData.TradeMakerId != 0)
                {
                    var result = UserMessageBox.Show(Strings.TradeMakerPositionCloseWarning,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

                    if (result == DialogResult.Cancel)
                    {
                        this.ShellKillMe();
                        return;
                    }
                }

                // Strategy and contract ids are taken only for vanilla, no-touch and one-touch
                // options; the other types leave them at 0 and so never set them on the trade
                // logic.
                int strategyId = 0, contractId = 0;
                if (_tradeType == InstrumentTypes.ForexOption)
                {
                    strategyId = _positionData.StrategyId;
                    contractId = _positionData.ContractId;
                }
                else if (_tradeType == InstrumentTypes.ForexBarrierNoTouchOption)
                {
                    strategyId = _positionData.StrategyId;
                    contractId = _positionData.ContractId;
                }
                else if (_tradeType == InstrumentTypes.ForexBarrierOneTouchOption)
                {
                    strategyId = _positionData.StrategyId;
                    contractId = _positionData.ContractId;
                }

                try
                {
                    // Properties are set between BeginInit and EndInit, and EndInit sits in
                    // finally so that it runs even when a setter throws.
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = _positionData.Account;
                    _tradeLogic.Instrument = instrument;
                    _tradeLogic.Amount = _positionData.Amount;
                    _tradeLogic.ClosePositionId = _positionData.PositionId;
                    _tradeLogic.RelatedPosition = _positionData.PositionInfo;
                    _tradeLogic.BuySell = _buySell;
                    // The ticket is single-sided, since only the closing side can be traded.
                    _tradeLogic.SingleSidedTicket = true;

                    switch (_tradeType)
                    {
                        // The order type defaults to market price only when market orders are
                        // supported and the user has not chosen a type. The duration is
                        // fill-or-kill for DMA prices when supported, otherwise good-till-cancel
                        // when supported, keeping the current expiry date.
                        case InstrumentTypes.FxSpot:
                            // For spot FX, if market prices are not supported we use limit;
                            // and for market (Prime) prices, we by default select market price since it is the most common
                            if (_tradeLogic.IsSupportedOrderType(OrderType.MarketPrice)
                                && !_tradeLogic.IsOrderTypeSetByUser)
                            {
                                _tradeLogic.OrderType = OrderType.MarketPrice;
                                if (_tradeLogic.IsDmaPrice && _tradeLogic.IsSupportedOrderDuration(DurationType.FillOrKill))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.FillOrKill, _tradeLogic.OrderDuration.ExpiryDate, DurationPeriod.None);
                                }
                                else if (_tradeLogic.IsSupportedOrderDuration(DurationType.GoodTillCancel))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.GoodTillCancel, _tradeLogic.OrderDuration.ExpiryDate, DurationPeriod.None);
                                }
                            }
                            break;
                        case InstrumentTypes.Forward:
                            _tradeLogic.ForwardDate = _positionData.Contract.ForwardDate;
                            break;

                        case InstrumentTypes.ForexOption:
                            _tradeLogic.PutCallType = _positionData.Contract.PutCallType;
                            _tradeLogic.Strike = _positionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _positionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _positionData.Contract.ExpirationCut;
                            // Vanilla and binary options have both barriers switched off.
                            _tradeLogic.IsLowerBarrierActive = false;
                            _tradeLogic.IsUpperBarrierActive = false;
                            _tradeLogic.CashSettled = _positionData.PositionInfo.CashSettled;
                            if (contractId > 0)
                            {
                                _tradeLogic.ContractId = contractId;
                            }
                            if (strategyId != 0)
                            {
                                // A strategy id is applied only when it is a defined
                                // ForexOptionStrategyTypes value; any other non-zero id is logged
                                // as a warning and ignored.
                                if (System.Enum.IsDefined(typeof(ForexOptionStrategyTypes), strategyId))
                                {
                                    _tradeLogic.StrategyType = (ForexOptionStrategyTypes)strategyId;
                                }
                                else
                                {
                                    ClientStation.Log.Warn($"Unknown Forex Options Strategy Type. Strategy ID = { strategyId }.");
                                }
                            }
                            break;
                        case InstrumentTypes.ForexBinary:
                            _tradeLogic.PutCallType = _positionData.Contract.PutCallType;
                            _tradeLogic.Strike = _positionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _positionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _positionData.Contract.ExpirationCut;
                            _tradeLogic.IsLowerBarrierActive = false;
                            _tradeLogic.IsUpperBarrierActive = false;
                            break;

                        case InstrumentTypes.ForexBarrierKnockInOption:
                        case InstrumentTypes.ForexBarrierKnockOutOption:
                            _tradeLogic.PutCallType = _positionData.Contract.PutCallType;
                            _tradeLogic.Strike = _positionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _positionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _positionData.Contract.ExpirationCut;
                            double lowerBarrier = _positionData.Contract.LowerBarrier;
                            double upperBarrier = _positionData.Contract.UpperBarrier;
                            // Each barrier is active only when its value is positive; for example,
                            // lower 0 and upper 1.25 activate only the upper barrier. Barriers are
                            // not auto-located, so the position's own values are kept.
                            _tradeLogic.AutoLocateSingleBarrier = false;
                            _tradeLogic.IsLowerBarrierActive = lowerBarrier > 0;
                            _tradeLogic.IsUpperBarrierActive = upperBarrier > 0;
                            _tradeLogic.LowerBarrier = lowerBarrier;
                            _tradeLogic.UpperBarrier = upperBarrier;
                            break;
                        case InstrumentTypes.ForexBarrierNoTouchOption:
                        case InstrumentTypes.ForexBarrierOneTouchOption:
                            _tradeLogic.PutCallType = _positionData.Contract.PutCallType;
                            _tradeLogic.ExpiryDate = _positionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _positionData.Contract.ExpirationCut;
                            lowerBarrier = _positionData.Contract.LowerBarrier;
                            upperBarrier = _positionData.Contract.UpperBarrier;
                            _tradeLogic.AutoLocateSingleBarrier = false;
                            _tradeLogic.IsLowerBarrierActive = lowerBarrier > 0;
                            _tradeLogic.IsUpperBarrierActive = upperBarrier > 0;
                            _tradeLogic.LowerBarrier = lowerBarrier;
                            _tradeLogic.UpperBarrier = upperBarrier;
                            if (contractId > 0)
                            {
                                _tradeLogic.ContractId = contractId;
                            }
                            if (strategyId != 0)
                            {
                                if (System.Enum.IsDefined(typeof(ForexOptionStrategyTypes), strategyId))
                                {
                                    _tradeLogic.StrategyType = (ForexOptionStrategyTypes)strategyId;
                                }
                                else
                                {
                                    ClientStation.Log.Warn($"Unknown Forex Options Strategy Type. Strategy ID = { strategyId }.");
                                }
                            }
                            break;
                    }
                }
                catch (ArgumentException excpt)
                {
                    ClientStation.Log.Error("ForexClosePosition.SelectPosition - error setting trade properties", excpt);
                    if (!string.IsNullOrEmpty(excpt.Message))
                    {
                        this.ShellShowMessage(excpt.Message, MessageType.Error);
                    }
                    else
                    {
                        this.ShellShowMessage(
                            string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId), MessageType.Error);
                    }
                }
                finally
                {
                    _tradeLogic.EndInit();
                }
            }

            catch (ClientStationException excpt)
            {
                ClientStation.Log.Warn("ForexClosePosition.SelectPosition - cannot select position: '"
                    + openPositionId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'", excpt);
                // After a lookup failure everything is reset, including the net position data, and
                // the cleared view is drawn before the error appears.
                this.Reset(true);
                this.UpdateUIData();
                this.ShellShowMessage(excpt.Message, MessageType.Error);
            }
            catch (ArgumentException excpt)
            {
                ClientStation.Log.Error("ForexClosePosition.SelectPosition() - error selecting position", excpt);
                this.Reset(true);
                this.UpdateUIData();
                this.ShellShowMessage(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId),
                    MessageType.Error);
            }

            this.UpdateUIState();
        }

        /// <summary>
        /// Accepts spot, forward and every type that Instrument.IsForexOption accepts;
        /// FindAndValidatePosition and FindAndValidateNetPosition reject anything else.
        /// </summary>
        private static bool IsSupportedInstrumentType(
            InstrumentTypes instrumentType)
        {
            return instrumentType == InstrumentTypes.FxSpot ||
                   instrumentType == InstrumentTypes.Forward ||
                   Instrument.IsForexOption(instrumentType);
        }

        /// <summary>
        /// Loads a net position into _netPositionData by fetching the account's net position list,
        /// filtered to the trade logic's supported instrument types, and finding the entry with an
        /// equal NetPositionId. Messages in priority order: server error text, unknown net
        /// position, unsupported type. Unlike single positions there is no open check.
        /// </summary>
        private bool FindAndValidateNetPosition(
            string netPositionId,
            string accountId,
            out string message)
        {
            message = string.Empty;
            int errorCode = 0;

            try
            {
                NetPositionInfoList positions = _positionsAndOrdersCache.GetNetPositionInfoList(accountId, null, _tradeLogic.SupportedInstrumentTypes, out errorCode);

                if (positions != null)
                {
                    NetPositionInfo positionInfo = positions.Find(o => o.NetPositionId == netPositionId);
                    _netPositionData.Update(positionInfo);
                }
            }
            catch (Exception e)
            {
                // Critical exceptions propagate; other failures are logged and leave the data
                // invalid.
                if (Util.IsCriticalException(e))
                    throw;
                ClientStation.Log.Error("ForexCloseNetPosition.FindAndValidateNetPosition() - failed to get net position data", e);
            }

            bool valid = _netPositionData.IsValid;
            if (errorCode != 0)
            {
                message = UIHelper.GetServerErrorCodeText(errorCode);
            }
            else if (!_netPositionData.IsValid)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, netPositionId);
            }
            else if (!IsSupportedInstrumentType(_netPositionData.Instrument.Type))
            {
                message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Loads a net position and sets up the trade logic to close it. The early returns for
        /// related orders and reserved positions skip the final UpdateUIState.
        /// </summary>
        private void SelectNetPosition(string netPositionId, string accountId)
        {
            // A copy of the previous data is taken before the reset, so UpdateTradeSummary can
            // tell whether the position changed and show its message.
            OpenNetPositionData prevNetPositionData = new OpenNetPositionData(_netPositionData);
            _netPositionData.Reset(); // reset net position data so that everyting is given a chance to refresh when update functions are called
            try
            {
                string errorString;

                if (!FindAndValidateNetPosition(netPositionId, accountId, out errorString))
                {
                    throw new ClientStationException(errorString);
                }
                _tradeType = _netPositionData.Instrument.Type;
                InstrumentData instrument = this.Shell.Instruments.GetInstrument(_netPositionData.Instrument.Symbol, _tradeType);

                if (!instrument.IsValid)
                {
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
                }

                // The closing side is the opposite of the net position's side.
                _buySell = TradeHelper.OppositeBuySell(_netPositionData.BuySell);
                this.UpdateTradeSummary(instrument, prevNetPositionData);
                amountSelectorOrder.Maximum = amountSelector.Maximum = _netPositionData.Amount; // setting the maximum to abs value in the spin edit

                // A net position that contains related orders gets an error and is not loaded into
                // the trade logic.
                if (_netPositionData.ContainsRelatedOrders)
                {
                    ShellShowMessage(Strings.RelatedOrdersError, MessageType.Error);
                    return;
                }

                // With reserved positions, Reset(false) clears the instrument, type and side but
                // keeps the net data behind the summary just shown.
                if (_netPositionData.ContainsReservedPositions)
                {
                    Reset(false);
                    ShellShowMessage(ClientStation.Strings.ReservedPositionsError, MessageType.Error);
                    return;
                }

                try
                {
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = _netPositionData.Account;
                    _tradeLogic.Instrument = instrument;
                    _tradeLogic.Amount = _netPositionData.Amount;
                    // The trade logic receives the net position as an amount signed by side
                    // through AmountHelper, together with the average open price.
                    _tradeLogic.NetPosition = new NetPosition(AmountHelper.SignedAmount(_netPositionData.Amount, _netPositionData.BuySell), _netPositionData.AverageOpenPrice);
                    _tradeLogic.BuySell = _buySell;
                    _tradeLogic.SingleSidedTicket = true;

                    switch (_tradeType)
                    {
                        case InstrumentTypes.FxSpot:
                            // For spot FX, if market prices are not supported we use limit;
                            // and for market (Prime) prices, we by default select market price since it is the most common
                            if (_tradeLogic.IsSupportedOrderType(OrderType.MarketPrice)
                                && !_tradeLogic.IsOrderTypeSetByUser)
                            {
                                _tradeLogic.OrderType = OrderType.MarketPrice;
                                if (_tradeLogic.IsDmaPrice && _tradeLogic.IsSupportedOrderDuration(DurationType.FillOrKill))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.FillOrKill, _tradeLogic.OrderDuration.ExpiryDate, DurationPeriod.None);
                                }
                                else if (_tradeLogic.IsSupportedOrderDuration(DurationType.GoodTillCancel))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.GoodTillCancel, _tradeLogic.OrderDuration.ExpiryDate, DurationPeriod.None);
                                }
                            }

                            break;
                        case InstrumentTypes.Forward:
                            _tradeLogic.ForwardDate = _netPositionData.Contract.ForwardDate;
                            break;

                        case InstrumentTypes.ForexOption:
                            _tradeLogic.PutCallType = _netPositionData.Contract.PutCallType;
                            _tradeLogic.Strike = _netPositionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _netPositionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _netPositionData.Contract.ExpirationCut;
                            _tradeLogic.IsLowerBarrierActive = false;
                            _tradeLogic.IsUpperBarrierActive = false;
                            // For net positions the cash-settled flag comes from the contract,
                            // while single positions take it from PositionInfo.
                            _tradeLogic.CashSettled = _netPositionData.Contract.CashSettled;
                            break;
                        case InstrumentTypes.ForexBinary:
                            _tradeLogic.PutCallType = _netPositionData.Contract.PutCallType;
                            _tradeLogic.Strike = _netPositionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _netPositionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _netPositionData.Contract.ExpirationCut;
                            _tradeLogic.IsLowerBarrierActive = false;
                            _tradeLogic.IsUpperBarrierActive = false;
                            break;

                        case InstrumentTypes.ForexBarrierKnockInOption:
                        case InstrumentTypes.ForexBarrierKnockOutOption:
                            _tradeLogic.PutCallType = _netPositionData.Contract.PutCallType;
                            _tradeLogic.Strike = _netPositionData.Contract.Strike;
                            _tradeLogic.ExpiryDate = _netPositionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _netPositionData.Contract.ExpirationCut;
                            double lowerBarrier = _netPositionData.Contract.LowerBarrier;
                            double upperBarrier = _netPositionData.Contract.UpperBarrier;
                            _tradeLogic.AutoLocateSingleBarrier = false;
                            _tradeLogic.IsLowerBarrierActive = lowerBarrier > 0;
                            _tradeLogic.IsUpperBarrierActive = upperBarrier > 0;
                            _tradeLogic.LowerBarrier = lowerBarrier;
                            _tradeLogic.UpperBarrier = upperBarrier;
                            break;
                        case InstrumentTypes.ForexBarrierNoTouchOption:
                        case InstrumentTypes.ForexBarrierOneTouchOption:
                            _tradeLogic.PutCallType = _netPositionData.Contract.PutCallType;
                            _tradeLogic.ExpiryDate = _netPositionData.Contract.ExpiryDate;
                            _tradeLogic.ExpirationCut = _netPositionData.Contract.ExpirationCut;
                            lowerBarrier = _netPositionData.Contract.LowerBarrier;
                            upperBarrier = _netPositionData.Contract.UpperBarrier;
                            _tradeLogic.AutoLocateSingleBarrier = false;
                            _tradeLogic.IsLowerBarrierActive = lowerBarrier > 0;
                            _tradeLogic.IsUpperBarrierActive = upperBarrier > 0;
                            _tradeLogic.LowerBarrier = lowerBarrier;
                            _tradeLogic.UpperBarrier = upperBarrier;
                            break;
                    }
                }
                catch (ArgumentException excpt)
                {
                    ClientStation.Log.Error("ForexCloseNetPosition.SelectNetPosition - error setting trade properties", excpt);
                    if (!string.IsNullOrEmpty(excpt.Message))
                    {
                        this.ShellShowMessage(excpt.Message, MessageType.Error);
                    }
                    else
                    {
                        this.ShellShowMessage(
                            string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, netPositionId), MessageType.Error);
                    }
                }
                finally
                {
                    // UI data is refreshed before EndInit, whether the setters succeeded or threw
                    // ArgumentException.
                    this.UpdateUIData();
                    _tradeLogic.EndInit();
                }
            }
            catch (ClientStationException excpt)
            {
                // Failures reset everything, including the single position data, and draw the
                // cleared view before showing the message.
                ClientStation.Log.Warn("ForexCloseNetPosition.SelectNetPosition - cannot select net position: '"
                    + netPositionId.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'", excpt);
                this.Reset(true);
                this.UpdateUIData();
                this.ShellShowMessage(excpt.Message, MessageType.Error);
            }
            catch (ArgumentException excpt)
            {
                ClientStation.Log.Error("ForexCloseNetPosition.SelectNetPosition() - error looking up net position", excpt);
                this.Reset(true);
                this.UpdateUIData();
                this.ShellShowMessage(
                    string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, netPositionId),
                    MessageType.Error);
            }

            this.UpdateUIState();
        }

        /// <summary>
        /// Both barriers positive give the double-barrier text. Exactly one positive with the other
        /// exactly 0 gives single. Anything else, such as both 0, gives an empty string. For
        /// example, (1.10, 0) gives single.
        /// </summary>
        private string GetBarrierFormat(double lower, double upper)
        {
            if (lower > 0 && upper > 0)
            {
                return Strings.ForexOptionDoubleBarrier;
            }
            else if ((lower == 0 && upper > 0) || (lower > 0 && upper == 0))
            {
                return Strings.ForexOptionSingleBarrier;
            }
            return "";
        }

        /// <summary>
        /// Delegates the formatting of the barrier values to StringHelper with the instrument.
        /// </summary>
        private string GetBarrierValue(double lower, double upper, InstrumentData instrument)
        {
            return StringHelper.GetOptionBarrierString(
                lower, upper, instrument);
        }

        /// <summary>
        /// Maps the trade logic's message kinds onto the shell's user message types; any other kind
        /// is shown as None.
        /// </summary>
        private void ShowUserMessage(
            MessageEventArgs e)
        {
            MessageType messageType = MessageType.None;
            switch (e.MessageType)
            {
                case Dalneza.FrontEnd.ClientStation.MessageType.Information:
                    messageType = MessageType.Information;
                    break;
                case Dalneza.FrontEnd.ClientStation.MessageType.Warning:
                    messageType = MessageType.Warning;
                    break;
                case Dalneza.FrontEnd.ClientStation.MessageType.Error:
                    messageType = MessageType.Error;
                    break;
            }
            this.ShellShowMessage(e.Text, messageType);
        }

        /// <summary>
        /// Points Enter and Escape at the OK and Cancel buttons of the active tab. It does nothing
        /// without a parent form or trade logic.
        /// </summary>
        private void UpdateParentFormButtons()
        {
            if (this.ParentForm == null || _tradeLogic == null)
            {
                return;
            }

            if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
            {
                this.ParentForm.AcceptButton = this.buttonOK;
                this.ParentForm.CancelButton = this.buttonCancel;
            }
            else if (_tradeLogic.TradeMode == TradeMode.PlaceOrder)
            {
                this.ParentForm.AcceptButton = this.buttonOKOrder;
                this.ParentForm.CancelButton = this.buttonCancelOrder;
            }
        }

        /// <summary>
        /// Keeps the order tab only for spot or forward with RTC prices, or spot with a DMA price.
        /// The removal test is the negation of the add test, and with no instrument the tab is left
        /// as it is. For example, a forward with RTC prices keeps it, and a vanilla option loses
        /// it.
        /// </summary>
        private void HideShowOrderTab()
        {
            if (tabControlTradeType.Controls.Contains(this.tabPageOrder))
            {
                if (_tradeLogic.Instrument != null && (!_tradeLogic.HasForexRtcPrices || (_tradeLogic.Instrument.Type != InstrumentTypes.FxSpot && _tradeLogic.Instrument.Type != InstrumentTypes.Forward)) && (!_tradeLogic.IsDmaPrice || _tradeLogic.Instrument.Type != InstrumentTypes.FxSpot))
                {
                    this.tabControlTradeType.Controls.Remove(this.tabPageOrder);
                }
            }
            else
            {
                if (_tradeLogic.Instrument != null && ((_tradeLogic.HasForexRtcPrices && (_tradeLogic.Instrument.Type == InstrumentTypes.FxSpot || _tradeLogic.Instrument.Type == InstrumentTypes.Forward)) || (_tradeLogic.IsDmaPrice && _tradeLogic.Instrument.Type == InstrumentTypes.FxSpot)))
                {
                    this.tabControlTradeType.Controls.Add(this.tabPageOrder);
                }
            }
        }

        /// <summary>
        /// Forwards with RTC prices in order mode allow only market orders; every other case allows
        /// limit and market.
        /// </summary>
        private void UpdateSupportedOrderTypes()
        {
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward && _tradeLogic.HasForexRtcPrices && _tradeLogic.TradeMode == TradeMode.PlaceOrder)
            {
                _tradeLogic.SetSupportedOrderTypesFilter(_supportedOrderTypesForwardsRtcOrder);
            }
            else
            {
                _tradeLogic.SetSupportedOrderTypesFilter(_supportedOrderTypes);
            }
        }

        /// <summary>
        /// Sets up conversion rates from the instrument currency to the account currency. Equal
        /// currency codes (including both null) give a rate of 1, a cut of 0 and an empty
        /// subscription list. Otherwise both values reset to NaN until the feeds deliver; the pair
        /// is subscribed, and a cut percentage is requested only when the account has a cut profile
        /// and an instrument is set.
        /// </summary>
        private void RefreshExchangeRates()
        {
            HashSet<CurrencyPair> exchangeRates = new HashSet<CurrencyPair>();
            HashSet<ExchangeRateCutRequest> exchangeRateCutRequests = new HashSet<ExchangeRateCutRequest>();
            if (InstrumentCurrencyCode == AccountBaseCurrencyCode)
            {
                this.CurrentExchangeRateInstrumentToAccountRaw = 1;
                this.CurrentExchangeRateInstrumentToAccountCutPercent = 0;
            }
            else
            {
                this.CurrentExchangeRateInstrumentToAccountRaw = double.NaN;
                this.CurrentExchangeRateInstrumentToAccountCutPercent = double.NaN;
                CurrencyPair currencyPair = new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode);
                if (!string.IsNullOrEmpty(currencyPair.ToString()))
                    exchangeRates.Add(currencyPair);


                if (_tradeLogic.AccountObject.CurrencyCutProfileId != 0 && _tradeLogic.Instrument != null)
                {
                    exchangeRateCutRequests.Add(new ExchangeRateCutRequest
                    {
                        CurrencyPair = currencyPair,
                        CurrencyCutProfileId = _tradeLogic.AccountObject.CurrencyCutProfileId,
                        ContractTypeOfPosition = InstrumentData.GetContractType(_tradeLogic.Instrument.Type)
                    });
                    _exchangeRateCutPercentageManager.RequestExchangeRateCutPercentages(exchangeRateCutRequests);
                }
            }
            // The subscription list is passed in both branches, so with equal currencies an empty
            // set is passed.
            _exchangeRateManager.SubscribeList(ExchangeRateManager_PriceChanged, exchangeRates);
        }

        /// <summary>
        /// Binary, one-touch and no-touch options use the instrument's trade currency, other types
        /// its currency. Without an instrument it falls back to the first related position of a
        /// valid net position, then to the single position's currency, else null.
        /// </summary>
        private string InstrumentCurrencyCode
        {
            get
            {
                if (_tradeLogic.Instrument != null)
                {
                    switch (_tradeLogic.Instrument.Type)
                    {
                        case InstrumentTypes.ForexBinary:
                        case InstrumentTypes.ForexBarrierOneTouchOption:
                        case InstrumentTypes.ForexBarrierNoTouchOption:
                            return _tradeLogic.Instrument.GetTradeCurrency();
                        default:
                            return _tradeLogic.Instrument.Currency;
                    }
                }
                else
                {
                    if (this.Parameters.IsNetPositionIdValid && _netPositionData.IsValid && _netPositionData.RelatedPositions != null)
                    {
                        return _netPositionData.RelatedPositions[0].CurrencyCode;
                    }

                    if (this.Parameters.IsPositionIdValid && _positionData.IsValid)
                    {
                        return _positionData.PositionInfo.CurrencyCode;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the base currency from the account object, so the trade logic's account must be
        /// set before this is used.
        /// </summary>
        private string AccountBaseCurrencyCode
        {
            get
            {
                return _tradeLogic.AccountObject.BaseCurrency;
            }
        }

        /// <summary>
        /// The cost link is enabled only with a valid instrument, a non-empty account and an
        /// available trading conditions module, the module that Cost_LinkClicked launches.
        /// </summary>
        private void UpdateCostLabels()
        {
            labelCostOrder.Enabled = labelCost.Enabled = _tradeLogic != null
                && _tradeLogic.Instrument != null
                && _tradeLogic.Instrument.IsValid
                && !string.IsNullOrEmpty(_tradeLogic.Account) &&
                (Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true, null) != null);
        }

        /// <summary>
        /// Tracks the net orders reported for the current instrument, contract and account. Without
        /// a valid instrument and account, the net orders become unknown. Events for other
        /// instruments, contracts or accounts, or for instruments not supporting orders, also set
        /// the net orders to null.
        /// </summary>
        private void NetOrderAlerterOnSomethingChanged(object sender, InstrumentAlerterEventArgs<NetOrdersDetails, InstrumentContract> eventArgs)
        {
            if (_tradeLogic == null
                || _tradeLogic.Instrument == null
                || !_tradeLogic.Instrument.IsValid
                || _tradeLogic.Account == null)
            {
                _netOrders = null;
                this.PopulateToCover();
                return;
            }

            NetOrders newNetOrders;
            if (NetOrdersAlerter.NetOrdersMatches(eventArgs.Data, _tradeLogic.Instrument, _tradeLogic.GetContractParameters(), _tradeLogic.Account)
                && _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType))
            {
                newNetOrders = eventArgs.Data.NetOrders;
            }
            else
            {
                newNetOrders = null;
            }

            // A change is flagged only when both the old and new values are known and the long or
            // short amount differs; for example, short 100,000 going to 50,000 is a change, while
            // the first report is not.
            _netOrdersChanged = _netOrders != null && newNetOrders != null &&
                (_netOrders.Long != newNetOrders.Long || _netOrders.Short != newNetOrders.Short);

            _netOrders = newNetOrders;

            // The summary, the to-cover amounts and the related-order warning are all refreshed
            // from the new value.
            this.UpdateTradeSummary(_tradeLogic.Instrument, _netPositionData);

            this.PopulateToCover();

            this.CheckRelatedOrdersWhenClosingPositions();
        }

        /// <summary>
        /// Sets both selectors' to-cover amount to the net orders' to-cover amount plus the
        /// selector's net position amount; for example, 20,000 and 100,000 give 120,000. With no
        /// net orders it is NaN.
        /// </summary>
        private void PopulateToCover()
        {
            double amount;
            if (_netOrders == null || this.amountSelector.NetPositionAmount == double.NaN)
            {
                amount = double.NaN;
            }
            else
            {
                amount = _netOrders.ToCover + amountSelector.NetPositionAmount;
            }
            amountSelectorOrder.ToCoverAmount = amountSelector.ToCoverAmount = amount;
        }

        /// <summary>
        /// Errors from the net order alerter are shown as error messages.
        /// </summary>
        private void NetOrderAlerterOnUserError(object sender, ErrorMessageEventArgs e)
        {
            ShellShowMessage(e.Message, MessageType.Error);
        }

        /// <summary>
        /// Reacts to a refreshed positions list. For a net position it rechecks the member
        /// positions and reloads when they changed. For a single position it loads it the first
        /// time, then revalidates it on later refreshes. The cursor returns to default at the end.
        /// </summary>
        private void PositionsAndOrdersCache_PositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (this.Parameters.IsNetPositionIdValid && this._netPositionData.IsValid)
            {
                int errorCode;
                // Fetches the account's positions for the net position's symbol and instrument
                // type.
                PositionInfoList positions = this._positionsAndOrdersCache.GetPositionInfoList(this._netPositionData.Account, this._netPositionData.Instrument.Symbol, this._netPositionData.Instrument.Type, out errorCode);

                bool positionContainsRelatedOrders = false;
                bool positionContainsReservedPositions = false;
                // A member position with a related order in either slot marks related orders; a
                // positive trade maker id marks reserved positions.
                foreach (var position in positions)
                {
                    if (position.NetPositionId == this._netPositionData.NetPositionId)
                    {
                        positionContainsRelatedOrders = positionContainsRelatedOrders
                            || position.RelatedOrderId > 0 || position.SecondRelatedOrderId > 0;
                        positionContainsReservedPositions = positionContainsReservedPositions || position.TradeMakerId > 0;
                    }
                }
                // Member positions are kept in execution-time order, so the comparison with the
                // stored list follows the same order.
                var loadPositions = new PositionInfoList(positions.Where(p => p.NetPositionId == this._netPositionData.NetPositionId).OrderBy(p => p.ExecutionTime), true); // refiting is needed

                // The net position is re-selected only when a flag or the member list differs,
                // which avoids reloading the trade logic on every cache refresh.
                bool forceSelectNetPosition =
                    this._netPositionData.ContainsRelatedOrders != positionContainsRelatedOrders
                    || this._netPositionData.ContainsReservedPositions != positionContainsReservedPositions
                    || !Algorithms.AreEquivalent(this._netPositionData.RelatedPositions, loadPositions);

                if (forceSelectNetPosition)
                {
                    this._netPositionData.ContainsRelatedOrders = positionContainsRelatedOrders;
                    this._netPositionData.ContainsReservedPositions = positionContainsReservedPositions;
                    this._netPositionData.RelatedPositions = loadPositions;
                    this.SelectNetPosition(_netPositionData.NetPositionId, _netPositionData.Account);
                    this.UpdateUIData();
                }
            }
            else if (this.Parameters.IsPositionIdValid)
            {
                // Position id 0 means the position has not been loaded yet. The account is used
                // when the parameter is valid; otherwise the client id parameter is used, or the
                // connection's client id.
                if (this._positionData.PositionId == 0)
                {
                    if (this.Parameters.IsPositionIdValid)
                    {
                        this.SelectPosition(this.Parameters.PositionId, (this.Parameters.IsAccountValid) ? this.Parameters.Account : "",
                            (this.Parameters.IsClientIdValid) ? this.Parameters.ClientId : this.ServerConnection.ClientId);
                        // SelectPosition can call ShellKillMe when the user declines the trade
                        // maker prompt, so the module may be disposed by the time it returns.
                        if (this.IsDisposed)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    string message;
                    // Later refreshes revalidate with the stored account and client -1. A failure,
                    // such as the position having been closed, clears the view and shows the
                    // reason.
                    if (!FindAndValidatePosition(this._positionData.PositionId, this._positionData.Account, -1, out message))
                    {
                        this.Reset(true);
                        this.ShellShowMessage(message, MessageType.Error);
                        this.UpdateUIData();
                        UpdateUIState();
                    }
                }

                // Related orders are checked after every single position refresh, so new linked
                // orders trigger the warning.
                CheckRelatedOrdersWhenClosingPositions();
            }

            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Reacts to a refreshed net positions list by re-selecting the net position named in the
        /// parameters; when it is valid, the single positions list is refreshed with
        /// PositionsListUpdated as callback so related orders and reserved positions get checked.
        /// Without a valid net position id the module shows an unknown net position error.
        /// </summary>
        private void PositionsAndOrdersCache_NetPositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (this.Parameters.IsNetPositionIdValid)
            {
                this.SelectNetPosition(this.Parameters.NetPositionId, this.Parameters.Account);
                if (this._netPositionData.IsValid)
                {
                    CacheResult cacheResult = this._positionsAndOrdersCache.RefreshPositionsList(this.Parameters.Account, this.PositionsAndOrdersCache_PositionsListUpdated, new CacheLookAheadData { AccountId = this.Parameters.Account });
                    // Connection and request failures are shown and logged; other cache results
                    // are ignored here.
                    switch (cacheResult)
                    {
                        case CacheResult.NotConnected:
                        case CacheResult.CacheRequestError:
                        case CacheResult.CacheRequestFailed:
                            this.ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, MessageType.Error);
                            ClientStation.Log.Warn("ForexClosePosition: Unable to refresh position list. Cache result = " + cacheResult);
                            break;
                    }
                }
            }
            else
            {
                string message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, this.Parameters.NetPositionId);
                this.Reset(true);
                this.ShellShowMessage(message, MessageType.Error);
                this.UpdateUIData();
                UpdateUIState();
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Keeps the action button text unchanged while a trade is pending, refreshes all data and
        /// then checks whether to switch to the order tab.
        /// </summary>
        private void TradeLogic_TradeDataUpdated(
            object sender,
            EventArgs e)
        {
            if (!_tradeLogic.IsTradePending)
            {
                UpdateActionButtonText();
            }
            this.UpdateUIData();

            UpdateTradeMode();
        }

        /// <summary>
        /// Every trade state change recomputes enabled state, visibility and the cursor.
        /// </summary>
        private void TradeLogic_TradeStateUpdated(
            object sender,
            EventArgs e)
        {
            this.UpdateUIState();
        }

        /// <summary>
        /// The placed order's id is passed so that it is left out of any cancellation that follows.
        /// </summary>
        private void TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            this.ClosingTradeCompleted(e.Account, e.OrderId);
        }

        /// <summary>
        /// An executed trade has no order to exclude, so the default id -1 is used.
        /// </summary>
        private void TradeObject_TradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            this.ClosingTradeCompleted(e.Account);
        }

        /// <summary>
        /// Resets the cursor, notifies the shell when position ids are valid, optionally launches
        /// order cancellation and closes the module. When the cancel checkbox of the active mode is
        /// checked, the ids of all alerter orders for the same contract, except excluedOrderId, are
        /// sent to the cancel orders module; for example, orders 11 and 12 with 12 just placed give
        /// {11}.
        /// </summary>
        private void ClosingTradeCompleted(string accountId, int excluedOrderId = -1)
        {
            this.Cursor = Cursors.Default;

            if (this.Parameters.IsPositionIdsValid)
            {
                this.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PositionDeleted, this.Parameters.PositionId));
            }

            if ((_tradeLogic.TradeMode == TradeMode.QuickTrade && checkCancelOrdersAfterTrade.Checked) || (_tradeLogic.TradeMode == TradeMode.PlaceOrder && checkCancelOrdersAfterTradeOrder.Checked))
            {
                ModuleParameters cancelParams = new ModuleParameters { Account = accountId };
                foreach (var order in _netOrderAlerter.Orders.Where(order => order.Contract.SameContractAs(_tradeLogic.GetContractParameters(), order.Instrument.Type)))
                {
                    if (order.OrderId != excluedOrderId)
                        cancelParams.OrderIds.Add(order.OrderId);
                }
                this.Shell.LaunchModule("Trade.All.CancelOrders", cancelParams, LaunchState.Normal, this.ModuleStatistics);
            }

            // The module closes in every case once the closing trade or order is done.
            this.ShellKillMe();
        }

        /// <summary>
        /// Forwards trade logic messages to the shell through the message type mapping.
        /// </summary>
        private void TradeLogic_UserMessage(
            object sender,
            MessageEventArgs e)
        {
            ShowUserMessage(e);
        }

        /// <summary>
        /// Order approval is handed to the shared approval dialog.
        /// </summary>
        private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        /// <summary>
        /// Pre-trade disclaimers are shown through the shared helper with the shell.
        /// </summary>
        private void TradeLogic_ShowPreTradeDisclaimer(
            object sender,
            ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(this.Shell, e);
        }

        #endregion

        #region Exchange rates/Slippage events

        /// <summary>
        /// Logs each update and accepts it only for the instrument-to-account pair, a non-empty
        /// account currency and a mid that differs from the stored rate. Only then is the rate
        /// stored and the UI redrawn, so repeated identical ticks cause no redraw.
        /// </summary>
        private void ExchangeRateManager_PriceChanged(object sender, ExchangeRateUpdateEventArgs args)
        {
            ClientStation.Log.TraceFormat("Exchange rate feed update for {0}/{1}: {2}",
                args.CurrencyPair.FromCurrency, args.CurrencyPair.ToCurrency, args.Mid);

            if (args.CurrencyPair.FromCurrency == this.InstrumentCurrencyCode
                && args.CurrencyPair.ToCurrency == this.AccountBaseCurrencyCode
                && !string.IsNullOrEmpty(this.AccountBaseCurrencyCode)
                && this.CurrentExchangeRateInstrumentToAccountRaw != args.Mid)
            {
                this.CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
                UpdateUIData();
            }
        }

        /// <summary>
        /// Accepts a cut percentage only for the current currency pair, the account's non-zero cut
        /// profile and the instrument's contract type. The value is stored as a fraction, and only
        /// when it changed; for example, 0.5 percent is stored as 0.005.
        /// </summary>
        private void ExchangeRateCutPercentageManager_CutPercentageChanged(object sender, ExchangeRateCutPercentageUpdateEventArgs args)
        {
            if (args.CutRequest.CurrencyPair == new CurrencyPair(this.InstrumentCurrencyCode, this.AccountBaseCurrencyCode)
                && _tradeLogic.AccountObject.CurrencyCutProfileId != 0
                && args.CutRequest.CurrencyCutProfileId == _tradeLogic.AccountObject.CurrencyCutProfileId
                && _tradeLogic.Instrument != null
                && string.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(_tradeLogic.Instrument.Type)) == 0
                && CurrentExchangeRateInstrumentToAccountCutPercent != args.CutPercentage / 100.0)
            {
                this.CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100.0;
                UpdateUIData();
            }
        }

        #endregion


        #region Event Handling (19)

        /// <summary>
        /// Requests an immediate trade on the closing side chosen in SelectPosition or
        /// SelectNetPosition, after hiding any shown message.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            ShellHideMessage();
            _tradeLogic.RequestQuickTrade(_buySell);
        }

        /// <summary>
        /// Requests an order with the order tab's settings after hiding any shown message.
        /// </summary>
        private void buttonOKOrder_Click(object sender, EventArgs e)
        {
            ShellHideMessage();
            _tradeLogic.RequestPlaceOrder();
        }

        /// <summary>
        /// Closes the module; the order tab's cancel button is wired to this same handler.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        /// <summary>
        /// One click runs only the first available action, in this order: cancel the quote request,
        /// request a quote, cancel enabling quick trade, enable quick trade.
        /// </summary>
        private void priceBidAsk_LinkLabelClicked(
            object sender,
            System.EventArgs e)
        {
            ShellHideMessage();

            if (_tradeLogic.CanCancelQuoteRequest)
            {
                _tradeLogic.CancelQuoteRequest();
            }
            else if (_tradeLogic.CanRequestQuote)
            {
                _tradeLogic.RequestQuote();
            }
            else if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
            else if (_tradeLogic.CanEnableQuickTrade)
            {
                _tradeLogic.EnableQuickTrade();
            }
        }

        /// <summary>
        /// Cancels a pending quote request if there is one; otherwise cancels enabling quick trade
        /// if that is possible.
        /// </summary>
        private void priceBidAsk_CancelButtonClicked(
            object sender,
            System.EventArgs e)
        {
            ShellHideMessage();

            if (_tradeLogic.CanCancelQuoteRequest)
            {
                _tradeLogic.CancelQuoteRequest();
            }
            else if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
        }

        /// <summary>
        /// Toggles order enabling: cancels a pending enable if possible, otherwise enables orders.
        /// </summary>
        private void priceBidAskOrder_LinkLabelClicked(
            object sender,
            System.EventArgs e)
        {

            ShellHideMessage();

            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
            }
            else if (_tradeLogic.CanEnableOrder)
            {
                _tradeLogic.EnableOrder();
            }
        }

        /// <summary>
        /// Only cancelling an order enable is possible from this button.
        /// </summary>
        private void priceBidAskOrder_CancelButtonClicked(
            object sender,
            System.EventArgs e)
        {

            ShellHideMessage();

            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
            }
        }


        /// <summary>
        /// Used by price controls, to tell that its price has been clicked on
        /// </summary>
        /// <param name="sender">the PriceControl</param>
        /// <param name="e">sender's parameters</param>
        private void Price_PriceControlClicked(object sender,
            System.EventArgs e)
        {
            // Clicking a price asks the shell to make sure trading is enabled, but only when a
            // valid instrument is set.
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(this.Shell);
            }
        }

        /// <summary>
        /// Copies the three max slippage settings into the trade logic by property name; other
        /// property names are ignored.
        /// </summary>
        private void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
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

        private void orderTypeSelector_SelectionChanged(
            object sender,
            SelectorEventArgs e)
        {
            this.ShellHideMessage();

            if (_tradeLogic != null)
            {
                try
                {
                    // The order type and whether the user made the choice are both passed; a
                    // rejected type shows the error and the selector is restored from the trade
                    // logic's supported types and current type, batched between BeginUpdate and
                    // EndUpdate.
                    _tradeLogic.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                }
                catch (ArgumentException excpt)
                {
                    this.ShellShowMessage(excpt.Message, MessageType.Error);
                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogic.OrderType;
                    orderTypeSelector.EndUpdate();
                }
            }
        }

        private void orderDurationSelector_SelectionChanged(
            object sender,
            SelectorEventArgs e)
        {
            this.ShellHideMessage();

            if (_tradeLogic != null)
            {
                try
                {
                    // Duration, date and period are combined into one OrderDuration; a rejected
                    // duration is shown as a warning and the selector is repopulated from the
                    // trade logic.
                    _tradeLogic.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
                }
                catch (ArgumentException excpt)
                {
                    this.ShellShowMessage(excpt.Message, MessageType.Warning);
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
                }
            }
        }

        private void priceUpDownOrderPrice_PriceSelected(
            object sender,
            System.EventArgs e)
        {
            this.ShellHideMessage();

            if (_tradeLogic != null)
            {
                try
                {
                    // A rejected price is put back to the trade logic's current order price before
                    // the error is shown.
                    _tradeLogic.OrderPrice = priceUpDownOrderPrice.Price;
                }
                catch (ArgumentException excpt)
                {
                    priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
                    this.ShellShowMessage(excpt.Message, MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Collapsing or expanding the quick-trade info panel is copied to the order panel; the
        /// details control loses its tab stop while collapsed, and the module is re-measured.
        /// </summary>
        private void panelInfo_CollapsedChanged(
            object sender,
            EventArgs e)
        {
            this.infoDetails.TabStop = !this.panelInfo.Collapsed;
            panelInfoOrder.Collapsed = this.panelInfo.Collapsed;
            this.UpdatePreferredSize();
        }

        /// <summary>
        /// Mirrors the order tab's panel state onto the quick-trade panel in the same way.
        /// </summary>
        private void panelInfoOrder_CollapsedChanged(
            object sender,
            EventArgs e)
        {
            this.infoDetailsOrder.TabStop = !this.panelInfoOrder.Collapsed;
            this.panelInfo.Collapsed = this.panelInfoOrder.Collapsed;
            this.UpdatePreferredSize();
        }

        /// <summary>
        /// Panel height is the minimum height, plus the details height and vertical margin when
        /// expanded; for example, 20 + 80 + 6 = 106 expanded, and 20 collapsed.
        /// </summary>
        private void infoDetails_SizeChanged(
            object sender,
            EventArgs e)
        {
            int panelHeight = panelInfo.MinimumHeight;
            if (!panelInfo.Collapsed)
            {
                panelHeight += infoDetails.GetHeight();
                panelHeight += this.infoDetails.Margin.Vertical;
            }
            panelInfo.Height = panelHeight;
            UpdatePreferredSize();
        }

        /// <summary>
        /// Same height rule for the order tab's info panel.
        /// </summary>
        private void infoDetailsOrder_SizeChanged(
            object sender,
            EventArgs e)
        {
            int panelHeight = panelInfoOrder.MinimumHeight;
            if (!panelInfoOrder.Collapsed)
            {
                panelHeight += infoDetailsOrder.GetHeight();
                panelHeight += this.infoDetailsOrder.Margin.Vertical;
            }
            panelInfoOrder.Height = panelHeight;
            UpdatePreferredSize();
        }

        private void amountSelector_AmountSelected(
            object sender,
            EventArgs e)
        {
            this.ShellHideMessage();

            if (_tradeLogic != null)
            {
                try
                {
                    // A rejected amount shows the error and the selector is put back to the trade
                    // logic's amount.
                    _tradeLogic.Amount = amountSelector.Amount;
                }
                catch (ArgumentException excpt)
                {
                    this.ShellShowMessage(excpt.Message, MessageType.Error);
                    amountSelector.Amount = _tradeLogic.Amount;
                }
            }
        }

        private void amountSelectorOrder_AmountSelected(
            object sender,
            EventArgs e)
        {
            this.ShellHideMessage();

            if (_tradeLogic != null)
            {
                try
                {
                    // Same rule for the order tab's amount selector.
                    _tradeLogic.Amount = amountSelectorOrder.Amount;
                }
                catch (ArgumentException excpt)
                {
                    this.ShellShowMessage(excpt.Message, MessageType.Error);
                    amountSelectorOrder.Amount = _tradeLogic.Amount;
                }
            }
        }

        private void tabControlTradeType_SelectedIndexChanged(
            object sender,
            EventArgs e)
        {
            // Tab index 0 means quick trade and index 1 means order placement; other indices leave
            // the mode unchanged.
            switch (tabControlTradeType.SelectedIndex)
            {
                case 0:
                    _tradeLogic.TradeMode = TradeMode.QuickTrade;
                    break;
                case 1:
                    _tradeLogic.TradeMode = TradeMode.PlaceOrder;
                    break;
            }
        }

        /// <summary>
        /// The two cancel-orders checkboxes are kept equal, so the one ClosingTradeCompleted reads
        /// for the active mode matches what the user last set.
        /// </summary>
        private void checkCancelOrdersAfterTrade_Click(
            object sender,
            EventArgs e)
        {
            this.checkCancelOrdersAfterTradeOrder.Checked = this.checkCancelOrdersAfterTrade.Checked;
        }

        private void checkCancelOrdersAfterTradeOrder_Click(
            object sender,
            EventArgs e)
        {
            this.checkCancelOrdersAfterTrade.Checked = this.checkCancelOrdersAfterTradeOrder.Checked;
        }

        /// <summary>
        /// Opens the trading conditions report for the current account, or an empty account id, and
        /// the instrument if one is set, maximized and placed relative to this module.
        /// </summary>
        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var parameters = new ModuleParameters
            {
                Account = _tradeLogic.Account ?? string.Empty
            };

            if (_tradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(_tradeLogic.Instrument);
            }

            this.Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.Maximized, base.ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        #endregion //Event Handling

        #region Variables

        /// <summary>
        /// Central trade state that every refresh reads and every user action writes; disposed in
        /// Dispose.
        /// </summary>
        private ForexTradeLogic _tradeLogic;
        /// <summary>
        /// Source of single and net position data for the lookups and the list-refresh handlers.
        /// </summary>
        private IPositionsAndOrdersCache _positionsAndOrdersCache;
        /// <summary>
        /// Supplies the orders used for the related-order warning, the checkbox state and the
        /// cancel list.
        /// </summary>
        private INetOrdersAlerter _netOrderAlerter;
        /// <summary>
        /// Null while no matching net orders are known, which shows "..." in the summary and NaN as
        /// the to-cover amount.
        /// </summary>
        private NetOrders _netOrders;
        /// <summary>
        /// Set by the alerter handler and read by UpdateTradeSummary to choose the net-orders
        /// message.
        /// </summary>
        private bool _netOrdersChanged;
        private IExchangeRateManager _exchangeRateManager;
        private IExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;
        /// <summary>
        /// Side of the closing trade, opposite to the position's side; None after Reset.
        /// </summary>
        private BuySellType _buySell;
        /// <summary>
        /// Instrument type of the selected position, which chooses the summary format, panels and
        /// contract fields; None after Reset.
        /// </summary>
        private InstrumentTypes _tradeType;
        /// <summary>
        /// Gates the one-time switch to the order tab in UpdateTradeMode.
        /// </summary>
        private bool _isFirstPriceUpdate;
        /// <summary>
        /// Assigned once in the constructor from Properties.
        /// </summary>
        private readonly ClosePositionModuleProperties _moduleProperties;

        /// <summary>
        /// Data of the single position being closed; reset before each lookup.
        /// </summary>
        private readonly ForexOpenPositionData _positionData = new ForexOpenPositionData();

        /// <summary>
        /// This is used only for net position close trades
        /// </summary>
        private readonly OpenNetPositionData _netPositionData = new OpenNetPositionData();

        /// <summary>
        /// Order types allowed in every case except forwards with RTC prices in order mode.
        /// </summary>
        private readonly OrderType[] _supportedOrderTypes = new OrderType[] { OrderType.Limit, OrderType.MarketPrice };
        /// <summary>
        /// Order types allowed for forwards with RTC prices in order mode.
        /// </summary>
        private readonly OrderType[] _supportedOrderTypesForwardsRtcOrder = new OrderType[] { OrderType.MarketPrice };

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Read-only summary written by UpdateTradeSummary; its earlier text decides whether a
        /// change message is shown.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxPositionSummary;
        private System.Windows.Forms.Panel panelTop;
        private Dalneza.FrontEnd.ClientStation.Controls.ColorProvider colorProvider;
        private Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider validationProvider;
        /// <summary>
        /// Index 0 is the quick-trade tab and index 1 the order tab when HideShowOrderTab has kept
        /// it.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlTradeType;
        private System.Windows.Forms.TabPage tabPageTrade;
        private System.Windows.Forms.TabPage tabPageOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelInfo;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infoDetails;
        private System.Windows.Forms.Panel panelCancelOrders;
        private System.Windows.Forms.CheckBox checkCancelOrdersAfterTrade;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Panel panelMaxSlippage;
        private Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector maxSlippage;
        private System.Windows.Forms.Panel panelMain;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceControl priceBidAsk;
        private System.Windows.Forms.Panel panelForwards;
        private System.Windows.Forms.TextBox textBoxForwardSwap;
        private System.Windows.Forms.Label labelForwardSpot;
        private System.Windows.Forms.TextBox textBoxForwardSpot;
        private System.Windows.Forms.Label labelForwardSwap;
        private System.Windows.Forms.Panel panelAmount;
        private System.Windows.Forms.Label labelAmount;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector amountSelector;
        private System.Windows.Forms.Panel panelProfitLoss;
        private System.Windows.Forms.TextBox textBoxEstProfitLoss;
        private System.Windows.Forms.Label labelEstProfit;
        private System.Windows.Forms.Panel panelCost;
        private System.Windows.Forms.LinkLabel labelCost;
        private System.Windows.Forms.TextBox textBoxCost;
        /// <summary>
        /// Controls whose names end in Order mirror the quick-trade controls on the order tab and
        /// are kept in step with them.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel panelInfoOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl infoDetailsOrder;
        private System.Windows.Forms.Panel panelButtonsOrder;
        private System.Windows.Forms.Button buttonOKOrder;
        private System.Windows.Forms.Button buttonCancelOrder;
        private System.Windows.Forms.Panel panelAmountOrder;
        private System.Windows.Forms.Label labelAmountOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.AmountSelector amountSelectorOrder;
        private System.Windows.Forms.Panel panelProfitLossOrder;
        private System.Windows.Forms.TextBox textBoxEstProfitLossOrder;
        private System.Windows.Forms.Label labelEstProfitOrder;
        private System.Windows.Forms.Panel panelCostOrder;
        private System.Windows.Forms.LinkLabel labelCostOrder;
        private System.Windows.Forms.TextBox textBoxCostOrder;
        private System.Windows.Forms.Panel panelMainOrder;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceControl priceBidAskOrder;
        private System.Windows.Forms.Panel panelOrderInput;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector orderTypeSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector orderDurationSelector;
        private System.Windows.Forms.Label labelOrderPrice;
        private System.Windows.Forms.Label labelOrderType;
        private System.Windows.Forms.Label labelOrderDuration;
        private Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown priceUpDownOrderPrice;
        private System.Windows.Forms.Panel panelCancelOrdersOrder;
        private System.Windows.Forms.CheckBox checkCancelOrdersAfterTradeOrder;


        #endregion //Variables

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ForexClosePosition));
            this.textBoxPositionSummary = new System.Windows.Forms.TextBox();
            this.panelTop = new System.Windows.Forms.Panel();
            this.colorProvider = new Dalneza.FrontEnd.ClientStation.Controls.ColorProvider(this.components);
            this.textBoxForwardSwap = new System.Windows.Forms.TextBox();
            this.textBoxForwardSpot = new System.Windows.Forms.TextBox();
            this.textBoxEstProfitLoss = new System.Windows.Forms.TextBox();
            this.textBoxCost = new System.Windows.Forms.TextBox();
            this.tabControlTradeType = new System.Windows.Forms.TabControl();
            this.tabPageTrade = new System.Windows.Forms.TabPage();
            this.panelInfo = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.infoDetails = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.panelCancelOrders = new System.Windows.Forms.Panel();
            this.checkCancelOrdersAfterTrade = new System.Windows.Forms.CheckBox();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.panelMaxSlippage = new System.Windows.Forms.Panel();
            this.maxSlippage = new Dalneza.FrontEnd.ClientStation.Controls.MaxSlippageSelector();
            this.panelMain = new System.Windows.Forms.Panel();
            this.priceBidAsk = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.panelForwards = new System.Windows.Forms.Panel();
            this.labelForwardSpot = new System.Windows.Forms.Label();
            this.labelForwardSwap = new System.Windows.Forms.Label();
            this.panelAmount = new System.Windows.Forms.Panel();
            this.labelAmount = new System.Windows.Forms.Label();
            this.amountSelector = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.panelProfitLoss = new System.Windows.Forms.Panel();
            this.labelEstProfit = new System.Windows.Forms.Label();
            this.panelCost = new System.Windows.Forms.Panel();
            this.labelCost = new System.Windows.Forms.LinkLabel();
            this.tabPageOrder = new System.Windows.Forms.TabPage();
            this.panelInfoOrder = new Dalneza.FrontEnd.ClientStation.Controls.CollapsiblePanel();
            this.infoDetailsOrder = new Dalneza.FrontEnd.ClientStation.Controls.InformationDetails.InformationDetailsControl();
            this.panelCancelOrdersOrder = new System.Windows.Forms.Panel();
            this.checkCancelOrdersAfterTradeOrder = new System.Windows.Forms.CheckBox();
            this.panelButtonsOrder = new System.Windows.Forms.Panel();
            this.buttonOKOrder = new System.Windows.Forms.Button();
            this.buttonCancelOrder = new System.Windows.Forms.Button();
            this.panelMainOrder = new System.Windows.Forms.Panel();
            this.priceBidAskOrder = new Dalneza.FrontEnd.ClientStation.Controls.PriceControl();
            this.panelOrderInput = new System.Windows.Forms.Panel();
            this.orderTypeSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderTypeSelector();
            this.orderDurationSelector = new Dalneza.FrontEnd.ClientStation.Controls.OrderDurationSelector();
            this.labelOrderPrice = new System.Windows.Forms.Label();
            this.labelOrderType = new System.Windows.Forms.Label();
            this.labelOrderDuration = new System.Windows.Forms.Label();
            this.priceUpDownOrderPrice = new Dalneza.FrontEnd.ClientStation.Controls.PriceUpDown();
            this.panelAmountOrder = new System.Windows.Forms.Panel();
            this.labelAmountOrder = new System.Windows.Forms.Label();
            this.amountSelectorOrder = new Dalneza.FrontEnd.ClientStation.Controls.AmountSelector();
            this.panelProfitLossOrder = new System.Windows.Forms.Panel();
            this.textBoxEstProfitLossOrder = new System.Windows.Forms.TextBox();
            this.labelEstProfitOrder = new System.Windows.Forms.Label();
            this.panelCostOrder = new System.Windows.Forms.Panel();
            this.labelCostOrder = new System.Windows.Forms.LinkLabel();
            this.textBoxCostOrder = new System.Windows.Forms.TextBox();
            this.validationProvider = new Dalneza.FrontEnd.ClientStation.Controls.ValidationProvider(this.components);
            this.panelTop.SuspendLayout();
            this.tabControlTradeType.SuspendLayout();
            this.tabPageTrade.SuspendLayout();
            this.panelInfo.SuspendLayout();
            this.panelCancelOrders.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.panelMaxSlippage.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.panelForwards.SuspendLayout();
            this.panelAmount.SuspendLayout();
            this.panelProfitLoss.SuspendLayout();
            this.panelCost.SuspendLayout();
            this.tabPageOrder.SuspendLayout();
            this.panelInfoOrder.SuspendLayout();
            this.panelCancelOrdersOrder.SuspendLayout();
            this.panelButtonsOrder.SuspendLayout();
            this.panelMainOrder.SuspendLayout();
            this.panelOrderInput.SuspendLayout();
            this.panelAmountOrder.SuspendLayout();
            this.panelProfitLossOrder.SuspendLayout();
            this.panelCostOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxPositionSummary
            // 
            resources.ApplyResources(this.textBoxPositionSummary, "textBoxPositionSummary");
            this.textBoxPositionSummary.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxPositionSummary, ColorType.StandardEditControlBackground);
            this.textBoxPositionSummary.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxPositionSummary.Name = "textBoxPositionSummary";
            this.textBoxPositionSummary.ReadOnly = true;
            this.textBoxPositionSummary.TabStop = false;
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.SystemColors.Control;
            this.panelTop.Controls.Add(this.textBoxPositionSummary);
            resources.ApplyResources(this.panelTop, "panelTop");
            this.panelTop.Name = "panelTop";
            // 
            // textBoxForwardSwap
            // 
            this.textBoxForwardSwap.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxForwardSwap, ColorType.StandardEditControlBackground);
            this.textBoxForwardSwap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxForwardSwap, "textBoxForwardSwap");
            this.textBoxForwardSwap.Name = "textBoxForwardSwap";
            this.textBoxForwardSwap.ReadOnly = true;
            this.textBoxForwardSwap.TabStop = false;
            // 
            // textBoxForwardSpot
            // 
            this.textBoxForwardSpot.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxForwardSpot, ColorType.StandardEditControlBackground);
            this.textBoxForwardSpot.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxForwardSpot, "textBoxForwardSpot");
            this.textBoxForwardSpot.Name = "textBoxForwardSpot";
            this.textBoxForwardSpot.ReadOnly = true;
            this.textBoxForwardSpot.TabStop = false;
            // 
            // textBoxEstProfitLoss
            // 
            this.textBoxEstProfitLoss.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxEstProfitLoss, ColorType.StandardEditControlBackground);
            this.textBoxEstProfitLoss.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxEstProfitLoss, "textBoxEstProfitLoss");
            this.textBoxEstProfitLoss.Name = "textBoxEstProfitLoss";
            this.textBoxEstProfitLoss.ReadOnly = true;
            this.textBoxEstProfitLoss.TabStop = false;
            // 
            // textBoxCost
            // 
            this.textBoxCost.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCost, ColorType.StandardEditControlBackground);
            this.textBoxCost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCost, "textBoxCost");
            this.textBoxCost.Name = "textBoxCost";
            this.textBoxCost.ReadOnly = true;
            this.textBoxCost.TabStop = false;
            // 
            // tabControlTradeType
            // 
            this.colorProvider.SetBackColorType(this.tabControlTradeType, ColorType.ContainerBackground);
            this.tabControlTradeType.Controls.Add(this.tabPageTrade);
            this.tabControlTradeType.Controls.Add(this.tabPageOrder);
            resources.ApplyResources(this.tabControlTradeType, "tabControlTradeType");
            this.tabControlTradeType.Name = "tabControlTradeType";
            this.tabControlTradeType.SelectedIndex = 0;
            this.tabControlTradeType.SelectedIndexChanged += new System.EventHandler(this.tabControlTradeType_SelectedIndexChanged);
            // 
            // tabPageTrade
            // 
            this.tabPageTrade.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageTrade.Controls.Add(this.panelInfo);
            this.tabPageTrade.Controls.Add(this.panelCancelOrders);
            this.tabPageTrade.Controls.Add(this.panelButtons);
            this.tabPageTrade.Controls.Add(this.panelMaxSlippage);
            this.tabPageTrade.Controls.Add(this.panelMain);
            this.tabPageTrade.Controls.Add(this.panelForwards);
            this.tabPageTrade.Controls.Add(this.panelAmount);
            this.tabPageTrade.Controls.Add(this.panelProfitLoss);
            this.tabPageTrade.Controls.Add(this.panelCost);
            resources.ApplyResources(this.tabPageTrade, "tabPageTrade");
            this.tabPageTrade.Name = "tabPageTrade";
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.SystemColors.Window;
            this.panelInfo.Controls.Add(this.infoDetails);
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.WindowsXp;
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.CollapsedChanged += new System.EventHandler(this.panelInfo_CollapsedChanged);
            // 
            // infoDetails
            // 
            resources.ApplyResources(this.infoDetails, "infoDetails");
            this.infoDetails.BackColor = System.Drawing.SystemColors.Window;
            this.infoDetails.Name = "infoDetails";
            this.infoDetails.SizeChanged += new System.EventHandler(this.infoDetails_SizeChanged);
            // 
            // panelCancelOrders
            // 
            this.panelCancelOrders.BackColor = System.Drawing.Color.Transparent;
            this.panelCancelOrders.Controls.Add(this.checkCancelOrdersAfterTrade);
            resources.ApplyResources(this.panelCancelOrders, "panelCancelOrders");
            this.panelCancelOrders.Name = "panelCancelOrders";
            // 
            // checkCancelOrdersAfterTrade
            // 
            resources.ApplyResources(this.checkCancelOrdersAfterTrade, "checkCancelOrdersAfterTrade");
            this.checkCancelOrdersAfterTrade.Name = "checkCancelOrdersAfterTrade";
            this.checkCancelOrdersAfterTrade.UseVisualStyleBackColor = true;
            this.checkCancelOrdersAfterTrade.Click += new System.EventHandler(this.checkCancelOrdersAfterTrade_Click);
            // 
            // panelButtons
            // 
            this.panelButtons.BackColor = System.Drawing.Color.Transparent;
            this.panelButtons.Controls.Add(this.buttonCancel);
            this.panelButtons.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.panelButtons, "panelButtons");
            this.panelButtons.Name = "panelButtons";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // panelMaxSlippage
            // 
            this.panelMaxSlippage.BackColor = System.Drawing.Color.Transparent;
            this.panelMaxSlippage.Controls.Add(this.maxSlippage);
            resources.ApplyResources(this.panelMaxSlippage, "panelMaxSlippage");
            this.panelMaxSlippage.Name = "panelMaxSlippage";
            // 
            // maxSlippage
            // 
            resources.ApplyResources(this.maxSlippage, "maxSlippage");
            this.maxSlippage.BackColor = System.Drawing.Color.Transparent;
            this.maxSlippage.MaxSlippageFormatWidth = 58;
            this.maxSlippage.Name = "maxSlippage";
            this.maxSlippage.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.maxSlippage_PropertyChanged);
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.Transparent;
            this.panelMain.Controls.Add(this.priceBidAsk);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            // 
            // priceBidAsk
            // 
            this.priceBidAsk.AlignPriceToButtonBounds = true;
            this.priceBidAsk.BackColor = System.Drawing.SystemColors.Window;
            this.priceBidAsk.DisplayDecimals = 5;
            this.priceBidAsk.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.PointsSplitAndDeci;
            resources.ApplyResources(this.priceBidAsk, "priceBidAsk");
            this.priceBidAsk.ImageIndexDown = 0;
            this.priceBidAsk.ImageIndexUp = 0;
            this.priceBidAsk.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceBidAsk.Name = "priceBidAsk";
            this.priceBidAsk.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBidAsk.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAsk.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAsk.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBidAsk.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBidAsk.ReserveLinkLabelSpace = false;
            this.priceBidAsk.ShowPriceMovementInButton = true;
            this.priceBidAsk.ToolTipProvider = this.ModuleToolTip;
            this.priceBidAsk.LinkLabelClicked += new System.EventHandler(this.priceBidAsk_LinkLabelClicked);
            this.priceBidAsk.CancelButtonClicked += new System.EventHandler(this.priceBidAsk_CancelButtonClicked);
            this.priceBidAsk.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
            // 
            // panelForwards
            // 
            this.panelForwards.BackColor = System.Drawing.Color.Transparent;
            this.panelForwards.Controls.Add(this.textBoxForwardSwap);
            this.panelForwards.Controls.Add(this.labelForwardSwap);
            this.panelForwards.Controls.Add(this.textBoxForwardSpot);
            this.panelForwards.Controls.Add(this.labelForwardSpot);
            resources.ApplyResources(this.panelForwards, "panelForwards");
            this.panelForwards.Name = "panelForwards";
            // 
            // labelForwardSpot
            // 
            resources.ApplyResources(this.labelForwardSpot, "labelForwardSpot");
            this.labelForwardSpot.Name = "labelForwardSpot";
            // 
            // labelForwardSwap
            // 
            resources.ApplyResources(this.labelForwardSwap, "labelForwardSwap");
            this.labelForwardSwap.Name = "labelForwardSwap";
            // 
            // panelAmount
            // 
            this.panelAmount.BackColor = System.Drawing.Color.Transparent;
            this.panelAmount.Controls.Add(this.amountSelector);
            this.panelAmount.Controls.Add(this.labelAmount);
            resources.ApplyResources(this.panelAmount, "panelAmount");
            this.panelAmount.Name = "panelAmount";
            // 
            // labelAmount
            // 
            resources.ApplyResources(this.labelAmount, "labelAmount");
            this.labelAmount.Name = "labelAmount";
            // 
            // amountSelector
            // 
            resources.ApplyResources(this.amountSelector, "amountSelector");
            this.amountSelector.Increment = 1D;
            this.amountSelector.Name = "amountSelector";
            this.amountSelector.AmountSelected += new System.EventHandler(this.amountSelector_AmountSelected);
            // 
            // panelProfitLoss
            // 
            this.panelProfitLoss.BackColor = System.Drawing.Color.Transparent;
            this.panelProfitLoss.Controls.Add(this.textBoxEstProfitLoss);
            this.panelProfitLoss.Controls.Add(this.labelEstProfit);
            resources.ApplyResources(this.panelProfitLoss, "panelProfitLoss");
            this.panelProfitLoss.Name = "panelProfitLoss";
            // 
            // labelEstProfit
            // 
            resources.ApplyResources(this.labelEstProfit, "labelEstProfit");
            this.labelEstProfit.Name = "labelEstProfit";
            // 
            // panelCost
            // 
            this.panelCost.BackColor = System.Drawing.Color.Transparent;
            this.panelCost.Controls.Add(this.textBoxCost);
            this.panelCost.Controls.Add(this.labelCost);
            resources.ApplyResources(this.panelCost, "panelCost");
            this.panelCost.Name = "panelCost";
            // 
            // labelCost
            // 
            resources.ApplyResources(this.labelCost, "labelCost");
            this.labelCost.Name = "labelCost";
            this.labelCost.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // tabPageOrder
            // 
            this.tabPageOrder.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageOrder.Controls.Add(this.panelInfoOrder);
            this.tabPageOrder.Controls.Add(this.panelCancelOrdersOrder);
            this.tabPageOrder.Controls.Add(this.panelButtonsOrder);
            this.tabPageOrder.Controls.Add(this.panelMainOrder);
            this.tabPageOrder.Controls.Add(this.panelOrderInput);
            this.tabPageOrder.Controls.Add(this.panelAmountOrder);
            this.tabPageOrder.Controls.Add(this.panelProfitLossOrder);
            this.tabPageOrder.Controls.Add(this.panelCostOrder);
            resources.ApplyResources(this.tabPageOrder, "tabPageOrder");
            this.tabPageOrder.Name = "tabPageOrder";
            // 
            // panelInfoOrder
            // 
            this.panelInfoOrder.BackColor = System.Drawing.SystemColors.Window;
            this.panelInfoOrder.Controls.Add(this.infoDetailsOrder);
            resources.ApplyResources(this.panelInfoOrder, "panelInfoOrder");
            this.panelInfoOrder.HeaderStyle = Dalneza.FrontEnd.ClientStation.Controls.PanelHeaderStyle.WindowsXp;
            this.panelInfoOrder.Name = "panelInfoOrder";
            this.panelInfoOrder.CollapsedChanged += new System.EventHandler(this.panelInfoOrder_CollapsedChanged);
            // 
            // infoDetailsOrder
            // 
            resources.ApplyResources(this.infoDetailsOrder, "infoDetailsOrder");
            this.infoDetailsOrder.BackColor = System.Drawing.SystemColors.Window;
            this.infoDetailsOrder.Name = "infoDetailsOrder";
            this.infoDetailsOrder.SizeChanged += new System.EventHandler(this.infoDetailsOrder_SizeChanged);
            // 
            // panelCancelOrdersOrder
            // 
            this.panelCancelOrdersOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelCancelOrdersOrder.Controls.Add(this.checkCancelOrdersAfterTradeOrder);
            resources.ApplyResources(this.panelCancelOrdersOrder, "panelCancelOrdersOrder");
            this.panelCancelOrdersOrder.Name = "panelCancelOrdersOrder";
            // 
            // checkCancelOrdersAfterTradeOrder
            // 
            resources.ApplyResources(this.checkCancelOrdersAfterTradeOrder, "checkCancelOrdersAfterTradeOrder");
            this.checkCancelOrdersAfterTradeOrder.Name = "checkCancelOrdersAfterTradeOrder";
            this.checkCancelOrdersAfterTradeOrder.UseVisualStyleBackColor = true;
            this.checkCancelOrdersAfterTradeOrder.Click += new System.EventHandler(this.checkCancelOrdersAfterTradeOrder_Click);
            // 
            // panelButtonsOrder
            // 
            this.panelButtonsOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelButtonsOrder.Controls.Add(this.buttonCancelOrder);
            this.panelButtonsOrder.Controls.Add(this.buttonOKOrder);
            resources.ApplyResources(this.panelButtonsOrder, "panelButtonsOrder");
            this.panelButtonsOrder.Name = "panelButtonsOrder";
            // 
            // buttonOKOrder
            // 
            this.buttonOKOrder.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOKOrder, "buttonOKOrder");
            this.buttonOKOrder.Name = "buttonOKOrder";
            this.buttonOKOrder.Click += new System.EventHandler(this.buttonOKOrder_Click);
            // 
            // buttonCancelOrder
            // 
            this.buttonCancelOrder.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancelOrder, "buttonCancelOrder");
            this.buttonCancelOrder.Name = "buttonCancelOrder";
            this.buttonCancelOrder.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // panelMainOrder
            // 
            this.panelMainOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelMainOrder.Controls.Add(this.priceBidAskOrder);
            resources.ApplyResources(this.panelMainOrder, "panelMainOrder");
            this.panelMainOrder.Name = "panelMainOrder";
            // 
            // priceBidAskOrder
            // 
            this.priceBidAskOrder.AlignPriceToButtonBounds = true;
            this.priceBidAskOrder.BackColor = System.Drawing.SystemColors.Window;
            this.priceBidAskOrder.DisplayDecimals = 5;
            this.priceBidAskOrder.DisplayMode = Dalneza.FrontEnd.ClientStation.Controls.PriceDisplayMode.PointsSplitAndDeci;
            resources.ApplyResources(this.priceBidAskOrder, "priceBidAskOrder");
            this.priceBidAskOrder.ImageIndexDown = 0;
            this.priceBidAskOrder.ImageIndexUp = 0;
            this.priceBidAskOrder.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceBidAskOrder.Name = "priceBidAskOrder";
            this.priceBidAskOrder.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBidAskOrder.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAskOrder.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAskOrder.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBidAskOrder.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBidAskOrder.ReserveLinkLabelSpace = false;
            this.priceBidAskOrder.ShowPriceMovementInButton = true;
            this.priceBidAskOrder.ToolTipProvider = this.ModuleToolTip;
            this.priceBidAskOrder.LinkLabelClicked += new System.EventHandler(this.priceBidAskOrder_LinkLabelClicked);
            this.priceBidAskOrder.CancelButtonClicked += new System.EventHandler(this.priceBidAskOrder_CancelButtonClicked);
            this.priceBidAskOrder.PriceControlClicked += new System.EventHandler(this.Price_PriceControlClicked);
            // 
            // panelOrderInput
            // 
            this.panelOrderInput.Controls.Add(this.orderDurationSelector);
            this.panelOrderInput.Controls.Add(this.labelOrderDuration);
            this.panelOrderInput.Controls.Add(this.priceUpDownOrderPrice);
            this.panelOrderInput.Controls.Add(this.labelOrderPrice);
            this.panelOrderInput.Controls.Add(this.orderTypeSelector);
            this.panelOrderInput.Controls.Add(this.labelOrderType);
            resources.ApplyResources(this.panelOrderInput, "panelOrderInput");
            this.panelOrderInput.Name = "panelOrderInput";
            // 
            // orderTypeSelector
            // 
            this.orderTypeSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderTypeSelector, "orderTypeSelector");
            this.orderTypeSelector.Name = "orderTypeSelector";
            this.orderTypeSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderTypeSelector.SelectionChanged += new EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderTypeSelector_SelectionChanged);
            // 
            // orderDurationSelector
            // 
            this.orderDurationSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.orderDurationSelector, "orderDurationSelector");
            this.orderDurationSelector.Name = "orderDurationSelector";
            this.orderDurationSelector.ToolTipProvider = this.ModuleToolTip;
            this.orderDurationSelector.SelectionChanged += new EventHandler<Dalneza.FrontEnd.ClientStation.Controls.SelectorEventArgs>(this.orderDurationSelector_SelectionChanged);
            // 
            // labelOrderPrice
            // 
            resources.ApplyResources(this.labelOrderPrice, "labelOrderPrice");
            this.labelOrderPrice.Name = "labelOrderPrice";
            // 
            // labelOrderType
            // 
            resources.ApplyResources(this.labelOrderType, "labelOrderType");
            this.labelOrderType.Name = "labelOrderType";
            // 
            // labelOrderDuration
            // 
            resources.ApplyResources(this.labelOrderDuration, "labelOrderDuration");
            this.labelOrderDuration.Name = "labelOrderDuration";
            // 
            // priceUpDownOrderPrice
            // 
            resources.ApplyResources(this.priceUpDownOrderPrice, "priceUpDownOrderPrice");
            this.priceUpDownOrderPrice.Name = "priceUpDownOrderPrice";
            this.priceUpDownOrderPrice.UseRounding = false;
            this.priceUpDownOrderPrice.PriceSelected += new System.EventHandler(this.priceUpDownOrderPrice_PriceSelected);
            // 
            // panelAmountOrder
            // 
            this.panelAmountOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelAmountOrder.Controls.Add(this.amountSelectorOrder);
            this.panelAmountOrder.Controls.Add(this.labelAmountOrder);
            resources.ApplyResources(this.panelAmountOrder, "panelAmountOrder");
            this.panelAmountOrder.Name = "panelAmountOrder";
            // 
            // labelAmountOrder
            // 
            resources.ApplyResources(this.labelAmountOrder, "labelAmountOrder");
            this.labelAmountOrder.Name = "labelAmountOrder";
            // 
            // amountSelectorOrder
            // 
            resources.ApplyResources(this.amountSelectorOrder, "amountSelectorOrder");
            this.amountSelectorOrder.Increment = 1D;
            this.amountSelectorOrder.Name = "amountSelectorOrder";
            this.amountSelectorOrder.AmountSelected += new System.EventHandler(this.amountSelectorOrder_AmountSelected);
            // 
            // panelProfitLossOrder
            // 
            this.panelProfitLossOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelProfitLossOrder.Controls.Add(this.textBoxEstProfitLossOrder);
            this.panelProfitLossOrder.Controls.Add(this.labelEstProfitOrder);
            resources.ApplyResources(this.panelProfitLossOrder, "panelProfitLossOrder");
            this.panelProfitLossOrder.Name = "panelProfitLossOrder";
            // 
            // textBoxEstProfitLossOrder
            // 
            this.textBoxEstProfitLossOrder.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxEstProfitLossOrder, ColorType.StandardEditControlBackground);
            this.textBoxEstProfitLossOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxEstProfitLossOrder, "textBoxEstProfitLossOrder");
            this.textBoxEstProfitLossOrder.Name = "textBoxEstProfitLossOrder";
            this.textBoxEstProfitLossOrder.ReadOnly = true;
            this.textBoxEstProfitLossOrder.TabStop = false;
            // 
            // labelEstProfitOrder
            // 
            resources.ApplyResources(this.labelEstProfitOrder, "labelEstProfitOrder");
            this.labelEstProfitOrder.Name = "labelEstProfitOrder";
            // 
            // panelCostOrder
            // 
            this.panelCostOrder.BackColor = System.Drawing.Color.Transparent;
            this.panelCostOrder.Controls.Add(this.textBoxCostOrder);
            this.panelCostOrder.Controls.Add(this.labelCostOrder);
            resources.ApplyResources(this.panelCostOrder, "panelCostOrder");
            this.panelCostOrder.Name = "panelCostOrder";
            // 
            // labelCostOrder
            // 
            resources.ApplyResources(this.labelCostOrder, "labelCostOrder");
            this.labelCostOrder.Name = "labelCostOrder";
            this.labelCostOrder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.Cost_LinkClicked);
            // 
            // textBoxCostOrder
            // 
            this.textBoxCostOrder.BackColor = System.Drawing.Color.White;
            this.colorProvider.SetBackColorType(this.textBoxCostOrder, ColorType.StandardEditControlBackground);
            this.textBoxCostOrder.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.textBoxCostOrder, "textBoxCostOrder");
            this.textBoxCostOrder.Name = "textBoxCostOrder";
            this.textBoxCostOrder.ReadOnly = true;
            this.textBoxCostOrder.TabStop = false;
            // 
            // ForexClosePosition
            // 
            this.Controls.Add(this.tabControlTradeType);
            this.Controls.Add(this.panelTop);
            resources.ApplyResources(this, "$this");
            this.ModuleResizable = false;
            this.Name = "ForexClosePosition";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.tabControlTradeType.ResumeLayout(false);
            this.tabPageTrade.ResumeLayout(false);
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            this.panelCancelOrders.ResumeLayout(false);
            this.panelButtons.ResumeLayout(false);
            this.panelMaxSlippage.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.panelForwards.ResumeLayout(false);
            this.panelForwards.PerformLayout();
            this.panelAmount.ResumeLayout(false);
            this.panelProfitLoss.ResumeLayout(false);
            this.panelProfitLoss.PerformLayout();
            this.panelCost.ResumeLayout(false);
            this.panelCost.PerformLayout();
            this.tabPageOrder.ResumeLayout(false);
            this.panelInfoOrder.ResumeLayout(false);
            this.panelInfoOrder.PerformLayout();
            this.panelCancelOrdersOrder.ResumeLayout(false);
            this.panelButtonsOrder.ResumeLayout(false);
            this.panelMainOrder.ResumeLayout(false);
            this.panelOrderInput.ResumeLayout(false);
            this.panelAmountOrder.ResumeLayout(false);
            this.panelProfitLossOrder.ResumeLayout(false);
            this.panelProfitLossOrder.PerformLayout();
            this.panelCostOrder.ResumeLayout(false);
            this.panelCostOrder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
