/*
 * Keeps a forex trading module's controls in step with two trade-logic objects. _tradeLogic drives
 * the spot quick-trade buttons and the advanced-trade buttons, and _tradeLogicOrders drives order
 * entry. Account and allocation-key selection push user choices into the trade logic. The
 * TradeLogic event handlers pull state back out into text boxes, price controls, tooltips, the
 * caption and the cursor. Account changes to both objects are bracketed by
 * BeginChanges/EndChanges, after which the panel is refreshed by hand. Most helpers read
 * _tradeLogic without a null check, so they expect it to be set before they run.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using static Dalneza.FrontEnd.ClientStation.Controls.MarketDepth;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;
using System.Linq;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexAdvancedTrade : ModulePlugIn
    {
        #region Control Event Handlers

        /// <summary>
        /// Starts the respective request when the user selects an account.
        /// Checks wether it is a valid account. If not shows a message 
        /// (=error message raised be ITradeLogic.Account setter).
        /// </summary>
        /// <param name="account"></param>
        private void SelectAccount( Account account )
        {
            // Both trade-logic objects must exist; otherwise the selection is dropped silently and
            // nothing changes.
            if (_tradeLogic == null)
                return;

            if (_tradeLogicOrders == null)
                return;

            // None not allowed
            if (account == null || account == Account.None)
                return;

            // A rejected account is not ignored: it becomes null and is still pushed down, so both
            // logics and both allocation selectors lose their account instead of keeping the
            // previous one.
            if (!clientAccountSelector.AccountSelector.WillAcceptAccount(account.AccountId))
            {
                account = null;
            }

            try
            {
                // Batches the following property sets on both objects; the finally block makes
                // sure each matching EndChanges runs even when a setter throws, so neither object
                // stays inside a change batch.
                _tradeLogic.BeginChanges();
                _tradeLogicOrders.BeginChanges();

                allocationKeySelector.Account = account;
                allocationKeySelectorOrders.Account = account;

                // A rejected account reaches both logics as a null account id.
                _tradeLogic.Account = account != null ? account.AccountId : null;
                _tradeLogicOrders.Account = account != null ? account.AccountId : null;
                // Group entries are excluded from the allocated accounts, and the same list
                // instance is handed to both logic objects.
                var accounts = clientAccountSelector.Accounts.Where( x => !x.IsGroup ).ToList();
                _tradeLogic.AllocatedAccounts = accounts;
                _tradeLogicOrders.AllocatedAccounts = accounts;
            }
            catch (ArgumentException ex)
            {
                // 304 is the value ShowUserMessage passes for MessageType.Error. Any assignments
                // after the one that threw are skipped, but EndChanges still runs.
                ShellShowMessage( ex.Message, 304 );
            }
            finally
            {
                _tradeLogic.EndChanges();
                _tradeLogicOrders.EndChanges();
            }

            // Runs after EndChanges, so the refresh sees the final account and allocation state of
            // both logic objects.
            _updateingPanelUIState = false; // We need to call UpdatePanelUIState - events are not fired when EndChanges call is wrapped
            UpdatePanelUIState();
        }

        private void HandleAllocationKeyNotification( AllocationKeyInfo allocationKey )
        {
            // Null notifications stop here, although SelectAllocationKey itself would pass a null
            // key on.
            if (allocationKey == null)
                return;

            SelectAllocationKey( allocationKey );
        }

        private void SelectAllocationKey( AllocationKeyInfo allocationKey )
        {
            // Only _tradeLogic receives the key; _tradeLogicOrders keeps its own allocation key.
            if (_tradeLogic == null)
                return;

            try
            {
                _tradeLogic.AllocationKey = allocationKey;
            }
            catch (ArgumentException ex)
            {
                // Same handling as in SelectAccount: a setter's ArgumentException is shown as an
                // error-style message and the key is not applied.
                ShellShowMessage( ex.Message, 304 );
            }
        }

        /// <summary>
        /// Checks the updated instrument in order to enable/disable UI elements.
        /// </summary>
        private void UpdateValueDateSelector()
        {
            // Stays false when there is no instrument; in that case the forward date is left as it
            // is and the selector is disabled.
            bool valueDateEnabled = false;

            if (_tradeLogic.Instrument != null)
            {
                // For an instrument that cannot trade as a forward, any forward date is cleared;
                // otherwise the selector is synced to the logic's current forward date type.
                valueDateEnabled = _tradeLogic.Instrument.IsTradableAs( InstrumentTypes.Forward );

                if (!valueDateEnabled)
                {
                    _tradeLogic.ForwardDate = ForwardDate.Empty;
                }
                else
                {
                    valueDateSelectorSimple.ForwardDateType = _tradeLogic.ForwardDate.Type;
                }
            }

            valueDateSelectorSimple.Enabled = valueDateEnabled;
        }

        /// <summary>
        /// Applies requested amounts to both logics and falls back to the instrument's default
        /// amount. _previousDefaultAmount is updated only after both calls, so both compare against
        /// the same earlier default.
        /// </summary>
        private void UpdateAmounts( double? amount, double? orderAmount )
        {
            if (_tradeLogic == null || _tradeLogic.Instrument == null)
                return;

            // The default amount is looked up once and shared by the spot and the order logic.
            double defaultAmount = Shell.Instruments.GetDefaultAmount( _tradeLogic.Instrument );
            UpdateAmount( amount, defaultAmount, _tradeLogic );

            if (_tradeLogicOrders != null)
            {
                UpdateAmount( orderAmount, defaultAmount, _tradeLogicOrders );
            }

            // Stored last, so the next call's UpdateAmount compares against the default from this
            // call.
            _previousDefaultAmount = defaultAmount;
        }

        private void UpdateAmount(double? amount, double defaultAmount, IForexTradeLogic tradeLogic)
        {
            // A requested amount is used only if it is positive and not above the logic's
            // MaxAmount. For example, with MaxAmount 1,000,000 a request of 2,000,000 falls
            // through, and so do null, 0 and negative values.
            if (amount != null && amount > 0 && amount <= tradeLogic.MaxAmount)
            {
                tradeLogic.Amount = (double)amount;
                return;
            }

            // Otherwise the current amount stays unless the default changed since the last call or
            // the amount is zero. Example: previous default 100,000, new default 100,000, current
            // 250,000 keeps 250,000; a new default of 50,000 replaces it with 50,000.
            if (_previousDefaultAmount != defaultAmount || tradeLogic.Amount == 0.0)
                tradeLogic.Amount = defaultAmount;
        }

        /// <summary>
        /// Updates the controls after the TradeLogic Order members change.
        /// Updates Amount, OrderPrice, OrderDistance, OrderType, PriceLevel2, BuySell,
        /// OrderDuration, ExpirationDate.
        /// In addition it updates supported OrderTypes for the currently selected instrument.
        /// </summary>
        private void UpdateControlsFromTradeLogic()
        {
            // An invalid amount in a logic object leaves the amount control's current value in
            // place.
            if (_tradeLogic.IsAmountValid)
            {
                amountSpot.Amount = _tradeLogic.Amount;
            }

            if (_tradeLogicOrders.IsAmountValid)
            {
                 amountOrder.Amount = _tradeLogicOrders.Amount;
            }

            // The order prices are copied before the controls are configured for the instrument
            // below.
            priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
            priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
            priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;

            if (_tradeLogicOrders.Instrument != null)
            {
                // The price controls are set up for the instrument's price data only when one
                // exists; otherwise they keep their earlier setup.
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPrice, _tradeLogicOrders.Instrument, false);
                UIHelper.SetupPriceUpDownData(priceUpDownOrderPriceDistance, _tradeLogicOrders.Instrument, false);
                UIHelper.SetupPriceUpDownData(priceUpDownTrailingStep, _tradeLogicOrders.Instrument, false);
                UIHelper.SetupPriceUpDownData(priceUpDownStopLimit, _tradeLogicOrders.Instrument, false);
            }

            // The maximum is raised first so that the value assigned next is not above the
            // control's maximum.
            if (priceUpDownStopLimit.Maximum < _tradeLogicOrders.PriceLevel2)
            {
                priceUpDownStopLimit.Maximum = _tradeLogicOrders.PriceLevel2;
            }

            // Price is assigned only when it differs from the control's value.
            if (priceUpDownStopLimit.Price != _tradeLogicOrders.PriceLevel2)
            {
                priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
            }

            buySellSelector.BuySell = _tradeLogicOrders.BuySell;

            // The supported order types are set before the selected type, so the selection is made
            // against the new list; both are set inside one BeginUpdate/EndUpdate pair.
            orderTypeSelector.BeginUpdate();
            orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
            orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
            orderTypeSelector.EndUpdate();

            TradeLogicHelper.PopulateOrderDurationSelector( orderDurationSelector, _tradeLogicOrders );
            // The max-slippage settings come from the spot logic, not from the order logic.
            maxSlippage.UseMaxSlippage = _tradeLogic.UseMaxSlippage;
            maxSlippage.SetFormatAndValue(_tradeLogic.MaxSlippageFormat, _tradeLogic.MaxSlippageValue);
        }

        private void UpdateAccountInstrumentPanelText()
        {
            // The title stays empty when there is no instrument.
            string title = "";

            if (_tradeLogic.Instrument != null)
            {
                switch (_tradeLogic.Instrument.Type)
                {
                    // Every instrument type except Forward takes the Spot branch and shows only
                    // its symbol.
                    default:
                    case InstrumentTypes.Spot:
                        title = _tradeLogic.Instrument.Symbol;
                        break;

                    case InstrumentTypes.Forward:
                        // A forward shows its symbol plus the value date, as a date only in
                        // exchange local time.
                        title = String.Format(ClientStation.Strings.TitleForwardDescription2, 
                            _tradeLogic.Instrument.Symbol,
                            Formatting.FormatDateTime( _tradeLogic.ValueDate, DateTimeFormatType.ExchangeLocalDateTime, DateTimeFormatFlags.ShowDateOnly ));
                        break;
                }
            }

            panelAccountInstrument.Text = title;
            UpdateCaption();
        }

        private void UpdateCaption()
        {
            // With no instrument the caption has no symbol and uses the spot extra title. For a
            // forward with symbol "EURUSD" the caption is "EURUSD - <display name> - <forward
            // extra title>".
            string symbol = _tradeLogic.Instrument != null ? _tradeLogic.Instrument.Symbol : "";
            string extra = _tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward ?
                ClientStation.Strings.ModuleExtraTitleForward :
                ClientStation.Strings.ModuleExtraTitleSpot;

            if (symbol.Length > 0)
                ShellSetCaption( symbol + " - " + ModuleItem.DisplayName + " - " + extra );
            else
                ShellSetCaption( ModuleItem.DisplayName + " - " + extra );
        }

        private void UpdateCursor()
        {
            // The checks run in order of priority. A pending trade on either logic shows the wait
            // cursor. A pending quote on the spot logic alone shows AppStarting. Otherwise the
            // default cursor is restored only if one of those two cursors is showing, so any other
            // cursor is left alone.
            if (_tradeLogic.IsTradePending || _tradeLogicOrders.IsTradePending)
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
        }

        private void UpdatePriceButtonText()
        {
            // Without a trade logic both price controls are reset.
            if(_tradeLogic != null)
            {
                // The bid control is the sell side and the ask control the buy side. Each gets its
                // side's quick-trade and direct-trade availability, its slippage price, and
                // whether an advanced order price applies to that side's current quick trade.
                UIHelper.UpdatePriceControlTexts(priceBid, true, BuySellType.Sell, _tradeLogic.CanQuickTrade(BuySellType.Sell), _tradeLogic.SupportsDirectTrade(BuySellType.Sell), _tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeSellPrice, _tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)), _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage, false, false);
                UIHelper.UpdatePriceControlTexts(priceAsk, true, BuySellType.Buy, _tradeLogic.CanQuickTrade(BuySellType.Buy), _tradeLogic.SupportsDirectTrade(BuySellType.Buy), _tradeLogic.UseMaxSlippage, _tradeLogic.MaxSlippageAdvancedTradeBuyPrice, _tradeLogic.Instrument, _tradeLogic.GetHasAdvancedOrderPrice(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)), _tradeLogic.CanEnableQuickTrade || _tradeLogic.CanCancelEnableQuickTrade, _tradeLogic.EnableMaxSlippage, false, false);
            }
            else
            {
                UIHelper.ResetPriceControlTexts(priceBid);
                UIHelper.ResetPriceControlTexts(priceAsk);
            }
        }

        private void UpdatePriceButtonTooltips()
        {
            // Tooltips are built only when trade data is valid; otherwise all six are cleared.
            if (_tradeLogic != null && _tradeLogic.IsTradeDataValid)
            {
                // Advanced order parameters are passed only when a direct trade is not possible on
                // that side; with a direct trade the argument is null.
                priceAsk.PriceButtonTooltip = UIHelper.QuickTradeButtonToolTip(BuySellType.Buy, _tradeLogic.CanQuickTrade(BuySellType.Buy), _tradeLogic.Instrument, _tradeLogic.CanDirectTrade(BuySellType.Buy) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Buy)), false, false, double.NaN, false);
                priceBid.PriceButtonTooltip = UIHelper.QuickTradeButtonToolTip(BuySellType.Sell, _tradeLogic.CanQuickTrade(BuySellType.Sell), _tradeLogic.Instrument, _tradeLogic.CanDirectTrade(BuySellType.Sell) ? null : _tradeLogic.GetAdvancedOrderTradeOrderParameters(_tradeLogic.CurrentQuickTrade(BuySellType.Sell)), false, false, double.NaN, false);

                OrderParameters tp;
                // Each of the four advanced-trade buttons gets a tooltip with its own order
                // duration and expiry; tp is reused for each lookup.
                tp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinBid);
                ModuleSetToolTip(buttonJoinBid, string.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.TooltipJoinBidButtonDuration1, StringHelper.GetString(tp.OrderDuration.Duration, tp.OrderDuration.ExpiryDate, true)));

                tp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.JoinOffer);
                ModuleSetToolTip(buttonJoinOffer, string.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.TooltipJoinOfferButtonDuration1, StringHelper.GetString(tp.OrderDuration.Duration, tp.OrderDuration.ExpiryDate, true)));

                tp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.SellBid);
                ModuleSetToolTip(buttonSellBid, string.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.TooltipSellBidButtonDuration1, StringHelper.GetString(tp.OrderDuration.Duration, tp.OrderDuration.ExpiryDate, true)));

                tp = _tradeLogic.GetAdvancedOrderTradeOrderParameters(AdvancedTradeType.BuyOffer);
                ModuleSetToolTip(buttonBuyOffer, string.Format(System.Globalization.CultureInfo.CurrentCulture, ClientStation.Strings.TooltipBuyOfferButtonDuration1, StringHelper.GetString(tp.OrderDuration.Duration, tp.OrderDuration.ExpiryDate, true)));
            }
            else
            {
                priceAsk.PriceButtonTooltip = "";
                priceBid.PriceButtonTooltip = "";
                ModuleSetToolTip(buttonJoinBid, "");
                ModuleSetToolTip(buttonJoinOffer, "");
                ModuleSetToolTip(buttonSellBid, "");
                ModuleSetToolTip(buttonBuyOffer, "");
            }
        }

        /// <summary>
        /// Takes a TradeLogicMessageEventArgs, checks its MessageType and shows
        /// a message via ShellShowMessage.
        /// </summary>
        /// <param name="e"></param>
        private void ShowUserMessage(MessageEventArgs e)
        {
            // Stays -1 for any MessageType other than Info, Warning or Error, and is passed on
            // unchanged.
            int mbImage = -1;

            switch (e.MessageType)
            {
                case MessageType.Info:
                    mbImage = 306;
                    break;
                case MessageType.Warning:
                    mbImage = 305;
                    break;
                case MessageType.Error:
                    mbImage = 304;
                    break;
            }

            ShellShowMessage(e.Text, mbImage);
        }

        private void UpdateOrderPriceControls()
        {
            // Trailing-stop types enable the distance and step fields; a market order disables the
            // order price.
            bool isTrailingStopOrderType =
                TradeHelper.IsTrailingStopOrder( _tradeLogicOrders.OrderType );

            priceUpDownOrderPriceDistance.Enabled = isTrailingStopOrderType;
            priceUpDownTrailingStep.Enabled = isTrailingStopOrderType;         // do no update visibility of trailing step here
            priceUpDownOrderPrice.Enabled = _tradeLogicOrders.OrderType != OrderType.Market;

            // In absolute trailing mode the order price shows as a text box instead of the up-down
            // control.
            bool orderPriceVisible = isTrailingStopOrderType &&
                _tradeLogicOrders.TrailingStopMode == TrailingStopMode.Absolute;

            bool isStopLimitOrder = _tradeLogicOrders.OrderType == OrderType.StopLimit;
            bool stopLimitSupported = _tradeLogicOrders.IsSupportedOrderType(OrderType.StopLimit);

            textBoxOrderPrice.Visible = orderPriceVisible;
            priceUpDownOrderPrice.Visible = !orderPriceVisible;


            // The variable is reused: in distance trailing mode the distance shows as a text box
            // instead of its up-down control.
            orderPriceVisible = isTrailingStopOrderType &&
                _tradeLogicOrders.TrailingStopMode == TrailingStopMode.Distance;

            textBoxOrderPriceDistance.Visible = orderPriceVisible;
            priceUpDownOrderPriceDistance.Visible = !orderPriceVisible;
            labelOrderPriceDistance.Visible = true;

            // The stop-limit text box is always hidden here.
            textBoxStopLimit.Visible = false;

            // A supported stop-limit order overrides the distance visibility set above and shows
            // only the stop-limit field. Any other case, including a stop-limit type the logic
            // does not support, hides the stop-limit field.
            if (stopLimitSupported && isStopLimitOrder)
            {
                textBoxOrderPriceDistance.Visible = false;
                priceUpDownOrderPriceDistance.Visible = false;
                labelOrderPriceDistance.Visible = false;

                priceUpDownStopLimit.Visible = true;
                labelStopLimit.Visible = true;
            }
            else
            {
                priceUpDownStopLimit.Visible = false;
                labelStopLimit.Visible = false;
            }


            // The indicator is Pressed when the trailing-stop mode is None and Normal otherwise;
            // it is enabled only for trailing-stop orders.
            linkIndicatorOrderPrices.State = _tradeLogicOrders.TrailingStopMode == TrailingStopMode.None ? 
                Dalneza.FrontEnd.ClientStation.Controls.LinkIndicatorState.Pressed : 
                Dalneza.FrontEnd.ClientStation.Controls.LinkIndicatorState.Normal;
            linkIndicatorOrderPrices.Enabled = isTrailingStopOrderType;
        }

        private void UpdateSpreadUI()
        {
            spreadLabel1.UpdateUI( priceBid, priceAsk );
        }

        private void UpdateSpreadData()
        {
            // Without a trade logic the spread data is updated with a null instrument.
            InstrumentData instrument = _tradeLogic != null ? _tradeLogic.Instrument : null;
            spreadLabel1.UpdateData( priceBid, priceAsk, instrument );
        }

        private void UpdateMarketDepthColumns()
        {
            // The depth columns switch between the DMA and non-DMA sets depending on the order
            // logic's price source.
            marketDepth.Columns = _tradeLogicOrders.IsDmaPrice ? OrderColumns.AllDma : OrderColumns.AllExceptDma;
        }
        #endregion

        #region TradeLogic Event Handlers
        private void TradeLogic_TradeDataUpdated( object sender, EventArgs e )
        {
            // The summary is cleared only when both sides are invalid; a single valid side is
            // enough to fill it.
            if ( !_tradeLogic.GetTradeDataValid( MarketSide.Bid ) && !_tradeLogic.GetTradeDataValid( MarketSide.Ask ) )
            {
                textBoxSpotCost.Text = "";
                UIHelper.SetExchangeLocalDateTimeTextAndTooltip( textBoxValueDate, DateTime.MinValue, DateTimeFormatType.ExchangeLocalDateTime, ModuleToolTip );
                panelTradeSummary.Text = "";
                ModuleSetToolTip( this.valueDateSelectorSimple, "" );
            }
            else
            {
                UIHelper.SetExchangeLocalDateTimeTextAndTooltip( textBoxValueDate, _tradeLogic.SpotValueDate, DateTimeFormatType.ExchangeLocalDateTime, ModuleToolTip );

                bool forwardInstrument = _tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward;

                // Compute summary panel text (left button)
                bool costAvailable = _tradeLogic.Cost > 0.0;

                // Cost is shown only when it is strictly positive; zero or negative cost hides
                // both the label and the box.
                textBoxSpotCost.Visible = costAvailable;
                labelSpotCost.Visible = costAvailable;

                string summaryTradePanelText;

                if (costAvailable)
                {
                    // Fills the cost box and returns the same text for the summary, using the
                    // better of the bid and ask dealer price types.
                    string computedCost = TradeLogicHelper.PopulateEstimatedCost(textBoxSpotCost, null, _tradeLogic, _tradeLogic.Cost,
                        TradeHelper.GetBestPriceType(_tradeLogic.DealerBidPriceType, _tradeLogic.DealerAskPriceType));

                    string format = forwardInstrument ? Strings.SummaryValueDateAndCostForward2 : Strings.SummaryValueDateAndCost2;

                    // The summary reads textBoxValueDate.Text, so the value date must be set above
                    // before this runs.
                    summaryTradePanelText = string.Format(System.Globalization.CultureInfo.CurrentCulture, format,
                                                            textBoxValueDate.Text,
                                                            computedCost );
                }
                else
                {
                    textBoxSpotCost.Text = "";

                    string format = forwardInstrument ? Strings.SummaryValueDateForward1 : Strings.SummaryValueDate1;

                    summaryTradePanelText = string.Format(System.Globalization.CultureInfo.CurrentCulture, format, textBoxValueDate.Text );
                }

                panelTradeSummary.Text = summaryTradePanelText;
                ModuleSetToolTip( this.valueDateSelectorSimple, this.valueDateSelectorSimple.Tooltip );
            }

            // Spot and swap prices are shown only for forwards; any other instrument clears all
            // four boxes.
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.Type == InstrumentTypes.Forward)
            {
                var spot = Shell.Instruments.GetInstrument( _tradeLogic.Instrument, InstrumentTypes.Spot, InstrumentOptions.None ); 
                // The spot instrument is only needed to provide the correct price decimals for the spot prices below.

                UIHelper.UpdateTextBox( textBoxSpotBid, Formatting.FormatMarketPrice( _tradeLogic.SpotBid, spot ), _tradeLogic.DealerBidPriceType, HorizontalAlignment.Right );
                // Spot prices use the spot instrument's formatting, while swap prices use the
                // forward instrument's own formatting.
                UIHelper.UpdateTextBox( textBoxSpotAsk, Formatting.FormatMarketPrice( _tradeLogic.SpotAsk, spot ), _tradeLogic.DealerAskPriceType, HorizontalAlignment.Right );
                UIHelper.UpdateTextBox( textBoxSwapBid, Formatting.FormatMarketPrice( _tradeLogic.SwapBid, _tradeLogic.Instrument ), _tradeLogic.DealerBidPriceType, HorizontalAlignment.Right );
                UIHelper.UpdateTextBox( textBoxSwapAsk, Formatting.FormatMarketPrice( _tradeLogic.SwapAsk, _tradeLogic.Instrument ), _tradeLogic.DealerAskPriceType, HorizontalAlignment.Right );
            }
            else
            {
                textBoxSpotBid.Text = "";
                textBoxSpotAsk.Text = "";
                textBoxSwapBid.Text = "";
                textBoxSwapAsk.Text = "";
            }


            // The price controls are updated even when trade data is invalid, with the format
            // flags derived from the current instrument.
            PriceFormatFlags formatFlags = PriceAid.GetFormatFlagsFromInstrumentData( _tradeLogic.Instrument );

            UIHelper.UpdatePriceControlData( priceBid, MarketSide.Bid, _tradeLogic.GetDealerBid(), _tradeLogic.BidPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, formatFlags, TradingState.Normal, 0.0, _tradeLogic.Instrument != null, 0 );
            UIHelper.UpdatePriceControlData( priceAsk, MarketSide.Ask, _tradeLogic.GetDealerAsk(), _tradeLogic.AskPriceMovement, _tradeLogic.PriceAttributes, _tradeLogic.Instrument, formatFlags, TradingState.Normal, 0.0, _tradeLogic.Instrument != null, 0 );

            // The slippage display is based on the dealer bid price; its last argument is true
            // only when both Market and Limit orders are supported.
            maxSlippage.SetDisplayValues( _tradeLogic.Instrument, _tradeLogic.DealerBidPrice, _tradeLogic.IsSupportedOrderType( OrderType.Market ) && _tradeLogic.IsSupportedOrderType( OrderType.Limit ) );
            // Button texts and tooltips are refreshed after the price data, because they read the
            // updated trade state.
            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();

            UpdateSpreadUI();
            UpdateSpreadData();

            UpdateCaption();
            UpdatePreferredSize();
        }

        /// <summary>
        /// Refreshes the cursor, the enablement of the quote and quick-trade controls, and the
        /// visibility of the price and advanced-trade buttons whenever the trade state changes.
        /// </summary>
        private void TradeLogic_TradeStateUpdated( object sender, EventArgs e )
        {
            UpdateCursor();

            UIHelper.UpdatePriceControlsQuoteEnable( priceBid, _tradeLogic.CanRequestQuote, _tradeLogic.CanCancelQuoteRequest, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade );
            UIHelper.UpdatePriceControlsQuoteEnable( priceAsk, _tradeLogic.CanRequestQuote, _tradeLogic.CanCancelQuoteRequest, _tradeLogic.CanEnableQuickTrade, _tradeLogic.CanCancelEnableQuickTrade );
            // A price button is visible only while a quick trade is possible on its side.
            priceBid.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Sell);
            priceAsk.PriceButtonVisible = _tradeLogic.CanQuickTrade(BuySellType.Buy);

            // Each advanced-trade button is enabled directly from the logic's check for its trade
            // type.
            buttonJoinBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinBid);
            buttonSellBid.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.SellBid);
            buttonJoinOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
            buttonBuyOffer.Enabled = _tradeLogic.CanAdvancedOrderTrade(AdvancedTradeType.BuyOffer);

            UpdatePriceButtonText();
            UpdatePriceButtonTooltips();
            UpdateAllocationPreviewMenu();

            // Disable whole module when trading not allowed in TradeLogic
            Enabled = IsTradeLogicPropertyChangeAllowed;
        }

        /// <summary>
        /// Rebuilds the preview items only when the buy/sell combination changes.
        /// </summary>
        private void UpdateAllocationPreviewMenu()
        {
            bool canQuickTradeBuy = _tradeLogic.CanQuickTrade( BuySellType.Buy );
            bool canAdvOrderBuy = _tradeLogic.CanAdvancedOrderTrade( AdvancedTradeType.BuyOffer ) || _tradeLogic.CanAdvancedOrderTrade( AdvancedTradeType.JoinBid );

            bool canQuickTradeSell = _tradeLogic.CanQuickTrade( BuySellType.Sell );
            bool canAdvOrderSell = _tradeLogic.CanAdvancedOrderTrade( AdvancedTradeType.SellBid ) || _tradeLogic.CanAdvancedOrderTrade( AdvancedTradeType.JoinOffer );

            // Bit 1 stands for buy and bit 2 for sell. For example, buy possible and sell not
            // gives 1, and both possible gives 3.
            byte buyFlag = (canQuickTradeBuy || canAdvOrderBuy) ? (byte)1 : (byte)0;
            byte sellFlag = (canQuickTradeSell || canAdvOrderSell) ? (byte)2 : (byte)0;

            if (this._allocationPreviewFlags != (buyFlag | sellFlag))
            {
                allocationKeySelector.SetPreviewButtonEnableState( canQuickTradeBuy || canQuickTradeSell || canAdvOrderBuy || canAdvOrderSell );
                allocationKeySelector.ClearPreviewItems();
                this._allocationPreviewFlags = (byte)(buyFlag | sellFlag);
                // buyFlag is 0 when buying is not possible, so the test is true only when the buy
                // bit was just set; the sell test works the same way.
                if ((this._allocationPreviewFlags & buyFlag) != 0)
                    allocationKeySelector.AddPreviewItem( 1, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy );
                if ((this._allocationPreviewFlags & sellFlag) != 0)
                    allocationKeySelector.AddPreviewItem( 2, ClientStation.Strings.AllocationKeySelectorPreviewItemSell );
            }

            // The orders selector's preview button is updated on every call, regardless of the
            // flags.
            allocationKeySelectorOrders.SetPreviewButtonEnableState( _tradeLogicOrders.CanPlaceOrder );
        }

        private void UpdateAddRelatedOrder()
        {
            // The related-orders default comes from the instrument's price distance data, unless
            // the user has already set it.
            if (_moduleProperties.Instrument != null && !_moduleProperties.ShowAddRelatedOrdersSetByUser && Shell.Instruments != null)
            {
                var priceDistanceData = Shell.Instruments.GetPriceDistanceData( _moduleProperties.Instrument );
                if (priceDistanceData != null)
                    _moduleProperties.ShowAddRelatedOrders = priceDistanceData.PrefillRelatedOrdersForTrades;
            }


            // The handler is detached while Checked is set, so the programmatic change does not
            // run it, and is reattached afterwards.
            checkBoxAddRelatedOrders.CheckedChanged -= checkBoxAddRelatedOrders_CheckedChanged;
            checkBoxAddRelatedOrders.Checked = EnableAddRelatedOrders && _moduleProperties.ShowAddRelatedOrders;
            checkBoxAddRelatedOrders.CheckedChanged += checkBoxAddRelatedOrders_CheckedChanged;
            // The checkbox is enabled whenever related orders are allowed, even when it is
            // unchecked.
            checkBoxAddRelatedOrders.Enabled = EnableAddRelatedOrders;
        }
        #endregion
    }
}
