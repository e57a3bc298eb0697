/*
 * Wraps an order snapshot and its instrument, account, allocation key and net-order data as a row
 * model with live prices. The row's values, such as order price, modifiability, option details and
 * trade subtype, are worked out from these parts. UpdateState swaps in the parts of a newer
 * snapshot and uses the field-by-field Equals to report whether anything shown changed. Price
 * objects are created once in the constructor and only when the instrument data is valid.
 * DistanceToMarketPrice reads the order's current market price and order price to give a signed
 * distance between them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;


namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public class OpenOrdersModelItem : PriceManager.PriceSubscriptionModelItem, IOpenOrdersModelItem, IInstrumentPriceFormattingAware
    {
        private OrderInfo _orderInfo;
        private Account _account;
        private AllocationKeyInfo _allocationKey;
        private InstrumentData _instrumentData;
        /// <summary>
        /// Set only when the constructor gets valid instrument data and never replaced, so it stays
        /// null for an order first built without it.
        /// </summary>
        private readonly InstrumentPriceData _currentInstrumentPrice;
        /// <summary>
        /// Created under the same condition as _currentInstrumentPrice, so any
        /// DistanceToMarketPrice always finds a non-null CurrentPrice on its order.
        /// </summary>
        private readonly DistanceToMarketPrice _distanceToMarket;
        private readonly IPrice _price;
        private NetOrders _netOrder;
        private NetPosition _netPosition;

        public OpenOrdersModelItem(OrderInfo orderInfo, InstrumentData instrumentData, Account account, AllocationKeyInfo allocationKey, NetOrders netOrder)
        {
            _orderInfo = orderInfo;
            _instrumentData = instrumentData;
            _account = account;
            _allocationKey = allocationKey;
            if(instrumentData != null && instrumentData.IsValid)
            {
                _currentInstrumentPrice  = new InstrumentPriceData(instrumentData);
                _distanceToMarket = new DistanceToMarketPrice(this);
            }
            // The lambda calls GetPrice, which reads _orderInfo when it runs, so the wrapper
            // follows state copied in by UpdateState.
            _price = new DoublePriceWrapper<IOpenOrdersModelItem>(this, o => GetPrice());
            _netOrder = netOrder;
        }

        public bool UpdateState(IOpenOrdersModelItem updatedState, string symbol = null)
        {
            var item = updatedState as OpenOrdersModelItem;
            if(item == null)
            {
                return false;
            }

            // The comparison runs before the copy, so it measures the old state against the new
            // one; an argument of another type returns false and changes nothing.
            var isUpdated = !Equals(item);

            // Only the data parts are swapped; the price objects built in the constructor are
            // kept.
            _orderInfo = item._orderInfo;
            _allocationKey = item._allocationKey;
            _instrumentData = item._instrumentData;
            _account = item._account;
            _netOrder = item._netOrder;
            _netPosition = item._netPosition;
            return isUpdated;
        }

        public override void UpdatePrice(List<FeedData> dataList)
        {
            if(CurrentInstrumentPrice != null)
            {
                CurrentInstrumentPrice.Update(dataList);
            }
        }

        public override void SubscriptionRejected(RejectReason reason)
        {
            // A null data list is passed to the price data before the reason is recorded.
            UpdatePrice(null);
            RejectReason = reason;
        }

        public string ClientName => _account.ClientName;
        public string ContractType => _orderInfo.ContractType;
        public override ContractParameters ContractParameters => _orderInfo.Contract;
        public int ClientId => _orderInfo.ClientId;
        public int TradeMakerId => _orderInfo.TradeMakerId;

        public override int SubscriptionId
        {
            get { return OrderId; }
            // The subscription ID is tied to the order ID: setting -1 or the same ID does nothing,
            // and any other value throws.
            set
            {
                if(value == -1 || value == OrderId)
                {
                    return;
                }
                throw new InvalidOperationException();
            }
        }

        public int OrderId => _orderInfo.OrderId;

        public string OrderKey => OrderId.ToString();

        public OrderType OrderType => _orderInfo.OrderType;

        public DurationType Duration => _orderInfo.DurationType;

        public double StopLimitPrice => _orderInfo.StopLimitPrice;

        /// <summary>
        /// Only "SF" contracts carry a share price; every other contract type reports 0.
        /// </summary>
        public double SharePrice => ContractType == "SF" ? _orderInfo.Price : 0;

        public OrderInfo OrderInfo => _orderInfo;

        /// <summary>
        /// Modifiable requires Cancelable, a duration other than DayFOK, no Linked bit in the
        /// correlation type, an order type supported for this TradeSubType, a tradable instrument
        /// and a non-algorithmic order.
        /// </summary>
        public bool Modifiable => Cancelable
                                  && Duration != DurationType.DayFOK
                                  && (_orderInfo.CorrelationType & CorrelationTypes.Linked) == CorrelationTypes.None
                                  && InstrumentData.SupportsOrderType(OrderType, TradeSubType)
                                  && _instrumentData.IsTradable
                                  && !TradeHelper.IsAlgorithmicOrder(OrderType);

        public bool Cancelable => OrderType != OrderType.Algorithmic
                                  && OrderType != OrderType.Grouping
                                  && OrderProcessor.IsSupportedContractType(_orderInfo.ContractType);

        public InstrumentPriceData CurrentInstrumentPrice => _currentInstrumentPrice;
        public IPrice DistanceToMarket => _distanceToMarket;
        public FeedPrice CurrentPrice
        {
            get
            {
                if(_currentInstrumentPrice == null)
                    return null;
                // Whether the bid or the ask is relevant depends on the order's side, order type
                // and instrument type.
                var marketSide = PriceHelper.GetMarketSide(BuySell, OrderType, InstrumentType);
                return (marketSide == MarketSide.Ask) ? _currentInstrumentPrice.Ask : _currentInstrumentPrice.Bid;
            }
        }

        public override void ClearCurrentPrice()
        {
            if(_currentInstrumentPrice != null)
            {
                _currentInstrumentPrice.ClearPrices();
            }
        }

        public override bool CurrentPriceReceived => CurrentInstrumentPrice != null && CurrentInstrumentPrice.CurrentPriceReceived;

        public bool HasTrailingStopPriceDifference => _orderInfo.TrailingStopPriceDifference != 0;
        public double TrailingStopPriceDifference => _orderInfo.TrailingStopPriceDifference;

        public bool IsNonMarketCFD => ContractType == "SF" && !TradeHelper.IsMarketOrder(OrderType);

        public bool IsNonWorkingOrder => TradeHelper.IsNonWorkingOrder(OrderRelation);

        public double TrailingStep => _orderInfo.TrailingStopPriceChangeThreshold;

        public InstrumentTypes InstrumentType => _orderInfo.Instrument.Type;

        public ExternalOrderStatus ExternalOrderStatus => _orderInfo.ExternalStatus;

        public override string AccountID => _orderInfo.Account;

        public AllocationKeyInfo AllocationKey => _allocationKey;
        public CorrelationTypes CorrelationType => _orderInfo.CorrelationType;

        public bool PositionBuildUp => _orderInfo.PositionBuildUp;

        public DateTime ExpiryDate => _orderInfo.OrderExpiryDate;

        public override double Amount => _orderInfo.Amount;
        public double Filled => _orderInfo.AmountFilled;
        public double Remaining => _orderInfo.AmountRemaining;

        public IPrice Price
        {
            get
            {
                // Market orders, legs of a BO link and orders without instrument data have no
                // order price to show.
                if(InstrumentData == null || TradeHelper.IsMarketOrder(OrderType) || OrderRelation == OpenOrderRelation.LinkLegMO)
                    return null;
                return _price;
            }
        }
        private double GetPrice()
        {
            // Nonstandard "SF" instruments show the estimated CFD price instead of the order
            // price.
            var isCFD = ContractType == "SF" && InstrumentType == InstrumentTypes.Nonstandard;
            if (!isCFD)
                return _orderInfo.Price;
            return _orderInfo.EstimatedCfdPrice;
        }

        public BuySellType BuySell => _orderInfo.BuySell;

        public override InstrumentData InstrumentData => _instrumentData;
        public Instrument Instrument => _orderInfo.Instrument;

        public string Symbol => _orderInfo.Instrument.Symbol;

        public string Description
        {
            get
            {
                if(_instrumentData == null || !_instrumentData.IsValid)
                    return _orderInfo.Instrument.Symbol;
                return _instrumentData.Description;
            }
        }

        public ExchangeData Exchange
        {
            get
            {
                // The exchange is shown only for valid instrument data whose exchange data are
                // public.
                if(_instrumentData == null || !_instrumentData.IsValid || !_instrumentData.AreExchangeDataPublic)
                    return null;
                return _instrumentData.Exchange;
            }
        }

        public SectorData Sector
        {
            get
            {
                if(_instrumentData == null || !_instrumentData.IsValid)
                    return null;
                return _instrumentData.Sector;
            }
        }

        public InstrumentCategory InstrumentCategory
        {
            get
            {
                // Without valid instrument data, the category is derived from the order's
                // instrument type.
                if(_instrumentData == null || !_instrumentData.IsValid)
                    return InstrumentData.GetInstrumentCategory(_orderInfo.Instrument.Type);
                return _instrumentData.InstrumentCategory;
            }
        }

        /// <summary>
        /// A positive LinkId with link type BO overrides the relation stored on the order and marks
        /// the order as a BO leg.
        /// </summary>
        public OpenOrderRelation OrderRelation => LinkId > 0 && LinkType == LinkType.BO ? OpenOrderRelation.LinkLegMO : _orderInfo.OrderRelation;

        /// <summary>
        /// Option fields are null unless the instrument data is valid and describes an option.
        /// </summary>
        public double? OptionStrike => IsContractOptionsOrder ? (double?)_instrumentData.ContractOptionStrike : null;
        public DateTime? OptionExpiry => IsContractOptionsOrder ? (DateTime?)_instrumentData.ExpiryDate : null;
        public PutCallType? OptionPutCallType => IsContractOptionsOrder ? (PutCallType?)_instrumentData.ContractOptionTradeType : null;
        public OpenCloseType? OptionOpenCloseType => IsContractOptionsOrder ? (OpenCloseType?)_orderInfo.OpenCloseType : null;

        public bool IsContractOptionsOrder => _instrumentData != null && _instrumentData.IsValid && _instrumentData.IsOption;

        public int RelatedOrderId => _orderInfo.RelatedOrderId;
        public int RelatedSecondOrderId => _orderInfo.RelatedSecondOrderId;
        public DateTime OrderTime => _orderInfo.RegistrationTime;
        public int RelatedPositionId => _orderInfo.RelatedPositionId;
        /// <summary>
        /// Non-algorithmic orders report strategy 0, whatever the order info holds.
        /// </summary>
        public int AlgorithmicOrderStrategyId => TradeHelper.IsAlgorithmicOrder(_orderInfo.OrderType) ? _orderInfo.AlgorithmicOrderStrategyId : 0;
        public AlgorithmicOrderStrategyInfo AlgorithmicOrderStrategy => _orderInfo.AlgorithmicOrderStrategy;

        public int LinkId => _orderInfo.LinkId;
        public LinkType LinkType => _orderInfo.LinkType;

        public bool TradeMakerRelated => TradeMakerId > 0;

        public bool SocialTradeRelated => (_orderInfo.CorrelationType & CorrelationTypes.FromLinkedOrder) != 0;

        public bool AllowAmountDecimals => InstrumentType == InstrumentTypes.CFDFuture;
        public RejectReason RejectReason { get; private set; }

        /// <summary>
        /// Mixes the order info, account and allocation key hashes, multiplying by 63 and XORing at
        /// each step, with 0 for a null part.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = _orderInfo.GetHashCode();
            hash = hash * 63 ^ (_account != null ?_account.GetHashCode() : 0);
            hash = hash * 63 ^ (_allocationKey != null ? _allocationKey.GetHashCode() : 0);
            return hash;
        }

        public override bool Equals(object obj)
        {
            var otherItem = obj as OpenOrdersModelItem;
            if(otherItem == null)
                return false;
            return Equals(otherItem);
        }
        /// <summary>
        /// Compares the values shown for the order rather than the wrapped objects; Exchange,
        /// Sector and AllocationKey are compared with !=.
        /// </summary>
        public bool Equals(OpenOrdersModelItem otherItem)
        {
            if(OrderId != otherItem.OrderId) return false;
            if(AccountID != otherItem.AccountID) return false;
            if(Amount != otherItem.Amount) return false;
            if(BuySell != otherItem.BuySell) return false;
            if(ClientId != otherItem.ClientId) return false;
            if(ClientName != otherItem.ClientName) return false;
            if(ContractType != otherItem.ContractType) return false;
            if(Duration != otherItem.Duration) return false;
            if(Exchange != otherItem.Exchange) return false;
            if(ExpiryDate != otherItem.ExpiryDate) return false;
            if(ExternalOrderStatus != otherItem.ExternalOrderStatus) return false;
            if(Filled != otherItem.Filled) return false;
            if(HasTrailingStopPriceDifference != otherItem.HasTrailingStopPriceDifference) return false;
            if(InstrumentCategory != otherItem.InstrumentCategory) return false;
            if(IsNonMarketCFD != otherItem.IsNonMarketCFD) return false;
            if(InstrumentType != otherItem.InstrumentType) return false;
            if(OrderTime != otherItem.OrderTime) return false;
            if(OrderType != otherItem.OrderType) return false;
            // Order prices are compared through MathHelper.DoublesDiffer instead of exact double
            // equality.
            if(MathHelper.DoublesDiffer(_price.Value, otherItem._price.Value)) return false;
            if(RelatedOrderId != otherItem.RelatedOrderId) return false;
            if(RelatedPositionId != otherItem.RelatedPositionId) return false;
            if(RelatedSecondOrderId != otherItem.RelatedSecondOrderId) return false;
            if(OrderRelation != otherItem.OrderRelation) return false;
            if(Remaining != otherItem.Remaining) return false;
            if(Sector != otherItem.Sector) return false;
            if(SharePrice != otherItem.SharePrice) return false;
            if(StopLimitPrice != otherItem.StopLimitPrice) return false;
            if(TradeMakerId != otherItem.TradeMakerId) return false;
            if(TradeMakerRelated != otherItem.TradeMakerRelated) return false;
            if(SocialTradeRelated != otherItem.SocialTradeRelated) return false;
            if(TrailingStep != otherItem.TrailingStep) return false;
            if(AllocationKey != otherItem.AllocationKey) return false;
            if(AlgorithmicOrderStrategyId != otherItem.AlgorithmicOrderStrategyId) return false;
            if(LinkId != otherItem.LinkId) return false;
            if (LinkType != otherItem.LinkType) return false;
            return true;
        }

        /// <summary>
        /// For a non-market "SF" order the order price differs from SharePrice only when GetPrice
        /// returned EstimatedCfdPrice, for example an order price of 10.5 against an estimate of
        /// 10.52; InstrumentData.Decimals is then used, and OrderDecimals in all other cases.
        /// </summary>
        public int Decimals => IsNonMarketCFD && (Price.Value != SharePrice) ? InstrumentData.Decimals : InstrumentData.OrderDecimals;
        public int DisplayDecimals => _instrumentData.DisplayDecimals;

        private bool HasForexRtcPrices => InstrumentData != null
                                           && (InstrumentData.Type & (InstrumentTypes.Forex | InstrumentTypes.ForexBonds)) != 0;
        private bool HasCfdRtcPrices => InstrumentData != null
                                        && (InstrumentData.Type == InstrumentTypes.CFD
                                            || InstrumentData.Type == InstrumentTypes.CFDBond);
        /// <summary>
        /// The checks run in priority order: forex DMA prices first, then the Forex or ForexBonds
        /// flags, then CFD or CFDBond, else Normal.
        /// </summary>
        public TradeSubTypes TradeSubType
        {
            get
            {
                if(_currentInstrumentPrice != null && _currentInstrumentPrice.IsForexDmaPrice)
                    return TradeSubTypes.ForexDMA;
                if(HasForexRtcPrices)
                    return TradeSubTypes.ForexRTC;
                if (HasCfdRtcPrices)
                    return TradeSubTypes.CfdRtc;
                return TradeSubTypes.Normal;
            }
        }

        /// <summary>
        /// Written by OpenOrdersList when net positions arrive, and also copied over by
        /// UpdateState.
        /// </summary>
        public NetPosition NetPosition
        {
            get { return _netPosition; }
            set
            {
                _netPosition = value;
            }

        }

        public NetOrders NetOrder
        {
            get { return _netOrder; }
        }


        public ForwardDate? ForwardDate => _orderInfo.Contract.ForwardDate;
    }



    /// <summary>
    /// Reports the signed distance between an order's market price and its order price as an
    /// IPrice; most other members pass through to the order's CurrentPrice.
    /// </summary>
    public class DistanceToMarketPrice : IPrice
    {
        private readonly OpenOrdersModelItem _order;
        public DistanceToMarketPrice(OpenOrdersModelItem order)
        {
            _order = order;
        }

        public double Value
        {
            get
            {
                // Linked orders and BO legs report no distance.
                if(_order.OrderRelation == OpenOrderRelation.Linked
                    || _order.OrderRelation == OpenOrderRelation.LinkLegMO)
                {
                    return 0;
                }

                // Spread and combination instruments use the boxed price instead of the side
                // price.
                var value = _order.CurrentPrice.Value;
                // override price value using instrument boxed price or spread combination boxed price
                if ((_order.InstrumentType & (InstrumentTypes.Spread | InstrumentTypes.Combination)) != 0)
                {
                    value = _order.CurrentInstrumentPrice.BoxedPrice.Value;
                }

                // For stops, a buy at 105 with the market at 102 gives 102 - 105 = -3, and a sell
                // at 98 with the market at 102 gives 98 - 102 = -4; the result goes positive once
                // the market crosses the stop.
                if (TradeHelper.IsStopOrder(_order.OrderType))
                {
                    if(_order.BuySell != BuySellType.Sell)
                        return value - _order.Price.Value;
                    return _order.Price.Value - value;
                }

                // Market orders are checked after stops, so stop types that count as market orders
                // still get a distance.
                if(TradeHelper.IsMarketOrder(_order.OrderType))
                    return 0;

                // For limits, the order price minus the market price is used for buys and the
                // reverse for sells: a buy limit at 100 with an ask of 102 gives -2, and it
                // becomes positive once the ask falls below 100.
                if(_order.BuySell != BuySellType.Buy)
                    return value - _order.Price.Value;
                return _order.Price.Value - value;
            }
        }

        public PriceMovement Movement
        {
            get
            {
                // Sell orders report the opposite of the market's movement, and unknown values map
                // to None; other orders pass the movement through unchanged.
                if(_order.BuySell == BuySellType.Sell)
                {
                    switch(_order.CurrentPrice.Movement)
                    {
                        case PriceMovement.None:
                            return PriceMovement.None;
                        case PriceMovement.Up:
                            return PriceMovement.Down;
                        case PriceMovement.Down:
                            return PriceMovement.Up;
                        default:
                            return PriceMovement.None;
                    }
                }
                return _order.CurrentPrice.Movement;
            }
        }

        public InstrumentData InstrumentData => _order.CurrentPrice.InstrumentData;

        public PriceType PriceType => _order.CurrentPrice.PriceType;

        public double Delay => _order.CurrentPrice.Delay;

        public MarketSide MarketSide => _order.CurrentPrice.MarketSide;

        public bool IsValidValue => _order.CurrentPrice.IsValidValue;

        public bool IsValid => _order.CurrentPrice.IsValid;

        public int Decimals => _order.CurrentPrice.Decimals;
        public int DisplayDecimals => _order.CurrentPrice.DisplayDecimals;

        public PriceAttributes PriceAttributes => _order.CurrentPrice.PriceAttributes;

        public override string ToString()
        {
            // Formats the computed distance with default double formatting, not with Decimals or
            // DisplayDecimals.
            return Value.ToString();
        }

        public int DisplayExchangeId => _order.CurrentPrice.DisplayExchangeId;
    }
}
