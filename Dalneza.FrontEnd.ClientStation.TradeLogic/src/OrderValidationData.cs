using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Netting;

using PriceFactors = Dalneza.Mits2.Communication.Clients.PriceFactors;

namespace Dalneza.FrontEnd.ClientStation
{
    public class OrderValidationData : TradeValidationData
    {
        /// <summary>
        /// Gets or sets the validation options.
        /// </summary>
        public OrderValidationOptions Options { get; set; }

        /// <summary>
        /// An array of supported order types in the given situation.
        /// </summary>
        public OrderType[] SupportedOrderTypes { get; set; }

        /// <summary>
        /// An array of supported order durations.
        /// </summary>
        public DurationType[] SupportedOrderDurations { get; set; }

        /// <summary>
        /// Gets or sets the maximum order price to be 'in the market'.
        /// </summary>
        public PriceFactors MaxInMarket { get; set; }

        /// <summary>
        /// Gets or sets the maximum order price to be 'from the market'.
        /// </summary>
        public PriceFactors MaxFromMarket { get; set; }

        /// <summary>
        /// Gets or sets the amount reamining to be filled on the original order.
        /// </summary>
        public double OriginalOrderAmountRemaining { get; set; }

        /// <summary>
        /// Gets or sets entry order info for amending an order or a position. OCO only.
        /// </summary>
        public RelatedOrderInfo EntryOrderInfo { get; set; }

        /// <summary>
        /// Gets or sets other related order info for amending an order or a position. OCO only.
        /// </summary>
        public RelatedOrderInfo OtherRelatedOrderInfo { get; set; }
    }

    /// <summary>
    /// Immutable snapshot of a related order's amounts. Remaining amounts are derived once, in the
    /// constructor.
    /// </summary>
    public class RelatedOrderInfo
    {
        private readonly double _amount;
        private readonly double _amountRemaining;
        private readonly double _originalOrderAmountRemaining;
        private readonly RelatedOrderStatus _status;

        /// <summary>
        /// Shared all-zero instance with status None, returned whenever there is no related order.
        /// </summary>
        private static readonly RelatedOrderInfo NoneInstance = new RelatedOrderInfo(0, 0, 0, RelatedOrderStatus.None);


        public RelatedOrderInfo(double amount, double originalOrderAmount, double amountFilled, RelatedOrderStatus status)
        {
            _amount = amount;
            // The original-order remainder is only computed when the original amount is positive,
            // and is zero otherwise. Example: original 100, filled 30 gives 70.
            _originalOrderAmountRemaining = originalOrderAmount > 0 ? originalOrderAmount - amountFilled : 0;
            // No clamping is applied, so a filled amount larger than amount gives a negative
            // remainder.
            _amountRemaining = amount - amountFilled;
            _status = status;
        }

        public RelatedOrderStatus Status
        {
            get { return _status; }
        }

        public double Amount
        {
            get { return _amount; }
        }

        public double AmountRemaining
        {
            get { return _amountRemaining; }
        }

        public double OriginalOrderAmountRemaining
        {
            get { return _originalOrderAmountRemaining; }
        }

        public static RelatedOrderInfo None
        {
            get { return NoneInstance; }
        }

        public static RelatedOrderInfo Create(IOpenOrderItem openOrderItem)
        {
            if (openOrderItem != null)
            {
                // Without an original order, a position's filled amount is inferred as Amount
                // minus RelatedPositionRemainingAmount. Example: 50 - 20 = 30 filled, 20
                // remaining. A non-position order gets 0 filled.
                return new RelatedOrderInfo(openOrderItem.Amount,
                                            openOrderItem.OriginalOrder != null
                                                ? openOrderItem.OriginalOrder.Amount
                                                : 0,
                                            openOrderItem.OriginalOrder != null
                                                ? openOrderItem.OriginalOrder.AmountFilled
                                                : (openOrderItem.IsPosition
                                                    ? openOrderItem.Amount - openOrderItem.RelatedPositionRemainingAmount
                                                    : 0),
                                            GetOrderStatus(openOrderItem)
                    );
            }
            // A null item yields the shared None instance, never null.
            return NoneInstance;
        }

        private static RelatedOrderStatus GetOrderStatus(IOpenOrderItem orderItem)
        {
            if (orderItem == null) return RelatedOrderStatus.None;

            // Positions count as Filled before the order status is examined.
            if (orderItem.IsPosition)
            {
                return RelatedOrderStatus.Filled;
            }
            if (orderItem.OrderStatus == OrderStatus.Open)
            {
                return RelatedOrderStatus.PlacedButNotFilled;
            }
            // Any status other than Live, including final states, maps to NotPlacedYet.
            return RelatedOrderStatus.NotPlacedYet;
        }
    }
}
