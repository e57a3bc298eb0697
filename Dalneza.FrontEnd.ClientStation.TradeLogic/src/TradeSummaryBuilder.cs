/*
 * Builds the text summary shown when editing a position or orders. It reads from a position cache
 * helper and from the order trade logic for account, instrument and primary order data. The checks
 * are made in a fixed order: cache waiting state, retry limit, position data, then order IDs. The
 * first match decides the text, and an empty string is returned when none applies. Allocation-key
 * lines and a position build-up line are appended by a shared static helper through a ref string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation
{
    public class TradeSummaryBuilder : ITradeSummaryBuilder
    {
        private readonly IPositionCacheHelper _positionCacheHelper;
        private readonly IOrderTradeLogic _orderTradeLogic;

        public TradeSummaryBuilder(IPositionCacheHelper positionCacheHelper, IOrderTradeLogic orderTradeLogic)
        {
            // Both dependencies are required, and a null one throws before any state is stored.
            if (positionCacheHelper == null) throw new ArgumentNullException("positionCacheHelper");
            if (orderTradeLogic == null) throw new ArgumentNullException("orderTradeLogic");

            _positionCacheHelper = positionCacheHelper;
            _orderTradeLogic = orderTradeLogic;
        }

        #region ITradeSummaryBuilder Members

        public string BuildTradeSummary(IOpenPositionData positionData, int errorCode, bool isPositionIdValid, int orderId,
                                        IList<int> relatedOrders, GetAllocationKeyDelegate getKeyDelegate)
        {
            var tradeSummary = string.Empty;

            // While the position is still loading and no error is reported, a delay text replaces
            // the summary. With a non-zero error code, the other branches are tried instead.
            if (_positionCacheHelper.State == PositionCacheState.WaitingForPosition && errorCode == 0)
            {
                tradeSummary = Strings.OrderLogicDelayTextSummary;
            }
            else if (_positionCacheHelper.State == PositionCacheState.RetryLimitReached)
            {
                tradeSummary = string.Empty;
            }
            else if (positionData != null && _orderTradeLogic.Instrument != null)
            {
                // The chosen format receives the amount, symbol and open price. The amount is
                // formatted with 0 decimals plus AmountFormat.IncludeDefaultDecimals.
                var positionBuySell = (positionData.BuySell == BuySellType.Buy) ? Strings.LongPosition3 : Strings.ShortPosition3;

                var position = string.Format(CultureInfo.CurrentCulture, positionBuySell,
                                             Formatting.FormatAmount(positionData.Amount, 0,
                                                                     AmountFormat.IncludeDefaultDecimals),
                                             _orderTradeLogic.Instrument.Symbol,
                                             Formatting.FormatMarketPrice(positionData.OpenPrice,
                                                                          _orderTradeLogic.Instrument, false));

                // Close-position mode selects a different wording, but the same five arguments are
                // passed.
                var tradeOperation = _orderTradeLogic.IsClosePositionMode ? Strings.EditClosePositionSummary5 : Strings.EditPositionSummary5;

                tradeSummary = string.Format(CultureInfo.CurrentCulture, tradeOperation, positionData.PositionId,
                                             _orderTradeLogic.Account, _orderTradeLogic.Instrument.Symbol, _orderTradeLogic.Instrument.Description, position);
                BuildTradeSummaryTradeAllocation(positionData.AllocationKeyId, getKeyDelegate, positionData.CorrelationType, positionData.PositionBuildUp, ref tradeSummary);
            }
            else if (!isPositionIdValid && _orderTradeLogic.Instrument != null && orderId != 0)
            {
                // The count picks the format. Two related orders (for example, an OCO pair) are
                // listed, one is listed, and zero or more than two related orders mention only the
                // main order.
                if (relatedOrders.Count == 2)
                {
                    tradeSummary = string.Format(CultureInfo.CurrentCulture, Strings.EditOrdersSummary6,
                                                 orderId, relatedOrders[0], relatedOrders[1],
                                                 _orderTradeLogic.Account, _orderTradeLogic.Instrument.Symbol,
                                                 _orderTradeLogic.Instrument.Description);
                }
                else if (relatedOrders.Count == 1)
                {
                    tradeSummary = string.Format(CultureInfo.CurrentCulture, Strings.EditOrdersSummary5,
                                                 orderId, relatedOrders[0],
                                                 _orderTradeLogic.Account, _orderTradeLogic.Instrument.Symbol,
                                                 _orderTradeLogic.Instrument.Description);
                }
                else
                {
                    tradeSummary = string.Format(CultureInfo.CurrentCulture, Strings.EditOrdersSummary4,
                                                 orderId,
                                                 _orderTradeLogic.Account, _orderTradeLogic.Instrument.Symbol,
                                                 _orderTradeLogic.Instrument.Description);
                }

                if (_orderTradeLogic.OrderPrimary != null)
                {
                    // The filled/remaining line is added only for an order that already exists
                    // (non-zero ID) and is partly filled.
                    if (_orderTradeLogic.OrderPrimary.OrderId != 0 && _orderTradeLogic.OrderPrimary.AmountFilled > 0)
                    {
                        tradeSummary += Environment.NewLine;
                        tradeSummary += string.Format(CultureInfo.CurrentCulture, Strings.OrdersRemainingSummary2,
                                                      _orderTradeLogic.OrderPrimary.AmountFilled,
                                                      _orderTradeLogic.OrderPrimary.AmountRemaining);
                    }

                    BuildTradeSummaryTradeAllocation(_orderTradeLogic.OrderPrimary.AllocationKeyId, getKeyDelegate, _orderTradeLogic.OrderPrimary.CorrelationType, _orderTradeLogic.OrderPrimary.PositionBuildUp, ref tradeSummary);
                }
            }
            return tradeSummary;
        }

        #endregion

        /// <summary>
        /// Appends allocation-key information to the summary. A positive key ID puts the key and
        /// its status on a new line. A zero or negative ID falls back to checking the
        /// TreatAsAllocationKey correlation flag.
        /// </summary>
        private static void BuildTradeSummaryTradeAllocation(int allocationKeyId, GetAllocationKeyDelegate getKeyDelegate, CorrelationTypes correlationType, bool positionBuildUp, ref string summary)
        {
            if (allocationKeyId > 0)
            {
                summary += Environment.NewLine;

                // The key is looked up through the caller's delegate and may come back null, for
                // example for a key that cannot be found.
                var key = getKeyDelegate(allocationKeyId, false);

                if (key != null)
                {
                    // Active keys show only their name. Every other status, including unknown
                    // values, shows the name plus a status word.
                    switch (key.Status)
                    {
                        case AllocationKeyStatus.Active:
                            summary += string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AllocationKeySummary1, key.Name);
                            break;
                        case AllocationKeyStatus.Inactive:
                            summary += string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AllocationKeySummary2, key.Name, ClientStation.Strings.AllocationKeyStatusInactive);
                            break;
                        case AllocationKeyStatus.OneTime:
                            summary += string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AllocationKeySummary2, key.Name, ClientStation.Strings.AllocationKeyStatusOneTime);
                            break;
                        case AllocationKeyStatus.Deleted:
                            summary += string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AllocationKeySummary2, key.Name, ClientStation.Strings.AllocationKeyStatusDeleted);
                            break;
                        default:
                            summary += string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.AllocationKeySummary2, key.Name, ClientStation.Strings.AllocationKeyStatusUnknown);
                            break;
                    }
                }
                else
                {
                    // When the delegate returns no key, a fixed inactive-key text is shown instead
                    // of a name.
                    summary += ClientStation.Strings.AllocationKeyStatusInactiveLong;
                }
                if (positionBuildUp)
                {
                    summary += Environment.NewLine;
                    summary += ClientStation.Strings.AllocationKeySummaryPositionBuildUp;
                }
            }
            else if (((long)correlationType & (long)CorrelationTypes.TreatAsAllocationKey) > 0)
            {
                // This text is joined to the current line with a space rather than a new line.
                summary += " " + ClientStation.Strings.AllocationKeySummary;

                if (positionBuildUp)
                {
                    summary += Environment.NewLine;
                    summary += ClientStation.Strings.AllocationKeySummaryPositionBuildUp;
                }
            }
        }
    }
}
