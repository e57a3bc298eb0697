using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Event argument object that is provided to Event handlers
    /// </summary>
    [Serializable]
    public class ForexMarketDepthPriceUpdateEventArgs : MarketDepthPriceUpdateEventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public ForexMarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, PriceInfo priceInfo)
            :base(marketDepthInfo, priceInfo)
        {
        }
    }
}
