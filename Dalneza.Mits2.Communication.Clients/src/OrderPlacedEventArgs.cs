/*
 * Event data for completed trade actions, both built on TradeActionCompletedEventArgs.
 * OrderPlacedEventArgs passes the order's id, side, amount and price up to the base and keeps a
 * read-only form of the full parameters for the remaining properties. TradeExecutedEventArgs
 * passes a position id in the same base slot and adds a value date.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class OrderPlacedEventArgs : TradeActionCompletedEventArgs
    {
        private readonly OrderParameters _orderParameters;

        /// <summary>
        /// The id, side, amount and price that go to the base are read from the caller's object
        /// before the read-only form is made, so both hold the values present at construction.
        /// </summary>
        public OrderPlacedEventArgs(string account, Instrument instrument, OrderParameters orderParameters, ContractParameters contractParameters = null)
            : base(account, orderParameters.OrderId, instrument, orderParameters.BuySell, orderParameters.Amount, orderParameters.OrderPrice, contractParameters)
        {
            _orderParameters = orderParameters.AsReadOnly();
        }

        /// <summary>
        /// This is protected, so subclasses can reach fields that this class does not forward.
        /// </summary>
        protected OrderParameters OrderParameters
        {
            get { return _orderParameters; }
        }

        public OrderType OrderType
        {
            get { return _orderParameters.OrderType; }
        }

        public DurationType Duration
        {
            get { return _orderParameters.OrderDuration.Duration; }
        }

        public double PriceLevel2
        {
            get { return _orderParameters.PriceLevel2; }
        }

        public DateTime OrderExpiryDate
        {
            get { return _orderParameters.OrderDuration.ExpiryDate; }
        }

        /// <summary>
        /// The public name says difference, but the value comes from TrailingStopPriceDistance.
        /// </summary>
        public double TrailingStopPriceDifference
        {
            get { return _orderParameters.TrailingStopPriceDistance; }
        }

        public double TrailingStopPriceChangeThreshold
        {
            get { return _orderParameters.TrailingStopPriceChangeThreshold; }
        }

        public OpenOrderRelation OrderRelation
        {
            get { return _orderParameters.OrderRelation; }
        }

        public int RelatedOrderId
        {
            get { return _orderParameters.RelatedOrderId; }
        }

        public int SecondRelatedOrderId
        {
            get { return _orderParameters.SecondRelatedOrderId; }
        }

        public int ClosePositionId
        {
            get { return _orderParameters.ClosePositionId; }
        }

        public string Note
        {
            get { return _orderParameters.Note; }
        }

        public int LinkId
        {
            get { return _orderParameters.LinkId; }
        }
    }

    [Serializable]
    public class TradeExecutedEventArgs : TradeActionCompletedEventArgs
    {
        /// <summary>
        /// The position id goes into the base slot that OrderPlacedEventArgs fills with an order
        /// id.
        /// </summary>
        public TradeExecutedEventArgs(string account, int positionId, Instrument instrument, BuySellType buySell, double amount, double price, DateTime valueDate, ContractParameters contractParameters = null)
            : base(account, positionId, instrument, buySell, amount, price, contractParameters)
        {
            ValueDate = valueDate;
        }

        public DateTime ValueDate { get; private set; }
    }
}
