/*
 * Holds the ticket's order state by forwarding almost every property to one
 * MultiLegOrderTradeLogic. It also owns the list of leg models, which the trade logic receives
 * whole through SetLegs each time the list changes. Changes flow back up: trade logic and leg
 * PropertyChanged events are raised again under this model's own property names. CanPlaceOrder is
 * raised after every trade logic change. Changes to the leg list or to a leg recompute the totals
 * and ask for margin again. Margin is requested from IMarginInfo with a callback, and the stored
 * _readMargin closure reads the answer with that request's own arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.ClientStation.Modules.OrderLeg;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The combination order ticket's model: the legs and the order over the trade logic's
    /// MultiLegOrderTradeLogic, which prices the legs together, validates them and places or
    /// changes the order through the connection's multi-leg order trade object.
    /// </summary>
    public class MultiLegOrdersModel : ModuleModelBase, IMultiLegOrdersModel
    {
        private readonly IFramework _framework;
        private readonly IServiceProviderExt _serviceProvider;
        private readonly MultiLegOrderTradeLogic _tradeLogic;
        private readonly IMarginInfo _marginInfo;
        /// <summary>
        /// Replaced by each RefreshMargin with a closure over that request's arguments; until the
        /// first request it returns null, so MarginInfo_Updated gives NaN.
        /// </summary>
        private Func<int[], MarginInfoDataList> _readMargin = errors => null;
        /// <summary>
        /// NaN means there is no answer yet, the answer carried an error, or it had no equity
        /// entry.
        /// </summary>
        private double _marginImpact = double.NaN;
        private readonly List<IOrderLegModel> _legs = new List<IOrderLegModel>();
        /// <summary>
        /// Latest value for each feed field from the trade logic's feed; a field not yet received
        /// reads as NaN through Greek.
        /// </summary>
        private readonly Dictionary<TradeFeedField, double> _greeks = new Dictionary<TradeFeedField, double>();
        private IMultiLegOrdersProperties _moduleProperties;
        /// <summary>
        /// Never null, because the Instrument setter replaces null with NoInstrument.
        /// </summary>
        private InstrumentData _instrument = InstrumentData.NoInstrument;

        public MultiLegOrdersModel(IFramework framework, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronizeObject)
            : base(synchronizeObject)
        {
            _framework = framework;
            _serviceProvider = serviceProvider;
            // Owned by this model and disposed in ModuleDispose; every order property below reads
            // or writes through it.
            _tradeLogic = new MultiLegOrderTradeLogic(serviceProvider, synchronizeObject);
            _marginInfo = serviceProvider.GetService<IMarginInfo>();
            // The handlers are attached before any property is set, so the values set during
            // ModuleInitializeFromProperties are raised again to the view.
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.ValidationResultChanged += TradeLogic_ValidationResultChanged;
            _tradeLogic.TradeFeedUpdate += TradeLogic_TradeFeedUpdate;
            _tradeLogic.OrderPlaced += TradeLogic_OrderPlaced;
            // Rejections and approvals are raised again with this model as sender.
            _tradeLogic.PlaceOrderRejected += (s, e) => PlaceOrderRejected.SafeInvoke(this, e);
            _tradeLogic.ChangeOrderRejected += (s, e) => ChangeOrderRejected.SafeInvoke(this, e);
            _tradeLogic.ApproveOrder += (s, e) => OnApproveOrder.SafeInvoke(this, e);
        }

        protected override void ModuleDispose(bool disposing)
        {
            if (disposing)
            {
                // Each leg's handler is removed before the leg is disposed, so nothing the leg
                // raises while disposing runs Leg_PropertyChanged.
                foreach (IOrderLegModel leg in _legs)
                {
                    leg.PropertyChanged -= Leg_PropertyChanged;
                    leg.Dispose();
                }
                _legs.Clear();
                _tradeLogic.Dispose();
                _marginInfo.UnsubscribeAll(this);
            }
        }

        public event EventHandler<EventArgs<OrderAction>> OrderChanged;
        public event EventHandler<EventArgs<RejectReason>> ChangeOrderRejected;
        public event EventHandler<EventArgs<RejectReason>> PlaceOrderRejected;
        public event EventHandler<ApproveMultiLegOrderEventArgs> OnApproveOrder;
        public event EventHandler<EventArgs<RejectReason>> MarginError;

        #region Module

        public new IMultiLegOrdersProperties ModuleProperties
        {
            get { return _moduleProperties; }
            set { _moduleProperties = value; }
        }

        IModuleProperties IModuleModel.ModuleProperties
        {
            get { return _moduleProperties; }
            // The direct cast throws InvalidCastException for properties of any other type.
            set { _moduleProperties = (IMultiLegOrdersProperties)value; }
        }

        /// <summary>
        /// A new order starts from the launch parameters; an order being changed (its link id)
        /// gets its legs, and its price, back from the open orders.
        /// </summary>
        public void ModuleInitializeFromProperties(IMultiLegOrdersProperties properties)
        {
            _moduleProperties = properties;
            // The account is set first because LoadOrder looks up open orders by AccountId and
            // gives each added leg that account.
            AccountId = properties.AccountId;
            AllocationKey = _serviceProvider.GetService<IClientInformation>().GetAllocationKey(properties.AllocationKeyId);
            OrderAmount = properties.OrderAmount;
            // A saved type or duration the trade logic doesn't support falls back to the first
            // supported one. For example, OrderType.None, the reset default, becomes the first
            // entry of ValidOrderTypes.
            OrderType = ValidOrderTypes.Contains(properties.OrderType) ? properties.OrderType : ValidOrderTypes.First();
            OrderDuration = ValidOrderDurations.Contains(properties.OrderDuration) ? properties.OrderDuration : ValidOrderDurations.First();
            // A non-zero link id means an existing order is being changed; in that case the launch
            // instrument is not used.
            if (properties.LinkId != 0)
            {
                LoadOrder(properties.LinkId);
            }
            else if (properties.Instrument != null)
            {
                Instrument = properties.Instrument;
            }
            // NaN, the reset default, and zero both keep the price already set, such as the one
            // LoadOrder took from the open order.
            if (!double.IsNaN(properties.OrderPrice) && properties.OrderPrice != 0)
            {
                OrderPrice = properties.OrderPrice;
            }
        }

        private void LoadOrder(int linkId)
        {
            var cache = _serviceProvider.GetService<IPositionsAndOrdersCache>();
            // Takes all of the account's open orders of every type and keeps those in the link; a
            // null list counts as empty.
            var orders = (cache.GetOrderInfoList(AccountId, null, InstrumentTypes.None) ?? new OrderInfoList()).Where(o => o.LinkId == linkId).ToList();
            if (orders.Count == 0)
                return;
            // LinkId is set before any leg is added, so the margin requests each AddLeg triggers
            // carry the link id and CanAddLeg already reads false.
            _tradeLogic.LinkId = linkId;
            // Uses the cache's multi-leg info, or, when the cache has none, one built from the leg
            // orders.
            _tradeLogic.Original = cache.GetMultiLegOrderInfo(linkId, _tradeLogic.AccountObject.ClientId) ?? new MultiLegOrderInfo(linkId, null, orders);
            // The order amount is the smallest leg amount, and each leg's ratio is its amount
            // divided by that and rounded: legs of 10 and 30 give amount 10 and ratios 1 and 3.
            OrderAmount = orders.Min(o => o.Amount);
            foreach (OrderInfo order in orders)
            {
                var leg = new OrderLegModel(_serviceProvider, ModuleSynchronizeObject, order.OrderId);
                var sides = OrderBuySellType.SupportedContractOptionsBuySellTypes.Where(t => t.BuySell == order.BuySell).ToList();
                // Picks the side with the order's buy/sell and open/close; if no side has that
                // open/close, the first side with that buy/sell is used.
                leg.BuySell = sides.FirstOrDefault(t => t.OpenClose == order.OrderParameters.OpenClose) ?? sides.First();
                AddLeg(leg, _framework.GetInstrument(order.Instrument, InstrumentTypes.All, InstrumentOptions.None), (int)Math.Round(order.Amount / OrderAmount));
            }
            // A NaN price on the original leaves the current price as it is.
            if (!double.IsNaN(_tradeLogic.Original.OrderPrice))
                OrderPrice = _tradeLogic.Original.OrderPrice;
        }

        #endregion

        #region Order

        public TradingSafetyFlags TradingSafetySettings
        {
            set { _tradeLogic.TradingSafetySettings = value; }
        }

        public void PreTradedeDisclaimersChanged(PreTradeDisclaimerRule rule)
        {
            _tradeLogic.PreTradedeDisclaimersChanged();
        }

        public bool IsTradingEnabled
        {
            set { _tradeLogic.IsTradingEnabled = value; }
        }

        public bool IsTradeLogicPropertyChangeAllowed
        {
            get { return _tradeLogic.IsPropertyChangeAllowed; }
        }

        public string AccountId
        {
            get { return _tradeLogic.Account; }
            set
            {
                // Only a real change is passed on, and the legs get the new account before the
                // trade logic does.
                if (_tradeLogic.Account != value)
                {
                    // The cast holds because every leg enters the list through the private AddLeg,
                    // which takes an OrderLegModel.
                    foreach (OrderLegModel leg in _legs)
                        leg.AccountId = value;
                    _tradeLogic.Account = value;
                }
            }
        }

        public List<Account> AllocatedAccounts
        {
            get { return _tradeLogic.AllocatedAccounts; }
            set { _tradeLogic.AllocatedAccounts = value; }
        }

        public AllocationKeyInfo AllocationKey
        {
            get { return _tradeLogic.AllocationKey; }
            set
            {
                if (_tradeLogic.AllocationKey != value)
                    _tradeLogic.AllocationKey = value;
            }
        }

        /// <summary>
        /// The instrument the ticket was opened or dropped on; an option that can be a leg is added
        /// as a leg.
        /// </summary>
        public InstrumentData Instrument
        {
            get { return _instrument; }
            set
            {
                // Null counts as NoInstrument, so clearing the instrument compares equal to an
                // already empty one.
                value = value ?? InstrumentData.NoInstrument;
                if (_instrument == value)
                    return;
                _instrument = value;
                OnPropertyChanged("Instrument");
                // The instrument becomes a leg only if it is supported and not already a leg, and
                // only on a new order while connected. Otherwise it only becomes the ticket's
                // instrument.
                if (IsInstrumentSupported(value) && CanAddLeg && !_legs.Any(l => l.InstrumentData == value))
                    AddLeg(value);
            }
        }

        public double? OrderTickSize
        {
            get { return _tradeLogic.OrderTickSize; }
        }

        public InstrumentData OrderTickSizeInstrument
        {
            get { return _tradeLogic.OrderTickSizeInstrument; }
        }

        public Func<OrderType, bool> OrderTypefilter
        {
            // A new delegate is built on each get; it reads SupportedOrderTypes when it is called,
            // so it follows later changes to that list.
            get { return type => _tradeLogic.SupportedOrderTypes.Contains(type); }
        }

        public double OrderAmount
        {
            get { return _tradeLogic.Amount; }
            set { _tradeLogic.Amount = value; }
        }

        public double OrderAmountFilled
        {
            get { return _tradeLogic.AmountFilled; }
            set { _tradeLogic.AmountFilled = value; }
        }

        public DurationType OrderDuration
        {
            get { return _tradeLogic.OrderDuration.Duration; }
            set
            {
                // A duration the trade logic doesn't support is ignored; the same rule applies to
                // OrderType below.
                if (OrderDuration != value && ValidOrderDurations.Contains(value))
                    _tradeLogic.OrderDuration = new OrderDuration(value);
            }
        }

        public OrderType OrderType
        {
            get { return _tradeLogic.OrderType; }
            set
            {
                if (OrderType != value && ValidOrderTypes.Contains(value))
                    _tradeLogic.OrderType = value;
            }
        }

        public double OrderPrice
        {
            get { return _tradeLogic.OrderPrice; }
            set
            {
                // double.Equals, unlike ==, treats NaN as equal to NaN, so setting NaN over NaN
                // doesn't reach the trade logic.
                if (!_tradeLogic.OrderPrice.Equals(value))
                    _tradeLogic.OrderPrice = value;
            }
        }

        public BuySellType OrderBuySell
        {
            get { return _tradeLogic.BuySell; }
            set { _tradeLogic.BuySell = value; }
        }

        public double OrderMaxAmount
        {
            get { return _tradeLogic.MaxOrderAmount; }
        }

        public double NetPositionAmount
        {
            // Reads 0 when there is no net position.
            get { return _tradeLogic.NetPosition == null ? 0 : _tradeLogic.NetPosition.Overall; }
        }

        public IPrice OrderAskPrice { get { return _tradeLogic.OrderAsk; } }
        public IPrice OrderBidPrice { get { return _tradeLogic.OrderBid; } }
        public IPrice OrderMidPrice { get { return _tradeLogic.OrderMid; } }

        /// <summary>
        /// A combination's price is below zero when it is a credit.
        /// </summary>
        public double OrderPriceMinimum
        {
            get { return double.MinValue; }
        }

        public IList<DurationType> ValidOrderDurations
        {
            get { return _tradeLogic.SupportedOrderDurations; }
        }

        public IList<OrderType> ValidOrderTypes
        {
            get { return _tradeLogic.SupportedOrderTypes; }
        }

        /// <summary>
        /// The order's validation with every leg's own.
        /// </summary>
        public IValidationResult ValidationResult
        {
            get
            {
                var result = new ValidationResult();
                // Built fresh on each read: the order's entries come first, then each leg's in
                // list order; null parts and null entry lists are skipped.
                foreach (IValidationResult part in new[] { _tradeLogic.ValidationResult }.Concat(_legs.Select(l => l.ValidationResult)))
                {
                    if (part != null && part.ValidationEntries != null)
                        result.AddEntries(part.ValidationEntries);
                }
                return result;
            }
        }

        #endregion

        #region Legs and totals

        public IList<IOrderLegModel> Legs
        {
            get { return _legs; }
        }

        /// <summary>
        /// Buying a combination at a positive price, or selling it at a negative one, pays.
        /// </summary>
        public bool IsDebit
        {
            // Buying at 1.5 gives true == true, a debit. Selling at -0.8 gives false == false,
            // also a debit. Selling at 2 gives false == true, a credit. A zero price counts as
            // non-negative.
            get { return (OrderBuySell == BuySellType.Buy) == (OrderPrice >= 0); }
        }

        public bool IsEditing
        {
            get { return _tradeLogic.LinkId != 0; }
        }

        /// <summary>
        /// The connection is lost: the ticket takes no changes until it is back.
        /// </summary>
        public bool IsInPanic
        {
            // Asks the connection service on every read, so there is no cached value to go stale.
            get { return !_serviceProvider.GetService<IConnection>().IsLoggedInStandard; }
        }

        public double Cost
        {
            get { return _legs.Sum(l => l.Cost); }
        }

        /// <summary>
        /// The margin the server asks for the order's legs together (NaN until it answers).
        /// </summary>
        public double MarginImpact
        {
            get { return _marginImpact; }
        }

        public string ClientDefaultCurrency
        {
            get { return _serviceProvider.GetService<IClientInformation>().ClientInfo.DefaultBaseCurrency; }
        }

        /// <summary>
        /// The legs' values: bought legs count up, sold legs down.
        /// </summary>
        public double NominalValue
        {
            // A bought leg of 500 and a sold leg of 300 give 200.
            get { return _legs.Cast<OrderLegModel>().Sum(l => l.BuySell.BuySell == BuySellType.Sell ? -l.NominalValue : l.NominalValue); }
        }

        public double Total
        {
            get { return NominalValue + Cost; }
        }

        public bool CanAddLeg
        {
            // The Instrument setter checks this before it adds a leg.
            get { return !IsEditing && !IsInPanic; }
        }

        /// <summary>
        /// The trade logic's rules (trading on, two legs or more, a limit price) and no leg in error.
        /// </summary>
        public bool CanPlaceOrder
        {
            // ValidationResult is rebuilt on every read, so this includes each leg's current
            // errors.
            get { return _tradeLogic.CanPlaceOrder && ValidationResult.Status != ValidationStatus.Error; }
        }

        /// <summary>
        /// Margin can be asked for once every leg has its option priced by the server.
        /// </summary>
        public bool CanRefreshMarginManually
        {
            // A single leg gives false: margin is only asked for two or more legs, every one of
            // them with a valid trade state.
            get { return _tradeLogic.AccountObject != null && _legs.Count > 1 && _legs.All(l => l.HasValidTradeState); }
        }

        public double GreeksDeltaMid { get { return Greek(TradeFeedField.Delta); } }
        public double GreeksGammaMid { get { return Greek(TradeFeedField.Gamma); } }
        public double GreeksThetaMid { get { return Greek(TradeFeedField.Theta); } }
        public double GreeksVegaMid { get { return Greek(TradeFeedField.Vega); } }
        public double GreeksRhoMid { get { return Greek(TradeFeedField.Rho); } }

        private double Greek(TradeFeedField field)
        {
            double value;
            return _greeks.TryGetValue(field, out value) ? value : double.NaN;
        }

        /// <summary>
        /// A new leg: the instrument given (or none yet), bought once per order amount.
        /// </summary>
        public IOrderLegModel AddLeg(InstrumentData instrument = null)
        {
            // The public way to add a leg: ratio 1, with NoInstrument when none is given.
            return AddLeg(new OrderLegModel(_serviceProvider, ModuleSynchronizeObject), instrument ?? InstrumentData.NoInstrument, 1);
        }

        private IOrderLegModel AddLeg(OrderLegModel leg, InstrumentData instrument, int ratio)
        {
            // The leg takes the order's trading state, account and amount before its instrument is
            // set and before it joins the list.
            leg.IsTradingEnabled = _tradeLogic.IsTradingEnabled;
            leg.AccountId = AccountId;
            leg.Amount = OrderAmount;
            leg.Ratio = ratio;
            leg.InstrumentData = instrument;
            leg.PropertyChanged += Leg_PropertyChanged;
            _legs.Add(leg);
            UpdateLegs();
            return leg;
        }

        public void RemoveLeg(IOrderLegModel leg)
        {
            // A leg not in the list is ignored. A leg that is removed is disposed only after the
            // trade logic has received the list without it.
            if (_legs.Remove(leg))
            {
                leg.PropertyChanged -= Leg_PropertyChanged;
                UpdateLegs();
                leg.Dispose();
            }
        }

        private void UpdateLegs()
        {
            // Open/close comes from the list before it is handed to the trade logic. Margin is
            // asked last, and RefreshMargin returns early until every leg has a valid trade state.
            UpdateOpenClose();
            _tradeLogic.SetLegs(_legs.Cast<IOrderLegSubTradeLogic>().ToList());
            OnPropertyChanged("Legs");
            OnTotalsChanged();
            RefreshMargin();
        }

        /// <summary>
        /// The order opens or closes as its first leg does.
        /// </summary>
        private void UpdateOpenClose()
        {
            // With no legs this is None; removing the first leg lets the next leg decide.
            _tradeLogic.OpenClose = _legs.Count > 0 ? _legs[0].BuySell.OpenClose : OpenCloseType.None;
        }

        public bool IsInstrumentSupported(InstrumentData instrument)
        {
            // Null, invalid and option-root instruments are refused before the trade logic's own
            // type check.
            return instrument != null && instrument.IsValid && !instrument.IsOptionRoot && _tradeLogic.IsSupportedInstrumentType(instrument.Type);
        }

        public void ExecuteOrders()
        {
            // A false result becomes a PlaceOrderRejected carrying the trade logic's last reject
            // reason.
            if (!_tradeLogic.ExecuteOrders())
                PlaceOrderRejected.SafeInvoke(this, new EventArgs<RejectReason>(_tradeLogic.LastTradeRejectReasonError));
        }

        /// <summary>
        /// Asks the server for the margin of the order's legs at market prices; the answer is read
        /// back under the same request.
        /// </summary>
        public void RefreshMargin()
        {
            if (!CanRefreshMarginManually)
                return;
            // The request's arguments are captured in locals, so _readMargin later reads the
            // answer for exactly this request even if the order has changed since.
            Account account = _tradeLogic.AccountObject;
            int linkId = _tradeLogic.LinkId;
            BuySellType buySell = OrderBuySell;
            double amount = OrderAmount;
            // ToList takes a snapshot, so legs added or removed afterwards don't change this
            // request.
            var legs = _legs.Cast<IMarginCacheOrderLeg>().ToList();
            // The two out codes land in errors[0] and errors[1], which MarginInfo_Updated picks
            // between.
            _readMargin = errors => _marginInfo.GetMarginInfoMultiLeg(account.ClientId, linkId, account.AccountId, buySell, amount, 0, 0, legs, true, out errors[0], out errors[1]);
            _marginInfo.RefreshMarginInformationMultiLeg(account.ClientId, linkId, account.AccountId, buySell, amount, 0, 0, legs, MarginInfo_Updated, true);
        }

        private void MarginInfo_Updated(object sender, MarginInfoEventArgs e)
        {
            var errors = new int[2];
            MarginInfoDataList values = _readMargin(errors);
            // Selling with codes {0, 5} gives error 0 and the margin is read. Buying with the same
            // codes gives error 5, which leads to NaN and a MarginError with reason 5.
            int error = OrderBuySell == BuySellType.Sell ? errors[0] : errors[1];
            // Only the TypeEquity entry is used; an error, a null list or a missing entry gives
            // null, and so NaN.
            MarginInfoData margin = values == null || error != 0 ? null : values.Find(v => v.Field == MarginInfoType.TypeEquity);
            _marginImpact = margin == null ? double.NaN : margin.Value;
            OnPropertyChanged("MarginImpact");
            if (error != 0)
                MarginError.SafeInvoke(this, new EventArgs<RejectReason>((RejectReason)error));
        }

        #endregion

        #region Trade logic events

        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps trade logic names to this model's names. An amount change also asks for margin
            // again, because the amount is one of the margin request's arguments.
            switch (e.PropertyName)
            {
                case TradeLogic.PropertyNameAccount: OnPropertyChanged("AccountId"); break;
                case TradeLogic.PropertyNameAmount:
                    OnPropertyChanged("OrderAmount");
                    RefreshMargin();
                    break;
                case TradeLogic.PropertyNameAmountFilled: OnPropertyChanged("OrderAmountFilled"); break;
                case TradeLogic.PropertyNameOrderType: OnPropertyChanged("OrderType"); break;
                case TradeLogic.PropertyNameOrderDuration: OnPropertyChanged("OrderDuration"); break;
                case TradeLogic.PropertyNameBuySell: OnPropertyChanged("BuySell"); break;
                case TradeLogic.PropertyNameAllocationKey: OnPropertyChanged("AllocationKey"); break;
                case TradeLogic.PropertyNameIsTradingEnabled: OnPropertyChanged("IsTradingEnabled"); break;
                case TradeLogic.PropertyNameSupportedOrderTypes: OnPropertyChanged("ValidOrderTypes"); break;
                case TradeLogic.PropertyNameSupportedOrderDurations: OnPropertyChanged("ValidOrderDurations"); break;
                case MultiLegOrderTradeLogic.PropertyNameOrderAsk: OnPropertyChanged("OrderAskPrice"); break;
                case MultiLegOrderTradeLogic.PropertyNameOrderBid: OnPropertyChanged("OrderBidPrice"); break;
                case MultiLegOrderTradeLogic.PropertyNameOrderMid: OnPropertyChanged("OrderMidPrice"); break;
                case MultiLegOrderTradeLogic.PropertyNameOrderTickSize: OnPropertyChanged("OrderTickSize"); break;
                case MultiLegOrderTradeLogic.PropertyNameOrderTickSizeInstrument: OnPropertyChanged("OrderTickSizeInstrument"); break;
                case MultiLegOrderTradeLogic.PropertyNameLinkId: OnPropertyChanged("IsEditing"); break;
                case TradeLogic.PropertyNameOrderPrice:
                    OnPropertyChanged("OrderPrice");
                    OnPropertyChanged("IsDebit");
                    break;
            }
            // Raised after every change, listed or not, so the view rechecks CanPlaceOrder each
            // time.
            OnPropertyChanged("CanPlaceOrder");
        }

        private void TradeLogic_ValidationResultChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ValidationResult");
            OnPropertyChanged("CanPlaceOrder");
        }

        private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            foreach (FeedData data in e.UpdatedFields)
            {
                // The property name is built from the field's name: a Delta update stores its
                // value under Delta and raises GreeksDeltaMid.
                _greeks[data.Field] = data.Value;
                OnPropertyChanged("Greeks" + data.Field + "Mid");
            }
        }

        private void TradeLogic_OrderPlaced(object sender, EventArgs e)
        {
            // IsEditing is read when the event arrives, from the trade logic's LinkId.
            OrderChanged.SafeInvoke(this, new EventArgs<OrderAction>(IsEditing ? OrderAction.Changed : OrderAction.New));
        }

        private void Leg_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A new instrument changes the totals at once; the trade logic gets the legs again
                // only when HasValidTradeState turns true.
                case OrderLegSubTradeLogicConsts.PropertyNameInstrumentData:
                    OnPropertyChanged("Legs");
                    OnTotalsChanged();
                    break;
                // The leg's trade object has its instrument now (the trade logic sets it a moment
                // after the change): the order's own instrument, its legs, is set again; an order
                // being changed keeps its price.
                case "HasValidTradeState":
                    // Only the change to true sends the legs again; a change to false does nothing
                    // here.
                    if (((IOrderLegModel)sender).HasValidTradeState)
                    {
                        // Saved before UpdateLegs so it can be put back afterwards.
                        double price = OrderPrice;
                        UpdateLegs();
                        if (IsEditing)
                            OrderPrice = price;
                    }
                    break;
                case "ValidationResult":
                    OnPropertyChanged("ValidationResult");
                    OnPropertyChanged("CanPlaceOrder");
                    break;
                // A side change can change the first leg's open/close and the sign each leg takes
                // in NominalValue, and it is also a margin request argument.
                case OrderLegSubTradeLogicConsts.PropertyNameBuySell:
                    UpdateOpenClose();
                    OnTotalsChanged();
                    RefreshMargin();
                    break;
                case OrderLegSubTradeLogicConsts.PropertyNameCost:
                case OrderLegSubTradeLogicConsts.PropertyNameRatio:
                case OrderLegSubTradeLogicConsts.PropertyNameOrderPrice:
                    OnTotalsChanged();
                    break;
            }
        }

        private void OnTotalsChanged()
        {
            OnPropertyChanged("Cost");
            OnPropertyChanged("NominalValue");
        }

        #endregion
    }
}
