/*
 * Wires the stock advanced trade module's UI control events to two trade logic objects:
 * _tradeLogicOrders for the order panel and _tradeLogic for the main trade panel. Edited values
 * are pushed into logic setters. When a setter throws ArgumentException, the control is set back
 * to the logic's current value and a message is shown, so the control and the logic stay in
 * agreement. Other handlers launch shell modules with parameters built from the current logic
 * state, toggle panels, copy or paste instruments through the clipboard, and set the order
 * duration. Several handlers return early while _tradeLogicOrders is null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class StockAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// Builds preview parameters from the order logic. Price and cost are picked by side: a Buy
        /// takes DealerAskPrice and CostBuy, and any other side takes DealerBidPrice and CostSell.
        /// </summary>
        private void allocationKeySelectorOrders_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
        {
            if (_tradeLogicOrders == null)
                return;

            ModuleParameters parameters = new ModuleParameters
            {
                Account = _tradeLogicOrders.Account ?? string.Empty,
                Amount = _tradeLogicOrders.Amount,
                BuySell = _tradeLogicOrders.BuySell,
                OrderPrice = (_tradeLogicOrders.BuySell == BuySellType.Buy) ? _tradeLogicOrders.DealerAskPrice : _tradeLogicOrders.DealerBidPrice,
                Cost = (_tradeLogicOrders.BuySell == BuySellType.Buy) ? _tradeLogicOrders.CostBuy : _tradeLogicOrders.CostSell,
            };
            // With no allocation key selected, the key id sent is 0.
            parameters.AllocationParameters.AllocationKeyId = _tradeLogicOrders.AllocationKey != null ? _tradeLogicOrders.AllocationKey.Id : 0;
            parameters.AllocationParameters.PositionBuildUp = _tradeLogicOrders.PositionBuildUp;

            // The instrument is added only when one is selected, so the preview can receive an
            // empty instrument list.
            if (_tradeLogicOrders.Instrument != null)
                parameters.Instruments.Add((Instrument)_tradeLogicOrders.Instrument);

            Shell.LaunchModule("TradeAllocation.Preview.Display", parameters, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void amountOrder_AmountSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders == null)
                return;

            try
            {
                // The setter may reject the amount. If the logic holds 100 and the user picks a
                // rejected value, the catch puts 100 back into the control before showing the
                // exception message.
                _tradeLogicOrders.Amount = amountOrder.Amount;
            }
            catch (ArgumentException Ex)
            {
                amountOrder.Amount = _tradeLogicOrders.Amount;
                ShellShowMessage(Ex.Message, 304);
            }
        }

        private void amountAdv_AmountSelected(object sender, EventArgs e)
        {
            if (_tradeLogic == null)
                return;

            try
            {
                // Same rollback pattern as the order amount handler, but for the main trade
                // panel's amount and logic.
                _tradeLogic.Amount = amountAdv.Amount;
            }
            catch (ArgumentException Ex)
            {
                amountAdv.Amount = _tradeLogic.Amount;
                ShellShowMessage(Ex.Message, 304);
            }
        }

        private void linkIndicatorOrderPrices_Click(object sender, EventArgs e)
        {
            // Cycles the trailing stop mode None, then MaximizeDistance, then MinimizeDistance,
            // then back to None. Any mode other than the first two falls to None.
            TrailingStopMode mode = _tradeLogicOrders.TrailingStopMode;

            if (mode == TrailingStopMode.None)
            {
                mode = TrailingStopMode.MaximizeDistance;
            }
            else if (mode == TrailingStopMode.MaximizeDistance)
            {
                mode = TrailingStopMode.MinimizeDistance;
            }
            else
            {
                mode = TrailingStopMode.None;
            }

            _tradeLogicOrders.TrailingStopMode = mode;

            // Refreshes the order price controls so they reflect the mode just set.
            UpdateOrderPriceControls();
        }

        private void priceUpDownOrderPriceDistance_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    // A rejected distance is undone by copying the logic's current distance back
                    // into the control.
                    _tradeLogicOrders.TrailingStopPriceDistance = priceUpDownOrderPriceDistance.Price;
                }
                catch (ArgumentException Ex)
                {
                    priceUpDownOrderPriceDistance.Price = _tradeLogicOrders.TrailingStopPriceDistance;
                    ShellShowMessage(Ex.Message, 305);
                }
            }
        }

        private void priceUpDownTrailingStep_PriceSelected(object sender, EventArgs e)
        {
            if (_tradeLogicOrders != null)
            {
                try
                {
                    // The trailing step control feeds the logic's price change threshold, with the
                    // same rollback on a rejected value.
                    _tradeLogicOrders.TrailingStopPriceChangeThreshold = priceUpDownTrailingStep.Price;
                }
                catch (ArgumentException Ex)
                {
                    priceUpDownTrailingStep.Price = _tradeLogicOrders.TrailingStopPriceChangeThreshold;
                    ShellShowMessage(Ex.Message, 305);
                }
            }
        }

        private void textBoxNetPosition_DoubleClick(object sender, EventArgs e)
        {
            // Copies the size of the net position into the amount, so a net position of -500 gives
            // an amount of 500. A missing net position gives 0.
            _tradeLogic.Amount = Math.Abs(_tradeLogic.NetPosition?.Overall ?? 0);
            amountAdv.Focus();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Runs after the base resize handling. It sizes the selector to its own width minus
            // the right edge of labelInstrument; for example, 400 minus 120 leaves 280.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.Size.Width - labelInstrument.Bounds.Right);
        }

        private void MarketDepth_SubscriptionRequiredLinkClicked()
        {
            Shell.LaunchModule("Account.ServiceBilling.ManageSubscriptions", null, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void MarketDepth_Clicked(object sender, MarketDepthEventArgs e)
        {
            // Both the order logic and an instrument are needed, because the price is rounded
            // against the instrument.
            if (_tradeLogicOrders == null || _tradeLogicOrders.Instrument == null)
                return;

            // BeginChanges and EndChanges bracket the side, type, amount and price edits so they
            // apply as one batch. The early return sits before BeginChanges, and the finally block
            // ends the batch even when a setter rejects a value, so no batch is left open.
            _tradeLogicOrders.BeginChanges();
            try
            {
                // A click on a depth row sets the side from that row's market side and always
                // switches the order to Limit.
                _tradeLogicOrders.BuySell = UIHelper.ConvertMarketSideToBuySellType(e.Side);
                _tradeLogicOrders.OrderType = OrderType.Limit;

                // Amount and price are applied only when the event marks them valid, and the price
                // is rounded to the instrument's tick size.
                if (e.IsAccumulatedSizeValid)
                    _tradeLogicOrders.Amount = e.AccumulatedSize;

                if (e.IsPriceValid)
                    _tradeLogicOrders.OrderPrice = Rounding.RoundPriceToTickSize(e.Price, _tradeLogicOrders.Instrument);
            }
            catch (ArgumentException Ex)
            {
                // No control is reset here; the message is shown and the finally block still
                // closes the batch.
                ShellShowMessage(Ex.Message, 304);
            }
            finally
            {
                _tradeLogicOrders.EndChanges();
            }
        }

        private void maxSlippage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copies only the changed maxSlippage property into the logic. Property names other
            // than these three are ignored.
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

        private void Cost_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A null account is sent as an empty string.
            ModuleParameters parameters = new ModuleParameters { Account = _tradeLogic.Account ?? string.Empty };

            if (_tradeLogic.Instrument != null)
                parameters.Instruments.Add((Instrument)_tradeLogic.Instrument);

            Shell.LaunchModule("MyAccount.Reports.TradingConditions", parameters, LaunchState.Normal, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }

        private void ContextMenuAddToFavorites_OnClick(object sender, EventArgs e)
        {
            // Without a selected instrument the click does nothing.
            if (_tradeLogic.Instrument != null)
                Shell.Instruments.AddInstrumentToFavorite(_tradeLogic.Instrument);
        }

        private void ContextMenuEditAmounts_OnClick(object sender, EventArgs e)
        {
            // The menu item exists only while an instrument is selected.
            using (var form = new EditAmountsForm(_tradeLogic.Instrument, _tradeLogic.TradeSubType, _tradeLogic.IsSupportedOrderType))
            {
                form.ShowDialog();
            }
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            if (_tradeLogic.Instrument != null)
            {
                // The instrument's persist data is put on the clipboard through DragAssist, and
                // paste reads the clipboard back.
                DragAssist drag = new DragAssist();
                drag.Add(_tradeLogic.Instrument.GetPersistData());
                drag.DoClipboard();
            }
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            InstrumentDataList instruments;
            // Only stock instruments without combinations are accepted. When the clipboard holds
            // several, only the first is selected.
            if (UIHelper.GetInstrumentsFromDataObject(Clipboard.GetDataObject(), InstrumentTypes.Stock, InstrumentOptions.NoCombinations, -1, out instruments)
                && instruments.Count >= 1)
            {
                SelectInstrument(instruments[0], true);
            }
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // Hands the clicked menu item to UIHelper, together with the main panel's instrument,
            // allocation key, account, amount and the module's client id.
            UIHelper.LaunchModule(sender as ToolStripMenuItem, _tradeLogic.Instrument, _tradeLogic.AllocationKey,
                _tradeLogic.Account, _tradeLogic.Amount, ModuleStatistics, ModuleLaunchHelper.LocationOf(this), _moduleProperties.ClientId);
        }

        private void ContextMenuSelectInstrument_OnClick(object sender, EventArgs e)
        {
            instrumentSelector.ShowSelector();
        }

        private void ContextMenuTradePanel_OnClick(object sender, EventArgs e)
        {
            // Each panel menu item flips its panel by passing the inverse of its current
            // visibility.
            ShowPanel(panelTrading, !panelTrading.Visible);
        }

        private void ContextMenuMarketDepthPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelMarketDepth, !panelMarketDepth.Visible);
        }

        private void ContextMenuOrdersPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelOrders, !panelOrders.Visible);
        }

        private void ContextMenuInfoPanel_OnClick(object sender, EventArgs e)
        {
            ShowPanel(panelInformation, !panelInformation.Visible);
        }

        private void ContextMenuDurationGtcOrder_OnClick(object sender, EventArgs e)
        {
            // The good-till-cancel handler and the day-only handler differ only in the duration
            // type. Both pass DateTime.MinValue, DurationPeriod.Unknown and true.
            _tradeLogic.SetOrderDuration(
                new OrderDuration(DurationType.Good_Till_Cancel, DateTime.MinValue, DurationPeriod.Unknown), true);
        }

        private void ContextMenuDurationDoOrder_OnClick(object sender, EventArgs e)
        {
            _tradeLogic.SetOrderDuration(
                new OrderDuration(DurationType.Day_Only, DateTime.MinValue, DurationPeriod.Unknown), true);
        }
    }
}
