/*
 * Represents a multi-leg order as one parent row in the open-orders grid. It answers the
 * open-order interface mostly from MultiLegOrderInfo and the Account, with fixed defaults for
 * single-order data. Leg-wide flags such as Modifiable and Cancelable are computed over the leg
 * items. The price is exposed through a wrapper that reads OrderPrice back from the item. Equality
 * and hashing rest on the order info, link id and type, account and allocation key; UpdateState
 * copies a newer item's state in and reports whether that identity changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class OpenOrdersLinkModelItem : IOpenOrdersModelItem, IInstrumentPriceFormattingAware, IEquatable<OpenOrdersLinkModelItem>, IGridRowItemSkipCountThisObj
    {
        /// <summary>
        /// Most members and GetHashCode dereference _orderInfo without a null check, so it must be
        /// non-null.
        /// </summary>
        private MultiLegOrderInfo _orderInfo;
        /// <summary>
        /// Equality and hashing tolerate a null _account, but ClientName, ClientId and AccountID
        /// dereference it.
        /// </summary>
        private Account _account;
        private AllocationKeyInfo _allocationKey;
        private DoublePriceWrapper<OpenOrdersLinkModelItem> _orderPriceWrapper;
        private string _symbol;
        /// <summary>
        /// Modifiable and Cancelable aggregate over these legs; an empty list makes both true,
        /// because All over no elements is true.
        /// </summary>
        private IList<IOpenOrdersModelItem> _legs;

        public OpenOrdersLinkModelItem(MultiLegOrderInfo orderInfo, Account account, AllocationKeyInfo allocationKey, string symbol, IList<IOpenOrdersModelItem> legs)
        {
            _orderInfo = orderInfo;
            _orderPriceWrapper = new DoublePriceWrapper<OpenOrdersLinkModelItem>(this, item => item.OrderPrice);
            _account = account;
            _allocationKey = allocationKey;
            _symbol = symbol;
            _legs = legs;
        }

        /// <summary>
        /// Returns false and changes nothing when updatedState is not a link item. Otherwise it
        /// copies the fields from that item and reports whether the identity differed before the
        /// copy.
        /// </summary>
        public bool UpdateState(IOpenOrdersModelItem updatedState, string symbol = null)
        {
            var newItem = updatedState as OpenOrdersLinkModelItem;
            if (newItem == null)
                return false;

            // This comparison runs before copying, because afterwards the two items would match.
            // Equals ignores symbol and legs, so a change to those alone returns false.
            var hasChanged = !Equals(updatedState);

            _orderInfo = newItem._orderInfo;
            _allocationKey = newItem._allocationKey;
            _account = newItem._account;
            // After this line, Price reads through a wrapper bound to newItem rather than this
            // item; both hold the same order info at this point.
            _orderPriceWrapper = newItem._orderPriceWrapper;
            // A null symbol argument keeps the current symbol; newItem's own symbol is never
            // taken.
            _symbol = symbol ?? _symbol;
            _legs = newItem._legs;
            return hasChanged;
        }

        #region IOpenOrdersModelItem

        public string ClientName
        {
            get { return _account.ClientName; }
        }

        public string ContractType
        {
            get { return _orderInfo.ContractType; }
        }

        public ContractParameters ContractParameters
        {
            // A new empty ContractParameters is created on every read.
            get { return new ContractParameters(); }
        }

        public int ClientId
        {
            get { return _account.ClientId; }
        }

        public int TradeMakerId
        {
            get { return 0; }
        }

        public int SubscriptionId
        {
            get { return 0; }
        }

        public int OrderId
        {
            get { return LinkId; }
        }

        public string OrderKey
        {
            // The key is "L", the numeric link type, "_" and the link id; e.g. link type 2 and id
            // 57 give "L2_57".
            get { return "L" + (int)LinkType + "_" + LinkId; }
        }

        public double OrderPrice
        {
            get { return _orderInfo.OrderPrice; }
        }

        public OrderType OrderType
        {
            get { return _orderInfo.OrderType; }
        }

        public DurationType Duration
        {
            get { return _orderInfo.DurationType; }
        }

        public double StopLimitPrice
        {
            get { return double.NaN; }
        }

        public double SharePrice
        {
            get { return double.NaN; }
        }

        public OrderInfo OrderInfo
        {
            get { return _orderInfo.OrderInfo; }
        }

        public bool Modifiable
        {
            // Modifiable is true only if every leg is; e.g. one non-modifiable leg out of three
            // makes the whole link non-modifiable.
            get { return _legs.All(l => l.Modifiable); }
        }

        public bool Cancelable
        {
            get { return _legs.All(l => l.Cancelable); }
        }

        public InstrumentPriceData CurrentInstrumentPrice => null;

        public IPrice DistanceToMarket => null;

        /// <summary>
        /// No code in this class calls the private setter, so the value stays at its default.
        /// </summary>
        public RejectReason RejectReason { get; private set; }

        public FeedPrice CurrentPrice => null;

        /// <summary>
        /// Throws NotSupportedException; consistent with this, CurrentPrice always returns null.
        /// </summary>
        public void ClearCurrentPrice()
        {
            throw new NotSupportedException();
        }

        public bool HasTrailingStopPriceDifference
        {
            get { return false; }
        }

        public double TrailingStopPriceDifference
        {
            get { return double.NaN; }
        }

        public bool IsNonMarketCFD
        {
            get { return false; }
        }

        public bool IsNonWorkingOrder
        {
            get { return false; }
        }

        public double TrailingStep
        {
            get { return double.NaN; }
        }

        public InstrumentTypes InstrumentType
        {
            get { return _orderInfo.InstrumentType; }
        }

        public Instrument Instrument
        {
            get { return _orderInfo.Instrument; }
        }

        public ExternalOrderStatus ExternalOrderStatus
        {
            get { return _orderInfo.ExternalOrderStatus; }
        }

        public string AccountID
        {
            get { return _account.AccountId; }
        }

        public CorrelationTypes CorrelationType
        {
            get { return _orderInfo.CorrelationType; }
        }

        public AllocationKeyInfo AllocationKey
        {
            get { return _allocationKey; }
        }


        public bool PositionBuildUp => false;

        public DateTime ExpiryDate
        {
            get { return DateTime.MinValue; }
        }

        public double Amount
        {
            get { return _orderInfo.Amount; }
        }

        public double Filled
        {
            get { return _orderInfo.Filled; }
        }

        public double Remaining
        {
            get { return _orderInfo.Remaining; }
        }

        public IPrice Price
        {
            get { return _orderPriceWrapper; }
        }

        public BuySellType BuySell
        {
            get { return _orderInfo.BuySell; }
        }

        public InstrumentData InstrumentData
        {
            get { return _orderInfo.InstrumentData; }
        }

        public string Symbol
        {
            get { return _symbol; }
        }

        public string Description
        {
            get { return string.Empty; }
        }

        public ExchangeData Exchange
        {
            get { return _orderInfo.Exchange; }
        }

        public SectorData Sector
        {
            get { return _orderInfo.Sector; }
        }

        public InstrumentCategory InstrumentCategory
        {
            // Calls the static InstrumentData.GetInstrumentCategory on the order's instrument type
            // instead of reading the InstrumentData property.
            get { return InstrumentData.GetInstrumentCategory(_orderInfo.InstrumentType); }
        }

        public OpenOrderRelation OrderRelation
        {
            // Always reports ParentOrder, since the row stands for the link over its legs.
            get { return OpenOrderRelation.ParentOrder; }
        }

        public double? OptionStrike
        {
            get { return null; }
        }

        public DateTime? OptionExpiry
        {
            get { return null; }
        }

        public PutCallType? OptionPutCallType
        {
            get { return null; }
        }

        public OpenCloseType? OptionOpenCloseType
        {
            get { return null; }
        }

        public bool IsContractOptionsOrder
        {
            get { return false; }
        }

        /// <summary>
        /// The related order ids use -1, unlike the 0 returned by TradeMakerId, SubscriptionId and
        /// RelatedPositionId.
        /// </summary>
        public int RelatedOrderId
        {
            get { return -1; }
        }

        public int RelatedSecondOrderId
        {
            get { return -1; }
        }

        public DateTime OrderTime
        {
            get { return _orderInfo.OrderTime; }
        }

        public int RelatedPositionId
        {
            get { return 0; }
        }

        public ForwardDate? ForwardDate
        {
            get { return null; }
        }

        #endregion

        #region Equals, GetHashCode
        

        /// <summary>
        /// Returns a hashcode.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares, multiplying by 63 and XOR-ing each one
            // in; a null account or allocation key contributes 0. For example, a LinkId hash of 5
            // and a LinkType hashing to 2 give 5*63 ^ 2 = 315 ^ 2 = 313. Overflow wraps in the
            // default unchecked context.
            var result = LinkId.GetHashCode();

            result = (result * 63) ^ LinkType.GetHashCode();
            result = (result * 63) ^ _orderInfo.GetHashCode();
            result = (result * 63) ^ (_account != null ? _account.GetHashCode() : 0);
            result = (result * 63) ^ (_allocationKey != null ? _allocationKey.GetHashCode() : 0);

            return result;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        public override bool Equals(object obj)
        {
            // Non-link objects, including null, are unequal; link items go to the typed overload.
            var otherItem = obj as OpenOrdersLinkModelItem;
            if (otherItem == null)
                return false;

            return Equals(otherItem);
        }

        /// <summary>
        ///  Determines whether the specified <see cref="OpenOrdersLinkModelItem"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="otherItem">Compared Object.</param>
        /// <returns></returns>
        public bool Equals(OpenOrdersLinkModelItem otherItem)
        {
            if (otherItem == null)
                return false;

            // These != checks use the types' equality operators, which for types without an
            // overload means reference identity.
            if (_orderInfo != otherItem._orderInfo)
                return false;

            if (LinkId != otherItem.LinkId)
                return false;

            if (LinkType != otherItem.LinkType)
                return false;

            if (_account != otherItem._account)
                return false;

            if (_allocationKey != otherItem._allocationKey)
                return false;

            return true;
        }

        #endregion

        #region not used, hard coded or returning default values

        /// <summary>
        /// A new empty strategy info is created on every read, paired with strategy id 0.
        /// </summary>
        public int AlgorithmicOrderStrategyId { get { return 0; } }
        public AlgorithmicOrderStrategyInfo AlgorithmicOrderStrategy { get { return new AlgorithmicOrderStrategyInfo(); } }

        /// <summary>
        /// Always true, so through IGridRowItemSkipCountThisObj the item reports that it should be
        /// skipped when counting.
        /// </summary>
        public bool SkipCountThisObj { get { return true; } }
        public int LinkId { get { return _orderInfo.LinkId; } }

        /// <summary>
        /// LinkId and LinkType come from the order info and feed Equals, GetHashCode and OrderKey.
        /// </summary>
        public LinkType LinkType { get { return _orderInfo.LinkType; } }
        public bool TradeMakerRelated => false;
        public bool SocialTradeRelated { get { return false; } }

        public bool AllowAmountDecimals { get { return false; } }

        public int Decimals
        {
            get { return _orderInfo.Decimals; }
        }

        public int DisplayDecimals
        {
            get { return _orderInfo.DisplayDecimals; }
        }

        public TradeSubTypes TradeSubType { get { return TradeSubTypes.None; } }

        /// <summary>
        /// Reading gives null and setting throws NotSupportedException; the Open Orders group
        /// header therefore steps past link items to their first leg for these values.
        /// </summary>
        public NetPosition NetPosition { get { return null; } set { throw new NotSupportedException(); } }

        public NetOrders NetOrder { get { return null; } set { throw new NotSupportedException(); } }
        #endregion
    }
}
