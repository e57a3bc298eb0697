/*
 * Formats trade, market-depth, incremental-feed and multi-leg order messages into one-line log
 * entries and writes them through an ILog. Each public TraceLog overload checks the log level
 * first and returns before any text is built when debug output is off. The two trade overloads
 * build a state-specific phrase in a StringBuilder, then wrap it in a direction-specific line
 * carrying the sub-object handle, the account and, for outgoing messages, amounts and prices.
 * Shared helpers turn instrument type, order type and order duration values into short labels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;
using System.Globalization;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
  /// <summary>
  /// Contains static methods for trace logging.
  /// </summary>
  internal static class TraceHelper
  {
    /// <summary>
    /// Traces a trade message.
    /// </summary>
    public static void TraceLog(ILog log, int subObjectHandle, TradeData tradeData, bool incoming)
    {
      // A message counts as traced only when it is incoming and its tradable flags, masked to the
      // cancellable and straight bits, equal Empty. Traced messages are written at Trace level and
      // all others at Debug, so an outgoing message is never traced.
      bool traceThis = incoming && ((tradeData.TradableFlags & (TradableFlags.TradableCancellable | TradableFlags.TradableStraight)) == TradableFlags.Empty);

      // A traced message is dropped when trace output is off, even if debug output is on.
      if (traceThis && log.IsTraceEnabled == false)
        return;

      // logging goes to trace if the msg is predefined as to be traced or we are in debug mode
      if (log.IsDebugEnabled == false)
        return;

      // Reaching this point also requires debug output to be on, so a traced message needs both
      // trace and debug enabled. The builder holds only the state phrase, and 256 is its starting
      // capacity, not a limit.
      StringBuilder msg = new StringBuilder(256);

      // Each known state appends a fixed phrase or adds its own fields, and unlisted states fall
      // to the default, which prints the raw state value.
      switch (tradeData.TradeState)
      {
        case TradeMsgStates.Closed: msg.Append("Instance Close"); break;
        case TradeMsgStates.NewInstrument: msg.Append("New Instrument"); break;
        case TradeMsgStates.RequestQuote: msg.Append("Request Quote"); break;
        case TradeMsgStates.RequestExecute:
          // AppendFormat is called without a format provider, so Amount and Price here follow the
          // current culture, unlike the outer line, which is built with the invariant culture.
          if (tradeData.BuySell == BuySellType.Buy)
            msg.AppendFormat("Request Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
          else
            msg.AppendFormat("Request Sell {0} @ {1}", tradeData.Amount, tradeData.Price);
          // Allocation details appear only for a positive key id, and a zero or negative id leaves
          // them out.
          if (tradeData.AllocationKeyId > 0)
            msg.AppendFormat(" AllocKeyId={0} PositionBuildUp={1}", tradeData.AllocationKeyId, tradeData.PositionBuildUp);

          break;
        case TradeMsgStates.RequestExecuteB2B:
          if (tradeData.BuySell == BuySellType.Buy)
            msg.AppendFormat("Request B2B Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
          else
            msg.AppendFormat("Request B2B Sell {0} @ {1}", tradeData.Amount, tradeData.Price);
          if (tradeData.AllocationKeyId > 0)
            msg.AppendFormat(" AllocKeyId={0} PositionBuildUp={1}", tradeData.AllocationKeyId, tradeData.PositionBuildUp);

          break;
        case TradeMsgStates.RequestPlace:
          if (tradeData.BuySell == BuySellType.Buy)
            msg.AppendFormat("Request Place Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
          else
            msg.AppendFormat("Request Place Sell {0} @ {1}", tradeData.Amount, tradeData.Price);

          // Both helpers return text with a leading space, so an outgoing limit good-till-cancel
          // buy of 1000 at 1.25 reads "Request Place Buy 1000 @ 1.25 Limit GTC".
          msg.Append(TraceGetOrderType(tradeData.PlaceOrderType));
          msg.Append(TraceGetOrderDuration(tradeData.PlaceOrderDuration));

          if (tradeData.AllocationKeyId > 0)
            msg.AppendFormat(" AllocKeyId={0} PositionBuildUp={1}", tradeData.AllocationKeyId, tradeData.PositionBuildUp);

          break;
        case TradeMsgStates.RequestChange: msg.Append("Request Change"); break;
        case TradeMsgStates.RequestCancel: msg.Append("Request Cancel"); break;
        case TradeMsgStates.NewPlaceOrderInstrument: msg.Append("New Place Order Instrument"); break;
        case TradeMsgStates.IndicativePrice:
          msg.AppendFormat("Indicative Price {0} / {1}", tradeData.DealerBid, tradeData.DealerAsk);
          // The non-tradable suffix appears only when traceThis holds, so it is limited to
          // incoming messages that lack both the cancellable and straight bits, the same ones that
          // go to Trace.
          if (traceThis)
            msg.Append(" - non-tradable");
          break;
        case TradeMsgStates.DealerQuote:
          msg.AppendFormat("Dealer Quote {0} / {1}", tradeData.DealerBid, tradeData.DealerAsk);
          break;
        case TradeMsgStates.AutoQuote:
          msg.AppendFormat("Auto Quote {0} / {1}", tradeData.DealerBid, tradeData.DealerAsk);
          break;
        case TradeMsgStates.QuoteTimedout: msg.Append("Quote Timeout"); break;
        case TradeMsgStates.OrderExecuted: msg.Append("Order Executed"); break;
        case TradeMsgStates.OrderPartiallyExecuted: msg.Append("Order Partially Executed"); break;
        case TradeMsgStates.OrderPlaced: msg.Append("Order Placed"); break;
        case TradeMsgStates.OrderChanged: msg.Append("Order Changed"); break;
        case TradeMsgStates.OrderCanceled: msg.Append("Order Canceled"); break;
        case TradeMsgStates.PlaceOrderPriceUpdate:
          msg.AppendFormat("Place Order Price Update {0} / {1}", tradeData.DealerBid, tradeData.DealerAsk);
          if (traceThis)
            msg.Append(" - non-tradable");
          break;
        case TradeMsgStates.InvalidInstrument: msg.Append("Invalid Instrument"); break;
        case TradeMsgStates.RequestQuoteRejected: msg.Append("Request Quote Rejected"); break;
        // Rejection states add the error code after the word "reason", while the plain request
        // states above add no code.
        case TradeMsgStates.RequestExecuteRejected: msg.AppendFormat("Request Execute Rejected, reason {0}", tradeData.ErrorCode); break;
        case TradeMsgStates.RequestPlaceRejected: msg.AppendFormat("Request Place Rejected, reason {0}", tradeData.ErrorCode); break;
        case TradeMsgStates.RequestChangeRejected: msg.AppendFormat("Request Change Rejected, reason {0}", tradeData.ErrorCode); break;
        case TradeMsgStates.RequestCancelRejected: msg.AppendFormat("Request Cancel Rejected, reason {0}", tradeData.ErrorCode); break;
        case TradeMsgStates.CancelQuote: msg.Append("Cancel Quote"); break;
        case TradeMsgStates.OtherSubscription: msg.Append("Other Subscription"); break;

        // An unlisted state such as a new enum member produces "Type: " followed by its value, so
        // the log never silently drops a state.
        default: msg.AppendFormat("Type: {0}", tradeData.TradeState); break;
      }

      string instrType = TraceGetInstrumentTypeName(tradeData.InstrumentType);

      string msgAll;

      // Incoming lines omit amounts and prices. Outgoing lines add Amount, Price, PriceLevel2 and
      // PlaceMarketPrice, formatted with the invariant culture.
      if (incoming)
      {
        // The builder itself is passed as an argument and rendered through its ToString.
        msgAll = string.Format(CultureInfo.InvariantCulture, "Trd. msg. to object {0}: {1}, {2} {3}, Acnt: {4}", subObjectHandle,
          msg, instrType, tradeData.Instrument, tradeData.Account);
      }
      else
      {
        msgAll = string.Format(CultureInfo.InvariantCulture, "Trd. msg. from object {0}: {1}, {2} {3}, Acnt: {4} Amnt: {5}, Prc: {6}, Prc2: {7}, MPrc: {8}", subObjectHandle,
          msg, instrType, tradeData.Instrument, tradeData.Account, tradeData.Amount, tradeData.Price, tradeData.PriceLevel2, tradeData.PlaceMarketPrice);
      }

      // The level chosen here must match the earlier check: only traced messages were gated on
      // IsTraceEnabled.
      if (traceThis)
        log.Trace(msgAll);
      else
        log.Debug(msgAll);
    }

    /// <summary>
    /// Traces a marked depth message.
    /// </summary>
    public static void TraceLog(ILog log, int subObjectHandle, MarketDepthData pMsg, bool incoming)
    {
      // Market depth messages are always written at Debug level, so only the debug flag gates
      // them.
      if (log.IsDebugEnabled == false)
        return;

      string state;

      // Only close, new instrument and invalid instrument get a phrase, and any other state prints
      // as "Type: " plus its value.
      switch (pMsg.TradeState)
      {
        case TradeMsgStates.Closed: state = "Instance Close"; break;
        case TradeMsgStates.NewInstrument: state = "New Instrument"; break;
        case TradeMsgStates.InvalidInstrument: state = "Invalid Instrument"; break;

        default: state = string.Format("Type: {0}", pMsg.TradeState); break;
      }

      string instrType = TraceGetInstrumentTypeName(pMsg.InstrumentType);

      // Direction changes only the words "to" or "from"; unlike trade messages, both directions
      // carry the same fields.
      if (incoming)
        log.DebugFormat("Marked depth msg. to object {0}: {1}, {2} {3}, Acnt: {4}", subObjectHandle, state, instrType, pMsg.Instrument, pMsg.Account);
      else
        log.DebugFormat("Marked depth msg. from object {0}: {1}, {2} {3}, Acnt: {4}", subObjectHandle, state, instrType, pMsg.Instrument, pMsg.Account);
    }

    /// <summary>
    /// Writes one Debug line for a batch of incremental feed updates, naming the handle,
    /// subscription id, sequence number and instrument.
    /// </summary>
    public static void TraceLog(ILog log, int subObjectHandle, int subscriptionId, int sequenceNumber, string instrument,
      InstrumentTypes instrumentType, ICollection<FeedData> incrementalUpdates)
    {
      if (log.IsDebugEnabled == false)
        return;

      // FormatList receives the separator "; " and a selector that turns each update into its
      // Field value.
      string fields = AlgorithmsEx.FormatList("; ", incrementalUpdates, fd => fd.Field.ToString());

      // The count after "Fields:" is taken from the collection itself, and the formatted field
      // list follows the dash.
      log.DebugFormat("Incremental update - H: {0} SID: {1}, SEQ: {2} I: {3} {4} Fields: {5} - {6}",
        subObjectHandle, subscriptionId, sequenceNumber, TraceGetInstrumentTypeName(instrumentType), instrument, incrementalUpdates.Count, fields);
    }

    /// <summary>
    /// Internal rather than private, so code outside this class in the same assembly can reuse the
    /// label. It is also called by three of the TraceLog overloads here.
    /// </summary>
    internal static string TraceGetInstrumentTypeName(InstrumentTypes instrumentType)
    {
      switch (instrumentType)
      {
        case InstrumentTypes.Unknown:
          return "No Instr.";
        case InstrumentTypes.FxSpot:
          return "FX Spot";
        case InstrumentTypes.FxForward:
          return "FX Forward";
        // These six option types share one label, so the log does not tell barrier, touch and
        // instant variants apart.
        case InstrumentTypes.FxBullishEko:
        case InstrumentTypes.FxBearishTko:
        case InstrumentTypes.FxDigitalTouchString:
        case InstrumentTypes.FxDigitalNotTouch:
        case InstrumentTypes.FxDigitalTouchInstant:
        case InstrumentTypes.FxDigitalNotTouchInstant:
          return "FX Option";
        // ContractsForDifferences and Cfd are separate members with different labels, "Contract
        // Future" and "CFD".
        case InstrumentTypes.ContractsForDifferences:
          return "Contract Future";
        case InstrumentTypes.Equities:
          return "Share";
        case InstrumentTypes.Cfd:
          return "CFD";
        case InstrumentTypes.Bond:
          return "Bond";
        case InstrumentTypes.MutualFund:
          return "Mutual Fund";
        case InstrumentTypes.FuturesOption:
          return "Futures Option";
        case InstrumentTypes.StockOption:
          return "Stock Option";
        case InstrumentTypes.StockIndexOption:
          return "Stock Index Option";
        default:
          // Any other instrument type is printed as "Market: " followed by the enum's text, which
          // is its name or, for an undefined value, its number.
          return "Market: " + instrumentType;
      }
    }

    /// <summary>
    /// Returns a short code with a leading space so the caller can append it directly after the
    /// order type, for example " GTD" for a good-till-date order.
    /// </summary>
    private static string TraceGetOrderDuration(DurationType durationType)
    {
      switch (durationType)
      {
        case DurationType.GoodTillCancel: return " GTC";
        case DurationType.DayOrder: return " DO";
        case DurationType.FillOrKill: return " FOK";
        case DurationType.ImmediateOrCancel: return " IOC";
        case DurationType.AtTheOpen: return " AO";
        case DurationType.AtTheClose: return " AC";
        case DurationType.GoodTillDate: return " GTD";
        // An unlisted duration keeps its value in the text instead of being lost.
        default: return " DurationType " + durationType;
      }
    }

    /// <summary>
    /// Returns a label with a leading space for direct appending after the price. Unknown types
    /// fall back to " OrderType " plus the value.
    /// </summary>
    private static string TraceGetOrderType(OrderType orderType)
    {
      switch (orderType)
      {
        case OrderType.Market: return " Market";
        case OrderType.Limit: return " Limit";
        case OrderType.StopBid: return " Stop Bid";
        case OrderType.StopOffer: return " Stop Offer";
        case OrderType.StopTraded: return " Stop Traded";
        case OrderType.GuaranteedStop: return " G. Stop";
        case OrderType.StopLimit: return " Stop/Limit";
        case OrderType.Algorithmic: return " Algorithmic";
        case OrderType.AlgorithmicMarket: return " Algorithmic Market";
        case OrderType.AlgorithmicLimit: return " Algorithmic Limit";
        case OrderType.AlgorithmicStopTraded: return " Algorithmic Stop Traded";
        default: return " OrderType " + orderType;
      }
    }

    /// <summary>
    /// Traces a trade message.
    /// </summary>
    public static void TraceLog(ILog log, int subObjectHandle, MultiLegOrderTradeData tradeData, bool incoming)
    {
      // logging goes to debug only
      if (log.IsDebugEnabled == false)
        return;

      // Multi-leg messages have no trace routing: every one goes to Debug, whatever its direction
      // or flags.
      StringBuilder msg = new StringBuilder(256);

      switch (tradeData.TradeState)
      {
        case TradeMsgStates.Closed: msg.Append("Instance Close"); break;
        case TradeMsgStates.RequestPlace:
          if (tradeData.BuySell == BuySellType.Buy)
            msg.AppendFormat("Request Place Buy {0} @ {1}", tradeData.Amount, tradeData.Price);
          else
            msg.AppendFormat("Request Place Sell {0} @ {1}", tradeData.Amount, tradeData.Price);
          
          msg.Append(TraceGetOrderType(tradeData.PlaceOrderType));
          msg.Append(TraceGetOrderDuration(tradeData.PlaceOrderDuration));

          // Only the key id is shown here, with no position build-up field as in the single-leg
          // request.
          if (tradeData.AllocationKeyId > 0)
            msg.AppendFormat(" AllocKeyId={0}", tradeData.AllocationKeyId);

          break;
        case TradeMsgStates.RequestChange: msg.Append("Request Change"); break;
        case TradeMsgStates.RequestCancel: msg.Append("Request Cancel"); break;
        case TradeMsgStates.NewPlaceOrderInstrument: msg.Append("New Place Order Instrument"); break;
        case TradeMsgStates.OrderPlaced:  msg.Append("Order Placed"); break;
        case TradeMsgStates.OrderChanged: msg.Append("Order Changed"); break;
        case TradeMsgStates.OrderCanceled: msg.Append("Order Canceled"); break;
        case TradeMsgStates.InvalidInstrument: msg.Append("Invalid Instrument"); break;
        case TradeMsgStates.RequestPlaceRejected:
          msg.AppendFormat("Request Place Rejected, reason {0}", tradeData.ErrorCode);
          // Each leg's error code follows the top-level reason with a zero-based index, so two
          // legs give "Request Place Rejected, reason X, l#0 A, l#1 B". An empty leg list leaves
          // just the top-level reason.
          for (int i = 0; i < tradeData.Legs.Count; i++)
            msg.AppendFormat(", l#{0} {1}", i, tradeData.Legs[i].Item1.ErrorCode);
          break;
        case TradeMsgStates.RequestChangeRejected:
          msg.AppendFormat("Request Change Rejected, reason {0}", tradeData.ErrorCode);
          for (int i = 0; i < tradeData.Legs.Count; i++)
            msg.AppendFormat(", l#{0} {1}", i, tradeData.Legs[i].Item1.ErrorCode);
          break;
        case TradeMsgStates.RequestCancelRejected:
          msg.AppendFormat("Request Cancel Rejected, reason {0}", tradeData.ErrorCode);
          for (int i = 0; i < tradeData.Legs.Count; i++)
            msg.AppendFormat(", l#{0} {1}", i, tradeData.Legs[i].Item1.ErrorCode);
          break;

        default: msg.AppendFormat("Type: {0}", tradeData.TradeState); break;
      }

      string msgAll;

      if (incoming)
      {
        // "Combination Order" takes the place of the instrument type and name, which a multi-leg
        // message does not carry here.
        msgAll = string.Format(CultureInfo.InvariantCulture, "Trd. msg. to object {0}: {1}, Combination Order, Acnt: {2}", subObjectHandle,
          msg, tradeData.Account);
      }
      else
      {
        // Outgoing lines add only Amount and Price, without the second price level or market price
        // used for single-leg orders.
        msgAll = string.Format(CultureInfo.InvariantCulture, "Trd. msg. from object {0}: {1}, Combination Order, Acnt: {2} Amnt: {3}, Prc: {4}", subObjectHandle,
          msg, tradeData.Account, tradeData.Amount, tradeData.Price);
      }

      // Unlike the single-leg overload, the level is fixed at Debug, which matches the only check
      // made on entry.
      log.Debug(msgAll);
    }
  }
}
