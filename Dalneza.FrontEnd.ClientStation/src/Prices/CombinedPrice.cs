/*
 * Combines any number of price sources into one derived price. Sub-prices are kept as an ordered
 * list of pairs, each holding a price and whether it is added or subtracted. Every property is
 * recomputed from the current sub-prices each time it is read. Numeric properties take the signed
 * sum, the maximum or the union of flags. Identity properties (exchange, market side, instrument)
 * come from the first sub-price added.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Prices
{
    /// <summary>
    /// A price made of sub-prices (for example the legs of a multi-leg order): their sum, or their
    /// average. The value is NaN while there is no sub-price or any sub-price has no valid value.
    /// Combined prices never use the deci-pip layout (see <see cref="Formatting"/>).
    /// </summary>
    public class CombinedPrice : IPrice
    {
        /// <summary>
        /// Sum returns the signed total; Average divides that total by the number of sub-prices,
        /// counting subtracted ones too.
        /// </summary>
        public enum Mode
        {
            Sum,
            Average
        }

        public enum SignMode
        {
            /// <summary>The sub-price is added as it is.</summary>
            Same,
            /// <summary>The sub-price is subtracted.</summary>
            Inverted
        }

        private readonly Mode _mode;
        /// <summary>
        /// Order matters: the first entry supplies exchange, side and instrument. The same price
        /// may be added twice and then counts twice.
        /// </summary>
        private readonly List<KeyValuePair<IPrice, SignMode>> _subPrices = new List<KeyValuePair<IPrice, SignMode>>();

        /// <summary>
        /// Defaults to summing.
        /// </summary>
        public CombinedPrice()
            : this(Mode.Sum)
        {
        }

        public CombinedPrice(Mode mode)
        {
            _mode = mode;
        }

        public int Count
        {
            get { return _subPrices.Count; }
        }

        public void AddSubPrice(IPrice price, SignMode signMode = SignMode.Same)
        {
            // Null is rejected here so that the property getters can read pair.Key without
            // checking it.
            if (price == null)
                throw new ArgumentNullException("price");
            _subPrices.Add(new KeyValuePair<IPrice, SignMode>(price, signMode));
        }

        public void Clear()
        {
            _subPrices.Clear();
        }

        public double Value
        {
            get
            {
                // Example: 10 added as Same and 4 as Inverted. In Sum mode this gives 10 - 4 = 6;
                // in Average mode it gives 6 / 2 = 3.
                if (_subPrices.Count == 0)
                    return double.NaN;
                double sum = 0;
                foreach (var pair in _subPrices)
                {
                    double value = pair.Key.Value;
                    // One NaN sub-price makes the whole result NaN, rather than returning a
                    // partial sum.
                    if (double.IsNaN(value))
                        return double.NaN;
                    sum += pair.Value == SignMode.Inverted ? -value : value;
                }
                return _mode == Mode.Average ? sum / _subPrices.Count : sum;
            }
        }

        /// <summary>
        /// The joined type of all sub-prices (the weakest wins, see TradeHelper.GetJoinedPriceType).
        /// </summary>
        public PriceType PriceType
        {
            get
            {
                // With one sub-price its own type is returned unchanged; with more, the types are
                // folded pairwise from left to right.
                if (_subPrices.Count == 0)
                    return PriceType.None;
                PriceType result = _subPrices[0].Key.PriceType;
                for (int i = 1; i < _subPrices.Count; i++)
                    result = TradeHelper.GetJoinedPriceType(result, _subPrices[i].Key.PriceType);
                return result;
            }
        }

        public int Decimals
        {
            get
            {
                // The widest precision among the sub-prices wins; 0 when there are none.
                int decimals = 0;
                foreach (var pair in _subPrices)
                    decimals = Math.Max(decimals, pair.Key.Decimals);
                return decimals;
            }
        }

        public int DisplayDecimals
        {
            get
            {
                int decimals = 0;
                foreach (var pair in _subPrices)
                    decimals = Math.Max(decimals, pair.Key.DisplayDecimals);
                return decimals;
            }
        }

        public double Delay
        {
            get
            {
                // The combined price is as delayed as its most delayed sub-price; 0 when empty.
                double delay = 0;
                foreach (var pair in _subPrices)
                    delay = Math.Max(delay, pair.Key.Delay);
                return delay;
            }
        }

        public int DisplayExchangeId
        {
            get { return _subPrices.Count > 0 ? _subPrices[0].Key.DisplayExchangeId : 0; }
        }

        public MarketSide MarketSide
        {
            get { return _subPrices.Count > 0 ? _subPrices[0].Key.MarketSide : MarketSide.None; }
        }

        public PriceMovement Movement
        {
            // Always None, whatever the sub-prices are doing.
            get { return PriceMovement.None; }
        }

        public InstrumentData InstrumentData
        {
            get { return _subPrices.Count > 0 ? _subPrices[0].Key.InstrumentData : null; }
        }

        public bool IsValid
        {
            get
            {
                // Empty counts as invalid, matching the NaN that Value returns in that case.
                if (_subPrices.Count == 0)
                    return false;
                foreach (var pair in _subPrices)
                    if (!pair.Key.IsValid)
                        return false;
                return true;
            }
        }

        public bool IsValidValue
        {
            get
            {
                if (_subPrices.Count == 0)
                    return false;
                foreach (var pair in _subPrices)
                    if (!pair.Key.IsValidValue)
                        return false;
                return true;
            }
        }

        public PriceAttributes PriceAttributes
        {
            get
            {
                // The flags of every sub-price are ORed together; None when empty.
                PriceAttributes attributes = PriceAttributes.None;
                foreach (var pair in _subPrices)
                    attributes |= pair.Key.PriceAttributes;
                return attributes;
            }
        }
    }
}
