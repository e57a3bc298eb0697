using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Event argument object that is provided to Event handlers
    /// </summary>
    [Serializable]
    public class FuturesStrategiesMarketDepthPriceUpdateEventArgs : MarketDepthPriceUpdateEventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public FuturesStrategiesMarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, PriceInfo priceInfo)
            :base(marketDepthInfo, priceInfo)
        {
        }
    }
}
