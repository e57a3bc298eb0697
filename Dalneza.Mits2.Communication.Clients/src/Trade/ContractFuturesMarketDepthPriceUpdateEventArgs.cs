using System;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
    /// <summary>
    /// Event argument object that is provided to Event handlers
    /// </summary>
    [Serializable]
    public class ContractFuturesMarketDepthPriceUpdateEventArgs : MarketDepthPriceUpdateEventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        public ContractFuturesMarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, PriceInfo priceInfo)
            :base(marketDepthInfo, priceInfo)
        {
        }
    }
}
