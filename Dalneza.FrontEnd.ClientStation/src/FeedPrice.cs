/*
 * Holds one price value, either a market side such as bid or ask or another price type, for an
 * instrument's price data, and derives display and validity facts from it. SetValue is the update
 * path. It remembers the previous valid value, makes the value positive when the instrument cannot
 * trade zero or negative prices, and sets an up, down or none movement by comparing with that
 * previous value. Validity depends on the raw value, the market side and the price type, so
 * SetPriceType can also clear the movement. Decimals and the delayed attribute are computed on
 * each read from the instrument data, the account and the delay.
 */
#region Using Directives

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

#endregion

namespace Dalneza.FrontEnd.ClientStation
{
    #region Using Directives

    using System;
    using System.Globalization;

    #endregion

    #region Price

    public class FeedPrice : IPrice, IComparable
    {
        #region Private Fields

        private PriceMovement _movement;
        private readonly InstrumentPriceData _priceData;
        private readonly MarketSide _side;
        private PriceType _priceType;
        private double _delay;
        /// <summary>
        /// Value shown and compared; always positive when the instrument cannot trade zero or
        /// negative prices.
        /// </summary>
        private double _value = double.NaN;
        /// <summary>
        /// The value exactly as passed to SetValue, sign included; IsValidValue reads it.
        /// </summary>
        private double _rawValue = Double.NaN;
        /// <summary>
        /// The value before the last SetValue, or NaN when the price was not valid at that time.
        /// Only IsChanged and the movement logic use it.
        /// </summary>
        private double _previousValue = double.NaN;
        private readonly bool _useBaseDecimals;
        private PriceAttributes _priceAttributes = PriceAttributes.None;

        #endregion

        #region Constructor

        public FeedPrice(InstrumentPriceData priceData, MarketSide side, bool useBaseDecimals = false)
        {
            _priceData = priceData;
            _side = side;
            _useBaseDecimals = useBaseDecimals;
        }

        /// <summary>
        /// Copies the value, movement and type from another price but binds them to new price data.
        /// _previousValue is not copied and starts as NaN, so the copy reports IsChanged whenever
        /// it holds a value.
        /// </summary>
        public FeedPrice(InstrumentPriceData priceData, FeedPrice price)
        {
            _priceData = priceData;
            _rawValue = price._rawValue;
            _movement = price._movement;
            _side = price._side;
            _value = price._value;
            _delay = price.Delay;
            _priceType = price.PriceType;
            _useBaseDecimals = price._useBaseDecimals;
            _priceAttributes = price._priceAttributes;
        }

        #endregion

        public int DisplayExchangeId => _priceData.DisplayExchangeId;

        #region Public Properties

        public PriceType PriceType => _priceType;

        public InstrumentData InstrumentData => _priceData.InstrumentData;

        public double Delay => _delay;

        public PriceMovement Movement => _movement;

        #endregion

        #region public Properties

        public MarketSide MarketSide => _side;

        public double Value => _value;

        internal double RawValue => _rawValue;

        /// <summary>
        /// A raw value of exactly -1 counts as invalid unless the instrument can trade zero and
        /// negative prices. Example: SetValue(-1) with that flag off gives Value 1 but IsValidValue
        /// false.
        /// </summary>
        public bool IsValidValue => !Double.IsNaN(_value) && (_rawValue != -1 || InstrumentData.CanTradeZeroAndNegativePrices);

        public bool IsValid
        {
            get
            {
                if (!IsValidValue) return false;
                // For bid and ask, every type except Theoretical and Closing counts as valid.
                // Other sides are valid only for Last, Open and PreviousClose.
                if(MarketSide == MarketSide.Bid || MarketSide == MarketSide.Ask)
                    return PriceType != PriceType.Theoretical && PriceType != PriceType.Closing;
                    else
                    return PriceType == PriceType.Last || PriceType == PriceType.Open || PriceType == PriceType.PreviousClose;
            }
        }

        public int Decimals
        {
            get
            {
                // Equities on a DMA account, or built with useBaseDecimals, use the share
                // precision instead of the instrument's usual precision.
                if(InstrumentData.Type == InstrumentTypes.Equity && (_priceData.IsDmaAccount || _useBaseDecimals))
                    return InstrumentData.ShareDecimals;
                return InstrumentData.Decimals;
            }
        }

        public int DisplayDecimals
        {
            get
            {
                if(InstrumentData.Type == InstrumentTypes.Equity && (_priceData.IsDmaAccount || _useBaseDecimals))
                    return InstrumentData.ShareDecimals;
                return InstrumentData.DisplayDecimals;
            }
        }

        public bool IsChanged => _previousValue != _value || (Double.IsNaN(_previousValue) && !Double.IsNaN(_value));

        /// <summary>
        /// The Delayed flag is added at read time whenever Delay is positive, so SetValue's
        /// attributes never need to carry it.
        /// </summary>
        public PriceAttributes PriceAttributes => _priceAttributes | (Delay > 0 ? PriceAttributes.Delayed : PriceAttributes.None);

        #endregion

        #region Methods

        public void Clear()
        {
            _value = double.NaN;
            _priceAttributes = PriceAttributes.None;
            ClearMovement();
        }

        public void ClearMovement()
        {
            _movement = PriceMovement.None;
        }

        internal void SetValue(double value, PriceAttributes priceAttributes = PriceAttributes.None, bool clearMovementIfIdenticalValue = true)
        {
            // IsValid is checked before the new value is stored, so it reflects the old value and
            // the current price type. An invalid old price gives no movement arrow.
            if (IsValid) _previousValue = _value;
            else _previousValue = double.NaN;
            _rawValue = value;
            // _rawValue keeps the sign. Example: -2.5 on an instrument that cannot trade negative
            // prices is stored as 2.5.
            if (value < 0 && !InstrumentData.CanTradeZeroAndNegativePrices) value = -value;
            _value = value;

            // Example: previous 10.25 and new 10.30 give Up; new 10.20 gives Down. An equal value
            // clears the movement unless clearMovementIfIdenticalValue is false, in which case the
            // last arrow stays.
            if (double.IsNaN(_previousValue))
                ClearMovement();
            else if (!MathHelper.DoublesDiffer(_previousValue, _value, 10))
            {
                if(clearMovementIfIdenticalValue)
                    ClearMovement();
            }
            else if (_previousValue > _value)
                _movement = PriceMovement.Down;
            else
                _movement = PriceMovement.Up;
            // Replaces, not merges, the attributes of the previous update.
            _priceAttributes = priceAttributes;
        }

        public void SetDelay(double delay)
        {
            _delay = delay;
        }

        public void SetPriceType(PriceType priceType)
        {
            _priceType = priceType;
            // A type change that makes the price invalid, for example to Closing on a bid, removes
            // any movement arrow.
            if(!IsValid) ClearMovement();
        }

        public int CompareTo(object obj)
        {
            // Compares the stored values, with NaN ordered before every number as double.CompareTo
            // defines. Any non-FeedPrice argument, null included, throws.
            return obj is not FeedPrice price ? throw new ArgumentException("object is not a Price") : _value.CompareTo(price._value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }

    #endregion
}
