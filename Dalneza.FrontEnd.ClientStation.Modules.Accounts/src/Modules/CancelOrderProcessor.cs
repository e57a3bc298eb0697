using System;
using System.Collections.Generic;
using System.Globalization;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// This class used to canceled open orders in open orders list
    /// </summary>
    public class CancelOrderProcessor : OrderProcessor
    {
        private readonly Dictionary<int, int> _linkIdToOrderId = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _ordersToSkipDueRelation = new Dictionary<int, int>();

        /// <summary>
        /// Constructs a new CancelOrderProcessor instance with default parameters (without auto-start).
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="clientIsConnected">Current connect state of client.</param>
        /// <param name="tradingIsEnabled">current trading mode.</param>
        public CancelOrderProcessor(IServiceProviderExt serviceProvider, bool clientIsConnected, bool tradingIsEnabled)
            : base(serviceProvider, clientIsConnected, tradingIsEnabled)
        {
        }

        /// <summary>
        /// Generates and saves list of orders depending on filtering and grouping. 
        /// </summary>
        protected override void GenerateOpenOrdersList()
        {
            base.GenerateOpenOrdersList();

            // check orders which could be processed
            foreach (OrderInfo orderInfo in FilteredOpenOrdersList)
            {
                CancelOrderIsSupported(orderInfo, StartProcessIsAllowed);
            }
        }

        /// <summary>
        /// Filters order from fullOrderList by orderIdsToFilter.
        /// </summary>
        /// <param name="fullOrderList">All orders of FrontEnd.</param>
        /// <param name="ordersIdsToFilter">OrderIds that need to be filtered.</param>
        /// <returns>Filtered order(Ids) from fullOrderList.</returns>
        protected override OrderInfoList FilterOrderInfoList(OrderInfoList fullOrderList, IList<int> ordersIdsToFilter)
        {
            OrderInfoList orderInfoList = new OrderInfoList();
            // Two lists are kept so the loop below can walk the unchanged selection in
            // orderInfoList while parent orders are inserted into list; inserting into the list
            // being enumerated would throw.
            OrderInfoList list = new OrderInfoList();
            // With a null id list, nothing is selected and an empty list is returned, but the skip
            // lookup is still cleared below.
            if (ordersIdsToFilter != null)
            {
                foreach (OrderInfo orderInfo in fullOrderList)
                {
                    if (ordersIdsToFilter.Contains(orderInfo.OrderId))
                    {
                        orderInfoList.Add(orderInfo);
                        list.Add(orderInfo);
                    }
                }

                // For those in FilteredOpenOrdersList, extend in account of complex order relation, 
                // For OSO, due to that close order request would be sent bases on result of position order, canceling order for close component should be sent latter after that for position order.
                // Due that at most 2 child orders in parent order, check first 
                // (a) child order or not, and then (b) whether position order or not, to find its parent order.
                // If parent order found and not existing in Filtered trade list, insert parent order into the list in the same relative order as position order
                foreach (OrderInfo outputOrder in orderInfoList)
                {
                    // only for OSO, 
                    // Note that for OCO possible child order of OCO other than position order, there is No special handling here
                    if (outputOrder.OrderRelation != OpenOrderRelation.OneSendsOther)
                        continue;

                    int second = outputOrder.RelatedSecondOrderId;
                    // check if second order exist, if yes, indicate either (a)first order not position order; or (b) close order.
                    if (second != 0 && !list.Exists(o => o.OrderId == second))
                    {
                        // check if parent order found in fullOrderList
                        OrderInfo parentOrder = fullOrderList.Find(second);
                        if (parentOrder != null)
                        {
                            // here, current order is position order, and corresponding parent order found, insert into the list in the same relative order
                            list.Insert(list.IndexOf(outputOrder) + 1, parentOrder);
                        }
                    }

                    int first = outputOrder.RelatedOrderId;
                    if (first != 0 && !list.Exists(o => o.OrderId == first))
                    {
                        OrderInfo parentOrder = fullOrderList.Find(first);
                        if (parentOrder != null)
                        {
                            // The second insert also lands at IndexOf + 1, so when both related
                            // ids are added, this one ends up ahead of the order added from
                            // RelatedSecondOrderId.
                            list.Insert(list.IndexOf(outputOrder) + 1, parentOrder);
                        }
                    }
                }
            }

            // Cleared on every filter so relations from a previous run cannot cause orders of this
            // run to be skipped.
            _ordersToSkipDueRelation.Clear();
            //Generate lookup list for search, for cancel orders, close order of OSO could not be canceled, but parent order could.
            //Here reverse lookup list lookup for order status update.
            foreach (OrderInfo orderInfo in list)
            {
                if (orderInfo.OrderRelation == OpenOrderRelation.OneSendsOther)
                {
                    if (orderInfo.RelatedOrderId > 0)
                    {
                        // When two OSO orders in the list name the same related order, the later
                        // one is kept as its parent.
                        _ordersToSkipDueRelation[orderInfo.RelatedOrderId] = orderInfo.OrderId;
                    }

                    if (orderInfo.RelatedSecondOrderId > 0)
                    {
                        _ordersToSkipDueRelation[orderInfo.RelatedSecondOrderId] = orderInfo.OrderId;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Processes the order and defines features of event's handlers.
        /// </summary>
        /// <param name="order">The processing order.</param>
        protected override void ProcessOrder(OrderInfo order)
        {
            ProcessedOrders++;

            try
            {
                if (!CancelOrderIsSupported(order, false))
                {
                    ProcessNextOrder();
                    return;
                }

                IOrderTradeBase orderTradeBase = GetTradeObject(order);
                IMultiLegOrderTrade multiLegOrderTrade = orderTradeBase as IMultiLegOrderTrade;


                if (multiLegOrderTrade != null)
                {
                    // here call to cancel close leg order, OCO is special case, however, parent order of OCO is disabled, 
                    // cancel OCO should be performed through LimitOrder or Stop Order, cannot be canceled via SL/TP setting dialog.
                    // OCO trade's trade object of type IMultiLegOrderTrade, so need separate process
                    if (!_linkIdToOrderId.ContainsKey(order.LinkId))
                    {
                        _linkIdToOrderId.Add(order.LinkId, order.OrderId);
                        multiLegOrderTrade.RequestCancelOrder(order.Account, order.LinkId);
                        HandleOrderProcessing(order.OrderId, false);
                    }
                    else
                    {
                        // as for MIT more than 1 order order could use the same Link Id for OCO, process only the first one. 
                        int mappedOrderId;
                        // Always succeeds here, because the else branch is reached only when the
                        // LinkId was already added above.
                        if (_linkIdToOrderId.TryGetValue(order.LinkId, out mappedOrderId))
                        {
                            OrderStatusChangedEventArgs mappedOrderStatus = GetOrderStatus(mappedOrderId);

                            // If the first order of the link has no status yet, nothing is
                            // reported for this order now; it still moves on to the next order.
                            if (mappedOrderStatus != null)
                            {
                                OrderStatusChangedEventArgs e = new OrderStatusChangedEventArgs(order.OrderId, 
                                    FilteredOpenOrdersList.Count, ProcessedOrders)
                                {
                                    // Map parent order to child order since FE not process order for OCO
                                    RejectStatus = mappedOrderStatus.RejectStatus,
                                    OrderStatus = mappedOrderStatus.OrderStatus
                                };

                                AddOrderToStatusDictionary(order.OrderId, e);
                                OnOrderStatusChanged(e);
                            }

                            // ignore for second+ order with same LinkId that has been processed. 
                        }

                        // No cancel request is pending for this order, so the next one is started
                        // here instead of from an event handler.
                        ProcessNextOrder();
                    }

                    // Multi-leg orders never fall through to the single-order cancel below.
                    return;
                }

                IOrderTrade item = orderTradeBase as IOrderTrade;

                if (item == null)
                {
                    HandleOrderProcessingError(order, false);
                    ProcessNextOrder();
                    return;
                }

                // call to cancel open leg order, navigate to OSO with relation from global, parent order of OSO is cancelable order if not reject position order
                if (!_ordersToSkipDueRelation.ContainsKey(order.OrderId))
                {
                    item.RequestCancelOrder(order.Account, order.OrderId, true);
                    HandleOrderProcessing(order.OrderId, false);
                }
                else
                {
                    // order is related by another order - skipping
                    OrderStatusChangedEventArgs orderStatus = GetOrderStatus(order.OrderId);
                    // Without a status the order is marked as processing so it is not left blank;
                    // with one already set only the processed count is advanced, using id 0.
                    if (orderStatus == null)
                        HandleOrderProcessing(order.OrderId, false);
                    else
                        HandleOrderProcessed(0, false);
                    
                    // Skipped orders send no request and raise no event, so processing must
                    // continue here or the run would stop.
                    ProcessNextOrder();
                }
            }
            catch (Exception ex)
            {
                // Critical exceptions propagate; all others are logged and the run ends at this
                // order, since ProcessNextOrder is not called from the catch.
                if (Util.IsCriticalException(ex))
                    throw;
                ClientStation.Log.Warn("OrderProcessor2.ProcessOrder(" + order.OrderId.ToString(CultureInfo.InvariantCulture) + ")", ex);
            }
        }

        /// <summary>
        /// This method is called at processing order to create trade object and subscribe on its events.
        /// </summary>
        /// <param name="tradeObject">Created trade object.</param>
        protected override void TradeObjectCreated(IOrderTradeBase tradeObject)
        {
            // Handlers are attached before base setup so cancel results raised by the trade object
            // are not missed.
            tradeObject.RequestCancelOrderRejected += tradeObject_RequestCancelOrderRejected;
            tradeObject.OrderCanceled += tradeObject_OrderCanceled;
            base.TradeObjectCreated(tradeObject);
        }

        #region Handlers
        /// <summary>
        /// This method is called when the CancelOrder command completes processing.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void tradeObject_OrderCanceled(object sender, OrderCanceledEventArgs e)
        {
            int orderId = e.OrderId;
            // A LinkId marks a multi-leg cancel; the result is mapped back to the first order sent
            // for that link, or to 0 if the link is unknown.
            if (e.LinkId > 0)
            {
                // check if OCO canceled via 1 child order's cancel command
                orderId = MapLinkIdToOrderId(e.LinkId);
            }

            HandleOrderProcessed(orderId, false);

            // for OSO, update Relation children order's Order Status, actually adding new items into Order Status dictionary with index of order Id of corresponding 
            // child order. For OCO, child order to parent order mapping is performed at end of ProcessOrder [else branch of first if], as only one child order's cancel
            // command is issued but it could emit update for both child orders
            if (_ordersToSkipDueRelation.ContainsValue(orderId))
            {
                UpdateRelatedOrders(orderId, RejectReason.NoErrorsHaveBeenDetected, OrderProcessorStatus.OK);
            }

            ProcessNextOrder();
        }

        /// <summary>
        /// This method is called when the CancelOrder comand failes processing. 
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        protected virtual void tradeObject_RequestCancelOrderRejected(object sender, RequestCancelOrderRejectedEventArgs e)
        {
            int orderId = e.OrderId;
            // Unlike the cancel handler, this checks for any nonzero LinkId, so a negative LinkId
            // is also mapped.
            if (e.LinkId != 0)
            {
                // check if OCO rejected via 1 child order's cancel command
                orderId = MapLinkIdToOrderId(e.LinkId);
            }
            
            // The rejection is recorded before the related orders are updated so the parent's
            // status is set first.
            HandleProcessOrderRejected(orderId, e.Reason, false);

            // same as for tradeObject_OrderCanceled regarding OSO update for Order Status
            if (_ordersToSkipDueRelation.ContainsValue(orderId))
            {
                UpdateRelatedOrders(orderId, e.Reason, OrderProcessorStatus.Rejected);
            }

            ProcessNextOrder();
        }

        /// <summary>
        /// Reports why an order cannot be cancelled and returns false; allowStart is passed through
        /// to the report handlers. It is run once with StartProcessIsAllowed when the list is built
        /// and again with false before each cancel.
        /// </summary>
        private bool CancelOrderIsSupported(OrderInfo order, bool allowStart)
        {
            if (order == null)
            {
                HandleOrderProcessingError(null, allowStart);
                return false;
            }

            if (!IsSupportedContractType(order.ContractType))
            {
                HandleOrderNotSupported(order, allowStart);
                return false;
            }

            // Market-if-touched and stop orders are reported as not supported and are never
            // cancelled here.
            if (order.OrderType == OrderType.MarketIfTouched || order.OrderType == OrderType.StopOrder)
            {
                HandleOrderNotSupported(order, allowStart);
                return false;
            }

            return true;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Update order status dictionary for those orders that are in the FilteredOpenOrdersList and has the related order.
        /// Generates needed output event as well.
        /// Used when order can't be processed because another related order is currently processing.
        /// </summary>
        private void UpdateRelatedOrders(int orderId, RejectReason rejectedReason, OrderProcessorStatus orderStatus)
        {
            // find related order for the order and publish the status change
            foreach (OrderInfo orderInfo in FilteredOpenOrdersList)
            {
                // Only the order whose cancel completed propagates its result; its RelatedOrderId
                // and RelatedSecondOrderId each receive a status entry and event carrying the
                // current processed count.
                if (orderInfo.OrderId == orderId)
                {
                    if (orderInfo.RelatedOrderId > 0)
                    {
                        OrderStatusChangedEventArgs args = new OrderStatusChangedEventArgs(orderInfo.RelatedOrderId, 
                            FilteredOpenOrdersList.Count, ProcessedOrders)
                        {
                            OrderStatus = orderStatus, 
                            RejectStatus = rejectedReason
                        };
                        AddOrderToStatusDictionary(orderInfo.RelatedOrderId, args);
                        OnOrderStatusChanged(args);
                    }

                    if (orderInfo.RelatedSecondOrderId > 0)
                    {
                        OrderStatusChangedEventArgs args = new OrderStatusChangedEventArgs(orderInfo.RelatedSecondOrderId, 
                            FilteredOpenOrdersList.Count, ProcessedOrders)
                        {
                            RejectStatus = rejectedReason, 
                            OrderStatus = orderStatus
                        };
                        AddOrderToStatusDictionary(orderInfo.RelatedSecondOrderId, args);
                        OnOrderStatusChanged(args);
                    }
                }
            }
        }

        private int MapLinkIdToOrderId(int linkId)
        {
            int orderId;
            // Returns 0 when the LinkId was never sent from this processor, so the result is then
            // handled for order id 0.
            if (_linkIdToOrderId.TryGetValue(linkId, out orderId))
            {
                return orderId;
            }
            return 0;
        }
        #endregion
    }
}
