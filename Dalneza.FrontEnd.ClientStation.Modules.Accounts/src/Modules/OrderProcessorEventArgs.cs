/*
 * Event argument types raised by the order processor: a start-permission flag, a per-order status
 * snapshot with its running counts and reject reason, and the loaded filtered order list.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    /// <summary>Event args which handles the enable state of the Send Maket button.</summary>
    public class StartAllowedChangedEventArgs : EventArgs
    {
        public StartAllowedChangedEventArgs(bool startIsAllowed)
        {
            this.StartIsAllowed = startIsAllowed;
        }

        public bool StartIsAllowed { get; set; }
    }

    /// <summary>Event args which carries the processing status of an order.</summary>
    public class OrderStatusChangedEventArgs : EventArgs
    {
        private RejectReason _rejectReason;

        private OrderProcessorStatus _orderStatus = OrderProcessorStatus.None;

        /// <summary>
        /// The counts are taken when the object is created and do not change afterwards. Defaults
        /// here are AllOk, no start permission and status None, which OrderProcessor's object
        /// initializers then override.
        /// </summary>
        public OrderStatusChangedEventArgs(int orderId, int totalOrders, int amountOfProcessedOrders)
        {
            this.TotalOrders = totalOrders;
            this.AmountOfProcessedOrders = amountOfProcessedOrders;
            this.OrderId = orderId;
            this._rejectReason = RejectReason.AllOk;
            this.AllowToStartProcessOfOrder = false;
            this.OrderStatus = OrderProcessorStatus.None;
        }

        public int AmountOfProcessedOrders { get; set; }

        public int OrderId { get; set; }

        /// <summary>
        /// OrderProcessor sets this only for the Rejected status; for every other status it stays
        /// AllOk.
        /// </summary>
        public RejectReason RejectStatus
        {
            get
            {
                return this._rejectReason;
            }

            set
            {
                this._rejectReason = value;
            }
        }

        public int TotalOrders { get; set; }

        public OrderProcessorStatus OrderStatus
        {
            get
            {
                return this._orderStatus;
            }

            set
            {
                this._orderStatus = value;
            }
        }

        /// <summary>
        /// Carries the allowStart argument passed to OrderProcessor's Handle helpers.
        /// </summary>
        public bool AllowToStartProcessOfOrder { get; set; }
    }

    /// <summary>Event args which gives access to the OrderInfoList from the client.</summary>
    public class OrdersLoadedEventArgs : EventArgs
    {
        public OrdersLoadedEventArgs(OrderInfoList orders)
        {
            // Stores the processor's filtered list itself; a later regeneration replaces the
            // processor's field but leaves this reference unchanged.
            this.Orders = orders;
        }

        public OrderInfoList Orders { get; set; }
    }
}
