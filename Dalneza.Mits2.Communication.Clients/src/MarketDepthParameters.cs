/*
 * Market-depth snapshots and the price-update event data built from them. MarketDepthInfo pairs a
 * bid side and an ask side, each a MarketInfo. MarketDepthPriceUpdateEventArgs wraps one of these
 * and passes the bid and ask sides through. Its base, PriceUpdateEventArgs, copies the four fields
 * of a mutable PriceInfo at construction, so later edits to that PriceInfo do not reach an event
 * that was already built.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public sealed class MarketDepthInfo
    {
        private readonly MarketInfo _bidInfo;
        private readonly MarketInfo _askInfo;

        /// <summary>
        /// Both sides start as empty MarketInfo objects, so BidInfo, AskInfo and TotalMarketSize
        /// work without null checks and TotalMarketSize is 0.
        /// </summary>
        public MarketDepthInfo()
        {
            _bidInfo = new MarketInfo();
            _askInfo = new MarketInfo();
        }

        /// <summary>
        /// Stores the given MarketInfo objects as they are, with no copy, so this instance shares
        /// them with the caller.
        /// </summary>
        public MarketDepthInfo(MarketInfo bidInfo, MarketInfo askInfo)
        {
            _bidInfo = bidInfo;
            _askInfo = askInfo;
        }

        /// <summary>
        /// Each MarketInfo built here copies every level from its array, so later changes to the
        /// caller's arrays are not seen.
        /// </summary>
        public MarketDepthInfo(MarketLevelInfo[] bidInfo, MarketLevelInfo[] askInfo)
        {
            _bidInfo = new MarketInfo(bidInfo);
            _askInfo = new MarketInfo(askInfo);
        }

        /// <summary>
        /// Deep copy: both sides are rebuilt through the MarketInfo copy constructor, so the new
        /// instance shares no level objects with the source.
        /// </summary>
        public MarketDepthInfo(MarketDepthInfo source)
        {
            _bidInfo = new MarketInfo(source._bidInfo);
            _askInfo = new MarketInfo(source._askInfo);
        }

        public MarketInfo BidInfo
        {
            get { return _bidInfo; }
        }

        public MarketInfo AskInfo
        {
            get { return _askInfo; }
        }

        /// <summary>
        /// Sums the sizes over all levels on both sides. For example, bid sizes 5 and 3 with ask
        /// size 4 give 12.
        /// </summary>
        public int TotalMarketSize
        {
            get { return _bidInfo.TotalSize + _askInfo.TotalSize; }
        }
    }

    [Serializable]
    public abstract class MarketDepthPriceUpdateEventArgs : PriceUpdateEventArgs
    {
        private readonly MarketDepthInfo _marketDepthInfo;

        protected MarketDepthPriceUpdateEventArgs(MarketDepthInfo marketDepthInfo, PriceInfo priceInfo)
            : base(priceInfo)
        {
            _marketDepthInfo = marketDepthInfo;
        }

        public MarketDepthInfo MarketDepthInfo
        {
            get { return _marketDepthInfo; }
        }

        public MarketInfo BidInfo
        {
            get { return _marketDepthInfo.BidInfo; }
        }

        public MarketInfo AskInfo
        {
            get { return _marketDepthInfo.AskInfo; }
        }
    }

    /// <summary>
    /// A mutable holder for the four price fields, with public setters, that PriceUpdateEventArgs
    /// reads when it is created.
    /// </summary>
    public sealed class PriceInfo
    {
        public PriceInfo()
        {
            PriceTypeBid = PriceType.None;
            PriceTypeAsk = PriceType.None;
            // A default PriceInfo carries DataProvider.None (-1), a provider value
            // distinct from any real provider in the enum.
            DataProvider = DataProvider.None;
            DisplayExchangeId = 0;
        }

        public PriceInfo(PriceType priceTypeBid, PriceType priceTypeAsk, DataProvider dataProvider, int displayExchangeId)
        {
            PriceTypeBid = priceTypeBid;
            PriceTypeAsk = priceTypeAsk;
            DataProvider = dataProvider;
            DisplayExchangeId = displayExchangeId;
        }

        public PriceType PriceTypeBid { get; set; }
        public PriceType PriceTypeAsk { get; set; }
        public DataProvider DataProvider { get; set; }
        public int DisplayExchangeId { get; set; }
    }

    [Serializable]
    public abstract class PriceUpdateEventArgs : EventArgs
    {
        private readonly PriceType _priceTypeBid;
        private readonly PriceType _priceTypeAsk;
        private readonly DataProvider _dataProvider;
        private readonly int _displayExchangeId;

        /// <summary>
        /// Takes a copy of each field instead of keeping the PriceInfo reference, because PriceInfo
        /// can change after the event is built.
        /// </summary>
        protected PriceUpdateEventArgs(PriceInfo priceInfo)
        {
            _priceTypeBid = priceInfo.PriceTypeBid;
            _priceTypeAsk = priceInfo.PriceTypeAsk;
            _dataProvider = priceInfo.DataProvider;
            _displayExchangeId = priceInfo.DisplayExchangeId;
        }

        public PriceType PriceTypeBid
        {
            get { return _priceTypeBid; }
        }

        public PriceType PriceTypeAsk
        {
            get { return _priceTypeAsk; }
        }

        public DataProvider DataProvider
        {
            get { return _dataProvider; }
        }

        public int DisplayExchangeId
        {
            get { return _displayExchangeId; }
        }
    }
}
