/*
 * Event data for a canceled order. The constructor stores a read-only form of the order
 * parameters, and every order property reads through that object. Account, instrument and the
 * optional contract parameters are stored directly.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class OrderCanceledEventArgs : EventArgs
    {
        public OrderCanceledEventArgs(string account, Instrument instrument, OrderParameters orderParameters, ContractParameters contractParameters = null)
        {
            Account = account;
            Instrument = instrument;
            // Calls AsReadOnly each time and does not check IsReadOnly first, as the rejection
            // events do. A null orderParameters throws here.
            OrderParameters = orderParameters.AsReadOnly();
            ContractParameters = contractParameters;
        }

        public string Account { get; private set; }

        public Instrument Instrument { get; private set; }

        /// <summary>
        /// Optional parameter.
        /// </summary>
        public ContractParameters ContractParameters { get; private set; }

        /// <summary>
        /// This is protected, so subclasses can read fields that this class does not expose.
        /// </summary>
        protected OrderParameters OrderParameters { get; private set; }

        public int OrderId
        {
            get { return OrderParameters.OrderId; }
        }

        public BuySellType BuySell
        {
            get { return OrderParameters.BuySell; }
        }

        public OrderType OrderType
        {
            get { return OrderParameters.OrderType; }
        }

        /// <summary>
        /// Duration and OrderExpiryDate both read parts of the same OrderDuration object.
        /// </summary>
        public DurationType Duration
        {
            get { return OrderParameters.OrderDuration.Duration; }
        }

        public DateTime OrderExpiryDate
        {
            get { return OrderParameters.OrderDuration.ExpiryDate; }
        }

        public double Amount
        {
            get { return OrderParameters.Amount; }
        }

        public double Price
        {
            get { return OrderParameters.OrderPrice; }
        }

        public double PriceLevel2
        {
            get { return OrderParameters.PriceLevel2; }
        }

        /// <summary>
        /// The public name says difference, but the value comes from TrailingStopPriceDistance.
        /// </summary>
        public double TrailingStopPriceDifference
        {
            get { return OrderParameters.TrailingStopPriceDistance; }
        }

        public double TrailingStopPriceChangeThreshold
        {
            get { return OrderParameters.TrailingStopPriceChangeThreshold; }
        }

        public OpenOrderRelation OrderRelation
        {
            get { return OrderParameters.OrderRelation; }
        }

        public int RelatedOrderId
        {
            get { return OrderParameters.RelatedOrderId; }
        }

        public int SecondRelatedOrderId
        {
            get { return OrderParameters.SecondRelatedOrderId; }
        }

        public int ClosePositionId
        {
            get { return OrderParameters.ClosePositionId; }
        }

        public string Note
        {
            get { return OrderParameters.Note; }
        }

        public int LinkId
        {
            get { return OrderParameters.LinkId; }
        }
    }
}
