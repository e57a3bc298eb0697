using System;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    /// <summary>
    /// Market depth contract. Besides PropertyChanged it raises three events, so listeners must
    /// detach from all of them.
    /// </summary>
    public interface IMarketDepthViewModel : IInstrumentProvider, INotifyPropertyChanged
    {
        event EventHandler MarketInfoUpdated;
        event EventHandler MarketDepthSupportUpdated;
        event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdated;

        /// <summary>
        /// Used to display market bid. Providing subscribed MarketInfo depth walking is applied
        /// </summary>
        Price MarketBid { get; }

        /// <summary>
        /// Used to display market ask. Providing subscribed MarketInfo depth walking is applied
        /// </summary>
        Price MarketAsk { get; }

        /// <summary>
        /// Used to display dealer bid. Providing subscribed MarketInfo depth walking is NOT applied
        /// </summary>
        Price DealerBid { get; }

        /// <summary>
        /// Used to display dealer ask. Providing subscribed MarketInfo depth walking is NOT applied
        /// </summary>
        Price DealerAsk { get; }
        /// <summary>
        /// Raw market info for each side, alongside the processed Price values above.
        /// </summary>
        MarketInfo BidInfo { get; }
        MarketInfo AskInfo { get; }
        int DisplayExchangeId { get; }

        /// <summary>
        /// Price type is reported per side, so bid and ask can differ.
        /// </summary>
        PriceType BidPriceType { get; }
        PriceType AskPriceType { get; }

        bool IsDmaPrice { get; }
        PriceAttributes PriceAttributes { get; }
        bool IsMarketDepthSupported { get; }

        #region Panel

        bool IsCollapsed { get; set; }
        #endregion

        /// <summary>
        /// Entry point for depth level changes. The caller passes the event args in rather than the
        /// model subscribing itself.
        /// </summary>
        void HandleMarketInfoLevelChanged(MarketDepthEventArgs marketDepthEventArgs);
    }
}
