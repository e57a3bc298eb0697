/*
 * Builds an unchanging snapshot of one order from a data row. Account fields are read directly,
 * the instrument type is resolved from the contract type and symbol, and all order details go into
 * an OrderParameters object. UpdateOrderParameters fills that object from the row before it is
 * made read-only. CFD orders take their order price from the underlying price column and keep the
 * row price as an estimate. An internal constructor derives a combined order from a first leg,
 * which MultiLegOrderInfo uses to present several legs as one. Equality covers every stored field,
 * and ordering uses the order id alone.
 */
using System;
using System.Data;

using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// All fields are readonly, and both the contract and the parameter objects are made read-only
    /// before any constructor finishes.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID={OrderId}, Type={OrderType}, Account={Account}")]
    public sealed class OrderInfo : IEquatable<OrderInfo>, IComparable<OrderInfo>
    {
        private readonly int _clientId;
        private readonly string _account;
        private readonly int _allocationKeyId;
        private readonly bool _positionBuildUp;
        private readonly CorrelationTypes _correlationType;

        private readonly ContractParameters _contract;
        private readonly Instrument _instrument;
        private readonly string _contractType;

        private readonly OrderParameters _orderParameters;
        private readonly DateTime _registrationTime;
        private readonly ExternalOrderStatus _externalStatus;

        private readonly AlgorithmicOrderStrategyInfo _algorithmicOrderStrategy;
        private readonly double _estimatedCfdPrice;
        /// <summary>
        /// Defaults to true, so Price hides the price of linked OCO legs. Only the internal
        /// constructor clears it, which lets a combined multi-leg order show its price even though
        /// its parameters are copied from an OCO leg.
        /// </summary>
        private readonly bool _hideOrderPriceForLinkedOrders = true;

        /// <summary>
        /// The DataRowView and DataRow overloads each pass their input on one step, ending in the
        /// IDataRow constructor, where all parsing happens.
        /// </summary>
        public OrderInfo(DataRowView row, IInstrumentCache instrumentCache,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> algorithmicOrderStrategyGroups)
            : this(row.Row, instrumentCache, algorithmicOrderStrategies, algorithmicOrderStrategyGroups)
        {
        }

        public OrderInfo(DataRow row, IInstrumentCache instrumentCache,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> algorithmicOrderStrategyGroups)
            : this(row.Wrap(), instrumentCache, algorithmicOrderStrategies, algorithmicOrderStrategyGroups)
        {
        }

        public OrderInfo(IDataRow row, IInstrumentCache instrumentCache,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> algorithmicOrderStrategyGroups)
        {
            _clientId = row.SafeGetValue("ClientID", 0);
            _account = row.SafeGetValue("AccountID", "");
            _allocationKeyId = row.SafeGetValue("KeysSettingsID", 0);
            _positionBuildUp = row.SafeGetValue("PartOfPositionBuild", false);
            _correlationType = row.SafeGetEnumValue("CorrelationType", CorrelationTypes.None);

            _contractType = row.SafeGetValue("ContractType", "");
            var symbol = row.SafeGetValue("Instrument", "");
            var fxForwardValueDate = row.SafeGetValue("FxForwardValueDate", DateTimeHelper.OAZeroDateTime);
            InstrumentTypes instrumentType;
            // A forward is recognized only when the contract type is exactly "VT" and
            // FxForwardValueDate differs from the OA zero date; that date then becomes the
            // contract's forward date. A "VT" row without such a date, or any other contract type,
            // gets its type from the instrument cache and an empty ContractParameters.
            if (_contractType == "VT" && fxForwardValueDate != DateTimeHelper.OAZeroDateTime)
            {
                instrumentType = InstrumentTypes.Forw;
                _contract = new ContractParameters(new ForwardDate(fxForwardValueDate));
            }
            else
            {
                instrumentType = instrumentCache.GetInstrumentTypes(_contractType, symbol, true);
                _contract = new ContractParameters();
            }
            // The internal constructor hands this same contract instance to derived combined
            // orders, so it is made read-only here before anything else can hold it.
            _contract.MakeReadOnly();
            _instrument = new Instrument(symbol, instrumentType, true);

            // UpdateOrderParameters needs the instrument already built, since it picks the CFD
            // price column from its type. The parameters are made read-only only after it has
            // filled them.
            _orderParameters = new OrderParameters();
            UpdateOrderParameters(row, _instrument, _orderParameters, algorithmicOrderStrategies, algorithmicOrderStrategyGroups);
            _orderParameters.MakeReadOnly();

            // For example, a CFD row with Price 101.5 and UnderlyingPrice 100 gives an order price
            // of 100 and an EstimatedCfdPrice of 101.5. Every other instrument type gets an
            // estimate of 0.
            if (_instrument.Type == InstrumentTypes.CFD)
            {
                _estimatedCfdPrice = row.SafeGetValue("Price", 0d);
            }
            else
            {
                _estimatedCfdPrice = 0;
            }

            _registrationTime = row.SafeGetValue("RegistrationTime", DateTimeHelper.OAZeroDateTime);
            _externalStatus = row.SafeGetEnumValue("ExtOrderStatus", ExternalOrderStatus.FindOut);

            // The strategy is looked up only when a list is supplied and the row names a nonzero
            // strategy id. Otherwise it stays null, which GetHashCode allows for.
            if (algorithmicOrderStrategies != null && _orderParameters.AlgorithmicOrderStrategyId != 0)
            {
                _algorithmicOrderStrategy = algorithmicOrderStrategies.Find(t => t.AlgorithmicOrderStrategyId == _orderParameters.AlgorithmicOrderStrategyId);
            }
        }

        /// <summary>
        /// Copies the identity, account and instrument fields from the first leg and builds new
        /// read-only parameters from the leg's. Amount, fill, price, side, order type and duration
        /// are replaced with the values passed by MultiLegOrderInfo.OrderInfo. Order id, link id
        /// and link type stay those of the first leg.
        /// </summary>
        internal OrderInfo(OrderInfo firstLegOrderInfo, double amount, double filled, double orderPrice, BuySellType buySell, OrderType orderType, OrderDuration duration)
        {
            _clientId = firstLegOrderInfo._clientId;
            _account = firstLegOrderInfo._account;
            _allocationKeyId = firstLegOrderInfo._allocationKeyId;
            _positionBuildUp = firstLegOrderInfo._positionBuildUp;
            _correlationType = firstLegOrderInfo._correlationType;

            _contractType = firstLegOrderInfo._contractType;
            _instrument = firstLegOrderInfo._instrument;
            _contract = firstLegOrderInfo._contract;

            _orderParameters = new OrderParameters(firstLegOrderInfo.OrderParameters)
            {
                Amount = amount,
                AmountFilled = filled,
                OrderPrice = orderPrice,
                BuySell = buySell,
                OrderType = orderType,
                OrderDuration = duration,
            }.AsReadOnly();

            _hideOrderPriceForLinkedOrders = false;
            _estimatedCfdPrice = firstLegOrderInfo._estimatedCfdPrice;
            _registrationTime = firstLegOrderInfo._registrationTime;
            _externalStatus = firstLegOrderInfo._externalStatus;

            _algorithmicOrderStrategy = firstLegOrderInfo._algorithmicOrderStrategy;
        }

        /// <summary>
        /// This and the other parameter-backed properties read through the read-only
        /// OrderParameters, so they show what UpdateOrderParameters or the internal constructor
        /// stored.
        /// </summary>
        public int OrderId
        {
            get { return _orderParameters.OrderId; }
        }

        public int LinkId
        {
            get { return _orderParameters.LinkId; }
        }
        public LinkType LinkType
        {
            get { return _orderParameters.LinkType; }
        }

        public int ClientId
        {
            get { return _clientId; }
        }

        public string Account
        {
            get { return _account; }
        }

        public int AllocationKeyId
        {
            get { return _allocationKeyId; }
        }

        public bool PositionBuildUp
        {
            get { return _positionBuildUp; }
        }

        public ContractParameters Contract
        {
            get { return _contract; }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
        }

        public string ContractType
        {
            get { return _contractType; }
        }

        public DateTime RegistrationTime
        {
            get { return _registrationTime; }
        }

        public ExternalOrderStatus ExternalStatus
        {
            get { return _externalStatus; }
        }

        public double EstimatedCfdPrice
        {
            get { return _estimatedCfdPrice; }
        }

        public BuySellType BuySell
        {
            get { return _orderParameters.BuySell; }
        }

        public OpenCloseType OpenCloseType
        {
            get { return _orderParameters.OpenClose; }
        }

        public OrderType OrderType
        {
            get { return _orderParameters.OrderType; }
        }

        public OrderDuration OrderDuration
        {
            get { return _orderParameters.OrderDuration; }
        }

        public DurationType DurationType
        {
            get { return _orderParameters.OrderDuration.Duration; }
        }

        public DateTime OrderExpiryDate
        {
            get { return _orderParameters.OrderDuration.ExpiryDate; }
        }

        public double Amount
        {
            get { return _orderParameters.Amount; }
        }

        public double AmountFilled
        {
            get { return _orderParameters.AmountFilled; }
        }

        public double AmountRemaining
        {
            get { return _orderParameters.AmountRemaining; }
        }

        /// <summary>
        /// Returns NaN for a leg of an OCO link, meaning LinkType OCO with a nonzero LinkId, unless
        /// the instance came from the internal constructor. LinkId is read with -1 as its default,
        /// which counts as nonzero here, while the LinkType default of None still lets the price
        /// through.
        /// </summary>
        public double Price
        {
            get
            {
                if (_orderParameters.LinkType == LinkType.OCO && _orderParameters.LinkId != 0 && _hideOrderPriceForLinkedOrders)
                {
                    return double.NaN;
                }
                return _orderParameters.OrderPrice;
            }
        }

        public double PriceLevel2
        {
            get { return _orderParameters.PriceLevel2; }
        }

        /// <summary>
        /// Returns the same PriceLevel2 value as the property above.
        /// </summary>
        public double StopLimitPrice
        {
            get { return _orderParameters.PriceLevel2; }
        }

        public double TrailingStopPriceDifference
        {
            get { return _orderParameters.TrailingStopPriceDistance; }
        }

        public double TrailingStopPriceChangeThreshold
        {
            get { return _orderParameters.TrailingStopPriceChangeThreshold; }
        }

        public int RelatedPositionId
        {
            get { return _orderParameters.ClosePositionId; }
        }

        public OpenOrderRelation OrderRelation
        {
            get { return _orderParameters.OrderRelation; }
        }

        public int RelatedOrderId
        {
            get { return _orderParameters.RelatedOrderId; }
        }

        public int RelatedSecondOrderId
        {
            get { return _orderParameters.SecondRelatedOrderId; }
        }

        public int TradeMakerId
        {
            get { return _orderParameters.TradeMakerId; }
        }

        public CorrelationTypes CorrelationType
        {
            get { return _correlationType; }
        }

        public OrderParameters OrderParameters
        {
            get { return _orderParameters; }
        }

        public int AlgorithmicOrderStrategyId
        {
            get { return _orderParameters.AlgorithmicOrderStrategyId; }
        }

        public AlgorithmicOrderStrategyInfo AlgorithmicOrderStrategy
        {
            get { return _algorithmicOrderStrategy; }
        }

        /// <summary>
        /// Fills the given parameters in place from the row. TradeHelper.AdjustOrderTypeFromServer
        /// reads the trailing-stop distance, strategy id and order price, so those are assigned
        /// first. Moving that call earlier would pass it values not yet read from this row.
        /// </summary>
        private static void UpdateOrderParameters(IDataRow row, Instrument instrument, OrderParameters orderParameters, 
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyInfo> algorithmicOrderStrategies,
            AlgorithmicOrderInfoList<AlgorithmicOrderStrategyGroupInfo> algorithmicOrderStrategyGroups)
        {
            // A parameters object that already carries a nonzero OrderId is accepted only for a
            // row with the same OrderID; any other row raises ArgumentException. When it carries
            // 0, it takes the row's id, with -1 as the default.
            if (orderParameters.OrderId != 0)
            {
                if (orderParameters.OrderId != row.SafeGetValue("OrderID", -1))
                {
                    throw new ArgumentException("Wrong order row.");
                }
            }
            else
            {
                orderParameters.OrderId = row.SafeGetValue("OrderID", -1);
            }

            orderParameters.LinkId = row.SafeGetValue("LinkID", -1);
            orderParameters.LinkType = row.SafeGetEnumValue("LinkType", LinkType.None);

            orderParameters.BuySell = SafeGetBuySellValue(row, "BuySell");
            orderParameters.OpenClose = row.SafeGetEnumValue("ToOpenClose", OpenCloseType.Unspecified);
            orderParameters.Amount = row.SafeGetValue("Amount", 0d);
            orderParameters.AmountFilled = row.SafeGetValue("FilledAmount", 0d);

            // The duration is rebuilt from the row's duration id and expiry date, with no period.
            var orderDurationType = row.SafeGetEnumValue("DurationID", DurationType.Unknown);
            var orderDurationExpiryDate = row.SafeGetValue("ExpireDate", DateTimeHelper.OAZeroDateTime);
            orderParameters.OrderDuration = new OrderDuration(orderDurationType, orderDurationExpiryDate, DurationPeriod.None);

            // CFDs carry their order price in UnderlyingPrice, while the constructor keeps the
            // row's Price separately as the estimated CFD price.
            if (instrument.Type == InstrumentTypes.CFD)
            {
                orderParameters.OrderPrice = row.SafeGetValue("UnderlyingPrice", 0d);
            }
            else
            {
                orderParameters.OrderPrice = row.SafeGetValue("Price", 0d);
            }
            orderParameters.PriceLevel2 = row.SafeGetValue("PriceLevel2", 0d);
            orderParameters.TrailingStopPriceDistance = row.SafeGetValue("TrailingStopPriceDiff", 0d);
            orderParameters.TrailingStopPriceChangeThreshold = row.SafeGetValue("TrailingStopPriceChangeThreshold", 0d); 
            orderParameters.AlgorithmicOrderStrategyId = row.SafeGetValue("AlgoOrderStrategyID", 0);
            var orderType = row.SafeGetEnumValue("OrderTypeID", OrderType.Unknown);
            orderParameters.OrderType = TradeHelper.AdjustOrderTypeFromServer(orderType, orderParameters.TrailingStopPriceDistance, 
                orderParameters.AlgorithmicOrderStrategyId, algorithmicOrderStrategies, algorithmicOrderStrategyGroups, orderParameters.OrderPrice);

            orderParameters.ClosePositionId = row.SafeGetValue("RelatedPositionID", 0);

            orderParameters.OrderRelation = row.SafeGetEnumValue("OpenOrderRelation", OpenOrderRelation.None);
            orderParameters.RelatedOrderId = row.SafeGetValue("RelatedOrderID", 0);
            orderParameters.SecondRelatedOrderId = row.SafeGetValue("RelatedSecondOrderID", 0);

            orderParameters.TradeMakerId = row.SafeGetValue("RecommendationID", 0);
        }

        /// <summary>
        /// Reads the column as text with "?" as the default and checks only the first character,
        /// ordinally and case-sensitively. "Buy" or "B" gives Buy and "Sell" gives Sell, while
        /// "buy", "?" or an empty string give None. MultiLegOrderInfo also uses this for its
        /// MultiLegBuySell column.
        /// </summary>
        public static BuySellType SafeGetBuySellValue(IDataRow row, string columnName)
        {
            var buySellStr = row.SafeGetValue(columnName, "?");
            if (buySellStr.StartsWith("B", StringComparison.Ordinal))
            {
                return BuySellType.Buy;
            }
            else if (buySellStr.StartsWith("S", StringComparison.Ordinal))
            {
                return BuySellType.Sell;
            }
            else
            {
                return BuySellType.None;
            }
        }

        #region implementation

        /// <summary>
        /// Same null handling as object.Equals: two nulls are equal, one null is not, and otherwise
        /// the virtual Equals decides.
        /// </summary>
        public static bool operator ==(OrderInfo lhs, OrderInfo rhs)
        {
            return Equals(lhs, rhs);
        }

        public static bool operator !=(OrderInfo lhs, OrderInfo rhs)
        {
            return !Equals(lhs, rhs);
        }

        public override bool Equals(object obj)
        {
            var that = obj as OrderInfo;
            return Equals(that);
        }

        /// <summary>
        /// Compares the parameters first, then the remaining fields. Account and contract type
        /// compare ordinally ignoring case, so "ab1" and "AB1" match. LinkId and LinkType are read
        /// from the parameters as well.
        /// </summary>
        public bool Equals(OrderInfo other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            if (!_orderParameters.Equals(other._orderParameters)) return false;

            if (_clientId != other._clientId) return false;
            if (string.Compare(_account, other._account, StringComparison.OrdinalIgnoreCase) != 0) return false;
            if (_allocationKeyId != other._allocationKeyId) return false;
            if (_positionBuildUp != other._positionBuildUp) return false;
            if (_correlationType != other._correlationType) return false;

            if (_contract != other._contract) return false;
            if (_instrument != other._instrument) return false;
            if (string.Compare(_contractType, other._contractType, StringComparison.OrdinalIgnoreCase) != 0) return false;

            if (_registrationTime != other._registrationTime) return false;
            if (_externalStatus != other._externalStatus) return false;

            if (_algorithmicOrderStrategy != other._algorithmicOrderStrategy) return false;
            if (_estimatedCfdPrice != other._estimatedCfdPrice) return false;
            if (LinkId != other.LinkId) return false;
            if (LinkType != other.LinkType) return false;

            return true;
        }

        /// <summary>
        /// Folds each field in by multiplying by 63 and XOR-ing, the same scheme MultiLegOrderInfo
        /// uses. The strategy is skipped when null, so an order without one does not throw.
        /// Overflow wraps, since C# arithmetic is unchecked unless checking is enabled.
        /// </summary>
        public override int GetHashCode()
        {
            var result = _orderParameters.GetHashCode() * 0x3f;
            result = result * 0x3f ^ _clientId.GetHashCode();
            result = result * 0x3f ^ _account.GetHashCode();
            result = result * 0x3f ^ _allocationKeyId.GetHashCode();
            result = result * 0x3f ^ _positionBuildUp.GetHashCode();
            result = result * 0x3f ^ _correlationType.GetHashCode();
            result = result * 0x3f ^ _contract.GetHashCode();
            result = result * 0x3f ^ _instrument.GetHashCode();
            result = result * 0x3f ^ _contractType.GetHashCode();
            result = result * 0x3f ^ _registrationTime.GetHashCode();
            result = result * 0x3f ^ _externalStatus.GetHashCode();
            if (_algorithmicOrderStrategy != null)
            {
                result = result * 0x3f ^ _algorithmicOrderStrategy.GetHashCode();
            }
            result = result * 0x3f ^ _estimatedCfdPrice.GetHashCode();
            result = result * 0x3f ^ LinkId.GetHashCode();
            result = result * 0x3f ^ LinkType.GetHashCode();

            return result;
        }

        /// <summary>
        /// Orders by OrderId through subtraction, so only the sign matters: ids 5 and 9 give -4,
        /// placing 5 first. A null other returns -1, which places this instance before it.
        /// </summary>
        public int CompareTo(OrderInfo other)
        {
            if (other == null) return -1;

            var result = _orderParameters.OrderId - other.OrderId;
            return result;
        }

        #endregion
    }
}
