/*
 * Models an option chain grid in which each row pairs the call and the put of one strike and
 * expiry, and feeds live prices into those rows. OptionChainExpiryModelItem takes the shared
 * strike, expiry, type and contract size from whichever option is present. It wraps each present
 * option in an OptionChainExpirySideModelItem that points back to the row.
 * OptionChainExpirySubscriptionList holds the rows but gives the price subscription base the side
 * items, flattened call before put with absent sides dropped, along with the feed fields to
 * request. OptionChainExpiryModelItemAccessor turns a grid column name into a value by reading the
 * call or put side's InstrumentPrice, and substitutes null, NaN or DateTime.MinValue when that
 * side is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    /// <summary>
    /// Stores whole rows but subscribes per side. The base class type argument is the side item, so
    /// AllItems and ItemsInView both split rows into their call and put halves, while enumerating
    /// this list yields the rows themselves.
    /// </summary>
    public class OptionChainExpirySubscriptionList : PriceSubscriptionListBase<OptionChainExpirySideModelItem>, IEnumerable<OptionChainExpiryModelItem>
    {
        /// <summary>
        /// Feed fields requested for every side item: quotes, daily statistics, implied
        /// volatilities and greeks, most of which the accessor below reads back from
        /// InstrumentPrice.
        /// </summary>
        private static readonly TradeFeedField[] s_dataFieldSubscriptions =
        {
            TradeFeedField.Bid,
            TradeFeedField.BidSize,
            TradeFeedField.Ask,
            TradeFeedField.AskSize,
            TradeFeedField.Last,
            TradeFeedField.Open,
            TradeFeedField.Low,
            TradeFeedField.High,
            TradeFeedField.ClosePrice,
            TradeFeedField.NetChange,
            TradeFeedField.OpenInterest,
            TradeFeedField.Volume,
            TradeFeedField.LastUpdated,
            TradeFeedField.MidIv,
            TradeFeedField.BidIv,
            TradeFeedField.AskIv,
            TradeFeedField.Delta,
            TradeFeedField.Gamma,
            TradeFeedField.Vega,
            TradeFeedField.Theta,
            TradeFeedField.Rho,
            TradeFeedField.PriceTypeBid,
            TradeFeedField.PriceTypeAsk
        };
                
        /// <summary>
        /// Rows in insertion order. Add does not check for duplicates, so a row added twice yields
        /// its sides twice from AllItems and appears twice when enumerated.
        /// </summary>
        private readonly List<OptionChainExpiryModelItem> _expiryModelItems =
            new List<OptionChainExpiryModelItem>();
        
        /// <summary>
        /// Enum member names of every per-call price column. Entry for entry, they mirror the put
        /// list below, so code that must tell call columns from put columns can test membership by
        /// name.
        /// </summary>
        private static readonly List<string> s_callPropertyNames = new List<string>
        {
            OptionChainExpiryGridColumn.CallAsk.ToString(),
            OptionChainExpiryGridColumn.CallAskSize.ToString(),
            OptionChainExpiryGridColumn.CallBid.ToString(),
            OptionChainExpiryGridColumn.CallBidSize.ToString(),
            OptionChainExpiryGridColumn.CallClose.ToString(),
            OptionChainExpiryGridColumn.CallHigh.ToString(),
            OptionChainExpiryGridColumn.CallLast.ToString(),
            OptionChainExpiryGridColumn.CallLastUpdated.ToString(),
            OptionChainExpiryGridColumn.CallLow.ToString(),
            OptionChainExpiryGridColumn.CallNetChange.ToString(),
            OptionChainExpiryGridColumn.CallOpen.ToString(),
            OptionChainExpiryGridColumn.CallOpenInt.ToString(),
            OptionChainExpiryGridColumn.CallVol.ToString(),
            OptionChainExpiryGridColumn.CallDeltaMid.ToString(),
            OptionChainExpiryGridColumn.CallGammaMid.ToString(),
            OptionChainExpiryGridColumn.CallVegaMid.ToString(),
            OptionChainExpiryGridColumn.CallRhoMid.ToString(),
            OptionChainExpiryGridColumn.CallThetaMid.ToString(),
            OptionChainExpiryGridColumn.CallVolatilityAsk.ToString(),
            OptionChainExpiryGridColumn.CallVolatilityBid.ToString(),
            OptionChainExpiryGridColumn.CallVolatilityMid.ToString(),
        };

        /// <summary>
        /// Put counterparts of the call names above, in the same order.
        /// </summary>
        private static readonly List<string> s_putPropertyNames = new List<string>
        {
            OptionChainExpiryGridColumn.PutAsk.ToString(),
            OptionChainExpiryGridColumn.PutAskSize.ToString(),
            OptionChainExpiryGridColumn.PutBid.ToString(),
            OptionChainExpiryGridColumn.PutBidSize.ToString(),
            OptionChainExpiryGridColumn.PutClose.ToString(),
            OptionChainExpiryGridColumn.PutHigh.ToString(),
            OptionChainExpiryGridColumn.PutLast.ToString(),
            OptionChainExpiryGridColumn.PutLastUpdated.ToString(),
            OptionChainExpiryGridColumn.PutLow.ToString(),
            OptionChainExpiryGridColumn.PutNetChange.ToString(),
            OptionChainExpiryGridColumn.PutOpen.ToString(),
            OptionChainExpiryGridColumn.PutOpenInt.ToString(),
            OptionChainExpiryGridColumn.PutVol.ToString(),
            OptionChainExpiryGridColumn.PutDeltaMid.ToString(),
            OptionChainExpiryGridColumn.PutGammaMid.ToString(),
            OptionChainExpiryGridColumn.PutVegaMid.ToString(),
            OptionChainExpiryGridColumn.PutRhoMid.ToString(),
            OptionChainExpiryGridColumn.PutThetaMid.ToString(),
            OptionChainExpiryGridColumn.PutVolatilityAsk.ToString(),
            OptionChainExpiryGridColumn.PutVolatilityBid.ToString(),
            OptionChainExpiryGridColumn.PutVolatilityMid.ToString()
        };

        /// <summary>
        /// Write-only. It takes the rows currently visible, expands each into its call side then
        /// its put side, drops absent sides, and passes a fresh list to the base ItemsInView. A
        /// visible row that has only a put contributes one side item. Passing null throws from
        /// SelectMany.
        /// </summary>
        public List<OptionChainExpiryModelItem> ExpiryModeItemsInView
        {
            set
            {
                List<OptionChainExpirySideModelItem> viewItems = value.SelectMany(expiry => new List<OptionChainExpirySideModelItem> { expiry.CallModel, expiry.PutModel }).Where(side => side != null).ToList();
                ItemsInView = new List<OptionChainExpirySideModelItem>(viewItems);
            }
        }

        /// <summary>
        /// Returns the shared static array itself, so every instance reports the same fields.
        /// </summary>
        public override TradeFeedField[] DataFieldSubscriptions
        {
            get
            {
                return s_dataFieldSubscriptions;
            }
        }

        /// <summary>
        /// Evaluated lazily on each enumeration, so it reflects the rows present at that moment, in
        /// row order with the call before the put within a row. Changing the rows while this is
        /// being enumerated makes List throw InvalidOperationException.
        /// </summary>
        public override IEnumerable<OptionChainExpirySideModelItem> AllItems
        {
            get
            {
                return _expiryModelItems.SelectMany(expiry => new List<OptionChainExpirySideModelItem> { expiry.CallModel, expiry.PutModel }).Where(side => side != null);
            }
        }

        public static List<string> PutPropertyNames
        {
            get { return s_putPropertyNames; }
        }

        public static List<string> CallPropertyNames
        {
            get { return s_callPropertyNames; }
        }

        /// <summary>
        /// Drops every row; AllItems is empty afterwards.
        /// </summary>
        public void Clear()
        {
            _expiryModelItems.Clear();
        }

        public void Add(OptionChainExpiryModelItem item)
        {
            _expiryModelItems.Add(item);
        }

        /// <summary>
        /// Uses reference equality, since OptionChainExpiryModelItem defines no Equals of its own.
        /// </summary>
        public bool Contains(OptionChainExpiryModelItem item)
        {
            return _expiryModelItems.Contains(item);
        }

        private IEnumerator<OptionChainExpiryModelItem> GetEnumerator()
        {
            return _expiryModelItems.Cast<OptionChainExpiryModelItem>().GetEnumerator();
        }

        /// <summary>
        /// Both interface implementations enumerate the backing list directly, so a foreach over
        /// this list sees rows in insertion order.
        /// </summary>
        IEnumerator<OptionChainExpiryModelItem> IEnumerable<OptionChainExpiryModelItem>.GetEnumerator()
        {
            return _expiryModelItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _expiryModelItems.GetEnumerator();
        }
    }

    /// <summary>
    /// One chain row: a strike and expiry with an optional call side and an optional put side. At
    /// least one of the two options passed to the constructor must be non-null; if both are null,
    /// the constructor throws NullReferenceException.
    /// </summary>
    public class OptionChainExpiryModelItem
    {
        private readonly OptionChainExpirySideModelItem _callModel;
        private readonly OptionChainExpirySideModelItem _putModel;
        private readonly OptionChainUnderlyingModelItem _underlyingModel;
        private readonly OptionExpiryDateContractSize _expiryContractSize;
        private readonly double _strike;
        private readonly OptionExpiryDate _expiry;
        private readonly InstrumentTypes _type;
        private readonly double _contractSize;

        /// <summary>
        /// Each shared value comes from the put when it exists and from the call otherwise. When
        /// both are present, the call's underlying, strike, expiry, type and contract size are
        /// ignored. Side items are built with this row as their parent, so a side can reach the row
        /// and its underlying.
        /// </summary>
        public OptionChainExpiryModelItem(OptionModelItem putOption, OptionModelItem callOption)
        {
            _underlyingModel = putOption != null ? putOption.Underlying : callOption.Underlying;
            _strike = putOption != null ? putOption.Strike : callOption.Strike;
            _expiry = putOption != null ? putOption.OptionInfo.Expiry : callOption.OptionInfo.Expiry;
            _type = putOption != null ? ((Instrument)putOption.OptionRoot).Type : ((Instrument)callOption.OptionRoot).Type;
            _contractSize = putOption != null ? putOption.OptionRoot.ContractSize : callOption.OptionRoot.ContractSize;
            // Built once from the chosen expiry and contract size and returned unchanged by
            // ExpiryDateContractSize.
            _expiryContractSize = new OptionExpiryDateContractSize(_expiry, _contractSize);
            if (putOption != null)
            {
                // Each side is built on InstrumentData looked up from its own option, not from the
                // row's shared values.
                _putModel = new OptionChainExpirySideModelItem(GetInstrumentDataForOption(putOption), putOption, this);
            }

            if (callOption != null)
            {
                _callModel = new OptionChainExpirySideModelItem(GetInstrumentDataForOption(callOption), callOption, this);
            }            
        }

        /// <summary>
        /// Resolves the InstrumentData a side item is built on through the shell's instrument
        /// lookup, keyed by the option root id, the option's Uic and the root's instrument types.
        /// </summary>
        private static InstrumentData GetInstrumentDataForOption(OptionModelItem option)
        {
            return ClientStation.Shell.Instruments.GetInstrumentOrOptionRoot(option.OptionInfo.OptionRootId, option.OptionInfo.Uic, option.OptionRoot.InstrumentTypes);
        }

        /// <summary>
        /// Compares the row's strike with the underlying's last value: a call is in the money when
        /// the strike is below it, and a put when the strike is above it. With last 100 and strike
        /// 95, a call gives true and a put gives false. With strike 100, both give false. Returns
        /// null while the last value is NaN, and treats any PutCallType other than Call as a put.
        /// </summary>
        public bool? InTheMoney(PutCallType putCallType)
        {
            if (double.IsNaN(_underlyingModel.LastValue))
            {
                return null;
            }

            if (putCallType == PutCallType.Call)
            {
                return Strike < _underlyingModel.LastValue;
            }

            return Strike > _underlyingModel.LastValue;
        }

        public OptionChainUnderlyingModelItem UnderlyingModel
        {
            get
            {
                return _underlyingModel;
            }
        }

        public OptionChainExpirySideModelItem PutModel
        {
            get
            {
                return _putModel;
            }
        }

        public OptionChainExpirySideModelItem CallModel
        {
            get
            {
                return _callModel;
            }
        }       

        /// <summary>
        /// Joins the two sides' ToString values, which are their symbols, with a plus sign, call
        /// first. string.Format renders an absent side as empty text, so a row whose only side has
        /// symbol X gives "X+" for a call or "+X" for a put.
        /// </summary>
        public string Key
        {
            get
            {
                return string.Format("{0}+{1}", _callModel, _putModel);
            }
        }

        public double Strike
        {
            get
            {
                return _strike;
            }
        }

        public OptionExpiryDate Expiry
        {
            get
            {
                return _expiry;
            }
        }

        public InstrumentTypes Type
        {
            get
            {
                return _type;
            }
        }

        public double ContractSize
        {
            get 
            {
                return _contractSize;
            }
        }

        public OptionExpiryDateContractSize ExpiryDateContractSize
        {
            get
            {
                return _expiryContractSize;
            }
        }

        /// <summary>
        /// Set from outside; nothing in this class computes it.
        /// </summary>
        public bool AtTheMoney { get; set; }
    }

    /// <summary>
    /// One side, call or put, of a chain row. It carries its own InstrumentData and InstrumentPrice
    /// so it can be subscribed and priced on its own. Option details are read from the wrapped
    /// OptionModelItem each time they are asked for.
    /// </summary>
    public class OptionChainExpirySideModelItem : Controls.Grid.Model.InstrumentModelItemBase, IPriceSubscriptionModelItem
    {
        private readonly OptionModelItem _option;
        private readonly OptionChainExpiryModelItem _parent;

        /// <summary>
        /// Starts at -1 and changes only when code outside this class assigns SubscriptionId.
        /// </summary>
        private int _subscriptionId = -1;

        public OptionChainExpirySideModelItem(InstrumentData instrumentData, OptionModelItem option,OptionChainExpiryModelItem parent)
            : base(instrumentData)
        {
            _option = option;
            _parent = parent;            
        }

        /// <summary>
        /// Returns the option symbol; the row's Key is built from this.
        /// </summary>
        public override string ToString()
        {
            return Symbol;
        }
        
        public OptionChainExpiryModelItem Parent
        {
            get
            {
                return _parent;
            }
        }
                
        public PutCallType PutCallType
        {
            get
            {
                return _option.OptionInfo.PutCallType;
            }
        }

        public bool IsTradable
        {
            get
            {
                return _option.OptionInfo.Tradable;
            }
        }

        public OptionExpiryDate Expiry
        {
            get
            {
                return _option.OptionInfo.Expiry;
            }
        }

        public string Symbol
        {
            get
            {
                return _option.OptionInfo.Symbol;
            }
        }

        public double Strike
        {
            get
            {
                return _option.Strike;
            }
        }

        /// <summary>
        /// Fixed at 0, as Amount is below; neither value is taken from the wrapped option.
        /// </summary>
        public int ClosePositionId
        {
            get 
            { 
                return 0; 
            }
        }

        /// <summary>
        /// Taken from the underlying model, so both sides of a row report the same account as their
        /// underlying.
        /// </summary>
        public string AccountID
        {
            get
            {
                return _option.Underlying.AccountID;
            }
        }

        public int SubscriptionId
        {
            get
            {                
                return _subscriptionId;
            }
            set
            {                
                _subscriptionId = value;
            }
        }               

        public double Amount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Hands the feed batch straight to InstrumentPrice, which comes from the base class.
        /// </summary>
        public void UpdatePrice(List<FeedData> data)
        {
            InstrumentPrice.Update(data);
        }

        /// <summary>
        /// Clears both the held prices and the recorded price movements.
        /// </summary>
        public void ClearCurrentPrice()
        {
            InstrumentPrice.ClearPrices();

            InstrumentPrice.ClearPriceMovements();
        }

        /// <summary>
        /// Gives false rather than throwing when no InstrumentPrice exists.
        /// </summary>
        public bool CurrentPriceReceived
        {
            get
            {
                return InstrumentPrice != null && InstrumentPrice.CurrentPriceReceived;
            }
        }

        /// <summary>
        /// The reject reason is not used; the side only passes a null batch to UpdatePrice.
        /// </summary>
        public void SubscriptionRejected(RejectReason reason)
        {
            UpdatePrice(null);
        }
    }

    /// <summary>
    /// Maps a grid column name to a value from a chain row, for the grid's property access.
    /// </summary>
    public class OptionChainExpiryModelItemAccessor : PropertyDescriptorAccessor<OptionChainExpiryModelItem>
    {
        /// <summary>
        /// Per-instance cache from column name to enum member, filled on first use of each name so
        /// that Enum.Parse runs once per name.
        /// </summary>
        private readonly Dictionary<string, OptionChainExpiryGridColumn> _enumCache = new Dictionary<string, OptionChainExpiryGridColumn>();

        public override object GetValueTyped(OptionChainExpiryModelItem modelItem, string propertyName)
        {
            OptionChainExpiryGridColumn columnEnum;
            if (!_enumCache.TryGetValue(propertyName, out columnEnum))
            {
                // Enum.Parse is case sensitive here and throws ArgumentException for a name that
                // is not a member of OptionChainExpiryGridColumn. It throws before anything is
                // cached, so an unknown name fails each time it is asked for.
                columnEnum = (OptionChainExpiryGridColumn)Enum.Parse(typeof(OptionChainExpiryGridColumn), propertyName);
                _enumCache.Add(propertyName, columnEnum);
            }

            // An absent side shows in one of three ways: Ask, Bid, Last, Low and High give null,
            // LastUpdated gives DateTime.MinValue, and every other per-side column gives NaN. The
            // (object) casts let the null branch and the price value share one type in the
            // conditional expression.
            switch (columnEnum)
            {
                case OptionChainExpiryGridColumn.Key:
                    return modelItem.Key;
                case OptionChainExpiryGridColumn.CallAsk:
                    return modelItem.CallModel == null ? null : (object) modelItem.CallModel.InstrumentPrice.Ask;
                case OptionChainExpiryGridColumn.CallBid:
                    return modelItem.CallModel == null ? null : (object)modelItem.CallModel.InstrumentPrice.Bid;
                case OptionChainExpiryGridColumn.CallVol:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Volume : double.NaN;
                case OptionChainExpiryGridColumn.CallNetChange:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.NetChange : double.NaN;
                case OptionChainExpiryGridColumn.CallOpenInt:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.OpenInterest : double.NaN;
                case OptionChainExpiryGridColumn.CallLast:
                    return modelItem.CallModel == null ? null : (object)modelItem.CallModel.InstrumentPrice.LastPrice;
                case OptionChainExpiryGridColumn.CallLow:
                    return modelItem.CallModel == null ? null : (object)modelItem.CallModel.InstrumentPrice.Low;
                case OptionChainExpiryGridColumn.CallHigh:
                    return modelItem.CallModel == null ? null : (object)modelItem.CallModel.InstrumentPrice.High;
                case OptionChainExpiryGridColumn.CallOpen:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Open : double.NaN;
                case OptionChainExpiryGridColumn.CallClose:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.LastClose : double.NaN;
                case OptionChainExpiryGridColumn.CallLastUpdated:
                    // Falls back to DateTime.MinValue because NaN cannot stand in for a date.
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.LastUpdated : DateTime.MinValue;    
                case OptionChainExpiryGridColumn.CallBidSize:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.BidSize : double.NaN;    
                case OptionChainExpiryGridColumn.CallAskSize:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.AskSize : double.NaN;
                case OptionChainExpiryGridColumn.CallVolatilityBid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.VolatilityBid : double.NaN;
                case OptionChainExpiryGridColumn.CallVolatilityAsk:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.VolatilityAsk : double.NaN;
                case OptionChainExpiryGridColumn.CallVolatilityMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.VolatilityMid : double.NaN;
                case OptionChainExpiryGridColumn.CallDeltaMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Delta : double.NaN;
                case OptionChainExpiryGridColumn.CallGammaMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Gamma : double.NaN;
                case OptionChainExpiryGridColumn.CallVegaMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Vega : double.NaN;
                case OptionChainExpiryGridColumn.CallRhoMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Rho : double.NaN;
                case OptionChainExpiryGridColumn.CallThetaMid:
                    return modelItem.CallModel != null ? modelItem.CallModel.InstrumentPrice.Theta : double.NaN;
                // Put columns repeat the call pattern exactly, including which columns give null
                // for an absent side.
                case OptionChainExpiryGridColumn.PutAsk:
                    return modelItem.PutModel == null ? null : (object)modelItem.PutModel.InstrumentPrice.Ask;
                case OptionChainExpiryGridColumn.PutBid:
                    return modelItem.PutModel == null ? null : (object)modelItem.PutModel.InstrumentPrice.Bid;
                case OptionChainExpiryGridColumn.PutVol:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Volume : double.NaN;
                case OptionChainExpiryGridColumn.PutOpenInt:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.OpenInterest : double.NaN;
                case OptionChainExpiryGridColumn.PutNetChange:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.NetChange : double.NaN;
                case OptionChainExpiryGridColumn.PutLast:
                    return modelItem.PutModel == null ? null : (object)modelItem.PutModel.InstrumentPrice.LastPrice;
                case OptionChainExpiryGridColumn.PutLow:
                    return modelItem.PutModel == null ? null : (object)modelItem.PutModel.InstrumentPrice.Low;
                case OptionChainExpiryGridColumn.PutHigh:
                    return modelItem.PutModel == null ? null : (object)modelItem.PutModel.InstrumentPrice.High;
                case OptionChainExpiryGridColumn.PutOpen:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Open : double.NaN;
                case OptionChainExpiryGridColumn.PutClose:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.LastClose : double.NaN;
                case OptionChainExpiryGridColumn.PutLastUpdated:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.LastUpdated : DateTime.MinValue;
                case OptionChainExpiryGridColumn.PutBidSize:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.BidSize : double.NaN;
                case OptionChainExpiryGridColumn.PutAskSize:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.AskSize : double.NaN;
                case OptionChainExpiryGridColumn.PutVolatilityBid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.VolatilityBid : double.NaN;
                case OptionChainExpiryGridColumn.PutVolatilityAsk:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.VolatilityAsk : double.NaN;
                case OptionChainExpiryGridColumn.PutVolatilityMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.VolatilityMid : double.NaN;
                case OptionChainExpiryGridColumn.PutDeltaMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Delta : double.NaN;
                case OptionChainExpiryGridColumn.PutGammaMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Gamma : double.NaN;
                case OptionChainExpiryGridColumn.PutVegaMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Vega : double.NaN;
                case OptionChainExpiryGridColumn.PutRhoMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Rho : double.NaN;
                case OptionChainExpiryGridColumn.PutThetaMid:
                    return modelItem.PutModel != null ? modelItem.PutModel.InstrumentPrice.Theta : double.NaN;
                // Row-level columns come from the row itself and have a value whichever sides
                // exist.
                case OptionChainExpiryGridColumn.Strike:
                    return modelItem.Strike;
                case OptionChainExpiryGridColumn.Expiry:
                    return modelItem.Expiry;
                case OptionChainExpiryGridColumn.ExpiryContractSize:
                    return modelItem.ExpiryDateContractSize;
                // Any enum member without a case here is answered by the base accessor.
                default:
                    return base.GetValueTyped(modelItem, propertyName);
            }
        }        
    }
}
