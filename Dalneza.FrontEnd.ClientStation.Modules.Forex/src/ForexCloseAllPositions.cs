/*
 * Runs a module that closes every position booked under one allocation key on a block-trading
 * (pre-allocation) account, for spot, forward and FX option instruments. Account selection and the
 * allocated-positions callback both lead into SelectPositions, which resolves the instrument from
 * the module parameters and checks any received positions in FindAndValidatePosition. It then
 * loads the shared ForexTradeLogic inside one BeginInit/EndInit batch. From then on, trade-logic
 * events drive UpdateUIData, UpdateUIState and UpdateTradeMode, which refresh the prices, the
 * position summary, panel sizes and the chosen tab. A placed order or an executed trade marks the
 * allocation key as used and closes the module; closing without one deletes the key in
 * ModuleOnClosing.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion Using Directives

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexCloseAllPositions : ModulePlugIn
    {
        /// <summary>
        /// Bitwise OR of every instrument flag this module can close, passed to the account
        /// selector's Initialize so it knows which instrument types to consider.
        /// </summary>
        private const InstrumentTypes CodeCompatibleInstrumentTypes = InstrumentTypes.Spot | InstrumentTypes.Forward | InstrumentTypes.ForexOption | InstrumentTypes.ForexOptionOneTouch | InstrumentTypes.ForexOptionNoTouch | InstrumentTypes.ForexOptionKnockIn | InstrumentTypes.ForexOptionKnockOut | InstrumentTypes.ForexOptionBinary;

        /// <summary>
        /// Central trade state shared by nearly every method: instrument, prices, trade mode, order
        /// settings and validation. Most methods dereference it without a null check, so it must
        /// exist before they run; Dispose releases it and sets it to null.
        /// </summary>
        private ForexTradeLogic _tradeLogic;
        /// <summary>
        /// Client-side service used for account refresh, allocated-position requests and
        /// allocation-key deletion. Dispose unsubscribes this module from it and disposes it.
        /// </summary>
        private IClientInformation _clientInformation;
        /// <summary>
        /// Positions returned for the allocation key by
        /// ClientInformation_AllocatedPositionsReceivedCallback; the first entry seeds
        /// _positionData, and the whole list is printed in the detailed summary.
        /// </summary>
        private PositionInfoList _allocatedPositions;
        /// <summary>
        /// Becomes true only in ClosingTradeCompleted; while it stays false, ModuleOnClosing
        /// deletes the allocation key so an unfinished block close leaves no key behind.
        /// </summary>
        private bool _allocationKeyUsed;
        /// <summary>
        /// Latches true on the first allocated-positions callback, and later callbacks are then
        /// ignored. While false, FindAndValidatePosition reports success without checking anything,
        /// so selection can proceed from module parameters alone.
        /// </summary>
        private bool _allocatedPositionsReceived;
        /// <summary>
        /// Set true on every instrument change and cleared by UpdateTradeMode once a valid price
        /// exists on the trade side, so the automatic switch to the order tab is considered at most
        /// once per instrument.
        /// </summary>
        private bool _isFirstPriceUpdate;
        /// <summary>
        /// Instrument type picked in SelectPositions and reset to 0 by Reset; with 0, no case
        /// matches in the summary and position formatting switches, and the forward panels stay
        /// hidden.
        /// </summary>
        private InstrumentTypes _tradeType;
        /// <summary>
        /// Holds data from the first allocated position; its IsValid flag chooses between the
        /// detailed and short summary and controls whether the value date is shown.
        /// </summary>
        private readonly ForexOpenPositionData _positionData = new ForexOpenPositionData();
        /// <summary>
        /// Localized trade-type label inserted into both summary formats; empty after Reset or for
        /// an unrecognised option type.
        /// </summary>
        private string _tradeTypeText = string.Empty;
        /// <summary>
        /// Default order-type filter (Limit and Market) applied by UpdateSupportedOrderTypes
        /// whenever the forward/RTC order case does not apply.
        /// </summary>
        private readonly OrderType[] _supportedOrderTypes = { OrderType.Limit, OrderType.Market };
        /// <summary>
        /// Market-only filter used for forward instruments with RTC prices in order mode.
        /// </summary>
        private readonly OrderType[] _supportedOrderTypesForwardsRtcOrder = { OrderType.Market };

        public ForexCloseAllPositions()
        {
            InitializeComponent();

            // Font-based autoscaling is set after InitializeComponent, and the resulting control
            // size becomes the module's initial preferred size.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ModulePreferredSize = SizeMatters.FromSize(Size);
        }

        /// <summary>
        /// Releases designer components, then the trade logic, then the client-information
        /// subscription. Each field is set to null so later calls such as UpdatePreferredSize or
        /// UpdatePriceButtonText take their null branches.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (_tradeLogic != null)
                {
                    _tradeLogic.Dispose();
                    _tradeLogic = null;
                }

                if (_clientInformation != null)
                {
                    // Unsubscribes before disposing, so no pending callback from the service is
                    // routed to this instance once it is gone.
                    _clientInformation.UnsubscribeAll(this);
                    ((IDisposable)_clientInformation).Dispose();
                    _clientInformation = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps shell notifications onto the module: session events enable or disable the whole
        /// control, and setting changes are pushed into the trade logic when it exists.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.SessionLoggedOut:
                    Enabled = false;
                    break;

                case ClientStationEvent.SessionLoggedOn:
                    Enabled = true;
                    break;

                case ClientStationEvent.IsTradingEnabledUpdated:
                    if (_tradeLogic != null)
                    {
                        // The new trading-enabled flag must reach the trade logic before
                        // UpdateUIData, because UpdateUIData derives the price controls'
                        // TradingState from it.
                        _tradeLogic.IsTradingEnabled = Shell.IsTradingEnabled;
                    }

                    UpdateUIData();
                    break;

                case ClientStationEvent.TradingSafetySettingsChanged:
                    if (_tradeLogic != null)
                    {
                        _tradeLogic.TradingSafetySettings = Shell.Settings.TradingSafetySettings;
                    }
                    break;

                case ClientStationEvent.PreTradeDisclaimerChanged:
                    // A rule that applies to neither the instrument type nor the subtype returns
                    // early without refreshing disclaimers. If the event data is not a
                    // PreTradeDisclaimerRule, the refresh always happens.
                    if (_tradeLogic != null && _tradeLogic.Instrument != null)
                    {
                        var changedRule = e.Data as PreTradeDisclaimerRule;
                        if (changedRule != null)
                        {
                            if (!changedRule.IsCompatibleInstrumentTypes(_tradeLogic.Instrument.Type) &&
                               !changedRule.IsCompatibleSubTypes(_tradeLogic.Instrument.SubType))
                            {
                                return;
                            }
                        }
                        _tradeLogic.PreTradedeDisclaimersChanged();
                    }
                    break;

                case ClientStationEvent.ServerSettingChanged:
                    // The event data is matched by its string form against the setting name; only
                    // this setting triggers a price colour refresh.
                    if (e.Data.ToString() == "UseSecondAlternativePriceColors")
                    {
                        _tradeLogic.PriceColorSettingsChanged();
                    }
                    break;
            }
        }

        protected override void ModuleOnClosing()
        {
            // The allocation key is kept only after a successful close; any other way out of the
            // module removes it on the server side.
            if (!_allocationKeyUsed)
            {
                // In case the block trade was not completed, delete the allocation key
                _clientInformation.DeleteAllocationKey(Parameters.AllocationParameters.AllocationKeyId);
            }

            base.ModuleOnClosing();
        }

        /// <summary>
        /// The trade logic acts as the validator, so its property-level errors appear next to the
        /// controls registered by InitializeValidationMappings; the validator has to be set before
        /// the mappings are added.
        /// </summary>
        private void InitializeValidation()
        {
            validationProvider.Validator = _tradeLogic;
            UIHelper.InitializeValidationProvider(validationProvider);
            InitializeValidationMappings();
        }

        /// <summary>
        /// Registers which control shows the error for each validated trade-logic property,
        /// according to the current trade mode. Quick trade sends instrument and option-contract
        /// errors to the OK button and price errors to the quick-trade price control. Order mode
        /// sends order fields to their own selectors and the rest to the order button. It runs
        /// again on every TradeMode change.
        /// </summary>
        private void InitializeValidationMappings()
        {
            if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
            {
                validationProvider.AddMapping("AllocationKey", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("PositionBuildUp", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("Amount", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("MarketPrice", priceBidAsk, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping(TradeLogic.PropertyNameInstrument, buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("ExpirationCut", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("Barrier", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("LowerBarrier", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("PutCallType", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("Strike", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("UpperBarrier", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("ExpiryDate", buttonOK, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("CashSettled", buttonOK, ErrorIconAlignment.MiddleLeft);
            }
            else
            {
                validationProvider.AddMapping("OrderType", orderTypeSelector, ErrorIconAlignment.MiddleLeft);            
                validationProvider.AddMapping("OrderDuration", orderDurationSelector, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("OrderPrice", priceUpDownOrderPrice, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("AllocationKey", buttonOKOrder, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("PositionBuildUp", buttonOKOrder, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("Amount", buttonOKOrder, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping("MarketPrice", priceBidAskOrder, ErrorIconAlignment.MiddleLeft);
                validationProvider.AddMapping(TradeLogic.PropertyNameInstrument, buttonOKOrder, ErrorIconAlignment.MiddleLeft);
            }
        }

        private void SetupClientInformation()
        {
            // RefreshAccounts takes ClientInformation_AccountsUpdated as its callback, which warns
            // when no block-trading account exists once the account list arrives.
            _clientInformation = ServiceProvider.GetService<IClientInformation>();
            _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
        }

        private void SetupAccounts()
        {
            // Only pre-allocation (block) accounts are offered, because SelectPositions and
            // accountSelector_AccountSelected refuse any other kind.
            clientAccountSelector.AccountFilter = account => account.IsPreAllocationAccount;
            clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
            clientAccountSelector.Initialize(_clientInformation, CodeCompatibleInstrumentTypes, string.Empty, -1, -3);
        }

        /// <summary>
        /// Runs at most once because it removes itself first. It lays out the account selector and
        /// may grow or hide the account panel, then recomputes the module height.
        /// </summary>
        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;
            var clientInformation = _clientInformation;
            if (clientInformation == null)
            {
                return;
            }

            clientAccountSelector.SetLabelWidth(70);
            // The selector takes what remains of the control's maximum width after 73 pixels; a
            // maximum of 300 gives a selector 227 pixels wide.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - 73);

            // Multi-Client - increase control height for selecting the enclosing client
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                // With several clients, the panel and selector each grow by one current selector
                // height; a 25-pixel selector becomes 50 pixels and the panel gains 25.
                int increment = clientAccountSelector.Height;
                panelAccount.Height += increment;
                clientAccountSelector.Height += increment;
                UpdatePreferredSize();
            }
            // Multi-Client - hide account selector if there is no account to select from
            else if (clientInformation.Accounts != null && clientInformation.Clients != null && clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1)
            {
                var sharedAccountExists = clientInformation.Accounts.Any(account => account.IsSharedAccount);
                if (!sharedAccountExists)
                {
                    panelAccount.Visible = false;
                    UpdatePreferredSize();
                }
            }
        }

        /// <summary>
        /// Only reports problems: a missing allocation key and an unknown or unsupported instrument
        /// type each show an error message, but processing is not stopped here.
        /// </summary>
        private void ValidateParameters()
        {
            if (!Parameters.AreAllocationParametersValid)
            {
                // Allocation key needed
                ClientStation.Log.Warn("ForexCloseAllPositions.ValidateParameters() - No allocation key specified in ModuleParameters.");
                ShellShowMessage(ClientStation.Strings.ErrorNoAllocationKeySpecified, ShellMessageIcon.Error);
            }

            if (!Parameters.IsInstrumentTypeValid)
            {
                // Instrument type needed
                ClientStation.Log.Warn("ForexCloseAllPositions.ValidateParameters() - No instrument type specified in ModuleParameters.");
                ShellShowMessage(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, String.Empty), ShellMessageIcon.Error);
            }
            else if (!IsSupportedInstrumentType(Parameters.InstrumentType))
            {
                // Instrument type must be Forex or Forward
                ClientStation.Log.Warn("ForexCloseAllPositions.ValidateParameters() - Invalid InstrumentType: " + Parameters.InstrumentType);
                ShellShowMessage(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnsupportedInstrumentType, String.Empty), ShellMessageIcon.Error);
            }
        }

        /// <summary>
        /// Resolves the instrument, validates positions and loads the trade logic for the selected
        /// block account. Any ClientStationException or ArgumentException resets the state and
        /// shows the message, and the UI state is always refreshed at the end.
        /// </summary>
        private void SelectPositions()
        {
            if (!CanSelectPositions())
            {
                // This can happen after returning from account maintenance, etc.
                return;
            }

            // Clears the previous instrument and position data first, so a failed selection never
            // leaves stale data on screen.
            Reset();

            try
            {
                // Spot is always requested, and Forward is added when the parameters carry a valid
                // value date; without one the OR yields plain Spot.
                var instrumentType = InstrumentTypes.Spot | (Parameters.IsValueDateValid ? InstrumentTypes.Forward : InstrumentTypes.Spot);
                // For option parameters the requested type is replaced entirely by the option type
                // from the parameters.
                if (Instrument.IsForexOption(Parameters.InstrumentType))
                {
                    instrumentType = Parameters.InstrumentType;
                }

                InstrumentDataList instruments;
                var instrument = InstrumentData.NoInstrument;
                // On failure the instrument stays NoInstrument, which fails the IsValid check
                // below and turns into a ClientStationException.
                if (UIHelper.GetInstrumentsFromModuleParameters(Parameters, instrumentType, InstrumentOptions.ValidOnly, 1, out instruments))
                {
                    instrument = instruments[0];
                }

                if (!instrument.IsValid)
                {
                    throw new ClientStationException(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorUnknownInstrument1, instrument.Symbol));
                }

                // Update the positions & validate
                string message;
                // Before positions arrive this returns true, so the dialog loads from the
                // parameters. After arrival it fails on an empty list or an unsupported position
                // type, and the message becomes the exception text.
                if (!FindAndValidatePosition(out message))
                {
                    throw new ClientStationException(message);
                }

                // The trade type comes from the resolved instrument, not from the parameters, so
                // all later formatting follows the instrument actually found.
                _tradeType = instrument.Type;

                int strategyType = 0;
                int contractId = 0;

                if (_tradeType == InstrumentTypes.FxSpot)
                {
                    _tradeTypeText = Strings.ForexTradeSpot;
                }
                else if (_tradeType == InstrumentTypes.Forward)
                {
                    _tradeTypeText = Strings.ForexTradeForward;
                }
                else
                {
                    // Option instruments switch both price controls to normal display with a 15.75
                    // pt price font, no pips font and a 12 pt deci-pips font, all centred.
                    priceBidAsk.DisplayMode = priceBidAskOrder.DisplayMode = PriceDisplayMode.Normal;
                    var priceFont = new Font(priceBidAsk.PriceFont.FontFamily, 15.75F);
                    var pipsFont = new Font(priceBidAsk.PriceFont.FontFamily, 12F);
                    priceBidAsk.PriceFont = priceBidAskOrder.PriceFont = priceFont;
                    priceBidAsk.PipsFont = priceBidAskOrder.PipsFont = null;
                    priceBidAsk.DeciPipsFont = priceBidAskOrder.DeciPipsFont = pipsFont; // Need to keep it small to match Strikes
                    priceBidAsk.PriceAlignment = priceBidAskOrder.PriceAlignment = ContentAlignment.MiddleCenter;
                    priceBidAsk.PriceButtonPriceAlignment = priceBidAskOrder.PriceButtonPriceAlignment = ContentAlignment.MiddleCenter;

                    // Only the plain ForexOption type takes a strategy type and contract id from
                    // the first contract parameters; for every other type both stay 0 and are
                    // skipped below.
                    if (_tradeType == InstrumentTypes.ForexOption)
                    {
                        strategyType = (int)Parameters.ContractParameters[0].StrategyType;
                        contractId = Parameters.ContractParameters[0].ContractId;
                        _tradeTypeText = Strings.ForexTradeOption;
                    }
                    else if (_tradeType == InstrumentTypes.ForexOptionBinary)
                    {
                        _tradeTypeText = Strings.ForexTradeBinaryOption;
                    }
                    else if (_tradeType == InstrumentTypes.ForexOptionKnockIn)
                    {
                        _tradeTypeText = Strings.ForexTradeKnockInOption;
                    }
                    else if (_tradeType == InstrumentTypes.ForexOptionKnockOut)
                    {
                        _tradeTypeText = Strings.ForexTradeKnockOutOption;
                    }
                    else if (_tradeType == InstrumentTypes.ForexOptionNoTouch)
                    {
                        _tradeTypeText = Strings.ForexTradeNoTouchOption;
                    }
                    else if (_tradeType == InstrumentTypes.ForexOptionOneTouch)
                    {
                        _tradeTypeText = Strings.ForexTradeOneTouchOption;
                    }
                    else
                    {
                        // An option type outside the listed ones keeps an empty trade-type text
                        // and only logs a warning.
                        ClientStation.Log.Warn("ForexCloseAllPositions.SelectPositions() - uknown Forex Option type.");
                    }
                }

                try
                {
                    // All trade-logic properties are set within one BeginInit/EndInit pair; the
                    // finally block ensures EndInit runs even when a setter throws.
                    _tradeLogic.BeginInit();

                    _tradeLogic.Account = clientAccountSelector.SelectedAccountId;
                    _tradeLogic.Instrument = instrument;
                    _tradeLogic.Amount = Parameters.Amount;
                    _tradeLogic.BuySell = Parameters.BuySell;
                    // A single-sided ticket is used because the close direction is fixed by
                    // Parameters.BuySell.
                    _tradeLogic.SingleSidedTicket = true;
                    // Ties the trade to the allocation key from the parameters, so the close
                    // applies to the positions booked under that key.
                    _tradeLogic.AllocationKey = AllocationKeyInfo.CreateRelated(Parameters.AllocationParameters.AllocationKeyId);
                    
                    switch (_tradeType)
                    {
                        case InstrumentTypes.FxSpot:
                            // The Market default applies only when the user has not chosen an
                            // order type. The duration becomes IoC for DMA prices when IoC is
                            // supported, otherwise Day when supported, and the current expiry date
                            // is kept in both cases.
                            if (_tradeLogic.IsSupportedOrderType(OrderType.Market) && !_tradeLogic.IsOrderTypeSetByUser)
                            {
                                // If the WFX/FX supports Market orders, use Market/IoC as default settings
                                _tradeLogic.OrderType = OrderType.Market;
                                if (_tradeLogic.IsDmaPrice && _tradeLogic.IsSupportedOrderDuration(DurationType.IoC))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.IoC, _tradeLogic.OrderDuration.ExpiryDate);
                                }
                                else if (_tradeLogic.IsSupportedOrderDuration(DurationType.Day))
                                {
                                    _tradeLogic.OrderDuration = new OrderDuration(DurationType.Day, _tradeLogic.OrderDuration.ExpiryDate);
                                }
                            }
                            break;

                        case InstrumentTypes.Forward:
                            // Forwards take their forward date from the first contract parameters.
                            _tradeLogic.ForwardDate = Parameters.ContractParameters[0].ForwardDate;
                            break;

                        case InstrumentTypes.ForexOption:
                        case InstrumentTypes.ForexOptionBinary:
                            _tradeLogic.PutCallType = Parameters.ContractParameters[0].PutCallType;
                            _tradeLogic.Strike =      Parameters.ContractParameters[0].Strike;
                            _tradeLogic.ExpiryDate =  Parameters.ContractParameters[0].ExpiryDate;
                            _tradeLogic.ExpirationCut = Parameters.ContractParameters[0].ExpirationCut;
                            // Vanilla and binary options carry no barriers, so both barrier flags
                            // are switched off explicitly.
                            _tradeLogic.IsLowerBarrierActive = false;
                            _tradeLogic.IsUpperBarrierActive = false;
                            // A contract id is applied only when positive, and a strategy type
                            // only when non-zero and defined in ForexOptionStrategyTypes; an
                            // undefined value is logged and ignored.
                            if (contractId > 0)
                            {
                                _tradeLogic.ContractId = contractId;
                            }
                            if (strategyType != 0)
                            {
                                if (Enum.IsDefined(typeof (ForexOptionStrategyTypes), strategyType))
                                {
                                    _tradeLogic.StrategyType = (ForexOptionStrategyTypes)strategyType;
                                }
                                else
                                {
                                    ClientStation.Log.Warn($"Unknown Forex Options Strategy Type. Strategy ID = {strategyType}.");
                                }
                            }
                            break;

                        case InstrumentTypes.ForexOptionKnockIn:
                        case InstrumentTypes.ForexOptionKnockOut:
                            _tradeLogic.PutCallType =   Parameters.ContractParameters[0].PutCallType;
                            _tradeLogic.Strike =        Parameters.ContractParameters[0].Strike;
                            _tradeLogic.ExpiryDate =    Parameters.ContractParameters[0].ExpiryDate;
                            _tradeLogic.ExpirationCut = Parameters.ContractParameters[0].ExpirationCut;
                            var lowerKno =              Parameters.ContractParameters[0].LowerBarrier;
                            var upperKno =              Parameters.ContractParameters[0].UpperBarrier;

                            // The Simple SAML supports only one barrier with a LowerBarrier property.
                            // If the saved order contains an upper barrier, transfer it to the LowerBarrier property
                            // and set the UpperBarrier property to null. If the later execution adapter supports the
                            // saved barriers, then both barriers will be populated.
                            if (ForexTradeLogic.IsInvalidBarrier(lowerKno))
                            {
                                lowerKno = upperKno;
                                upperKno = 0;
                            }

                            // A barrier counts as active only when positive: with lowerKno 1.25
                            // and upperKno 0, only the lower barrier is active.
                            _tradeLogic.IsLowerBarrierActive = lowerKno > 0;
                            _tradeLogic.IsUpperBarrierActive = upperKno > 0;
                            _tradeLogic.LowerBarrier = lowerKno;
                            _tradeLogic.UpperBarrier = upperKno;
                            break;

                        case InstrumentTypes.ForexOptionNoTouch:
                        case InstrumentTypes.ForexOptionOneTouch:
                            _tradeLogic.PutCallType =   Parameters.ContractParameters[0].PutCallType;
                            _tradeLogic.ExpiryDate =    Parameters.ContractParameters[0].ExpiryDate;
                            _tradeLogic.ExpirationCut = Parameters.ContractParameters[0].ExpirationCut;
                            var lowerOte =              Parameters.ContractParameters[0].LowerBarrier;
                            var upperOte =              Parameters.ContractParameters[0].UpperBarrier;

                            // The Simple SAML supports only one barrier with a LowerBarrier property.
                            // If the saved order contains an upper barrier, transfer it to the LowerBarrier property
                            // and set the UpperBarrier property to null. If the later execution adapter supports the
                            // saved barriers, then both barriers will be populated.
                            if (ForexTradeLogic.IsInvalidBarrier(lowerOte))
                            {
                                lowerOte = upperOte;
                                upperOte = 0;
                            }

                            // With lowerOte and upperOte both positive, both barriers are active
                            // and the summary calls the option double barrier.
                            _tradeLogic.IsLowerBarrierActive = lowerOte > 0;
                            _tradeLogic.IsUpperBarrierActive = upperOte > 0;
                            _tradeLogic.LowerBarrier = lowerOte;
                            _tradeLogic.UpperBarrier = upperOte;
                            break;
                    }
                }
                finally
                {
                    _tradeLogic.EndInit();
                }

                // The summary is built only after EndInit, so it reads the fully loaded instrument
                // and trade type.
                UpdatePositionsSummary();
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Warn("ForexCloseAllPositions.SelectPosition - an error occured.", ex);
                Reset();
                UpdateUIData();
                ShellShowMessage(ex.Message, ShellMessageIcon.Error);
            }
            catch (ArgumentException ex)
            {
                ClientStation.Log.Error("ForexCloseAllPositions.SelectPositions() - error selecting positions", ex);
                Reset();
                UpdateUIData();
                ShellShowMessage(ex.Message, ShellMessageIcon.Error);
            }

            // Runs on success and on failure, so buttons, panels and cursor always match the state
            // left by this method.
            UpdateUIState();
        }

        /// <summary>
        /// Writes the summary text. With valid position data it shows one detailed line plus the
        /// position list; otherwise it shows a short form with a "more details" link that requests
        /// the positions.
        /// </summary>
        private void UpdatePositionsSummary()
        {
            if (_tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid)
            {
                return;
            }

            if (_positionData.IsValid)
            {
                var builder = new StringBuilder(256);

                // Seven placeholders in order: position count, account, trade type, reversed
                // long/short, amount, symbol and value date of the first position.
                builder.AppendFormat(CultureInfo.CurrentCulture, Strings.ForexCloseAllocDetailedSummary7,
                    GetPositionCount(Parameters),
                    clientAccountSelector.SelectedAccountId,
                    _tradeTypeText,
                    GetRevertedLongShortFormat(Parameters.BuySell),
                    Formatting.FormatAmount(Parameters.Amount),
                    Parameters.Symbol,
                    Formatting.FormatDate(_positionData.ValueDate));

                AppendPositionList(builder);

                rtbPositionSummary.Text = builder.ToString();
            }
            else
            {
                // The short form is assembled piece by piece because InsertLink has to place the
                // clickable link between the two formatted parts.
                rtbPositionSummary.Clear();
                rtbPositionSummary.AppendText(String.Format(CultureInfo.CurrentCulture, Strings.ForexCloseAllocSummaryFirstPart1, GetPositionCount(Parameters)));
                rtbPositionSummary.AppendText(" ");
                rtbPositionSummary.InsertLink(ClientStation.Strings.HyperlinkMoreDetails);
                // Four placeholders: account, trade type, position details for the trade type, and
                // exercise method; the last two may be empty strings.
                rtbPositionSummary.AppendText(String.Format(CultureInfo.CurrentCulture, Strings.ForexCloseAllocSummarySecondPart4,
                    clientAccountSelector.SelectedAccountId,
                    _tradeTypeText,
                    GetPositionDetails(Parameters, _tradeType, _tradeLogic.Instrument),
                    GetExerciseMethod(Parameters)));

                // The value-date line is added only when the parameters carry a valid value date,
                // taken from the first contract's forward date.
                if (Parameters.IsValueDateValid)
                {
                    rtbPositionSummary.AppendText(String.Format(CultureInfo.CurrentCulture, "\n{0} {1}", ClientStation.Strings.LabelValueDate, Formatting.FormatDate(Parameters.ContractParameters[0].ForwardDate.Date)));
                }
            }
        }

        /// <summary>
        /// Adds a blank line and then one line per allocated position; it does nothing when no
        /// positions have been received or the list is empty.
        /// </summary>
        private void AppendPositionList(StringBuilder sb)
        {
            if (_allocatedPositions == null || _allocatedPositions.Count == 0)
            {
                return;
            }

            sb.Append(Environment.NewLine);

            foreach (PositionInfo position in _allocatedPositions)
            {
                AppendPosition(ref sb, position);
                sb.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Builds the one-line description for the trade type from the first contract parameters.
        /// Unlisted types, including 0 after Reset, return an empty string. Invalid buy/sell or
        /// put/call values throw ArgumentException, which SelectPositions catches.
        /// </summary>
        private static string GetPositionDetails(ModuleParameters parameters, InstrumentTypes type, InstrumentData instrument)
        {
            switch (type)
            {
                case InstrumentTypes.FxSpot:
                case InstrumentTypes.Forward:
                {
                    return String.Format(CultureInfo.CurrentCulture, Strings.ForexSpotAllocatedPosition3,
                        GetRevertedLongShortFormat(parameters.BuySell),
                        Formatting.FormatAmount(parameters.Amount),
                        parameters.Symbol);
                }

                // Vanilla and binary options use the same seven-part format: side, put/call,
                // amount, symbol, strike, expiry date and cut.
                case InstrumentTypes.ForexOption:
                {
                    return String.Format(CultureInfo.CurrentCulture, Strings.ForexOptionAllocatedPosition7,
                        GetRevertedLongShortFormat(parameters.BuySell),
                        GetPutCallFormat(parameters.ContractParameters[0].PutCallType),
                        Formatting.FormatAmount(parameters.Amount),
                        parameters.Symbol,
                        Formatting.FormatStrikePrice(parameters.ContractParameters[0].Strike, instrument),
                        Formatting.FormatDate(parameters.ContractParameters[0].ExpiryDate),
                        GetExpirationCutFormat(parameters.ContractParameters[0].ExpirationCut));
                }

                case InstrumentTypes.ForexOptionBinary:
                {
                    return String.Format(CultureInfo.CurrentCulture, Strings.ForexOptionAllocatedPosition7,
                        GetRevertedLongShortFormat(parameters.BuySell),
                        GetPutCallFormat(parameters.ContractParameters[0].PutCallType),
                        Formatting.FormatAmount(parameters.Amount),
                        parameters.Symbol,
                        Formatting.FormatStrikePrice(parameters.ContractParameters[0].Strike, instrument),
                        Formatting.FormatDate(parameters.ContractParameters[0].ExpiryDate),
                        GetExpirationCutFormat(parameters.ContractParameters[0].ExpirationCut));
                }

                case InstrumentTypes.ForexOptionKnockIn:
                case InstrumentTypes.ForexOptionKnockOut:
                {
                    // Knock options add a barrier label and value between strike and expiry: for
                    // lower 1.20 and upper 0, the label is the single-barrier text.
                    string barrierFormat = GetBarrierFormat(parameters.ContractParameters[0].LowerBarrier, parameters.ContractParameters[0].UpperBarrier);
                    string barrierValue = GetBarrierValue(parameters.ContractParameters[0].LowerBarrier, parameters.ContractParameters[0].UpperBarrier, instrument);

                    return String.Format(CultureInfo.CurrentCulture, Strings.ForexOptionAllocatedPosition9,
                        GetRevertedLongShortFormat(parameters.BuySell),
                        GetPutCallFormat(parameters.ContractParameters[0].PutCallType),
                        Formatting.FormatAmount(parameters.Amount),
                        parameters.Symbol,
                        Formatting.FormatStrikePrice(parameters.ContractParameters[0].Strike, instrument),
                        barrierFormat, // Single or Double Barrier
                        barrierValue,
                        Formatting.FormatDate(parameters.ContractParameters[0].ExpiryDate),
                        GetExpirationCutFormat(parameters.ContractParameters[0].ExpirationCut));
                }

                case InstrumentTypes.ForexOptionNoTouch:
                case InstrumentTypes.ForexOptionOneTouch:
                {
                    string barrierFormat = GetBarrierFormat(parameters.ContractParameters[0].LowerBarrier, parameters.ContractParameters[0].UpperBarrier);
                    string barrierValue = GetBarrierValue(parameters.ContractParameters[0].LowerBarrier, parameters.ContractParameters[0].UpperBarrier, instrument);

                    // Touch options have no strike and no put/call in their description, only
                    // barrier label, barrier value, expiry and cut.
                    return String.Format(CultureInfo.CurrentCulture, Strings.ForexOptionNoStrikeAllocatedPosition7,
                        GetRevertedLongShortFormat(parameters.BuySell),
                        Formatting.FormatAmount(parameters.Amount),
                        parameters.Symbol,
                        barrierFormat, // Single or Double Barrier
                        barrierValue,
                        Formatting.FormatDate(parameters.ContractParameters[0].ExpiryDate),
                        GetExpirationCutFormat(parameters.ContractParameters[0].ExpirationCut));
                }
            }

            return "";
        }

        /// <summary>
        /// Appends one position line with id, account, amount and open price formatted for the
        /// current instrument. Every listed trade type uses the same format, and any other type
        /// appends nothing.
        /// </summary>
        private void AppendPosition(ref StringBuilder sb, PositionInfo position)
        {
            switch (_tradeType)
            {
                case InstrumentTypes.FxSpot:
                case InstrumentTypes.Forward:
                    sb.AppendFormat(CultureInfo.CurrentCulture, Strings.ForexAllocatedPosition4,
                        position.PositionId,
                        position.Account,
                        Formatting.FormatAmount(position.Amount),
                        Formatting.FormatMarketPrice(position.OpenPrice, _tradeLogic.Instrument, false, PriceValidity.Executable));
                    break;

                case InstrumentTypes.ForexOption:
                case InstrumentTypes.ForexOptionBinary:
                    sb.AppendFormat(CultureInfo.CurrentCulture, Strings.ForexAllocatedPosition4,
                        position.PositionId,
                        position.Account,
                        Formatting.FormatAmount(position.Amount),
                        Formatting.FormatMarketPrice(position.OpenPrice, _tradeLogic.Instrument, false, PriceValidity.Executable));
                    break;

                case InstrumentTypes.ForexOptionKnockIn:
                case InstrumentTypes.ForexOptionKnockOut:
                    sb.AppendFormat(CultureInfo.CurrentCulture, Strings.ForexAllocatedPosition4,
                        position.PositionId,
                        position.Account,
                        Formatting.FormatAmount(position.Amount),
                        Formatting.FormatMarketPrice(position.OpenPrice, _tradeLogic.Instrument, false, PriceValidity.Executable));
                    break;

                case InstrumentTypes.ForexOptionNoTouch:
                case InstrumentTypes.ForexOptionOneTouch:
                    sb.AppendFormat(CultureInfo.CurrentCulture, Strings.ForexAllocatedPosition4,
                        position.PositionId,
                        position.Account,
                        Formatting.FormatAmount(position.Amount),
                        Formatting.FormatMarketPrice(position.OpenPrice, _tradeLogic.Instrument, false, PriceValidity.Executable));
                    break;
            }
        }

        /// <summary>
        /// Clears the per-selection state; callers must refresh the UI afterwards, because this
        /// only changes fields and the trade logic.
        /// </summary>
        private void Reset()
        {
            _tradeLogic.Instrument = null;
            _positionData.Reset();
            _tradeType = 0;
            _tradeTypeText = string.Empty;
        }

        /// <summary>
        /// Refreshes displayed values from the trade logic. Without a valid instrument it blanks
        /// the text fields; with valid trade data it fills prices, forward details and value date.
        /// The price controls, slippage control and button texts are refreshed in every case.
        /// </summary>
        private void UpdateUIData()
        {
            // Stays NoPrice unless valid trade data exists, so the price controls show no price
            // while the instrument is missing or its data is incomplete.
            Price             price            = Price.NoPrice;
            PriceMovement     priceMovement;
            MarketSide        side;
            TradingState      tradingState;
            PriceFormatFlags  formatFlags;

            if (_tradeLogic.Instrument == null || !_tradeLogic.Instrument.IsValid)
            {
                rtbPositionSummary.Text = string.Empty;
                textBoxForwardSwap.Text = textBoxForwardSwapOrder.Text = string.Empty;
                textBoxForwardSpot.Text = textBoxForwardSpotOrder.Text = string.Empty;
                textBoxValueDate.Text = string.Empty;
                textBoxInfoBid.Text = textBoxInfoBidOrder.Text = string.Empty;
                textBoxInfoAsk.Text = textBoxInfoAskOrder.Text = string.Empty;
            }
            else if (_tradeLogic.IsTradeDataValid)
            {
                // Get the Market Price from the Trade buySell
                price = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.GetDealerBid(), _tradeLogic.GetDealerAsk());

                // Get Spot & Forward details for forwards
                if (_tradeType == InstrumentTypes.Forward)
                {
                    var spotPrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.SpotBid, _tradeLogic.SpotAsk);
                    var swapPrice = PriceHelper.GetTradePrice(_tradeLogic.BuySell, _tradeLogic.SwapBid, _tradeLogic.SwapAsk);
                    // The spot price is formatted with the matching spot instrument, and the swap
                    // price with the forward instrument itself.
                    var spotInstrument = Shell.Instruments.GetInstrument(_tradeLogic.Instrument, InstrumentTypes.Spot, InstrumentOptions.ExactMatch);
                    textBoxForwardSpot.Text = textBoxForwardSpotOrder.Text = Formatting.FormatMarketPrice(spotPrice, spotInstrument);
                    textBoxForwardSwap.Text = textBoxForwardSwapOrder.Text = Formatting.FormatMarketPrice(swapPrice, _tradeLogic.Instrument);
                }

                // The value date is shown only when position data exists, and it comes from the
                // trade logic so it follows account changes.
                if (_positionData.IsValid)
                {
                    // Get the Value Date from the Close All Position Data
                    // needed to refresh the exiting position time calculation when changing the trade account
                    textBoxValueDate.Text = Formatting.FormatDate(_tradeLogic.ValueDate);
                }

                textBoxInfoBid.Text = textBoxInfoBidOrder.Text = Formatting.FormatMarketPrice(_tradeLogic.DealerBidPrice, _tradeLogic.Instrument);
                textBoxInfoAsk.Text = textBoxInfoAskOrder.Text = Formatting.FormatMarketPrice(_tradeLogic.DealerAskPrice, _tradeLogic.Instrument);

                // The summary is rebuilt on each data update while the instrument and trade data
                // are valid.
                UpdatePositionsSummary();
            }

            if (_tradeLogic.Instrument != null)
            {
                UpdateCaption();
            }

            // Update market prices
            priceMovement = Parameters.BuySell == BuySellType.Buy ? _tradeLogic.AskPriceMovement : _tradeLogic.BidPriceMovement;
            side = Util.MarketSideFromBuySell(Parameters.BuySell);
            tradingState = _tradeLogic.IsTradingEnabled ? TradingState.On : TradingState.Off;
            formatFlags = PriceAid.GetFormatFlagsFromInstrumentData(_tradeLogic.Instrument);
            // The last argument marks whether an instrument is loaded, so both price controls keep
            // a consistent state even when the instrument is null.
            UIHelper.UpdatePriceControlData(priceBidAsk, side, price, priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, formatFlags, tradingState, 0, _tradeLogic.Instrument != null);
            UIHelper.UpdatePriceControlData(priceBidAskOrder, side, price, priceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, formatFlags, tradingState, 0, _tradeLogic.Instrument != null);

            // The third argument is true only when both Market and Limit orders are supported.
            maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice, _tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Limit));

            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
        }

        private void UpdateCaption()
        {
            // Only Forward instruments get the forward title; every other instrument, options
            // included, gets the spot title.
            var instrumentDescription = _tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward ? ClientStation.Strings.ModuleExtraTitleForward : ClientStation.Strings.ModuleExtraTitleSpot;
            ShellSetCaption(ModuleItem.DisplayName + " - " + instrumentDescription);
        }

        /// <summary>
        /// Refreshes enabled and visible state from the trade logic: cursor, panels, quote and
        /// enable controls, order inputs and the two confirm buttons. The layout is suspended so
        /// the size recalculation sees the final visibility.
        /// </summary>
        private void UpdateUIState()
        {
            SuspendLayout();

            UpdateCursor();

            // The account panel is visible only when more than one pre-allocation account is
            // found; this overrides any earlier hiding done by the sizing handler.
            panelAccount.Visible = _clientInformation.Accounts.FindAll(a => a.IsPreAllocationAccount,new List<Account>()) > 1;

            panelForwards.Visible = panelForwardsOrder.Visible = _tradeType == InstrumentTypes.Forward;

            // Spot only
            panelMaxSlippage.Visible = _tradeLogic.SupportsMaxSlippage;
            // The slippage panel is shown whenever slippage is supported, but can be edited only
            // while slippage is also enabled.
            panelMaxSlippage.Enabled = _tradeLogic.SupportsMaxSlippage && _tradeLogic.EnableMaxSlippage;

            UpdatePreferredSize();

            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAsk, _tradeLogic.CanRequestQuote, _tradeLogic.CanCancelQuoteRequest, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade);
            UIHelper.UpdatePriceControlsQuoteEnable(priceBidAskOrder, false, false, _tradeLogic.CanEnableOrder, _tradeLogic.CanCancelEnableOrder);

            // Order inputs are editable only in order mode, and the order price only when the
            // order type is not Market.
            bool visibility = _tradeLogic.TradeMode == TradeMode.Order;
            orderTypeSelector.Enabled = visibility;
            orderDurationSelector.Enabled = visibility;
            priceUpDownOrderPrice.Enabled = visibility && (_tradeLogic.OrderType != OrderType.Market);

            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();

            // Each confirm button is enabled only in its own mode, and quick trade also needs
            // CanQuickTrade for the parameter direction.
            buttonOK.Enabled = _tradeLogic.TradeMode == TradeMode.QuickTrade && _tradeLogic.CanQuickTrade(Parameters.BuySell);
            buttonOKOrder.Enabled = _tradeLogic.TradeMode == TradeMode.Order && _tradeLogic.CanPlaceOrder;

            // The value-date box is enabled only once position data is valid.
            textBoxValueDate.Enabled = _positionData.IsValid;

            ResumeLayout(true);
        }

        /// <summary>
        /// Recomputes the module height from the visible panels of the active tab; it skips the
        /// work while hidden or without trade logic.
        /// </summary>
        private void UpdatePreferredSize()
        {
            // Ignore min/max here, this should have been handled before
            if (!Visible || _tradeLogic == null)
            {
                return;
            }

            var dialogHeight = 0;

            // Need to get the tab page height
            dialogHeight += 2 * tabControlTradeType.Padding.Y;
            dialogHeight += tabControlTradeType.ItemSize.Height;
            dialogHeight += tabControlTradeType.Margin.Vertical;
            dialogHeight -= 4; //TabControl adds 4 pix on upper and lower side

            var tabHeight = 0;

            // Need to get the selected panel height
            if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
            {
                if (panelForwards.Visible)
                {
                    tabHeight += panelForwards.Height;
                }

                tabHeight += panelMain.Height;

                if (panelMaxSlippage.Visible)
                {
                    tabHeight += panelMaxSlippage.Height;
                }

                tabHeight += panelButtons.Height;
                if (panelInfo.Visible)
                {
                    tabHeight += panelInfo.Height;
                }

                tabPageTrade.Size = new Size(tabPageTrade.Size.Width, tabHeight);
            }

            // Order page height also includes the order input panel but never the slippage panel.
            if (_tradeLogic.TradeMode == TradeMode.Order)
            {
                if (panelForwardsOrder.Visible)
                {
                    tabHeight += panelForwardsOrder.Height;
                }

                tabHeight += panelOrderInput.Height;
                tabHeight += panelMainOrder.Height;
                tabHeight += panelButtonsOrder.Height;
                if (panelInfoOrder.Visible)
                {
                    tabHeight += panelInfoOrder.Height;
                }

                tabPageOrder.Size = new Size(tabPageOrder.Size.Width, tabHeight);
            }

            dialogHeight += tabHeight;

            tabControlTradeType.Size = new Size(tabControlTradeType.Size.Width, dialogHeight);

            // Module height is summary panel plus account panel when visible plus the resized tab
            // control; the width stays unchanged.
            var height = panelSummary.Height;

            if (panelAccount.Visible)
            {
                height += panelAccount.Height;
            }

            height += tabControlTradeType.Size.Height;

            ModulePreferredSize = new ModuleSize(ModulePreferredSize.Width, height);
        }

        /// <summary>
        /// Quick trade labels the quick-trade price control from the current direction and slippage
        /// settings. Order mode labels the order price control, using the order price when the type
        /// is Limit. Without trade logic both controls are reset.
        /// </summary>
        private void UpdatePriceButtonText()
        {
            if (_tradeLogic != null)
            {
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    UIHelper.UpdatePriceControlTexts(
                        priceBidAsk,
                        false,
                        _tradeLogic.BuySell,
                        _tradeLogic.CanQuickTrade(_tradeLogic.BuySell),
                        _tradeLogic.SupportsDirectTrade(_tradeLogic.BuySell),
                        _tradeLogic.UseMaxSlippage,
                        _tradeLogic.BuySell == BuySellType.Sell ? _tradeLogic.MaxSlippageAdvancedTradeSellPrice : _tradeLogic.MaxSlippageAdvancedTradeBuyPrice,
                        _tradeLogic.Instrument, 
                        _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)),
                        _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade,
                        _tradeLogic.EnableMaxSlippage);
                    return;
                }

                // Note: the Rfs SA type is not used here, this is for FXF/RTC
                UIHelper.UpdatePriceControlTexts(
                    priceBidAskOrder,
                    false,
                    _tradeLogic.BuySell,
                    _tradeLogic.CanPlaceOrderInRelatedToPositionMode,
                    false,
                    _tradeLogic.OrderType == OrderType.Limit,
                    _tradeLogic.OrderPrice,
                    _tradeLogic.Instrument,
                    true,
                    _tradeLogic.CanEnableOrder || _tradeLogic.CanCancelEnableOrder,
                    true);
                return;
            }
            UIHelper.ResetPriceControlTexts(priceBidAsk);
            UIHelper.ResetPriceControlTexts(priceBidAskOrder);
        }

        /// <summary>
        /// Sets the confirm button tooltip for the active mode. In quick trade, advanced-order
        /// parameters are passed only when a direct trade is not possible. Without trade logic or
        /// instrument, both tooltips are cleared.
        /// </summary>
        private void UpdatePriceButtonTooltips()
        {
            if (_tradeLogic != null && _tradeLogic.Instrument != null)
            {
                if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
                {
                    UIHelper.SetToolTip(ModuleToolTip, buttonOK, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanQuickTrade(_tradeLogic.BuySell), _tradeLogic.Instrument, !_tradeLogic.CanDirectTrade(_tradeLogic.BuySell) ? _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(_tradeLogic.BuySell)) : null, false, false, double.NaN, false));
                    return;
                }

                UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, UIHelper.QuickTradeButtonToolTip(_tradeLogic.BuySell, _tradeLogic.CanPlaceOrderInRelatedToPositionMode, _tradeLogic.Instrument, _tradeLogic.GetOrderParameters(), false, false, double.NaN, false));
                return;
            }

            UIHelper.SetToolTip(ModuleToolTip, buttonOK, null);
            UIHelper.SetToolTip(ModuleToolTip, buttonOKOrder, null);
        }

        /// <summary>
        /// A pending trade shows the wait cursor, and a pending quote shows the app-starting
        /// cursor. Otherwise those cursors are reset only when the details timer has stopped, so
        /// the wait cursor set by the "more details" link stays until a reply or a timeout.
        /// </summary>
        private void UpdateCursor()
        {
            if (_tradeLogic.IsTradePending)
            {
                Cursor = Cursors.WaitCursor;
                return;
            }

            if (_tradeLogic.IsQuotePending)
            {
                Cursor = Cursors.AppStarting;
                return;
            }

            if (!tmrDetails.Enabled)
            {
                if (Cursor == Cursors.WaitCursor || Cursor == Cursors.AppStarting)
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// After the first valid price on the trade side, switches from the quick-trade tab to the
        /// order tab when that side has no tradable price and no stop or stop-loss advanced price.
        /// The flag is cleared whether or not a switch happens.
        /// </summary>
        private void UpdateTradeMode()
        {
            if (_isFirstPriceUpdate)
            {
                // Force order mode when valid market price but no valid advanced order price
                if (_tradeLogic.HasValidPrice(_tradeLogic.BuySell == BuySellType.Buy ? MarketSide.Ask : MarketSide.Bid))
                {
                    if (tabControlTradeType.SelectedIndex == 0 && tabControlTradeType.Contains(tabPageOrder))
                    {
                        if ((_tradeLogic.BuySell == BuySellType.Buy &&
                            !_tradeLogic.GetHasTradablePrice(_tradeLogic.BuySell) &&
                            !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopBuy) &&
                            !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopLossBuy))
                            ||
                            (_tradeLogic.BuySell == BuySellType.Sell &&
                            !_tradeLogic.GetHasTradablePrice(_tradeLogic.BuySell) &&
                            !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopSell) &&
                            !_tradeLogic.GetHasAdvancedOrderPrice(AdvancedTradeType.StopLossSell)))
                        tabControlTradeType.SelectedIndex = 1;
                    }
                    _isFirstPriceUpdate = false;
                }
            }
        }

        /// <summary>
        /// Before positions arrive it reports success with an empty message. After arrival, an
        /// empty list fails with the allocation-key error, and any position of an unsupported type
        /// fails with the unsupported-type error.
        /// </summary>
        private bool FindAndValidatePosition(out string message)
        {
            message = string.Empty;

            if (!_allocatedPositionsReceived)
            {
                // No positions received yet
                return true;
            }

            if (_allocatedPositions == null || _allocatedPositions.Count == 0)
            {
                message = string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetAllocatedPositionData1, Parameters.AllocationParameters.AllocationKeyId);
                return false;
            }

            // Position data is taken from the first position before the type checks, so a failing
            // check still leaves it filled until the caller's Reset clears it.
            _positionData.Update(_allocatedPositions[0]);

            foreach (PositionInfo position in _allocatedPositions)
            {
                if (!IsSupportedInstrumentType(position.Instrument.Type))
                {
                    message = ClientStation.Strings.ErrorUnsupportedInstrumentType;
                    return false;
                }

                // Already-closed positions are only logged; they do not fail validation.
                if (!position.IsOpen)
                {
                    ClientStation.Log.WarnFormat("ForexCloseAllPositions - position {0} is already closed.", position.PositionId);
                }
            }

            return true;
        }

        private bool CanSelectPositions()
        {
            return clientAccountSelector.SelectedAccount.IsPreAllocationAccount;
        }

        private static bool IsSupportedInstrumentType(InstrumentTypes instrumentType)
        {
            // FxSpot and Forward are matched exactly, and any type that Instrument.IsForexOption
            // accepts counts as an option.
            return
                instrumentType == InstrumentTypes.FxSpot ||
                instrumentType == InstrumentTypes.Forward ||
                Instrument.IsForexOption(instrumentType);
        }

        /// <summary>
        /// Returns the double-barrier label when both values are positive and the single-barrier
        /// label when exactly one is positive and the other is 0; for example (0, 1.30) is single.
        /// Any other combination, such as (0, 0) or a negative value, returns an empty string.
        /// </summary>
        private static string GetBarrierFormat(double lower, double upper)
        {
            if (lower > 0 && upper > 0)
            {
                return Strings.ForexOptionDoubleBarrier;
            }
            if ((lower == 0 && upper > 0) || (lower > 0 && upper == 0))
            {
                return Strings.ForexOptionSingleBarrier;
            }
            return "";
        }

        /// <summary>
        /// Reads PositionCount from the extended parameters; a missing, empty or unparsable value
        /// gives 0, because TryParse leaves 0 in count on failure.
        /// </summary>
        private static int GetPositionCount(ModuleParameters parameters)
        {
            string strCount;
            parameters.ExtendedParameters.TryGetValue("PositionCount", out strCount);

            if (String.IsNullOrEmpty(strCount))
            {
                return 0;
            }

            int count;
            Int32.TryParse(strCount, out count);
            return count;
        }

        /// <summary>
        /// Maps ExerciseMethod 1, 2 and 3 to spot, cash, and spot-and-cash text; missing,
        /// unparsable or other values give an empty string.
        /// </summary>
        private static string GetExerciseMethod(ModuleParameters parameters)
        {
            string strMethod;
            parameters.ExtendedParameters.TryGetValue("ExerciseMethod", out strMethod);

            if (String.IsNullOrEmpty(strMethod))
            {
                return "";
            }

            int method;
            Int32.TryParse(strMethod, out method);

            switch (method)
            {
                case 1:
                     return ClientStation.Strings.ExerciseMethodTypeSpot;
                case 2:
                     return ClientStation.Strings.ExerciseMethodTypeCash;
                case 3:
                     return ClientStation.Strings.ExerciseMethodTypeSpotAndCash;
                default:
                     return "";
            }
        }

        private static string GetBarrierValue(double lower, double upper, InstrumentData instrument)
        {
            return StringHelper.GetOptionBarrierString(lower, upper, instrument);
        }

        /// <summary>
        /// Only Put and Call have text; any other value throws ArgumentException, which the
        /// SelectPositions catch turns into a user message.
        /// </summary>
        private static string GetPutCallFormat(PutCallType putCallType)
        {
            if (putCallType == PutCallType.Put)
            {
                return Strings.ForexOptionPut;
            }
            if (putCallType == PutCallType.Call)
            {
                return Strings.ForexOptionCall;
            }
            throw new ArgumentException("Invalid put/call: " + putCallType);
        }
        
        private static string GetRevertedLongShortFormat(BuySellType buySell)
        {
            // A Buy close describes an existing short position and a Sell close a long one, so the
            // label is the opposite of the trade direction.
            if (buySell == BuySellType.Buy)            // revert the values because it's close
            {
                return ClientStation.Strings.TextShort;
            }

            if (buySell == BuySellType.Sell)
            {
                return ClientStation.Strings.TextLong;
            }

            throw new ArgumentException("Invalid buy/sell: " + buySell);
        }

        private static string GetExpirationCutFormat(ExpirationCut cut)
        {
            return StringHelper.GetLongString(cut);
        }

        /// <summary>
        /// The filter depends on instrument type, price source and trade mode, so it is reapplied
        /// on both TradeMode and Instrument changes.
        /// </summary>
        private void UpdateSupportedOrderTypes()
        {
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward && _tradeLogic.HasForexRtcPrices && _tradeLogic.TradeMode == TradeMode.Order)
            {
                // only Market order supported for Forwards
                _tradeLogic.SetSupportedOrderTypesFilter(_supportedOrderTypesForwardsRtcOrder);
            }
            else
            {
                _tradeLogic.SetSupportedOrderTypesFilter(_supportedOrderTypes);
            }
        }

        /// <summary>
        /// Converts the trade logic's message type to a shell icon; an unlisted type keeps -1.
        /// </summary>
        private void ShowUserMessage(MessageEventArgs e)
        {
            int icon = -1;

            switch (e.MessageType)
            {
                case MessageType.Information:
                    icon = ShellMessageIcon.Information;
                    break;

                case MessageType.Warning:
                    icon = ShellMessageIcon.Warning;
                    break;

                case MessageType.Error:
                    icon = ShellMessageIcon.Error;
                    break;
            }

            ShellShowMessage(e.Text, icon);
        }

        private void ClosingTradeCompleted()
        {
            Cursor = Cursors.Default;

            // Notify shell that we want to save these settings as a new default
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NewModuleDefaultSettings, -1));

            // Set before the module is closed, so ModuleOnClosing no longer deletes the allocation
            // key once the close has gone through.
            _allocationKeyUsed = true;

            // Close dialog
            ShellKillMe();
        }

        /// <summary>
        /// Points the parent form's Enter and Escape buttons at the confirm and cancel buttons of
        /// the active mode; nothing happens without a parent form or trade logic.
        /// </summary>
        private void UpdateParentFormButtons()
        {
            if (ParentForm == null || _tradeLogic == null)
            {
                return;
            }

            if (_tradeLogic.TradeMode == TradeMode.QuickTrade)
            {
                ParentForm.AcceptButton = buttonOK;
                ParentForm.CancelButton = buttonCancel;
            }
            else if (_tradeLogic.TradeMode == TradeMode.Order)
            {
                ParentForm.AcceptButton = buttonOKOrder;
                ParentForm.CancelButton = buttonCancelOrder;
            }
        }

        /// <summary>
        /// The order tab exists only when RTC prices apply to a spot or forward instrument, or DMA
        /// prices apply to an FxSpot instrument. The tab is removed when that stops holding and
        /// added back when it holds again, and a null instrument leaves it as it is.
        /// </summary>
        private void HideShowOrderTab()
        {
            if (tabControlTradeType.Controls.Contains(tabPageOrder))
            {
                if (_tradeLogic.Instrument != null)
                {
                    if ((!_tradeLogic.HasForexRtcPrices
                        || (_tradeLogic.Instrument.Type != InstrumentTypes.FxSpot && _tradeLogic.Instrument.Type != InstrumentTypes.Forward))
                        && (!_tradeLogic.IsDmaPrice || _tradeLogic.Instrument.Type != InstrumentTypes.FxSpot))
                    {
                        tabControlTradeType.Controls.Remove(tabPageOrder);
                    }
                }
            }
            else if (_tradeLogic.Instrument != null)
            {
                if (_tradeLogic.HasForexRtcPrices && (_tradeLogic.Instrument.Type == InstrumentTypes.FxSpot || _tradeLogic.Instrument.Type == InstrumentTypes.Forward)
                || (_tradeLogic.IsDmaPrice && _tradeLogic.Instrument.Type == InstrumentTypes.FxSpot))
                {
                    tabControlTradeType.Controls.Add(tabPageOrder);
                }
            }
        }

        #region Event Handlers

        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
            // Warns, using the client id, when the refreshed accounts contain no pre-allocation
            // account.
            var blockAccountFound = _clientInformation.Accounts.Exists(account => account.IsPreAllocationAccount);
            if (!blockAccountFound)
            {
                ShellShowMessage(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorBlockTradingAccountNotFound1, ServerConnection.ClientId), ShellMessageIcon.Error);
            }
        }

        private void ClientInformation_AllocatedPositionsReceivedCallback(object sender, AllocatedPositionsReceivedEventArgs e)
        {
            // The timer is stopped first so tmrDetails_Tick cannot report a failure after the
            // reply has arrived, even a repeated one.
            tmrDetails.Stop();
            if (_allocatedPositionsReceived)
            {
                return;
            }

            // The list is stored and the flag set before SelectPositions, because
            // FindAndValidatePosition reads both.
            _allocatedPositions = e.Positions;
            _allocatedPositionsReceived = true;

            // Only select when the details were requested
            SelectPositions();
        }

        #region TradeLogic Event Handlers

        private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
        {
            // Data changes refresh values first, then the first-price tab check.
            UpdateUIData();
            UpdateTradeMode();
        }

        private void TradeLogic_TradeStateUpdated(object sender, EventArgs e)
        {
            UpdateUIState();
            UpdateTradeMode();
        }

        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A mode change alters the order-type filter, the control each validation error
                // maps to, the dialog's default buttons and the page whose height is measured.
                case "TradeMode":
                    UpdateSupportedOrderTypes();
                    InitializeValidationMappings();
                    UpdateParentFormButtons();
                    UpdatePreferredSize();
                    break;

                case "Instrument":
                    // Within a FXF/RTC allocation, the previous instrument can be a spot instrument on first creation of the dialog and later-on a forward instrument
                    // number of supported order types depend on the selected instrument
                    UpdateSupportedOrderTypes();
                    // A new instrument re-arms the one-time order-tab check and reconfigures the
                    // order price control for its price format.
                    _isFirstPriceUpdate = true;
                    HideShowOrderTab();
                    UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogic.Instrument, false);
                    break;

                case "IsDmaPrice":
                    HideShowOrderTab();
                    break;

                case "SupportedOrderTypes":
                    orderTypeSelector.SupportedOrderTypes = _tradeLogic.SupportedOrderTypes;
                    break;

                case "OrderType":
                    orderTypeSelector.OrderType = _tradeLogic.OrderType;
                    break;

                case "SupportedOrderDurations":
                case "SupportedOrderDurationPeriodEndDateTimes":
                    // Duration changes and supported-duration changes both repopulate the selector
                    // from the trade logic.
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
                    break;

                case "OrderDuration":
                    TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogic);
                    break;

                case "OrderPrice":
                    priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
                    break;

                // Max Slippage
                case "UseMaxSlippage":
                    maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
                    break;

                case "MaxSlippageFormat":
                case "MaxSlippageValue":
                    // Format and value are pushed together so the slippage control never shows one
                    // without the other.
                    maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
                    break;

                case "MaxSlippage":
                    maxSlippage.SetDisplayValues(_tradeLogic.Instrument, _tradeLogic.DealerBidPrice, _tradeLogic.IsSupportedOrderType(OrderType.Market) && _tradeLogic.IsSupportedOrderType(OrderType.Limit));
                    break;
            }
        }

        /// <summary>
        /// A placed order and an executed trade both count as a completed close.
        /// </summary>
        private void TradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            ClosingTradeCompleted();
        }

        private void TradeObject_TradeExecuted(object sender, TradeExecutedEventArgs e)
        {
            ClosingTradeCompleted();
        }

        private void TradeLogic_UserMessage(object sender, MessageEventArgs e)
        {
            ShowUserMessage(e);
        }

        private void TradeLogic_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            TradeUIHelper.ShowOrderApprovalDialog(this, e);
        }

        private void TradeLogic_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            TradeUIHelper.ShowPreTradeDisclaimers(Shell, e);
        }
        #endregion TradeLogic Event Handlers

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // Hides any shell message, then requests the quick trade in the parameter direction;
            // results come back through trade-logic events.
            _tradeLogic.RequestQuickTrade(Parameters.BuySell);
        }

        private void buttonOKOrder_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestPlaceOrder();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        /// <summary>
        /// Requests the allocated positions only when none are held. It starts the details timer
        /// and shows the wait cursor until the callback or the timer tick.
        /// </summary>
        private void rtbPositionSummary_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            if (_allocatedPositions == null || _allocatedPositions.Count == 0)
            {
                _clientInformation.RequestAllocatedPositions(Parameters.AllocationParameters.AllocationKeyId, ClientInformation_AllocatedPositionsReceivedCallback);

                tmrDetails.Start();
                Cursor = Cursors.WaitCursor;
            }
        }

        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            // A non-block account is rejected with a message and no selection; a block account
            // triggers a full reselection.
            if (!clientAccountSelector.SelectedAccount.IsPreAllocationAccount)
            {
                ClientStation.Log.ErrorFormat("ForexCloseAllPositions.accountSelector_AccountSelected - account {0} is not a type of block trading account.", clientAccountSelector.SelectedAccountId);
                ShellShowMessage(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorBlockTradingAccountOnly1, clientAccountSelector.SelectedAccountId), ShellMessageIcon.Error);
            }
            else
            {
                SelectPositions();
            }
        }

        /// <summary>
        /// Handles one action per click, in priority order: cancel a pending quote, request a
        /// quote, cancel quick-trade enabling, enable quick trade.
        /// </summary>
        private void priceBidAsk_LinkLabelClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelQuoteRequest)
            {
                _tradeLogic.CancelQuoteRequest();
                return;
            }
            if (_tradeLogic.CanRequestQuote)
            {
                _tradeLogic.RequestQuote();
                return;
            }
            if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
                return;
            }
            if (_tradeLogic.CanEnableQuickTrade)
            {
                _tradeLogic.EnableQuickTrade();
            }
        }

        /// <summary>
        /// The cancel button only cancels: a pending quote first, otherwise quick-trade enabling.
        /// </summary>
        private void priceBidAsk_CancelButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelQuoteRequest)
            {
                _tradeLogic.CancelQuoteRequest();
                return;
            }
            if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
        }

        /// <summary>
        /// The order control toggles between cancelling and requesting order enabling, with cancel
        /// taking priority.
        /// </summary>
        private void priceBidAskOrder_LinkLabelClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
                return;
            }
            if (_tradeLogic.CanEnableOrder)
            {
                _tradeLogic.EnableOrder();
            }
        }

        private void priceBidAskOrder_CancelButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelEnableOrder)
            {
                _tradeLogic.CancelEnableOrder();
            }
        }

        private void Price_PriceControlClicked(object sender, EventArgs e)
        {
            // Clicking a price with a valid instrument asks the shell to make sure trading is
            // enabled.
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(Shell);
            }
        }

        private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogic != null)
            {
                try
                {
                    // When the trade logic rejects the type, the selector is refilled from the
                    // trade logic between BeginUpdate and EndUpdate, so the view matches the
                    // accepted state again.
                    _tradeLogic.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                }
                catch (ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, ShellMessageIcon.Error);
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
                    // A rejected duration is reported as a warning, and the selector is
                    // repopulated from the trade logic's current values.
                    _tradeLogic.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);
                }
                catch (ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, ShellMessageIcon.Warning);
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
                    // A rejected price puts the trade logic's current order price back into the
                    // control before showing the error.
                    _tradeLogic.OrderPrice = priceUpDownOrderPrice.Price;
                }
                catch (ArgumentException ex)
                {
                    priceUpDownOrderPrice.Price = _tradeLogic.OrderPrice;
                    ShellShowMessage(ex.Message, ShellMessageIcon.Error);
                }
            }
        }

        private void tmrDetails_Tick(object sender, EventArgs e)
        {
            // Single-shot timeout for the details request: if position data is still invalid, it
            // warns with the allocation key, then refreshes the UI state, which also resets the
            // cursor.
            tmrDetails.Stop();
            if (!_positionData.IsValid)
            {
                ShellShowMessage(String.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorFailedToGetAllocatedPositionData1, Parameters.AllocationParameters.AllocationKeyId), ShellMessageIcon.Warning);
            }

            UpdateUIState();
        }

        /// <summary>
        /// Copies edits from the slippage control into the trade logic; the reverse direction runs
        /// through TradeLogic_PropertyChanged.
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

        private void tabControlTradeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab index 0 selects quick trade and 1 selects order mode; other indexes leave the
            // mode unchanged.
            switch (tabControlTradeType.SelectedIndex)
            {
                case 0:
                    _tradeLogic.TradeMode = TradeMode.QuickTrade;
                    break;

                case 1:
                    _tradeLogic.TradeMode = TradeMode.Order;
                    break;
            }
        }
        #endregion Event Handlers
    }
}
