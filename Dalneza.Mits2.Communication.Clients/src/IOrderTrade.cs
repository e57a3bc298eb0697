namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>The IOrderTrade API is accessed by dealing apps that need to place trades in the market. Symbol code for instrument is needed.</summary>
    public interface IOrderTrade : IOrderTradeBase
    {
        #region Additional methods

        /// <summary>
        /// Caller-assigned id that tells trade objects apart.
        /// </summary>
        int UniqueId { get; set; }

        /// <summary>
        /// Must be set before orders are placed for this instrument.
        /// </summary>
        bool SetOrderInstrument(string account, Instrument instrument,
            ContractParameters contractParameters, OrderParameters orderParameters);

        /// <summary>When calling RequestCancelOrder through IOrderTrade object with keepOtherRelatedOrder=false, if this order was placed through stop/limit entry with valid related order, the related order will be cancelled as well and CancelOrderHandler will be called twice with each order.<para>When keepOtherRelatedOrder=true, only RequestCancelOrderRejectedHandler method will be called if either cancel request failed.</para></summary>
        /// <param name="account">null or empty string to go with default behavior otherwise account number</param>
        /// <param name="orderId">the order id of the order to cancel</param>
        /// <param name="keepOtherRelatedOrder">false to go with default behavior, true to override if the order was a failed order from SL/TP entry, otherwise request might be rejected with "cannot cancel failed order".</param>
        bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder);

        /// <summary> Request placement of a new order. </summary>
        /// <returns>True if order was sent to Server and was valid</returns>
        bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest);

        /// <summary>
        /// The outcome is reported through RequestChangeOrderRejected if the change fails.
        /// </summary>
        bool RequestChangeOrder(string account, OrderParameters orderParameters);

        /// <summary>Can be used to create place order data outside the context of a ITrade object, for order entry in multi leg orders etc.</summary>
        bool CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters,
                out TradeData tradeData, out TradeDataExt tradeDataExt); 

        #endregion Additional methods
    }
}
