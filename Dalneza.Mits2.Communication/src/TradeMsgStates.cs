/*
 * Defines public serializable trade message state codes with an int underlying type. The members
 * at the top carry explicit numbers from 0 to 28 plus 123, with 10 and 20 left unnamed. The many
 * aliases below each equal one of them, so one state number can go by several names. The last
 * member comes after the aliases with its own explicit number.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum TradeMsgStates
    {
        /// <summary>
        /// Zero is InstanceClosed, so a default-initialized TradeMsgStates reads as InstanceClosed;
        /// Closed aliases the same value.
        /// </summary>
        InstanceClosed = 0,
        NewInstrument = 1,
        RequestQuote = 2,
        RequestExecute = 3,
        RequestPlaceOrder = 4,
        RequestChangeOrder = 5,
        RequestCancelOrder = 6,
        NewOrderInstrument = 7,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Req")]
        ReqExecuteOnAutoQuote = 8,
        RequestExecuteAmount = 9,
        /// <summary>
        /// Ten has no name, between RequestExecuteAmount at 9 and PriceUpdate at 11.
        /// </summary>
        PriceUpdate = 11,
        DealerQuote = 12,
        QuoteTimeout = 13,
        OrderExecuted = 14,
        OrderPlaced = 15,
        OrderChanged = 16,
        OrderCanceled = 17,
        OrderPriceUpdate = 18,
        AutoQuote = 19,
        /// <summary>
        /// Twenty has no name; the rejection codes run from 22 to 26 after InvalidInstrument at 21.
        /// </summary>
        InvalidInstrument = 21,
        RequestQuoteRejected = 22,
        RequestExecuteRejected = 23,
        RequestPlaceRejected = 24,
        RequestChangeRejected = 25,
        RequestCancelRejected = 26,
        CancelQuote = 27,
        OrderPartiallyExecuted = 28,
        /// <summary>
        /// 123 stands apart from the 0 to 29 range of the other members.
        /// </summary>
        OtherSubscription = 123,
        /// <summary>
        /// Aliases share their target's number, so a switch cannot list, say, Place and
        /// RequestPlaceOrder as separate cases; RequestPlaceOrder (4) alone has eight aliases.
        /// </summary>
        Closed = InstanceClosed,
        InstrumentChanged = NewInstrument,
        Subscribe = NewInstrument,
        SetQuickTradeInstr = NewInstrument,
        OpenPositionReq = NewInstrument,
        Request = RequestExecute,
        Place = RequestPlaceOrder,
        PlaceOrder = RequestPlaceOrder,
        PlaceOrderReq = RequestPlaceOrder,
        PlaceOrderRequest = RequestPlaceOrder,
        ReqPlaceOrder = RequestPlaceOrder,
        RequestPlace = RequestPlaceOrder,
        RequestNewOrder = RequestPlaceOrder,
        MsgPlaceOrderRequest = RequestPlaceOrder,
        Change = RequestChangeOrder,
        RequestChange = RequestChangeOrder,
        ChangeOrderRequest = RequestChangeOrder,
        Cancel = RequestCancelOrder,
        CancelOrder = RequestCancelOrder,
        RequestCancel = RequestCancelOrder,
        New = NewOrderInstrument,
        NewPlaceOrderInstrument = NewOrderInstrument,
        SetOrderInstr = NewOrderInstrument,
        SetOrderInstrument = NewOrderInstrument,
        OpenOrderReq = NewOrderInstrument,
        RequestTradesubscription = NewOrderInstrument,
        MsgCreateSingleTrade = NewOrderInstrument,
        ReqPriceQuotes = NewOrderInstrument,
        IndicativePrice = PriceUpdate,
        Dealable = PriceUpdate,
        QuoteTimedout = QuoteTimeout,
        ResponseNewOrder = OrderPlaced,
        ResponseChangeOrder = OrderChanged,
        ResponseCancelOrder = OrderCanceled,
        PlaceOrderPriceUpdate = OrderPriceUpdate,
        OpenPositionQuoteRejected = RequestQuoteRejected,
        OpenPositionReqRejected = RequestExecuteRejected,
        RejectPlaceOrder = RequestPlaceRejected,
        RejectPlaceOrderRequest = RequestPlaceRejected,
        RequestPlaceOrderRejected = RequestPlaceRejected,
        MsgPlaceOrderReject = RequestPlaceRejected,
        OpenOrderReqRejected = RequestPlaceRejected,
        RejectChangeOrder = RequestChangeRejected,
        RejectChangeOrderRequest = RequestChangeRejected,
        RequestChangeOrderRejected = RequestChangeRejected,
        MsgChangeOrderReject = RequestChangeRejected,
        ChangeOrderReqRejected = RequestChangeRejected,
        RejectCancelOrder = RequestCancelRejected,
        RejectCancelOrderRequest = RequestCancelRejected,
        RequestCancelOrderRejected = RequestCancelRejected,
        MsgCancelOrderReject = RequestCancelRejected,
        CancelOrderReqRejected = RequestCancelRejected,
        /// <summary>
        /// The explicit 29 matters: left implicit, this member would count on from
        /// CancelOrderReqRejected (26) and take 27, colliding with CancelQuote. It is the only
        /// member numbered 29.
        /// </summary>
        RequestExecuteB2B = 29,
    }
}
