/*
 * Adapts a model item that exposes its instrument and decimals into an IPrice. The value, price
 * type, display exchange and delay are read through caller-supplied delegates each time a property
 * is read, so the wrapper reflects the item's current state rather than a snapshot. Only the value
 * delegate is required; the others fall back to fixed defaults. Validity depends on the price type
 * alone, movement and market side are fixed, and comparison orders prices by value.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    using System;

    using Dalneza.Mits2.Communication.Clients;

    /// <summary>Wraps price constructed from <see langword="double"/> value.</summary>
    /// <typeparam name="T">The type implementing <see cref="IInstrumentPriceFormattingAware"/>.</typeparam>
    [System.Diagnostics.DebuggerDisplay(@"InstrumentData='{InstrumentData}', Value={Value}, IsValid={IsValid}, PriceType={PriceType}")]
    public class DoublePriceWrapper<T> : IPrice
        where T : IInstrumentPriceFormattingAware
    {
        /// <summary>
        /// Required, because Value invokes it with no null check.
        /// </summary>
        private readonly Func<T, double> _valueAccessor;
        /// <summary>
        /// Optional, like the next two. When one is null, its property returns a fixed default
        /// instead of invoking it: Time for the price type, -1 for the display exchange and 0 for
        /// the delay.
        /// </summary>
        private readonly Func<T, PriceType> _priceTypeAccessor;
        private readonly Func<T, int> _displayExchangeIdAccessor;
        private readonly Func<T, double> _delayAccessor;

        /// <summary>Initializes a new instance of the <see cref="DoublePriceWrapper{T}"/> class.</summary>
        /// <param name="modelItem">The model item.</param>
        /// <param name="valueAccessor">The value accessor function.</param>
        /// <param name="priceTypeAccessor">The price type accessor function.</param>
        /// <param name="displayExchangeIdAccessor">The display exchange ID accessor function.</param>
        /// <param name="delayAccessor">The delay accessor function.</param>
        public DoublePriceWrapper(
            T modelItem, Func<T, double> valueAccessor, 
            Func<T, PriceType> priceTypeAccessor = null, Func<T, int> displayExchangeIdAccessor = null,
            Func<T, double> delayAccessor = null)
        {
            _valueAccessor = valueAccessor;
            _priceTypeAccessor = priceTypeAccessor;
            _displayExchangeIdAccessor = displayExchangeIdAccessor;
            _delayAccessor = delayAccessor;
            this.ModelItem = modelItem;
        }

        /// <summary>Gets the model item.</summary>
        protected T ModelItem { get; }

        /// <inheritdoc/>
        public double Value
        {
            get { return _valueAccessor.Invoke(this.ModelItem); }
        }

        /// <inheritdoc/>
        public PriceMovement Movement
        {
            get { return PriceMovement.None; }
        }

        /// <inheritdoc/>
        public PriceType PriceType
        {
            get
            {
                if (_priceTypeAccessor == null)
                {
                    // Without a price type delegate the price counts as a Time price, which
                    // IsValid accepts.
                    return PriceType.Time;
                }

                return _priceTypeAccessor.Invoke(this.ModelItem);
            }
        }

        /// <inheritdoc/>
        public double Delay
        {
            get
            {
                if (_delayAccessor == null)
                {
                    return 0.0;
                }

                return _delayAccessor.Invoke(this.ModelItem);
            }
        }

        /// <inheritdoc/>
        public int DisplayExchangeId
        {
            get
            {
                if (_displayExchangeIdAccessor == null)
                {
                    return -1;
                }

                return _displayExchangeIdAccessor.Invoke(this.ModelItem);
            }
        }

        /// <inheritdoc/>
        public bool IsValid
        {
            // IsValidValue is always true, so validity rests on the price type alone: Time,
            // ClosingPrice and DelayedClosingPrice pass, and any other type fails.
            get { return this.IsValidValue && (this.PriceType == PriceType.Time || 
                this.PriceType == PriceType.ClosingPrice || this.PriceType == PriceType.DelayedClosingPrice); }
        }

        /// <inheritdoc/>
        public bool IsValidValue
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        public InstrumentData InstrumentData
        {
            get { return this.ModelItem.InstrumentData; }
        }

        /// <inheritdoc/>
        public MarketSide MarketSide
        {
            get { return 0; }
        }

        /// <inheritdoc/>
        public virtual int Decimals
        {
            // Virtual, so a subclass can supply decimals other than the model item's.
            get { return this.ModelItem.Decimals; }
        }

        /// <inheritdoc/>
        public virtual int DisplayDecimals
        {
            get { return this.ModelItem.DisplayDecimals; }
        }

        /// <inheritdoc/>
        public PriceAttributes PriceAttributes
        {
            get
            {
                // Delay is checked first, so a delayed price reports Delayed even when
                // PotentiallyManipulated is set. Only one attribute is ever returned.
                if (this.Delay > 0.0)
                {
                    return PriceAttributes.Delayed;
                }
                else if (this.PotentiallyManipulated)
                {
                    return PriceAttributes.PotentiallyManipulated;
                }
                else
                {
                    return PriceAttributes.None;
                }
            }
        }

        /// <summary>Sets a value indicating whether the underlying price is potentially manipulated.</summary>
        public bool PotentiallyManipulated { private get; set; }

        /// <inheritdoc />
        public int CompareTo(object other)
        {
            // Anything that is not an IPrice, null included, returns -1 and so sorts before this
            // price.
            var otherCn = other as IPrice;
            if (otherCn != null)
            {
                return CompareTo(otherCn);
            }

            return -1;
        }

        /// <inheritdoc />
        public int CompareTo(IPrice other)
        {
            // Orders by Value using double.CompareTo, under which NaN sorts below every number.
            return this.Value.CompareTo(other.Value);
        }
    }
}
