/*
 * Event data for a rejected order request. The abstract base keeps a read-only OrderParameters
 * object, and nearly all of its public properties read their values from that object.
 * RequestPlaceOrderRejectedEventArgs and RequestChangeOrderRejectedEventArgs derive from it, and
 * the change variant adds the order id. The exercise, execute-trade, cancel and quote rejections
 * derive straight from RejectedEventArgs and store only their own few fields. The reject reason
 * always goes to RejectedEventArgs.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public abstract class OrderActionRejectedEventArgs : RejectedEventArgs
    {
        protected OrderActionRejectedEventArgs(string account, Instrument instrument, OrderParameters orderParameters, RejectReason reason, ContractParameters contractParameters)
            : base(reason)
        {
            Account = account;
            Instrument = instrument;

            // Keeps an object that is already read-only as it is, and otherwise stores a read-only
            // form made by AsReadOnly. Either way, the event never holds a parameters object that
            // can still be edited through it. A null orderParameters throws here, because
            // IsReadOnly is read on it.
            if (orderParameters.IsReadOnly)
            {
                OrderParameters = orderParameters;
            }
            else
            {
                OrderParameters = orderParameters.AsReadOnly();
            }

            ContractParameters = contractParameters;
        }

        /// <summary>
        /// This is kept protected, so subclasses can reach fields that the base does not expose, as
        /// RequestChangeOrderRejectedEventArgs does with OrderId.
        /// </summary>
        protected OrderParameters OrderParameters { get; }

        public string Account { get; private set; }

        public Instrument Instrument { get; private set; }

        public ContractParameters ContractParameters { get; private set; }

        public BuySellType BuySell
        {
            get { return OrderParameters.BuySell; }
        }

        public OrderType OrderType
        {
            get { return OrderParameters.OrderType; }
        }

        public OrderDuration OrderDuration
        {
            get { return OrderParameters.OrderDuration; }
        }

        /// <summary>
        /// Reads through OrderDuration. OrderDuration gives the whole duration object, and this
        /// property gives only its Duration part.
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
        /// The public name says difference, but the value comes from TrailingStopPriceDistance on
        /// the parameters.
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

    [Serializable]
    public class RequestPlaceOrderRejectedEventArgs : OrderActionRejectedEventArgs
    {
        /// <summary>
        /// The contract parameters are optional and default to null.
        /// </summary>
        public RequestPlaceOrderRejectedEventArgs(string account, Instrument instrument, OrderParameters orderParameters, RejectReason reason, ContractParameters contractParameters = null)
            : base(account, instrument, orderParameters, reason, contractParameters)
        {
        }
    }

    [Serializable]
    public class RequestExerciseRejectedEventArgs : RejectedEventArgs
    {
        /// <summary>
        /// Carries only the reject reason and no order details.
        /// </summary>
        public RequestExerciseRejectedEventArgs(RejectReason reason)
            : base(reason)
        {
        }
    }

    [Serializable]
    public class RequestExecuteTradeRejectedEventArgs : RejectedEventArgs
    {
        private readonly string _account;
        private readonly Instrument _instrument;
        private readonly BuySellType _buySell;
        private readonly double _amount;
        private readonly double _price;

        /// <summary>
        /// Stores its own values instead of an OrderParameters object, because a trade request is
        /// described only by account, instrument, side, amount and price.
        /// </summary>
        public RequestExecuteTradeRejectedEventArgs(string account, Instrument instrument, BuySellType buySell, double amount, double price, RejectReason reason)
            : base(reason)
        {
            _account = account;
            _instrument = instrument;
            _buySell = buySell;
            _amount = amount;
            _price = price;
        }

        public string Account
        {
            get { return _account; }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
        }

        public BuySellType BuySell
        {
            get { return _buySell; }
        }

        public double Amount
        {
            get { return _amount; }
        }

        public double Price
        {
            get { return _price; }
        }
    }

    [Serializable]
    public class RequestChangeOrderRejectedEventArgs : OrderActionRejectedEventArgs
    {
        public RequestChangeOrderRejectedEventArgs(string account, Instrument instrument, OrderParameters orderParameters, RejectReason reason, ContractParameters contractParameters = null)
            : base(account, instrument, orderParameters, reason, contractParameters)
        {
        }

        /// <summary>
        /// Read from the stored parameters, which is why the base keeps OrderParameters protected
        /// instead of private.
        /// </summary>
        public int OrderId
        {
            get { return OrderParameters.OrderId; }
        }
    }

    [Serializable]
    public class RequestCancelOrderRejectedEventArgs : RejectedEventArgs
    {
        private readonly string _account;
        private readonly int _orderId;
        private readonly int _linkId;

        public RequestCancelOrderRejectedEventArgs(string account, int orderId, int linkId, RejectReason reason)
            : base(reason)
        {
            _account = account;
            _orderId = orderId;
            _linkId = linkId;
        }

        /// <summary>
        /// The short form for rejections without a link, which sets LinkId to 0.
        /// </summary>
        public RequestCancelOrderRejectedEventArgs(string account, int orderId, RejectReason reason)
            : this(account, orderId, 0, reason)
        {
        }

        public string Account
        {
            get { return _account; }
        }

        public int OrderId
        {
            get { return _orderId; }
        }

        public int LinkId
        {
            get { return _linkId; }
        }
    }

    [Serializable]
    public class QuoteRequestRejectedEventArgs : RejectedEventArgs
    {
        private readonly string _account;
        private readonly Instrument _instrument;
        private readonly double _amount;

        /// <summary>
        /// Holds the account, instrument and amount of the rejected quote request, next to the
        /// reason kept in the base.
        /// </summary>
        public QuoteRequestRejectedEventArgs(string account, Instrument instrument, double amount, RejectReason reason)
            : base(reason)
        {
            _account = account;
            _instrument = instrument;
            _amount = amount;
        }

        public string Account
        {
            get { return _account; }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
        }

        public double Amount
        {
            get { return _amount; }
        }
    }
}
