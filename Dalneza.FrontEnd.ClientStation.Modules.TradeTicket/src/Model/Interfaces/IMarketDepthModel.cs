/*
 * Describes the model behind a market-depth view: bid and ask market info with price types and
 * attributes, a DMA price flag, whether depth is supported, and a collapsed flag. It signals
 * changes through three events, for market info, depth support and trade feed updates, in addition
 * to property-change notification.
 */
using System.ComponentModel;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IMarketDepthModel : IInstrumentProvider , INotifyPropertyChanged
    {
        event System.EventHandler MarketInfoUpdated;
        event System.EventHandler MarketDepthSupportUpdated;
        event System.EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdated;

        MarketInfo BidInfo { get; }
        MarketInfo AskInfo { get; }

        PriceType BidPriceType { get; }
        PriceType AskPriceType { get; }

        bool IsDmaPrice { get; }

        PriceAttributes PriceAttributes { get; }

        bool IsMarketDepthSupported { get; }

        bool MarketDepthPanelCollapsed { get; set; }

        /// <summary>
        /// The only method this interface declares; it takes a whole MarketDepthEventArgs in one
        /// call.
        /// </summary>
        void SetBuySellAmountOrderTypeAndPrice(MarketDepthEventArgs marketDepthEventArgs);
    }
}
