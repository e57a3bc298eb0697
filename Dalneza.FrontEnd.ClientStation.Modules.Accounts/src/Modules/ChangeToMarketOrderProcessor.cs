/*
 * Turns selected open limit orders into market orders by sending change requests through the trade
 * object for each order's contract type. GenerateOpenOrdersList runs the eligibility check with
 * allowStart true, so ineligible orders are reported before processing starts. ProcessOrder checks
 * each order again with allowStart false, then sends the change request. Results arrive later
 * through the rejected and order-placed events of each trade object, and both handlers report the
 * outcome and then call ProcessNextOrder. The client information service is fetched at
 * construction, used for the Forex account and client lookups, and unsubscribed and disposed
 * together with the processor.
 */
using System;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class ChangeToMarketOrderProcessor : OrderProcessor
    {
        private IClientInformation _clientInformation;

        public ChangeToMarketOrderProcessor(IServiceProviderExt serviceProvider, Boolean clientIsConnected, Boolean tradingIsEnabled)
            : base(serviceProvider, clientIsConnected, tradingIsEnabled)
        {
           _clientInformation = ServiceProvider.GetService<IClientInformation>();
        }

        #region Methods

        protected override void Dispose(bool disposing)
        {
            // The service is released only on explicit disposal, and it is set to null so that a
            // second Dispose call skips this block.
            if (disposing && (_clientInformation != null))
            {
                _clientInformation.UnsubscribeAll(this);
                _clientInformation.Dispose();
                _clientInformation = null;
            }
            base.Dispose(disposing);
        }
        
        protected override void GenerateOpenOrdersList()
        {
            base.GenerateOpenOrdersList();
            foreach (OrderInfo order in FilteredOpenOrdersList)
            {
                // This pass only reports statuses, and its boolean result is ignored; the real
                // filtering happens again in ProcessOrder.
                ChangeOrderIsSupported(order, true);
            }
        }

        protected override void ProcessOrder(OrderInfo order)
        {
            // The count goes up before any check, so skipped and failed orders still count toward
            // progress.
            ProcessedOrders++;

            if (!ChangeOrderIsSupported(order, false))
            {
                ProcessNextOrder();
                return;
            }

            // If the trade object for the contract type does not implement IOrderTrade, the order
            // is reported as an error and processing moves to the next order.
            var contractTrade = GetTradeObject(order.ContractType) as IOrderTrade;
            if (contractTrade == null)
            {
                HandleOrderProcessingError(order, false);
                ProcessNextOrder();
                return;
            }

            var orderParameters = new OrderParameters(order.OrderParameters);
            orderParameters.OrderType = OrderType.Market;
            orderParameters.OrderDuration = new OrderDuration(DurationType.Day); // Market orders have a day duration by default
            // A Forex order is given immediate-or-cancel instead of day duration when its
            // instrument, with the client found through the account, will be DMA traded.
            if (_clientInformation != null && order.Instrument.Type == InstrumentTypes.Forex)
            {
                InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(order.Instrument);
                Account account = _clientInformation.GetAccount(order.Account);
                if (account != null && instrument.IsValid)
                {
                    Client client = _clientInformation.GetClient(account.ClientId);
                    if(instrument.IsValid && ClientStation.Shell.Instruments.WillBeForexDmaTraded(instrument,client))
                        orderParameters.OrderDuration = new OrderDuration(DurationType.ImmediateOrCancel);
                }
            }
            // A market order carries no price, so both the order price and the second price level
            // are set to zero.
            orderParameters.OrderPrice = 0;
            orderParameters.PriceLevel2 = 0;
            contractTrade.RequestChangeOrder(order.Account, orderParameters);
        }

        protected override void TradeObjectCreated(IOrderTradeBase tradeObject)
        {
            // Each new trade object gets these handlers, so its responses decide when the next
            // order is processed.
            tradeObject.RequestChangeOrderRejected += tradeObject_RequestChangeOrderRejected;
            tradeObject.OrderPlaced += tradeObject_OrderPlaced;
            base.TradeObjectCreated(tradeObject);
        }

        private void tradeObject_RequestChangeOrderRejected(object sender, RequestChangeOrderRejectedEventArgs e)
        {
            HandleProcessOrderRejected(e.OrderId, e.Reason, false);
            ProcessNextOrder();
        }

        private void tradeObject_OrderPlaced(object sender, OrderPlacedEventArgs e)
        {
            HandleOrderProcessed(e.OrderId, false);
            ProcessNextOrder();
        }

        /// <summary>
        /// The checks run in a fixed order, and the first one that fails reports its specific
        /// status and returns false. For example, a market order that is also part of a relation is
        /// reported as already market, not as not-single.
        /// </summary>
        private bool ChangeOrderIsSupported(OrderInfo order, Boolean allowStart)
        {
            InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(order.Instrument);
            if (order == null || instrument == null)
            {
                HandleOrderProcessingError(order, allowStart);
                return false;
            }

            if (!IsSupportedContractType(order.ContractType))
            {
                HandleOrderNotSupported(order, allowStart);
                return false;
            }

            if (order.OrderType == OrderType.Market)
            {
                HandleOrderIsAlreadyMarketOrder(order, allowStart);
                return false;
            }
            if (order.OrderRelation != OpenOrderRelation.Single)
            {
                HandleOrderNotASingleOrder(order, allowStart);
                return false;
            }
            // Only limit orders on instruments that support plain market orders pass this check;
            // stop and other order types are reported as not supported.
            if (!instrument.SupportsOrderType(OrderType.Market, TradeSubTypes.None) || order.OrderType != OrderType.Limit)
            {
                HandleOrderNotSupported(order, allowStart);
                return false;
            }
            // CorrelationType is a flag set, so any order with the Allocation bit set is rejected.
            if ((order.CorrelationType & CorrelationTypes.Allocation) != 0)
            {
                HandleOrderAlreadyAllocated(order, allowStart);
                return false;
            }
            if (_clientInformation != null && order.Instrument.Type == InstrumentTypes.Forex)
            {
                Account account = _clientInformation.GetAccount(order.Account);
                if (account != null && instrument.IsValid)
                {
                    Client client = _clientInformation.GetClient(account.ClientId);
                    if (instrument.IsValid && ClientStation.Shell.Instruments.WillBeForexDmaTraded(instrument,client))
                    {
                        HandleErrorDmaOrdersNotSupported(order, allowStart);
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}
