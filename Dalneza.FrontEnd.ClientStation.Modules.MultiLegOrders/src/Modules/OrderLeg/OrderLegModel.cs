using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.OrderLeg
{
    /// <summary>
    /// One leg of a multi-leg order: an option instrument bought or sold in a ratio of the order's
    /// amount. The leg is a contract option trade logic in order mode, which sets the leg's
    /// instrument on its own trade object (so the server prices it) and makes the leg's order data
    /// for the multi-leg order, and is a leg of the order's margin request.
    /// </summary>
    public class OrderLegModel : NotifyPropertyChangedBase, IOrderLegModel, IMarginCacheOrderLeg
    {
        private readonly ContractOptionsTradeLogic _tradeLogic;
        private readonly Dictionary<TradeFeedField, double> _greeks = new Dictionary<TradeFeedField, double>();
        private OrderBuySellType _buySell = OrderBuySellType.BuyToOpen;
        private int _ratio = 1;
        private bool _hasValidTradeState;
        private IValidationResult _additionalValidation = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;

        public OrderLegModel(IServiceProviderExt serviceProvider, ISynchronizeInvoke control, int orderId = 0)
        {
            OrderId = orderId;
            _tradeLogic = new ContractOptionsTradeLogic(serviceProvider, control) { TradeMode = TradeMode.Orders };
            _tradeLogic.UpdateBuySellOpenClose(_buySell);
            _tradeLogic.PropertyChanged += TradeLogic_PropertyChanged;
            _tradeLogic.TradeDataUpdated += TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeFeedUpdate += TradeLogic_TradeFeedUpdate;
            _tradeLogic.ValidationResultChanged += (s, e) => OnPropertyChanged("ValidationResult");
            Ask = new DoublePriceWrapper<OrderLegModel>(this, o => o._tradeLogic.MarketAskPrice, o => o._tradeLogic.DealerAskPriceType, o => o._tradeLogic.DisplayExchangeId, o => o._tradeLogic.PriceDelay);
            Bid = new DoublePriceWrapper<OrderLegModel>(this, o => o._tradeLogic.MarketBidPrice, o => o._tradeLogic.DealerBidPriceType, o => o._tradeLogic.DisplayExchangeId, o => o._tradeLogic.PriceDelay);
            var mid = new CombinedPrice(CombinedPrice.Mode.Average);
            mid.AddSubPrice(Ask);
            mid.AddSubPrice(Bid);
            Mid = mid;
        }

        public event EventHandler TradeDataUpdated;
        public event EventHandler<TradeFeedUpdateEventArgs> TradeFeedUpdate;

        public InstrumentData InstrumentData
        {
            get { return _tradeLogic.Instrument ?? InstrumentData.NoInstrument; }
            set
            {
                _tradeLogic.Instrument = value;
                // A leg is a limit order, like the multi-leg order it belongs to.
                if (_tradeLogic.SupportedOrderTypes.Contains(OrderType.Limit))
                    _tradeLogic.OrderType = OrderType.Limit;
            }
        }

        public int Decimals
        {
            get { return InstrumentData.Decimals; }
        }

        public int DisplayDecimals
        {
            get { return InstrumentData.DisplayDecimals; }
        }

        /// <summary>
        /// The account of the order; the multi-leg order sets it on every leg.
        /// </summary>
        public string AccountId
        {
            get { return _tradeLogic.Account; }
            set { _tradeLogic.Account = value; }
        }

        public bool IsTradingEnabled
        {
            get { return _tradeLogic.IsTradingEnabled; }
            set { _tradeLogic.IsTradingEnabled = value; }
        }

        /// <summary>
        /// The leg's working order when an existing multi-leg order is changed; 0 for a new one.
        /// </summary>
        public int OrderId { get; private set; }

        public IList<OrderBuySellType> SupportedOrderBuySellTypes
        {
            get { return _tradeLogic.SupportedOrderBuySellTypes ?? OrderBuySellType.SupportedContractOptionsBuySellTypes.ToList(); }
        }

        public OrderBuySellType BuySell
        {
            get { return _buySell; }
            set
            {
                if (!Equals(_buySell, value))
                {
                    _buySell = value;
                    _tradeLogic.UpdateBuySellOpenClose(value);
                    OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameBuySell);
                }
            }
        }

        /// <summary>
        /// The leg's amount follows its ratio: changing 1 to 3 triples it.
        /// </summary>
        public int Ratio
        {
            get { return _ratio; }
            set
            {
                if (_ratio != value && value > 0)
                {
                    double amount = Amount / _ratio;
                    _ratio = value;
                    Amount = amount * value;
                    OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameRatio);
                }
            }
        }

        public IPrice Ask { get; private set; }
        public IPrice Bid { get; private set; }
        public IPrice Mid { get; private set; }

        public double Cost
        {
            get { return _tradeLogic.CostIfFilled; }
        }

        /// <summary>
        /// The leg's value at its order price (or the market while the price is suggested).
        /// </summary>
        public double NominalValue
        {
            get { return _tradeLogic.OrderNominalValue; }
        }

        public double OrderPrice
        {
            get { return _tradeLogic.OrderPrice; }
            set { _tradeLogic.OrderPrice = value; }
        }

        public double Amount
        {
            get { return _tradeLogic.Amount; }
            set { _tradeLogic.Amount = value; }
        }

        Instrument IMarginCacheOrderLeg.Instrument
        {
            get { return InstrumentData; }
        }

        /// <summary>
        /// A listed option's terms: its put/call, expiry and strike.
        /// </summary>
        ContractParameters IMarginCacheOrderLeg.ContractParameters
        {
            get { return new ContractParameters(InstrumentData.ContractOptionTradeType, InstrumentData.ExpiryDate, InstrumentData.ContractOptionStrike, default(ExpirationCut), 0, 0, -1, default(ForexOptionStrategyTypes)); }
        }

        OpenCloseType IMarginCacheOrderLeg.OpenClose
        {
            get { return _buySell.OpenClose; }
        }

        BuySellType IMarginCacheOrderLeg.BuySell
        {
            get { return _buySell.BuySell; }
        }

        public bool HasValidTradeState
        {
            get { return _tradeLogic.IsTradeDataValid; }
        }

        /// <summary>
        /// The leg's own trade logic validation with the checks the multi-leg order adds.
        /// </summary>
        public IValidationResult ValidationResult
        {
            get
            {
                var result = new Dalneza.FrontEnd.ClientStation.ValidationResult();
                foreach (IValidationResult part in new[] { _tradeLogic.ValidationResult, _additionalValidation })
                {
                    if (part != null && part.ValidationEntries != null)
                        result.AddEntries(part.ValidationEntries);
                }
                return result;
            }
        }

        public IValidationResult AdditionalValidation
        {
            set
            {
                _additionalValidation = value ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
                OnPropertyChanged("ValidationResult");
            }
        }

        public double VolatilityMid { get { return Greek(TradeFeedField.GreeksVolatilityMid); } }
        public double GreeksDeltaMid { get { return Greek(TradeFeedField.GreeksDeltaMid); } }
        public double GreeksGammaMid { get { return Greek(TradeFeedField.GreeksGammaMid); } }
        public double GreeksThetaMid { get { return Greek(TradeFeedField.GreeksThetaMid); } }
        public double GreeksVegaMid { get { return Greek(TradeFeedField.GreeksVegaMid); } }
        public double GreeksRhoMid { get { return Greek(TradeFeedField.GreeksRhoMid); } }

        private double Greek(TradeFeedField field)
        {
            double value;
            return _greeks.TryGetValue(field, out value) ? value : double.NaN;
        }

        /// <summary>
        /// The leg's order: its own trade object and a limit order at the leg's price for the leg's
        /// side and amount (made as a new order also when the multi-leg order is changed: the
        /// order's link id names it).
        /// </summary>
        public IOrderLegTradeParameters CreateOrderLegParameters()
        {
            return new OrderLegTradeParameters(_tradeLogic.TradeObject, new ExtendedOrderParameters(_tradeLogic.GetOrderParameters(), null, false, false));
        }

        /// <summary>
        /// Turns a buy into a sell and back, keeping open or close; not for a working order.
        /// </summary>
        public void SwitchBuySell()
        {
            if (OrderId != 0)
                return;
            BuySell = SupportedOrderBuySellTypes.FirstOrDefault(t => t.BuySell != _buySell.BuySell && t.OpenClose == _buySell.OpenClose) ?? _buySell;
        }

        private void TradeLogic_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case TradeLogic.PropertyNameInstrument:
                    _greeks.Clear();
                    OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameInstrumentData);
                    break;
                case TradeLogic.PropertyNameAccount:
                    OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameAccountId);
                    break;
                case TradeLogic.PropertyNameOrderPrice:
                    OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameOrderPrice);
                    break;
                case ContractOptionsTradeLogic.PropertyNameSupportedOrderBuySellTypes:
                    OnPropertyChanged(ContractOptionsTradeLogic.PropertyNameSupportedOrderBuySellTypes);
                    break;
            }
        }

        private void TradeLogic_TradeDataUpdated(object sender, EventArgs e)
        {
            if (_hasValidTradeState != HasValidTradeState)
            {
                _hasValidTradeState = HasValidTradeState;
                OnPropertyChanged("HasValidTradeState");
            }
            OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameAskPrice);
            OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameBidPrice);
            OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameMidPrice);
            OnPropertyChanged(OrderLegSubTradeLogicConsts.PropertyNameCost);
            TradeDataUpdated.SafeInvoke(this, e);
        }

        private void TradeLogic_TradeFeedUpdate(object sender, TradeFeedUpdateEventArgs e)
        {
            foreach (FeedData data in e.UpdatedFields)
            {
                _greeks[data.Field] = data.Value;
            }
            TradeFeedUpdate.SafeInvoke(this, e);
        }

        public void Dispose()
        {
            _tradeLogic.PropertyChanged -= TradeLogic_PropertyChanged;
            _tradeLogic.TradeDataUpdated -= TradeLogic_TradeDataUpdated;
            _tradeLogic.TradeFeedUpdate -= TradeLogic_TradeFeedUpdate;
            _tradeLogic.Dispose();
        }

        private sealed class OrderLegTradeParameters : IOrderLegTradeParameters
        {
            public OrderLegTradeParameters(IOrderTrade tradeObject, ExtendedOrderParameters extendedOrderParameters)
            {
                TradeObject = tradeObject;
                ExtendedOrderParameters = extendedOrderParameters;
            }

            public IOrderTrade TradeObject { get; private set; }

            public ExtendedOrderParameters ExtendedOrderParameters { get; private set; }
        }
    }
}
