/*
 * Holds default order distances with their formats, the default stop order type, two prefill
 * switches and the slippage setting. Every setter, and SetDefaultStopType, goes through
 * CheckWritable, so once MakeReadOnly is called the instance is frozen for good. The shared
 * Default is frozen this way during type initialization. To change values, start from Clone or the
 * copy constructor, which give a new, writable instance with the same values.
 * GetDistanceForDistanceType maps three kinds of order distance onto the stored values.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Default distances of related orders (entry, take profit, stop loss, stop limit, trailing stop)
    /// and the slippage setting, each with the format its distance is given in. Once
    /// <see cref="MakeReadOnly"/> is called, setting a value throws.
    /// </summary>
    [Serializable]
    public class PriceDistanceData
    {
        /// <summary>
        /// No distances; related orders are not prefilled; slippage 3.0 in price format and not used.
        /// </summary>
        public static readonly PriceDistanceData Default = CreateDefault();

        /// <summary>
        /// Set only by MakeReadOnly and never cleared. A new instance starts writable, which is why
        /// Clone returns an editable copy. Because the class is serializable, this field is
        /// serialized with the others, so a frozen instance that is serialized and read back stays
        /// frozen.
        /// </summary>
        private bool _isReadOnly;
        /// <summary>
        /// The constructor writes these three fields directly, while the other values go through
        /// their setters.
        /// </summary>
        private bool _prefillRelatedOrdersForOrders;
        private bool _prefillRelatedOrdersForTrades;
        private OrderType _defaultStopType;

        /// <summary>
        /// Assigns most values through the public setters; this works because _isReadOnly is still
        /// false during construction.
        /// </summary>
        public PriceDistanceData(DistanceFormat entryDistanceFormat, double entryDistance,
            DistanceFormat takeProfitDistanceFormat, double takeProfitDistance,
            DistanceFormat stopLossDistanceFormat, double stopLossDistance,
            DistanceFormat stopLimitPriceDistanceFormat, double stopLimitPriceDistance,
            DistanceFormat trailingStepSizeFormat, double trailingStepSize,
            DistanceFormat trailingStopPriceThresholdFormat, double trailingStopPriceThreshold,
            OrderType defaultStopType, bool prefillRelatedOrdersForOrders, bool prefillRelatedOrdersForTrades,
            DistanceFormat maxSlippageFormat, double maxSlippage, bool useMaxSlippage)
        {
            EntryDistanceFormat = entryDistanceFormat;
            EntryDistance = entryDistance;
            TakeProfitDistanceFormat = takeProfitDistanceFormat;
            TakeProfitDistance = takeProfitDistance;
            StopLossDistanceFormat = stopLossDistanceFormat;
            StopLossDistance = stopLossDistance;
            StopLimitPriceDistanceFormat = stopLimitPriceDistanceFormat;
            StopLimitPriceDistance = stopLimitPriceDistance;
            TrailingStepSizeFormat = trailingStepSizeFormat;
            TrailingStepSize = trailingStepSize;
            TrailingStopPriceThresholdFormat = trailingStopPriceThresholdFormat;
            TrailingStopPriceThreshold = trailingStopPriceThreshold;
            // The stop type has no property setter; this constructor and SetDefaultStopType are
            // its only writers.
            _defaultStopType = defaultStopType;
            _prefillRelatedOrdersForOrders = prefillRelatedOrdersForOrders;
            _prefillRelatedOrdersForTrades = prefillRelatedOrdersForTrades;
            MaxSlippageFormat = maxSlippageFormat;
            MaxSlippage = maxSlippage;
            UseMaxSlippage = useMaxSlippage;
        }

        /// <summary>
        /// A writable copy of <paramref name="other"/>.
        /// </summary>
        public PriceDistanceData(PriceDistanceData other)
            : this(other.EntryDistanceFormat, other.EntryDistance, other.TakeProfitDistanceFormat, other.TakeProfitDistance,
                   other.StopLossDistanceFormat, other.StopLossDistance, other.StopLimitPriceDistanceFormat, other.StopLimitPriceDistance,
                   other.TrailingStepSizeFormat, other.TrailingStepSize, other.TrailingStopPriceThresholdFormat, other.TrailingStopPriceThreshold,
                   other._defaultStopType, other.PrefillRelatedOrdersForOrders, other.PrefillRelatedOrdersForTrades,
                   other.MaxSlippageFormat, other.MaxSlippage, other.UseMaxSlippage)
        {
        }

        /// <summary>
        /// Each value below has a backing field and a setter that calls CheckWritable first, so a
        /// write to a frozen instance throws before anything changes.
        /// </summary>
        private DistanceFormat _entryDistanceFormat;
        public DistanceFormat EntryDistanceFormat
        {
            get { return _entryDistanceFormat; }
            set
            {
                CheckWritable();
                _entryDistanceFormat = value;
            }
        }

        private double _entryDistance;
        public double EntryDistance
        {
            get { return _entryDistance; }
            set
            {
                CheckWritable();
                _entryDistance = value;
            }
        }

        private DistanceFormat _takeProfitDistanceFormat;
        public DistanceFormat TakeProfitDistanceFormat
        {
            get { return _takeProfitDistanceFormat; }
            set
            {
                CheckWritable();
                _takeProfitDistanceFormat = value;
            }
        }

        private double _takeProfitDistance;
        public double TakeProfitDistance
        {
            get { return _takeProfitDistance; }
            set
            {
                CheckWritable();
                _takeProfitDistance = value;
            }
        }

        private DistanceFormat _stopLossDistanceFormat;
        public DistanceFormat StopLossDistanceFormat
        {
            get { return _stopLossDistanceFormat; }
            set
            {
                CheckWritable();
                _stopLossDistanceFormat = value;
            }
        }

        private double _stopLossDistance;
        public double StopLossDistance
        {
            get { return _stopLossDistance; }
            set
            {
                CheckWritable();
                _stopLossDistance = value;
            }
        }

        private DistanceFormat _stopLimitPriceDistanceFormat;
        public DistanceFormat StopLimitPriceDistanceFormat
        {
            get { return _stopLimitPriceDistanceFormat; }
            set
            {
                CheckWritable();
                _stopLimitPriceDistanceFormat = value;
            }
        }

        private double _stopLimitPriceDistance;
        public double StopLimitPriceDistance
        {
            get { return _stopLimitPriceDistance; }
            set
            {
                CheckWritable();
                _stopLimitPriceDistance = value;
            }
        }

        private DistanceFormat _trailingStepSizeFormat;
        public DistanceFormat TrailingStepSizeFormat
        {
            get { return _trailingStepSizeFormat; }
            set
            {
                CheckWritable();
                _trailingStepSizeFormat = value;
            }
        }

        private double _trailingStepSize;
        public double TrailingStepSize
        {
            get { return _trailingStepSize; }
            set
            {
                CheckWritable();
                _trailingStepSize = value;
            }
        }

        private DistanceFormat _trailingStopPriceThresholdFormat;
        public DistanceFormat TrailingStopPriceThresholdFormat
        {
            get { return _trailingStopPriceThresholdFormat; }
            set
            {
                CheckWritable();
                _trailingStopPriceThresholdFormat = value;
            }
        }

        private double _trailingStopPriceThreshold;
        public double TrailingStopPriceThreshold
        {
            get { return _trailingStopPriceThreshold; }
            set
            {
                CheckWritable();
                _trailingStopPriceThreshold = value;
            }
        }

        private DistanceFormat _maxSlippageFormat;
        public DistanceFormat MaxSlippageFormat
        {
            get { return _maxSlippageFormat; }
            set
            {
                CheckWritable();
                _maxSlippageFormat = value;
            }
        }

        private double _maxSlippage;
        /// <summary>
        /// The slippage is stored and copied even while UseMaxSlippage is false, so turning the
        /// flag on later brings back the last value.
        /// </summary>
        public double MaxSlippage
        {
            get { return _maxSlippage; }
            set
            {
                CheckWritable();
                _maxSlippage = value;
            }
        }

        private bool _useMaxSlippage;
        public bool UseMaxSlippage
        {
            get { return _useMaxSlippage; }
            set
            {
                CheckWritable();
                _useMaxSlippage = value;
            }
        }

        public bool PrefillRelatedOrdersForOrders
        {
            get { return _prefillRelatedOrdersForOrders; }
            set
            {
                CheckWritable();
                _prefillRelatedOrdersForOrders = value;
            }
        }

        public bool PrefillRelatedOrdersForTrades
        {
            get { return _prefillRelatedOrdersForTrades; }
            set
            {
                CheckWritable();
                _prefillRelatedOrdersForTrades = value;
            }
        }

        /// <summary>
        /// The order type a stop loss order gets by default. One type serves both sides, so
        /// <paramref name="buySell"/> does not change the result.
        /// </summary>
        public OrderType DefaultStopType(BuySellType buySell = BuySellType.None)
        {
            return _defaultStopType;
        }

        public void SetDefaultStopType(OrderType orderType)
        {
            // Goes through CheckWritable like the setters, so the stop type is frozen too.
            CheckWritable();
            _defaultStopType = orderType;
        }

        /// <summary>
        /// A writable copy.
        /// </summary>
        public PriceDistanceData Clone()
        {
            // The copy constructor never copies _isReadOnly, so a clone of the frozen Default is
            // writable. All fields are value types, so the clone shares nothing with the original,
            // and changing it leaves Default untouched.
            return new PriceDistanceData(this);
        }

        /// <summary>
        /// The configured distance for the kind of order distance; 0 for kinds with no setting.
        /// </summary>
        public double GetDistanceForDistanceType(OrderDistanceType distanceType)
        {
            // Example: CloseOrderToMarket returns TakeProfitDistance, so with a take profit
            // distance of 20 the result is 20. Stop limit and trailing values are never returned
            // here, and any other kind gives 0. Only the number is returned; a caller that needs
            // the unit must read the matching format property.
            switch (distanceType)
            {
                case OrderDistanceType.OpeningOrderToMarket:
                    return EntryDistance;
                case OrderDistanceType.CloseOrderToMarket:
                    return TakeProfitDistance;
                case OrderDistanceType.StopOrderToMarket:
                    return StopLossDistance;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Affects all later writes, never reads; nothing sets the flag back to false.
        /// </summary>
        public void MakeReadOnly()
        {
            _isReadOnly = true;
        }

        private void CheckWritable()
        {
            // Throws rather than ignoring the write, so code that tries to edit the public shared
            // Default fails at once instead of changing it for every user.
            if (_isReadOnly)
                throw new InvalidOperationException("The price distance data is read only.");
        }

        private static PriceDistanceData CreateDefault()
        {
            // Entry, take profit and stop loss distances are in points; stop limit and trailing
            // values are in ticks; slippage is in price. All distances are 0 and the stop type is
            // Undefined.
            var data = new PriceDistanceData(DistanceFormat.Points, 0, DistanceFormat.Points, 0, DistanceFormat.Points, 0,
                DistanceFormat.Ticks, 0, DistanceFormat.Ticks, 0, DistanceFormat.Ticks, 0,
                OrderType.Undefined, false, false, DistanceFormat.Price, 3.0, false);
            // Frozen before it is stored in the static field, so no caller can ever see a writable
            // Default.
            data.MakeReadOnly();
            return data;
        }
    }
}
