/*
 * Drives a multi-leg order ticket on top of TradeBase's state handling. SetOrderInstrument must
 * come first: it builds and stores the order data and moves the state to OrderInstrumentChanged. A
 * later PriceUpdate or OrderPriceUpdate reply makes the state ValidOrderInstrument, and only in
 * those two states does RequestPlaceOrder send anything. Change and cancel requests take their
 * link id as an argument; place and change reuse the account stored by SetOrderInstrument, while
 * cancel takes its own. Every request is stamped and sent by SendMultiLegMessage, and TreatMessage
 * turns the replies into this class's events, passing other message types on to TradeBase.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Order ticket of a multi-leg order: the master order with one leg per trade object, each
    /// leg's trade data made by that trade object. Requests and replies travel as Trade2 messages
    /// carrying MultiLegOrderTradeData; the order is named by its link id.
    /// </summary>
    internal class MultiLegOrderTrade : TradeBase, IMultiLegOrderTrade
    {
        /// <summary>
        /// Never null, because RequestChangeOrder reads its Account even before SetOrderInstrument
        /// has stored real order data.
        /// </summary>
        private MultiLegOrderTradeData _orderData = new MultiLegOrderTradeData();

        public MultiLegOrderTrade(IConnectionInternal connection)
            : base(connection)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The events are cleared here, before TradeBase.Dispose sends InstanceClosed and
            // clears its own handlers.
            if (disposing && !IsDisposed)
            {
                OrderCanceled = null;
                RequestCancelOrderRejected = null;
                OrderPlaced = null;
                RequestPlaceOrderRejected = null;
                RequestChangeOrderRejected = null;
            }
            base.Dispose(disposing);
        }

        #region IMultiLegOrderTrade

        public event EventHandler<OrderCanceledEventArgs> OrderCanceled;
        public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;
        public event EventHandler<OrderPlacedEventArgs> OrderPlaced;
        public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;
        public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

        public bool SetOrderInstrument(string account, OrderParameters orderParameters, AllocationParameters allocationParameters, IEnumerable<IOrderLegTradeParameters> orderLegs)
        {
            CheckState();
            // A missing account or order returns false with nothing sent and the state unchanged.
            if (string.IsNullOrEmpty(account) || orderParameters == null)
                return false;
            var orderData = CreateOrderData(account, orderParameters, allocationParameters, orderLegs);
            // Null means some leg's trade object could not build its data. The previously stored
            // order data is kept.
            if (orderData == null)
                return false;
            _orderData = orderData;
            // The state is set before the send, so even when Send returns false the ticket waits
            // in OrderInstrumentChanged for a price reply.
            TradeInstanceState = TradeStates.OrderInstrumentChanged;
            return SendMultiLegMessage(TradeMsgStates.NewOrderInstrument, _orderData);
        }

        public bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, IEnumerable<IOrderLegTradeParameters> orderLegs)
        {
            CheckState();
            // A nonzero OrderId is rejected with ArgumentException before the state is looked at.
            if (orderParameters.OrderId != 0)
                throw new ArgumentException("Order ID should be 0", "orderParameters");
            // Only an instrument that was sent (OrderInstrumentChanged) or confirmed by a price
            // reply (ValidOrderInstrument) can be placed. NoInstrumentSet and
            // InvalidOrderInstrument give false.
            if (TradeInstanceState != TradeStates.OrderInstrumentChanged && TradeInstanceState != TradeStates.ValidOrderInstrument)
                return false;
            // The order data is rebuilt from the new parameters and legs, using the stored
            // account. _orderData itself is not replaced.
            var orderData = CreateOrderData(_orderData.Account, orderParameters, allocationParameters, orderLegs);
            return orderData != null && SendMultiLegMessage(TradeMsgStates.RequestPlaceOrder, orderData);
        }

        public bool RequestChangeOrder(int linkId, OrderParameters orderParameters, IEnumerable<IOrderLegTradeParameters> orderLegs)
        {
            CheckState();
            if (linkId == 0)
                throw new ArgumentException("Link ID should be non-zero", "linkId");
            // No allocation is passed, so UpdateTradeDataForPlaceOrder skips SetAllocation. The
            // link id taken from the parameters is then overwritten by the linkId argument.
            var orderData = CreateOrderData(_orderData.Account, orderParameters, null, orderLegs);
            if (orderData == null)
                return false;
            orderData.LinkId = linkId;
            return SendMultiLegMessage(TradeMsgStates.RequestChangeOrder, orderData);
        }

        public bool RequestCancelOrder(string account, int linkId)
        {
            CheckState();
            if (string.IsNullOrEmpty(account))
                throw new InvalidOperationException("Account must be set.");
            // A cancel carries no legs and no order details, only the account, the multi-leg type
            // and the link.
            var orderData = new MultiLegOrderTradeData
            {
                Account = account,
                InstrumentType = InstrumentTypes.MultiLeg,
                LinkType = LinkType.MultiLeg,
                LinkId = linkId
            };
            return SendMultiLegMessage(TradeMsgStates.RequestCancelOrder, orderData);
        }

        #endregion IMultiLegOrderTrade

        /// <summary>
        /// The master order from the order parameters, and a leg for each trade object, made by
        /// the trade object itself; null when a leg cannot be made.
        /// </summary>
        private static MultiLegOrderTradeData CreateOrderData(string account, OrderParameters orderParameters, AllocationParameters allocationParameters, IEnumerable<IOrderLegTradeParameters> orderLegs)
        {
            // The master order has an empty instrument symbol and only the MultiLeg type.
            var orderData = new MultiLegOrderTradeData
            {
                Account = account,
                InstrumentType = InstrumentTypes.MultiLeg,
                Instrument = string.Empty
            };
            UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, orderData);
            // Set after UpdateTradeDataForPlaceOrder, which does not touch the link fields, so the
            // link type and id in the message are the ones from these parameters.
            orderData.LinkType = LinkType.MultiLeg;
            orderData.LinkId = orderParameters.LinkId;
            // A null leg sequence gives a master order with no legs. A single failing leg discards
            // everything built so far.
            foreach (IOrderLegTradeParameters leg in orderLegs ?? new IOrderLegTradeParameters[0])
            {
                TradeData legData;
                TradeDataExt legDataExt;
                if (!leg.TradeObject.CreatePlaceOrderTradeData(leg.ExtendedOrderParameters, out legData, out legDataExt))
                    return null;
                orderData.Legs.Add(Tuple.Create(legData, legDataExt));
            }
            return orderData;
        }

        private bool SendMultiLegMessage(TradeMsgStates tradeState, MultiLegOrderTradeData orderData)
        {
            // Every leg is stamped with the master's trade state before serialising, so master and
            // legs carry the same state in the stream.
            orderData.TradeState = tradeState;
            foreach (var leg in orderData.Legs)
            {
                leg.Item1.TradeState = tradeState;
            }
            var stream = new MsgStream();
            orderData.ToStream(stream);
            // The trace is written before the send, so it records the request even when Send
            // returns false.
            TraceHelper.TraceLog(Log, SubObjectHandle, orderData, false);
            return Send(MessageTypes.msgTrade2, stream);
        }

        #region Incoming messages

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            // Adds Trade2 to the types TradeBase accepts, so TreatMessage receives both.
            return type == MessageTypes.msgTrade2 || base.IsMessageTypeSupported(type);
        }

        /// <summary>
        /// Replies on multi-leg orders arrive as Trade2 messages; the legs are only read for
        /// synthetic links, the master data is used either way.
        /// </summary>
        public override bool TreatMessage(MitsMessage message)
        {
            if (message.Type != MessageTypes.msgTrade2)
                return base.TreatMessage(message);

            var orderData = new MultiLegOrderTradeData();
            orderData.FromStream(message.Body);
            TraceHelper.TraceLog(Log, SubObjectHandle, orderData, true);
            // States not listed, quotes and executions among them, are read and traced but
            // otherwise ignored, and the message still counts as handled.
            switch (orderData.TradeState)
            {
                case TradeMsgStates.OrderPriceUpdate:
                case TradeMsgStates.PriceUpdate:
                    // Only the first price reply after SetOrderInstrument changes the state. An
                    // InvalidOrderInstrument state stays invalid here.
                    if (TradeInstanceState == TradeStates.OrderInstrumentChanged)
                        TradeInstanceState = TradeStates.ValidOrderInstrument;
                    break;
                case TradeMsgStates.InvalidInstrument:
                    // Unlike TradeBase, this path does not compare the reply with the current
                    // subscription and leaves InstrumentRejectReason as it was. It only sets the
                    // state and raises InvalidInstrument through OnInvalidInstrument.
                    TradeInstanceState = TradeStates.InvalidOrderInstrument;
                    OnInvalidInstrument(orderData.ErrorCode);
                    break;
                case TradeMsgStates.OrderPlaced:
                case TradeMsgStates.OrderChanged:
                    OnOrderPlaced(orderData);
                    break;
                case TradeMsgStates.OrderCanceled:
                    OnOrderCanceled(orderData);
                    break;
                case TradeMsgStates.RequestPlaceRejected:
                case TradeMsgStates.RequestChangeRejected:
                case TradeMsgStates.RequestCancelRejected:
                    OnRequestRejected(orderData);
                    break;
            }
            return true;
        }

        #endregion Incoming messages

        #region TradeBase callbacks

        protected override void OnOrderPlaced(TradeData msgTradeData)
        {
            // Connection.OnTradeActionCompleted gets the arguments before OrderPlaced subscribers
            // do. An OrderChanged reply arrives here too.
            var args = new OrderPlacedEventArgs(msgTradeData.Account, new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false), GetOrderParameters(msgTradeData), null);
            Connection.OnTradeActionCompleted(args);
            RaiseConnectionEvent(OrderPlaced, args, "MultiLegOrderTrade.OrderPlaced");
        }

        protected override void OnOrderCanceled(TradeData msgTradeData)
        {
            var handler = OrderCanceled;
            if (handler != null)
                RaiseConnectionEvent(handler, new OrderCanceledEventArgs(msgTradeData.Account, new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false), GetOrderParameters(msgTradeData), null), "MultiLegOrderTrade.OrderCanceled");
        }

        protected override void OnRequestRejected(TradeData msgTradeData)
        {
            var instrument = new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false);
            // Which event fires depends on the state in the reply. A cancel rejection reports only
            // the account, link id and error code, because the cancel request carried no order
            // details.
            switch (msgTradeData.TradeState)
            {
                case TradeMsgStates.RequestPlaceRejected:
                    if (RequestPlaceOrderRejected != null)
                        RaiseConnectionEvent(RequestPlaceOrderRejected, new RequestPlaceOrderRejectedEventArgs(msgTradeData.Account, instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode, null), "MultiLegOrderTrade.RequestPlaceOrderRejected");
                    break;
                case TradeMsgStates.RequestChangeRejected:
                    if (RequestChangeOrderRejected != null)
                        RaiseConnectionEvent(RequestChangeOrderRejected, new RequestChangeOrderRejectedEventArgs(msgTradeData.Account, instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode, null), "MultiLegOrderTrade.RequestChangeOrderRejected");
                    break;
                case TradeMsgStates.RequestCancelRejected:
                    if (RequestCancelOrderRejected != null)
                        RaiseConnectionEvent(RequestCancelOrderRejected, new RequestCancelOrderRejectedEventArgs(msgTradeData.Account, msgTradeData.LinkId, msgTradeData.ErrorCode), "MultiLegOrderTrade.RequestCancelOrderRejected");
                    break;
            }
        }

        // A multi-leg order ticket has no quote, no direct trade, no prices of its own and no
        // trade support requests: the callbacks for them have nothing to do.
        protected override void OnPriceUpdate(bool tradeable) { }
        protected override void OnOrderPriceUpdate() { }
        protected override void OnQuoteTimeout() { }
        protected override void OnQuoteCancel(RejectReason reason) { }
        protected override void OnTradeExecuted(TradeData msgTradeData) { }
        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates) { }
        /// <summary>
        /// Returning false makes TradeBase.TreatMessage report a TradeSupport message as not
        /// handled.
        /// </summary>
        protected override bool OnTradeSupportMessage(MitsMessage message) { return false; }
        protected override void DoResetInstrumentInfo() { }

        #endregion TradeBase callbacks
    }
}
