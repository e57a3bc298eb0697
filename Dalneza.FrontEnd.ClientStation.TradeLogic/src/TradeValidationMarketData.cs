using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Snapshot of prices used by the validators. Validity is decided from price types, never from
    /// price values.
    /// </summary>
    public class TradeValidationMarketData
    {
        /// <summary>
        /// Gets or sets the bid price.
        /// </summary>
        public double BidPrice { get; set; }

        /// <summary>
        /// Gets or sets the ask price.
        /// </summary>
        public double AskPrice { get; set; }

        /// <summary>
        /// Gets or sets the bid price type.
        /// </summary>
        public PriceType BidPriceType { get; set; }

        /// <summary>
        /// Gets or sets the ask price type.
        /// </summary>
        public PriceType AskPriceType { get; set; }

        /// <summary>
        /// Gets or sets the price attributes.
        /// </summary>
        public PriceAttributes PriceAttributes { get; set; }

        /// <summary>
        /// Gets or sets the boxed price (used with extension trade logics only).
        /// </summary>
        public double BoxedPrice { get; set; }

        /// <summary>
        /// Gets a flag indicating if current bid price is valid.
        /// </summary>
        public bool HasValidBidPrice
        {
            // Reads BidPriceType through the Bid case of HasValidPrice.
            get { return HasValidPrice(MarketSide.Bid); }
        }

        /// <summary>
        /// Gets a flag indicating if current ask price is valid.
        /// </summary>
        public bool HasValidAskPrice
        {
            // Reads AskPriceType through the Offer case of HasValidPrice.
            get { return HasValidPrice(MarketSide.Offer); }
        }

        public bool HasValidPrices
        {
            // Both sides are joined into one price type by TradeHelper before the check.
            get { return HasValidPrice(MarketSide.Both); }
        }

        public bool HasValidPrice(MarketSide side)
        {
            // Any other side value leaves None, which is reported as invalid.
            var priceType = PriceType.None;

            switch (side)
            {
                case MarketSide.Offer:
                    priceType = AskPriceType;
                    break;

                case MarketSide.Bid:
                    priceType = BidPriceType;
                    break;

                case MarketSide.Both:
                    priceType = TradeHelper.GetJoinedPriceType(BidPriceType, AskPriceType);
                    break;
            }

            // Only Tradable, Review, TradableCross and Tick count as valid. Every other type is
            // invalid.
            return
                priceType == PriceType.Tradable ||
                priceType == PriceType.Review ||
                priceType == PriceType.TradableCross ||
                priceType == PriceType.Tick;
        }
    }
}
