/*
 * Shows one open position, or one net position, of an option instrument and lets the user place an
 * order that closes or reduces it. ModuleInitialize builds a ContractOptionsTradeLogic and asks
 * the positions-and-orders cache for the position or net-position list named by the module
 * parameters. The cache callbacks then run SelectPosition or SelectNetPosition, which validate the
 * data, fill _positionData or _netPositionData and set the trade logic to the opposite side with a
 * close flag inside BeginInit/EndInit. Trade-logic events drive UpdateUIData and UpdateUIState,
 * which redraw the summary, estimated profit/loss, prices, button texts and enabled states.
 * Exchange-rate and cut-percentage handlers store the rates used in the profit/loss estimate. Once
 * an order is placed, the module closes itself, first launching an order-cancel module if the user
 * asked for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.InformationDetails;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ExchangeRates;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Prices;
using NetPosition = Dalneza.FrontEnd.ClientStation.Netting.NetPosition;
using ObmeTor = Dalneza.FrontEnd.ClientStation.ObmeTor;
using LinkLabelLinkClickedEventArgs = System.Windows.Forms.LinkLabelLinkClickedEventArgs;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Positions module for viewing open positions and start close position trades.
    /// </summary>
    internal class ContractOptionsClosePosition : ModulePlugIn
    {
        #region Constructor

        public ContractOptionsClosePosition()
        {
            InitializeComponent();

            // Properties is expected to hold the object built by ModuleCreateProperties. The 'as'
            // cast yields null for any other type, and ModuleInitialize later calls
            // ImportParameters on this field.
            _moduleProperties = Properties as ClosePositionModuleProperties;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            // The designer size becomes the starting preferred size; UpdatePreferredSize later
            // replaces only its height and keeps this width.
            ModulePreferredSize = SizeMatters.FromSize(Size);
        }

        #endregion

        #region Dispose

        // The IContainter with all the components.
        private IContainer components;

        /// <summary>
        /// Each service is detached before it is released and its field is set to null, so a second
        /// Dispose call or a late event finds nothing to touch.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_exchangeRateManager != null)
                {
                    // Drops every exchange-rate subscription this module made through
                    // SubscribeList before the manager itself is disposed.
                    _exchangeRateManager.UnsubscribeAll(this);
                    _exchangeRateManager.Dispose();
                    _exchangeRateManager = null;
                }

                if (_exchangeRateCutPercentageManager != null)
                {
                    // The handler is removed before Dispose so a cut-percentage update cannot
                    // reach this module once its controls are gone.
                    _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate -= ExchangeRateCutPercentageManager_CutPercentageChanged;
                    _exchangeRateCutPercentageManager.Dispose();
                    _exchangeRateCutPercentageManager = null;
                }

                if (_tradeLogic != null)
                {
                    _tradeLogic.Dispose();
                    _tradeLogic = null;
                }

                // The cache is only unsubscribed from here, not disposed, which removes the list
                // callbacks registered in ModuleInitialize and SelectNetPosition.
                if (_positionsAndOrdersCache != null)
                {
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Plugin Overrides

        /// <summary>
        /// Sets up the trade logic and asks the cache for the position or net position the
        /// parameters name; the list callback then selects it.
        /// </summary>
        protected override void ModuleInitialize()
        {
            // Both exchange-rate services come from the service provider, and the cut-percentage
            // event is hooked at once so that any later request is answered here.
            _exchangeRateManager = ServiceProvider.GetService<IExchangeRateManager>();
            _exchangeRateCutPercentageManager = ServiceProvider.GetService<IExchangeRateCutPercentageManager>();
            _exchangeRateCutPercentageManager.ExchangeRateCutPercentageUpdate += ExchangeRateCutPercentageManager_CutPercentageChanged;

            // The trade logic is created before any cache request, because the cache callbacks and
            // InitializeValidation read it. Orders mode, the shell's trading-enabled flag and its
            // safety settings are copied in before any position is selected.
            _tradeLogic = new ContractOptionsTradeLogic(ServiceProvider, this);
            _tradeLogic.TradeMode = TradeMode.Orders;
            _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
            _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeStateUpdated += TradeLogic_TradeStateUpdated;
            _tradeLogic.UserMessage += TradeLogic_UserMessage;
            _tradeLogic.ApproveOrderTrade += TradeLogic_ApproveOrderTrade;
            _tradeLogic.ShowPreTradeDisclaimer += TradeLogic_ShowPreTradeDisclaimer;
            // OrderPlaced fires once an order is accepted, and its handler closes the module.
            _tradeLogic.TradeObject.OrderPlaced += TradeObject_OrderPlaced;

            _positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();
            UIHelper.SetupPriceControl(priceBidAsk, InstrumentTypes.None, MarketSide.None);

            // An invalid account becomes null, which rules out the net-position path; net
            // positions can only be looked up by account.
            string account = Parameters.IsAccountValid ? Parameters.Account : null;
            // Starting at Failed means that when no position id is given, the error check below
            // fires as well, after the no-position message.
            CacheResult cacheResult = CacheResult.Failed;
            // The net-position id wins when both it and a position id are valid. Either branch
            // only starts a refresh; the selection happens later in the callback passed here.
            if (account != null && Parameters.IsNetPositionIdValid)
            {
                cacheResult = _positionsAndOrdersCache.RefreshNetPositionsList(account, PositionsAndOrdersCache_NetPositionsListUpdated, true);
            }
            else if (Parameters.IsPositionIdValid)
            {
                var lookAhead = new CacheLookAheadData { PositionId = Parameters.PositionId };
                // A single position is looked up by account when one is given, otherwise by the
                // parameter client id, falling back to the connection's own client id. The
                // look-ahead data carries the wanted position id.
                cacheResult = account != null
                    ? _positionsAndOrdersCache.RefreshPositionsList(account, PositionsAndOrdersCache_PositionsListUpdated, lookAhead, false)
                    : _positionsAndOrdersCache.RefreshPositionsList(Parameters.IsClientIdValid ? Parameters.ClientId : ServerConnection.ClientId, PositionsAndOrdersCache_PositionsListUpdated, lookAhead, false);
            }
            else
            {
                ShellShowMessage(ClientStation.Strings.ErrorNoPositionSpecified, ShellMessageError);
            }

            // Only these three results count as errors here; any other result leaves the work to
            // the callback.
            if (cacheResult == CacheResult.Failed || cacheResult == CacheResult.NotAuthorized || cacheResult == CacheResult.NotConnected)
            {
                ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, ShellMessageError);
            }

            // The parameters are stored in the properties object so DoAreEqual can later compare
            // modules by account, client, position and net-position ids.
            _moduleProperties.ImportParameters(Parameters);
            InitializeInformationPanel();
            InitializeValidation();
            // Runs once with empty data so the controls start blank until the cache callback
            // selects a position.
            UpdateUIData();
            UpdateUIState();
        }

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // QuoteEnable disables the whole module and QuoteDisable enables it again; the trading
            // events only forward shell settings to the trade logic when it exists.
            switch (e.EventType)
            {
                case ClientStationEvent.QuoteEnable:
                    Enabled = false;
                    break;
                case ClientStationEvent.QuoteDisable:
                    Enabled = true;
                    break;
                case ClientStationEvent.TradingStateChanged:
                    if (_tradeLogic != null)
                        _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    break;
                case ClientStationEvent.TradingSafetyChanged:
                    if (_tradeLogic != null)
                        _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    break;
                case ClientStationEvent.PreTradeDisclaimerRuleUpdate:
                    // Without a trade logic or instrument there is nothing to check a disclaimer
                    // rule against.
                    if (_tradeLogic == null || _tradeLogic.Instrument == null)
                        return;

                    PreTradeDisclaimerRule preTradeDisclaimerRule = e.Data as PreTradeDisclaimerRule;
                    // The early return happens only for a non-null rule that fits neither the
                    // instrument type nor its sub type; a null rule or one that fits either still
                    // refreshes the disclaimers.
                    if (preTradeDisclaimerRule != null &&
                        !preTradeDisclaimerRule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) &&
                        !preTradeDisclaimerRule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                    {
                        return;
                    }

                    _tradeLogic.PreTradedeDisclaimersChanged();
                    break;
                case ClientStationEvent.SettingsUpdate:
                    // Only this one settings key leads to a price-colour refresh; every other
                    // settings update is ignored.
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                        _tradeLogic.PriceColorSettingsChanged();
                    break;
            }
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ClosePositionModuleProperties(this);
        }

        protected override Control GetControlToFocusOnCreation()
        {
            // The amount selector is enabled only in net-position mode, so for a single position
            // no control gets initial focus.
            if (amountSelector.Enabled && amountSelector.Visible)
                return amountSelector;

            return null;
        }
        #endregion

        #region Module Properties

        /// <summary>
        /// Identifies the module instance by account, client id, position id and net-position id.
        /// Export and import of module state do nothing, so nothing beyond these values is
        /// persisted.
        /// </summary>
        private class ClosePositionModuleProperties : ModulePropertiesBase
        {
            public ClosePositionModuleProperties(ModulePlugIn module)
                : base(module)
            {
            }

            private string AccountId { get; set; }
            private int ClientId { get; set; }
            private int PositionId { get; set; }
            private string NetPositionId { get; set; }

            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                ClosePositionModuleProperties otherProperties = properties as ClosePositionModuleProperties;

                // Two modules count as equal only when all four identifiers match; the string ids
                // go through StringHelper.AreEqual.
                return otherProperties != null &&
                    StringHelper.AreEqual(otherProperties.AccountId, AccountId) &&
                    otherProperties.ClientId == ClientId &&
                    otherProperties.PositionId == PositionId &&
                    StringHelper.AreEqual(otherProperties.NetPositionId, NetPositionId);
            }

            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
            }

            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
            }

            protected override void DoImportParameters(ModuleParameters parameters)
            {
                // Only valid parameters are copied; an invalid one leaves the previous value
                // untouched, so DoResetParameters decides the defaults.
                if (parameters.IsAccountValid) AccountId = parameters.Account;
                if (parameters.IsClientIdValid) ClientId = parameters.ClientId;
                if (parameters.IsPositionIdValid) PositionId = parameters.PositionId;
                if (parameters.IsNetPositionIdValid) NetPositionId = parameters.NetPositionId;
            }

            protected override void DoResetParameters()
            {
                // Resets to empty strings and zero rather than null, which is what DoAreEqual then
                // compares against.
                AccountId = "";
                ClientId = 0;
                PositionId = 0;
                NetPositionId = "";
            }
        }

        #endregion

        #region Exchange rate conversions

        /// <summary>
        /// NaN marks an unknown instrument-to-account rate. RefreshExchangeRates sets 1.0 when both
        /// currencies match, and ExchangeRateManager_PriceChanged stores each new mid rate; both
        /// values are passed to the profit/loss calculation.
        /// </summary>
        private double CurrentExchangeRateInstrumentToAccountRaw { get; set; } = double.NaN;
        /// <summary>
        /// Stored as a fraction, not a percentage: a cut of 2.5 arrives as 2.5 and is kept as
        /// 0.025. It is 0.0 when instrument and account share a currency.
        /// </summary>
        private double CurrentExchangeRateInstrumentToAccountCutPercent { get; set; } = double.NaN;

        #endregion

        #region Member variables

        /// <summary>
        /// Message kinds passed to ShellShowMessage; ShowUserMessage maps the trade logic's Info,
        /// Warning and Error types onto these three values.
        /// </summary>
        private const int ShellMessageError = 304;
        private const int ShellMessageWarning = 305;
        private const int ShellMessageInformation = 306;

        /// <summary>
        /// Created in ModuleInitialize and set to null in Dispose; most methods read it without a
        /// null check and so assume ModuleInitialize has run.
        /// </summary>
        private ContractOptionsTradeLogic _tradeLogic;
        private IPositionsAndOrdersCache _positionsAndOrdersCache;
        /// <summary>
        /// Both data holders are created once and reused: Reset clears them and IsValid tells
        /// whether they currently hold a position.
        /// </summary>
        private readonly OpenPositionData _positionData = new OpenPositionData();
        private readonly OpenNetPositionData _netPositionData = new OpenNetPositionData();
        /// <summary>
        /// While null, the summary shows "..." for the net-order figures and PopulateToCover yields
        /// NaN.
        /// </summary>
        private NetOrders _netOrders;
        private readonly OrderType[] _supportedOrderTypes = { OrderType.Limit, OrderType.Market };
        /// <summary>
        /// Read by UpdateTradeSummary to choose the net-orders-changed message when the position
        /// itself has not changed.
        /// </summary>
        private bool _netOrdersChanged;

        private IExchangeRateManager _exchangeRateManager;
        private IExchangeRateCutPercentageManager _exchangeRateCutPercentageManager;

        /// <summary>
        /// Set from the instrument in SelectPosition; net positions and Reset use
        /// PriceFormatFlags.None.
        /// </summary>
        private PriceFormatFlags _priceFormat;

        private ColorProvider colorProvider;
        private Panel panelTop;
        private Panel panelMain;
        private LinkLabel labelCost;
        private TextBox textBoxPositionSummary;
        private TextBox textBoxCost;
        private Button buttonOK;
        private Button buttonCancel;
        private PriceControl priceBidAsk;
        private ValidationProvider validationProvider;
        private Panel panelProfitLoss;
        private TextBox textBoxEstProfitLoss;
        private Label labelEstProfit;
        private Panel panelAmount;
        private Label labelAmount;
        private AmountSelector amountSelector;
        private Panel panelOrderInput;
        private OrderTypeSelector orderTypeSelector;
        private OrderDurationSelector orderDurationSelector;
        private Label labelOrderPrice;
        private Label labelOrderType;
        private Label labelOrderDuration;
        private PriceUpDown priceUpDownOrderPrice;
        private CollapsiblePanel panelInfo;
        private InformationDetailsControl infoDetails;
        private Panel panelCancelOrders;
        private CheckBox checkCancelOrdersAfterTrade;

        #endregion

        #region Implementation

        private readonly ClosePositionModuleProperties _moduleProperties;

        private void InitializeValidation()
        {
            // The trade logic acts as the validator, so its validation results appear on the
            // controls mapped below.
            validationProvider.Validator = _tradeLogic;

            UIHelper.InitializeValidationProvider(validationProvider);

            // Each mapping ties a trade-logic property name to the control that shows its error
            // icon.
            validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("AllocationKey", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
            validationProvider.AddMapping("Amount", amountSelector, ErrorIconAlignment.MiddleLeft, 2);
            // The empty name sends errors not tied to any mapped property to the OK button, next
            // to where AllocationKey errors also appear.
            validationProvider.AddMapping("", buttonOK, ErrorIconAlignment.MiddleLeft, 2);
        }

        private void InitializeInformationPanel()
        {
            // The information panel starts expanded; panelInfo_CollapsedChanged and
            // infoDetails_SizeChanged keep its height and tab stop in step afterwards.
            panelInfo.Collapsed = false;

            infoDetails.SetToolTipProvider(ModuleToolTip);
        }

        private void InitializeInformationControl()
        {
            // With no valid position or net position, or no valid instrument, the rows are removed
            // and the height is recomputed instead of showing stale data.
            if ((!_positionData.IsValid && !_netPositionData.IsValid) || _tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid)
            {
                // Keine Positionen vorhanden - Infos ausblenden
                infoDetails.RemoveAllItems();
                UpdatePreferredSize();
                return;
            }

            // Layout is suspended and changes are batched while the rows are rebuilt; EndChanges
            // sits in finally so the control leaves change mode even if adding a row throws.
            infoDetails.SuspendLayout();
            try
            {
                infoDetails.BeginChanges();

                // alles löschen
                infoDetails.RemoveAllItems();

                // BidAsk
                infoDetails.AddItem("BidAsk", ClientStation.Strings.InformationItemBidAsk1,
                    _tradeLogic.Instrument, true, false);
                // The row keys used here ("BidAsk", "EtoBoxPrice", "LastTradingDate",
                // "ExpiryDate") are the same keys UpdateUIData and UpdatePriceButtonTooltips write
                // their values to.
                infoDetails.SetVisibility("BidAsk", true);

                // ETO Box
                infoDetails.AddItem("EtoBoxPrice", ClientStation.Strings.InformationItemEtoBoxPrice, false);
                infoDetails.SetVisibility("EtoBoxPrice", true);

                // LastTradingDate
                infoDetails.AddItem("LastTradingDate", ClientStation.Strings.InformationItemLastTradingDate, false);
                infoDetails.SetVisibility("LastTradingDate", true);

                // ExpiryDate
                infoDetails.AddItem("ExpiryDate", ClientStation.Strings.InformationItemExpiryDate, false);
                infoDetails.SetVisibility("ExpiryDate", true);
            }
            finally
            {
                infoDetails.EndChanges();
            }
            infoDetails.ResumeLayout();

            // Adding or removing rows changes the control's height, so the module's preferred size
            // is recomputed.
            UpdatePreferredSize();
        }

        private void Reset(bool resetNetPositionData)
        {
            // Clearing the instrument on the trade logic makes later UI updates skip price and
            // information rows.
            _tradeLogic.Instrument = null;
            _positionData.Reset();
            // SelectNetPosition passes false when reserved positions block trading, so the
            // net-position data and its summary stay visible while trading is refused.
            if (resetNetPositionData)
            {
                _netPositionData.Reset();
            }

            _priceFormat = PriceFormatFlags.None;
        }

        /// <summary>
        /// Fills the data-driven parts of the view. With no valid data the text boxes are cleared;
        /// with valid trade data the estimated profit/loss, its tooltip and the cost are computed;
        /// then the price rows, the price control and the cost link are refreshed from whatever the
        /// trade logic holds.
        /// </summary>
        private void UpdateUIData()
        {
            // Stays NoPrice unless one of the branches below computes a price, and is then shown
            // in the price control.
            Price tradePrice = Price.NoPrice;
            PriceMovement movement;
            MarketSide side;
            if ((!_positionData.IsValid && !_netPositionData.IsValid))
            {
                // Keine Daten vorhanden
                textBoxPositionSummary.Text = string.Empty;
                textBoxCost.Text = string.Empty;
                textBoxEstProfitLoss.Text = string.Empty;
                InitializeInformationControl();
            }
            else if (_tradeLogic.IsTradeDataValid)
            {
                // The trade price is taken from the dealer side that matches the order direction,
                // as chosen by PriceHelper.GetTradePrice.
                tradePrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());

                // P/L
                double lossInBaseCurrency;
                double profitLoss;
                
                // The parameters, not the validity of the data, decide which calculation is used.
                // Only the net-position calculation receives the chosen amount and a true flag,
                // since a single position is always closed in full.
                if (Parameters.IsNetPositionIdValid)
                {
                    profitLoss = _netPositionData.CalculateProfitLoss(
                                                      _tradeLogic.AccountObject,
                                                      _tradeLogic.OrderType,
                                                      _tradeLogic.DealerBidPrice,
                                                      _tradeLogic.DealerAskPrice,
                                                      _tradeLogic.OrderPrice,
                                                      _tradeLogic.CostIfFilled,
                                                      _tradeLogic.Instrument,
                                                      _tradeLogic.Amount,
                                                      true,
                                                      CurrentExchangeRateInstrumentToAccountRaw,
                                                      CurrentExchangeRateInstrumentToAccountCutPercent,
                                                      out lossInBaseCurrency);
                }
                else
                {
                    profitLoss = _positionData.CalculateProfitLoss(
                                                      _tradeLogic.AccountObject,
                                                      _tradeLogic.OrderType,
                                                      _tradeLogic.DealerBidPrice,
                                                      _tradeLogic.DealerAskPrice,
                                                      _tradeLogic.OrderPrice,
                                                      _tradeLogic.CostIfFilled,
                                                      _tradeLogic.Instrument,
                                                      CurrentExchangeRateInstrumentToAccountRaw,
                                                      CurrentExchangeRateInstrumentToAccountCutPercent,
                                                      out lossInBaseCurrency);
                }
                // For an account currency without decimals the value is rounded to zero decimals
                // before formatting, and the formatter is told to omit decimals too.
                bool displayWithoutDecimals = !CurrencyHelper.CurrencyHasDecimals(AccountBaseCurrencyCode);
                if (displayWithoutDecimals)
                {
                    profitLoss = Rounding.RoundToDecimals(profitLoss, 0);
                }
                textBoxEstProfitLoss.Text = Formatting.FormatCurrency(profitLoss, AccountBaseCurrencyCode, displayWithoutDecimals);
                // Only a negative estimate gets the negative profit/loss colour; zero and positive
                // values use the normal text colour.
                textBoxEstProfitLoss.ForeColor = profitLoss < 0 ? ClientStation.Resources.GetColor(ColorType.ProfitLossValueNegative) : SystemColors.WindowText;

                // set tooltip
                StringBuilder builder = new StringBuilder();

                // The base-currency tooltip is built only when the calculation returned a real
                // number other than exactly 1.0; otherwise the builder stays empty.
                if (!double.IsNaN(lossInBaseCurrency) && lossInBaseCurrency != 1.0)
                {
                    // A strictly positive estimate uses the profit wording; zero and negative
                    // estimates use the loss wording. The value is shown with 8 decimals.
                    if (profitLoss > 0)
                    {
                        builder.AppendFormat(ClientStation.Strings.TooltipProfitBaseCurrency1, Formatting.FormatPrice(lossInBaseCurrency, 8));
                    }
                    else
                    {
                        builder.AppendFormat(ClientStation.Strings.TooltipLossBaseCurrency1, Formatting.FormatPrice(lossInBaseCurrency, 8));
                    }

                    builder.Append("\n");

                    // The disclaimer line depends on whether the account locks conversion rates.
                    if (!_tradeLogic.AccountObject.IsLockingOfConversionRateEnabled)
                    {
                        builder.Append(ClientStation.Strings.ToolTipExchangeRateEODDisclaimerOpenPosition);
                    }
                    else
                    {
                        builder.Append(ClientStation.Strings.ToolTipExchangeRateLockingDisclaimerOpenPosition);
                    }
                }

                // Always called, so when the builder is empty the tooltip is set to an empty text.
                UIHelper.SetToolTip(ModuleToolTip, textBoxEstProfitLoss, builder.ToString());

                // Cost
                textBoxCost.Text = Formatting.FormatCurrency(_tradeLogic.CostIfFilled, InstrumentCurrencyCode);
            }

            #region Update BidAsk & ETO Box information

            // Runs whether or not the trade data were valid, so the price rows track the
            // instrument even before a full trade calculation.
            if (_tradeLogic.Instrument != null)
            {
                // The side checked is the one the order executes against: Ask for a buy, Bid for a
                // sell.
                if (!_tradeLogic.HasDisplayablePrice((_tradeLogic.BuySell == BuySellType.Buy) ? MarketSide.Ask : MarketSide.Bid))
                {
                    // Use fallback if no direct useable price available
                    tradePrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());
                }

                // Each dealer price is shown with a validity derived from its own price type.
                infoDetails.SetBidAskMarketPriceText("BidAsk", _tradeLogic.Instrument,
                                                     _tradeLogic.DealerBidPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerBidPriceType),
                                                     _tradeLogic.DealerAskPrice, PriceAid.PriceTypeToPriceValidity(_tradeLogic.DealerAskPriceType));

                // The box price's validity comes from the last-traded price type, which is derived
                // from the bid and ask price types together.
                infoDetails.SetMarketPriceText("EtoBoxPrice", _tradeLogic.BoxedPrice, _tradeLogic.Instrument, false,
                                               PriceAid.PriceTypeToPriceValidity(Dalneza.Mits2.Communication.Clients.TradeHelper.GetLastTradedPriceType(_tradeLogic.DealerBidPriceType, _tradeLogic.DealerAskPriceType)));
                // The empty last argument is passed for both date rows, which differ only in
                // showing date and time or date alone.
                infoDetails.SetExchangeLocalDateTimeTextAndTooltip("LastTradingDate", _tradeLogic.Instrument.LastTradingDate, DateTimeFormatType.DateTime, "");
                infoDetails.SetExchangeLocalDateTimeTextAndTooltip("ExpiryDate", _tradeLogic.Instrument.ExpiryDate, DateTimeFormatType.Date, "");
            }

            #endregion

            // The movement arrow follows the order side: closing a short position is a buy, so the
            // ask movement is shown.
            movement = (_tradeLogic.BuySell == BuySellType.Buy) ? _tradeLogic.AskPriceMovement : _tradeLogic.BidPriceMovement;
            side = Util.MarketSideFromBuySell(_tradeLogic.BuySell);
            // TradingState.NotTradeable and 0.0 are always passed here; the last argument shows
            // whether an instrument is known at all.
            UIHelper.UpdatePriceControlData(priceBidAsk, side, tradePrice, movement, _tradeLogic.PriceAttributes,                     // PriceAttributes might be valid from selected position
                _tradeLogic.Instrument, _priceFormat, TradingState.NotTradeable, 0.0, _tradeLogic.Instrument != null);

            // The caption names the side being traded, so it matches the price chosen above.
            priceBidAsk.Label = (_tradeLogic.BuySell == BuySellType.Buy) ? ClientStation.Strings.LabelAsk : ClientStation.Strings.LabelBid;

            // The cost link depends on the instrument and account just shown, so it is refreshed
            // at the end of every data update.
            UpdateCostLabels();
        }

        /// <summary>
        /// The preferred size is recomputed only when the visibility really changes; a null panel
        /// is ignored.
        /// </summary>
        private void SetDockedPanelVisible(Panel panel, bool visible)
        {
            if (panel != null && panel.Visible != visible)
            {
                panel.Visible = visible;
                UpdatePreferredSize();
            }
        }

        /// <summary>
        /// Builds the read-only summary text. A valid net position takes precedence over a single
        /// position and also shows net-order figures. prevNetPositionData, null when called from
        /// SelectPosition, is compared with the new data to decide whether a change notice is
        /// shown.
        /// </summary>
        private void UpdateTradeSummary(InstrumentData instrument, OpenNetPositionData prevNetPositionData)
        {
            if (_netPositionData.IsValid)
            {
                // formated text for detailed information about account data
                string textAccount = string.Format(Strings.ContractOptionsSquareNetAccountInfo,
                    new object[] { instrument.Symbol , _netPositionData.Account });

                // The base instrument is looked up only to format the strike price in its own
                // price format.
                InstrumentData baseInstrument = Shell.Instruments.GetInstrument(instrument.BaseInstrumentUic,
                    instrument.BaseInstrumentType);
                string instrumentDescription = Formatting.FormatStrikePrice(instrument.ContractOptionStrike, baseInstrument);
                // Any trade type other than Call is shown as a put.
                string putCallType = instrument.ContractOptionTradeType == PutCallType.Call ?
                    Strings.ContractOptionsCall : Strings.ContractOptionsPut;

                string textInstrument = string.Format(Strings.ContractOptionsSpecificOptionsInfo,
                    new object[] { instrument.Description, instrument.Symbol, instrumentDescription, putCallType });

                // formated text for position summery information
                string positionsType = (_netPositionData.BuySell == BuySellType.Buy) ?
                        ObmeTor.PublicStrings.LongPosition2 : ObmeTor.PublicStrings.ShortPosition2;

                string amountValue = Formatting.FormatAmount(_netPositionData.Amount, false);
                string priceValue = Formatting.FormatMarketPrice(_netPositionData.AverageOpenPrice, instrument);
                string textPosition = string.Format(positionsType, amountValue, priceValue);

                // formated text for net order information
                string textOrder;
                // Placeholders are shown until net-order figures are known.
                if (_netOrders == null)
                {
                    textOrder = string.Format(ObmeTor.PublicStrings.NetOrders2, "...", "...");
                }
                else
                {
                    // A long position shows orders that open more longs and orders that sell to
                    // close; a short position shows the mirror pair, sell-to-open and
                    // buy-to-close.
                    if (_netPositionData.BuySell == BuySellType.Buy)
                    {
                        textOrder = string.Format(
                            ObmeTor.PublicStrings.NetOrdersBuyToOpenSellToClose2,
                            Formatting.FormatAmount(_netOrders.BuyToOpen, false),
                            Formatting.FormatAmount(_netOrders.SellToClose, false));
                    }
                    else
                    {
                        textOrder = string.Format(
                            ObmeTor.PublicStrings.NetOrdersSellToOpenBuyToClose2,
                            Formatting.FormatAmount(_netOrders.SellToOpen, false),
                            Formatting.FormatAmount(_netOrders.BuyToClose, false));
                    }
                }

                // create sum important text
                string combinedText = string.Format(Strings.ContractOptionsSquareNetPositionSummary,
                    new object[] { textAccount, textInstrument, textPosition, textOrder });

                // show only on change
                bool shouldShowMessage = textBoxPositionSummary.Text.Length > 0 && textBoxPositionSummary.Text != combinedText;
                textBoxPositionSummary.Text = combinedText;

                // An existing shell message is not overwritten. A change in the position itself
                // takes precedence over a change in net orders.
                if (shouldShowMessage && !ShellIsShowingMessage())
                {
                    // The position notice needs a valid earlier snapshot that differs from the
                    // current data.
                    if (prevNetPositionData != null && prevNetPositionData.IsValid && !prevNetPositionData.Equals(_netPositionData))
                    {
                        ShellShowMessage(ClientStation.Strings.PositionDetailsHaveChanged, ShellMessageInformation);
                    }
                    else if (_netOrdersChanged)
                    {
                        ShellShowMessage(ClientStation.Strings.NetOrderDetailsHaveChanged, ShellMessageInformation);
                    }
                }
            }
            else
            {
                // formated text for detailed information about account data
                string totalAccountMessage = string.Format(Strings.ContractOptionsAccountInfo,
                    new object[] { _positionData.PositionId, _positionData.Account });

                // Same instrument description as the net-position branch, but the account line
                // names the position id instead of the symbol.
                InstrumentData baseInstrument = Shell.Instruments.GetInstrument(instrument.BaseInstrumentUic,
                    instrument.BaseInstrumentType);
                string instrumentDescription = Formatting.FormatStrikePrice(instrument.ContractOptionStrike, baseInstrument);
                string putCallType = instrument.ContractOptionTradeType == PutCallType.Call ?
                    Strings.ContractOptionsCall : Strings.ContractOptionsPut;

                string totalInstrumentMessage = string.Format(Strings.ContractOptionsSpecificOptionsInfo,
                    new object[] { instrument.Description, instrument.Symbol, instrumentDescription, putCallType });

                // formated text for position summery information
                string positionsType = (_positionData.BuySell == BuySellType.Buy) ?
                        ObmeTor.PublicStrings.LongPosition2 : ObmeTor.PublicStrings.ShortPosition2;

                string amountValue = Formatting.FormatAmount(_positionData.Amount, false);
                // Single positions show their own open price, where net positions show the average
                // open price.
                string priceValue = Formatting.FormatMarketPrice(_positionData.OpenPrice, instrument);

                string formatMessage = string.Format(positionsType, amountValue, priceValue);

                // create sum important text
                string totalMessage = string.Format(Strings.ContractOptionsClosePositionSummary,
                    new object[] { totalAccountMessage, totalInstrumentMessage, formatMessage });

                // The single-position summary is replaced without any change notice.
                textBoxPositionSummary.Text = totalMessage;
            }
        }

        /// <summary>
        /// Sets cursor, enabled states and panel visibility from the trade logic and the loaded
        /// data; called after each selection and on every TradeStateUpdated event.
        /// </summary>
        private void UpdateUIState()
        {
            Cursor = _tradeLogic.IsTradePending ? Cursors.WaitCursor : Cursors.Default;

            // The quote-enable part of the price control follows whether the trade logic can
            // enable an order or cancel one.
            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAsk, false, false, _tradeLogic.CanEnableOrder, _tradeLogic.CanCancelEnableOrder);

            // The cancel-orders option exists only in net-position mode and only when the
            // instrument supports orders for the current trade sub type.
            bool showCancelOrders = Parameters.IsNetPositionIdValid &&
                _tradeLogic != null && _tradeLogic.Instrument != null &&
                _tradeLogic.Instrument.SupportsOrders(_tradeLogic.TradeSubType);

            SetDockedPanelVisible(panelCancelOrders, showCancelOrders);
            // The check box can be ticked only while the net-orders alerter reports at least one
            // order, since those orders are what TradeObject_OrderPlaced cancels.
            checkCancelOrdersAfterTrade.Enabled = _tradeLogic.NetOrdersAlerter.Orders != null && _tradeLogic.NetOrdersAlerter.Orders.Any();


            // Which data set counts depends on the parameters, matching the branch choice in
            // UpdateUIData.
            bool isPositionValid = Parameters.IsNetPositionIdValid ? _netPositionData.IsValid : _positionData.IsValid;
            // The amount can be edited only for a net position; a single position is always closed
            // at its full amount set in SelectPosition.
            amountSelector.Enabled = Parameters.IsNetPositionIdValid && _netPositionData.IsValid;
            orderTypeSelector.Enabled = isPositionValid;
            orderDurationSelector.Enabled = isPositionValid;
            // A market order takes no price, so the price box is disabled for it.
            priceUpDownOrderPrice.Enabled = isPositionValid && (_tradeLogic.OrderType != OrderType.Market);
            buttonOK.Enabled = _tradeLogic.CanPlaceOrder;
        }

        /// <summary>
        /// In net-position mode the caption tells a partial reduction from a full square-off: with
        /// a net amount of 10, an amount of 4 shows the reduce text and 10 shows the square text.
        /// In single-position mode the caption is the plain place-order text.
        /// </summary>
        private void UpdateActionButtonText()
        {
            if (Parameters.IsNetPositionIdValid)
            {
                if (_tradeLogic.Amount < _netPositionData.Amount)
                {
                    buttonOK.Text = ClientStation.Strings.ActionReduceNetPosition;
                }
                else
                {
                    buttonOK.Text = ClientStation.Strings.ActionSquareNetPosition;
                }
            }
            else
            {
                buttonOK.Text = ClientStation.Strings.ActionPlaceOrder;
            }
        }

        private void UpdatePriceButtonText()
        {
            if (_tradeLogic != null)
            {
                // Passes the side, the related-position ability, whether a limit price applies
                // along with that price, and whether order enabling is possible, so the button
                // texts follow the current order state.
                UIHelper.UpdatePriceControlTexts(priceBidAsk, false, _tradeLogic.BuySell,
                                                 _tradeLogic.CanPlaceOrderInRelatedToPositionMode, false,
                                                 _tradeLogic.OrderType == OrderType.Limit, _tradeLogic.OrderPrice, _tradeLogic.Instrument,
                                                 true, _tradeLogic.CanEnableOrder || _tradeLogic.CanCancelEnableOrder, true);

            }
            else
            {
                // Without a trade logic the price control texts are reset to their defaults.
                UIHelper.ResetPriceControlTexts(priceBidAsk);
            }
        }

        private void UpdatePriceButtonTooltips()
        {
            if (_tradeLogic != null && _tradeLogic.Instrument != null)
            {
                // Line breaks are removed so the source-attribution text fits a single tooltip
                // line on the bid/ask row.
                string tooltip = UIHelper.GetSourceAttributionDescriptionTooltip(_tradeLogic.DisplayExchangeId, true).
                    Replace(Environment.NewLine, string.Empty);

                infoDetails.SetToolTip("BidAsk", tooltip);
            }
            else
            {
                infoDetails.SetToolTip("BidAsk", string.Empty);
            }
        }

        /// <summary>
        /// Recomputes only the height, as the sum of the fixed top and main panels plus each
        /// optional panel that is visible. Example: top 60, main 40 and a visible info panel of 100
        /// give 200, and a hidden amount panel adds nothing. The width is always kept.
        /// </summary>
        private void UpdatePreferredSize()
        {
            // update only pack.Height, because it looks better if the width of the view is changing
            // the pack.Width will always be the same
            if (!Visible)
            {
                return;
            }
            int height = panelTop.Height;
            if (panelProfitLoss.Visible)
                height += panelProfitLoss.Height;
            if (panelAmount.Visible)
                height += panelAmount.Height;
            if (panelOrderInput.Visible)
                height += panelOrderInput.Height;
            height += panelMain.Height;
            if (panelCancelOrders.Visible)
                height += panelCancelOrders.Height;
            if (panelInfo.Visible)
                height += panelInfo.Height;

            ModulePreferredSize = new ModuleSize(ModulePreferredSize.Width, height);
        }

        /// <summary>
        /// Looks up a position by account if one is given, else by client id, and stores it in
        /// _positionData and as the trade logic's related position. Returns true only for a known,
        /// supported, still-open position of the open kind; otherwise message explains the first
        /// failing check. Non-critical exceptions are logged and turn into the unknown-position
        /// message.
        /// </summary>
        private bool FindAndValidatePosition(int positionId, string accountId, int clientId, out string message)
        {
            message = string.Empty;
            int errorCode = 0;

            // The arguments are read before this reset, so callers may pass fields of
            // _positionData itself.
            _positionData.Reset();

            try
            {
                PositionInfo position;
                if (!string.IsNullOrEmpty(accountId))
                {
                    position = _positionsAndOrdersCache.GetPositionInfo(positionId, accountId, out errorCode);
                }
                else
                {
                    position = _positionsAndOrdersCache.GetPositionInfo(positionId, clientId, out errorCode);
                }

                // Data are taken over only when the cache reports no error.
                if (errorCode == 0)
                {
                    _positionData.Update(position);
                    _tradeLogic.RelatedPosition = position;
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;

                ClientStation.Log.Error("ContractOptionsClosePosition.FindAndValidatePosition() - failed to get position data", ex);
            }

            // In the first two cases below the result is already false because _positionData
            // stayed reset; the later cases clear it even though the data are valid.
            bool result = _positionData.IsValid;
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
                result = false;
            }
            else if (!_positionData.IsOpen)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorPositionClosed1, positionId);
                result = false;
            }
            else if (_positionData.OpenClose != OpenCloseType.Open)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorCannotCloseToClose, positionId);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Selects a single position and prepares a closing order for it. Any validation failure is
        /// raised as ClientStationException and handled once below: logged, the state reset, the
        /// view cleared and the message shown. UpdateUIState runs on both the success and the
        /// handled-failure path.
        /// </summary>
        private void SelectPosition(int openPositionId, string accountId, int clientId)
        {
            Reset(true);

            try
            {
                string message;
                if (!FindAndValidatePosition(openPositionId, accountId, clientId, out message))
                {
                    throw new ClientStationException(message);
                }

                // Besides this module's own three option types, the trade logic must support the
                // instrument type too.
                if (!_tradeLogic.IsSupportedInstrumentType(_positionData.Instrument.Type))
                {
                    throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
                }

                InstrumentData instrument = Shell.Instruments.GetInstrument(_positionData.Instrument);
                if (!instrument.IsValid)
                {
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
                }
                // The instrument type's order relations are a bit mask; when the PositionClose bit
                // is clear, closing a position is not offered.
                if ((instrument.GetInstrumentTypeOrderRelationTypes() & OrderRelationTypes.PositionClose) == 0)
                {
                    throw new ClientStationException(ClientStation.Strings.ErrorClosePositionNotSupported);
                }

                _priceFormat = Prices.PriceAid.GetFormatFlagsFromInstrumentData(instrument);

                // The summary is written before the trade logic is set up, with null so no change
                // notice is raised.
                UpdateTradeSummary(instrument, null);

                // The selector's maximum is the position amount, so the amount can never exceed
                // what is open.
                amountSelector.Maximum = _positionData.Amount;

                try
                {
                    // All settings below are applied as one batch; EndInit in finally ends the
                    // batch even if a setter throws.
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = _positionData.Account;
                    _tradeLogic.Instrument = instrument;
                    _tradeLogic.Amount = _positionData.Amount;
                    // The order takes the opposite side: a long (buy) position is closed with a
                    // sell, and a short one with a buy.
                    _tradeLogic.BuySell = Dalneza.Mits2.Communication.Clients.TradeHelper.OppositeBuySell(_positionData.BuySell);
                    _tradeLogic.OpenClose = OpenCloseType.Close;
                    _tradeLogic.SingleSidedTicket = true;

                    // Links the order to the position by id and by its info object and marks it as
                    // a close-position order.
                    _tradeLogic.ClosePositionId = _positionData.PositionId;
                    _tradeLogic.RelatedPosition = _positionData.PositionInfo;
                    _tradeLogic.IsClosePositionOrder = true;

                    // Market is chosen as default only when supported and the user has not picked
                    // an order type; Day duration is then applied only if supported, keeping the
                    // current expiry date.
                    if (_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser)
                    {
                        // do not change validity period when the user edited it
                        _tradeLogic.OrderType = OrderType.Market;

                        // values for validity period are filtered in the tradeLogic
                        if (_tradeLogic.IsSupportedOrderDuration(DurationType.Day))
                        {
                            _tradeLogic.OrderDuration = new OrderDuration(DurationType.Day, _tradeLogic.OrderDuration.ExpiryDate,
                                                                      DurationPeriod.None);
                        }
                    }
                }
                finally
                {
                    _tradeLogic.EndInit();
                }
            }
            catch (ClientStationException exc)
            {
                ClientStation.Log.Warn("ContractOptionsClosePosition.SelectPosition - cannot select position: '" + openPositionId.ToString(CultureInfo.InvariantCulture) + "'", exc);

                Reset(true);
                UpdateUIData();

                ShellShowMessage(exc.Message, ShellMessageError);
            }
            catch (ArgumentException exc)
            {
                ClientStation.Log.Error("ContractOptionsClosePosition.SelectPosition() - error looking up position", exc);

                Reset(true);
                UpdateUIData();

                if (!string.IsNullOrEmpty(exc.Message))
                {
                    ShellShowMessage(exc.Message, ShellMessageError);
                }
                else
                {
                    ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, openPositionId), ShellMessageError);
                }
            }

            UpdateUIState();
        }

        /// <summary>
        /// Only contract, stock and stock-index options are accepted; the lookup methods reject
        /// every other instrument type.
        /// </summary>
        private static bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            return instrumentType == InstrumentTypes.ContractOptions ||
                instrumentType == InstrumentTypes.StockOptions ||
                instrumentType == InstrumentTypes.StockIndexOptions;
        }

        /// <summary>
        /// Fetches the account's net positions restricted to the trade logic's instrument types and
        /// picks the one with a matching id. Unlike the single-position check, it does not reset
        /// _netPositionData itself and has no open or closed check. Non-critical exceptions are
        /// logged and end in the unknown-net-position message.
        /// </summary>
        private bool FindAndValidateNetPosition(string netPositionId, string accountId, out string message)
        {
            message = string.Empty;
            int errorCode = 0;

            try
            {
                NetPositionInfoList netPositions = _positionsAndOrdersCache.GetNetPositionInfoList(accountId, null, _tradeLogic.SupportedInstrumentTypes, out errorCode, -1);
                if (netPositions != null)
                {
                    NetPositionInfo netPosition = netPositions.Find(o => o.NetPositionId == netPositionId);
                    _netPositionData.Update(netPosition);
                }
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;

                ClientStation.Log.Error("ContractOptionsClosePosition.FindAndValidateNetPosition() - failed to get net position data", ex);
            }

            // When the cache reports an error the error-code text is shown, even if data were
            // found.
            bool result = _netPositionData.IsValid;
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
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Selects a net position and prepares an order that squares it. A copy of the previous
        /// data is kept before the reset so UpdateTradeSummary can tell whether the position itself
        /// changed. Failures are handled as in SelectPosition.
        /// </summary>
        private void SelectNetPosition(string netPositionId, string accountId)
        {
            OpenNetPositionData prevNetPositionData = new OpenNetPositionData(_netPositionData);
            _netPositionData.Reset();

            try
            {
                string message;
                if (!FindAndValidateNetPosition(netPositionId, accountId, out message))
                {
                    throw new ClientStationException(message);
                }

                if (!_tradeLogic.IsSupportedInstrumentType(_netPositionData.Instrument.Type))
                {
                    throw new ClientStationException(ClientStation.Strings.ErrorUnsupportedInstrumentType);
                }

                InstrumentData instrument = Shell.Instruments.GetInstrument(_netPositionData.Instrument);
                if (!instrument.IsValid)
                {
                    throw new ClientStationException(
                        string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
                }

                // Net positions use no instrument-specific price format.
                _priceFormat = PriceFormatFlags.None;

                // The summary is written before the reserved-position check, so it stays visible
                // even when trading is refused.
                UpdateTradeSummary(instrument, prevNetPositionData);

                amountSelector.Maximum = _netPositionData.Amount;

                // A net position holding reserved positions cannot be traded here; Reset(false)
                // clears the instrument and the single-position data but keeps the net data, and
                // the method returns without setting up the trade logic.
                if (_netPositionData.ContainsReservedPositions)
                {
                    Reset(false);
                    ShellShowMessage(ClientStation.Strings.ReservedPositionsError, ShellMessageError);
                    return;
                }

                try
                {
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = _netPositionData.Account;
                    _tradeLogic.Instrument = instrument;
                    // Net positions allow decimal amounts, and the flag is set before the amount
                    // is assigned.
                    _tradeLogic.AllowDecimalAmount = true;
                    _tradeLogic.Amount = _netPositionData.Amount;
                    // The trade logic receives the net position as an amount signed by its side
                    // together with the average open price; its PropertyChanged event then feeds
                    // the amount selector's net-position value.
                    _tradeLogic.NetPosition = new NetPosition(AmountHelper.SignedAmount(_netPositionData.Amount, _netPositionData.BuySell), _netPositionData.AverageOpenPrice);
                    // Squaring uses the opposite side of the net position; unlike SelectPosition,
                    // no position id or related position is set.
                    _tradeLogic.BuySell = Dalneza.Mits2.Communication.Clients.TradeHelper.OppositeBuySell(_netPositionData.BuySell);
                    _tradeLogic.OpenClose = OpenCloseType.Close;
                    _tradeLogic.SingleSidedTicket = true;

                    if (_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser)
                    {
                        // do not change validity period when the user edited it
                        _tradeLogic.OrderType = OrderType.Market;

                        // values for validity period are filtered in the tradeLogic
                        if (_tradeLogic.IsSupportedOrderDuration(DurationType.Day))
                        {
                            _tradeLogic.OrderDuration = new OrderDuration(DurationType.Day, _tradeLogic.OrderDuration.ExpiryDate,
                                                                      DurationPeriod.None);
                        }
                    }
                }
                finally
                {
                    _tradeLogic.EndInit();
                }
            }
            catch (ClientStationException exc)
            {
                ClientStation.Log.Warn("ContractOptionsClosePosition.SelectNetPosition - cannot select net position: '" + netPositionId.ToString(CultureInfo.InvariantCulture) + "'", exc);

                Reset(true);
                UpdateUIData();

                ShellShowMessage(exc.Message, ShellMessageError);
            }
            catch (ArgumentException exc)
            {
                ClientStation.Log.Error("ContractOptionsClosePosition.SelectNetPosition() - error looking up net position", exc);

                Reset(true);
                // The generic failure message is always used here, whatever text the exception
                // carries.
                UpdateUIData();

                ShellShowMessage(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetPositionData1, netPositionId), ShellMessageError);
            }

            UpdateUIState();
        }

        /// <summary>
        /// Maps the trade logic's message type to a shell message kind; an unknown type is passed
        /// on as -1.
        /// </summary>
        private void ShowUserMessage(MessageEventArgs e)
        {
            int flags = -1;

            switch (e.MessageType)
            {
                case MessageType.Info: flags = ShellMessageInformation; break;
                case MessageType.Warning: flags = ShellMessageWarning; break;
                case MessageType.Error: flags = ShellMessageError; break;
            }

            ShellShowMessage(e.Text, flags);
        }

        /// <summary>
        /// Sets up the rates for converting the instrument currency to the account base currency.
        /// When the currencies match, the rate is 1.0 and the cut is 0.0. Otherwise both are reset
        /// to NaN until feeds answer; for EUR against a USD account, the pair is EUR/USD.
        /// </summary>
        private void RefreshExchangeRates()
        {
            // fill a list of currency pairs to retrieve prices for
            HashSet<CurrencyPair> currencyPairs = new HashSet<CurrencyPair>();
            HashSet<ExchangeRateCutRequest> cutRequests = new HashSet<ExchangeRateCutRequest>();

            if (InstrumentCurrencyCode == AccountBaseCurrencyCode)
            {
                CurrentExchangeRateInstrumentToAccountRaw = 1.0;
                CurrentExchangeRateInstrumentToAccountCutPercent = 0.0;
            }
            else
            {
                CurrentExchangeRateInstrumentToAccountRaw = double.NaN;
                CurrentExchangeRateInstrumentToAccountCutPercent = double.NaN;
                CurrencyPair pair = new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode);
                // A pair whose text form is empty is not subscribed.
                if (!string.IsNullOrEmpty(pair.ToString()))
                {
                    currencyPairs.Add(pair);
                }

                // Cut percentages are requested only for accounts with a cut profile and only once
                // an instrument is known, because the request needs the instrument's contract
                // type.
                if (_tradeLogic.AccountObject.CurrencyCutProfileId != 0 && _tradeLogic.Instrument != null)
                {
                    cutRequests.Add(new ExchangeRateCutRequest { CurrencyPair = pair, CurrencyCutProfileId = _tradeLogic.AccountObject.CurrencyCutProfileId, ContractTypeOfPosition = InstrumentData.GetContractType(_tradeLogic.Instrument.Type) });
                    _exchangeRateCutPercentageManager.RequestExchangeRateCutPercentages(cutRequests);
                }
            }

            // When the currencies match, the set is empty and no pair is subscribed.
            _exchangeRateManager.SubscribeList(ExchangeRateManager_PriceChanged, currencyPairs);
        }

        /// <summary>
        /// The base currency of the instrument.
        /// "EUR" in the pair EUR/USD.
        /// </summary>
        private string InstrumentCurrencyCode
        {
            // Falls back from the instrument to the net position's first related position and then
            // to the single position's info; null when none of them is available.
            get
            {
                if (_tradeLogic.Instrument != null)
                {
                    return _tradeLogic.Instrument.Currency;
                }

                if (Parameters.IsNetPositionIdValid && _netPositionData.IsValid)
                {
                    // We have net positions. We can assume all the component positions here have the same instrument, so just use the first one's currency.
                    if (_netPositionData.RelatedPositions != null)
                    {
                        return _netPositionData.RelatedPositions[0].CurrencyCode;
                    }
                }

                if (Parameters.IsPositionIdValid && _positionData.IsValid)
                {
                    return _positionData.PositionInfo.CurrencyCode;
                }

                return null;
            }
        }

        /// <summary>
        /// The account's base currency.
        /// "USD" in the pair EUR/USD.
        /// </summary>
        private string AccountBaseCurrencyCode
        {
            // Read straight from the trade logic's account object, so it depends on the account
            // set during selection.
            get { return _tradeLogic.AccountObject.BaseCurrency; }
        }

        /// <summary>
        /// The cost link works only with a valid instrument, a non-empty account and an available
        /// trading-conditions module, which Cost_LinkClicked launches.
        /// </summary>
        private void UpdateCostLabels()
        {
            labelCost.Enabled =
                _tradeLogic != null && _tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid &&
                !string.IsNullOrEmpty(_tradeLogic.Account) &&
                Shell.Modules.GetModuleItem("MyAccount.Reports.TradingConditions", true) != null;
        }

        #endregion

        #region private methods

        /// <summary>
        /// The to-cover figure is the net orders' to-cover amount plus the current net-position
        /// amount: a to-cover of 3 with a net position of -5 gives -2. Without net orders it is
        /// NaN.
        /// </summary>
        private void PopulateToCover()
        {
            double toCover;
            if (_netOrders == null || amountSelector.NetPositionAmount == double.NaN)
            {
                toCover = double.NaN;
            }
            else
            {
                toCover = _netOrders.ToCover + amountSelector.NetPositionAmount;
            }
            amountSelector.ToCoverAmount = toCover;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles position-list updates. In net-position mode it rebuilds the flags and related
        /// positions of the net position and reselects it only when something changed. In
        /// single-position mode, the first update selects the requested position and later ones
        /// recheck it, resetting the view if it is gone or closed. A related-orders warning follows
        /// unless a message is already showing.
        /// </summary>
        void PositionsAndOrdersCache_PositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (Parameters.IsNetPositionIdValid && _netPositionData.IsValid)
            {
                int result;
                string netPositionId = _netPositionData.NetPositionId;
                PositionInfoList relatedPositions = _positionsAndOrdersCache.GetPositionInfoList(_netPositionData.Account, _netPositionData.Instrument.Symbol, _netPositionData.Instrument.Type, out result, -1);

                bool containsRelatedOrders = false;
                bool containsReservedPositions = false;
                // Only positions carrying this net position's id count; a related-order id or
                // second related-order id above zero marks related orders, and a trade maker id
                // above zero marks a reserved position.
                foreach (PositionInfo position in relatedPositions)
                {
                    if (position.NetPositionId == _netPositionData.NetPositionId)
                    {
                        containsRelatedOrders = containsRelatedOrders || position.RelatedOrderId > 0 || position.SecondRelatedOrderId > 0;
                        containsReservedPositions = containsReservedPositions || position.TradeMakerId > 0;
                    }
                }

                // The related positions are kept sorted by execution time so the equivalence check
                // below and the currency lookup see a stable order.
                PositionInfoList relatedPositionsFiltered = new PositionInfoList(relatedPositions.
                    Where(p => p.NetPositionId == _netPositionData.NetPositionId).
                    OrderBy(p => p.ExecutionTime));

                // Reselecting is skipped for updates that change nothing in this net position,
                // which avoids redraws and repeated change notices.
                bool updateNetPositionData =
                    _netPositionData.ContainsRelatedOrders != containsRelatedOrders ||
                    _netPositionData.ContainsReservedPositions != containsReservedPositions ||
                    !Algorithms.AreEquivalent<PositionInfo>(_netPositionData.RelatedPositions, relatedPositionsFiltered);

                if (updateNetPositionData)
                {
                    _netPositionData.ContainsRelatedOrders = containsRelatedOrders;
                    _netPositionData.ContainsReservedPositions = containsReservedPositions;
                    _netPositionData.RelatedPositions = relatedPositionsFiltered;

                    SelectNetPosition(_netPositionData.NetPositionId, _netPositionData.Account);

                    UpdateUIData();
                }
            }
            else if (Parameters.IsPositionIdValid)
            {
                // A position id of zero means nothing has been selected yet, so the requested
                // position is selected from the parameters.
                if (_positionData.PositionId == 0)
                {
                    if (Parameters.IsPositionIdValid)
                    {
                        SelectPosition(Parameters.PositionId,
                               Parameters.IsAccountValid ? Parameters.Account : "",
                               Parameters.IsClientIdValid ? Parameters.ClientId : ServerConnection.ClientId);
                    }
                }
                else
                {
                    string message;
                    // A later update rechecks the stored position by its account; -1 is passed as
                    // the client id.
                    if (!FindAndValidatePosition(_positionData.PositionId, _positionData.Account, -1, out message))
                    {
                        Reset(true);
                        ShellShowMessage(message, ShellMessageError);
                        UpdateUIData();
                        UpdateUIState();
                    }
                }

                string additionalPositionCountMessage;
                // The related-orders check runs only when no other message is visible, so it never
                // hides an earlier error.
                if (!ShellIsShowingMessage() && !_tradeLogic.CheckRelatedOrdersWhenClosingPositions(out additionalPositionCountMessage))
                {
                    ShellShowMessage(additionalPositionCountMessage, ShellMessageWarning);
                }
            }
            // The cursor is reset after every update, whatever the outcome.
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles net-position list updates: the requested net position is reselected, and once it
        /// is valid the module also subscribes to the account's position list so
        /// PositionsListUpdated can track its component positions.
        /// </summary>
        void PositionsAndOrdersCache_NetPositionsListUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (Parameters.IsNetPositionIdValid)
            {
                SelectNetPosition(Parameters.NetPositionId, Parameters.Account);
                if (_netPositionData.IsValid)
                {
                    // also subscribe for positions changes
                    CacheResult result = _positionsAndOrdersCache.RefreshPositionsList(Parameters.Account,
                        PositionsAndOrdersCache_PositionsListUpdated,
                        new CacheLookAheadData { AccountId = Parameters.Account },
                        false,
                        -1);

                    // Only these three results raise an error message and a log line; any other
                    // result is left silent.
                    switch (result)
                    {
                        case CacheResult.Expired:
                        case CacheResult.ProcessingError:
                        case CacheResult.RequestError:
                            ShellShowMessage(ClientStation.Strings.ErrorRetrievingPositionData, ShellMessageError);
                            ClientStation.Log.Warn("ContractOptionsClosePosition: Unable to refresh position list. Cache result = " + result);
                            break;
                    }
                }
            }
            else
            {
                string message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownNetPosition1, Parameters.NetPositionId);

                Reset(true);
                ShellShowMessage(message, ShellMessageError);
                UpdateUIData();
                UpdateUIState();
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Keeps the amount selector in step with the trade logic. A missing net position becomes
        /// NaN, and the to-cover figure is recomputed after each net-position change.
        /// </summary>
        void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case TradeLogic.PropertyNameAmount:
                    amountSelector.Amount = _tradeLogic.Amount;
                    break;
                case TradeLogic.PropertyNameNetPosition:
                    amountSelector.NetPositionAmount = _tradeLogic.NetPosition?.Overall ?? double.NaN;
                    PopulateToCover();
                    break;
            }
        }

        void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
        {
            // The action caption is left unchanged while a trade is pending; prices, tooltips and
            // data still refresh.
            if (!_tradeLogic.IsTradePending)
            {
                UpdateActionButtonText();
            }
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();

            UpdateUIData();
        }

        /// <summary>
        /// State changes affect enabled controls and price button texts, but not the computed data.
        /// </summary>
        void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
        {
            UpdateUIState();
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
        }

        void TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            // Resets the cursor, notifies the shell, optionally launches a cancel module, and
            // finally closes this module.
            Cursor = Cursors.Default;

            if (Parameters.IsPositionIdsValid)
            {
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ClosedOneTradeFromInfo, Parameters.PositionId));
            }

            // Every order reported by the net-orders alerter except the one just placed is passed
            // to the cancel-orders module for the same account.
            if (checkCancelOrdersAfterTrade.Checked)
            {
                ModuleParameters parameters = new ModuleParameters { Account = e.Account };
                foreach (OrderInfo ord in _tradeLogic.NetOrdersAlerter.Orders)
                {
                    if (ord.OrderId != e.OrderId)
                    {
                        parameters.OrderIds.Add(ord.OrderId);
                    }
                }
                Shell.LaunchModule("Trade.All.CancelOrders", parameters, LaunchState.Normal, ModuleStatistics, null);
            }

            // The module closes itself once the order is placed, after any cancel module has been
            // launched.
            ShellKillMe();
        }

        void TradeLogic_UserMessage(object sender, MessageEventArgs e)
        {
            ShowUserMessage(e);
        }

        void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            ShowOrderApprovalDialog(e);
        }

        private void ShowOrderApprovalDialog(ApproveOrderTradeEventArgs e)
        {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }

        /// <summary>
        /// Accepts only a rate for this instrument-to-account pair with a known account currency,
        /// and redraws only when the mid rate actually changed.
        /// </summary>
        void ExchangeRateManager_PriceChanged(object sender, ExchangeRateUpdateEventArgs args)
        {
            ClientStation.Log.TraceFormat("Exchange rate feed update for {0}/{1}: {2}", args.CurrencyPair.FromCurrency, args.CurrencyPair.ToCurrency, args.Mid);
            if (args.CurrencyPair.FromCurrency == InstrumentCurrencyCode && args.CurrencyPair.ToCurrency == AccountBaseCurrencyCode &&
                !string.IsNullOrEmpty(AccountBaseCurrencyCode) && CurrentExchangeRateInstrumentToAccountRaw != args.Mid)
            {
                CurrentExchangeRateInstrumentToAccountRaw = args.Mid;
                UpdateUIData();
            }
        }

        void ExchangeRateCutPercentageManager_CutPercentageChanged(object sender, ExchangeRateCutPercentageUpdateEventArgs args)
        {
            // A cut percentage is used only when pair, cut profile and contract type all match
            // this account and instrument; it is stored divided by 100, so 2.5 becomes 0.025, and
            // the view redraws only on a change.
            if (args.CutRequest.CurrencyPair == new CurrencyPair(InstrumentCurrencyCode, AccountBaseCurrencyCode) && _tradeLogic.AccountObject.CurrencyCutProfileId != 0 && args.CutRequest.CurrencyCutProfileId == _tradeLogic.AccountObject.CurrencyCutProfileId && _tradeLogic.Instrument != null && String.CompareOrdinal(args.CutRequest.ContractTypeOfPosition, InstrumentData.GetContractType(_tradeLogic.Instrument.Type)) == 0 && CurrentExchangeRateInstrumentToAccountCutPercent != args.CutPercentage / 100.0)
            {
                CurrentExchangeRateInstrumentToAccountCutPercent = args.CutPercentage / 100.0;
                UpdateUIData();
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Clears any shell message, then asks the trade logic to place the order; the outcome
            // arrives through the approval, message and OrderPlaced events.
            ShellHideMessage(false);
            _tradeLogic.RequestPlaceOrder();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            ShellHideMessage(false);

            if (_tradeLogic != null)
            {
                try
                {
                    // The selection is passed on together with whether the user made it, so the
                    // trade logic can tell user choices from automatic changes.
                    _tradeLogic.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                }
                catch (ArgumentException ex)
                {
                    // On rejection the selector is reloaded with the trade logic's supported types
                    // and current type inside one update, so it shows the value really in effect.
                    ShellShowMessage(ex.Message, ShellMessageError);

                    orderTypeSelector.BeginUpdate();
                    orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogic.OrderType;
                    orderTypeSelector.EndUpdate();
                }
            }
        }

        private void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            ShellHideMessage(false);

            if (_tradeLogic != null)
            {
                try
                {
                    _tradeLogic.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
                }
                catch (ArgumentException ex)
                {
                    // A rejected duration is shown as a warning, not an error, and the selector is
                    // repopulated from the trade logic.
                    ShellShowMessage(ex.Message, ShellMessageWarning);

                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
                }
            }
        }

        private void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            if (_tradeLogic != null)
            {
                try
                {
                    // A rejected price is shown as an error and the box is set back to the trade
                    // logic's current price.
                    _tradeLogic.OrderPrice = priceUpDownOrderPrice.Price;
                }
                catch (ArgumentException ex)
                {
                    priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
                    ShellShowMessage(ex.Message, ShellMessageError);
                }
            }
        }

        private void panelInfo_CollapsedChanged(object sender, EventArgs e)
        {
            // Rows inside a collapsed panel cannot be reached with the Tab key.
            infoDetails.TabStop = !panelInfo.Collapsed;

            UpdatePreferredSize();
        }

        private void infoDetails_SizeChanged(object sender, EventArgs e)
        {
            // Collapsed, the panel shows only its minimum height; expanded, it adds the rows'
            // height and their vertical margins. Example: minimum 20, rows 80, margins 6 give 106.
            int height = panelInfo.MinimumHeight;
            if (!panelInfo.Collapsed)
            {
                height += infoDetails.GetHeight();
                height += infoDetails.Margin.Vertical;
            }

            panelInfo.Height = height;

            UpdatePreferredSize();
        }

        private void amountSelector_AmountSelected(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            if (_tradeLogic != null)
            {
                try
                {
                    // A rejected amount is shown as an error and the selector is set back to the
                    // trade logic's current amount.
                    _tradeLogic.Amount = amountSelector.Amount;
                }
                catch (ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, ShellMessageError);

                    amountSelector.Amount = _tradeLogic.Amount;
                }
            }
        }

        private void priceBidAskOrder_LinkLabelClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            // The link cancels order enabling when that is possible, and only otherwise enables
            // it.
            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
            }
            else
            {
                if (_tradeLogic.CanEnableOrder)
                {
                    _tradeLogic.EnableOrder();
                }
            }
        }

        private void priceBidAskOrder_CancelButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            // The cancel button only cancels order enabling and does nothing when that is not
            // possible.
            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
            }
        }

        private void Price_PriceControlClicked(object sender, EventArgs e)
        {
            // Clicks on the price only ask the shell to make sure trading is enabled, and only
            // when a valid instrument is loaded.
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(Shell);
            }
        }

        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A missing account is passed as an empty string, and the instrument is added only
            // when one is known.
            ModuleParameters parameters = new ModuleParameters { Account = _tradeLogic.Account ?? string.Empty };

            if (_tradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.Activate, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Creates the panels and controls, applies their localized resources and wires their
        /// events while layout is suspended. The panels are added to the module in reverse of their
        /// top-to-bottom order, and the module is made non-resizable.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ContractOptionsClosePosition));
            colorProvider = new ColorProvider(components);
            textBoxPositionSummary = new TextBox();
            textBoxCost = new TextBox();
            textBoxEstProfitLoss = new TextBox();
            panelTop = new Panel();
            labelCost = new LinkLabel();
            panelMain = new Panel();
            priceBidAsk = new PriceControl();
            buttonOK = new Button();
            buttonCancel = new Button();
            validationProvider = new ValidationProvider(components);
            panelProfitLoss = new Panel();
            labelEstProfit = new Label();
            panelAmount = new Panel();
            labelAmount = new Label();
            amountSelector = new AmountSelector();
            panelOrderInput = new Panel();
            orderTypeSelector = new OrderTypeSelector();
            orderDurationSelector = new OrderDurationSelector();
            labelOrderPrice = new Label();
            labelOrderType = new Label();
            labelOrderDuration = new Label();
            priceUpDownOrderPrice = new PriceUpDown();
            panelInfo = new CollapsiblePanel();
            infoDetails = new InformationDetailsControl();
            panelCancelOrders = new Panel();
            checkCancelOrdersAfterTrade = new CheckBox();
            panelTop.SuspendLayout();
            panelMain.SuspendLayout();
            ((ISupportInitialize)validationProvider).BeginInit();
            panelProfitLoss.SuspendLayout();
            panelAmount.SuspendLayout();
            panelOrderInput.SuspendLayout();
            panelInfo.SuspendLayout();
            panelCancelOrders.SuspendLayout();
            SuspendLayout();
            //
            // textBoxPositionSummary
            //
            resources.ApplyResources(textBoxPositionSummary, "textBoxPositionSummary");
            textBoxPositionSummary.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxPositionSummary, ColorType.ReadOnlyTextBoxBack);
            textBoxPositionSummary.BorderStyle = BorderStyle.FixedSingle;
            textBoxPositionSummary.Name = "textBoxPositionSummary";
            textBoxPositionSummary.ReadOnly = true;
            textBoxPositionSummary.TabStop = false;
            //
            // textBoxCost
            //
            textBoxCost.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxCost, ColorType.ReadOnlyTextBoxBack);
            textBoxCost.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxCost, "textBoxCost");
            textBoxCost.Name = "textBoxCost";
            textBoxCost.ReadOnly = true;
            textBoxCost.TabStop = false;
            //
            // textBoxEstProfitLoss
            //
            textBoxEstProfitLoss.BackColor = Color.White;
            colorProvider.SetBackColorType(textBoxEstProfitLoss, ColorType.ReadOnlyTextBoxBack);
            textBoxEstProfitLoss.BorderStyle = BorderStyle.FixedSingle;
            resources.ApplyResources(textBoxEstProfitLoss, "textBoxEstProfitLoss");
            textBoxEstProfitLoss.Name = "textBoxEstProfitLoss";
            textBoxEstProfitLoss.ReadOnly = true;
            textBoxEstProfitLoss.TabStop = false;
            //
            // panelTop
            //
            panelTop.Controls.Add(labelCost);
            panelTop.Controls.Add(textBoxPositionSummary);
            panelTop.Controls.Add(textBoxCost);
            resources.ApplyResources(panelTop, "panelTop");
            panelTop.Name = "panelTop";
            //
            // labelCost
            //
            resources.ApplyResources(labelCost, "labelCost");
            labelCost.Name = "labelCost";
            labelCost.LinkClicked += Cost_LinkClicked;
            //
            // panelMain
            //
            panelMain.Controls.Add(priceBidAsk);
            panelMain.Controls.Add(buttonOK);
            panelMain.Controls.Add(buttonCancel);
            resources.ApplyResources(panelMain, "panelMain");
            panelMain.Name = "panelMain";
            //
            // priceBidAsk
            //
            priceBidAsk.AlignPriceToButtonBounds = true;
            priceBidAsk.BackColor = SystemColors.Window;
            priceBidAsk.DisplayDecimals = 5;
            resources.ApplyResources(priceBidAsk, "priceBidAsk");
            priceBidAsk.ImageIndexDown = 0;
            priceBidAsk.ImageIndexUp = 0;
            priceBidAsk.InfoTextAlignment = ContentAlignment.TopRight;
            priceBidAsk.Name = "priceBidAsk";
            priceBidAsk.PriceAlignment = ContentAlignment.MiddleCenter;
            priceBidAsk.PriceButtonTextAlignment = ContentAlignment.BottomLeft;
            priceBidAsk.PriceFont = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            priceBidAsk.ReserveLinkLabelSpace = false;
            priceBidAsk.ShowPriceMovementInButton = true;
            priceBidAsk.ToolTipProvider = ModuleToolTip;
            priceBidAsk.LinkLabelClicked += priceBidAskOrder_LinkLabelClicked;
            priceBidAsk.PriceControlClicked += Price_PriceControlClicked;
            priceBidAsk.CancelButtonClicked += priceBidAskOrder_CancelButtonClicked;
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
            // panelProfitLoss
            //
            panelProfitLoss.Controls.Add(textBoxEstProfitLoss);
            panelProfitLoss.Controls.Add(labelEstProfit);
            resources.ApplyResources(panelProfitLoss, "panelProfitLoss");
            panelProfitLoss.Name = "panelProfitLoss";
            //
            // labelEstProfit
            //
            resources.ApplyResources(labelEstProfit, "labelEstProfit");
            labelEstProfit.Name = "labelEstProfit";
            //
            // panelAmount
            //
            panelAmount.Controls.Add(labelAmount);
            panelAmount.Controls.Add(amountSelector);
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
            amountSelector.Increment = 1D;
            amountSelector.Name = "amountSelector";
            amountSelector.AmountSelected += amountSelector_AmountSelected;
            //
            // panelOrderInput
            //
            resources.ApplyResources(panelOrderInput, "panelOrderInput");
            panelOrderInput.Controls.Add(orderTypeSelector);
            panelOrderInput.Controls.Add(orderDurationSelector);
            panelOrderInput.Controls.Add(labelOrderPrice);
            panelOrderInput.Controls.Add(labelOrderType);
            panelOrderInput.Controls.Add(labelOrderDuration);
            panelOrderInput.Controls.Add(priceUpDownOrderPrice);
            panelOrderInput.Name = "panelOrderInput";
            //
            // orderTypeSelector
            //
            resources.ApplyResources(orderTypeSelector, "orderTypeSelector");
            orderTypeSelector.DropDownStyle = ComboBoxStyle.DropDownList;
            orderTypeSelector.InstrumentType = InstrumentTypes.ContractFutures;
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
            priceUpDownOrderPrice.PriceSelected += priceUpDownOrderPrice_PriceSelected;
            //
            // panelInfo
            //
            panelInfo.Controls.Add(infoDetails);
            resources.ApplyResources(panelInfo, "panelInfo");
            panelInfo.HeaderStyle = PanelHeaderStyle.Small;
            panelInfo.Name = "panelInfo";
            panelInfo.TabStop = true;
            panelInfo.CollapsedChanged += panelInfo_CollapsedChanged;
            //
            // infoDetails
            //
            resources.ApplyResources(infoDetails, "infoDetails");
            infoDetails.BackColor = SystemColors.Window;
            infoDetails.Name = "infoDetails";
            infoDetails.SizeChanged += infoDetails_SizeChanged;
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
            //
            // ContractOptionsClosePosition
            //
            colorProvider.SetBackColorType(this, ColorType.ModuleBack);
            Controls.Add(panelInfo);
            Controls.Add(panelCancelOrders);
            Controls.Add(panelMain);
            Controls.Add(panelOrderInput);
            Controls.Add(panelAmount);
            Controls.Add(panelProfitLoss);
            Controls.Add(panelTop);
            resources.ApplyResources(this, "$this");
            ModuleResizable = false;
            Name = "ContractOptionsClosePosition";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelMain.ResumeLayout(false);
            ((ISupportInitialize)validationProvider).EndInit();
            panelProfitLoss.ResumeLayout(false);
            panelProfitLoss.PerformLayout();
            panelAmount.ResumeLayout(false);
            panelOrderInput.ResumeLayout(false);
            panelInfo.ResumeLayout(false);
            panelInfo.PerformLayout();
            panelCancelOrders.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
