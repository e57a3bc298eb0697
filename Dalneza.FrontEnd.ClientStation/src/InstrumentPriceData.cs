/*
 * Keeps the latest market state of one instrument and builds it from streamed feed records. Each
 * Update overload walks a batch of field/value pairs. It writes each one either into a FeedPrice
 * object (bid, ask, last traded, last price, boxed, high, low, mid) or into a plain double that
 * stays NaN until the feed supplies it. A null batch clears everything. The bid and ask price
 * types live on the bid and ask FeedPrice objects, and every change to them re-derives the types
 * of the other FeedPrice objects through TradeHelper. Readers then query properties such as
 * PriceAttributes, DelayedPrices and the option Greeks, some of which are computed from several
 * fields at read time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.PriceFeed;
using Dalneza.Mits2.Communication.Clients.Trade;
using System.Globalization;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Holds a specfic instrument data (prices)
    /// </summary>
    public class InstrumentPriceData
    {
        #region PrivateFields

        /// <summary>
        /// Not null after construction, because both constructors substitute NoInstrument for null.
        /// Its Type decides the option flags, the default delay and the CFD and crypto special
        /// cases in Update.
        /// </summary>
        private readonly Mits2.Communication.Clients.InstrumentData _instrumentData;

        // updated values from server
        private readonly FeedPrice _bid;
        /// <summary>
        /// Like _bid above, each FeedPrice is created once in a constructor with this instance as
        /// owner and is only changed afterwards. The Delay setter and the PriceTypeBid and
        /// PriceTypeAsk setters fan out to these objects.
        /// </summary>
        private readonly FeedPrice _ask;
        private readonly FeedPrice _mid;
        private readonly FeedPrice _lastTraded;
        /// <summary>
        /// Kept apart from _lastTraded. The PriceFeedData overload writes only this one, while the
        /// FeedData overload writes both, each from its own field.
        /// </summary>
        private readonly FeedPrice _lastPrice;
        private readonly FeedPrice _high;
        private readonly FeedPrice _low;
        private readonly FeedPrice _boxedPrice;
        /// <summary>
        /// NaN marks a value the feed has not supplied yet, and ClearPrices restores it. Test with
        /// double.IsNaN, because NaN never compares equal to itself.
        /// </summary>
        private double _open = double.NaN;
        private double _volume = double.NaN;
        private double _openInterest = double.NaN;
        /// <summary>
        /// Has no initializer. Both constructors assign it through the Delay setter, which also
        /// pushes the value into the FeedPrice objects.
        /// </summary>
        private double _delay;
        private double _costSell = double.NaN;
        private double _costBuy = double.NaN;
        /// <summary>
        /// Percent and net change are stored as sent by the feed; nothing in this class derives
        /// them from open or close.
        /// </summary>
        private double _percentChanged = double.NaN;
        private double _netChanged = double.NaN;
        private double _lastClose = double.NaN;
        /// <summary>
        /// DateTime.MinValue stands for no time received. Feed timestamps of zero or below are also
        /// mapped to it.
        /// </summary>
        private DateTime _lastUpdated = DateTime.MinValue;
        private DateTime _lastPriceUpdated = DateTime.MinValue;
        /// <summary>
        /// Written only by the PriceFeedField.Tradable case, which sets it true when the value is
        /// exactly 1. GetPriceType reports Indicative while it is false.
        /// </summary>
        private bool _tradable;

        private double _bidSize = double.NaN;
        private double _askSize = double.NaN;

        private double _askYield = double.NaN;
        private double _bidYield = double.NaN;

        /// <summary>
        /// Fixed by SetInstrumentTypeLocalStates in the constructors. They decide which Greek
        /// fields each Update overload accepts, so Greeks for other instrument types stay NaN.
        /// </summary>
        private bool _isContractOption;
        private bool _isForexOption;

        // option pricing
        private double _volatilityBid = double.NaN;
        private double _volatilityAsk = double.NaN;
        private double _volatilityMid = double.NaN;
        private double _delta = double.NaN;
        private double _gamma = double.NaN;
        private double _vega = double.NaN;
        private double _rho = double.NaN;
        private double _theta = double.NaN;
        /// <summary>
        /// Written only by the FeedData overload's PhiForex case, so it stays NaN for contract
        /// options.
        /// </summary>
        private double _phi = double.NaN;

        // CFD spot price
        private double _spotAsk = double.NaN;
        /// <summary>
        /// Written only by the FeedData overload. _spotMid is recalculated whenever either side
        /// arrives and stays NaN until both have, because NaN propagates through the sum.
        /// </summary>
        private double _spotBid = double.NaN;
        private double _spotMid = double.NaN;

        /// <summary>
        /// Exposed as DisplayExchangeId and set from the SuppressSizeTriangle field. Only the
        /// PriceFeedData overload forces it to -1 for CFD and crypto.
        /// </summary>
        private int _displayExchangeId;
        
        /// <summary>
        /// Taken from the PricesManipulated bit of the attribute mask and read by ModifiedPrices.
        /// ClearPrices leaves it unchanged.
        /// </summary>
        private bool _manipulatedPrices;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PriceData class
        /// </summary>
        /// <param name="instrumentData">The instrument associated with this price data.</param>
        public InstrumentPriceData(Mits2.Communication.Clients.InstrumentData instrumentData)
        {
            // Substituting NoInstrument keeps InstrumentData non-null, so the type checks in
            // Update and SetInstrumentTypeLocalStates can dereference it directly.
            _instrumentData = instrumentData ?? Mits2.Communication.Clients.InstrumentData.NoInstrument;
            // Must run after _instrumentData is assigned, because it reads the instrument's Type.
            SetInstrumentTypeLocalStates();
            // The FeedPrice objects must exist before the Delay and price-type setters run, since
            // those setters call into them. _mid is created before PriceTypeBid is assigned
            // because that setter also updates _mid.
            _bid = new FeedPrice(this, MarketSide.Bid, false);
            _ask = new FeedPrice(this, MarketSide.Ask, false);
            _lastTraded = new FeedPrice(this, MarketSide.LastTraded, true);
            _lastPrice = new FeedPrice(this, MarketSide.LastTraded, true);
            _boxedPrice = new FeedPrice(this, MarketSide.LastTraded, false);
            _high = new FeedPrice(this, MarketSide.LastTraded, false);
            _low = new FeedPrice(this, MarketSide.LastTraded, false);
            // Both DMA flags start false until an attribute field arrives. ClearPrices resets only
            // IsForexDmaPrice.
            IsDmaAccount = false;
            IsForexDmaPrice = false;
            // The Delay setter pushes the default into the seven FeedPrice objects built above. It
            // does not touch _mid, which is why _mid can be created after this line.
            Delay = GetDefaultDelay();
            _mid = new FeedPrice(this, MarketSide.LastTraded, false);
            // Assigning through the private setters also re-derives the types of the last, boxed,
            // high, low and mid objects from Undefined.
            PriceTypeBid = PriceType.Undefined;
            PriceTypeAsk = PriceType.Undefined;
        }

        /// <summary>
        /// Copy constructor. Each FeedPrice is rebuilt from its counterpart with the new instance
        /// as owner, and the scalar prices, sizes, times, yields and Greeks are copied by value.
        /// Spot prices, the manipulated flag, the display exchange id, the order-limit flags and
        /// CurrentPriceReceived are not copied and start at their defaults. The source is
        /// dereferenced directly, so it must not be null.
        /// </summary>
        public InstrumentPriceData(InstrumentPriceData instrumentPrice)
        {
            _instrumentData = instrumentPrice._instrumentData ?? Mits2.Communication.Clients.InstrumentData.NoInstrument;
            // The option flags are recomputed from the shared instrument rather than copied. The
            // result is the same because the instrument is the same.
            SetInstrumentTypeLocalStates();
            _bid = new FeedPrice(this, instrumentPrice._bid);
            _ask = new FeedPrice(this, instrumentPrice._ask);
            _lastTraded = new FeedPrice(this, instrumentPrice._lastTraded);
            _lastPrice = new FeedPrice(this, instrumentPrice._lastPrice);
            _boxedPrice = new FeedPrice(this, instrumentPrice._boxedPrice);
            _high = new FeedPrice(this, instrumentPrice._high);
            _low = new FeedPrice(this, instrumentPrice._low);
            _costBuy = instrumentPrice._costBuy;
            _costSell = instrumentPrice._costSell;
            _bidSize = instrumentPrice._bidSize;
            _askSize = instrumentPrice._askSize;
            _lastUpdated = instrumentPrice._lastUpdated;
            _lastPriceUpdated = instrumentPrice._lastPriceUpdated;
            _open = instrumentPrice._open;
            _percentChanged = instrumentPrice._percentChanged;
            _netChanged = instrumentPrice._netChanged;
            _volume = instrumentPrice._volume;
            _openInterest = instrumentPrice._openInterest;
            _lastClose = instrumentPrice._lastClose;
            // Set through the property so the copied delay also reaches the new FeedPrice objects.
            Delay = instrumentPrice._delay;
            _tradable = instrumentPrice._tradable;
            IsDmaAccount = instrumentPrice.IsDmaAccount;
            IsForexDmaPrice = instrumentPrice.IsForexDmaPrice;
            _askYield = instrumentPrice._askYield;
            _bidYield = instrumentPrice._bidYield;
            _mid = new FeedPrice(this, instrumentPrice._mid);
            _volatilityBid = instrumentPrice._volatilityBid;
            _volatilityAsk = instrumentPrice._volatilityAsk;
            _volatilityMid = instrumentPrice._volatilityMid;
            _delta = instrumentPrice._delta;
            _gamma = instrumentPrice._gamma;
            _vega = instrumentPrice._vega;
            _rho = instrumentPrice._rho;
            _theta = instrumentPrice._theta;
            _phi = instrumentPrice._phi;
            // Whatever types the FeedPrice copies carried, these assignments leave bid and ask at
            // Undefined. The dependent objects are then re-derived from Undefined.
            PriceTypeBid = PriceType.Undefined;
            PriceTypeAsk = PriceType.Undefined;
        }
        #endregion


        #region Public Properties

        public Mits2.Communication.Clients.InstrumentData InstrumentData
        {
            get { return _instrumentData; }
        }

        public int DisplayExchangeId
        {
            get { return _displayExchangeId; }
        }

        /// <summary>
        /// Gets LastUpdated - the time which corresponds to the time at which the information given in this record is valid.
        /// </summary>
        public DateTime LastUpdated
        {
            // Set from the UpdateTime fields of either feed. It stays DateTime.MinValue until a
            // positive timestamp arrives.
            get { return _lastUpdated; }
        }

        /// <summary>
        /// Gets LastPriceUpdated - the time which corresponds to the time at which the information given in last price was changed.
        /// </summary>
        public DateTime LastPriceUpdated
        {
            // Reset to MinValue for CFD and crypto whenever a last-price time field arrives,
            // matching their cleared last price.
            get { return _lastPriceUpdated; }
        }

        /// <summary>
        /// Gets the current Ask.
        /// </summary>
        public FeedPrice Ask
        {
            get { return _ask; }
        }

        /// <summary>
        /// Gets the current Bid.
        /// </summary>
        public FeedPrice Bid
        {
            get { return _bid; }
        }

        /// <summary>
        /// Gets the current AskSize.
        /// </summary>
        public double AskSize
        {
            get { return _askSize; }
        }
        
        /// <summary>
        /// Gets the current BidSize.
        /// </summary>
        public double BidSize
        {
            get { return _bidSize; }
        }

        // option pricing properties
        public double VolatilityBid
        {
            get { return _volatilityBid; }
        }

        public double VolatilityAsk
        {
            get { return _volatilityAsk; }
        }

        public double VolatilityMid
        {
            get { return _volatilityMid; }
        }

        public double Delta
        {
            get { return _delta; }
        }

        public double Gamma
        {
            // For forex options the stored gamma is scaled at read time by 0.01 and by the spot
            // mid. For example, gamma 2 with spot mid 1.1 gives 0.022. The spot mid is NaN until
            // both spot sides arrive, so the result is NaN until then.
            get { return _isForexOption ? .01*_gamma * _spotMid : _gamma; }
        }

        public double Vega
        {
            // For forex options the stored value is scaled by 0.01 on read, so 15 becomes 0.15.
            // Contract options return it unchanged.
            get { return _isForexOption ? .01*_vega : _vega; }
        }

        public double Rho
        {
            get { return _rho; }
        }

        public double Theta
        {
            get { return _theta; }
        }

        public double Phi
        {
            get { return _phi; }
        }

        /// <summary>
        /// Gets the current last price.
        /// </summary>
        public FeedPrice LastTraded
        {
            get { return _lastTraded; }
        }

        public FeedPrice LastPrice
        {
            get { return _lastPrice; }
        }

        /// <summary>
        /// Gets the current high price of the day.
        /// </summary>
        public FeedPrice High
        {
            get { return _high; }
        }

        /// <summary>
        /// Gets the current low price of the day.
        /// </summary>
        public FeedPrice Low
        {
            get { return _low; }
        }

        public FeedPrice BoxedPrice
        {
            get { return _boxedPrice; }
        }

        /// <summary>
        /// Gets the percent changed.
        /// </summary>
        public double PercentChanged
        {
            get { return _percentChanged; }
        }

        /// <summary>
        /// Gets the volume.
        /// </summary>
        public double Volume
        {
            get { return _volume; }
        }

        /// <summary>
        /// Gets the open interest.
        /// </summary>
        public double OpenInterest
        {
            get { return _openInterest; }
        }

        /// <summary>
        /// Gets the net change.
        /// </summary>
        public double NetChange
        {
            get { return _netChanged; }
        }

        /// <summary>
        /// Gets the open.
        /// </summary>
        public double Open
        {
            get { return _open; }
        }

        /// <summary>
        /// Gets the amount of delay in the price feed.
        /// </summary>
        public double Delay
        {
            get { return _delay; }
            // Only the constructors, ClearPrices and the Timer and Delay feed fields change it.
            // Every change is pushed to the bid, ask, last traded, last price, boxed, high and low
            // objects so they share the same delay.
            private set
            {
                _delay = value;
                _bid.SetDelay(value);
                _ask.SetDelay(value);
                _lastTraded.SetDelay(value);
                _lastPrice.SetDelay(value);
                _boxedPrice.SetDelay(value);
                _high.SetDelay(value);
                _low.SetDelay(value);
            }
        }

        /// <summary>
        /// Gets the cost per share it takes to buy this instrument.
        /// </summary>
        public double CostBuy
        {
            get { return _costBuy; }
        }

        /// <summary>
        /// Gets the cost per share it takes to sell this instrument.
        /// </summary>
        public double CostSell
        {
            get { return _costSell; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a dma account.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is a DMA account; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDmaAccount { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this price is a forex dma price
        /// </summary>
        /// <returns>
        ///    <c>true</c> if this instance is a DMA price of FOREX instrument type; otherwise, <c>false</c>.
        /// </returns>
        public bool IsForexDmaPrice { get; set; }

        /// <summary>
        /// Gets a value indicating whether the order value exceeded the warning limit.
        /// </summary>
        public bool LargeOrderValueWarning { get; set; }

        /// <summary>
        /// Gets a value indicating whether the order amount exceeded the error limit.
        /// </summary>
        public bool LargeOrderAmountError { get; set; }

        /// <summary>
        /// Gets a value indicating whether there is delayed prices.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [delayed prices]; otherwise, <c>false</c>.
        /// </value>
        public bool DelayedPrices
        {
            get
            {
                // Only a strictly positive delay counts. The default of -1 for non-forex types and
                // 0 for forex types both read as not delayed.
                return Delay > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is modified prices (P3 case 10772).
        /// </summary>
        /// <value>
        ///     <c>true</c> if [modified prices]; otherwise, <c>false</c>.
        /// </value>
        public bool ModifiedPrices
        {
            get
            {
                // Needs all three conditions: a DMA account, the manipulated bit from the latest
                // attribute mask, and an instrument type that shares a flag with Equities or
                // Futures. The bitwise test works because InstrumentTypes values are combined as
                // flags.
                return IsDmaAccount && _manipulatedPrices && (InstrumentData.Type & (InstrumentTypes.Equities | InstrumentTypes.Futures)) != 0;
            }
        }

        /// <summary>
        /// Gets the price attributes applicable to this instance of price data
        /// </summary>
        /// <value>
        /// The price attributes.
        /// </value>
        public PriceAttributes PriceAttributes
        {
            get
            {
                // Recomputed on every read from the current state. Bid and ask values written
                // during Update therefore take the attributes as they stand at that point in the
                // batch, and a PriceAttribute field later in the same batch does not affect them.
                PriceAttributes priceAttributes = PriceAttributes.None;

                if (DelayedPrices)
                {
                    priceAttributes |= PriceAttributes.Delayed;
                }

                if (ModifiedPrices)
                {
                    priceAttributes |= PriceAttributes.Modified;
                }

                if (InstrumentData != null && !InstrumentData.IsTradable)
                {
                    priceAttributes |= PriceAttributes.NotTradable;
                }

                // For DMA accounts, only CFDs on stock are marked Indicative by this branch.
                if (IsDmaAccount && InstrumentData != null && InstrumentData.Type == InstrumentTypes.CfdOnStock)
                {
                    priceAttributes |= PriceAttributes.Indicative;
                }

                if(InstrumentData != null)
                {
                    // Uses exact equality, unlike the flag tests below. These two types also have
                    // their last price and last-price time blanked in Update.
                    if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                    {
                        priceAttributes |= PriceAttributes.SuppressLastSize;
                    }
                }

                // Forex and precious-metal types get Indicative when the forex DMA bit is set, and
                // SuppressLastSize otherwise. The two branches are exclusive, so each such type
                // always receives exactly one of the two flags.
                if (IsForexDmaPrice && InstrumentData != null && (InstrumentData.Type & (InstrumentTypes.Forex | InstrumentTypes.PreciousMetal)) != 0)
                {
                    priceAttributes |= PriceAttributes.Indicative;
                }

                if (!IsForexDmaPrice && InstrumentData != null && (InstrumentData.Type & (InstrumentTypes.Forex | InstrumentTypes.PreciousMetal)) != 0)
                {
                    priceAttributes |= PriceAttributes.SuppressLastSize;
                }

                // Example: a non-tradable forex instrument with delay 5 and no forex DMA bit
                // yields Delayed, NotTradable and SuppressLastSize.
                return priceAttributes;
            }
        }

        /// <summary>
        /// Gets the last close.
        /// </summary>
        public double LastClose
        {
            get { return _lastClose; }
        }

        /// <summary>
        /// Gets the ask yield.
        /// </summary>
        public double AskYield
        {
            get { return _askYield; }
        }

        /// <summary>
        /// Gets the bid yield.
        /// </summary>
        public double BidYield
        {
            get { return _bidYield; }
        }
     

        /// <summary>
        /// Gets the mid value
        /// </summary>
        public FeedPrice Mid
        {
            get { return _mid; }
        }

        #endregion





        #region Public and Internal Methods

        /// <summary>
        /// Clears the prices.
        /// </summary>
        public void ClearPrices()
        {
            // Returns values to the state of a fresh instance. The exceptions are IsDmaAccount,
            // the manipulated flag, the display exchange id and the order-limit flags, which keep
            // their last feed values. Delay goes back to the type default and both price types to
            // Undefined, which also resets the dependent FeedPrice types.
            _bid.Clear();
            _ask.Clear();
            _lastTraded.Clear();
            _lastPrice.Clear();
            _boxedPrice.Clear();
            _high.Clear();
            _low.Clear();
            _open = double.NaN;
            _volume = double.NaN;
            _openInterest = double.NaN;
            Delay = GetDefaultDelay();
            _costSell = double.NaN;
            _costBuy = double.NaN;
            _tradable = false;
            PriceTypeBid = PriceType.Undefined;
            PriceTypeAsk = PriceType.Undefined;
            _percentChanged = double.NaN;
            _netChanged = double.NaN;
            _lastClose = double.NaN;
            _lastUpdated = DateTime.MinValue;
            _lastPriceUpdated = DateTime.MinValue;
            _bidSize = double.NaN;
            _askSize = double.NaN;
            IsForexDmaPrice = false;
            _askYield = double.NaN;
            _bidYield = double.NaN;
            _mid.Clear();

            // clear option pricing
            _volatilityBid = double.NaN;
            _volatilityAsk = double.NaN;
            _volatilityMid = double.NaN;
            _delta = double.NaN;
            _gamma = double.NaN;
            _vega = double.NaN;
            _rho = double.NaN;
            _theta = double.NaN;
            _phi = double.NaN;

            // Clear CFD spot prices
            _spotAsk = double.NaN;
            _spotBid = double.NaN;
            _spotMid = double.NaN;

            // Lets callers tell an emptied instance from one that has taken in at least one Update
            // batch.
            CurrentPriceReceived = false;
        }

        /// <summary>
        /// Clears the price movements.
        /// </summary>
        public void ClearPriceMovements()
        {
            // Resets only the movement state of all eight FeedPrice objects; their values are left
            // as they are.
            _bid.ClearMovement();
            _ask.ClearMovement();
            _high.ClearMovement();
            _low.ClearMovement();
            _lastTraded.ClearMovement();
            _lastPrice.ClearMovement();
            _boxedPrice.ClearMovement();
            _mid.ClearMovement();
        }


        /// <summary>
        /// Updates the InstrumentPriceData with the specified information
        /// </summary>
        /// <param name="dataList">
        /// The message which contains new data to assigned to this instrument.
        /// </param>
        public void Update(IEnumerable<PriceFeedData> dataList)
        {
            // A null batch is treated as a disconnect. ClearPrices first sets the types to
            // Undefined, and they are then overridden with NotAvailable, so callers can tell a
            // dropped feed from a fresh instance. CurrentPriceReceived stays false on this path.
            if (dataList == null)
            {
                // Support clearing price data passed in via a null value.
                // Mainly used to handle quotation server disconnects where no status update is received via the datafeed
                ClearPrices();
                // clear proce types
                PriceTypeBid = PriceType.NotAvailable;
                PriceTypeAsk = PriceType.NotAvailable;
                return;
            }

            // Set when a price-type field in this batch stored a synthetic or CfdOnFutures type
            // directly. This stops the recomputation after the loop from overwriting it.
            bool bidPriceTypeUpdatedFeds = false;
            bool askPriceTypeUpdatedFeds = false;
            //to keep track of changes to the bid\ask value, as only actual changes of the bid\ask values should trigger the changes in Bid\Ask move 
            bool? bidChanged = null;
            // Null means that side did not appear in this batch; otherwise it holds whether its
            // FeedPrice reported a real change. If a side appears more than once, the last
            // occurrence wins.
            bool? askChanged = null;
            // Fields are applied in batch order, and some cases read state set by earlier ones,
            // such as PriceAttributes and the price types. The order of fields within a batch can
            // therefore change the result.
            foreach (var d in dataList)
            {

                double val = d.Value;
                var feedField = d.Field;
                switch (feedField)
                {
                    case PriceFeedField.Bid:
                        // Passes the attributes as computed at this moment. The last argument is
                        // false here, while last price, boxed, high, low and mid pass true in this
                        // overload.
                        _bid.SetValue(val, PriceAttributes, false);
                        bidChanged = _bid.IsChanged;
                        break;
                    case PriceFeedField.Ask:
                        _ask.SetValue(val, PriceAttributes, false);
                        askChanged = _ask.IsChanged;
                        break;
                    case PriceFeedField.PercentChanged:
                        _percentChanged = val;
                        break;
                    case PriceFeedField.Change:
                        _netChanged = val;
                        break;
                    case PriceFeedField.LastPrice:
                        // CFD and crypto have no trades, so any incoming last price is cleared
                        // rather than stored.
                        if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                        {
                            // don't set last for cfd or crypto
                            _lastPrice.Clear();
                        }
                        else
                        {
                            // The type is set before the value, so the value is recorded under the
                            // type derived from the current bid and ask types.
                            _lastPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                            _lastPrice.SetValue(val, PriceAttributes, true);
                        }
                        break;

                    case PriceFeedField.BoxedPrice:
                        _boxedPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                        _boxedPrice.SetValue(val, PriceAttributes.None, true);
                        break;

                    case PriceFeedField.HighPrice:
                        // High takes its type from the bid type and low from the ask type.
                        _high.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeBid));
                        _high.SetValue(val, PriceAttributes.None, true);
                        break;
                    case PriceFeedField.LowPrice:
                        _low.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeAsk));
                        _low.SetValue(val, PriceAttributes.None, true);
                        break;
                    case PriceFeedField.Timer:
                        // Goes through the Delay setter, so every FeedPrice receives the new delay
                        // too.
                        Delay = val;
                        break;
                    case PriceFeedField.Tradable:
                        // Only exactly 1 makes the instrument tradable. Any other value, including
                        // 2 or NaN, makes it not tradable.
                        _tradable = val == 1;
                        break;
                    case PriceFeedField.FundingCostSell: //for FX orders: funding cost + commission per 100M USD
                        
                        _costSell = val;
                        break;
                    case PriceFeedField.FundingCostBuy:
                        _costBuy = val;
                        break;
                    case PriceFeedField.OpenPrice:
                        _open = val;
                        break;
                    case PriceFeedField.Volume:
                        _volume = val;
                        break;
                    case PriceFeedField.OpenInterest:
                        _openInterest = val;
                        break;
                    case PriceFeedField.Close:
                        _lastClose = val;
                        break;
                    case PriceFeedField.UpdateTime:
                        try
                        {
                            // A zero or negative timestamp means no time. A conversion that throws
                            // ArgumentException is logged, and the previous time is kept.
                            if (d.Value > 0)
                            {
                                _lastUpdated = d.ValueAsDateTime;
                            }
                            else
                            {
                                _lastUpdated = DateTime.MinValue;
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            ClientStation.Log.Debug("InstrumentPriceData.Update(UpdateTime)", ex);
                        }
                        break;
                    case PriceFeedField.LastPriceUpdateTime:
                        // For CFD and crypto the time is reset whatever value arrives, matching
                        // the cleared last price.
                        if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                        {
                            // don't set as cfd trades don't have trades...just a price and time of price
                            _lastPriceUpdated = DateTime.MinValue;
                        }
                        else if (d.Value > 0)
                        {
                            _lastPriceUpdated = d.ValueAsDateTime;
                        }
                        else
                        {
                            _lastPriceUpdated = DateTime.MinValue;
                        }
                        break;
                    case PriceFeedField.BidSize:
                        _bidSize = val;
                        break;
                    case PriceFeedField.AskSize:
                        _askSize = val;
                        break;
                    case PriceFeedField.PriceAttribute:
                        // The value is truncated to int before being read as a bit mask, so any
                        // fractional part is dropped.
                        TradeDataAttributes mask = (TradeDataAttributes)(int)d.Value;

                        IsDmaAccount = (mask & TradeDataAttributes.AccountIsMMOrDMA) != 0;
                        IsForexDmaPrice = (mask & TradeDataAttributes.IsForexDMA) != 0;
                        _manipulatedPrices = (mask & TradeDataAttributes.PricesManipulated) != 0;
                        
                        // These two order-limit flags are read only from this overload's attribute
                        // field. The FeedData overload does not set them.
                        LargeOrderValueWarning = ((mask & TradeDataAttributes.ExceedsValueLimit) == TradeDataAttributes.ExceedsValueLimit);
                        LargeOrderAmountError = ((mask & TradeDataAttributes.ExceedsAmountLimit) == TradeDataAttributes.ExceedsAmountLimit);
                        break;

                    case PriceFeedField.BidAskPriceType:
                        int bidPriceTypeCode = (int)val;
                        // Codes outside the PriceType enum are reported to the monitor and
                        // otherwise ignored, so the current types remain.
                        if (!Enum.IsDefined(typeof(PriceType), bidPriceTypeCode))
                        {
                            PriceTypeHelper.AddMonitorMessage(string.Format("InstrumentPriceData.Update: Illegal PriceType value received from FEDS = {0}", val));
                        }
                        else
                        {
                            var priceType = (PriceType) bidPriceTypeCode;

                            // A type from the feed is stored only for CfdOnFutures instruments or
                            // when it is one of the two synthetic types. Other types are only
                            // passed to CheckNewPriceTypeFromFeds for comparison and are later
                            // replaced by GetPriceType.
                            if (InstrumentData.Type == InstrumentTypes.CfdOnFutures || priceType == PriceType.CFDSynthetic || priceType == PriceType.CFDSyntheticFixedSpread)  // keep cfd and synthetics synthetic
                            {
                                PriceTypeBid = priceType;
                                bidPriceTypeUpdatedFeds = true;
                                PriceTypeAsk = priceType;
                                askPriceTypeUpdatedFeds = true;
                            }
                            // Called for every defined code, whether stored or not, together with
                            // the type computed from the current bid, ask and tradable state.
                            PriceTypeHelper.CheckNewPriceTypeFromFeds(priceType, GetPriceType(), "InstrumentPriceData.Update", InstrumentData.Symbol, InstrumentData.Type, _ask.RawValue, _bid.RawValue);
                        }
                        break;
                    case PriceFeedField.BidPriceType:
                        // This case updates only the bid type, whatever the local variable is
                        // called.
                        int askPriceTypeCode = (int)val;
                        if (!Enum.IsDefined(typeof(PriceType), askPriceTypeCode))
                        {
                            PriceTypeHelper.AddMonitorMessage(string.Format("InstrumentPriceData.Update: Illegal PriceType value received from FEDS = {0}", val));
                        }
                        else
                        {
                            var priceType = (PriceType) askPriceTypeCode;

                            if (InstrumentData.Type == InstrumentTypes.CfdOnFutures || priceType == PriceType.CFDSynthetic || priceType == PriceType.CFDSyntheticFixedSpread)  // keep cfd and synthetics synthetic
                            {
                                PriceTypeBid = priceType;
                                bidPriceTypeUpdatedFeds = true;
                            }
                            PriceTypeHelper.CheckNewPriceTypeFromFeds(priceType, GetPriceType(), "InstrumentPriceData.Update", InstrumentData.Symbol, InstrumentData.Type, _ask.RawValue, _bid.RawValue);
                        }
                        break;
                    case PriceFeedField.AskPriceType:
                        int askPriceTypeCFD = (int)val;
                        if (!Enum.IsDefined(typeof(PriceType), askPriceTypeCFD))
                        {
                            PriceTypeHelper.AddMonitorMessage(string.Format("InstrumentPriceData.Update: Illegal PriceType value received from FEDS = {0}", val));
                        }
                        else
                        {
                            var priceType = (PriceType) askPriceTypeCFD;

                            if (InstrumentData.Type == InstrumentTypes.CfdOnFutures || priceType == PriceType.CFDSynthetic || priceType == PriceType.CFDSyntheticFixedSpread)  // keep cfd and synthetics synthetic
                            {
                                PriceTypeAsk = priceType;
                                askPriceTypeUpdatedFeds = true;
                            }
                            PriceTypeHelper.CheckNewPriceTypeFromFeds(priceType, GetPriceType(), "InstrumentPriceData.Update", InstrumentData.Symbol, InstrumentData.Type, _ask.RawValue, _bid.RawValue);
                        }
                        break;
                    case PriceFeedField.AskYield:
                        _askYield = val;
                        break;
                    case PriceFeedField.BidYield:
                        _bidYield = val;
                        break;

                    case PriceFeedField.MidRaw:
                        // Mid takes its type from both sides before the value is stored.
                        _mid.SetPriceType(TradeHelper.GetMidPriceType(PriceTypeBid, PriceTypeAsk));
                        _mid.SetValue(val, PriceAttributes.None, true);
                        break;

                    case PriceFeedField.SuppressSizeTriangle:
                        // CFD and crypto always get -1, whatever value is sent.
                        _displayExchangeId = InstrumentData.Type == InstrumentTypes.CryptoCurrency
                        || InstrumentData.Type == InstrumentTypes.ContractForDifference ? -1 : (int)d.Value;
                        break;

                    case PriceFeedField.ImpliedVolatilityBid:
                        // Greeks from this overload are stored only for contract options. This
                        // overload has no Phi field and no forex-specific Greek fields.
                        if (_isContractOption) _volatilityBid = val;
                        break;

                    case PriceFeedField.ImpliedVolatilityAsk:
                        if (_isContractOption) _volatilityAsk = val;
                        break;

                    case PriceFeedField.ImpliedVolatilityMid:
                        if (_isContractOption) _volatilityMid = val;
                        break;

                    case PriceFeedField.Delta:
                        if (_isContractOption) _delta = val;
                        break;

                    case PriceFeedField.Gamma:
                        if (_isContractOption) _gamma = val;
                        break;

                    case PriceFeedField.Vega:
                        if (_isContractOption) _vega = val;
                        break;

                    case PriceFeedField.Rho:
                        if (_isContractOption) _rho = val;
                        break;

                    case PriceFeedField.Theta:
                        if (_isContractOption) _theta = val;
                        break;

                }
            }

            // When only one side moved in this batch, the other side's movement is cleared so that
            // only the changed side shows a move. For example, if bid goes from 1.10 to 1.11 while
            // ask is absent or unchanged, ask's movement is cleared and bid's is kept. If neither
            // side changed, both movements stay as they were.
            if ((bidChanged.HasValue && bidChanged.Value) || (askChanged.HasValue && askChanged.Value))
            {
                if (!bidChanged.HasValue || !bidChanged.Value)
                {
                    _bid.ClearMovement();
                }
                if (!askChanged.HasValue || !askChanged.Value)
                {
                    _ask.ClearMovement();
                }
            }

            // CfdOnFutures keeps whatever types the feed set. For other types, each side that the
            // feed did not set directly in this batch is recomputed by GetPriceType.
            if (InstrumentData.Type != InstrumentTypes.CfdOnFutures)
            {
                if (!bidPriceTypeUpdatedFeds)
                {
                    // A synthetic type survives unless this batch carried that side's price-type
                    // field. Any enumerates dataList a second time, so the sequence must yield the
                    // same items again.
                    if (dataList.Any(d => d.Field == PriceFeedField.BidPriceType) || (PriceTypeBid != PriceType.CFDSyntheticFixedSpread && PriceTypeBid != PriceType.CFDSynthetic))
                    {
                        PriceTypeBid = GetPriceType();
                    }
                }

                if (!askPriceTypeUpdatedFeds)
                {
                    if (dataList.Any(d => d.Field == PriceFeedField.AskPriceType) || (PriceTypeAsk != PriceType.CFDSyntheticFixedSpread && PriceTypeAsk != PriceType.CFDSynthetic)) // keep cfd and synthetics synthetic
                    {
                        PriceTypeAsk = GetPriceType();
                    }
                }
            }

            // Set even when the batch was empty or held no recognized fields.
            CurrentPriceReceived = true;
        }

        /// <summary>
        /// Does the same job as the other overload for TradeFeedField records, with fewer checks.
        /// Price-type codes are cast without validation, no change tracking is done for bid and
        /// ask, price types are not recomputed from GetPriceType, and _tradable is not written. It
        /// also handles the forex-option Greeks and the spot prices.
        /// </summary>
        public void Update(IEnumerable<FeedData> dataList)
        {
            if (dataList == null)
            {
                // Support clearing price data passed in via a null value.
                // Mainly used to handle quotation server disconnects where no status update is received via the datafeed
                ClearPrices();
                // clear proce types
                PriceTypeBid = PriceType.NotAvailable;
                PriceTypeAsk = PriceType.NotAvailable;
                return;
            }

            foreach (var d in dataList)
            {
                double val = d.Value;
                var feedField = d.Field;
                switch (feedField)
                {
                    case TradeFeedField.Bid:
                        _bid.SetValue(val, PriceAttributes, false);
                        break;

                    case TradeFeedField.Ask:
                        _ask.SetValue(val, PriceAttributes, false);
                        break;

                    case TradeFeedField.LastTraded:
                        if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                        {
                            // don't set lasttraded for cfd or crypto
                            _lastTraded.Clear();
                        }
                        else
                        {
                            _lastTraded.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                            // Last traded and last price are separate fields in this feed, and
                            // both are written with no attributes.
                            _lastTraded.SetValue(val, PriceAttributes.None, true);
                        }
                        break;
                    case TradeFeedField.LastPrice:
                        if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                        {
                            // don't set last for cfd or crypto
                            _lastPrice.Clear();
                        }
                        else
                        {
                            _lastPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                            _lastPrice.SetValue(val, PriceAttributes.None, true);
                        }
                        break;

                    case TradeFeedField.BoxedPrice:
                        _boxedPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                        _boxedPrice.SetValue(val, PriceAttributes.None, true);
                        break;

                    case TradeFeedField.High:
                        _high.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeBid));
                        // Unlike the other overload, high and low here carry the current
                        // attributes and a false flag.
                        _high.SetValue(val, PriceAttributes, false);
                        break;

                    case TradeFeedField.Low:
                        _low.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeAsk));
                        _low.SetValue(val, PriceAttributes, false);
                        break;

                    case TradeFeedField.Delay:
                        Delay = val;
                        break;
                    case TradeFeedField.CostSell: //for FX orders: funding cost + commission per 100M USD
                        _costSell = val;
                        break;
                    case TradeFeedField.CostBuy:
                        _costBuy = val;
                        break;
                    case TradeFeedField.PriceTypeBid:
                        // The value is cast straight to PriceType without Enum.IsDefined, so an
                        // unknown code is stored as it arrives. The setter then re-derives the
                        // dependent types.
                        PriceTypeBid = (PriceType)(int)val;
                        break;
                    case TradeFeedField.PriceTypeAsk:
                        PriceTypeAsk = (PriceType)(int)val;
                        break;
                    
                    case TradeFeedField.SuppressSizeTriangle:
                        // Unlike the other overload, there is no CFD or crypto override here.
                        _displayExchangeId = (int)val;
                        break;
                    case TradeFeedField.Open:
                        _open = val;
                        break;
                    case TradeFeedField.Volume:
                        _volume = val;
                        break;
                    case TradeFeedField.PercentChanged:
                        _percentChanged = val;
                        break;
                    case TradeFeedField.NetChanged:
                        _netChanged = val;
                        break;
                    case TradeFeedField.OpenInterest:
                        _openInterest = val;
                        break;
                    case TradeFeedField.Close:
                        _lastClose = val;
                        break;
                    case TradeFeedField.UpdateTime:
                        try
                        {
                            if (d.Value > 0)
                            {
                                // Converted with the invariant culture. Zero or below means no
                                // time, and an ArgumentException is logged while the previous
                                // value is kept.
                                _lastUpdated = d.ToDateTime(CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                _lastUpdated = DateTime.MinValue;
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            ClientStation.Log.Debug("InstrumentPriceData.Update(UpdateTime)", ex);
                        }
                        break;
                    case TradeFeedField.LastTradedTime:
                        if (InstrumentData.Type == InstrumentTypes.ContractForDifference || InstrumentData.Type == InstrumentTypes.CryptoCurrency)
                        {
                            // don't set as cfd trades don't have trades...just a price and time of price
                            _lastPriceUpdated = DateTime.MinValue;
                        }
                        else
                        {
                            // Converted for any value, without the zero check that UpdateTime
                            // applies.
                            _lastPriceUpdated = d.ToDateTime(CultureInfo.InvariantCulture);
                        }
                        break;
                    case TradeFeedField.BidSize:
                        _bidSize = val;
                        break;
                    case TradeFeedField.AskSize:
                        _askSize = val;
                        break;
                       
                    case TradeFeedField.TradeDataAttributes:
                        // Only the three account and price bits are read here; the order-limit
                        // bits are not applied from this feed.
                        TradeDataAttributes tAttributes = (TradeDataAttributes)(int)d.Value;

                        IsDmaAccount = (tAttributes & TradeDataAttributes.AccountIsMMOrDMA) != 0;
                        IsForexDmaPrice = (tAttributes & TradeDataAttributes.IsForexDMA) != 0;
                        _manipulatedPrices = (tAttributes & TradeDataAttributes.PricesManipulated) != 0;

                        break;
                    case TradeFeedField.AskYield:
                        _askYield = val;
                        break;
                    case TradeFeedField.BidYield:
                        _bidYield = val;
                        break;
                    case TradeFeedField.MidRaw:
                        _mid.SetPriceType(TradeHelper.GetMidPriceType(PriceTypeBid, PriceTypeAsk));
                        _mid.SetValue(val, PriceAttributes, false);
                        break;

                    case TradeFeedField.ImpliedVolatilityBid:
                        if (_isContractOption) 
                            _volatilityBid = val;
                        break;

                    case TradeFeedField.ImpliedVolatilityAsk:
                        if (_isContractOption) 
                            _volatilityAsk = val;
                        break;

                    case TradeFeedField.ImpliedVolatilityMid:
                        if (_isContractOption)
                            _volatilityMid = val;
                        break;

                    
                    // For forex options the single implied volatility from the feed is stored as
                    // the mid volatility, so the bid and ask volatilities stay NaN.
                    case TradeFeedField.ImpliedVolatilityFOrex:
                        if (_isForexOption)
                            _volatilityMid = val;
                        break;

                    // Each Greek has a contract-option field and a forex-option field. The
                    // instrument's flags decide which one is accepted, and both write the same
                    // backing value.
                    case TradeFeedField.Delta:
                        if (_isContractOption) 
                            _delta = val;
                        break;
                    
                    case TradeFeedField.DeltaForex:
                        if (_isForexOption)
                            _delta = val;
                        break;

                    case TradeFeedField.Gamma:
                        if (_isContractOption)
                            _gamma = val;
                        break;
                    
                    case TradeFeedField.GammaForex:
                        if (_isForexOption)
                            _gamma = val;
                        break;

                    case TradeFeedField.Vega:
                        if (_isContractOption) 
                            _vega = val;
                        break;

                    case TradeFeedField.VegaForex:
                        if (_isForexOption)
                            _vega = val;
                        break;

                    case TradeFeedField.Rho:
                        if (_isContractOption) 
                            _rho = val;
                        break;

                    case TradeFeedField.RhoForex:
                        if (_isForexOption)
                            _rho = val;
                        break;

                    case TradeFeedField.Theta:
                        if (_isContractOption) 
                            _theta = val;
                        break;

                    case TradeFeedField.ThetaForex:
                        if (_isForexOption)
                            _theta = val;
                        break;

                    case TradeFeedField.PhiForex:
                        if (_isForexOption)
                            _phi = val;
                        break;

                    case TradeFeedField.SpotAsk:
                        _spotAsk = val;
                        // Mid is recomputed on every spot update. For example, bid 1.1000 and ask
                        // 1.1002 give 1.1001, while a missing side keeps it NaN. Gamma reads this
                        // value for forex options.
                        _spotMid = (_spotBid + _spotAsk)/2;
                        break;

                    case TradeFeedField.SpotBid:
                        _spotBid = val;
                        _spotMid = (_spotBid + _spotAsk) / 2;
                        break;
                }
            }

            // Set for any non-null batch, as in the other overload.
            CurrentPriceReceived = true;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the price type associated with this price data.
        /// </summary>
        /// <returns>The <see cref="Dalneza.Mits2.Communication.Clients.PriceType"/> this object represents.</returns>
        private PriceType GetPriceType()
        {
            // Checks run in this order. No usable value gives Undefined, not tradable gives
            // Indicative, both raw sides at -1 give Undefined, one negative side gives Synthetic,
            // and anything else gives Streaming. The order matters: a non-tradable instrument at
            // -1/-1 reports Indicative. For a tradable instrument, bid -1 with ask 1.2 gives
            // Synthetic, and bid 1.1 with ask 1.2 gives Streaming.
            PriceType priceType;

            // check if we have any valid values to use
            bool validValues = (_bid.IsValidValue && _ask.IsValidValue)
                                || _lastTraded.IsValidValue
                                || _lastPrice.IsValidValue;

            // A lone bid or ask is not enough. Both sides are needed unless the last traded or
            // last price is valid.
            if (!validValues)
            {
                priceType = PriceType.Undefined;
            }
            else if (!_tradable)
            {
                priceType = PriceType.Indicative;
            }
            else if (_bid.RawValue == -1 && _ask.RawValue == -1)
            {
                priceType = PriceType.Undefined;
            }
            else if (_bid.RawValue < 0 || _ask.RawValue < 0)
            {
                priceType = PriceType.Synthetic;
            }
            else
            {
                priceType = PriceType.Streaming;
            }

            return priceType;
        }

        /// <summary>
        /// Gets the default delay of the instrument type.
        /// </summary>
        /// <returns>The default delay..</returns>
        private double GetDefaultDelay()
        {
            // We're getting FEDS values, but if that doesn't include delay values use the following values
            if (_instrumentData == null || (_instrumentData.Type & (InstrumentTypes.Forex | InstrumentTypes.PreciousMetal | InstrumentTypes.ForexAnyOption)) == 0)
            {
                // Returns -1 for every type outside forex, precious metals and forex options, and
                // 0 for those. Both values read as not delayed in DelayedPrices, and a Timer or
                // Delay field from the feed replaces the value.
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Backed by the bid FeedPrice's own type. The setter re-derives last traded, last price,
        /// boxed, high, low and mid so they follow every bid type change. Reading PriceTypeAsk
        /// inside it returns the current ask type.
        /// </summary>
        private PriceType PriceTypeBid
        {
            get { return _bid.PriceType; }
            set
            {
                _bid.SetPriceType(value);
                _lastTraded.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _lastPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _boxedPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _high.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeBid));
                _low.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeAsk));
                _mid.SetPriceType(TradeHelper.GetMidPriceType(PriceTypeBid, PriceTypeAsk));
            }
        }

        /// <summary>
        /// Mirrors PriceTypeBid for the ask side. Both setters recompute all dependents, so setting
        /// bid and then ask derives them twice, and the second pass decides the result.
        /// </summary>
        private PriceType PriceTypeAsk
        {
            get { return _ask.PriceType; }
            set
            {
                _ask.SetPriceType(value);
                _lastTraded.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _lastPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _boxedPrice.SetPriceType(TradeHelper.GetLastTradedPriceType(PriceTypeBid, PriceTypeAsk));
                _high.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeBid));
                _low.SetPriceType(TradeHelper.GetHighLowPriceType(PriceTypeAsk));
                _mid.SetPriceType(TradeHelper.GetMidPriceType(PriceTypeBid, PriceTypeAsk));
            }
        }

        /// <summary>
        /// Becomes true after any non-null Update batch and is reset by ClearPrices, including on
        /// the null-batch path.
        /// </summary>
        public bool CurrentPriceReceived { get; private set; }

        /// <summary>
        /// Reads flag bits of the instrument type. It is called only from the constructors, so both
        /// flags stay fixed for the lifetime of the instance.
        /// </summary>
        private void SetInstrumentTypeLocalStates()
        {
            _isContractOption = (_instrumentData.Type & (InstrumentTypes.ContractOptionsAll)) != 0;
            _isForexOption = (_instrumentData.Type & InstrumentTypes.ForexAnyOption) != 0;
        }

        #endregion




    }
}
