/*
 * Event argument types that carry forex option greeks, stock order prices, and stock market depth
 * with a last traded price to event handlers. Each type takes all its values in its constructor
 * and exposes them through properties with no public setter. The two price types pass PriceInfo to
 * their base classes, and the depth type also passes its MarketDepthInfo. None of them checks its
 * values, so ranges and NaN handling are left to the code that builds or reads them.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    #region ForexOptionInfoUpdateEventArgs
    /// <summary>
    /// Arguments to forex option change event
    /// </summary>
    [Serializable]
    public class ForexOptionInfoUpdateEventArgs : EventArgs
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ForexOptionInfoUpdateEventArgs(double delta,
                                              double gamma,
                                              double theta,
                                              double vega,
                                              double midVol)
        {
            // The values are stored as given, with midVol kept under the name MidVolatility.
            Delta = delta;
            Gamma = gamma;
            Theta = theta;
            Vega = vega;
            MidVolatility = midVol;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Option's delta
        /// </summary>
        public double Delta { get; private set; }

        /// <summary>
        /// Option's gamma
        /// </summary>
        public double Gamma { get; private set; }

        /// <summary>
        /// Option's theta
        /// </summary>
        public double Theta { get; private set; }

        /// <summary>
        /// Option's vega
        /// </summary>
        public double Vega { get; private set; }

        /// <summary>
        /// Option's mid volatility
        /// </summary>
        public double MidVolatility { get; private set; }

        #endregion
    }
    #endregion

    #region StockOrderPriceUpdateEventArgs
    /// <summary>
    /// Arguments to price change event
    /// </summary>
    [Serializable]
    public class StockOrderPriceUpdateEventArgs : PriceUpdateEventArgs
    {
        #region Constructors

        /// <summary>
        /// constructor of object StockOrderPriceUpdateEventArgs
        /// </summary>
        public StockOrderPriceUpdateEventArgs(double costSell, double costBuy, 
                                         double marketBid, double marketAsk, 
                                         string currency, DateTime valueDate,
                                         double priceToContractFactor, double roundingPipSize,
                                         PriceFactors maxInMarket, PriceFactors maxFromMarket,
                                         bool delayedPrices, bool modifiedPrices, 
                                         bool marketClosed, PriceInfo priceInfo, bool marketDepthSupported)  : base(priceInfo)
        {
            // Many parameters sit side by side with the same type, so swapping costSell with
            // costBuy or marketBid with marketAsk still compiles; each value is stored under the
            // name of its parameter.
            CostSell = costSell;
            CostBuy = costBuy;
            MarketBid = marketBid;
            MarketAsk = marketAsk;
            Currency = currency;
            ValueDate = valueDate;
            PriceToContractFactor = priceToContractFactor;
            RoundingPipSize = roundingPipSize;
            DelayedPrices = delayedPrices;
            ModifiedPrices = modifiedPrices;
            MarketClosed = marketClosed;
            MaxInMarket = maxInMarket;
            MaxFromMarket = maxFromMarket;
            MarketDepthSupported = marketDepthSupported;
        }

        #endregion

        #region Properties

        /// <summary>
        /// CostSell
        /// </summary>
        public double CostSell { get; }

        /// <summary>
        /// CostBuy
        /// </summary>
        public double CostBuy { get; }

        /// <summary>
        /// MarketBid
        /// </summary>
        public double MarketBid { get; }

        /// <summary>
        /// MarketAsk
        /// </summary>
        public double MarketAsk { get; }

        /// <summary>
        /// Currency
        /// </summary>
        public string Currency { get; }

        /// <summary>
        /// ValueDate
        /// </summary>
        public DateTime ValueDate { get; }

        /// <summary>
        /// Get-only auto-properties can be set only in the constructor, so an instance does not
        /// change after it is created.
        /// </summary>
        public double PriceToContractFactor { get; }

        public double RoundingPipSize { get; }

        public bool DelayedPrices { get; }

        public bool ModifiedPrices { get; }

        public bool MarketClosed { get; }

        /// <summary>
        /// The two PriceFactors values are passed through exactly as the caller gave them.
        /// </summary>
        public PriceFactors MaxInMarket { get; }

        public PriceFactors MaxFromMarket { get; }

        public bool MarketDepthSupported { get; }
        #endregion
    }
    #endregion

    #region StockMarketDepthPriceUpdateEventArgs
    /// <summary>
    /// Arguments to price change event including Stock market depth
    /// </summary>
    [Serializable]
    public class StockMarketDepthPriceUpdateEventArgs : MarketDepthPriceUpdateEventArgs
    {
        #region Constructors
        /// <summary>
        /// Constructor of StockMarketDepthPriceUpdateEventArgs
        /// </summary>
        public StockMarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, double lastTradedPrice, PriceInfo priceInfo) : base(marketDepthInfo, priceInfo)
        {
            // Only the last traded price is stored here; the depth data and price info are handled
            // by MarketDepthPriceUpdateEventArgs.
            LastTradedPrice = lastTradedPrice;
        }
        #endregion

        #region Properties
        /// <summary>
        /// LastTradedPrice
        /// </summary>
        public double LastTradedPrice { get; }
        #endregion
    }
    #endregion
}
