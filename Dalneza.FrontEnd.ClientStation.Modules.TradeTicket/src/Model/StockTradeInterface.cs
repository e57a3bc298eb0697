using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Stock-specific trade interface. It states support for costs, nominal values, market depth,
    /// allocation and quote fields, and delegates the calculations to its StockTradeLogic.
    /// </summary>
    public class StockTradeInterface : TradeInterfaceBase
    {
        /// <summary>
        /// Every member below dereferences this field without a null check, so it must be assigned
        /// before any of them is used.
        /// </summary>
        StockTradeLogic _typedTradeLogic;

        #region Properties
        /// <summary>
        /// returns the float size of one issue accepted and traded on the instrument of the model
        /// </summary>
        public override double CurrencyPerTickValue => _typedTradeLogic.CurrencyPerTickValue;

        /// <summary>
        /// Returns whether model supports calculation of transaction costs.
        /// </summary>
        public override bool SupportsCosts => true;

        /// <summary>
        /// Returns whether model supports calculation of nominal transaction amount.
        /// </summary>
        public override bool SupportsNominalValue => true;

        /// <summary>
        /// Returns transaction costs of buy order.
        /// </summary>
        public override double CostBuy => _typedTradeLogic.CostBuy;

        /// <summary>
        /// Returns transaction costs of sell order.
        /// </summary>
        public override double CostSell => _typedTradeLogic.CostSell;

        /// <summary>
        /// Returns expected nominal transaction amount (without costs) computed as #of shares * price per share. When the price is not yet set the result is 0.
        /// </summary>
        public override double OrderNominalValue => _typedTradeLogic.OrderNominalValue;

        /// <summary>
        /// Returns nominal amount of buy transfer assuming it would be settled by current ask price.
        /// </summary>
        public override double NominalValueBuy => _typedTradeLogic.NominalValueBuy;

        /// <summary>
        /// Returns nominal amount of sell transfer assuming it would be settled by current bid price.
        /// </summary>
        public override double NominalValueSell => _typedTradeLogic.NominalValueSell;

        public override bool SupportsDayHighBid => true;

        public override bool SupportsDayLowAsk => true;

        public override bool SupportsPercentChange => true;

        public override bool SupportsLastTraded => true;

        /// <summary>
        /// Returns whether ask button of the Quick Trade Widget should be displayed. 
        /// Ask button should be displayed if CanQuickTrade(BuySellType.Buy) 
        /// is true. Affects boolean Quick Trade Widget property ShowAsk.
        /// </summary>
        public override bool PriceAskVisible => _typedTradeLogic.CanQuickTrade(BuySellType.Buy);

        /// <summary>
        /// Returns whether bid button of the Quick Trade Widget should be displayed. Bid
        /// button should be displayed if CanQuickTrade(BuySellType.Sell)
        /// is true. Affects boolean Quick Trade Widget property ShowBid.
        /// </summary>
        public override bool PriceBidVisible => _typedTradeLogic.CanQuickTrade(BuySellType.Sell);

        public override bool SupportsAllocation => true;
        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates the StockTradeLogic before the base initialisation, which works with TradeLogic,
        /// and forwards its trade object's and its own events.
        /// </summary>
        public override void Initialize(ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider, ISynchronizeInvoke synchronize)
        {
            if (tradeLogicFactory == null)
                throw new ArgumentNullException("tradeLogicFactory");

            TradeLogic = tradeLogicFactory.CreateStockTradeLogic(serviceProvider, synchronize);
            base.Initialize(tradeLogicFactory, tradeInterfaceType, shell, serviceProvider, synchronize);
            _typedTradeLogic = TradeLogic as StockTradeLogic;
            if (_typedTradeLogic == null)
                throw new ArgumentException("TradeLogic is null or unexpected type");

            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.OrderCanceled += TradeObjectOrderCanceled;
                _typedTradeLogic.TradeObject.OrderPlaced += TradeObjectOrderPlaced;
            }
            _typedTradeLogic.TradeDataUpdated += TradeLogicTradeDataUpdated;
            _typedTradeLogic.TradeStateUpdated += TradeLogicTradeStateUpdated;
            _typedTradeLogic.PropertyChanged += TradeLogicOnPropertyChanged;
            _typedTradeLogic.ApproveOrderTrade += TradeLogicApproveOrderTrade;
            _typedTradeLogic.ShowPreTradeDisclaimer += TradeLogicShowPreTradeDisclaimer;
            _typedTradeLogic.TradeFeedUpdate += TradeLogicTradeFeedUpdate;
            _typedTradeLogic.UserMessage += TradeLogicUserMessage;
            _typedTradeLogic.ValidationResultChanged += TradeLogicValidationResultChanged;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_typedTradeLogic == null)
                return;
            if (_typedTradeLogic.TradeObject != null)
            {
                _typedTradeLogic.TradeObject.OrderCanceled -= TradeObjectOrderCanceled;
                _typedTradeLogic.TradeObject.OrderPlaced -= TradeObjectOrderPlaced;
            }
            _typedTradeLogic.TradeDataUpdated -= TradeLogicTradeDataUpdated;
            _typedTradeLogic.TradeStateUpdated -= TradeLogicTradeStateUpdated;
            _typedTradeLogic.PropertyChanged -= TradeLogicOnPropertyChanged;
            _typedTradeLogic.ApproveOrderTrade -= TradeLogicApproveOrderTrade;
            _typedTradeLogic.ShowPreTradeDisclaimer -= TradeLogicShowPreTradeDisclaimer;
            _typedTradeLogic.TradeFeedUpdate -= TradeLogicTradeFeedUpdate;
            _typedTradeLogic.UserMessage -= TradeLogicUserMessage;
            _typedTradeLogic.ValidationResultChanged -= TradeLogicValidationResultChanged;
            _typedTradeLogic.Dispose();
            _typedTradeLogic = null;
        }

        /// <summary>
        /// Requests new transaction with currently displayed price.
        /// </summary>
        /// <param name="type">Specifies type of the order to be sent</param>
        public override bool RequestTrade(BuySellType type)
        {
            return _typedTradeLogic.RequestQuickTrade(type);
        }
        /// <summary>
        /// Sends to the server order cancel request defined by identification of the order (account and orderId).
        /// </summary>
        /// <param name="account"></param>
        /// <param name="orderId"></param>
        public override void RequestCancelOrder(string account, int orderId)
        {
            // The cancel request is silently dropped when there is no trade object.
            if (_typedTradeLogic.TradeObject != null)
                _typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
        }

        /// <summary>
        /// Creates new IOrderTradeLogic object over data from given cache.
        /// </summary>
        /// <param name="cache">Contains business-related objects</param>
        /// <returns>IOrderTradeLogic object</returns>
        public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
        {
            // A null cache yields null and leaves OrderTradeLogic unchanged. Otherwise the new
            // logic is stored in OrderTradeLogic as well as returned, and it shares this
            // interface's StockTradeLogic.
            return (cache==null)?null:(OrderTradeLogic = new StockOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic));
        }

        public override bool SupportsMarketDepth => true;
        #endregion Methods
    }
}
