using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Events shared by all order trade objects.
    /// </summary>
    public interface IOrderTradeBase : ITrade
    {
        /// <summary>This event is raised when an order has been cancelled.</summary>
        /// <remarks>In this context "cancelled" means that the order has been removed from the server.</remarks>
        event EventHandler<OrderCanceledEventArgs> OrderCanceled;

        /// <summary>This event is raised when traders have requested to cancel an order, and the cancellation request was rejected by the server.</summary>
        event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;

        /// <summary>This event is raised when an order has been placed.</summary>
        event EventHandler<OrderPlacedEventArgs> OrderPlaced;

        /// <summary>This event is raised when traders have requested to place a new order, and the order has been rejected by the server.</summary>
        /// <remarks>This can happen at both the first level validation (instrument or order parameters is not valid), or at the request validation level</remarks>
        event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;

        /// <summary>
        /// Raised when the server rejects a request to change an order.
        /// </summary>
        event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

    }
}
