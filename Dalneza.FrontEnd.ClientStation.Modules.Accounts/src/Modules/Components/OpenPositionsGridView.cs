/*
 * Builds the Windows Forms grid control that lists open positions and net positions, with each net
 * position shown as a collapsible parent row over its single positions. A custom property accessor
 * turns each column's property name into a value read from the position model item. The formatter,
 * image source, button state and button color provider classes then turn those values into cell
 * text, icons, tooltips and progress bars. The control subscribes to the OpenPositionsList
 * assigned through PositionsList. On list changes it rebuilds the view model or patches it in
 * place, and on price ticks it refreshes only the price-related columns. Clicks, double-clicks and
 * selection changes are raised as events so the host can open close, order, exercise or detail
 * actions for the clicked row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using static Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ColumnSelector;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Hosts the grid built by GridViewUserControl. The constructor wires the view model, linkage
    /// provider, columns, default sort and group, and event handlers in that order; data only
    /// appears once PositionsList is set.
    /// </summary>
    public class OpenPositionsGridView : GridViewUserControl
    {
        /// <summary>
        /// Payload of ItemDoubleClicked; ModelItem is the wrapped object of the double-clicked row,
        /// which may be a single position or a net position.
        /// </summary>
        public class ItemClickedEventArgs : EventArgs
        {
            public PositionModelItemBase ModelItem { get; set; }
        }

        /// <summary>
        /// Payload of ItemButtonClicked. Column carries the clicked column name, such as
        /// "ClosePrice", "StopPrice", "LimitPrice", "OrderCount", "Exercise", "TradeIdea" or
        /// "OpenPositionDetails", and the host chooses its action from it.
        /// </summary>
        public class GridButtonClickedEventArgs : EventArgs
        {
            public PositionModelItemBase ModelItem { get; set; }

            public string Column { get; set; }

            /// <summary>
            /// Screen position and size of the clicked cell. Only GridViewColumn_OnButtonClicked
            /// fills it, and only when the cell bounds are not empty; TradeIdea and
            /// OpenPositionDetails clicks leave it null.
            /// </summary>
            public ControlLocation ControlLocation { get; set; }
        }

        /// <summary>
        /// Supplies the value of every cell: the view model passes the row's model item and the
        /// column's data property name. A null result leaves the cell blank, and
        /// PositionInfoEmptyPropertyProvider relies on those nulls to decide whether the grouped
        /// instrument-details column has anything to show for a row.
        /// </summary>
        private class OpenPositionsViewItemAccessor : PropertyDescriptorAccessor<PositionModelItemBase>
        {
            public override object GetValueTyped(PositionModelItemBase positionItem, string propertyName)
            {
                // The first switch covers properties shared by single and net positions. A name
                // not listed here falls through to the second switch, which branches on the row's
                // PositionType.
                switch (propertyName)
                {
                    // All four instrument columns receive the same InstrumentColumnInfo value, so
                    // each column's formatter picks the part it shows from one shared object.
                    case "Instrument":
                    case "InstrumentTypeIcon":
                    case "Symbol":
                    case "Description":
                        return new InstrumentColumnInfo(positionItem.InstrumentData,positionItem.Instrument, null);
                    case "ExerciseMethod":
                        // ExerciseMethodType.None becomes null so the exercise-method icon cell
                        // stays empty; the object cast lets the conditional mix an enum with null.
                        return positionItem.ExerciseMethod == ExerciseMethodType.None ? null : (object)positionItem.ExerciseMethod;
                    case "Market":
                    case "InstrumentCategory":
                        return positionItem.InstrumentCategory;
                    case "LongShort":
                        return positionItem.BuySell;
                    case "Amount":
                        // Amounts of zero or below are passed on as NaN rather than as the number,
                        // so a flat row (Amount 0) does not carry 0 into the Amount column's
                        // formatter.
                        return positionItem.Amount > 0 ? positionItem.Amount : double.NaN;
                    case "NetPositionId":
                        // The NetPositionId column shows the position's Symbol rather than an
                        // identifier.
                        return positionItem.Symbol;
                    case "ItemId":
                        return positionItem.ItemId;
                    case "PositionId":
                        // Only single positions (PositionModelItem) have an opening position ID;
                        // net positions and other subclasses yield null, so their PositionId cell
                        // is blank and PositionIdFormatter is never called for them.
                        var posItem = positionItem as PositionModelItem;
                        return posItem != null ? (object)posItem.OpeningPositionId : null;
                    case "ClosePrice":
                        return positionItem.ClosePrice;
                    case "ProfitLoss":
                        // "ProfitLoss" is the instrument-currency figure including costs; the
                        // base-currency counterpart is served under "ProfitLossBaseCurrency"
                        // further down.
                        return positionItem.ProfitLossIncludingCostsInstrumentCurrency;
                    case "TradeProfitLoss":
                        return positionItem.RateProfitLossInstrumentCurrency;
                    case "ProfitLossPercent":
                        return positionItem.ProfitLossPercent;
                    case "Exposure":
                        return positionItem.ExposureInstrumentCurrency;
                    case "ExposureBaseCurrency":
                        // In all-accounts mode exposure is taken in the client base currency,
                        // otherwise in the account currency; the header text for this column comes
                        // from the BaseCurrency property.
                        return positionItem.IsInAllAccountsMode ? positionItem.ExposureClientBaseCurrency : positionItem.ExposureAccountCurrency;
                    case "Premium":
                        return positionItem.ClosePremium;
                    case "PercentPrice":
                        return positionItem.PercentPrice;
                    case "ForwardDate":
                        // A forward date is shown only for spot-category instruments that are not
                        // currency swaps; every other row returns null so the date cell is empty.
                        if (positionItem.InstrumentCategory != InstrumentCategory.Spot ||
                            positionItem.InstrumentType == InstrumentTypes.CurrencySwap)
                        {
                            return null;
                        }
                        return positionItem.OpenValueDate;

                    case "ValueDate":
                        return positionItem.OpenValueDate;
                    case "OpenPrice":
                        // For rows that are not single positions (net positions), a NaN average
                        // open price is returned as null so nothing is drawn. Single positions
                        // return their price object even when its value is NaN.
                        if (!(positionItem is PositionModelItem) && double.IsNaN(positionItem.OpenPrice.Value))
                        {
                            return null;
                        }
                        return positionItem.OpenPrice;
                    case "Account":
                        return positionItem.AccountDisplayName;
                    case "LimitPrice":
                        return positionItem.LimitPrice;
                    case "StopPrice":
                        return positionItem.StopPrice;
                    case "Status":
                        return positionItem.Status;
                    case "OptionType":
                        // The option type comes from the contract parameters for this instrument
                        // type; OptionType.None and missing contract parameters both give null.
                        if (positionItem.ContractParameters != null)
                        {
                            var optionType = positionItem.ContractParameters.GetOptionType(positionItem.InstrumentType);
                            return optionType != OptionType.None ? optionType : (object)null;
                        }
                        return null;
                    case "LowerBarrier":
                        // A barrier of exactly 0 counts as no barrier and is blanked, like a
                        // missing ContractParameters object.
                        return positionItem.ContractParameters == null || positionItem.ContractParameters.LowerBarrier == 0 ? null : (object)positionItem.ContractParameters.LowerBarrier;
                    case "UpperBarrier":
                        return  positionItem.ContractParameters == null || positionItem.ContractParameters.UpperBarrier == 0 ? null : (object)positionItem.ContractParameters.UpperBarrier;
                    case "ProfitLossBaseCurrency":
                        return positionItem.ProfitLossIncludingCosts;
                    case "TradeProfitLossBaseCurrency":
                        return positionItem.RateProfitLoss;
                    case "Delay":
                        // The delay is only reported for a valid close price; otherwise NaN is
                        // returned. DelayColumnTooltipFormatter receives this double but builds
                        // its text from the close price itself.
                        return (positionItem.ClosePrice != null && positionItem.ClosePrice.IsValid) ? positionItem.ClosePrice.Delay : double.NaN;
                    case "Expiry":
                        // Expiry is shown for futures, options and stock options, for CFDs on
                        // futures with valid instrument data, and for any type sharing a bit with
                        // ForexOption or Bond. The CfdOnFutures test needs every bit of that flag,
                        // while the ForexOption and Bond tests accept any overlapping bit.
                        if (positionItem.InstrumentCategory != InstrumentCategory.Future && positionItem.InstrumentCategory != InstrumentCategory.Option && positionItem.InstrumentCategory != InstrumentCategory.StockOption &&
                            (((int)positionItem.InstrumentType & (int)InstrumentTypes.CfdOnFutures) != (int)InstrumentTypes.CfdOnFutures || !positionItem.InstrumentData.IsValid)
                            && ((int)positionItem.InstrumentType & (int)InstrumentTypes.ForexOption) == 0
                            && ((int)positionItem.InstrumentType & (int)InstrumentTypes.Bond) == 0
                            )
                        {
                            return null;
                        }
                        return positionItem.ExpiryDate;
                    case "Strike":
                        // Strike is shown for futures, options, stock options and any instrument
                        // type sharing a bit with ForexOption; all others get null.
                        if (positionItem.InstrumentCategory != InstrumentCategory.Future && positionItem.InstrumentCategory != InstrumentCategory.Option && positionItem.InstrumentCategory != InstrumentCategory.StockOption &&
                            ((int)positionItem.InstrumentType & (int)InstrumentTypes.ForexOption) == 0)
                        {
                            return null;
                        }
                        return positionItem.Strike;
                    case "LockedByBackoffice":
                        // Returns true or null rather than true or false, so only locked rows
                        // produce a value and the icon formatter, while unlocked cells count as
                        // empty.
                        if (!positionItem.LockedByBackoffice)
                        {
                            return null;
                        }
                        return true;
                    case "OpenPositionDetails":
                        // The details column holds the row's ItemId; whether an icon is drawn is
                        // decided separately by OpenPositionDetailsImageSource through
                        // IsPositionDetailsAvailable.
                        return positionItem.ItemId;
                    case "CallPut":
                        if (positionItem.PutCall == PutCallType.None)
                        {
                            return null;
                        }
                        return positionItem.PutCall;
                    case "Exercise":
                        // True for exercisable rows and null otherwise; the button itself is
                        // enabled by ExerciseButtonStateProvider, which checks CanExercise again.
                        if (!positionItem.CanExercise)
                        {
                            return null;
                        }
                        return true;
                    case "OpenInterest":
                        return positionItem.OpenInterest;
                    case "NoticeDate":
                        // DateTime.MinValue marks a position without a notice date, and it is
                        // blanked rather than shown as the minimum date.
                        if (positionItem.NoticeDate == DateTime.MinValue)
                        {
                            return null;
                        }                        
                        return positionItem.NoticeDate;
                    case "PipsDifference":
                        return positionItem.PipsDifference;
                    case "OrderCount":
                        // A missing NetOrders object counts as 0 orders. The value is an int,
                        // which OrderCountButtonTooltipFormatter unboxes directly.
                        return (positionItem.NetOrders != null) ? positionItem.NetOrders.OverallCount : 0;
                    case "VolatilityMid":
                        return positionItem.VolatilityMid;
                    case "Delta":
                        return positionItem.Delta;
                    case "Gamma":
                        return positionItem.Gamma;
                    case "Theta":
                        return positionItem.Theta;
                    case "Vega":
                        return positionItem.Vega;
                }
                // Properties not matched above depend on whether the row is a single position or a
                // net position.
                switch (positionItem.PositionType)
                {
                    case PositionModelItemBase.PositionTypes.Position:
                        {
                            // For single positions, TradeIdea and AllocationKey are read from
                            // PositionModelItem. Any other name, and any Position-type row that is
                            // not a PositionModelItem, falls back to the base
                            // PropertyDescriptorAccessor.
                            var modelItem = positionItem as PositionModelItem;
                            if (modelItem != null)
                            {
                                switch (propertyName)
                                {
                                    case "TradeIdea":
                                        // Social-trade rows return 0 and trade-maker rows return
                                        // their trade maker ID. TradeIdeaFormatter checks the
                                        // social flag first and shows the full trade maker icon
                                        // only for an ID above 0.
                                        if (positionItem.SocialTradeRelated)
                                        {
                                            return 0;
                                        }
                                        if (positionItem.TradeMakerRelated)
                                        {
                                            return modelItem.TradeMakerId;
                                        }
                                        return null;
                                    case "AllocationKey":
                                        return modelItem.AllocationKey;
                                }
                            }
                            return base.GetValueTyped(positionItem, propertyName);
                        }
                    // Net positions never reach the base accessor. TradeIdea yields 0 when either
                    // related flag is set, which draws the social icon or the dimmed trade maker
                    // icon; every other unmatched name is null.
                    case PositionModelItemBase.PositionTypes.NetPosition:
                        if (propertyName == "TradeIdea")
                        {
                            if (positionItem.SocialTradeRelated || positionItem.TradeMakerRelated)
                            {
                                return 0;
                            }
                        }
                        return null;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Base for the column formatters here. The grid calls the untyped FormatValue; a null
        /// value returns null before the cast, so subclasses for value types never see null. The
        /// value must be exactly TProperty, since unboxing a different type throws.
        /// </summary>
        public abstract class OpenPositionPropertyFormatter<TProperty> : IGridItemPropertyFormatter
        {
            protected abstract object FormatValue(TProperty propertyValue, PositionModelItemBase modelItem);

            public object FormatValue(object propertyValue, object modelObject)
            {
                // A null cell value skips the typed formatter entirely, so for example a null
                // Exercise or LockedByBackoffice cell gets neither icon nor tooltip.
                if (propertyValue == null)
                {
                    return null;
                }

                // The model object is cast with as, so a non-position object arrives as null;
                // subclasses that read modelItem expect a PositionModelItemBase here.
                var posItem = modelObject as PositionModelItemBase;
                var typedValue = (TProperty)propertyValue;
                return FormatValue(typedValue, posItem);
            }
        }

        /// <summary>
        /// Chooses the exercise-method icon: Cash uses the spot_category icon ID and Spot uses the
        /// category icon for InstrumentCategory.Spot. None, and any unlisted method, keep ID 0 and
        /// get no image.
        /// </summary>
        private class ExerciseMethodIconFormatter : OpenPositionPropertyFormatter<ExerciseMethodType>
        {
            protected override object FormatValue(ExerciseMethodType propertyValue, PositionModelItemBase modelItem)
            {
                var icon = 0;
                switch (propertyValue)
                {
                    case ExerciseMethodType.Cash:
                        icon = (int)OtherIcon.spot_category;
                        break;
                    case ExerciseMethodType.Spot:
                        icon = UIHelper.GetCategoryIconId(InstrumentCategory.Spot);
                        break;
                    case ExerciseMethodType.None:
                        break;
                }

                // An ID of 0 means no icon, and when the icon list is not loaded the cell is also
                // left without an image.
                if (icon != 0 && ClientStation.Resources.Icons != null)
                {
                    var index = ClientStation.Resources.GetIconIndex(icon);
                    return ClientStation.Resources.Icons.Images[index];
                }
                return null;
            }
        }

        /// <summary>
        /// Tooltip for the stop and limit price cells. _column selects which related-order flags
        /// are checked, and _clickToPlaceOrder is the column-specific "click to place" text passed
        /// in from CreateColumns.
        /// </summary>
        private class RelatedOrderColumnTooltipFormatter : OpenPositionPropertyFormatter<IPrice>
        {
            private readonly string _column;

            private readonly string _clickToPlaceOrder;

            public RelatedOrderColumnTooltipFormatter(string column, string clickToPlaceOrder)
            {
                _column = column;
                _clickToPlaceOrder = clickToPlaceOrder;
            }

            protected override object FormatValue(IPrice propertyValue, PositionModelItemBase modelItem)
            {
                switch (modelItem.PositionType)
                {

                    case PositionModelItemBase.PositionTypes.Position:
                        var posModelItem = modelItem as PositionModelItem;
                        if (posModelItem == null)
                        {
                            return null;
                        }

                        // A closed single position gets the same related-position text in both
                        // columns, before any order flags are checked.
                        if (!modelItem.IsOpen)
                        {
                            return Strings.TooltipTextHasRelatedPosition;
                        }

                        // Existing order: the text says it is not editable if any related orders
                        // are allocated, and editable otherwise. No order but one may be placed:
                        // the click-to-place text. Neither: null.
                        switch (_column)
                        {
                            case "LimitPrice":
                                if (posModelItem.HasRelatedTakeProfitOrder)
                                {
                                    return posModelItem.HasAllocatedRelatedOrders ? Strings.ToolTipCannotEditAllocatedRelatedOrders : Strings.ToolTipClickToEditRelatedOrder;
                                }
                                else if (posModelItem.CanPlaceRelatedTakeProfitOrder)
                                {
                                    return _clickToPlaceOrder;
                                }
                                break;
                            case "StopPrice":
                                if (posModelItem.HasRelatedStopLossOrder)
                                {
                                    return posModelItem.HasAllocatedRelatedOrders ? Strings.ToolTipCannotEditAllocatedRelatedOrders : Strings.ToolTipClickToEditRelatedOrder;
                                }
                                else if (posModelItem.CanPlaceRelatedStopLossOrder)
                                {
                                    return _clickToPlaceOrder;
                                }
                                break;
                        }
                        return null;


                    // Net positions only get a tooltip when one of their child positions carries
                    // the matching related order; the text then points to closing the net
                    // position.
                    case PositionModelItemBase.PositionTypes.NetPosition:
                        var netPosModelItem = modelItem as NetPositionModelItem;
                        if (netPosModelItem == null)
                        {
                            return null;
                        }

                        switch (_column)
                        {
                            case "LimitPrice":
                                if (netPosModelItem.HasRelatedTakeProfitOrderOnChildPositions)
                                {
                                    return Strings.TooltipTextNetPositionClose;
                                }
                                break;
                            case "StopPrice":
                                if (netPosModelItem.HasRelatedStopLossOrderOnChildPositions)
                                {
                                    return Strings.TooltipTextNetPositionClose;
                                }
                                break;
                        }
                        return null;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Describes the close price state in the delay icon's tooltip; the double value itself is
        /// not used. CFDs and rows without a close price get null. Checks run in order: no price
        /// (with reject reason text if there is one), empty book by side, pending, delayed, then
        /// real-time.
        /// </summary>
        private class DelayColumnTooltipFormatter : OpenPositionPropertyFormatter<double>
        {
            protected override object FormatValue(double propertyValue, PositionModelItemBase modelItem)
            {
                if (modelItem.InstrumentType != InstrumentTypes.CFD && modelItem.ClosePrice != null)
                {
                    IPrice price = modelItem.ClosePrice;

                    if (price.PriceType == PriceType.NoPrice)
                    {
                        if (modelItem.RejectReason != RejectReason.None)
                        {
                            return ClientStation.Shell.Connection.GetRejectReasonText(modelItem.RejectReason);
                        }
                        return ClientStation.Strings.TooltipPriceControlNoAccessToPrice;
                    }
                    if (price.PriceType == PriceType.Empty)
                    {
                        if (price.MarketSide == MarketSide.Bid)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
                        }

                        else if (price.MarketSide == MarketSide.Ask)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
                        }

                        return ClientStation.Strings.TooltipPriceControlNoMarket;
                    }
                    if (price.PriceType == PriceType.Pending)
                    {
                        return ClientStation.Strings.TooltipPriceControlPricePending;
                    }
                    if (price.Delay > 0)
                    {
                        // The delay is substituted into the format string; for example, a delay of
                        // 15 fills the single placeholder with 15.
                        return string.Format(ClientStation.Strings.TooltipPriceControlDelayedPrice1, price.Delay);
                    }
                    return ClientStation.Strings.TooltipPriceControlRealTimePrice;
                }
                return null;
            }
        }

        /// <summary>
        /// Builds the price part of the close-price tooltip; in this file it is used only wrapped
        /// inside CloseColumnTooltipFormatter.
        /// </summary>
        private class PriceColumnTooltipFormatter : OpenPositionPropertyFormatter<IPrice>
        {
            protected override object FormatValue(IPrice price, PositionModelItemBase modelItem)
            {
                // Closed single positions return null here. Net positions continue even when no
                // longer open.
                if (modelItem.PositionType != PositionModelItem.PositionTypes.NetPosition)
                {
                    if (!modelItem.IsOpen)
                    {
                        return null;
                    }
                }

                // A missing price, or an invalid one that is not NoPrice, gives an empty string
                // rather than null. CloseColumnTooltipFormatter therefore still appends a newline
                // for it.
                if (price == null || (!price.IsValidValue && price.PriceType != PriceType.NoPrice))
                {
                    return string.Empty;
                }

                if (price.PriceType == PriceType.Empty)
                {
                    if (price.MarketSide == MarketSide.Bid)
                    {
                        return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
                    }

                    else if (price.MarketSide == MarketSide.Ask)
                    {
                        return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
                    }

                    return ClientStation.Strings.TooltipPriceControlNoMarket;
                }
                else if (price.PriceType == PriceType.Pending)
                {
                    return ClientStation.Strings.TooltipPriceControlPricePending;
                }

                // Delayed is the only price attribute derived here; everything else in the price
                // field calculation is passed in directly.
                var attributes = PriceAttributes.None;

                if (price.Delay > 0)
                {
                    attributes = PriceAttributes.Delayed;
                }

                // Sell rows pass MarketSide.Bid and all other rows pass MarketSide.Ask to the
                // shared price-field calculation.
                var bid = modelItem.BuySell == BuySellType.Sell ? MarketSide.Bid : MarketSide.Ask;
                // Only TooltipText is taken from UIHelper.CalculatePriceFields; the trading state
                // is fixed to Open and no further attributes are supplied.
                string result = UIHelper.CalculatePriceFields(bid, price.PriceType, price.Value, price.Movement,
                                    attributes, null, price.DisplayExchangeId, TradingState.Open, price.Delay, false).TooltipText;
                // For NoPrice with a known reject reason, the connection's reject text replaces
                // the generic tooltip.
                if (price.PriceType == PriceType.NoPrice && modelItem.RejectReason != RejectReason.None)
                {
                    result = ClientStation.Shell.Connection.GetRejectReasonText(modelItem.RejectReason);
                }

                // A real-time mid price that is also the row's profit/loss price overrides the
                // computed text with the plain real-time price text.
                if (price.PriceType == PriceType.Mid && 
                        attributes == PriceAttributes.None &&
                            modelItem.ProfitLossPrice == PositionModelItemBase.ProfitLossPriceType.Mid)
                {
                    result = ClientStation.Strings.TooltipPriceControlRealTimePrice;
                }

                return result;
            }
        }

        /// <summary>
        /// Close-price tooltip. It begins with a close hint if a close or square-net module is
        /// available. For rows whose status is not Closed it then explains the price basis and
        /// appends the wrapped price tooltip, or the empty-book or pending text. Closed rows get
        /// the closing-price text. The result may be an empty string but is never null.
        /// </summary>
        private class CloseColumnTooltipFormatter : OpenPositionPropertyFormatter<IPrice>
        {
            private readonly OpenPositionPropertyFormatter<IPrice> _baseFormatter;

            public CloseColumnTooltipFormatter(OpenPositionPropertyFormatter<IPrice> formatter)
            {
                _baseFormatter = formatter;
            }

            protected override object FormatValue(IPrice price, PositionModelItemBase modelItem)
            {
                var sb = new StringBuilder();

                // The close-position module is checked before the square-net module, so at most
                // one hint line is added.
                if (IsCloseModuleAvailable(modelItem))
                {
                    sb.Append(Strings.ToolTipClosePosition);
                    sb.Append("\n");
                }
                else if (IsSquareNetModuleAvailable(modelItem))
                {
                    sb.Append(Strings.ToolTipCloseNetPosition);
                    sb.Append("\n");
                }

                // This branches on Status rather than IsOpen: a row can be not open yet not
                // Closed, and it then reaches the price-basis text.
                if (modelItem.Status != PositionStatus.Closed)
                {
                    if (price != null)
                    {
                        // Price types not listed, such as NoPrice, add nothing after the hint
                        // line.
                        switch (price.PriceType)
                        {
                            case PriceType.Bid:
                            case PriceType.Ask:
                            case PriceType.Mid:
                                // For the Close and default basis, open rows show bid for buys and
                                // ask for sells, and rows that are not open show mid. Override and
                                // BoxedPrice still reach their own labels, since C# matches case
                                // labels regardless of their order.
                                switch (modelItem.ProfitLossPrice)
                                {
                                    case PositionModelItemBase.ProfitLossPriceType.LastTraded:
                                        sb.Append(Strings.ToolTipClosePriceBasedOnLastTraded);
                                        break;
                                    case PositionModelItemBase.ProfitLossPriceType.Mid:
                                        sb.Append(Strings.ToolTipClosePriceBasedOnMid);
                                        break;
                                    case PositionModelItemBase.ProfitLossPriceType.Close:
                                    default:
                                        if (modelItem.IsOpen)
                                        {
                                            sb.Append(modelItem.BuySell == BuySellType.Buy
                                                          ? Strings.ToolTipClosePriceBasedOnBid
                                                          : Strings.ToolTipClosePriceBasedOnAsk);
                                        }
                                        else
                                        {
                                            sb.Append(Strings.ToolTipClosePriceBasedOnMid);
                                        }
                                        break;
                                    case PositionModelItemBase.ProfitLossPriceType.Override:
                                        sb.Append(Strings.ToolTipClosePriceBasedOnOverride);
                                        break;
                                    case PositionModelItemBase.ProfitLossPriceType.BoxedPrice:
                                        sb.Append(Strings.ToolTipClosePriceBasedOnBoxedPrice);
                                        break;
                                }
                                
                                // The wrapped formatter may return null for closed single
                                // positions or an empty string; only null suppresses the extra
                                // line.
                                var priceTooltip = _baseFormatter.FormatValue(price, modelItem) as string;
                                if (priceTooltip != null)
                                {
                                    sb.Append("\n");
                                    sb.Append(priceTooltip);
                                }
                                break;

                            case PriceType.Empty:
                                if (price.MarketSide == MarketSide.Bid)
                                {
                                    sb.Append(ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid);
                                }

                                else if (price.MarketSide == MarketSide.Ask)
                                {
                                    sb.Append(ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk);
                                }
                                else
                                {
                                    sb.Append(ClientStation.Strings.TooltipPriceControlNoMarket);
                                }
                                break;

                            case PriceType.Pending:
                                sb.Append(ClientStation.Strings.TooltipPriceControlPricePending);
                                break;
                        }
                    }
                }
                else
                {
                    sb.Append(Strings.ToolTipClosingPriceOfPosition);
                }


                return sb.ToString();
            }
        }

        /// <summary>
        /// Open-price tooltip. Single positions get the plain open-price text. Net positions look
        /// up their children through the linkage provider: none gives null, all open and on one
        /// side gives the average open-price text, and anything else gives the variant noting
        /// closed or squared children.
        /// </summary>
        private class OpenColumnTooltipFormatter : OpenPositionPropertyFormatter<object>
        {
            private readonly PositionsLinkageProvider _linkage;

            public OpenColumnTooltipFormatter(PositionsLinkageProvider linkage)
            {
                _linkage = linkage;
            }

            protected override object FormatValue(object propertyValue, PositionModelItemBase modelItem)
            {
                var sb = new StringBuilder();

                switch (modelItem.PositionType)
                {
                    case PositionModelItemBase.PositionTypes.Position:
                        sb.Append(Strings.ToolTipOpenPrice);
                        break;

                    case PositionModelItemBase.PositionTypes.NetPosition:
                        // Depends on the linkage provider having been refilled by RefreshView or
                        // OptimizedRefreshView; a stale snapshot would report the wrong children.
                        var childPositions = _linkage.GetLinkedItemsInternal(modelItem);
                        if (childPositions.Count == 0)
                        {
                            return null;
                        }

                        // The first child's side is the reference. Children Buy, Buy, Sell, or any
                        // closed child, set the mixed flag and stop the scan early.
                        var firstPositionBuySell = childPositions[0].BuySell;

                        var hasMixedOrClosedPositions = false;

                        foreach(var childPosition in childPositions)
                        {
                            if(childPosition.BuySell != firstPositionBuySell || !childPosition.IsOpen)
                            {
                                hasMixedOrClosedPositions = true;
                                break;
                            }
                        }

                        if(hasMixedOrClosedPositions)
                        {
                            sb.Append(Strings.ToolTipAverageOpenPriceNotClosedOrSquared);
                        }
                        else
                        {
                            sb.Append(Strings.ToolTipAverageOpenPrice);
                        }

                        break;

                    default:
                        return null;
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Trade-idea icon formatter. It accepts an IResourceHandler instead of always using the
        /// global resources, and resolves its three images once at construction, so icons must be
        /// loaded when the column is created.
        /// </summary>
        internal class TradeIdeaFormatter : OpenPositionPropertyFormatter<int>
        {
            internal TradeIdeaFormatter() : this(ClientStation.Resources)
            {
            }

            internal TradeIdeaFormatter(IResourceHandler resourceHandler)
            {
                // A null handler fails at once with ArgumentNullException instead of later on
                // first paint.
                if (resourceHandler == null)
                {
                    throw new ArgumentNullException("resourceHandler");
                }

                var socialTradeIconIndex = resourceHandler.GetIconIndex((int) SystemIcon.CorrelationSocialTrade);
                SocialTradeIcon = resourceHandler.Icons.Images[socialTradeIconIndex];

                var tradeMakerIconIndex = resourceHandler.GetIconIndex(ModuleIcon.TradeMaker);
                TradeMakerIcon = resourceHandler.Icons.Images[tradeMakerIconIndex];
                // The dimmed image is derived from the trade maker icon, so both always stay
                // visually paired.
                DimmedTradeMakerIcon = ColorHelper.GetDimmedImage(TradeMakerIcon);
            }

            public Image SocialTradeIcon { get; }

            public Image TradeMakerIcon { get; }

            public Image DimmedTradeMakerIcon { get; }

            /// <summary>
            /// Social trade takes precedence over trade maker. A trade maker ID above 0 gives the
            /// full icon; 0 or less, which the accessor returns for net positions, gives the dimmed
            /// one. Other rows get null.
            /// </summary>
            protected override object FormatValue(int tradeMakerId, PositionModelItemBase position)
            {
                if (position.SocialTradeRelated)
                {
                    return SocialTradeIcon;
                }

                if (position.TradeMakerRelated)
                {
                    return tradeMakerId > 0
                               ? TradeMakerIcon
                               : DimmedTradeMakerIcon;
                }

                return null;
            }
        }

        /// <summary>
        /// Exposure tooltip. Closed rows get null. Instrument types sharing a bit with
        /// ForexExoticOption get the calculation tip plus a note on delta.
        /// </summary>
        private class ExposureTooltipFormatter : OpenPositionPropertyFormatter<object>
        {
            protected override object FormatValue(object propertyValue, PositionModelItemBase modelItem)
            {
                if (!modelItem.IsOpen)
                {
                    return null;
                }

                if (((int)modelItem.InstrumentType & (int)InstrumentTypes.ForexExoticOption) != 0)
                {
                    return modelItem.ExposureInstrumentCurrencyCalculationTip + Environment.NewLine +
                           Strings.TooTtipExposureFXOptionDelta;
                }

                return modelItem.ExposureInstrumentCurrencyCalculationTip;
            }
        }

        private class ExposureBaseCurrencyTooltipFormatter : OpenPositionPropertyFormatter<object>
        {
            /// <summary>
            /// Closed rows get null; otherwise it picks the client-base or account-currency
            /// calculation tip, matching the currency the accessor uses for ExposureBaseCurrency.
            /// </summary>
            protected override object FormatValue(object propertyValue, PositionModelItemBase modelItem)
            {
                if (!modelItem.IsOpen)
                {
                    return null;
                }
                var sb = new StringBuilder();

                sb.Append(modelItem.IsInAllAccountsMode ? modelItem.ExposureClientBaseCurrencyCalculationTip : modelItem.ExposureAccountCurrencyCalculationTip);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Profit/loss tooltip. _column selects the mode: "ProfitLoss" and "TradeProfitLoss"
        /// describe the current P/L, while "LimitPrice" and "StopPrice" estimate P/L at the order
        /// level. _tradeProfitLossOnly picks rate P/L and suppresses the cost and realized lines.
        /// In this file it is built only for the two P/L columns.
        /// </summary>
        internal class ProfitLossTooltipFormatter : OpenPositionPropertyFormatter<object>
        {
            private readonly GridView _gridView;

            private readonly string _column;

            private readonly PriceFormatter _priceFormatter;

            private readonly bool _tradeProfitLossOnly;

            public ProfitLossTooltipFormatter(string column, GridView gridView, bool tradeProfitLossOnly)
            {
                _gridView = gridView;
                _column = column;
                // One PriceFormatter instance formats every price that appears in this tooltip.
                _priceFormatter = new PriceFormatter(true);
                _tradeProfitLossOnly = tradeProfitLossOnly;
            }

            /// <summary>
            /// The value is either an IPrice or a boxed double, and the accessor supplies doubles
            /// for the P/L columns. Any other type throws on the unboxing cast.
            /// </summary>
            protected override object FormatValue(object value, PositionModelItemBase modelItem)
            {
                double priceValue;
                var price = value as IPrice;

                if (price != null)
                {
                    priceValue = price.Value;

                    // Empty-book and pending prices return their status text straight away and
                    // skip the calculation.
                    if (price.PriceType == PriceType.Empty)
                    {
                        if (price.MarketSide == MarketSide.Bid)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
                        }

                        else if (price.MarketSide == MarketSide.Ask)
                        {
                            return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
                        }

                        return ClientStation.Strings.TooltipPriceControlNoMarket;
                    }
                    else if (price.PriceType == PriceType.Pending)
                    {
                        return ClientStation.Strings.TooltipPriceControlPricePending;
                    }
                }
                else
                {
                    priceValue = (double)value;
                }

                // This variable is non-null only for single-position rows; the limit and stop
                // sections use it to read the order levels.
                var netPositionModelItem = modelItem as PositionModelItem;
                var sb = new StringBuilder();
                // A NaN value returns an empty string, so no tooltip text is built for rows
                // without a P/L figure.
                if (!double.IsNaN(priceValue))
                {
                    // Rows that are not open continue only for the two P/L columns; for limit or
                    // stop columns they return an empty string.
                    if (modelItem.IsOpen || _column == "ProfitLoss" || _column == "TradeProfitLoss")
                    {
                        switch (_column)
                        {
                            case "LimitPrice":
                                if (netPositionModelItem != null)
                                {
                                    // The limit section is only written for single positions,
                                    // followed by a blank line.
                                    sb.AppendFormat(Strings.ToolTipLimitSetAt1, _priceFormatter.FormatValue(netPositionModelItem.Limit, modelItem));
                                    sb.Append("\n\n");
                                }
                                break;
                            case "StopPrice":
                                if (netPositionModelItem != null)
                                {
                                    // Trailing stop types show both the stop level and the
                                    // trailing distance; other stop types show the level alone.
                                    switch (netPositionModelItem.StopType)
                                    {
                                        case OrderType.StopPercentTrailing:
                                        case OrderType.StopPointsTrailing:
                                        case OrderType.GuaranteedTrailing:
                                            sb.AppendFormat(Strings.ToolTipTrailingStopSetAt2, _priceFormatter.FormatValue(netPositionModelItem.Stop, modelItem), _priceFormatter.FormatValue(netPositionModelItem.StopDifference, modelItem));
                                            break;
                                        default:
                                            sb.AppendFormat(Strings.ToolTipStopSetAt1, _priceFormatter.FormatValue(netPositionModelItem.Stop, modelItem));
                                            break;
                                    }

                                    sb.Append("\n\n");
                                }
                                break;

                            default:
                                // For the P/L columns, open rows get a current-price label chosen
                                // by their P/L price type. Closed single positions get the
                                // closing-price label. Closed net positions get no header line.
                                string currentPriceString = null;

                                if (modelItem.IsOpen)
                                {
                                    switch (modelItem.ProfitLossPrice)
                                    {
                                        case PositionModelItemBase.ProfitLossPriceType.LastTraded:
                                            currentPriceString = Strings.ToolTipCurrentLastTradedPrice1;
                                            break;
                                        case PositionModelItemBase.ProfitLossPriceType.Mid:
                                            currentPriceString = Strings.ToolTipCurrentMidPrice1;
                                            break;
                                        case PositionModelItemBase.ProfitLossPriceType.BoxedPrice:
                                            currentPriceString = Strings.ToolTipCurrentBoxedPrice1;
                                            break;
                                        case PositionModelItemBase.ProfitLossPriceType.Close:
                                        default:
                                            currentPriceString = modelItem.BuySell == BuySellType.Buy
                                                                     ? Strings.ToolTipCurrentBidPrice1
                                                                     : Strings.ToolTipCurrentAskPrice1;
                                            break;
                                    }
                                }
                                else if (modelItem.PositionType == PositionModelItemBase.PositionTypes.Position)
                                {
                                    currentPriceString = Strings.ToolTipClosingPrice1;
                                }

                                if (!string.IsNullOrEmpty(currentPriceString))
                                {
                                    sb.AppendFormat(currentPriceString,
                                                    _priceFormatter.FormatValue(modelItem.ClosePriceForProfitLossCalculation, modelItem));
                                    sb.Append("\n\n");
                                }
                                break;
                        }

                        // The reference price is the P/L close price, replaced by the stop or
                        // limit level when the tooltip belongs to those columns.
                        var priceForProfitLoss = modelItem.ClosePriceForProfitLossCalculation;

                        if (_column == "StopPrice")
                        {
                            priceForProfitLoss = modelItem.Stop;
                        }
                        else if (_column == "LimitPrice")
                        {
                            priceForProfitLoss = modelItem.Limit;
                        }

                        var netPosModelItem = modelItem as NetPositionModelItem;

                        double profitLoss;
                        // Stop and limit columns recompute P/L at the order level from open price,
                        // costs, figure size and amount, and missing costs give NaN. The P/L
                        // columns use the stored figure.
                        switch (_column)
                        {
                            case "LimitPrice":
                            case "StopPrice":
                                if (modelItem.OpenCostsInstrumentCurrency == null ||
                                    modelItem.CloseCostsInstrumentCurrency == null)
                                {
                                    profitLoss = double.NaN;
                                }
                                else
                                {
                                    var profitLossComponents = ProfitLossCalculationLogic.CalculateProfitLossComponents(
                                        modelItem.BuySell,
                                        modelItem.Open,
                                        priceForProfitLoss,
                                        modelItem.OpenCostsInstrumentCurrency.Total,
                                        modelItem.CloseCostsInstrumentCurrency.Total, 
                                        modelItem.FigureSize,
                                        modelItem.Amount);

                                    // A null result from the calculation is treated as NaN.
                                    profitLoss = profitLossComponents?.Total ?? double.NaN;
                                }   
                                break;

                            default:
                                profitLoss = _tradeProfitLossOnly ? modelItem.RateProfitLossInstrumentCurrency : modelItem.ProfitLossIncludingCostsInstrumentCurrency;
                                break;
                        }

                        // The estimate section only appears when the order covers the whole
                        // position. For example, Amount 10000 with StopAmount 5000 leaves only the
                        // header line in the tooltip.
                        bool showEstAt = true;

                        if (_column == "LimitPrice")
                        {
                            showEstAt &= modelItem.LimitAmount == modelItem.Amount;
                        }
                        if (_column == "StopPrice")
                        {
                            showEstAt &= modelItem.StopAmount == modelItem.Amount;
                        }

                        if (showEstAt)
                        {
                            bool calcAtLimitStop = _column == "LimitPrice" || _column == "StopPrice";

                            string estTotalString;
                            // Zero and NaN fail the > 0 test, so they fall to the loss wording.
                            if (profitLoss > 0)
                            {
                                estTotalString = calcAtLimitStop ? Strings.ToolTipEstimatedTotalProfitIfHit1 : Strings.ToolTipEstimatedTotalProfit1;
                            }
                            else
                            {
                                estTotalString = calcAtLimitStop ? Strings.ToolTipEstimatedTotalLossIfHit1 : Strings.ToolTipEstimatedTotalLoss1;
                            }

                            // Reuses the ProfitLoss column's formatter and passes the absolute
                            // value, so the sign is carried by the profit or loss wording. That
                            // column must exist in the grid. The extra empty argument fills a
                            // second placeholder if the format string has one.
                            IGridItemPropertyFormatter profitLossFormatter = _gridView.GetColumnByName("ProfitLoss").Formatter;
                            sb.AppendFormat(estTotalString, profitLossFormatter.FormatValue(Math.Abs(profitLoss), modelItem), "");
                            sb.Append("\n");

                            // display calculation; do not show profitLossTotalBaseCurrency here because we don't
                            // know whether client base and instrument currency are the same
                            var amount = _gridView.GetColumnByName("Amount").Formatter.FormatValue(modelItem.Amount, modelItem).ToString();

                            // For closed net positions the realized closed P/L replaces the
                            // formula. NaN prints "-" with the profit wording, and exactly 0
                            // prints no line at all.
                            if (netPosModelItem != null && !netPosModelItem.IsOpen)
                            {
                                double closedProfitLossInstrumentCurrency = netPosModelItem.ClosedProfitLossInstrumentCurrency;

                                string totalEstClosedString;
                                if (double.IsNaN(closedProfitLossInstrumentCurrency))
                                {
                                    totalEstClosedString = "-";
                                }
                                else
                                {
                                    totalEstClosedString = profitLossFormatter.FormatValue(Math.Abs(closedProfitLossInstrumentCurrency),
                                        modelItem).ToString();
                                }
                                
                                if(closedProfitLossInstrumentCurrency > 0 ||  double.IsNaN(closedProfitLossInstrumentCurrency))
                                {
                                    sb.AppendFormat(Strings.ToolTipClosedProfit1, totalEstClosedString);
                                }
                                else if (closedProfitLossInstrumentCurrency < 0)
                                {
                                    sb.AppendFormat(Strings.ToolTipClosedLoss1, totalEstClosedString);
                                }
                               
                            }
                            else
                            {
                                // Otherwise the formula line shows amount, reference price and
                                // open price. Net rows also get a label from (price - open) * (-1
                                // for Sell, else 1) > 0: a buy opened at 1.10 with price 1.12
                                // gives +0.02, a profit, and a sell gives -0.02, a loss.
                                var priceString = _priceFormatter.FormatValue(priceForProfitLoss, modelItem).ToString();
                                var openPriceString = _priceFormatter.FormatValue(modelItem.Open, modelItem).ToString();
                                var labelString = "";


                                if (netPosModelItem != null)
                                {
                                    bool profit = ((priceForProfitLoss - modelItem.Open) *
                                                   (modelItem.BuySell == BuySellType.Sell ? -1 : 1)) > 0;
                                    
                                    labelString = profit ? Strings.ToolTipNetPositionOpenProfit : Strings.ToolTipNetPositionOpenLoss;
                                }

                                // When FigureSize is not 1 the calculation line includes it as a
                                // ratio; otherwise the shorter four-argument form is used.
                                if (modelItem.FigureSize != 1)
                                {
                                    sb.AppendFormat(Strings.ToolTipProfitLossCalculationWithRatio5, amount, priceString, openPriceString, modelItem.FigureSize, labelString);
                                }
                                else
                                {
                                    sb.AppendFormat(Strings.ToolTipProfitLossCalculation4, amount, priceString, openPriceString, labelString);
                                }
                            }
                            
                            // Realized and cost lines are only added to the full P/L tooltip, not
                            // the trade-only one.
                            if (!_tradeProfitLossOnly)
                            {
                                // Open net positions with a non-zero realized part show it,
                                // rounded to 2 decimals, as a profit or loss component.
                                if (netPosModelItem != null && netPosModelItem.IsOpen && Math.Abs(netPosModelItem.ClosedProfitLossInstrumentCurrency) > 0)
                                {
                                    sb.Append("\n");
                                    if(netPosModelItem.ClosedProfitLossInstrumentCurrency > 0)
                                    {
                                        sb.AppendFormat(Strings.ToolTipProfitCloseComponent1, Formatting.FormatPrice(netPosModelItem.ClosedProfitLossInstrumentCurrency, 2));
                                    }
                                    else
                                    {
                                        sb.AppendFormat(Strings.ToolTipLossCloseComponent1, Formatting.FormatPrice(Math.Abs(netPosModelItem.ClosedProfitLossInstrumentCurrency), 2));
                                    }
                                }

                                // The open-costs line is added only when the total is non-zero.
                                if (modelItem.OpenCostsInstrumentCurrency != null &&
                                    modelItem.OpenCostsInstrumentCurrency.Total != 0)
                                {
                                    sb.Append("\n");
                                    sb.AppendFormat(Strings.ToolTipOpenCostsSubtraction1,
                                                    Formatting.FormatPrice(modelItem.OpenCostsInstrumentCurrency.Total,
                                                                           2));
                                }

                                // Close costs are labelled as cost to close for open rows. For
                                // closed rows the label is a subtraction when the total is
                                // positive and an addition otherwise; the amount is always shown
                                // as an absolute value.
                                if(modelItem.CloseCostsInstrumentCurrency != null && modelItem.CloseCostsInstrumentCurrency.Total != 0 )
                                {
                                    sb.Append("\n");

                                    sb.AppendFormat(modelItem.IsOpen ? 
                                        Strings.ToolTipCostToCloseSubtraction1 : 
                                        modelItem.CloseCostsInstrumentCurrency.Total > 0
                                        ? Strings.ToolTipCloseCostsSubtraction1
                                        : Strings.ToolTipCloseCostsAdition1,
                                        Formatting.FormatPrice(Math.Abs(modelItem.CloseCostsInstrumentCurrency.Total), 2));
                                }
                            }
                        }
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Trade-idea tooltip. Social-trade rows get a net-position or position/order text.
        /// Trade-maker rows with an ID above 0 get the ID in the text; the rest get the
        /// net-position text. All others get an empty string.
        /// </summary>
        private class TradeIdeaTooltipFormatter : OpenPositionPropertyFormatter<int>
        {
            protected override object FormatValue(int propertyValue, PositionModelItemBase modelItem)
            {
                if (modelItem.SocialTradeRelated)
                {
                    return modelItem is NetPositionModelItem
                        ? Strings.SocialTradeNetPositionRelated
                        : Strings.SocialTradePositionOrOrderRelated;
                }

                if (modelItem.TradeMakerRelated)
                {
                    return propertyValue > 0
                               ? string.Format(Strings.TradeMakerPositionRelated1, propertyValue)
                               : Strings.TradeMakerNetPositionRelated;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Premium tooltip. It writes the same current-price header as the P/L tooltip, then the
        /// premium formatted by the Premium column's own formatter, then an amount-times-price line
        /// that includes the figure size when it is not 1.
        /// </summary>
        private class PremiumTooltipFormatter : OpenPositionPropertyFormatter<object>
        {           
            private readonly GridView _gridView;

            private readonly PriceFormatter _priceFormatter;

            public PremiumTooltipFormatter(GridView gridView)
            {
                _gridView = gridView;
                _priceFormatter = new PriceFormatter(true);
            }

            protected override object FormatValue(object value, PositionModelItemBase modelItem)
            {
                double priceValue;
                var price = value as IPrice;

                if (price != null)
                {
                    priceValue = price.Value;
                }
                else
                {
                    // Any value that is not an IPrice must be a boxed double, otherwise the
                    // unboxing cast throws.
                    priceValue = (double)value;
                }

                var sb = new StringBuilder();
                // A NaN value or a missing model item returns an empty string.
                if (!double.IsNaN(priceValue) && modelItem != null)
                {
                    string currentPriceString;

                    if (modelItem.IsOpen)
                    {
                        switch (modelItem.ProfitLossPrice)
                        {
                            case PositionModelItemBase.ProfitLossPriceType.LastTraded:
                                currentPriceString = Strings.ToolTipCurrentLastTradedPrice1;
                                break;
                            case PositionModelItemBase.ProfitLossPriceType.Mid:
                                currentPriceString = Strings.ToolTipCurrentMidPrice1;
                                break;
                            case PositionModelItemBase.ProfitLossPriceType.BoxedPrice:
                                currentPriceString = Strings.ToolTipCurrentBoxedPrice1;
                                break;
                            case PositionModelItemBase.ProfitLossPriceType.Close:
                            default:
                                currentPriceString = modelItem.BuySell == BuySellType.Buy
                                                         ? Strings.ToolTipCurrentBidPrice1
                                                         : Strings.ToolTipCurrentAskPrice1;
                                break;
                        }
                    }
                    else
                    {
                        // Unlike the P/L tooltip, every row that is not open, single or net, gets
                        // the closing-price label here.
                        currentPriceString = Strings.ToolTipClosingPrice1;
                    }

                    sb.AppendFormat(currentPriceString, _priceFormatter.FormatValue(modelItem.ClosePriceForProfitLossCalculation, modelItem));
                    sb.Append("\n\n");


                    // display calculation; do not show profitLossTotalBaseCurrency here because we don't
                    // know whether client base and instrument currency are the same
                    sb.AppendFormat(Strings.ToolTipPremium1, _gridView.GetColumnByName("Premium").Formatter.FormatValue(modelItem.ClosePremium, modelItem));
                    sb.Append("\n");
                    var amount = _gridView.GetColumnByName("Amount").Formatter.FormatValue(modelItem.Amount, modelItem).ToString();
                    var priceString = _priceFormatter.FormatValue(modelItem.ClosePriceForProfitLossCalculation, modelItem).ToString();


                    if (modelItem.FigureSize != 1)
                    {
                        sb.AppendFormat(Strings.ToolTipPremiumCalculationWithRatio3, amount, priceString, modelItem.FigureSize);
                    }
                    else
                    {
                        sb.AppendFormat(Strings.ToolTipPremiumCalculation2, amount, priceString);
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Tells the view model which single positions sit under which net position. It holds a
        /// snapshot of all items keyed by ItemId, which must be refreshed before the view model is
        /// touched; both refresh paths do this first.
        /// </summary>
        class PositionsLinkageProvider : BaseItemLinkageProvider<PositionModelItemBase>
        {
            /// <summary>
            /// Keyed by ItemId; if two items share an ID, the later one overwrites the earlier in
            /// the snapshot.
            /// </summary>
            private readonly Dictionary<string, PositionModelItemBase> _positionsById = new Dictionary<string, PositionModelItemBase>();

            internal IEnumerable<PositionModelItemBase> Positions
            {
                set
                {
                    // Each assignment replaces the whole snapshot rather than merging into it.
                    _positionsById.Clear();

                    foreach (var pos in value)
                    {
                        _positionsById[pos.ItemId] = pos;
                    }
                }
            }

            /// <summary>
            /// Net positions are always top-level. A single position's parent is found by using its
            /// NetPositionId as an ItemId key, so a net position's ItemId must equal the
            /// NetPositionId of its children. No match leaves the position top-level.
            /// </summary>
            public override PositionModelItemBase GetParentItemInternal(PositionModelItemBase item)
            {
                if (item.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
                {
                    return null;
                }

                PositionModelItemBase parent;
                // TryGetValue leaves parent null on a miss. A null NetPositionId would throw,
                // since Dictionary rejects null keys.
                _positionsById.TryGetValue(item.NetPositionId, out parent);
                if (parent != null)
                {
                    return parent;
                }
                return null;
            }

            public override bool HasLinkedItems
            {
                get { return true; }
            }

            /// <summary>
            /// Children are collected by a linear scan over every item, matching NetPositionId and
            /// keeping only single positions. Single-position rows always get an empty list.
            /// </summary>
            public override List<PositionModelItemBase> GetLinkedItemsInternal(PositionModelItemBase item)
            {
                var childItems = new List<PositionModelItemBase>();
                if (item.PositionType == PositionModelItemBase.PositionTypes.NetPosition)
                {
                    foreach (var childItem in _positionsById.Values)
                    {
                        if (childItem.NetPositionId == item.NetPositionId && 
                            childItem.PositionType == PositionModelItemBase.PositionTypes.Position)
                        {
                            childItems.Add(childItem);
                        }
                    }
                }

                return childItems;
            }
        }

        /// <summary>
        /// Marks the grouped instrument-details column as empty for a row when every sub-column
        /// value is null. This depends on the accessor returning null for details that do not
        /// apply.
        /// </summary>
        private class PositionInfoEmptyPropertyProvider : IGridItemEmptyColumnProvider
        {
            private readonly GridView _gridView;

            internal PositionInfoEmptyPropertyProvider(GridView gridView)
            {
                _gridView = gridView;
            }

            public bool IsColumnEmpty(IGridItem gridItem, GridViewColumn column)
            {
                // The group is recognised by its Name, the localized heading set in CreateColumns;
                // both places must use the same string. All other columns are never reported
                // empty.
                if (column.Name == Strings.HeadingTitleInstrumentDetails)
                {
                    var groupColumn = (GridViewGroupedColumn)column;

                    foreach (GridViewColumn c in groupColumn.Columns)
                    {
                        var value = _gridView.GetCellValueFromObjectModel(gridItem, c);

                        if (value != null)
                        {
                            return false;
                        }
                    }
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Static helpers for cell colouring and for the stop and limit progress bars, shared by
        /// GridView_CellStyling and the button color providers.
        /// </summary>
        public sealed class PositionDrawUtils
        {
            public static bool HighlightNegativeValue(double value)
            {
                // Strictly below zero: 0 is not highlighted, and NaN is not either, because
                // comparisons with NaN are false.
                return value < 0;
            }

            public static bool HighlightNegativeProfitLossBaseCurrency(PositionModelItemBase item)
            {
                return HighlightNegativeValue(item.ProfitLossIncludingCosts);
            }

            public static bool HighlightNegativeProfitLoss(PositionModelItemBase item)
            {
                return HighlightNegativeValue(item.ProfitLossIncludingCostsInstrumentCurrency);
            }

            public static bool HighlightNegativeTradeProfitLossBaseCurrency(PositionModelItemBase item)
            {
                return HighlightNegativeValue(item.RateProfitLoss);
            }

            public static bool HighlightNegativeTradeProfitLoss(PositionModelItemBase item)
            {
                return HighlightNegativeValue(item.RateProfitLossInstrumentCurrency);
            }

            public static bool HighlightNegativePercentPrice(IPositionModelItem item)
            {
                return HighlightNegativeValue(item.PercentPrice);
            }

            public static bool HighlightNegativePipsDifference(PositionModelItemBase item)
            {
                return HighlightNegativeValue(item.PipsDifference.Value);
            }

            public static Color GetStopColor(PositionModelItemBase item, Color baseColor)
            {
                // Returns the configured stop colour from resources for every row.
                return ClientStation.Resources.GetColor(ColorType.OpenPositionStop);
            }

            /// <summary>
            /// Returns how far the close price is from the stop, as a fraction of the highlight
            /// extent: 1 means far away or no data, and 0 means at or through the stop. For a buy
            /// with stop 100, close 102 and extent 4, the start is 104, close is inside it, and the
            /// result is (102-100)/4 = 0.5. Close 105 gives 1, close 99 gives 0.
            /// </summary>
            public static float GetDistanceToStop(PositionModelItemBase item)
            {
                if (item != null && !double.IsNaN(item.Stop) && !double.IsNaN(item.Close))
                {
                    var distanceExtent = GetOrderHighlightDistanceExtent(item, false);

                    if (item.BuySell == BuySellType.Sell)
                    {
                        var deltaToStop = item.Stop - item.Close;
                        var minimumPointForStop = item.Stop - distanceExtent;

                        if (item.Close >= minimumPointForStop)
                        {
                            // The Max clamps crossings to 0; the preceding range check already
                            // keeps the ratio at or below 1.
                            return (float)Math.Max(0, deltaToStop / distanceExtent);
                        }
                    }
                    else
                    {
                        var deltaToStop = item.Close - item.Stop;
                        var maximumPointForStop = item.Stop + distanceExtent;

                        if (item.Close <= maximumPointForStop)
                        {
                            return (float)Math.Max(0, deltaToStop / distanceExtent);
                        }
                    }
                }
                return 1.0f;
            }


            /// <summary>
            /// Works out the price distance over which a stop or limit bar fills. Trailing stops
            /// use their own StopDifference; otherwise the instrument defaults are made absolute.
            /// If both levels exist and are closer than the sum of distances, the extents shrink:
            /// for stop 2 and limit 3 with a gap of 4, the factor is 4/5, giving extents 1.6 and
            /// 2.4.
            /// </summary>
            private static double GetOrderHighlightDistanceExtent(PositionModelItemBase item, bool isLimit)
            {
                // Any Trailing bit in StopType counts as a trailing stop with its own defined
                // distance.
                var hasDefinedDistanceParams = (item.StopType & OrderType.Trailing) > 0;

                var priceDistanceData = ClientStation.Shell.Instruments.GetPriceDistanceData(item.InstrumentData);
                var rawDefaultStopDistance = priceDistanceData.StopLossDistance;
                var rawDefaultLimitDistance = priceDistanceData.TakeProfitDistance;

                var stopLossDistance = hasDefinedDistanceParams
                                        ? item.StopDifference
                                        : GetAbsoluteDistance(item, 
                                            rawDefaultStopDistance, 
                                            priceDistanceData.StopLossDistanceFormat);

                var takeProfitDistance = GetAbsoluteDistance(item, 
                                            rawDefaultLimitDistance, 
                                            priceDistanceData.TakeProfitDistanceFormat);

                var stopLossMaxDistanceExtent = stopLossDistance;

                var takeProfitMaxDistanceExtent = takeProfitDistance;

                if (!double.IsNaN(item.Limit) && !double.IsNaN(item.Stop)) // both present
                {
                    var distanceBetweenOppositeThresholds = Math.Abs(item.Limit - item.Stop);
                    var combinedDistance = stopLossDistance + takeProfitDistance;

                    if (distanceBetweenOppositeThresholds < combinedDistance)
                    {
                        if (hasDefinedDistanceParams)
                        {
                            // With a trailing stop the stop extent is kept and the limit gets the
                            // remainder: trailing distance 2, gap 4 and combined 5 give a limit
                            // extent of 2.
                            takeProfitMaxDistanceExtent = distanceBetweenOppositeThresholds - stopLossDistance;
                        }
                        else
                        {
                            stopLossMaxDistanceExtent *= distanceBetweenOppositeThresholds / combinedDistance;
                            takeProfitMaxDistanceExtent *= distanceBetweenOppositeThresholds / combinedDistance;
                        }
                    }
                }
                else // only one is defined, or neither is defined
                {
                    // With only one level, the extent is capped at the distance from the open
                    // price to that level when it is positive and below the default. A buy opened
                    // at 100 with limit 101.5 and default 3 gets an extent of 1.5.
                    if (isLimit) // getting highlight distance for limit order
                    {
                        var distanceBetweenOpenAndLimit = item.BuySell == BuySellType.Sell
                                                        ? item.Open - item.Limit
                                                        : item.Limit - item.Open;

                        if (distanceBetweenOpenAndLimit < takeProfitDistance && distanceBetweenOpenAndLimit > 0)
                        {
                            takeProfitMaxDistanceExtent = distanceBetweenOpenAndLimit;
                        }
                    }
                    else if (!hasDefinedDistanceParams) // getting highlight distance for stop order
                    {
                        var distanceBetweenOpenAndStop = item.BuySell == BuySellType.Sell
                                                        ? item.Stop - item.Open
                                                        : item.Open - item.Stop;

                        if (distanceBetweenOpenAndStop < stopLossDistance && distanceBetweenOpenAndStop > 0)
                        {
                            stopLossMaxDistanceExtent = distanceBetweenOpenAndStop;
                        }
                    }
                }

                // Only one of the two computed extents is returned, chosen by isLimit.
                return isLimit ? takeProfitMaxDistanceExtent : stopLossMaxDistanceExtent;
            }

            /// <summary>
            /// Converts a default distance to price units. Percent: close * raw / 100, so close 200
            /// at 1.5 gives 3. Pips: tick size at the close price * raw. Points and anything else:
            /// raw * 10^-Decimals, so 25 with 4 decimals gives 0.0025.
            /// </summary>
            private static double GetAbsoluteDistance(PositionModelItemBase item, double rawDefaultDistance, DistanceFormat distanceFormat)
            {
                double priceDistance;

                switch (distanceFormat)
                {
                    case DistanceFormat.Percent:
                        priceDistance = ((item.Close) * rawDefaultDistance) / 100;
                        break;
                    
                    case DistanceFormat.Pips:
                        var tickSize = item.InstrumentData.GetTickSize(item.Close);
                        priceDistance = tickSize * rawDefaultDistance;
                        break;

                    case DistanceFormat.Points:
                    default:
                        priceDistance = rawDefaultDistance * Math.Pow(10, -item.InstrumentData.Decimals);
                        break;
                }

                return priceDistance;
            }

            public static Color GetLimitColor(PositionModelItemBase item, Color baseColor)
            {
                // Returns the configured limit colour from resources for every row.
                return ClientStation.Resources.GetColor(ColorType.OpenPositionLimit);
            }

            /// <summary>
            /// Returns progress toward the limit from 0 (far away or no data) to 1 (at or beyond
            /// it). For a buy with limit 110 and extent 4, the bar starts at 106: close 108 gives
            /// (108-106)/4 = 0.5, close 112 is capped at 1, and close 105 lies outside the range
            /// and gives 0. Sells mirror this above the limit.
            /// </summary>
            public static float GetProgressToLimit(PositionModelItemBase item)
            {
                if (item != null && !double.IsNaN(item.Limit) && !double.IsNaN(item.Close))
                {
                    var distanceExtent = GetOrderHighlightDistanceExtent(item, true);

                    if (item.BuySell == BuySellType.Sell)
                    {
                        var minimumPointForLimit = item.Limit + distanceExtent;
                        var deltaToLimit = minimumPointForLimit - item.Close;
                        if (item.Close <= minimumPointForLimit)
                        {
                            return (float)Math.Min(1, deltaToLimit / distanceExtent);
                        }
                    }
                    else
                    {
                        var maximumPointForLimit = item.Limit - distanceExtent;
                        var deltaToLimit = item.Close - maximumPointForLimit;

                        if (item.Close >= maximumPointForLimit)
                        {
                            return (float)Math.Min(1, deltaToLimit / distanceExtent);
                        }
                    }
                }
                return 0.0f;
            }
        }

        public event EventHandler SelectionChanged;

        public event EventHandler<ItemClickedEventArgs> ItemDoubleClicked;

        public event EventHandler<GridButtonClickedEventArgs> ItemButtonClicked;

        /// <summary>
        /// Tracks which model items are currently on screen and feeds them to the positions list as
        /// ItemsInView whenever the visible rows change.
        /// </summary>
        private readonly GridViewVisibleRowsObserver<PositionModelItemBase> _visibleRowsObserver;

        /// <summary>
        /// View model over the positions list's AllItems, using the custom accessor and ItemId as
        /// the row key.
        /// </summary>
        private readonly ObjectViewModel<PositionModelItemBase> _gridViewModel;

        /// <summary>
        /// Flashes rows by ItemId when the list reports highlighted additions or updates.
        /// </summary>
        private readonly GridViewItemHighlighter _positionItemHighlighter;
        
        /// <summary>
        /// Shared by the view model for tree building and by the open-price tooltip for child
        /// lookups.
        /// </summary>
        private readonly PositionsLinkageProvider _positionsLinkageProvider;

        /// <summary>
        /// Columns refreshed by NotifyExchangeRateChanged; these are the two base-currency values
        /// that depend on a rate.
        /// </summary>
        private static readonly List<string> s_exchangeRateRelatedColumns = new List<string>
        {
            "ProfitLossBaseCurrency",
            "ExposureBaseCurrency",
        };

        /// <summary>
        /// Columns refreshed on every price tick. A new price-derived column must be listed here,
        /// or it will only update when the positions list itself changes.
        /// </summary>
        private static readonly List<string> s_priceRelatedColumns = new List<string>
        {            
            "ClosePrice",
            "Delay",
            "Premium",
            "Exposure",
            "ExposureBaseCurrency",
            "ProfitLoss",
            "ProfitLossBaseCurrency",
            "TradeProfitLoss",
            "TradeProfitLossBaseCurrency",
            "PercentPrice",
            "PipsDifference",
            "LimitPrice",
            "StopPrice",
            "OpenPositionDetails",
            "OpenInterest",
            "VolatilityMid",
            "Delta",
            "Gamma",
            "Theta",
            "Vega"
        };
        
        /// <summary>
        /// Columns whose on-screen formatter is reused in exports by CustomiseExportView; names
        /// without a matching column are skipped there.
        /// </summary>
        private static readonly List<string> s_forceFormatColumns = new List<string>
        {
            "PositionId",
            "Instrument",
            "Description",
            "Symbol",

            "LongShort",
            "Market",
            "Status",
            "Amount",  
            
            "OpenInterest",
            
            "Premium",
            "ProfitLoss",
            "ProfitLossBaseCurrency",
            "TradeProfitLoss",
            "TradeProfitLossBaseCurrency",

            "Exposure",
            "ExposureBaseCurrency",

            "PipsDifference",
            "PercentPrice",
            "VolatilityMid",
            "Delta",
            "Gamma",
            "Theta",
            "Vega",
        };

        /// <summary>
        /// One instance serves the strike and both barrier columns, so the instrument handler given
        /// to ProvideInstrumentHandler applies to all three.
        /// </summary>
        private readonly StrikePriceFormatter _strikeAndBarrierPriceFormatter = new StrikePriceFormatter();

        /// <summary>
        /// Sort helpers tied to specific columns; they are created in CreateColumns and disposed in
        /// Dispose.
        /// </summary>
        private AssociatedColumnsSortHelper _marketIconSortHelper;
        
        private OneOffColumnSortHelper _profitLossBaseCurrencyColSortHelper;

        private OneOffColumnSortHelper _tradingProfitLossBaseCurrencyColSortHelper;

        private OneOffColumnSortHelper _pctPriceColSortHelper;

        private OneOffColumnSortHelper _pctPipsColSortHelper;

        private OneOffColumnSortHelper _exposureColSortHelper;

        /// <summary>
        /// Set when Default is pressed on the group tab; read after the selector dialog closes with
        /// OK to reset the sort to Instrument.
        /// </summary>
        private bool _userClickedGroupDefaultButton;

        private OpenPositionsList _positionsList;

        private string _baseCurrency;

        /// <summary>
        /// Starts enabled, matching the Account entry the constructor places in
        /// DynamicFieldVisibility.
        /// </summary>
        private bool _accountColumnEnabled = true;

        /// <summary>
        /// Order matters: the accessor and row key are set first, the linkage provider is attached
        /// before any data arrives, and columns exist before the highlighter, sorts, groups and
        /// handlers that refer to them. Data only flows once PositionsList is assigned.
        /// </summary>
        public OpenPositionsGridView()
        {
            // Rows start collapsed, so net positions hide their children until expanded, and
            // ItemId is the key used by FindItemForKey and the highlighter.
            _gridViewModel = new ObjectViewModel<PositionModelItemBase>
            {
                RowCountMethod = RowCountMethod.ComplexRowCount,
                PropertyAccessor = new OpenPositionsViewItemAccessor(),
                RowKeyPropertyName = "ItemId",
                AreRowsCollapsed = true
            };
            GridView.ViewModel = _gridViewModel;
            _positionsLinkageProvider = new PositionsLinkageProvider();
            _gridViewModel.ItemLinkageProvider = _positionsLinkageProvider;
            // Account is registered as a dynamic-visibility column before the columns are created.
            GridView.DynamicFieldVisibility["Account"] = true;
            CreateColumns();

            _positionItemHighlighter = new GridViewItemHighlighter(GridView);

            // Default view: sorted by symbol ascending and grouped by market.
            _gridViewModel.ApplySorts(new GridSortDescriptions
            {
                new GridSortDescription("Symbol", SortOrder.Ascending)
            });
            _gridViewModel.ApplyGroups(new GridGroupDescriptions
            {
                new GridGroupDescription("Market", SortOrder.Ascending)
            });

            GridView.PersistenceStateChanged += GridView_PersistenceStateChanged;
            GridView.CellStyling += GridView_CellStyling;
            GridView.RowDragged += GridView_RowDragged;
            GridView.ClipboardDataConstructed += GridView_ClipboardDataConstructed;
            _gridViewModel.SelectionChanged += _gridViewModel_SelectionChanged;
            GridView.CellMouseClick += GridView_CellMouseClick;
            GridView.CellMouseMove += GridView_CellMouseMove;            
            GridView.CellDoubleClick += GridView_CellDoubleClick;

            // The observer is created last and may fire before PositionsList is set; its handler
            // ignores calls until a list exists.
            _visibleRowsObserver = new GridViewVisibleRowsObserver<PositionModelItemBase>(GridView);
            _visibleRowsObserver.RowsChanged += VisibleRowsObserver_RowsChanged;
        }

        /// <summary>
        /// Read by the stop and limit color providers on every paint, so changing it takes effect
        /// at the next repaint.
        /// </summary>
        public bool ShowProgressBarsOnRelatedOrders { get; set; }

        /// <summary>
        /// Setting the base currency rewrites three column headers and invalidates those columns.
        /// The P/L base-currency tooltips read this property when they are shown.
        /// </summary>
        public string BaseCurrency
        {
            get
            {
                return _baseCurrency;
            }
            set
            {
                _baseCurrency = value;
                GridViewColumn plBaseCol = GridView.GetColumnByName("ProfitLossBaseCurrency");
                plBaseCol.HeaderText = GetBaseCurrencyProfitLossBaseHeaderText(value);
                GridView.InvalidateColumn("ProfitLossBaseCurrency");

                GridViewColumn tradePlBaseCol = GridView.GetColumnByName("TradeProfitLossBaseCurrency");
                tradePlBaseCol.HeaderText = GetBaseCurrencyTradeProfitLossBaseHeaderText(value);
                GridView.InvalidateColumn("TradeProfitLossBaseCurrency");

                GridViewColumn exposureCol = GridView.GetColumnByName("ExposureBaseCurrency");
                exposureCol.HeaderText = GetBaseCurrencyExposureHeaderText(value);
                GridView.InvalidateColumn("ExposureBaseCurrency");
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool AccountColumnEnabled
        {
            get
            {
                return _accountColumnEnabled;
            }
            set
            {
                if (_accountColumnEnabled == value)
                {
                    return;
                }

                _accountColumnEnabled = value;
                GridView.SetDynamicColumnVisibility("Account", _accountColumnEnabled);
                GridView.Columns["Account"].AppearsInGroupSelector = _accountColumnEnabled;

                if (GridView.ViewModel != null && GridView.ViewModel.GroupDescriptions != null)
                {
                    // account column removed, so remove it from group collection as well
                    GridGroupDescriptions currentGroupDescrs = GridView.ViewModel.GroupDescriptions;
                    // The lookup is by property name; if the view is not grouped by Account, the
                    // groups are left untouched.
                    GridGroupDescription accountGroupDescr = currentGroupDescrs.GetGroupDescriptionByPropertyName("Account");
                    if (accountGroupDescr != null)
                    {
                        currentGroupDescrs.Remove(accountGroupDescr);
                        GridView.ViewModel.ApplyGroups(currentGroupDescrs);
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool MultiClient
        {
            private get;
            set;
        }

        /// <summary>
        /// Shows or hides AllocationKey dynamically. Whether it is listed in the column selector
        /// follows MultiClient at the moment of setting, so MultiClient should be set first.
        /// </summary>
        public bool BlockTradingAccount
        {
            set
            {
                GridView.SetDynamicColumnVisibility("AllocationKey", value);
                GridView.GetColumnByName("AllocationKey").AppearsInColumnSelector = MultiClient;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ItemHighlightDuration HighlightDuration
        {
            get
            {
                return _positionItemHighlighter.HighlightDuration;
            }
            set
            {
                _positionItemHighlighter.HighlightDuration = value;
            }
        }

        public bool HighlightFade
        {
            get
            {
                return _positionItemHighlighter.FadeHighlight;
            }
            set
            {
                _positionItemHighlighter.FadeHighlight = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public OpenPositionsList PositionsList
        {
            get
            {
                return _positionsList;
            }
            set
            {
                if (_positionsList != null)
                {
                    _positionsList.ListChanged -= OpenPositionsList_ListChanged;
                    _positionsList.PriceChanged -= PositionsList_PriceChanged;
                }

                _positionsList = value;

                if (_positionsList != null)
                {
                    _positionsList.ListChanged += OpenPositionsList_ListChanged;
                    _positionsList.PriceChanged += PositionsList_PriceChanged;
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Returns a new list of the selected model objects on each call, cast to
        /// PositionModelItemBase.
        /// </summary>
        public List<PositionModelItemBase> SelectedItems
        {
            get
            {
                return _gridViewModel.SelectedModelObjects.ConvertAll(i => (PositionModelItemBase)i);
            }
        }

        /// <summary>
        /// Selection restricted to highlighted rows, which is what the clipboard handler exports.
        /// </summary>
        public List<PositionModelItemBase> SelectedItemsHighlightedOnly
        {
            get
            {
                return _gridViewModel.SelectedModelObjectsHighlightedOnly
                    .ConvertAll(i => (PositionModelItemBase)i);
            }
        }

        /// <summary>
        /// Sums DisplayRowCount over top-level items, so expanded children are counted through
        /// their net-position parent.
        /// </summary>
        public int DisplayRowCount
        {
            get
            {
                return _gridViewModel.TopLevelItems.Sum(item => item.DisplayRowCount);
            }
        }

        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnItemDoubleClicked(ItemClickedEventArgs e)
        {
            if (ItemDoubleClicked != null)
            {
                ItemDoubleClicked(this, e);
            }
        }

        private void OnGridButtonClicked(GridButtonClickedEventArgs args)
        {
            if (ItemButtonClicked != null)
            {
                ItemButtonClicked(this, args);
            }
        }

        /// <summary>
        /// If the clicked column is a group, the sub-column under the mouse is found, and TradeIdea
        /// raises a button event only for trade-maker rows. A click on the details column raises an
        /// event when details are available. Neither event carries a ControlLocation.
        /// </summary>
        private void GridView_CellMouseClick(object sender, CellMouseEventArgs e)
        {
            var group = GridView.GetColumnByName(e.ColumnName) as GridViewGroupedColumn;

            if (group != null)
            {
                var item = group.GetColumn(e.GridItem, e.Location);

                if (item != null && item.Name == "TradeIdea")
                {
                    var rowItem = e.GridItem as IGridRowItem;
                    if (rowItem != null)
                    {
                        var positionItemBase = rowItem.WrappedObject as PositionModelItemBase;
                        if (positionItemBase != null && positionItemBase.TradeMakerRelated)
                        {
                            OnGridButtonClicked(new GridButtonClickedEventArgs
                            {
                                ModelItem = positionItemBase,
                                Column = "TradeIdea",
                            });
                        }
                    }
                }
            }

            if (e.ColumnName == "OpenPositionDetails")
            {
                var rowItem = e.GridItem as IGridRowItem;
                if (rowItem != null)
                {
                    var pmi = rowItem.WrappedObject as PositionModelItemBase;
                    if (IsPositionDetailsAvailable(pmi))
                    {
                        OnGridButtonClicked(new GridButtonClickedEventArgs
                        {
                            ModelItem = pmi,
                            Column = "OpenPositionDetails"
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor over details cells that can be clicked and over the context menu
        /// button column.
        /// </summary>
        private void GridView_CellMouseMove(object sender, CellMouseEventArgs e)
        {
            switch (e.ColumnName)
            {
                case "OpenPositionDetails":
                    var rowItem = e.GridItem as IGridRowItem;
                    if (rowItem != null)
                    {
                        var pmi = rowItem.WrappedObject as PositionModelItemBase;
                        if (IsPositionDetailsAvailable(pmi))
                        {
                            Cursor.Current = Cursors.Hand;
                        }
                    }
                    break;

                case "ContextMenuButton":

                    Cursor.Current = Cursors.Hand;

                    break;
            }
        }

        /// <summary>
        /// Row index -1 (the header) is ignored, and display entries that are not IGridRowItem,
        /// such as group headers, are skipped.
        /// </summary>
        private void GridView_CellDoubleClick(object sender, CellEventArgs e)
        {
            if (e.RowIndex != -1)
            {
                var rowItem = GridView.ViewModel.DisplayList[e.RowIndex] as IGridRowItem;

                if (rowItem != null)
                {
                    // A direct cast: every row item's wrapped object is expected to be a
                    // PositionModelItemBase.
                    var modelItem = (PositionModelItemBase)rowItem.WrappedObject;
                    OnItemDoubleClicked(new ItemClickedEventArgs
                    {
                        ModelItem = modelItem
                    });
                }
            }
        }

        public void NotifyExchangeRateChanged(PositionModelItemBase item)
        {
            // Refreshes only the rate-dependent columns for one item instead of the whole row.
            _gridViewModel.ItemPropertiesChanged(item, s_exchangeRateRelatedColumns);
        }

        public GridViewState GetGridState()
        {
            return GridView.GetState();
        }

        public void SetGridState(GridViewState state)
        {
            // Old column entries are read from the saved state before it is applied, so they can
            // be mapped onto current columns afterwards.
            var mktValue = state.ColumnDefinitions.Find(i => i.Name == "MarketValue");
            var limitPriceColState = state.ColumnDefinitions.Find(i => i.Name == "LimitPrice");
            var stopPriceColState = state.ColumnDefinitions.Find(i => i.Name == "StopPrice");
            var orderCountColState = state.ColumnDefinitions.Find(i => i.Name == "OrderCount");

            GridView.SetState(state);

            // map old market value column to new exposure and premium columns
            if (mktValue != null)
            {
                // A hidden MarketValue hides both Exposure and Premium; a visible one places both
                // at its old display index.
                if (!mktValue.Visible)
                {
                    GridView.GetColumnByName("Exposure").Visible = mktValue.Visible;
                    GridView.GetColumnByName("Premium").Visible = mktValue.Visible;
                }
                else
                {
                    GridView.GetColumnByName("Exposure").DisplayIndex = mktValue.DisplayIndex;
                    GridView.GetColumnByName("Premium").DisplayIndex = mktValue.DisplayIndex;
                }
            }

            // When the saved state has no OrderCount entry, that column goes right after the
            // rightmost visible of LimitPrice and StopPrice: limit at 7 and stop at 9 put it at
            // 10. With neither visible it keeps its default place.
            if (orderCountColState == null)
            {
                int maxDisplayedIndex = -1;

                if (limitPriceColState != null && limitPriceColState.Visible)
                {
                    maxDisplayedIndex = limitPriceColState.DisplayIndex;
                }

                if (stopPriceColState != null && stopPriceColState.Visible && stopPriceColState.DisplayIndex > maxDisplayedIndex)
                {
                    maxDisplayedIndex = stopPriceColState.DisplayIndex;
                }

                if (maxDisplayedIndex >= 0)
                {
                    GridView.GetColumnByName("OrderCount").DisplayIndex = maxDisplayedIndex + 1;
                }
            }
        }

        public void SelectAll()
        {
            GridView.SelectAll();
        }

        public void CopySelectedItemsToClipboard()
        {
            GridView.CopySelectedItemsToClipboard();
        }

        public override void CustomiseExportViewForHtml(ExportView view)
        {
            // HTML exports use the same customisation as other exports.
            CustomiseExportView(view);
        }

        public override void CustomiseExportView(ExportView view)
        {
            // force formatter for certain columns
            foreach (string columnName in s_forceFormatColumns)
            {
                // Columns listed but absent from the grid are skipped rather than failing the
                // export.
                GridViewColumn column = GridView.GetColumnByName(columnName);
                if (column == null)
                {
                    continue;
                }

                view.SetColumnFormatter(columnName, column.Formatter);
            }

            // Icon and button columns carry no useful text, so they are hidden in exports.
            view.SetColumnVisibility("InstrumentTypeIcon", false);
            view.SetColumnVisibility("ExerciseMethod", false);
            view.SetColumnVisibility("Delay", false);
            view.SetColumnVisibility("Exercise", false);
            view.SetColumnVisibility("OpenPositionDetails", false);
            view.SetColumnVisibility("TradeIdea", false);
            view.SetColumnVisibility("LockedByBackoffice", false);
            view.SetColumnVisibility("ContextMenuButton", false);

            // Dates and prices get dedicated export formatters in place of the on-screen icon or
            // button formatting.
            view.SetColumnFormatter("OptionType", new OptionTypeFormatter());
            view.SetColumnFormatter("ValueDate", new ValueDateFormatter());
            view.SetColumnFormatter("Expiry", new DateFormatter(DateTimeFormatFlags.LocalDateAndTime));
            view.SetColumnFormatter("ForwardDate", new DateFormatter(DateTimeFormatFlags.LocalDateAndTime));
            view.SetColumnFormatter("NoticeDate", new DateFormatter(DateTimeFormatFlags.LocalDateAndTime));

            // force formatter for certain columns
            view.SetColumnFormatter("OpenPrice", new IPriceFormatter());
            // Stop and limit export the price value, while open and close prices use the full
            // price formatter.
            view.SetColumnFormatter("StopPrice", new IPriceValueFormatter());
            view.SetColumnFormatter("ClosePrice", new IPriceFormatter());
            view.SetColumnFormatter("LimitPrice", new IPriceValueFormatter());
            view.SetColumnFormatter("Strike", new StrikePriceFormatter());

            // ensure that, if empty, strike and Fx exotic options etc are still displayed
            view.SetMandatoryVisibleColumnHeaders(Constants.ForexExoticOptions, "Strike");
        }

        /// <summary>
        /// Returns the screen rectangle of the cell just right of the details column (DisplayIndex
        /// + 1). The model item must have a row in the view, since the lookup result is
        /// dereferenced directly.
        /// </summary>
        public Rectangle GetPositionDetailsRectangle(PositionModelItemBase modelItem)
        {
            var gridItem = _gridViewModel.FindRowItemForModelItem(modelItem);
            return GridView.RectangleToScreen(GridView.GetCellBounds(gridItem.DisplayListIndex,
                GridView.GetColumnByName("OpenPositionDetails").DisplayIndex + 1));
        }

        /// <summary>
        /// Before the dialog opens, dynamic columns are set to the user's own choice so the dialog
        /// shows those preferences, then the dynamic rules are reapplied. On OK the choices are
        /// stored as preferences and the rules run again. A Default press on the group tab also
        /// resets sorting to Instrument.
        /// </summary>
        public override void ShowColumnAndGroupSelector(string settingsTabPage)
        {
            _userClickedGroupDefaultButton = false;

            // The keys are copied first, so the loops below work on a fixed list even if
            // visibility updates touch the dictionary.
            List<string> columnsWithDynamicVisibility = new List<string>(GridView.DynamicFieldVisibility.Keys);

            foreach (var propertyName in columnsWithDynamicVisibility)
            {
                GridViewColumn gridViewColumn = GridView.Columns.GetByDataPropertyName(propertyName);
                gridViewColumn.Visible = GridView.HasUserSetColumnAsVisible(propertyName);
            }

            ColumnGroupSelectorForm columnConfigurationForm = GridView.GetColumnAndGroupSelector();

            foreach (var propertyName in columnsWithDynamicVisibility)
            {
                GridView.UpdateDynamicColumnVisibility(propertyName);
            }

            columnConfigurationForm.DefaultButtonClicked += ColumnConfigurationForm_DefaultButtonClicked;
            
            DialogResult result = columnConfigurationForm.ShowDialog(this);

            if (result == DialogResult.OK)
            {
                foreach (var propertyName in columnsWithDynamicVisibility)
                {
                    GridViewColumn gridViewColumn = GridView.Columns.GetByDataPropertyName(propertyName);
                    gridViewColumn.UserPrefferedVisibility = gridViewColumn.Visible;

                    GridView.UpdateDynamicColumnVisibility(propertyName);
                } 

                if (_userClickedGroupDefaultButton)
                {
                    _gridViewModel.ApplySorts(new GridSortDescriptions
                    {
                        new GridSortDescription("Instrument", SortOrder.Ascending)
                    });
                }
            }
        }

        public void ProvideInstrumentHandler(IInstrumentHandler instrumentHandler)
        {
            // Shared by strike, lower barrier and upper barrier through the single formatter
            // instance.
            _strikeAndBarrierPriceFormatter.InstrumentHandler = instrumentHandler;
        }

        /// <summary>
        /// Collapses every row without notifying, so the caller must trigger any repaint it needs.
        /// </summary>
        public void CollapseAll()
        {
            foreach (IGridItem item in _gridViewModel.DisplayList)
            {
                IGridRowItem rowItem = item as IGridRowItem;

                if (rowItem != null)
                {
                    rowItem.SetCollapsedWithoutNotify(true);
                }
            }
        }

        /// <summary>
        /// Full rebuild. The linkage snapshot is set before SetDatasource so parent lookups work
        /// while the tree is built; ItemsInView and the dynamic Premium, Stop and Limit columns are
        /// updated afterwards.
        /// </summary>
        private void RefreshView()
        {
            if (_positionsList == null)
            {
                return;
            }

            _positionsLinkageProvider.Positions = _positionsList.AllItems;

            _gridViewModel.SetDatasource(_positionsList.AllItems, null);

            UpdatePositionsInView();
            UpdateDynamicPriceColumnVisibility();
            UpdateDynamicStopLimitPriceColumnVisibility();
        }

        /// <summary>
        /// Incremental entry point. More than Constants.MaxNumberOfChangedPositionsToNotifyGrid
        /// (100) additions or removals triggers a full rebuild instead; the number of updates is
        /// not considered.
        /// </summary>
        private void RefreshView(List<PositionModelItemBase> addedPositions, 
                                 List<PositionModelItemBase> removedPositions, 
                                 List<PositionModelItemBase> updatedPositions)
        {
            if (_positionsList == null)
            {
                return;
            }

            if (addedPositions.Count > Constants.MaxNumberOfChangedPositionsToNotifyGrid
                || removedPositions.Count > Constants.MaxNumberOfChangedPositionsToNotifyGrid)
            {
                RefreshView();
                return;
            }
            else
            {
                OptimizedRefreshView(addedPositions, removedPositions, updatedPositions);
            }          
        }

        /// <summary>
        /// Patches the view model in place: removals first, then additions that keep their earlier
        /// collapse state, then per-row refreshes for updates. Any exception is logged and answered
        /// with a full rebuild.
        /// </summary>
        private void OptimizedRefreshView(List<PositionModelItemBase> addedPositions, 
                                          List<PositionModelItemBase> removedPositions, 
                                          ICollection<PositionModelItemBase> updatedPositions)
        {
            try
            {
                _positionsLinkageProvider.Positions = _positionsList.AllItems;

                // preserve collapse state across data source changes
                Dictionary<PositionModelItemBase, bool> collapseState = new Dictionary<PositionModelItemBase, bool>();

                // Added items that already have a row, for example removed and re-added in one
                // batch, keep their Collapsed flag. A duplicate item in addedPositions makes Add
                // throw, which ends in the full rebuild below.
                foreach (PositionModelItemBase item in addedPositions)
                {
                    var itemRow = _gridViewModel.FindItemForKey(item.ItemId) as IGridRowItem;

                    if (itemRow != null)
                    {
                        collapseState.Add(item, itemRow.Collapsed);
                    }
                }

                // The flag passed with the removals is true only when no additions follow in this
                // batch.
                _gridViewModel.ItemsRemoved(removedPositions, addedPositions.Count == 0);

                // Run for each newly added row, restoring the saved collapse state without raising
                // notifications.
                Action<PositionModelItemBase, IGridRowItem> afterAction =
                (modelObj, rowObj) =>
                {
                    bool initiallyCollapsed;
                    if (collapseState.TryGetValue(modelObj, out initiallyCollapsed))
                    {
                        rowObj.SetCollapsedWithoutNotify(initiallyCollapsed);
                    }
                };

                _gridViewModel.ItemsAdded(addedPositions, afterAction);

                foreach (PositionModelItemBase item in updatedPositions)
                {
                    // A null property list refreshes the whole row rather than selected columns.
                    _gridViewModel.ItemPropertyChanged(item, null);
                }

                UpdatePositionsInView();
                UpdateDynamicPriceColumnVisibility();
                UpdateDynamicStopLimitPriceColumnVisibility();
            }
            catch (Exception exception)
            {
                // Any failure in the optimised path is logged and answered with a full grid
                // rebuild, so the view does not stay half-updated.
                ClientStation.Log.WarnFormat("Exception while OpenPositions performing optimised RefreshView, falling back to grid rebuild. Details: {0}", exception);
                RefreshView();
            }
        }

        /// <summary>
        /// Tells the positions list which items are on screen, either every row item in the display
        /// list or only the visible rows. Nothing happens before a list is assigned.
        /// </summary>
        public void UpdatePositionsInView(bool updateAllRows = false)
        {
            if (_positionsList == null)
            {
                return;
            }

            if (updateAllRows)
            {
                // OfType drops group header rows so that only wrapped position objects are passed
                // on.
                this._positionsList.ItemsInView = _gridViewModel.DisplayList.OfType<IGridRowItem>().Select(rowItem => (PositionModelItemBase)rowItem.WrappedObject).ToList();
            }
            else 
            {
                this._positionsList.ItemsInView = this._visibleRowsObserver.GetVisibleModelItems();
            }
        }

        /// <summary>
        /// Premium is shown, and offered in the column selector, only when at least one row shares
        /// a bit with ForexExoticOption or ForexOption; the scan stops at the first match.
        /// </summary>
        private void UpdateDynamicPriceColumnVisibility()
        {
            if (_gridViewModel == null || _gridViewModel.DataSource == null)
            {
                return;
            }

            bool hasFXOption = false;

            using (IEnumerator<PositionModelItemBase> itor = _gridViewModel.DataSource.Cast<PositionModelItemBase>().GetEnumerator())
            {
                while (itor.MoveNext())
                {
                    var item = itor.Current;

                    if (((int)item.InstrumentType & (int)InstrumentTypes.ForexExoticOption) != 0 ||
                        ((int)item.InstrumentType & (int)InstrumentTypes.ForexOption) != 0)
                    {
                        hasFXOption = true;
                        break;
                    }
                }
            }

            GridView.SetDynamicColumnVisibility("Premium", hasFXOption);
            GridView.GetColumnByName("Premium").AppearsInColumnSelector = hasFXOption;
        }

        /// <summary>
        /// StopPrice and LimitPrice share one flag, set when any single position is not in intraday
        /// netting mode or has a related stop-loss or take-profit order. Net-position rows are not
        /// checked.
        /// </summary>
        private void UpdateDynamicStopLimitPriceColumnVisibility()
        {
            if (_gridViewModel == null || _gridViewModel.DataSource == null)
            {
                return;
            }

            var positionsWithFundingUpdated = false;

            using (var itor = _gridViewModel
                .DataSource
                .Cast<PositionModelItemBase>()
                .Where(p => p is PositionModelItem)
                .Cast<PositionModelItem>()
                .GetEnumerator())
            {
                while (itor.MoveNext())
                {
                    var item = itor.Current;

                    if (!item.IsOwnerInIntradayNettingMode || item.HasRelatedStopLossOrder || item.HasRelatedTakeProfitOrder)
                    {
                        positionsWithFundingUpdated = true;
                        break;
                    }
                }
            }

            GridView.SetDynamicColumnVisibility("StopPrice", positionsWithFundingUpdated);
            GridView.GetColumnByName("StopPrice").AppearsInColumnSelector = positionsWithFundingUpdated;

            GridView.SetDynamicColumnVisibility("LimitPrice", positionsWithFundingUpdated);
            GridView.GetColumnByName("LimitPrice").AppearsInColumnSelector = positionsWithFundingUpdated;
        }

        private string GetBaseCurrencyProfitLossBaseHeaderText(string baseCurrency)
        {
            // Inserts the currency code into the localized header; the same pattern is used for
            // trade P/L and exposure.
            return string.Format(Strings.HeadingProfitLossBaseCurrency1, baseCurrency);
        }

        private string GetBaseCurrencyTradeProfitLossBaseHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingTradeProfitLossBaseCurrency1, baseCurrency);
        }

        private string GetBaseCurrencyExposureHeaderText(string baseCurrency)
        {
            return string.Format(Strings.HeadingExposureBaseCurrency1, baseCurrency);
        }

        /// <summary>
        /// Creates every column once. The order of Columns.Add sets the default column order, and
        /// sub-columns added to the instrument-details group share that group's slot.
        /// </summary>
        private void CreateColumns()
        {
            GridViewColumn instrumentIconColumn = GridViewDomainObjectConfig.InstrumentTypeIcon.CreateColumn("InstrumentTypeIcon");
            instrumentIconColumn.Formatter = new InstrumentTypeIconFormatter();
            GridView.Columns.Add(instrumentIconColumn);

            GridViewColumn marketColumn = GridViewDomainObjectConfig.Market.CreateColumn("Market");
            // Market starts hidden; grouping by it still works, and the sort helper ties it to the
            // instrument-type icon column.
            marketColumn.Visible = false; // Initially hidden, so nothing displayed to users
            GridView.Columns.Add(marketColumn);
            _marketIconSortHelper = new AssociatedColumnsSortHelper(marketColumn, instrumentIconColumn, GridView.ViewModel, GridView);

            GridViewColumn instrumentColumn = GridViewDomainObjectConfig.Instrument.CreateColumn("Instrument");
            var innerInstrumentFormatter = instrumentColumn.Formatter;
            // The default instrument formatter is kept and wrapped rather than replaced.
            instrumentColumn.Formatter = new InstrumentFormatter(innerInstrumentFormatter);
            instrumentColumn.MaySpan = true;
            instrumentColumn.AlwaysCheckedInColumnSelector = true;
            GridView.Columns.Add(instrumentColumn);

            // The details column shows only an icon and is hidden by default; its selector text is
            // set separately because the header is empty.
            GridViewColumn positionDetailsColumn = GridViewConfigHelper.CreateColumn(String.Empty, "OpenPositionDetails", ColumnSetting.HiddenByDefault, new PositionDetailsValueFormatter(), new PositionDetailsTooltipFormatter());
            positionDetailsColumn.ImageSource = new OpenPositionDetailsImageSource();
            positionDetailsColumn.DisplayTextForColumnSelector = Strings.HeadingTitlePositionDetails;
            positionDetailsColumn.Width = 22;
            GridView.Columns.Add(positionDetailsColumn);

            GridView.Columns.Add(GridViewDomainObjectConfig.Symbol.CreateColumn("Symbol"));
            GridView.Columns.Add(GridViewDomainObjectConfig.Description.CreateColumn("Description"));

            // Its Name is the localized heading that PositionInfoEmptyPropertyProvider compares
            // against to detect empty rows.
            var instrumentDetailsGroup = new GridViewGroupedColumn
                                             {
                                                 Name = Strings.HeadingTitleInstrumentDetails,
                                                 HeaderText = string.Empty,
                                                 DisplayTextForColumnSelector = Strings.HeadingTitleInstrumentDetails,
                                                 AppearsInGroupSelector = false,
                                                 MayBeSpannedOver = true,
                                             };
            GridView.Columns.Add(instrumentDetailsGroup);

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAccount, "Account", ColumnSetting.None));

            GridViewColumn forwardDateColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleForwardDate, "ForwardDate", ColumnSetting.ContentVisibleByDefault, new DateFormatter(DateTimeFormatFlags.LocalDateAndTime));
            GridViewColumn expiryColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleExpiryDate, "Expiry",
                ColumnSetting.ContentVisibleByDefault, new DateFormatter(DateTimeFormatFlags.LocalDateAndTime), new ExpiryDateToolTipFormatter());
            GridViewColumn strikeColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOptionStrike, "Strike", ColumnSetting.ContentVisibleByDefault, _strikeAndBarrierPriceFormatter);
            
            GridViewColumn putCallColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitlePutCallType, "CallPut", ColumnSetting.None, new PutCallTypeFormatter());
            
            // Exercise is a button column inside the details group; clicks go to the shared button
            // handler below.
            var exerciseButtonColumn = new GridViewButtonColumn
                                           {
                                               DataPropertyName = "Exercise",
                                               HeaderText = string.Empty,
                                               Name = "Exercise",
                                               IsAutoSized = false,
                                               MinimumWidth = 24,
                                               FlatStyle = FlatStyle.Standard,
                                               CellStateProvider = new ExerciseButtonStateProvider(),
                                               ImageSource = new ExerciseImageSource(),
                                               TooltipTextFormatter = new ExercisePositionIconTooltipFormatter(),
                                               SortMode = GridViewColumnSortMode.IconForeColor,
                                               AppearsInGroupSelector = false,
                                               CellStyle = { ImageScalingMode = ImageScalingMode.Icon, BackColor = SystemColors.Window },
                                               CellColorProvider = new ExerciseButtonColorProvider(GridView),
            };
            exerciseButtonColumn.ButtonClicked += GridViewColumn_OnButtonClicked;

            // The trade idea column cannot be hidden by the user and has both an icon and a
            // tooltip formatter.
            GridViewColumn tradeIdeaColumn = GridViewConfigHelper.CreateImageColumn(
                "TradeIdea", ColumnSetting.UserCannotHideColumn, new TradeIdeaFormatter());
            tradeIdeaColumn.DisplayTextForColumnSelector = Strings.HeadingTitleTradeIdea;
            tradeIdeaColumn.TooltipTextFormatter = new TradeIdeaTooltipFormatter();

            GridViewColumn optionTypeColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOptionType, "OptionType", ColumnSetting.None,
                new OptionTypeFormatter());
            GridViewColumn lowerBarrierColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleLowerBarrier, "LowerBarrier",
                ColumnSetting.ContentVisibleByDefault, _strikeAndBarrierPriceFormatter);
            GridViewColumn upperBarrierColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleUpperBarrier, "UpperBarrier",
                ColumnSetting.ContentVisibleByDefault, _strikeAndBarrierPriceFormatter);

            GridViewColumn exerciseMethodColumn = GridViewConfigHelper.CreateImageColumn("ExerciseMethod",
                                                                                         ColumnSetting.None,
                                                                                         new ExerciseMethodIconFormatter(),
                                                                                         new ExerciseMethodTooltipFormatter());
            exerciseMethodColumn.DisplayTextForColumnSelector = Strings.HeadingTitleExerciseMethod;

            GridViewColumn lockedByBackofficeColumn = GridViewConfigHelper.CreateImageColumn("LockedByBackoffice", ColumnSetting.None, new LockedByBackofficeIconFormatter(),
                                                                                             new LockedByBackofficeTooltipFormatter());
            lockedByBackofficeColumn.DisplayTextForColumnSelector = Strings.HeadingTitleLockedByBackoffice;

            GridViewColumn noticeDateColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleNoticeDate, "NoticeDate", ColumnSetting.ContentVisibleByDefault, new DateFormatter(DateTimeFormatFlags.LocalDateAndTime), new NoticeDateToolTipFormatter());

            // Sub-columns are drawn in this order inside the group.
            instrumentDetailsGroup.Columns.Add(optionTypeColumn);
            instrumentDetailsGroup.Columns.Add(putCallColumn);
            instrumentDetailsGroup.Columns.Add(strikeColumn);
            instrumentDetailsGroup.Columns.Add(lowerBarrierColumn);
            instrumentDetailsGroup.Columns.Add(upperBarrierColumn);
            instrumentDetailsGroup.Columns.Add(expiryColumn);
            instrumentDetailsGroup.Columns.Add(noticeDateColumn);
            instrumentDetailsGroup.Columns.Add(exerciseButtonColumn);           
            instrumentDetailsGroup.Columns.Add(forwardDateColumn);
            instrumentDetailsGroup.Columns.Add(tradeIdeaColumn);
            instrumentDetailsGroup.Columns.Add(exerciseMethodColumn);
            instrumentDetailsGroup.Columns.Add(lockedByBackofficeColumn);
            // Declares forward date with expiry, and trade idea with exercise method, as
            // compatible pairs within the grouped column.
            instrumentDetailsGroup.CompatibleColumns.Add(new GridViewGroupedColumn.CompatibleColumnPair
            {
                ColumnOne = forwardDateColumn,
                ColumnTwo = expiryColumn
            });
            instrumentDetailsGroup.CompatibleColumns.Add(new GridViewGroupedColumn.CompatibleColumnPair
            {
                ColumnOne = tradeIdeaColumn,
                ColumnTwo = exerciseMethodColumn
            });

            GridViewColumn valueDateColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleValueDate, "ValueDate", ColumnSetting.MainColumn, new ValueDateFormatter());
            GridView.Columns.Add(valueDateColumn);

            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleStatus, "Status", ColumnSetting.CenterTextHorizontal, new StatusFormatter()));
            GridViewColumn longShortColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleLongShort, "LongShort", ColumnSetting.None, new LongShortFormatter());
            longShortColumn.TooltipTextFormatter = new LongShortTooltipFormatter();
            GridView.Columns.Add(longShortColumn);
            GridView.Columns.Add(GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAmount, "Amount", ColumnSetting.ContentVisibleByDefault,
                                                                   new NonZeroAmountFormatter()));

            // Open price column; its tooltip uses the linkage provider to inspect the children of
            // net positions.
            GridViewPriceColumn openPriceColumn = new GridViewPriceColumn
                                                      {
                                                          DataPropertyName = "OpenPrice",
                                                          HeaderText = Strings.HeadingTitleOpenPrice,
                                                          Name = "OpenPrice",
                                                          TooltipTextFormatter = new OpenColumnTooltipFormatter(_positionsLinkageProvider),
                                                          AppearsInGroupSelector = false,
                                                          ImageSource = null,
                                                      };

            openPriceColumn.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            GridView.Columns.Add(openPriceColumn);

            // The delay cell's text is always empty, so only the delay icon and its tooltip are
            // visible.
            GridViewColumn delayColumn = GridViewConfigHelper.CreateColumn(string.Empty, "Delay", ColumnSetting.HiddenByDefault,
                                                                     new DelegateFormatter<double>(delegate { return string.Empty; }));
            delayColumn.ImageSource = new OpenPositionDelayImageSource();
            delayColumn.DisplayTextForColumnSelector = Strings.HeadingTitleDelay;
            delayColumn.Width = 22;
            delayColumn.TooltipTextFormatter = new DelayColumnTooltipFormatter();
            GridView.Columns.Add(delayColumn);

            // Close price is a split button: state and colour come from the close providers, and
            // the price tooltip is wrapped by the close tooltip.
            var closePriceColumn = new GridViewPriceColumn
                                       {
                                           DataPropertyName = "ClosePrice",
                                           HeaderText = Strings.HeadingTitleClosePrice,
                                           Name = "ClosePrice",
                                           FlatStyle = FlatStyle.Popup,
                                           CellStateProvider = new CloseButtonStateProvider(),
                                           TooltipTextFormatter = new CloseColumnTooltipFormatter(new PriceColumnTooltipFormatter()),
                                           SortMode = GridViewColumnSortMode.IconForeColor,
                                           ShowPriceDelay = false,
                                           ShowPriceNoAccessMarker = false,
                                           AppearsInGroupSelector = false,
                                           CellStyle = { ImageScalingMode = ImageScalingMode.Icon, ImageAlignment = DataGridViewContentAlignment.MiddleLeft, BackColor = SystemColors.Window },
                                           CellColorProvider = new CloseButtonColorProvider(GridView),
                                           ShowPriceMovement = true,
                                       };
            closePriceColumn.ButtonClicked += GridViewColumn_OnButtonClicked;
            GridView.Columns.Add(closePriceColumn);

            // Stop and limit columns pass this control to their colour providers so
            // ShowProgressBarsOnRelatedOrders is read at paint time.
            GridViewPriceColumn stopPriceColumn = new GridViewPriceColumn
                                                      {
                                                          DataPropertyName = "StopPrice",
                                                          HeaderText = Strings.HeadingTitleStopPrice,
                                                          Name = "StopPrice",
                                                          IsAutoSized = false,
                                                          Width = 60,
                                                          FlatStyle = FlatStyle.Popup,
                                                          CellStateProvider = new StopButtonStateProvider(),
                                                          ImageSource = new RelatedOrderImageSource("StopPrice"),
                                                          TooltipTextFormatter = new RelatedOrderColumnTooltipFormatter("StopPrice", Strings.TooltipTextClickStop),
                                                          SortMode = GridViewColumnSortMode.IconForeColor,
                                                          AppearsInGroupSelector = false,
                                                          CellStyle = { ImageScalingMode = ImageScalingMode.Center, BackColor = SystemColors.Window },
                                                          CellColorProvider = new StopButtonColorProvider(this, GridView),
                                                      };
            stopPriceColumn.ButtonClicked += GridViewColumn_OnButtonClicked;
            GridView.Columns.Add(stopPriceColumn);

            GridViewPriceColumn priceColumnLimit = new GridViewPriceColumn
                                                       {
                                                           DataPropertyName = "LimitPrice",
                                                           HeaderText = Strings.HeadingTitleLimitPrice,
                                                           Name = "LimitPrice",
                                                           IsAutoSized = false,
                                                           Width = 60,
                                                           FlatStyle = FlatStyle.Popup,
                                                           CellStateProvider = new LimitButtonStateProvider(),
                                                           ImageSource = new RelatedOrderImageSource("LimitPrice"),
                                                           TooltipTextFormatter = new RelatedOrderColumnTooltipFormatter("LimitPrice", Strings.TooltipTextClickLimit),
                                                           SortMode = GridViewColumnSortMode.IconForeColor,
                                                           AppearsInGroupSelector = false,
                                                           CellStyle = { ImageScalingMode = ImageScalingMode.Center, BackColor = SystemColors.Window },
                                                           CellColorProvider = new LimitButtonColorProvider(this, GridView),
                                                       };
            priceColumnLimit.ButtonClicked += GridViewColumn_OnButtonClicked;
            GridView.Columns.Add(priceColumnLimit);

            // Warning 612 is silenced around the header and cell alignment settings, which use
            // members marked obsolete.
            var orderCountColumn = new GridViewButtonColumn
                                   {
                                       DataPropertyName = "OrderCount",
                                       HeaderText = Strings.HeadingTitleOrderCount,
#pragma warning disable 612
                                       HeaderStyle = { Alignment = DataGridViewContentAlignment.MiddleRight },
#pragma warning restore 612
                                       Name = "OrderCount",
                                       IsAutoSized = false,
                                       Width = 60,
                                       FlatStyle = FlatStyle.Popup,
                                       CellStateProvider = new OrderCountButtonStateProvider(),
                                       TooltipTextFormatter = new OrderCountButtonTooltipFormatter(),
                                       SortMode = GridViewColumnSortMode.IconForeColor,
                                       AppearsInGroupSelector = false,
#pragma warning disable 612
                                       CellStyle = { Alignment = DataGridViewContentAlignment.MiddleCenter },
#pragma warning restore 612
                                       CellColorProvider = new OrderCountButtonColorProvider(GridView),
                                   };
            orderCountColumn.ButtonClicked += GridViewColumn_OnButtonClicked;
            GridView.Columns.Add(orderCountColumn);

            // Trade P/L in instrument currency starts hidden, and its tooltip excludes costs
            // (tradeProfitLossOnly true).
            GridViewColumn tradeProfitLossColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTradeProfitLoss,
                "TradeProfitLoss", ColumnSetting.TextNumericHigherPriority, new ProfitLossFormatter());
            tradeProfitLossColumn.TooltipTextFormatter =
                new ProfitLossTooltipFormatter("TradeProfitLoss", GridView, true);
            tradeProfitLossColumn.Visible = false;
            GridView.Columns.Add(tradeProfitLossColumn);

            // The header uses the generic base currency text until BaseCurrency is set; the
            // tooltip lambda reads the current property each time it is shown.
            GridViewColumn tradeProfitLossBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(GetBaseCurrencyTradeProfitLossBaseHeaderText(Strings.BaseCurrency), "TradeProfitLossBaseCurrency", ColumnSetting.ContentVisibleByDefault,
                                                                                                 new ProfitLossNoCurrencyFormatter());
            tradeProfitLossBaseCurrencyColumn.SortMode = GridViewColumnSortMode.Keep;
            tradeProfitLossBaseCurrencyColumn.TooltipTextFormatter =
                new ProfitLossBaseCurrencyTooltipFormatter(() => BaseCurrency);
            tradeProfitLossBaseCurrencyColumn.Visible = true;
            GridView.Columns.Add(tradeProfitLossBaseCurrencyColumn);

            // One-off sort helper attached to the trade P/L base-currency column.
            _tradingProfitLossBaseCurrencyColSortHelper = new OneOffColumnSortHelper(tradeProfitLossBaseCurrencyColumn, GridView.ViewModel);


            GridViewColumn profitLossColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingProfitLoss, "ProfitLoss", ColumnSetting.TextNumericHigherPriority, new ProfitLossFormatter());
            profitLossColumn.TooltipTextFormatter =
                new ProfitLossTooltipFormatter("ProfitLoss", GridView, false);
            profitLossColumn.Visible = false;
            GridView.Columns.Add(profitLossColumn);

            GridViewColumn profitLossBaseCurrencyColumn = GridViewConfigHelper.CreateColumn(GetBaseCurrencyProfitLossBaseHeaderText(Strings.BaseCurrency), "ProfitLossBaseCurrency", ColumnSetting.ContentVisibleByDefault,
                                                                                            new ProfitLossNoCurrencyFormatter());
            // ProfitLoss stays hidden, while its base-currency counterpart stays visible with
            // SortMode Keep.
            profitLossBaseCurrencyColumn.SortMode = GridViewColumnSortMode.Keep;
            profitLossBaseCurrencyColumn.TooltipTextFormatter =
                new ProfitLossBaseCurrencyTooltipFormatter(() => BaseCurrency);
            GridView.Columns.Add(profitLossBaseCurrencyColumn);

            _profitLossBaseCurrencyColSortHelper = new OneOffColumnSortHelper(profitLossBaseCurrencyColumn, GridView.ViewModel);

            GridViewColumn percentPriceColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingPercentPrice, "PercentPrice", ColumnSetting.ContentVisibleByDefault, new PercentFormatter(),
                                                                                  new PercentPriceTooltipFormatter());
            GridView.Columns.Add(percentPriceColumn);
            _pctPriceColSortHelper = new OneOffColumnSortHelper(percentPriceColumn, GridView.ViewModel);            

            GridViewColumn premiumColumn =
                GridViewConfigHelper.CreateColumn(Strings.HeadingTitlePremium, "Premium", ColumnSetting.TextNumericHigherPriority,
                                                  new PremiumFormatter());
            premiumColumn.TooltipTextFormatter = new PremiumTooltipFormatter(GridView);
            GridView.Columns.Add(premiumColumn);

            GridViewColumn exposureColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingExposure, "Exposure", ColumnSetting.TextNumericHigherPriority, new ExposureFormatter());
            exposureColumn.TooltipTextFormatter = new ExposureTooltipFormatter();
            GridView.Columns.Add(exposureColumn);

            GridViewColumn exposureBaseColumn = GridViewConfigHelper.CreateColumn(GetBaseCurrencyExposureHeaderText(Strings.BaseCurrency), "ExposureBaseCurrency", ColumnSetting.TextNumericHigherPriority,
                                                                                  new ExposureNoCurrencyFormatter());
            exposureBaseColumn.SortMode = GridViewColumnSortMode.Keep;
            exposureBaseColumn.TooltipTextFormatter = new ExposureBaseCurrencyTooltipFormatter();
            exposureBaseColumn.Visible = false;
            // Sorts by absolute exposure through ExposureComparer, so large short and long
            // exposures sort together.
            exposureBaseColumn.PropertyConfig = new PropertyConfig { SortValueComparer = new PropertyValueComparer(ExposureComparer) };
            GridView.Columns.Add(exposureBaseColumn);

            _exposureColSortHelper = new OneOffColumnSortHelper(exposureBaseColumn, GridView.ViewModel);            

            // Pips difference starts hidden and sorts descending on its first click.
            GridViewPriceColumn columnPctPips = new GridViewPriceColumn
                                                    {
                                                        DataPropertyName = "PipsDifference",
                                                        HeaderText = Strings.HeadingTitlePipsDifference,
                                                        Name = "PipsDifference",
                                                        Formatter = new DoublePriceWrapperPriceFormatter(false),
                                                        TooltipTextFormatter = new PipsDifferenceTooltipFormatter(),
                                                        SortMode = GridViewColumnSortMode.Keep,
                                                        AppearsInGroupSelector = false,
                                                        ImageSource = null,
                                                        InitialSortOrder = SortOrder.Descending,
                                                        Visible = false,// not visible initially
                                                    };
            columnPctPips.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            GridView.Columns.Add(columnPctPips);

            _pctPipsColSortHelper = new OneOffColumnSortHelper(columnPctPips, GridView.ViewModel);

            // Assigned after the details group is filled, so the provider can walk its
            // sub-columns.
            GridView.EmptyPropertyProvider = new PositionInfoEmptyPropertyProvider(GridView);

            GridViewColumn allocationKeyColumn = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleAllocationKeyName, "AllocationKey",
                                                                         ColumnSetting.TextColumn,
                                                                         new AllocationKeyFormatter());

            GridView.Columns.Add(allocationKeyColumn);
            // AllocationKey sorts by its formatted text rather than the raw value.
            allocationKeyColumn.SortFormattedValues = true;
            
            GridViewColumn positionId = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingPositionId, "PositionId", ColumnSetting.MainColumn, new PositionIdFormatter());
            GridView.Columns.Add(positionId);

            // NaN open interest is shown as an empty cell rather than a number.
            GridViewColumn openInterest = GridViewConfigHelper.CreateColumn(Strings.HeadingTitleOpenInterest, "OpenInterest",
                                             ColumnSetting.TextNumericHigherPriority, 
                                             new DelegateFormatter<double>(d => (double.IsNaN(d) ? string.Empty : Formatting.FormatAmount(d))));
            openInterest.Visible = false;
            GridView.Columns.Add(openInterest);

            // Volatility and the greeks columns all start hidden and have fixed widths.
            GridViewColumn thetaWithHeader = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingVolatilityMid, "VolatilityMid",
                                                                ColumnSetting.NumericHigherPriority, new VolatilityFormatter(), 70);
            thetaWithHeader.Visible = false;
            GridView.Columns.Add(thetaWithHeader);

            GridViewColumn gammaWithHeader = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingDelta, "Delta",
                                                                 ColumnSetting.NumericHigherPriority, new DeltaGammaFormatter(2), 80);
            gammaWithHeader.Visible = false;
            GridView.Columns.Add(gammaWithHeader);

            GridViewColumn vegaWithHeader = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingGamma, "Gamma",
                                                                ColumnSetting.NumericHigherPriority, new DeltaGammaFormatter(4), 80);
            vegaWithHeader.Visible = false;
            GridView.Columns.Add(vegaWithHeader);

            GridViewColumn deltaWithHeader = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingTheta, "Theta",
                                                                 ColumnSetting.NumericHigherPriority, new ThetaVegaFormatter(4), 80);
            deltaWithHeader.Visible = false;
            GridView.Columns.Add(deltaWithHeader);

            GridViewColumn thetaVegaWithHeader = GridViewConfigHelper.CreateColumn(ClientStation.Strings.ColumnHeadingVega, "Vega",
                                                                ColumnSetting.NumericHigherPriority, new ThetaVegaFormatter(4), 80);
            thetaVegaWithHeader.Visible = false;
            GridView.Columns.Add(thetaVegaWithHeader);

            // The context-menu button column comes last; it is hidden in exports and shows a hand
            // cursor on hover.
            var contextMenuColumn = new GridViewContextMenuColumn
            {
                HeaderText = string.Empty,
                Name = "ContextMenuButton",
                DisplayTextForColumnSelector = Strings.HeadingContextMenu,
                AppearsInGroupSelector = false,
                SortMode = GridViewColumnSortMode.IconForeColor,                
            };

            GridView.Columns.Add(contextMenuColumn);
        }

        /// <summary>
        /// Shared click handler for every button column. It finds the clicked cell's on-screen
        /// rectangle, using grouped sub-columns through GetByNameIncludingGroupedColumns. Clicks on
        /// non-row items still raise the event, with a null ModelItem and location.
        /// </summary>
        private void GridViewColumn_OnButtonClicked(object sender, CellEventArgs args)
        {
            PositionModelItemBase modelItem = null;

            var rowItem = args.GridItem as IGridRowItem;
            ControlLocation controlLocation = null;

            if (rowItem != null)
            {
                modelItem = rowItem.WrappedObject as PositionModelItemBase;

                var column = GridView.Columns.GetByNameIncludingGroupedColumns(args.ColumnName);

                if (column != null && column.DisplayRectangle != Rectangle.Empty)
                {
                    var rectangle = GridView.GetCellBounds(rowItem.DisplayListIndex, column.DisplayRectangle);

                    if (rectangle != Rectangle.Empty)
                    {
                        var location = GridView.PointToScreen(rectangle.Location);

                        controlLocation = new ControlLocation(location, rectangle.Size);
                    }
                }
            }

            OnGridButtonClicked(new GridButtonClickedEventArgs
            {
                Column = args.ColumnName,
                ModelItem = modelItem,
                ControlLocation = controlLocation
            });
        }

        /// <summary>
        /// Rows with a current price have details unless its type is None. Rows without a current
        /// price have details only if they are net positions that are closed by status or no longer
        /// open. Null gives false.
        /// </summary>
        internal static bool IsPositionDetailsAvailable(PositionModelItemBase pmi)
        {
            bool res = false;

            if (pmi != null)
            {
                if (pmi.CurrentPrice != null)
                {
                    res = pmi.CurrentPrice.PriceType != PriceType.None;
                }
                else
                {
                    res = pmi.PositionType == PositionModelItemBase.PositionTypes.NetPosition &&
                          (pmi.Status == PositionStatus.Closed || !pmi.IsOpen);
                }
            }

            return res;
        }

        private static bool IsCloseModuleAvailable(PositionModelItemBase modelItem)
        {
            // Requires the row to be closable and a close-position module registered for its
            // instrument type.
            if (modelItem.Closable)
            {
                var moduleItem = ClientStation.Shell.Modules.GetModuleItem(
                                 ModuleNames.GetClosePositionModuleName(modelItem.InstrumentType), true, null, true);
                if (moduleItem != null)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSquareNetModuleAvailable(PositionModelItemBase modelItem)
        {
            // The same check as IsCloseModuleAvailable, but for squaring a net position with its
            // own module name.
            if (modelItem.Squarable)
            {
                var moduleItem = ClientStation.Shell.Modules.GetModuleItem(
                                 ModuleNames.GetCloseNetPositionModuleName(modelItem.InstrumentType), true, null, true);
                if (moduleItem != null)
                {
                    return true;
                }
            }

            return false;
        }

        private void GridView_PersistenceStateChanged(object sender, EventArgs e)
        {
            // Forwards the grid's persistence notifications to the base control's handler.
            OnPersistenceStateChanged(e);
        }

        private void _gridViewModel_SelectionChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
        }

        /// <summary>
        /// The observer can fire before PositionsList is set, so nothing is done until a list is
        /// assigned.
        /// </summary>
        private void VisibleRowsObserver_RowsChanged(object sender, VisibleRowsChangedEventArgs<PositionModelItemBase> e)
        {
            if (this._positionsList == null)
            {
                return;
            }

            this._positionsList.ItemsInView = e.VisibleModelItems;
        }

        private void OpenPositionsList_ListChanged(object sender, OpenPositionsListChangedEventArgs e)
        {
            // The view is refreshed first so that newly added rows exist before they are
            // highlighted by ItemId.
            RefreshView(e.AddedPositions, e.RemovedPositions, e.UpdatedPositions);

            if (e.HighlightItems)
            {
                foreach (var position in e.AddedPositions)
                {
                    _positionItemHighlighter.HighlightItem(position.ItemId);
                }

                foreach (var position in e.UpdatedPositions)
                {
                    _positionItemHighlighter.HighlightItem(position.ItemId);
                }
            }
        }

        private void PositionsList_PriceChanged(object sender, ItemUpdatedEventArgs<PositionModelItemBase> e)
        {
            // Only the price-related columns of the ticked item are refreshed. Premium visibility
            // is rescanned over the whole data source on every tick.
            _gridViewModel.ItemPropertiesChanged(e.UpdatedItem, s_priceRelatedColumns);
            UpdateDynamicPriceColumnVisibility();
        }

        /// <summary>
        /// On the Columns tab, Default makes every column visible except NetPositionId, Symbol,
        /// Market, ValueDate and Description. On the group tab it leaves Market as the only
        /// grouping and flags the sort reset applied on OK. Exceptions are logged rather than
        /// propagated.
        /// </summary>
        private void ColumnConfigurationForm_DefaultButtonClicked(object sender, EventArgs e)
        {
            try
            {                
                var columnGroupSelectorForm = sender as ColumnGroupSelectorForm;

                if (columnGroupSelectorForm != null)
                {
                    var currentTab = columnGroupSelectorForm.CurrentTab;
                  
                    if (currentTab == ColumnGroupSelectorForm.VisibleTab.Columns)
                    {
                        foreach (var col in columnGroupSelectorForm.ColumnSelector.Columns)
                        {
                            var setVisible = (col.ColumnName != "NetPositionId" && col.ColumnName != "Symbol" && col.ColumnName != "Market" && col.ColumnName != "ValueDate" && col.ColumnName != "Description");
                            col.SetVisible(setVisible);
                        }
                    }
                    else
                    {
                        var groupSelectorCtrl = columnGroupSelectorForm.GroupSelector;
                        groupSelectorCtrl.GroupedColumns.Clear();
                        var market = groupSelectorCtrl.AllColumns.FindByName("Market");
                        groupSelectorCtrl.GroupedColumns.Add(market);

                        _userClickedGroupDefaultButton = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ClientStation.Log.Error("OpenPositionsGridView::ColumnConfigurationForm_DefaultButtonClicked error", ex);
            }
        }
      
        private void GridView_CellStyling(object sender, CellStylingEventArgs e)
        {
            var gridItem = e.GridItem as IGridRowItem;

            if (gridItem != null)
            {                
                // Closed rows are drawn in the hyperlink colour: single positions that are not
                // open, net positions with no amount whose children are all in one account, and
                // any row with status Closed. The cast to NetPositionModelItem is only reached for
                // net positions with zero amount.
                PositionModelItemBase modelItem = gridItem.WrappedObject as PositionModelItemBase;

                // Grey out positions that have been fully closed
                if ((modelItem.PositionType == PositionModelItemBase.PositionTypes.Position && !modelItem.IsOpen) || // standard closed position
                    (modelItem.PositionType == PositionModelItemBase.PositionTypes.NetPosition &&
                     !(Math.Abs(modelItem.Amount) > double.Epsilon) &&
                     ((NetPositionModelItem)modelItem).AllOneAccount) || // closed net position
                    modelItem.Status == PositionStatus.Closed
                    )
                {
                    if (!gridItem.IsSelected)
                    {

                        e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.Hyperlink);
                    }
                }

                if (gridItem.IsSelected)
                {
                    // All following coloring only applies to non-selected rows
                    return;
                }

                string columnName = e.ColumnName;

                // Negative values get the error colour; ProfitLossPercent is judged by the sign of
                // instrument-currency P/L, not by the percentage itself.
                switch (columnName)
                {
                    case "ProfitLoss":
                    case "ProfitLossPercent":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativeProfitLoss(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                    case "ProfitLossBaseCurrency":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativeProfitLossBaseCurrency(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                    case "TradeProfitLoss":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativeTradeProfitLoss(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                    case "TradeProfitLossBaseCurrency":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativeTradeProfitLossBaseCurrency(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                    case "PercentPrice":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativePercentPrice(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                    case "PipsDifference":
                        if (OpenPositionsGridView.PositionDrawUtils.HighlightNegativePipsDifference(modelItem))
                        {
                            e.CellStyle.ForeColor = ClientStation.Resources.GetColor(ColorType.ErrorMessage);
                        }

                        break;
                }
            }
        }

        private void GridView_ClipboardDataConstructed(object sender, ClipboardDataConstructedArgs e)
        {
            // The base grid data is set first, then parallel arrays of instrument persist data and
            // contract parameters for the highlighted selection.
            SetDataToClipboard(e.ClipboardData);

            var persistList = new List<Dalneza.Mits2.Communication.Clients.InstrumentPersistData>();
            var contractParamsList = new List<Dalneza.Mits2.Communication.Clients.ContractParameters>();

            foreach (var o in SelectedItemsHighlightedOnly)
            {
                // Items without instrument data are skipped in both arrays, so index i refers to
                // the same position in each.
                if (o.InstrumentData != null)
                {
                    persistList.Add(o.InstrumentData.GetPersistData());
                    contractParamsList.Add(o.ContractParameters);
                }
            }

            e.ClipboardData.SetData(persistList.ToArray());
            e.ClipboardData.SetData(contractParamsList.ToArray());
        }

        private void GridView_RowDragged(object sender, RowDraggedEventArgs e)
        {
            // Drag data is the same payload the grid builds for the clipboard from the current
            // selection.
            e.DragData = GridView.GetSelectedItemsForClipboard();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the positions list from calling into a disposed control; the
                // sort helpers created in CreateColumns are disposed here too.
                if (_positionsList != null)
                {
                    _positionsList.ListChanged -= OpenPositionsList_ListChanged;
                    _positionsList.PriceChanged -= PositionsList_PriceChanged;
                }

                if(_marketIconSortHelper != null)
                {
                    _marketIconSortHelper.Dispose();
                }

                if (_profitLossBaseCurrencyColSortHelper != null)
                {
                    _profitLossBaseCurrencyColSortHelper.Dispose();
                }

                if (_tradingProfitLossBaseCurrencyColSortHelper != null)
                {
                    _tradingProfitLossBaseCurrencyColSortHelper.Dispose();
                }

                if (_pctPriceColSortHelper != null)
                {
                    _pctPriceColSortHelper.Dispose();
                }
                if (_pctPipsColSortHelper != null)
                {
                    _pctPipsColSortHelper.Dispose();
                }
                if (_exposureColSortHelper != null)
                {
                    _exposureColSortHelper.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Compares by absolute value: -500 against 300 compares 500 with 300, so the short
        /// exposure sorts after the long one when ascending. Both values must be boxed doubles.
        /// </summary>
        private int ExposureComparer(object propertyValue1, object modelObject1, object propertyValue2, object modelObject2)
        {
            double exposure1 = (double) propertyValue1;
            double exposure2 = (double) propertyValue2;
            return Math.Abs(exposure1).CompareTo(Math.Abs(exposure2));
        }

        /// <summary>
        /// Related-order button image: single positions get the take-profit or stop-loss image
        /// chosen by column, and net positions get the grey cross. Both images are loaded once at
        /// construction.
        /// </summary>
        private class RelatedOrderImageSource : IGridItemImageSource
        {
            private readonly Image _addOrder;

            private readonly Image _closeOrder;

            private readonly string _column;

            public RelatedOrderImageSource(string column)
            {
                _column = column;

                var stopImageId = _column == "LimitPrice" ? OtherIcon.TakeProifit_with_background : OtherIcon.StopLoss_with_background;
                int index = ClientStation.Resources.GetIconIndex(stopImageId);
                _addOrder = ClientStation.Resources.Icons.Images[index];

                index = ClientStation.Resources.GetIconIndex(OtherIcon.grey_cross_24x24);
                _closeOrder = ClientStation.Resources.Icons.Images[index];
            }

            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
            {
                var modelItem = modelObject as PositionModelItemBase;

                if (modelItem == null)
                {
                    return null;
                }

                switch (modelItem.PositionType)
                {
                    case PositionModelItemBase.PositionTypes.Position:
                        var posModelItem = modelItem as PositionModelItem;
                        if (posModelItem == null)
                        {
                            return null;
                        }

                        return _addOrder;

                    case PositionModelItemBase.PositionTypes.NetPosition:
                        var netPosModelItem = modelItem as NetPositionModelItem;
                        if (netPosModelItem == null)
                        {
                            return null;
                        }

                        return _closeOrder;
                    default:
                        return null;
                }
            }
        }

        private class ExerciseImageSource : IGridItemImageSource
        {
            /// <summary>
            /// Only exercisable rows get the exercise image; others, and the case with no loaded
            /// icon list, get null.
            /// </summary>
            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
            {
                var modelItem = modelObject as PositionModelItemBase;

                int stopImageId = 0;

                if (modelItem != null && modelItem.CanExercise)
                {
                    stopImageId = (int)OtherIcon.eosfinance_44x44;
                }

                if (stopImageId != 0 && ClientStation.Resources.Icons != null)
                {
                    int index = ClientStation.Resources.GetIconIndex(stopImageId);
                    return ClientStation.Resources.Icons.Images[index];
                }
                return null;
            }
        }

        private class OpenPositionDelayImageSource : DelayIconFormatterBase
        {
            /// <summary>
            /// No price type is reported for missing close prices, rows with status Closed or CFDs,
            /// so those rows get no delay icon.
            /// </summary>
            protected override bool TryGetPriceType(object modelObject, out PriceType priceType)
            {
                var moduleModelItem = (PositionModelItemBase)modelObject;
                if (moduleModelItem.ClosePrice == null || moduleModelItem.Status == PositionStatus.Closed
                    || moduleModelItem.InstrumentType == InstrumentTypes.CFD)
                {
                    priceType = PriceType.None;
                    return false;
                }

                priceType = moduleModelItem.ClosePrice.PriceType;
                return true;
            }
        }

        private class OpenPositionDetailsImageSource : IGridItemImageSource
        {
            private readonly Image _icon;

            public OpenPositionDetailsImageSource()
            {
                // The icon is resolved once; rows only show it when IsPositionDetailsAvailable is
                // true.
                _icon = ClientStation.Resources.Icons.Images[ClientStation.Resources.GetIconIndex((int)OtherIcon.blue_downarrow_16x16_transparent)];
            }

            public Image ProvideImage(object propertyValue, object modelObject, GridViewButtonColumn.ButtonCellState buttonCellState = GridViewButtonColumn.ButtonCellState.None)
            {
                var modelItem = modelObject as PositionModelItemBase;
                bool detailsAvailable = IsPositionDetailsAvailable(modelItem);
                if (!detailsAvailable)
                {
                    return null;
                }

                return _icon;
            }
        }

        private class LockedByBackofficeIconFormatter : OpenPositionPropertyFormatter<bool>
        {
            /// <summary>
            /// Locked rows get a fixed icon ID from the resources. Unlocked rows never reach this
            /// method, because the accessor returns null for them.
            /// </summary>
            protected override object FormatValue(bool propertyValue, PositionModelItemBase modelObject)
            {
                int stopImageId = 0;

                if (propertyValue)
                {
                    stopImageId = 250; //stop_fa5627_16x16
                }

                if (stopImageId != 0 && ClientStation.Resources.Icons != null)
                {
                    int index = ClientStation.Resources.GetIconIndex(stopImageId);
                    return ClientStation.Resources.Icons.Images[index];
                }
                return null;
            }
        }

        private class ExerciseButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            /// <summary>
            /// Exercisable rows get an enabled button; all others get no button.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                var state = GridViewButtonColumn.ButtonCellState.None;

                if (item != null && item.WrappedObject != null)
                {
                    var modelItem = item.WrappedObject as PositionModelItemBase;
                    if (modelItem != null && modelItem.CanExercise)
                    {
                        state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.HasButton;
                    }
                }
                return state;
            }
        }

        private class ExerciseButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly GridView _gridView;

            public ExerciseButtonColorProvider(GridView gridView)
            {
                _gridView = gridView;
            }

            /// <summary>
            /// Exercise buttons use the grid's default colours and no split.
            /// </summary>
            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.BackColor;
            }

            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }

            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return GetButtonColor(value, gridItem);
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                return 0;
            }
        }

        private class CloseButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            /// <summary>
            /// Live prices (mid, ask, bid) give an enabled split cell, pending or empty prices give
            /// a split that is not enabled, and other types give nothing. HasButton is added when a
            /// close or square-net module exists, so a pending price with a module gives
            /// Split|HasButton.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                var state = GridViewButtonColumn.ButtonCellState.None;

                if (item != null && item.WrappedObject != null)
                {
                    var modelItem = item.WrappedObject as PositionModelItemBase;
                    if (modelItem != null && modelItem.ClosePrice != null)
                    {
                        var price = modelItem.ClosePrice;
                        if (price.PriceType == PriceType.Mid ||
                            price.PriceType == PriceType.Ask ||
                            price.PriceType == PriceType.Bid)
                        {
                            state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.Split;
                        }
                        else if (price.PriceType == PriceType.Pending ||
                                 price.PriceType == PriceType.Empty)
                        {
                            state = GridViewButtonColumn.ButtonCellState.Split;
                        }

                        if (IsCloseModuleAvailable(modelItem) || IsSquareNetModuleAvailable(modelItem))
                        {
                            state = state | GridViewButtonColumn.ButtonCellState.HasButton;
                        }

                    }
                }

                return state;
            }
        }

        private class LimitButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            /// <summary>
            /// For open single positions, an existing take-profit shows a split that is not
            /// enabled, with a button only if it can be modified; otherwise a placeable order gives
            /// an enabled button. Net positions get an enabled button when a child has a
            /// take-profit.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                var state = GridViewButtonColumn.ButtonCellState.None;

                if (item != null && item.WrappedObject != null)
                {
                    var modelItem = item.WrappedObject as PositionModelItemBase;
                    switch (modelItem.PositionType)
                    {
                        case PositionModelItemBase.PositionTypes.Position:
                            var posModelItem = modelItem as PositionModelItem;
                            if (posModelItem == null || !modelItem.IsOpen)
                            {
                                break;
                            }
                            
                            if (posModelItem.HasRelatedTakeProfitOrder)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Split;

                                if (posModelItem.CanModifyRelatedTakeProfitOrder)
                                {
                                    state |= GridViewButtonColumn.ButtonCellState.HasButton;
                                }
                            }
                            else if(posModelItem.CanPlaceRelatedTakeProfitOrder)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.HasButton;
                            }
                            break;

                        case PositionModelItemBase.PositionTypes.NetPosition:
                            var netPosModelItem = modelItem as NetPositionModelItem;
                            if (netPosModelItem == null)
                            {
                                break;
                            }

                            if (netPosModelItem.HasRelatedTakeProfitOrderOnChildPositions)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.HasButton;
                            }
                            break;
                    }
                }

                return state;
            }
        }

        private class StopButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            /// <summary>
            /// Same rules as the limit provider, applied to stop-loss orders and their modify and
            /// place permissions.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                var state = GridViewButtonColumn.ButtonCellState.None;

                if (item != null && item.WrappedObject != null)
                {
                    var modelItem = item.WrappedObject as PositionModelItemBase;
                    switch (modelItem.PositionType)
                    {
                        case PositionModelItemBase.PositionTypes.Position:
                            var posModelItem = modelItem as PositionModelItem;
                            
                            if (posModelItem == null || !modelItem.IsOpen)
                            {
                                break;
                            }

                            if (posModelItem.HasRelatedStopLossOrder)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Split;

                                if (posModelItem.CanModifyRelatedStopLossOrder)
                                {
                                    state |= GridViewButtonColumn.ButtonCellState.HasButton;
                                }
                            }
                            else if (posModelItem.CanPlaceRelatedStopLossOrder)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.HasButton;
                            }
                            break;

                        case PositionModelItemBase.PositionTypes.NetPosition:
                            var netPosModelItem = modelItem as NetPositionModelItem;
                            if (netPosModelItem == null)
                            {
                                break;
                            }
                            if (netPosModelItem.HasRelatedStopLossOrderOnChildPositions)
                            {
                                state = GridViewButtonColumn.ButtonCellState.Enabled | GridViewButtonColumn.ButtonCellState.HasButton;
                            }
                            
                            break;
                    }
                }

                return state;
            }
        }

        private class CloseButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly GridView _gridView;

            public CloseButtonColorProvider(GridView gridView)
            {
                _gridView = gridView;
            }

            /// <summary>
            /// Close buttons use the grid's default colours with no split fraction.
            /// </summary>
            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.BackColor;
            }

            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return GetButtonColor(value, gridItem);
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                return 0;
            }

            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Draws the limit progress bar: the split fraction is the progress toward the limit. The
        /// left colour is the limit colour only while progress is non-zero and bars are enabled;
        /// the right side always stays default.
        /// </summary>
        private class LimitButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly OpenPositionsGridView _openPositionsGridView;

            private readonly GridView _gridView;

            public LimitButtonColorProvider(OpenPositionsGridView openPositionsGridView, GridView gridView)
            {
                _openPositionsGridView = openPositionsGridView;
                _gridView = gridView;
            }

            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                PositionModelItemBase modelItem = null;

                if (gridItem != null)
                {
                    modelItem = gridItem.WrappedObject as PositionModelItemBase;
                }

                if (_openPositionsGridView.ShowProgressBarsOnRelatedOrders &&
                    GetProgressToLimit(modelItem) != 0)
                {
                    return OpenPositionsGridView.PositionDrawUtils.GetLimitColor(modelItem,
                        _gridView.DefaultCellStyle.BackColor);
                }
                else
                {
                    return _gridView.DefaultCellStyle.BackColor;
                }
            }

            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.BackColor;
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                PositionModelItemBase modelItem = null;

                if (gridItem != null)
                {
                    modelItem = gridItem.WrappedObject as PositionModelItemBase;
                }

                return GetProgressToLimit(modelItem);
            }

            /// <summary>
            /// Only real-time prices (delay NaN or not above 0) produce a bar; delayed prices pass
            /// null, which gives progress 0.
            /// </summary>
            private float GetProgressToLimit(PositionModelItemBase modelItem)
            {
                var showProgressBar = false;
                if (modelItem != null && modelItem.CurrentPrice != null)
                {
                    if (double.IsNaN(modelItem.CurrentPrice.Delay) || modelItem.CurrentPrice.Delay <= 0)
                    {
                        showProgressBar = true;
                    }
                }

                return OpenPositionsGridView.PositionDrawUtils.GetProgressToLimit(showProgressBar ? modelItem : null);
            }

            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }
        }

        /// <summary>
        /// Draws the stop distance bar. With bars enabled the right colour is always the stop
        /// colour, the left colour turns to it only when the distance is 0, and the split fraction
        /// is the distance itself.
        /// </summary>
        private class StopButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly OpenPositionsGridView _openPositionsGridView;
            private readonly GridView _gridView;

            public StopButtonColorProvider(OpenPositionsGridView openPositionsGridView, GridView gridView)
            {
                _openPositionsGridView = openPositionsGridView;
                _gridView = gridView;
            }

            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                PositionModelItemBase modelItem = null;

                if (gridItem != null)
                {
                    modelItem = gridItem.WrappedObject as PositionModelItemBase;
                }

                if (_openPositionsGridView.ShowProgressBarsOnRelatedOrders)
                {
                    return OpenPositionsGridView.PositionDrawUtils.GetStopColor(modelItem,
                              _gridView.DefaultCellStyle.BackColor);
                }
                else
                {
                    return _gridView.DefaultCellStyle.BackColor;
                }
            }

            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                PositionModelItemBase modelItem = null;

                if (gridItem != null)
                {
                    modelItem = gridItem.WrappedObject as PositionModelItemBase;
                }

                if (_openPositionsGridView.ShowProgressBarsOnRelatedOrders && GetDistanceToStop(modelItem) == 0)
                {
                    return OpenPositionsGridView.PositionDrawUtils.GetStopColor(modelItem,
                        _gridView.DefaultCellStyle.BackColor);
                }
                else
                {
                    return _gridView.DefaultCellStyle.BackColor;
                }
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                PositionModelItemBase modelItem = null;

                if (gridItem != null)
                {
                    modelItem = gridItem.WrappedObject as PositionModelItemBase;
                }

                return GetDistanceToStop(modelItem);
            }

            /// <summary>
            /// Uses the delay of the price relevant to stop orders; a delayed price passes null,
            /// which gives distance 1.
            /// </summary>
            private float GetDistanceToStop(PositionModelItemBase modelItem)
            {
                var showProgressBar = false;
                if (modelItem != null && modelItem.PriceForStopOrder != null)
                {
                    if (double.IsNaN(modelItem.PriceForStopOrder.Delay) || modelItem.PriceForStopOrder.Delay <= 0)
                    {
                        showProgressBar = true;
                    }
                }

                return OpenPositionsGridView.PositionDrawUtils.GetDistanceToStop(showProgressBar ? modelItem : null);
            }

            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }
        }

        private class OrderCountButtonTooltipFormatter : OpenPositionPropertyFormatter<object>
        {
            /// <summary>
            /// Unboxes the int order count from the accessor. 0 gives the text without a count, a
            /// positive count includes it, and negative counts or missing instrument data give
            /// null.
            /// </summary>
            protected override object FormatValue(object propertyValue, PositionModelItemBase modelItem)
            {
                var value = (int)propertyValue;
                if (value >= 0 && modelItem != null && modelItem.InstrumentData !=null)
                {
                    if (value != 0)
                    {
                        return string.Format(Strings.ToolTipNetPositionOrders2,
                            UIHelper.GetInstrumentSmartDisplayText(modelItem.InstrumentData), value);
                    }

                    return string.Format(Strings.ToolTipNetPositionOrders1,
                        UIHelper.GetInstrumentSmartDisplayText(modelItem.InstrumentData));
                }

                return null;
            }
        }

        private class OrderCountButtonColorProvider : GridViewButtonColumn.IButtonCellColorProvider
        {
            private readonly GridView _gridView;

            public OrderCountButtonColorProvider(GridView gridView)
            {
                _gridView = gridView;
            }

            public Color GetButtonColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.BackColor;
            }

            public Color GetRightButtonColor(object value, IGridRowItem gridItem)
            {
                return GetButtonColor(value, gridItem);
            }

            public float GetButtonColorSplit(object value, IGridRowItem gridItem)
            {
                return 0;
            }

            public Color GetButtonTextColor(object value, IGridRowItem gridItem)
            {
                return _gridView.DefaultCellStyle.ForeColor;
            }
        }

        private class OrderCountButtonStateProvider : GridViewButtonColumn.IButtonCellStateProvider
        {
            /// <summary>
            /// A button appears only for tradable instruments that support orders for the row's
            /// trade subtype. Single positions with a parent position are excluded, and the state
            /// never includes Enabled.
            /// </summary>
            public GridViewButtonColumn.ButtonCellState GetButtonState(object value, IGridRowItem item)
            {
                GridViewButtonColumn.ButtonCellState state = GridViewButtonColumn.ButtonCellState.None;

                if (item != null && item.WrappedObject != null)
                {
                    PositionModelItemBase modelItem = item.WrappedObject as PositionModelItemBase;
                    if (modelItem != null && modelItem.InstrumentData != null && modelItem.InstrumentData.IsTradable &&
                        modelItem.InstrumentData.SupportsOrders(modelItem.TradeSubType))
                    {
                        var posModelItem = item.WrappedObject as PositionModelItem;
                        if (posModelItem == null || !posModelItem.HasParentPosition)
                        {
                            state = GridViewButtonColumn.ButtonCellState.Split | GridViewButtonColumn.ButtonCellState.HasButton;
                        }
                    }
                }

                return state;
            }
        }

        private class PositionIdFormatter : OpenPositionPropertyFormatter<int>
        {
            /// <summary>
            /// Closed single positions show opening and closing IDs separated by a space, such as
            /// "123 456"; open ones show the opening ID alone.
            /// </summary>
            protected override object FormatValue(int propertyValue, PositionModelItemBase modelItem)
            {
                PositionModelItem posModelItem = modelItem as PositionModelItem;

                if (posModelItem != null && !posModelItem.IsOpen)
                {
                    return string.Format("{0} {1}",
                        posModelItem.OpeningPositionId,
                        posModelItem.ClosingPositionId);
                }

                return propertyValue.ToString();
            }
        }
        
        private static class Constants
        {
            /// <summary>
            /// Above this many additions or removals in one change, RefreshView rebuilds the whole
            /// grid instead of patching it.
            /// </summary>
            public const int MaxNumberOfChangedPositionsToNotifyGrid = 100;

            public const string ForexExoticOptions = "ForexExoticOptions";
        }
    }
}
