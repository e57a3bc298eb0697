/*
 * Event handlers for the Forex advanced trade module pass control events (price clicks, trade
 * buttons, selectors, amount and price inputs, drag and drop, context menu items, panel collapse
 * and visibility) on to two logic objects, _tradeLogic for immediate trades and _tradeLogicOrders
 * for orders. Most input handlers follow one pattern: the control's value is assigned to the
 * logic, and if an ArgumentException is thrown the message is shown and the logic's current value
 * is written back to the control, so the two stay in agreement. Panel changes go through ShowPanel
 * or panel_CollapsedChanged, then HandlePanelSuspendResume, which suspends or resumes the order
 * logic and the trade feed, and then UpdatePreferredSize. UpdatePreferredSize recomputes the
 * trading and orders panel heights and then asks GetPanelMinWidth for the width. Panel visibility
 * is stored in _moduleProperties, and the size code reads it there rather than from the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;


namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The Forex Advanced Trade Ticket module class
    /// </summary>
    public partial class ForexAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// A click on the price display is ignored unless an instrument is set and valid. Only then
        /// is the shell asked to make sure trading is enabled.
        /// </summary>
        void Price_PriceControlClicked(object sender, EventArgs e)
        {
            if (_tradeLogic.Instrument != null  &&  _tradeLogic.Instrument.IsValid)
                UIHelper.EnsureTradingEnabled(Shell);
        }


        /// <summary>
        /// Clicking the bid price sells and clicking the ask price buys. The shell message is
        /// hidden before each request, so a message from an earlier failed input is not left beside
        /// the new request.
        /// </summary>
        void priceBid_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestQuickTrade(BuySellType.Sell);
        }

        void priceAsk_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestQuickTrade(BuySellType.Buy);
        }

        /// <summary>
        /// Each of the four advanced trade buttons sends its own AdvancedTradeType to the same
        /// request method. The message is cleared first, as with the quick trade buttons.
        /// </summary>
        void buttonSellBid_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.SellBid);
        }

        void buttonJoinOffer_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
        }

        void buttonBuyOffer_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.BuyOffer);
        }

        void buttonJoinBid_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinBid);
        }

        /// <summary>
        /// The effect is reset to None first, so data with no CashCFD instrument shows the no-drop
        /// cursor. Copy is set only when UIHelper finds such an instrument.
        /// </summary>
        void ForexAdvancedTrade_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            if (UIHelper.HasInstruments(e.Data, InstrumentTypes.CashCFD))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// WinForms raises DragDrop only when DragEnter left an effect other than None. Dropped
        /// data therefore already holds a matching instrument, and selection shares its path with
        /// clipboard paste.
        /// </summary>
        void ForexAdvancedTrade_DragDrop(object sender, DragEventArgs e)
        {
            SelectInstrumentFromDataObject(e.Data);
        }

        /// <summary>
        /// If the order logic rejects the side, the selector is set back to the side the logic
        /// still holds.
        /// </summary>
        void buySellSelector_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                _tradeLogicOrders.BuySell = buySellSelector.BuySell;
            }
            catch(ArgumentException exc)
            {
                // Note that this will destroy the data the user has just typed in the field!
                ShellShowMessage(exc.Message);
                buySellSelector.BuySell = _tradeLogicOrders.BuySell;
            }
        }

        /// <summary>
        /// On rejection both the list of supported types and the selected type are restored from
        /// the logic, grouped between BeginUpdate and EndUpdate. The list is restored first, so the
        /// selected type is one the selector offers. e.UserInteraction is passed on so the logic
        /// can tell user changes from programmatic ones.
        /// </summary>
        void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            try
            {
                _tradeLogicOrders.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
            }
            catch (ArgumentException exc)
            {
                ShellShowMessage(exc.Message);
                orderTypeSelector.BeginUpdate();
                orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                orderTypeSelector.EndUpdate();
            }
        }

        /// <summary>
        /// The duration is built from three selector values: type, date and period. The module
        /// properties are saved only after the logic accepts it, so a rejected duration is never
        /// stored. On failure the selector is rebuilt from the logic's state.
        /// </summary>
        void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            try
            {
                _tradeLogicOrders.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, 
                    orderDurationSelector.Date, 
                    orderDurationSelector.DurationPeriod), e.UserInteraction);
                _moduleProperties.OrderDuration = orderDurationSelector.Duration;
                _moduleProperties.OrderExpiryDate = orderDurationSelector.Date;
                _moduleProperties.OrderDurationPeriod = orderDurationSelector.DurationPeriod;
            }
            catch (ArgumentException exc)
            {
                ShellShowMessage(exc.Message);
                TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
            }
        }

        /// <summary>
        /// Amount events can come in while no order logic exists. They are then ignored. On
        /// rejection the control is reset before the message is shown.
        /// </summary>
        void amountOrder_AmountSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.Amount = amountOrder.Amount;
                }
                catch (ArgumentException exc)
                {
                    amountOrder.Amount = _tradeLogicOrders.Amount;
                    ShellShowMessage(exc.Message);
                }
            }
        }

        /// <summary>
        /// Same rollback pattern for the spot amount, applied to _tradeLogic rather than the order
        /// logic.
        /// </summary>
        void amountSpot_AmountSelected(object sender, EventArgs e)
        {
            if (_tradeLogic != null)
            {
                try
                {
                    _tradeLogic.Amount = amountSpot.Amount;
                }
                catch (ArgumentException exc)
                {
                    amountSpot.Amount = _tradeLogic.Amount;
                    ShellShowMessage(exc.Message);
                }
            }
        }

        /// <summary>
        /// The limit or stop price typed for an order goes to OrderPrice, and is rolled back to the
        /// logic's value on rejection.
        /// </summary>
        void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.OrderPrice = priceUpDownOrderPrice.Price;
                }
                catch (ArgumentException exc)
                {
                    priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
                    ShellShowMessage(exc.Message);
                }
            }
        }

        /// <summary>
        /// The second price level of a stop-limit order is kept in PriceLevel2. This handler alone
        /// passes an extra argument to ShellShowMessage.
        /// </summary>
        void priceUpDownStopLimit_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.PriceLevel2 = priceUpDownStopLimit.Price;
                }
                catch (ArgumentException exc)
                {
                    priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
                    ShellShowMessage(exc.Message, 304);
                }
            }
        }

        /// <summary>
        /// The trailing stop distance is set separately from the step below. Each is rolled back on
        /// its own if rejected.
        /// </summary>
        void priceUpDownOrderPriceDistance_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.TrailingStopPriceDistance = priceUpDownOrderPriceDistance.Price;
                }
                catch (ArgumentException exc)
                {
                    priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
                    ShellShowMessage(exc.Message);
                }
            }
        }

        /// <summary>
        /// The trailing step goes to TrailingStopPriceChangeThreshold, with the usual rollback on
        /// rejection.
        /// </summary>
        void priceUpDownTrailingStep_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.TrailingStopPriceChangeThreshold = priceUpDownTrailingStep.Price;
                }
                catch (ArgumentException exc)
                {
                    priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
                    ShellShowMessage(exc.Message);
                }
            }
        }

        /// <summary>
        /// Each click moves the trailing stop mode one step: Off to FirstPriceOfStop, then
        /// ExecutionReport, then back to Off. Any other value also goes to Off. The price controls
        /// are refreshed afterwards so they match the new mode.
        /// </summary>
        void linkIndicatorOrderPrices_Click(object sender, EventArgs e)
        {
            TrailingStopMode mode = _tradeLogicOrders.TrailingStopMode;
            if (mode == TrailingStopMode.Off)
                mode = TrailingStopMode.FirstPriceOfStop;
            else if (mode == TrailingStopMode.FirstPriceOfStop)
                mode = TrailingStopMode.ExecutionReport;
            else
                mode = TrailingStopMode.Off;

            _tradeLogicOrders.TrailingStopMode = mode;

            UpdateOrderPriceControls();
        }

        /// <summary>
        /// Clears the message, then asks the order logic to place the order with the values already
        /// pushed into it by the input handlers.
        /// </summary>
        void buttonPlaceOrder_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            _tradeLogicOrders.RequestPlaceOrder();
        }

        /// <summary>
        /// Enabling the order is skipped when no order logic exists.
        /// </summary>
        void buttonEnable_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if (_tradeLogicOrders != null)
                _tradeLogicOrders.EnableOrder();
        }

        /// <summary>
        /// Returns the module's minimum width. This is the largest MinimumWidth among the panels
        /// counted as showing, raised if needed so the allocation key selectors fit.
        /// </summary>
        int GetPanelMinWidth()
        {
            var panels = new[]
                            {
                                    panelAccountInstrument,
                                    panelTrading,
                                    panelTradeSummary,
                                    panelMarketDepth,
                                    panelOrders,
                                    panelInformation,
                                    panelForwardInfo,
                                    panelAddRelatedOrders,
                            };

            int newMinWidth = 0;
            foreach (MinSizePanel panel in panels)
            {
                // For six of the panels, visibility comes from the module properties. The
                // account/instrument panel and the trade summary panel keep the default true.
                bool nowVisible = true;
                if (panel == panelTrading)
                    nowVisible = _moduleProperties.PanelTradingVisible;
                else if (panel == panelMarketDepth)
                    nowVisible = _moduleProperties.PanelMarketDepthVisible;
                else if (panel == panelOrders)
                    nowVisible = _moduleProperties.PanelOrdersVisible;
                else if (panel == panelInformation)
                    nowVisible = _moduleProperties.PanelInformationVisible;
                else if (panel == panelForwardInfo)
                    nowVisible = _moduleProperties.PanelForwardInfoVisible;
                else if (panel == panelAddRelatedOrders)
                    nowVisible = _moduleProperties.PanelAddRelatedOrdersVisible;

                // A collapsed panel does not count, except the market depth panel, which counts
                // whenever it is visible even if collapsed.
                if (nowVisible && panel != panelMarketDepth)
                    if (panel is CollapsiblePanelBase collapsiblePanel)
                        nowVisible = !collapsiblePanel.Collapsed;
                
                if (nowVisible)
                    newMinWidth = Math.Max(newMinWidth, panel.MinimumWidth);
            }

            // The width needed for an allocation selector is its right edge plus a 24 pixel
            // margin. For example, X = 100 and a minimum width of 150 require 274. The orders
            // selector counts only while the orders panel is visible and not collapsed.
            if (AllocationPanelVisible)
            {
                int wantedWidth;
                if (_moduleProperties.PanelTradingVisible)
                {
                    wantedWidth = allocationKeySelector.Location.X + allocationKeySelector.MinimumSize.Width;
                    wantedWidth += 24;
                    newMinWidth = Math.Max(newMinWidth, wantedWidth);
                }
                if (_moduleProperties.PanelOrdersVisible && !_moduleProperties.PanelOrdersCollapsed)
                {
                    wantedWidth = allocationKeySelectorOrders.Location.X + allocationKeySelectorOrders.MinimumSize.Width;
                    wantedWidth += 24;
                    newMinWidth = Math.Max(newMinWidth, wantedWidth);
                }
            }

            return newMinWidth;
        }

        /// <summary>
        /// A null panel is ignored. Only the orders and information panels have side effects here.
        /// </summary>
        void HandlePanelSuspendResume(Panel panel, bool visible)
        {
            if (panel == null)
                return;

            var collapsed = panel is CollapsiblePanelBase collapsiblePanel && collapsiblePanel.Collapsed;
            // While market depth is visible the order logic is always resumed. Otherwise it runs
            // only when the orders panel is visible and expanded. For example, a collapsed orders
            // panel with market depth hidden suspends it.
            if (panel == panelOrders  &&  _tradeLogicOrders != null)
            {
                if (!_moduleProperties.PanelMarketDepthVisible)
                {
                    if (visible && !collapsed)
                        _tradeLogicOrders.Resume();
                    else
                        _tradeLogicOrders.Suspend();
                }
                else
                    _tradeLogicOrders.Resume();
            }

            // The trade feed stays on if either the information panel is visible and expanded or
            // market depth is visible.
            if (panel == panelInformation  &&  _tradeLogic != null)
                _tradeLogic.EnableTradeFeed = ((visible && !collapsed) || _moduleProperties.PanelMarketDepthVisible);
        }

        /// <summary>
        /// Runs when any collapsible panel is collapsed or expanded. Debug.Assert checks the sender
        /// type only in debug builds.
        /// </summary>
        void panel_CollapsedChanged(object sender, EventArgs e)
        {
            Debug.Assert(sender is CollapsiblePanelBase);

            var panel = sender as CollapsiblePanelBase;
            HandlePanelSuspendResume(panel, !panel.Collapsed);

            // Collapsing the trade summary shrinks the trading panel by the summary's
            // ExpandHeight, and expanding grows it by the same amount. This keeps the outer height
            // in step before UpdatePreferredSize sums the panels.
            if (sender == panelTradeSummary)
            {
                if (panelTradeSummary.Collapsed)
                    panelTrading.Height -= panelTradeSummary.ExpandHeight;
                else
                    panelTrading.Height += panelTradeSummary.ExpandHeight;
            }

            // The collapsed state is saved only for these five panels. GetPanelMinWidth reads
            // PanelOrdersCollapsed for the allocation width.
            if (sender == panelAccountInstrument)
                _moduleProperties.PanelAccountCollapsed = panelAccountInstrument.Collapsed;
            else if (sender == panelTradeSummary)
                _moduleProperties.PanelTradeSummaryCollapsed = panelTradeSummary.Collapsed;
            else if (sender == panelOrders)
                _moduleProperties.PanelOrdersCollapsed = panelOrders.Collapsed;
            else if (sender == panelInformation)
                _moduleProperties.PanelInformationCollapsed = panelInformation.Collapsed;
            else if (sender == panelMarketDepth)
                _moduleProperties.PanelMarketDepthCollapsed = panelMarketDepth.Collapsed;

            UpdatePreferredSize();
            UpdatePanelUIState();
        }

        /// <summary>
        /// The module properties are updated first, even when nothing else changes, because the
        /// sizing methods read visibility from them.
        /// </summary>
        void ShowPanel(Panel panel, bool visible)
        {
            if (panel == panelTrading)
                _moduleProperties.PanelTradingVisible = visible;
            else if (panel == panelOrders)
                _moduleProperties.PanelOrdersVisible = visible;
            else if (panel == panelInformation)
                _moduleProperties.PanelInformationVisible = visible;
            else if (panel == panelForwardInfo)
                _moduleProperties.PanelForwardInfoVisible = visible;
            else if (panel == panelAddRelatedOrders)
                _moduleProperties.PanelAddRelatedOrdersVisible = visible;
            else if (panel == panelMarketDepth)
                _moduleProperties.PanelMarketDepthVisible = visible;
            else if (panel == panelAllocationKey)
                _moduleProperties.PanelAllocationKeyVisible = visible;
            else if (panel == panelOrderAllocationKey)
                _moduleProperties.PanelOrderAllocationKeyVisible = visible;

            // Returns early only when the panel already has the requested state and the module
            // itself is visible. While the module is hidden, WinForms reports child controls as
            // not visible, so the comparison cannot be relied on, and the update goes ahead.
            if (panel.Visible == visible && Visible)
                return;

            panel.Visible = visible;
            HandlePanelSuspendResume(panel, visible); 
            UpdatePreferredSize();
        }

        /// <summary>
        /// Does nothing while _freezeUIFrame is set. The height is the account panel plus each
        /// panel that the properties mark visible.
        /// </summary>
        void UpdatePreferredSize()
        {
            if (_freezeUIFrame)
                return;

            int newHeight = panelAccountInstrument.Height;

            // The trading and orders heights are recomputed before being read below. Forward info
            // and related order panels are not added here, because their heights are already
            // inside panelTrading.
            UpdatePanelTrading();
            UpdatePanelOrders();

            if (_moduleProperties.PanelTradingVisible)
                newHeight += panelTrading.Height;

            if (_moduleProperties.PanelMarketDepthVisible)
                newHeight += panelMarketDepth.Height;

            if (_moduleProperties.PanelOrdersVisible)
                newHeight += panelOrders.Height;

            if (_moduleProperties.PanelInformationVisible)
                newHeight += panelInformation.Height;

            // For example, an account panel of 40, a trading panel of 300 and an orders panel of
            // 120, with the other panels hidden, give a height of 460.
            int newWidth = GetPanelMinWidth();

            ModulePreferredSize = new ModuleSize(newWidth, newHeight);
        }

        /// <summary>
        /// A collapsed orders panel keeps its height. An expanded one becomes the controls height
        /// plus its MinimumHeight, plus the allocation panel height when that is shown.
        /// </summary>
        void UpdatePanelOrders()
        {
            if (!panelOrders.Collapsed)
            {
                int h = panelOrderControls.Height + panelOrders.MinimumHeight;
                if (AllocationPanelVisible)
                    h += panelOrderAllocationKey.Height;
                panelOrders.Height = h;
            }
        }

        /// <summary>
        /// Sizes the trading area from the instrument and slippage support.
        /// </summary>
        void UpdatePanelTrading()
        {
            // cashTrade is true only for an Equity instrument. The join buttons and trade buttons
            // are then hidden.
            bool cashTrade = _tradeLogic != null  &&  _tradeLogic.Instrument != null  &&  _tradeLogic.Instrument.Type == InstrumentTypes.Equity;
            bool supportsMaxSlippage = _tradeLogic != null && _tradeLogic.SupportsMaxSlippage;
            panelMaxSlippage.Visible = supportsMaxSlippage;
            panelPriceButtonsBackground.Visible = supportsMaxSlippage;
            panelMaxSlippage.Enabled = supportsMaxSlippage && _tradeLogic.EnableMaxSlippage;

            panelJoinButtons.Visible = !cashTrade;
            // The trade buttons are also hidden when max slippage is supported.
            panelTradeButtons.Visible = !cashTrade && !supportsMaxSlippage;
            int newHeightPriceAndButtons = panelPriceButtons.Height;
            if (supportsMaxSlippage)
            {
                // The slippage panel's height is the bottom edge of the maxSlippage control plus a
                // 6 pixel margin.
                panelMaxSlippage.Height = maxSlippage.Top + maxSlippage.Height + 6;
                newHeightPriceAndButtons += panelMaxSlippage.Height;
            }
            // For example, price buttons of 50, no slippage support, not an equity, join buttons
            // of 30 and trade buttons of 30 give 110.
            if (!cashTrade)
                newHeightPriceAndButtons += panelJoinButtons.Height;
            if (!cashTrade && !supportsMaxSlippage)
                newHeightPriceAndButtons += panelTradeButtons.Height;
            panelPriceAndButtons.Height = newHeightPriceAndButtons;
            panelPriceAndButtonsOuter.Height = newHeightPriceAndButtons;

            // The advanced controls panel gets the price and buttons height plus the value date.
            // The trading panel adds the trade summary and any optional panels on top of that. The
            // allocation panel height is added to both.
            int newHeight = panelPriceAndButtons.Height + panelValueDate.Height;
            int panelHeight = newHeight;
            panelHeight += panelTradeSummary.Height;
            if (_moduleProperties.PanelAddRelatedOrdersVisible)
                panelHeight += panelAddRelatedOrders.Height;
            if (_moduleProperties.PanelForwardInfoVisible)
                panelHeight += panelForwardInfo.Height;

            if (AllocationPanelVisible)
            {
                panelHeight += panelAllocationKey.Height;
                newHeight += panelAllocationKey.Height;
            }

            panelAdvTradeControls.Height = newHeight;
            panelTrading.Height = panelHeight;
        }

        /// <summary>
        /// Takes the absolute overall net position, or 0 when no position exists. For example, a
        /// net position of -5000 sets an amount of 5000.
        /// </summary>
        void textBoxNetPosition_DoubleClick(object sender, EventArgs e)
        {
            double netPos = Math.Abs(_tradeLogic.NetPosition?.Overall ?? 0);
            try
            {
                _tradeLogic.Amount = netPos;
            }
            catch (ArgumentException exc)
            {
                // If the value was rejected and is above the instrument's MaxAmount, the maximum
                // is used instead. The message is shown in either case.
                if (netPos > amountSpot.Instrument.MaxAmount)
                    _tradeLogic.Amount = amountSpot.Instrument.MaxAmount;

                ShellShowMessage(exc.Message);
            }
            finally
            {
                // Focus goes back to the spot amount control whether or not the assignment
                // succeeded.
                amountSpot.Focus();
            }
        }

        void checkBoxAddRelatedOrders_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox choice is stored only while related orders are enabled. SetByUser
            // records that the user made this choice.
            if (EnableAddRelatedOrders)
            {
                _moduleProperties.ShowAddRelatedOrders = checkBoxAddRelatedOrders.Checked;
                _moduleProperties.ShowAddRelatedOrdersSetByUser = true;
            }
        }

        /// <summary>
        /// Runs after the base resize handling.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Adapt account selector position to size of instrument selector. Note that there's no
            // obvious simple way to align the label instead, since it has autosize on.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.Size.Width - labelInstrument.Bounds.Right);
        }

        /// <summary>
        /// Opens the subscription management module, placed relative to this module.
        /// </summary>
        void MarketDepth_SubscriptionRequiredLinkClicked()
        {
            Shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions", null, LaunchState.Activated, ModuleStatistics, Dalneza.FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this));
        }

        void MarketDepth_Clicked(object sender, MarketDepthEventArgs e)
        {
            // Clicks are ignored until order logic with an instrument exists.
            if (_tradeLogicOrders == null || _tradeLogicOrders.Instrument == null)
                return;

            // The batch keeps side, type, amount and price from being checked one at a time
            // against each other before all four are set. The finally block ends it even when a
            // setter rejects a value.
            _tradeLogicOrders.BeginChanges();
            try
            {
                _tradeLogicOrders.BuySell = UIHelper.ConvertMarketSideToBuySellType(e.Side);
                _tradeLogicOrders.OrderType = OrderType.Limit;

                // Amount and price are set only when the event marks them valid. The price is
                // rounded to the instrument's tick size first.
                if (e.IsAccumulatedSizeValid)
                    _tradeLogicOrders.Amount = e.AccumulatedSize;
                if (e.IsPriceValid)
                    _tradeLogicOrders.OrderPrice = Rounding.RoundPriceToTickSize(e.Price, _tradeLogicOrders.Instrument);
            }
            catch (ArgumentException exc)
            {
                ShellShowMessage(exc.Message);
            }
            finally
            {
                _tradeLogicOrders.EndChanges();
            }
        }

        void panelAccountInstrument_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Copies the one changed slippage setting into _tradeLogic. Any other property name is
        /// ignored.
        /// </summary>
        void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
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

        void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var param = new ModuleParameters();
            // A null account is sent as an empty string. The instrument is added to the parameters
            // only if one is selected.
            param.Account = _tradeLogic.Account ?? "";
            if (_tradeLogic.Instrument != null)
                param.Instruments.Add(_tradeLogic.Instrument);
            Shell.LaunchModule("MyAccount.Reports.TradingConditions", param, LaunchState.Activated, ModuleStatistics, Dalneza.FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this));
        }

        void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            if (_tradeLogic.Instrument != null)
                Shell.Instruments.AddInstrumentToFavorite(_tradeLogic.Instrument);
        }

        /// <summary>
        /// Puts the instrument's persisted data on the clipboard, plus its contract parameters when
        /// there are any. Paste below reads them back through the same path as drag and drop.
        /// </summary>
        void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            if (_tradeLogic.Instrument != null)
            {
                var dnd = new DragAssist();
                dnd.Add(_tradeLogic.Instrument.GetPersistData());
                var parameters = _tradeLogic.GetContractParameters();
                if (parameters != null)
                    dnd.AddContractParameters(parameters);
                dnd.DoClipboard();
            }
        }

        void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            SelectInstrumentFromDataObject(Clipboard.GetDataObject());
        }

        void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // paramsList is null when there are no contract parameters. If the sender is not a
            // ToolStripMenuItem, the first argument is null.
            var parameters = _tradeLogic.GetContractParameters();
            IList<ContractParameters> paramsList = parameters == null ? null : new[] { parameters };
            UIHelper.LaunchModule(sender as ToolStripMenuItem, new[] { _tradeLogic.Instrument }, paramsList, _tradeLogic.AllocationKey, 
                                  _tradeLogic.Account, _tradeLogic.Amount, ModuleStatistics, Dalneza.FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this), 
                                  AmountInputFormat.Standard, double.NaN, _moduleProperties.ClientId);
        }

        void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
        {
            instrumentSelector.ShowSelector();
        }

        /// <summary>
        /// Sets Good Till Cancel directly on _tradeLogic, passing true as the user-interaction
        /// flag. The Day order handler below does the same with DayOrder.
        /// </summary>
        void ContextMenuDurationGtcOrder_OnClick(object sender, EventArgs e)
        {
            _tradeLogic.SetOrderDuration(new OrderDuration(DurationType.GoodTillCancel), true);
        }

        void ContextMenuDurationDoOrder_OnClick(object sender, EventArgs e)
        {
            _tradeLogic.SetOrderDuration(new OrderDuration(DurationType.DayOrder), true);
        }

        void ContextMenuAddRelatedOrder_OnClick(object sender, EventArgs e)
        {
            // Toggles the stored setting, marks it as the user's choice, then refreshes the
            // related order controls.
            _moduleProperties.ShowAddRelatedOrders = !_moduleProperties.ShowAddRelatedOrders;
            _moduleProperties.ShowAddRelatedOrdersSetByUser = true;
            UpdateAddRelatedOrder();
        }

        /// <summary>
        /// The toggle handlers flip the panel's current Visible state through ShowPanel, which
        /// stores the new state and resizes the module.
        /// </summary>
        void ContextMenuTradePanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelTrading, !panelTrading.Visible);
        }

        void ContextMenuMarketDepthPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelMarketDepth, !panelMarketDepth.Visible);
        }

        void ContextMenuOrdersPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelOrders, !panelOrders.Visible);
        }

        void ContextMenuInfoPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelInformation, !panelInformation.Visible);
        }
    }
}
