/*
 * Event handlers of a trading module pass user input from price buttons, selectors, amount and
 * price controls, panels and context menu items into two trade logic objects. _tradeLogic serves
 * quick trades and advanced trades at the bid/ask, and _tradeLogicOrders serves orders. Most
 * setters push a control value into the logic and, on ArgumentException, show the message and
 * write the logic's value back so control and logic agree. Panel visibility and collapse handlers
 * record state in _moduleProperties, suspend or resume order logic and the trade feed, and
 * recompute preferred size from GetPanelMinWidth. Allocation, cost and context menu handlers build
 * ModuleParameters from current logic state and launch other modules through Shell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Helpers;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Statistics;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class CfdAdvancedTrade : ModulePlugIn
    {
        #region EventHandler - TradeLogic

        /// <summary>
        /// Runs when the order logic's market depth support changes. The argument is true only when
        /// an instrument is set and that instrument lacks market depth support, so with no
        /// instrument it is false.
        /// </summary>
        private void TradeLogicOrders_MarketDepthSupportUpdated(object sender, EventArgs eventArgs)
        {
            this.UpdateMarketDepthColumns(_tradeLogicOrders.Instrument != null && !_tradeLogicOrders.IsMarketDepthSupported);
        }

        #endregion

        #region EventHandler - GUI

        private void Price_CancelButtonClicked(object sender, EventArgs e)
        {
            // The message is hidden before acting so a stale error does not stay next to the new
            // request. Cancelling happens only when the logic reports it can be cancelled;
            // otherwise the click does nothing further.
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
        }

        private void Price_PriceControlClicked(object sender, EventArgs e)
        {
            // Only a selected, valid instrument triggers the trading-enabled check; with no
            // instrument or an invalid one the click is ignored.
            if (_tradeLogic.Instrument != null && _tradeLogic.Instrument.IsValid)
            {
                UIHelper.EnsureTradingEnabled(Shell);
            }
        }

        private void Price_LinkLabelClicked(object sender, EventArgs e)
        {
            // Toggles quick trade: cancelling takes precedence over enabling, and if neither is
            // allowed by the logic nothing happens.
            ShellHideMessage(false);
            if (_tradeLogic.CanCancelEnableQuickTrade)
            {
                _tradeLogic.CancelEnableQuickTrade();
            }
            else if (_tradeLogic.CanEnableQuickTrade)
            {
                _tradeLogic.EnableQuickTrade();
            }
        }

        private void priceBid_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // The bid side is the price a client sells at, so the bid button requests a Sell quick
            // trade.
            _tradeLogic.RequestQuickTrade(BuySellType.Sell);
        }

        private void priceAsk_PriceButtonClicked(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // The ask side is the price a client buys at, so the ask button requests a Buy quick
            // trade.
            _tradeLogic.RequestQuickTrade(BuySellType.Buy);
        }

        private void buttonJoinOffer_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // The advanced trade type is fixed by the button; the trade logic decides price and
            // validity.
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinOffer);
        }

        private void buttonJoinBid_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            // Same as the offer button, with the bid side as the advanced trade type.
            _tradeLogic.RequestAdvancedOrderTrade(AdvancedTradeType.JoinBid);
        }

        private void CfdAdvancedTrade_DragEnter(object sender, DragEventArgs e)
        {
            // Effect is reset to None first so any data without matching instruments shows a
            // no-drop cursor.
            e.Effect = DragDropEffects.None;
            // Only tradable FX or Spread instruments, with no option strategy, allow a copy drop.
            if(UIHelper.HasInstruments(e.Data,InstrumentTypes.FX | InstrumentTypes.Spread,InstrumentOptions.Tradable, ForexOptionStrategyTypes.None))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void CfdAdvancedTrade_DragDrop(object sender, DragEventArgs e)
        {
            InstrumentDataList drglist;
            // Uses the same instrument filter as DragEnter so whatever was accepted on enter is
            // also extracted here.
            if(UIHelper.GetInstrumentsFromDataObject(e.Data,InstrumentTypes.FX | InstrumentTypes.Spread,InstrumentOptions.Tradable, 1, out drglist))
            {
                // The list may be empty even when extraction succeeds; only the first instrument
                // is selected, the rest are ignored.
                if (drglist.Count > 0)
                    SelectInstrument(drglist[0], true);
            }
        }

        private void buySellSelector_SelectionChanged(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // If the logic rejects the side with ArgumentException, the message is shown
                    // as validation feedback and the selector is set back to the logic's current
                    // side.
                    _tradeLogicOrders.BuySell = buySellSelector.BuySell;
                }
                catch(ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                    buySellSelector.BuySell = _tradeLogicOrders.BuySell;
                }
            }
        }
        
        private void orderTypeSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // UserInteraction from the event is passed on so the logic can tell user
                    // changes from programmatic ones.
                    _tradeLogicOrders.SetOrderType(orderTypeSelector.OrderType, e.UserInteraction);
                }
                catch(ArgumentException ex)
                {
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                    //re-sync selector state with tradeLogic
                    orderTypeSelector.BeginUpdate();
                    // Supported types are restored before OrderType so the restored type is among
                    // the selector's options; BeginUpdate/EndUpdate wrap both so the selector
                    // applies them together.
                    orderTypeSelector.SupportedOrderTypes = _tradeLogicOrders.SupportedOrderTypes;
                    orderTypeSelector.OrderType = _tradeLogicOrders.OrderType;
                    orderTypeSelector.EndUpdate();
                }
            }
        }
        
        private void orderDurationSelector_SelectionChanged(object sender, SelectorEventArgs e)
        {
            try
            {
                // The duration is built from three selector values. Unlike the other handlers
                // there is no null test on _tradeLogicOrders here.
                _tradeLogicOrders.SetOrderDuration(new OrderDuration(orderDurationSelector.Duration, orderDurationSelector.Date, orderDurationSelector.DurationPeriod), e.UserInteraction);

				// Module properties are written only after the logic accepted the duration,
				// because an exception skips these lines and keeps the stored values consistent
				// with the logic.
				_moduleProperties.OrderDuration = orderDurationSelector.Duration;
				_moduleProperties.OrderExpiryDate = orderDurationSelector.Date;
				_moduleProperties.OrderDurationPeriod = orderDurationSelector.DurationPeriod;
            }
            catch(ArgumentException ex)
            {
                // Duration errors use Process feedback, not Validation, and the whole selector is
                // repopulated from the logic rather than one value reset.
                ShellShowMessage(ex.Message, (int)ModuleFeedback.Process);
                //re-sync selector state with tradeLogic
                TradeLogicHelper.PopulateOrderDurationSelector(orderDurationSelector, _tradeLogicOrders);
            }
        }

        private void priceUpDownOrderPrice_PriceSelected(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // Rejected prices are undone by copying the logic's price back into the
                    // control before the message is shown.
                    _tradeLogicOrders.OrderPrice = priceUpDownOrderPrice.Price;                    
                }
                catch(ArgumentException ex)
                {
                    priceUpDownOrderPrice.Price = _tradeLogicOrders.OrderPrice;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                }
            }
        }

        private void priceUpDownStopLimit_PriceSelected(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // Same pattern for the second price level: the control is restored from
                    // PriceLevel2 on rejection.
                    _tradeLogicOrders.PriceLevel2 = priceUpDownStopLimit.Price;
                }
                catch(ArgumentException ex)
                {
                    priceUpDownStopLimit.Price = _tradeLogicOrders.PriceLevel2;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                }
            }
        }

        private void buttonPlaceOrder_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if(_tradeLogicOrders != null)
            {
                // The logic performs the request itself; any feedback is shown through the
                // module's message area after it was cleared here.
                _tradeLogicOrders.RequestPlaceOrder();
            }
        }
        
        private void buttonEnable_Click(object sender, EventArgs e)
        {
            ShellHideMessage(false);
            if(_tradeLogicOrders != null)
            {
                // Clears any message first, then enables the order through the order logic when it
                // exists.
                _tradeLogicOrders.EnableOrder();
            }
        }
        
        /// <summary>
        /// Returns the largest minimum width among the panels that count as shown, plus space for
        /// the allocation selectors. For example, shown panels with minimum widths 200 and 300 and
        /// a collapsed one of 400 give 300.
        /// </summary>
        private int GetPanelMinWidth()
        {
            int minSize=0;

            MinSizePanel[] minWidthList = new MinSizePanel[]{
                this.panelAccountInstrument,
                this.panelTrading,
                this.panelTradeSummary,
                this.panelMarketDepth,
                this.panelOrders,
                this.panelInformation,
                this.panelAddRelatedOrders,
            };

            foreach(MinSizePanel p in minWidthList)
            {
                // Panels without a visibility property (account/instrument and trade summary)
                // start as visible and can only be excluded by being collapsed.
                bool visible = true;
                if (p==this.panelInformation)
                {
                    visible = _moduleProperties.PanelInformationVisible;
                }
                else if(p==this.panelMarketDepth)
                {
                    visible = _moduleProperties.PanelMarketDepthVisible;
                }
                else if(p==this.panelOrders)
                {
                    visible = _moduleProperties.PanelOrdersVisible;
                }
                else if(p==this.panelTrading)
                {
                    visible = _moduleProperties.PanelTradingVisible;
                }
                else if (p==this.panelAddRelatedOrders)
                {
                    visible = _moduleProperties.PanelAddRelatedOrdersVisible;
                }

                // Market depth is exempt from the collapsed test, so its minimum width counts
                // whenever it is visible, even when collapsed.
                if (visible && p!=panelMarketDepth)
                {
                    // Panels that are not collapsible keep their visible flag unchanged.
                    CollapsiblePanelBase cp = p as CollapsiblePanelBase;
                    if (cp!=null)
                    {
                        visible = !cp.Collapsed;
                    }
                }

                if (visible)
                {
                    minSize = Math.Max(minSize, p.MinimumWidth);
                }
            }

            // Allocation selectors need their right edge plus 24 pixels. For example, a selector
            // at X = 150 with minimum width 120 needs 294, and the result is the larger of that
            // and the panel width.
            if (AllocationPanelVisible)
            {
                int minDimensionValue;
                if (_moduleProperties.PanelTradingVisible)
                {
                    minDimensionValue = allocationKeySelector.Location.X + allocationKeySelector.MinimumSize.Width;
                    //add size for the allocation preview image and spacers
                    minDimensionValue += 24;
                    minSize = Math.Max(minSize, minDimensionValue);
                }
                // The orders selector only counts when the orders panel is both visible and
                // expanded according to the stored properties.
                if (_moduleProperties.PanelOrdersVisible && !_moduleProperties.PanelOrdersCollapsed)
                {
                    minDimensionValue = allocationKeySelectorOrders.Location.X + allocationKeySelectorOrders.MinimumSize.Width;
                    //add size for the allocation preview image and spacers
                    minDimensionValue += 24;
                    minSize = Math.Max(minSize, minDimensionValue);
                }
            }

            return minSize;
        }

        /// <summary>
        /// Only the orders and information panels have side effects here; any other panel,
        /// including null, is ignored.
        /// </summary>
        private void HandlePanelSuspendResume(Panel panel, bool visible)
        {
            if (panel != null)
            {
                // check collapsed attribute
                bool collapsed = panel is CollapsiblePanelBase && ((CollapsiblePanelBase)panel).Collapsed;
            
                // While the market depth panel is visible the order logic is always resumed,
                // whatever the orders panel state; otherwise it runs only while the orders panel
                // is visible and expanded.
                if (panel == this.panelOrders 
                    && _tradeLogicOrders!=null)
                {
                    if (!_moduleProperties.PanelMarketDepthVisible)
                    {
                        if(visible && !collapsed)
                        {
                            _tradeLogicOrders.Resume();
                        }
                        else
                        {
                            _tradeLogicOrders.Suspend();
                        }
                    }
                    else
                    {
                        _tradeLogicOrders.Resume();
                    }
                }
                else if (panel == this.panelInformation 
                    && this._tradeLogic!=null)
                {
                    // The trade feed stays on if the information panel is visible and expanded, or
                    // if market depth is visible. For example, a collapsed information panel with
                    // market depth shown still keeps the feed enabled.
                    _tradeLogic.EnableTradeFeed =  (visible && !collapsed) || _moduleProperties.PanelMarketDepthVisible;
                }
            }
        }

        /// <summary>
        /// Stores the new visibility in module properties first, so GetPanelMinWidth and the
        /// suspend logic read the new state. The account/instrument panel has no stored visibility.
        /// </summary>
        private void ShowPanel(Panel panel, bool visible)
        {
            if(panel == panelTrading)
            {
                _moduleProperties.PanelTradingVisible = visible;
            }
            else if(panel == panelOrders)
            {
                _moduleProperties.PanelOrdersVisible = visible;
            }
            else if(panel == panelMarketDepth)
            {
                _moduleProperties.PanelMarketDepthVisible = visible;
            }
            else if(panel == panelInformation)
            {
                _moduleProperties.PanelInformationVisible = visible;
            }
            else if(panel == panelAddRelatedOrders)
            {
                _moduleProperties.PanelAddRelatedOrdersVisible = visible;
            }

            // The panel is updated only when its visibility changes, or whenever the module itself
            // is not visible, so repeated calls on a shown module with no change skip
            // suspend/resume and resizing.
            if(panel.Visible != visible || !base.Visible)
            {
                panel.Visible = visible;
                HandlePanelSuspendResume(panel, visible);
                UpdatePreferredSize();
            }
        }

        private void panel_CollapsedChanged(object sender, EventArgs e)
        {
            // Suspend/resume is driven by the expanded state; the sender is treated as a
            // collapsible panel.
            CollapsiblePanelBase panel = sender as CollapsiblePanelBase;
            this.HandlePanelSuspendResume(panel, !panel.Collapsed);

            #region Handle panel height
            // Collapsing a summary sub-panel shrinks its parent by the summary's ExpandHeight and
            // expanding grows it back. For example, trading height 250 with ExpandHeight 80
            // becomes 170 when collapsed and 250 again when expanded.
            if (sender == panelTradeSummary)
            {
                if (panelTradeSummary.Collapsed)
                {
                    panelTrading.Height -= panelTradeSummary.ExpandHeight;
                }
                else
                {
                    panelTrading.Height+= panelTradeSummary.ExpandHeight;
                }
            }
            else if (sender == panelOrderSummary)
            {
                if (panelOrderSummary.Collapsed)
                {
                    panelOrders.Height-=panelOrderSummary.ExpandHeight;
                }
                else
                {
                    panelOrders.Height+=panelOrderSummary.ExpandHeight;
                }
            }
            #endregion

            #region Collapse state in _moduleProperties
            // Collapse state is stored for six panels; trading and related-orders panels have no
            // stored collapse state.
            if(sender == panelAccountInstrument)
            {
                _moduleProperties.PanelAccountCollapsed = panelAccountInstrument.Collapsed;
            }
            else if(sender == panelMarketDepth)
            {
                _moduleProperties.PanelMarketDepthCollapsed = panelMarketDepth.Collapsed;
            }
            else if(sender == panelOrders)
            {
                _moduleProperties.PanelOrdersCollapsed = panelOrders.Collapsed;
            }
            else if(sender == panelInformation)
            {
                _moduleProperties.PanelInformationCollapsed = panelInformation.Collapsed;
            }
            else if(sender == panelTradeSummary)
            {
                _moduleProperties.PanelTradeSummaryCollapsed = panelTradeSummary.Collapsed;
            }
            else if(sender == panelOrderSummary)
            {
                _moduleProperties.PanelOrderSummaryCollapsed = panelOrderSummary.Collapsed;
            }
            #endregion

            // Preferred size is recalculated after heights and stored states change so it uses the
            // new values, then the panel UI state is refreshed.
            UpdatePreferredSize();
            UpdatePanelUIState();
        }

        private void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            // Selection runs only when an instrument is chosen and both logic objects exist;
            // otherwise the event is left uncancelled.
            if (instrumentSelector.SelectedInstrumentData != null 
                && _tradeLogic != null
                && _tradeLogicOrders != null)
            {
                bool success = SelectInstrument(instrumentSelector.SelectedInstrumentData, true);
                if (!success)
                {
                    // Cancelling the event tells the selector the choice was rejected; the message
                    // names the instrument's symbol, or is empty if none.
                    e.Cancel = true;
                    string instrumentName = instrumentSelector.SelectedInstrumentData == null ? "" : instrumentSelector.SelectedInstrumentData.Symbol;
                    ShellShowMessage(string.Format(Strings.ErrorUnsupportedInstrument1, instrumentName), (int)ModuleFeedback.Process);
                }
            }
        }

        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            // Hands the selector's account to SelectAccount, which applies it to the module.
            SelectAccount(clientAccountSelector.SelectedAccount);
        }

        /// <summary>
        /// Handles the AllocationKeySelectionChanged event of the allocationKeySelector control.
        /// <para>
        /// Invokes allocation key selection of tradeLogic.
        /// </para>
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs"/> instance containing the event data.</param>
        private void allocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            // Choosing the create entry launches the key editor module near this module; the
            // selector's current key is still applied afterwards.
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.NoRestore, ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this));
            }
            SelectAllocationKey(allocationKeySelector.SelectedAllocationKey);
        }

        /// <summary>
        /// Handles the AutoCheckChanged event of the allocationKeySelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void allocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogic != null)
            {
                // Auto selection and reset-after-trade are always set to opposite values: auto on
                // means the key is not reset after a trade.
                _tradeLogic.AutoAllocationKeySelectionEnabled = allocationKeySelector.AutoChecked;
                _tradeLogic.ResetAllocationKeyAfterTrade = !allocationKeySelector.AutoChecked;
            }
        }

        /// <summary>
        /// Handles the PositionBuildUpCheckChanged event of the allocationKeySelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void allocationKeySelector_PositionBuildUpCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogic != null)
            {
                _tradeLogic.PositionBuildUp = allocationKeySelector.PositionBuildUpChecked;
            }
        }

        /// <summary>
        /// Handles the PreviewItemClicked event of the allocationKeySelector control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PreviewItemClieckedEventArgs"/> instance containing the event data.</param>
        private void allocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (_tradeLogic == null)
            {
                return;
            }

            // The preview item's value carries the side. The order price comes from the on-screen
            // price control, ask for Buy and bid for Sell, and cost follows the same side.
            BuySellType buySell = (BuySellType)e.Value;
            ModuleParameters parameters = new ModuleParameters
            {
                Account = _tradeLogic.Account ?? string.Empty,
                Amount = _tradeLogic.Amount,
                BuySell = buySell,
                OrderPrice = buySell == BuySellType.Buy ? priceAsk.Price : priceBid.Price,
                Cost = buySell == BuySellType.Buy ? _tradeLogic.CostBuy : _tradeLogic.CostSell,
            };
            // Zero stands for no allocation key; a null account becomes an empty string.
            parameters.AllocationParameters.AllocationKeyId = _tradeLogic.AllocationKey != null ? _tradeLogic.AllocationKey.Id : 0;
            parameters.AllocationParameters.PositionBuildUp = _tradeLogic.PositionBuildUp;
            if (_tradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.NoRestore, ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this));
        }

        /// <summary>
        /// Handles the AllocationKeySelectionChanged event of the allocationKeySelectorOrders control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dalneza.FrontEnd.ClientStation.Controls.AllocationKeyChangedEventArgs"/> instance containing the event data.</param>
        private void allocationKeySelectorOrders_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
        {
            // Same launch as the quick-trade selector, but the key is assigned to the order logic;
            // on rejection the message is shown and the selector is left as it is.
            if (e.IsCreateItemSelected)
            {
                Shell.LaunchModule("TradeAllocation.AllocationKeyEditor.Display", null, LaunchState.NoRestore, ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this));
            }
            if (_tradeLogicOrders != null)
            {
                try
                {
                    _tradeLogicOrders.AllocationKey = allocationKeySelectorOrders.SelectedAllocationKey;
                }
                catch (ArgumentException ex)
                {
                    this.ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                }
            }
        }

        /// <summary>
        /// Handles the AutoCheckChanged event of the allocationKeySelectorOrders control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void allocationKeySelectorOrders_AutoCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                // Keeps auto selection and reset-after-trade opposite for the order logic, as for
                // the quick-trade selector.
                _tradeLogicOrders.AutoAllocationKeySelectionEnabled = allocationKeySelectorOrders.AutoChecked;
                _tradeLogicOrders.ResetAllocationKeyAfterTrade = !allocationKeySelectorOrders.AutoChecked;
            }
        }

        /// <summary>
        /// Handles the PositionBuildUpCheckChanged event of the allocationKeySelectorOrders control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void allocationKeySelectorOrders_PositionBuildUpCheckChanged(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                // Copies the position build-up check into the order logic when it exists.
                _tradeLogicOrders.PositionBuildUp = allocationKeySelectorOrders.PositionBuildUpChecked;
            }
        }

        /// <summary>
        /// Handles the PreviewItemClicked event of the allocationKeySelectorOrders control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PreviewItemClieckedEventArgs"/> instance containing the event data.</param>
        private void allocationKeySelectorOrders_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (_tradeLogicOrders == null)
            {
                return;
            }

            // Unlike the quick-trade preview, side comes from the order logic and price from its
            // dealer bid/ask instead of the price controls.
            ModuleParameters parameters = new ModuleParameters
            {
                Account = _tradeLogicOrders.Account ?? string.Empty,
                Amount = _tradeLogicOrders.Amount,
                BuySell = _tradeLogicOrders.BuySell,
                OrderPrice = _tradeLogicOrders.BuySell == BuySellType.Buy ? _tradeLogicOrders.DealerAskPrice : _tradeLogicOrders.DealerBidPrice,
                Cost = _tradeLogicOrders.BuySell == BuySellType.Buy ? _tradeLogicOrders.CostBuy : _tradeLogicOrders.CostSell,
            };
            // Zero stands for no allocation key, and the instrument is added only when one is
            // selected.
            parameters.AllocationParameters.AllocationKeyId = _tradeLogicOrders.AllocationKey != null ? _tradeLogicOrders.AllocationKey.Id : 0;
            parameters.AllocationParameters.PositionBuildUp = _tradeLogicOrders.PositionBuildUp;
            if (_tradeLogicOrders.Instrument != null)
            {
                parameters.Instruments.Add(_tradeLogicOrders.Instrument);
            }

            Shell.LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.NoRestore, ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this));
        }

        private void amountOrder_AmountSelected(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // Rejected amounts are undone by copying the logic's amount back into the
                    // control before showing the message.
                    _tradeLogicOrders.Amount = amountOrder.Amount;
                }
                catch(ArgumentException ex)
                {
                    amountOrder.Amount = _tradeLogicOrders.Amount;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                }
            }
        }

        private void amountAdv_AmountSelected(object sender, EventArgs e)
        {
            if (_tradeLogic != null)
            {
                try
                {
                    // Same pattern for the quick-trade amount on _tradeLogic.
                    _tradeLogic.Amount = amountAdv.Amount;
                }
                catch (ArgumentException ex)
                {
                    amountAdv.Amount = _tradeLogic.Amount;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
                }
            }
        }

        private void linkIndicatorOrderPrices_Click(object sender, EventArgs e)
        {
            // Each click cycles the trailing stop mode None, DistanceOnly, PriceOnly, then None
            // again; any other mode also returns to None.
            TrailingStopMode trailingStopMode = _tradeLogicOrders.TrailingStopMode;
            if(trailingStopMode == TrailingStopMode.None)
            {
                trailingStopMode = TrailingStopMode.DistanceOnly;
            }
            else if(trailingStopMode == TrailingStopMode.DistanceOnly)
            {
                trailingStopMode = TrailingStopMode.PriceOnly;
            }
            else
            {
                trailingStopMode = TrailingStopMode.None;
            }

            _tradeLogicOrders.TrailingStopMode = trailingStopMode;

            // The price controls are refreshed after the mode changes so they match it.
            UpdateOrderPriceControls();
        }

        private void priceUpDownOrderPriceDistance_PriceSelected(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // Distance errors use Process feedback; the control is restored from the
                    // logic's distance.
                    _tradeLogicOrders.TrailingStopPriceDistance = priceUpDownOrderPriceDistance.Price;                    
                }
                catch(ArgumentException ex)
                {
                    priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Process);
                }
            }
        }

        private void priceUpDownTrailingStep_PriceSelected(object sender, EventArgs e)
        {
            if(_tradeLogicOrders != null)
            {
                try
                {
                    // Same pattern for the trailing step threshold, also reported as Process
                    // feedback.
                    _tradeLogicOrders.TrailingStopPriceChangeThreshold = priceUpDownTrailingStep.Price;
                }
                catch(ArgumentException ex)
                {
                    priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
                    ShellShowMessage(ex.Message, (int)ModuleFeedback.Process);
                }
            }
        }

        private void textBoxNetPosition_DoubleClick(object sender, EventArgs e)
        {
            // Sets the amount to the absolute overall net position, zero when there is none; for
            // example a net position of -5000 gives 5000. Focus then moves to the amount control.
            this._tradeLogic.Amount = Math.Abs(_tradeLogic.NetPosition?.Overall ?? 0);
            this.amountAdv.Focus();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
            // The account selector's width is its own width minus the right edge of the instrument
            // label.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.Size.Width - labelInstrument.Bounds.Right);
        }

        private void MarketDepth_SubscriptionRequiredLinkClicked()
        {
            // Opens the subscription management module with no parameters, statistics or location.
            this.Shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions", null, LaunchState.NoRestore, null, null);
        }

        private void MarketDepth_Clicked(object sender, MarketDepthEventArgs e)
        {
            // Clicks are ignored until an order logic with an instrument exists, since the price
            // rounding below needs the instrument.
            if (_tradeLogicOrders == null 
                || _tradeLogicOrders.Instrument == null)
            {
                return;
            }

            // batch property changed to avoid intermediate validation errors
            this._tradeLogicOrders.BeginChanges();
            try
            {
                // Clicking a depth level prepares a limit order on that side, using the
                // accumulated size and the level price when each is valid. An exception stops the
                // remaining assignments, but the values already set are kept.
                _tradeLogicOrders.BuySell = UIHelper.ConvertMarketSideToBuySellType(e.Side);
                _tradeLogicOrders.OrderType = OrderType.Limit;
                if (e.IsAccumulatedSizeValid)
                {
                    _tradeLogicOrders.Amount = e.AccumulatedSize;
                }
                if (e.IsPriceValid)
                {
                    // The price is rounded to the instrument's tick size before it is assigned.
                    _tradeLogicOrders.OrderPrice = Rounding.RoundPriceToTickSize(e.Price, _tradeLogicOrders.Instrument);
                }
            }
            catch(ArgumentException ex)
            {
                ShellShowMessage(ex.Message, (int)ModuleFeedback.Validation);
            }
            finally
            {
                // apply property changes and notify UI, also when a value was rejected
                this._tradeLogicOrders.EndChanges();
            }
        }

        private void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these three property names are forwarded to the quick-trade logic; other
            // property changes are ignored.
            if (e.PropertyName == nameof(maxSlippage.UseMaxSlippage))
            {
                this._tradeLogic.UseMaxSlippage = maxSlippage.UseMaxSlippage;
            }
            else if (e.PropertyName == nameof(maxSlippage.MaxSlippageFormat))
            {
                this._tradeLogic.MaxSlippageFormat = maxSlippage.MaxSlippageFormat;
            }
            else if (e.PropertyName == nameof(maxSlippage.MaxSlippageValue))
            {
                this._tradeLogic.MaxSlippageValue = maxSlippage.MaxSlippageValue;
            }
        }

        /// <summary>
        /// Handles the LinkClicked event of the Cost control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Dalneza.FrontEnd.ClientStation.Shell.LaunchModule(System.String,Dalneza.FrontEnd.ClientStation.ModuleParameters,Dalneza.FrontEnd.ClientStation.LaunchState,Dalneza.FrontEnd.ClientStation.Statistics.IStatisticsContext,Dalneza.FrontEnd.ClientStation.Controls.RealtimeDisplay.ControlLocation)")]
        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the trading conditions report for the current account, an empty string if
            // none, and instrument, if one is selected.
            ModuleParameters parameters = new ModuleParameters
            {
                Account = _tradeLogic.Account ?? string.Empty,
            };
            if (_tradeLogic.Instrument != null)
            {
                parameters.Instruments.Add(_tradeLogic.Instrument);
            }

            Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.NoRestore, ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this));
        }

        private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            // Does nothing when no instrument is selected.
            if (this._tradeLogic.Instrument != null)
            {
                Shell.Instruments.AddInstrumentToFavorite(this._tradeLogic.Instrument);
            }
        }

        private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            // The menu item exists only while an instrument is selected.
            using (var form = new EditAmountsForm(_tradeLogic.Instrument, _tradeLogic.TradeSubType, _tradeLogic.IsSupportedOrderType))
            {
                // The dialog is modal and disposed when closed by the using block.
                form.ShowDialog();
            }
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            // Copies the selected instrument's persist data to the clipboard; with no instrument
            // nothing is copied.
            if (_tradeLogic.Instrument != null)
            {
                DragAssist dragAssist = new DragAssist();
                dragAssist.Add(_tradeLogic.Instrument.GetPersistData());
                dragAssist.DoClipboard();
            }
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            InstrumentDataList clipboardInstruments;
            IDataObject clipboardData = Clipboard.GetDataObject();
            // Uses the same FX/Spread tradable filter as drag and drop; only the first instrument
            // found is selected.
            if (UIHelper.GetInstrumentsFromDataObject(clipboardData, 
                InstrumentTypes.FX | InstrumentTypes.Spread, 
                InstrumentOptions.Tradable, -1, out clipboardInstruments))
            {
                if (clipboardInstruments.Count >= 1)
                    this.SelectInstrument(clipboardInstruments[0], true);
            }
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // The sender is passed as a menu item, null if it is another type, together with the
            // current instrument, key, account, amount and client id.
            UIHelper.LaunchModule(sender as ToolStripMenuItem, this._tradeLogic.Instrument,
                this._tradeLogic.AllocationKey, this._tradeLogic.Account,
                this._tradeLogic.Amount,
                this.ModuleStatistics, ModuleLaunchHelper.LocationOf(this), this._moduleProperties.ClientId);
        }

        private void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
        {
            // Opens the instrument selector; the choice then arrives through
            // instrumentSelector_InstrumentSelected.
            this.instrumentSelector.ShowSelector();
        }

        private void ContextMenuTradePanel_OnClick(object sender, EventArgs e)
        {
            // Toggles through ShowPanel so stored properties, suspend/resume and sizing follow the
            // new visibility.
            this.ShowPanel(this.panelTrading, !this.panelTrading.Visible);
        }

        private void ContextMenuMarketDepthPanel_OnClick(object sender, EventArgs e)
        {
            // Toggles market depth through ShowPanel so the stored flag used by the suspend logic
            // and minimum width stays current.
            this.ShowPanel(this.panelMarketDepth, !this.panelMarketDepth.Visible);
        }

        private void ContextMenuOrdersPanel_OnClick(object sender, EventArgs e)
        {
            // Toggles the orders panel through ShowPanel, which also suspends or resumes the order
            // logic.
            this.ShowPanel(this.panelOrders, !this.panelOrders.Visible);
        }

        private void ContextMenuInfoPanel_OnClick(object sender, EventArgs e)
        {
            // Toggles the information panel through ShowPanel, which also updates the trade feed.
            this.ShowPanel(this.panelInformation, !this.panelInformation.Visible);
        }

        private void ContextMenuDurationGtcOrder_OnClick(object sender, EventArgs e)
        {
            // Sets Good Till Cancel on the quick-trade logic with no date and the default period,
            // marked as a user change.
            this._tradeLogic.SetOrderDuration(new OrderDuration(DurationType.GoodTillCancel, DateTime.MinValue, default(DurationPeriod)), true);
        }

        private void ContextMenuDurationDoOrder_OnClick(object sender, EventArgs e)
        {
            // Same as above with a day order duration.
            this._tradeLogic.SetOrderDuration(new OrderDuration(DurationType.DayOrder, DateTime.MinValue, default(DurationPeriod)), true);
        }

        #endregion //end of EventHandler - GUI

    }
}
