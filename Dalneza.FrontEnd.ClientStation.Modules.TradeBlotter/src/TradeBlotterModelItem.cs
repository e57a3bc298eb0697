/*
 * Defines the column identifiers of a trade blotter grid and a read-only row model that wraps a
 * TradeInfo together with optional InstrumentData and Account. Each property reads the trade on
 * every access. Fields that only apply to some instrument types return null for the others, and
 * values such as 0 or -1 are turned into null. Instrument-level details come from the
 * InstrumentData when it is present and valid, and otherwise fall back to the trade's own fields.
 * The open price is exposed through a wrapper that calls the virtual GetPrice, which rescales
 * prices of percentage-formatted instruments.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Id is pinned at 0 and each later member takes the next integer, so inserting or reordering
    /// members changes the numeric value of every member after it; Key is pinned at 999999 and is
    /// not affected.
    /// </summary>
    public enum TradeBlotterGridColumn
    {
        Id = 0,
        BuySell,
        Instrument,
        Amount,
        Price,
        ValueDate,
        Account,
        Market,
        ExecutionTime,
        SpotPrice,
        Swap,
        ExpiryDate,
        Premium,
        CallPut,

        StrikePrice,
        ClientId,
        ClientName,
        ExecutionDate,
        InstrumentCategory,
        BuySellType,
        InstrumentTypeIcon,
        Symbol,
        Description,
        UserId,
        Exchange,
        Sector,
        PositionId,
        OrderId,
        TotalCost,
        LowerBarrier,
        UpperBarrier,
        OptionType,
        Country,
        CountryName,
        Key = 999999
    }
}

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// One blotter row. Amount and ExecutionTime reject setting, and the only state that can change
    /// after construction is the TotalCost override.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay(
        "InstrumentData='{InstrumentData}', PositionId={PositionId}, Amount={Amount}")]
    public class TradeBlotterModelItem : IInstrumentPriceFormattingAware
    {
        private readonly TradeInfo _tradeInfo;
        private readonly InstrumentData _instrumentData;
        private readonly string _key;
        private readonly Account _account;

        /// <summary>
        /// Built once in the constructor from this item and a delegate that calls GetPrice; because
        /// GetPrice is virtual, the delegate reaches a derived class's override.
        /// </summary>
        private readonly IPrice _openPrice;
        public TradeBlotterModelItem(
            TradeInfo tradeInfo,
            InstrumentData instrumentData,
            Account account,
            string key)
        {
            _tradeInfo = tradeInfo;
            _instrumentData = instrumentData;
            _key = key;
            _account = account;


            _openPrice = new DoublePriceWrapper<TradeBlotterModelItem>(
                this,
                o => GetPrice());

        }

        public InstrumentData InstrumentData => _instrumentData;

        public ContractParameters ContractParameters
        {
            // A new ContractParameters is built on every read. Forex options get put/call, expiry,
            // strike, the New York cut, both barriers, 0 and a strategy type derived from the
            // put/call type. Forwards get a ForwardDate built from ValueDate. Every other type
            // gets the parameterless instance.
            get
            {
                var opt = new ContractParameters();
                if (Instrument.IsForexOption(InstrumentType))
                {
                    opt = new ContractParameters(
                        TradeInfo.PutCallType, TradeInfo.ExpiryDate, TradeInfo.StrikePrice,
                        ExpirationCut.NewYork, TradeInfo.LowerBarrier, TradeInfo.UpperBarrier,
                        0, InstrumentData.GetForexOptionStrategyType(InstrumentType, TradeInfo.PutCallType));
                }
                else if (InstrumentType == InstrumentTypes.Forward)
                {
                    opt = new ContractParameters(new ForwardDate(ValueDate));
                }
                return opt;
            }
        }

        public TradeInfo TradeInfo { get { return _tradeInfo; } }

        public string Key => _key;

        /// <summary>
        /// The setter always throws, so the value can only come from the trade; the property is
        /// virtual so a subclass can change this.
        /// </summary>
        public virtual double Amount
        {
            get { return _tradeInfo.Amount; }
            set { throw new InvalidOperationException("TradeBlotterModelItem.Amount property setting is not allowed."); }
        }

        public BuySellTradeType BuySellType => new BuySellTradeType(_tradeInfo.BuySell, _tradeInfo.TradeType);

        public IPrice OpenPrice => _openPrice;

        public DateTime ValueDate => _tradeInfo.ValueDate;

        public virtual DateTime ExecutionTime
        {
            get { return _tradeInfo.ExecutionTime; }
            set { throw new InvalidOperationException("TradeBlotterModelItem.ExecutionTime property setting is not allowed."); }
        }

        public string Account => _tradeInfo.AccountId;

        public OpenCloseType OpenClose => _tradeInfo.OpenClose;

        public int Id => _tradeInfo.Id;

        public InstrumentTypes InstrumentType => _tradeInfo.Instrument.Type;

        public InstrumentCategory InstrumentCategory
        {
            // With no usable instrument data, the category is inferred from the trade's instrument
            // type alone, so the item still gets a category.
            get
            {
                //for backward compatibility
                if (_instrumentData == null || !_instrumentData.IsValid)
                    return InstrumentData.GetInstrumentCategory(_tradeInfo.Instrument.Type);
                return _instrumentData.InstrumentCategory;
            }
        }

        public DateTime? ExpiryDate
        {
            get
            {
                // Null unless the type passes IsForexOption or IsForexOptionOrCfd; either check
                // alone is enough to return the trade's expiry.
                if (!Instrument.IsForexOption(InstrumentType) && !Instrument.IsForexOptionOrCfd(InstrumentType))
                    return null;

                return _tradeInfo.ExpiryDate;
            }
        }

        public double? StrikePrice
        {
            get
            {
                if (!Instrument.IsForexOptionOrCfd(InstrumentType))
                    return null;

                // A strike of 0.0 on an applicable type yields NaN rather than null, so the row
                // shows a value that is not a number instead of an empty cell; types that fail the
                // check get null.
                return (_tradeInfo.StrikePrice == 0.0) ? Double.NaN : _tradeInfo.StrikePrice;
            }
        }

        public double? Swap
        {
            get
            {
                if (InstrumentType != InstrumentTypes.Forward)
                    return null;
                return _tradeInfo.Swap;
            }
        }

        /// <summary>
        /// With no account, the name is an empty string and ClientId is -1.
        /// </summary>
        public string ClientName => _account == null ? string.Empty : _account.ClientName;

        public int ClientId => _account == null ? -1 : _account.ClientId;

        public int? UserId
        {
            get
            {
                // Both 0 and -1 are treated as "no user" and surface as null.
                if (_tradeInfo.UserId == 0 || _tradeInfo.UserId == -1)
                    return null;
                else
                    return _tradeInfo.UserId;
            }
        }

        public int? PositionId
        {
            get
            {
                // Only rows of type Trades expose a position id, and an Id of 0 or -1 is hidden as
                // null; the Id property above still returns the raw value.
                if (_tradeInfo.Type != TradeInfoTypes.Trades)
                    return null;
                if (_tradeInfo.Id == 0 || _tradeInfo.Id == -1)
                    return null;
                else
                    return _tradeInfo.Id;
            }
        }

        public int? OrderId
        {
            get
            {
                if (_tradeInfo.Type != TradeInfoTypes.Trades)
                    return null;
                // Same rule as PositionId, applied to the source order id.
                if (_tradeInfo.SourceOrderId == 0 || _tradeInfo.SourceOrderId == -1)
                    return null;
                else
                    return _tradeInfo.SourceOrderId;
            }
        }

        public DateTime ExecutionDate => ExecutionTime.Date;

        public Account OriginalAccount => _account;

        /// <summary>
        /// Only ForexSpot amounts may carry decimals.
        /// </summary>
        public bool AllowAmountDecimals => InstrumentType == InstrumentTypes.ForexSpot;

        public double? LowerBarrier
        {
            get
            {
                if (!Instrument.IsForexOption(InstrumentType))
                    return null;
                // A barrier of 0.0 means no barrier and is returned as null; UpperBarrier uses the
                // same rule.
                if (_tradeInfo.LowerBarrier == 0.0)
                    return null;
                return _tradeInfo.LowerBarrier;
            }
        }

        public double? UpperBarrier
        {
            get
            {
                if (!Instrument.IsForexOption(InstrumentType))
                    return null;
                if (_tradeInfo.UpperBarrier == 0.0)
                    return null;
                return _tradeInfo.UpperBarrier;
            }
        }

        /// <summary>
        /// NaN marks "no override". Setting 150.0 makes TotalCost return 150.0 instead of the
        /// trade's value, and setting NaN again restores the trade's TotalCost.
        /// </summary>
        private double _totalCostForPartialFills = Double.NaN;
        public virtual double TotalCost
        {
            get
            {
                if (!Double.IsNaN(_totalCostForPartialFills))
                    return _totalCostForPartialFills;

                return _tradeInfo.TotalCost;
            }
            set
            {
                _totalCostForPartialFills = value;
            }
        }

        public PutCallType? PutCall
        {
            get
            {
                if (!Instrument.IsForexOptionOrCfd(InstrumentType))
                    return null;

                return _tradeInfo.PutCallType;
            }
        }

        public OptionType? OptionType
        {
            get
            {
                if (!Instrument.IsForexOption(InstrumentType))
                    return null;
                // Missing inputs are replaced before the call: the put/call type becomes 0 and
                // absent barriers become NaN.
                return TradeHelper.GetOptionType(InstrumentType, PutCall??0, LowerBarrier??double.NaN, UpperBarrier??double.NaN);
            }
        }

        public ExchangeData Exchange
        {
            // Besides missing or invalid instrument data, exchange details are also withheld
            // (null) when the instrument marks them as not public.
            get
            {
                //for backward compatibility
                if (_instrumentData == null || !_instrumentData.IsValid || !_instrumentData.AreExchangeDataPublic)
                    return null;
                return _instrumentData.Exchange;
            }
        }

        public SectorData Sector
        {
            get
            {
                //for backward compatibility
                if (_instrumentData == null || !_instrumentData.IsValid)
                    return null;
                return _instrumentData.Sector;
            }
        }

        public int Decimals
        {
            get
            {
                //for backward compatibility
                if (_instrumentData == null || !_instrumentData.IsValid)
                    return _tradeInfo.Decimals;
                return _instrumentData.Decimals;
            }
        }

        public int DisplayDecimals
        {
            get
            {
                //for backward compatibility
                if (_instrumentData == null || !_instrumentData.IsValid)
                    return _tradeInfo.Decimals;
                return _instrumentData.DisplayDecimals;
            }
        }

        public string Currency { get { return _tradeInfo.Currency; } }

        /// <summary>
        /// Raw trade price, unless valid instrument data carries the Percentage format flag.
        /// </summary>
        protected virtual double GetPrice()
        {
            //for backward compatibility
            if (_instrumentData == null || !_instrumentData.IsValid)
                return _tradeInfo.Price;
            // For a percentage-formatted instrument a stored price of 2.5 becomes 0.025. Without
            // valid instrument data this scaling is never applied.
            if ((PriceAid.GetFormatFlagsFromInstrumentData(_instrumentData) &
                PriceFormatFlags.Percentage) > 0)
                return _tradeInfo.Price / 100.0;
            return _tradeInfo.Price;
        }
    }
}
