/*
 * Presents an instrument's bid and ask quote as a single mid-side IPrice, reading every value live
 * from the wrapped InstrumentPriceData instead of caching it. Value is the mean of ask and bid, or
 * NaN unless both sides are valid. Movement, validity and price type merge the two sides. Decimals
 * come from the instrument, but crypto on a DMA account uses share decimals. Comparisons order
 * prices by Value.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    using System;
    using System.Globalization;
    using Dalneza.Mits2.Communication;

    using Dalneza.Mits2.Communication.Clients;

    public class MidPrice: IPrice, IComparable, IComparable<IPrice>
    {
        private readonly InstrumentPriceData _priceData;

        public MidPrice(InstrumentPriceData priceData)
        {
            this._priceData = priceData;
        }

        public double Value
        {
            get
            {
                if (!this.IsValid)
                {
                    return double.NaN;
                }

                // Example: bid 1.1000 and ask 1.1002 give a mid of 1.1001.
                return (this._priceData.Ask.Value + this._priceData.Bid.Value) / 2.0;
            }
        }

        /// <summary>
        /// Motion of price.
        /// </summary>
        public PriceMovement Movement
        {
            get
            {
                // When the two sides differ and one is Unknown, the known side's movement is
                // returned. When both are known but disagree, the result is Unknown.
                if (this._priceData.Bid.Movement != this._priceData.Ask.Movement)
                {
                    if (this._priceData.Ask.Movement != PriceMovement.Unknown)
                    {
                        if (this._priceData.Bid.Movement == PriceMovement.Unknown)
                        {
                            return this._priceData.Ask.Movement;
                        }
                        else
                        {
                            return PriceMovement.Unknown;
                        }
                    }
                    else
                    {
                        return this._priceData.Bid.Movement;
                    }
                }
                // Reached when both sides report the same movement, which can itself be Unknown.
                return this._priceData.Ask.Movement;
            }
        }

        public PriceType PriceType
        {
            get
            {
                return TradeHelper.GetMidPriceType(this._priceData.Bid.PriceType, this._priceData.Ask.PriceType);
            }
        }

        /// <summary>
        /// Time since the quote was last updated.
        /// </summary>
        public double Delay
        {
            get
            {
                return this._priceData.Delay;
            }
        }

        /// <summary>
        /// <c>true</c> if both sides member has valid marker.
        /// For definition of valid marker see <see cref="Dalneza.FrontEnd.ClientStation.Modules.Components.IPrice.IsValidValue"/>.
        /// <seealso cref="Dalneza.FrontEnd.ClientStation.Modules.Components.IPrice.IsValidValue"/>
        /// </summary>
        public bool IsValidValue
        {
            get
            {
                return this._priceData.Ask.IsValidValue && this._priceData.Bid.IsValidValue;
            }
        }

        /// <summary>
        /// <c>true</c> if both side members are valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this._priceData.Ask.IsValid && this._priceData.Bid.IsValid;
            }
        }

        public InstrumentData InstrumentData
        {
            get { return this._priceData.InstrumentData; }
        }

        public MarketSide MarketSide
        {
            get { return MarketSide.Mid; }
        }

        public int Decimals
        {
            get
            {
                // Requires InstrumentData to be an Instrument, or the cast throws. Crypto priced
                // on a DMA account uses share precision instead of the instrument's price
                // precision.
                if (((Instrument)this.InstrumentData).Type == InstrumentTypes.Crypto && this._priceData.IsDmaAccount)
                {
                    return this.InstrumentData.ShareDecimals;
                }
                return this.InstrumentData.Decimals;
            }
        }

        public int DisplayDecimals
        {
            get
            {
                // Applies the same rule as Decimals, so display and model precision agree for
                // crypto on DMA accounts.
                if (((Instrument)this.InstrumentData).Type == InstrumentTypes.Crypto && this._priceData.IsDmaAccount)
                {
                    return this.InstrumentData.ShareDecimals;
                }
                return this.InstrumentData.DisplayDecimals;
            }
        }

        public PriceAttributes PriceAttributes { get { return this._priceData.PriceAttributes; } }

        public int CompareTo(Object other)
        {
            IPrice otherPrice = other as IPrice;
            if (otherPrice != null)
            {
                return this.CompareTo(otherPrice);
            }
            // Any argument that is not an IPrice, null included, makes this instance sort before
            // it.
            return -1;
        }

        public int CompareTo(IPrice other)
        {
            // double.CompareTo treats NaN as equal to NaN and below every number, so invalid mid
            // prices sort first.
            return this.Value.CompareTo(other.Value);
        }

        public override string ToString()
        {
            // Invariant culture keeps the decimal separator a dot whatever the user's locale. An
            // invalid price prints as NaN.
            return this.Value.ToString(CultureInfo.InvariantCulture);
        }

        public int DisplayExchangeId
        {
            get
            {
                return this._priceData.DisplayExchangeId;
            }
        }
    }
}
