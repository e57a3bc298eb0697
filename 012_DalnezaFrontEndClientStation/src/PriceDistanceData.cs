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

        private bool _isReadOnly;
        private bool _prefillRelatedOrdersForOrders;
        private bool _prefillRelatedOrdersForTrades;
        private readonly OrderType _defaultStopType;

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

        public DistanceFormat EntryDistanceFormat { get; private set; }
        public double EntryDistance { get; private set; }
        public DistanceFormat TakeProfitDistanceFormat { get; private set; }
        public double TakeProfitDistance { get; private set; }
        public DistanceFormat StopLossDistanceFormat { get; private set; }
        public double StopLossDistance { get; private set; }
        public DistanceFormat StopLimitPriceDistanceFormat { get; private set; }
        public double StopLimitPriceDistance { get; private set; }
        public DistanceFormat TrailingStepSizeFormat { get; private set; }
        public double TrailingStepSize { get; private set; }
        public DistanceFormat TrailingStopPriceThresholdFormat { get; private set; }
        public double TrailingStopPriceThreshold { get; private set; }
        public DistanceFormat MaxSlippageFormat { get; private set; }
        public double MaxSlippage { get; private set; }
        public bool UseMaxSlippage { get; private set; }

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
        /// The order type a stop loss order gets by default.
        /// </summary>
        public OrderType DefaultStopType()
        {
            return _defaultStopType;
        }

        /// <summary>
        /// The configured distance for the kind of order distance; 0 for kinds with no setting.
        /// </summary>
        public double GetDistanceForDistanceType(OrderDistanceType distanceType)
        {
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

        public void MakeReadOnly()
        {
            _isReadOnly = true;
        }

        private void CheckWritable()
        {
            if (_isReadOnly)
                throw new InvalidOperationException("The price distance data is read only.");
        }

        private static PriceDistanceData CreateDefault()
        {
            var data = new PriceDistanceData(DistanceFormat.Points, 0, DistanceFormat.Points, 0, DistanceFormat.Points, 0,
                DistanceFormat.Ticks, 0, DistanceFormat.Ticks, 0, DistanceFormat.Ticks, 0,
                OrderType.Undefined, false, false, DistanceFormat.Price, 3.0, false);
            data.MakeReadOnly();
            return data;
        }
    }
}
