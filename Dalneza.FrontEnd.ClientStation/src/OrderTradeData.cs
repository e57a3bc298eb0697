using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Class provides order parameters and info about how order was executed and
    /// what prices were found.
    /// </summary>
    public sealed class OrderTradeData
    {
        /// <summary>
        /// These are set only in the constructor, so they never change after construction.
        /// IsExercise and IsCancel stay settable and independent, and nothing here stops both being
        /// true.
        /// </summary>
        private readonly OrderParameters _orderParameters;
        private readonly OrderTradeInfo _orderTradeInfo;
        private readonly OrderInfo _originalOrder;

        /// <summary>
        /// Initializes an instance of the <see cref="OrderTradeData"/> class.
        /// </summary>
        /// <param name="orderParameters">Original params used to place order.</param>
        /// <param name="tradeInfo">Trade info about placed order.</param>
        public OrderTradeData(OrderParameters orderParameters,
            OrderTradeInfo tradeInfo)
            : this(orderParameters, tradeInfo, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderTradeData"/> class.
        /// </summary>
        /// <param name="orderParameters">Original params which were used to place order.</param>
        /// <param name="tradeInfo">Trade info, which consists of order state, original order quantity, executed quantity in shares, order ticket and best prices.</param>
        /// <param name="originalOrder">Original order parameters from BLTradingLog, which were used to build OrderParameters. Can be used in exercise.</param>
        public OrderTradeData(OrderParameters orderParameters, OrderTradeInfo tradeInfo, OrderInfo originalOrder)
        {
            // A null argument is skipped rather than rejected, so OrderParameters then returns
            // null and callers must check for it.
            if (orderParameters != null)
                _orderParameters = orderParameters.AsReadOnly();
            // The field holds what AsReadOnly returns, not the argument itself; a null tradeInfo
            // leaves TradeInfo null.
            if (tradeInfo != null)
                _orderTradeInfo = tradeInfo.AsReadOnly();
            // Stored as given, with no read-only wrapping and no null check; the two-argument
            // constructor always leaves it null.
            _originalOrder = originalOrder;
        }

        /// <summary>
        /// Used to place order.
        /// </summary>
        public OrderParameters OrderParameters
        {
            get { return _orderParameters; }
        }

        /// <summary>
        /// Provides trade info.
        /// </summary>
        public OrderTradeInfo TradeInfo
        {
            get { return _orderTradeInfo; }
        }

        /// <summary>
        /// Provides original order parameters from BLTradingLog, to which OrderParameters correspond.
        /// Can be used in exercise.
        /// </summary>
        public OrderInfo OriginalOrder
        {
            get { return _originalOrder; }
        }

        /// <summary>
        /// Indicates, that order was partially executed and trader is willing
        /// to confirm or complete it.
        /// </summary>
        public bool IsExercise { get; set; }

        /// <summary>
        /// Indicates, that order was partially executed and trader is willing
        /// to cancel it or the rest of it.
        /// </summary>
        public bool IsCancel { get; set; }
    }
}
