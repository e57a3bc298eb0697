/*
 * Keeps a filtered list of open orders and steps through it one order at a time, handing each
 * order to a subclass through the ProcessOrder override. The constructor asks the
 * positions-and-orders cache to refresh, and the first cache update stores a snapshot of its order
 * list. Once both that snapshot and OrderIdsToProcess are present, in either order, the snapshot
 * is filtered to those ids and OrdersLoaded is raised. StartProcessOrders dispatches the first
 * order, the subclass calls ProcessNextOrder to advance, and the Handle helpers record each
 * order's outcome in a status dictionary and raise OrderStatusChanged. Trade objects come from the
 * service provider once per interface type and are cached until Dispose.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using System;
    using System.Collections.Generic;

    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Clients.Trade;

    /// <summary>Obhanlder for processing orders.</summary>
    public abstract class OrderProcessor : IDisposable
    {
        /// <summary>Number of orders processed so far.</summary>
        protected internal int ProcessedOrders { get; set; }

        /// <summary>Keeps status of processed orders.</summary>
        private readonly Dictionary<int, OrderStatusChangedEventArgs> _orderProcessStatus =
            new Dictionary<int, OrderStatusChangedEventArgs>();

        /// <summary>
        /// One of the three inputs to StartProcessIsAllowed; set by the constructor and by the
        /// ClientIsConnected setter.
        /// </summary>
        private bool _clientIsConnected;

        private readonly IServiceProviderExt _serviceProvider;

        /// <summary>
        /// Orders from _openOrdersList whose ids are in _orderIdsToProcess, kept in snapshot order;
        /// null until GenerateOpenOrdersList first runs, and the list that _nextOrderIndexToProcess
        /// indexes into.
        /// </summary>
        private OrderInfoList _filteredOpenOrdersList;

        /// <summary>
        /// Index in _filteredOpenOrdersList of the order being processed; -1 after the last order
        /// or after StopProcessOrders, which stops GetNextOrderToProcess from advancing.
        /// </summary>
        private int _nextOrderIndexToProcess;

        /// <summary>
        /// Snapshot taken on the first cache update; while it is null the OrderIdsToProcess setter
        /// skips filtering and leaves it to the cache callback.
        /// </summary>
        private OrderInfoList _openOrdersList;

        /// <summary>
        /// Ids supplied by the caller through OrderIdsToProcess; FilterOrderInfoList keeps only
        /// orders whose ids appear here.
        /// </summary>
        private IList<int> _orderIdsToProcess;

        /// <summary>Keeps track if the open orders list is populated.</summary>
        private bool _ordersCacheIsPoplated;

        /// <summary>
        /// Set when GetNextOrderToProcess passes the last order and by StopProcessOrders.
        /// </summary>
        private bool _processEnded;

        /// <summary>
        /// Set to true by StartProcessOrders; while it is true StartProcessIsAllowed is false.
        /// </summary>
        private bool _processStarted;

        /// <summary>
        /// Owned by this processor: Dispose unsubscribes it, disposes it and sets it to null.
        /// </summary>
        private IPositionsAndOrdersCache _positionsAndOrdersCache;

        /// <summary>
        /// Keyed by the full type name of the requested trade interface, so each interface is
        /// resolved once and shared by every order of that kind.
        /// </summary>
        private readonly Dictionary<string, IOrderTradeBase> _tradeObjects = new Dictionary<string, IOrderTradeBase>();

        /// <summary>
        /// One of the three inputs to StartProcessIsAllowed, changed through the TradingIsEnabled
        /// setter.
        /// </summary>
        private bool _tradingIsEnabled;

        /// <summary>Initiateds an object ov the order processor.</summary>
        /// <param name="serviceProvider">Service provider interface instantiation.</param>
        /// <param name="clientIsConnected">Indicates if the client is connected or not.</param>
        /// <param name="tradingIsEnabled">Indicates if trading is enabled or not.</param>
        protected OrderProcessor(IServiceProviderExt serviceProvider, bool clientIsConnected, bool tradingIsEnabled)
        {
            _clientIsConnected = clientIsConnected;
            _tradingIsEnabled = tradingIsEnabled;
            _serviceProvider = serviceProvider;
            // Resolving the cache needs _serviceProvider, so that field has to be assigned first.
            _positionsAndOrdersCache = _serviceProvider.GetService<IPositionsAndOrdersCache>();
            // Registers positionsAndOrdersCache_OrdersCacheUpdated as the update callback; the
            // open-orders snapshot only arrives through that callback, so no OrdersLoaded can be
            // raised before it fires.
            _positionsAndOrdersCache.RefreshOrdersList(
                "",
                positionsAndOrdersCache_OrdersCacheUpdated,
                null);
        }

        /// <summary>Keeps track if the client is connected or not.</summary>
        public bool ClientIsConnected
        {
            set
            {
                // StartAllowedChanged is raised on every set, even when the value is unchanged,
                // carrying the recomputed StartProcessIsAllowed.
                _clientIsConnected = value;
                var e = new StartAllowedChangedEventArgs(StartProcessIsAllowed);
                OnStartAllowedChanged(e);
            }
        }

        /// <summary>Returns a list of the actual order id's.</summary>
        public IList<int> OrderIdsToProcess
        {
            get
            {
                return _orderIdsToProcess;
            }

            set
            {
                // If the snapshot already exists the filter runs now; otherwise the cache callback
                // runs it once the snapshot arrives, so whichever of the two comes last triggers
                // OrdersLoaded.
                _orderIdsToProcess = value;
                if (_openOrdersList != null)
                {
                    GenerateOpenOrdersList();
                }
            }
        }

        /// <summary>Keeps track if it is possible to start a new process.</summary>
        public bool StartProcessIsAllowed
        {
            get
            {
                // Example: trading enabled and client connected gives true before a run, and false
                // once StartProcessOrders has set ProcessStarted.
                return _tradingIsEnabled && _clientIsConnected && !_processStarted;
            }
        }

        /// <summary>Keeps track if trading is enabled or not.</summary>
        public bool TradingIsEnabled
        {
            set
            {
                // Like ClientIsConnected, every set rebroadcasts the recomputed start permission.
                _tradingIsEnabled = value;
                var e = new StartAllowedChangedEventArgs(StartProcessIsAllowed);
                OnStartAllowedChanged(e);
            }
        }

        /// <summary>Provides the service provider belonging to the client.</summary>
        protected IServiceProviderExt ServiceProvider
        {
            get
            {
                return _serviceProvider;
            }
        }

        /// <summary>Provides the open orders list, this means onlyt the open orders is included in this list.</summary>
        protected OrderInfoList FilteredOpenOrdersList
        {
            get
            {
                return _filteredOpenOrdersList;
            }
        }

        /// <summary>Provides if the process has ended or not.</summary>
        private bool ProcessEnded
        {
            get
            {
                return _processEnded;
            }

            set
            {
                // Raising StartAllowedChanged here lets listeners refresh their state when a run
                // ends or is stopped.
                _processEnded = value;
                var e = new StartAllowedChangedEventArgs(StartProcessIsAllowed);
                OnStartAllowedChanged(e);
            }
        }

        /// <summary>Provides if the process has started or not.</summary>
        private bool ProcessStarted
        {
            get
            {
                return _processStarted;
            }

            set
            {
                // When StartProcessOrders sets this to true, listeners receive StartIsAllowed
                // false before the first order is dispatched.
                _processStarted = value;
                var e = new StartAllowedChangedEventArgs(StartProcessIsAllowed);
                OnStartAllowedChanged(e);
            }
        }

        /// <summary>Event that indicates the open orders list, this means onlyt the open orders is included in this list.</summary>
        public event EventHandler<OrdersLoadedEventArgs> OrdersLoaded;

        /// <summary>Event that indicates an order processing state has changed.</summary>
        public event EventHandler<OrderStatusChangedEventArgs> OrderStatusChanged;

        /// <summary>Event that indicates whether it is allowed to start a process.</summary>
        public event EventHandler<StartAllowedChangedEventArgs> StartAllowedChanged;

        /// <summary>Cache contens has changed.</summary>
        private void positionsAndOrdersCache_OrdersCacheUpdated(object sender, CacheUpdatedEventArgs e)
        {
            // Only the first update is used; later updates leave the stored snapshot as it is.
            if (!_ordersCacheIsPoplated)
            {
                _openOrdersList = _positionsAndOrdersCache.GetOrderInfoList("", null, InstrumentTypes.None);
                _ordersCacheIsPoplated = true;
                // Ids given before the snapshot arrived are applied now.
                if (_orderIdsToProcess != null)
                {
                    GenerateOpenOrdersList();
                }
            }
        }

        /// <summary>Dispose method.</summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>Dispose method.</summary>
        protected virtual void Dispose(bool disposing)
        {
            // Each cached trade object is disposed, this instance is detached from the cache
            // before the cache is disposed, and all event subscribers are dropped.
            if (disposing)
            {
                foreach (string key in _tradeObjects.Keys)
                {
                    ITrade trade = _tradeObjects[key];
                    trade.Dispose();
                }

                _positionsAndOrdersCache.UnsubscribeAll(this);
                _positionsAndOrdersCache.Dispose();
                _positionsAndOrdersCache = null;

                OrdersLoaded = null;
                OrderStatusChanged = null;
                StartAllowedChanged = null;
            }
        }

        /// <summary>Returns the status of a specific order.</summary>
        public OrderStatusChangedEventArgs GetOrderStatus(int orderId)
        {
            // Returns null both for an id never recorded and for an id recorded with a null
            // status.
            if (_orderProcessStatus.ContainsKey(orderId))
            {
                if (_orderProcessStatus[orderId] == null)
                {
                    return null;
                }
                else
                {
                    return _orderProcessStatus[orderId];
                }
            }

            return null;
        }

        /// <summary>Starts the order process.</summary>
        public void StartProcessOrders()
        {
            // With no filtered list or an empty one nothing starts, ProcessStarted stays unchanged
            // and no StartAllowedChanged is raised.
            if ((_filteredOpenOrdersList == null) || (_filteredOpenOrdersList.Count == 0))
            {
                return;
            }

            ProcessStarted = true;
            _nextOrderIndexToProcess = 0;
            if ((_filteredOpenOrdersList != null) && (_filteredOpenOrdersList.Count > 0))
            {
                // Only the first order is dispatched here; the remaining orders run only when the
                // subclass calls ProcessNextOrder.
                this.ProcessOrder(_filteredOpenOrdersList[_nextOrderIndexToProcess]);
            }
        }

        /// <summary>Stops the order process.</summary>
        public void StopProcessOrders()
        {
            // With the index at -1, GetNextOrderToProcess keeps returning -1, so later
            // ProcessNextOrder calls dispatch nothing; an order already handed to ProcessOrder is
            // not cancelled.
            _nextOrderIndexToProcess = -1;
            ProcessEnded = true;
        }

        /// <summary>
        /// Inserts or overwrites, so the latest status per order id wins; for example Processing
        /// followed by OK leaves OK.
        /// </summary>
        protected void AddOrderToStatusDictionary(int orderId, OrderStatusChangedEventArgs orderStatus)
        {
            if (_orderProcessStatus.ContainsKey(orderId))
            {
                _orderProcessStatus[orderId] = orderStatus;
            }
            else
            {
                _orderProcessStatus.Add(orderId, orderStatus);
            }
        }

        /// <summary>Returns an IOrderTradeBase instance which is instantiated by GetService.</summary>
        protected IOrderTradeBase GetTradeObject(OrderInfo orderInfo)
        {
#pragma warning disable SA1008
            // The multi-leg check comes before the contract type: an order with the multi-leg link
            // type and a nonzero LinkId always gets the multi-leg trade object, whatever its
            // contract type.
            if ((orderInfo.LinkType == LinkType.MultilegOrderRequest) &&
                       (orderInfo.LinkId != 0))
#pragma warning restore SA1008
            {
                // is a multileg order
                return CreateTradeObject<IMultiLegOrderTrade>();
            }
            else
            {
                return GetTradeObject(orderInfo.ContractType);
            }
        }

        /// <summary>Returns an ITrade instance specified by the contract type which is instantiated by GetService.</summary>
        protected IOrderTradeBase GetTradeObject(string contractType)
        {
            // Both "SF" and "FF" map to the CFD trade object; any other code, including null,
            // returns null.
            switch (contractType)
            {
                case "VT":
                    return CreateTradeObject<IForexTrade>();
                case "CF":
                    return CreateTradeObject<IContractFuturesTrade>();
                case "SF":
                case "FF":
                    return CreateTradeObject<ICfdTrade>();
                case "SH":
                    return CreateTradeObject<IStockTrade>();
                case "CO":
                    return CreateTradeObject<IOptionTrade>();
            }

            return null;
        }

        /// <summary>
        /// Accepts exactly the six codes handled by the switch in GetTradeObject(string), so the
        /// two lists must change together.
        /// </summary>
        public static bool IsSupportedContractType(string contractType)
        {
            return (contractType == "VT"
                || contractType == "CF"
                || contractType == "SF"
                || contractType == "FF"
                || contractType == "SH"
                || contractType == "CO");
        }

        protected void HandleOrderIsAlreadyMarketOrder(OrderInfo order, bool allowStart)
        {
            // Each Handle helper follows the same pattern: total is the filtered list's count,
            // processed is ProcessedOrders at call time, allowStart becomes
            // AllowToStartProcessOfOrder, then the status is stored and OrderStatusChanged is
            // raised. All of them need _filteredOpenOrdersList to be non-null.
            var orderStatus = new OrderStatusChangedEventArgs(
                                 order.OrderId,
                                 _filteredOpenOrdersList.Count,
                                 ProcessedOrders)
                { OrderStatus = OrderProcessorStatus.SkippedOK, AllowToStartProcessOfOrder = allowStart };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        protected void HandleOrderNotSupported(OrderInfo order, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                order.OrderId,
                                _filteredOpenOrdersList.Count,
                                ProcessedOrders)
                              {
                                  OrderStatus = OrderProcessorStatus.ErrorNotSupported,
                                  AllowToStartProcessOfOrder = allowStart
                              };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles the special use case that the current processing order is not a single order.</summary>
        protected void HandleOrderNotASingleOrder(OrderInfo order, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                order.OrderId,
                                _filteredOpenOrdersList.Count,
                                ProcessedOrders)
                              {
                                  OrderStatus = OrderProcessorStatus.ErrorWrongMarketOrder,
                                  AllowToStartProcessOfOrder = allowStart
                              };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles the special use case that the current processing order is a child which is aleady allocated.</summary>
        protected void HandleOrderAlreadyAllocated(OrderInfo order, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                order.OrderId,
                                _filteredOpenOrdersList.Count,
                                ProcessedOrders)
                              {
                                  OrderStatus = OrderProcessorStatus.ErrorAlreadyAllocated,
                                  AllowToStartProcessOfOrder = allowStart
                              };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles the special use case that the current processing order is a DMA order, which is not supported.</summary>
        protected void HandleErrorDmaOrdersNotSupported(OrderInfo order, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                order.OrderId,
                                _filteredOpenOrdersList.Count,
                                ProcessedOrders)
            {
                OrderStatus = OrderProcessorStatus.ErrorDmaOrdersNotSupported,
                AllowToStartProcessOfOrder = allowStart
            };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles when the process order is processed ok.</summary>
        protected void HandleOrderProcessed(int orderId, bool allowStart)
        {
            // ProcessedOrders is reported as it stands; this helper does not increment it.
            var orderStatus = new OrderStatusChangedEventArgs(
                                 orderId,
                                 _filteredOpenOrdersList.Count,
                                 ProcessedOrders)
            {
                OrderStatus = OrderProcessorStatus.OK,
                AllowToStartProcessOfOrder = allowStart
            };
            AddOrderToStatusDictionary(orderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles when the process order is processing.</summary>
        protected void HandleOrderProcessing(int orderId, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                 orderId,
                                 _filteredOpenOrdersList.Count,
                                 ProcessedOrders)
            {
                OrderStatus = OrderProcessorStatus.Processing,
                AllowToStartProcessOfOrder = allowStart
            };
            AddOrderToStatusDictionary(orderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>Handles when the process order gives error.</summary>
        protected void HandleOrderProcessingError(OrderInfo order, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                                order.OrderId,
                                _filteredOpenOrdersList.Count,
                                ProcessedOrders)
                              {
                                  OrderStatus = OrderProcessorStatus.Error,
                                  AllowToStartProcessOfOrder = allowStart
                              };
            AddOrderToStatusDictionary(order.OrderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        /// <summary>
        /// This is the only helper that sets RejectStatus; all the others leave the AllOk default.
        /// </summary>
        protected void HandleProcessOrderRejected(int orderId, RejectReason reason, bool allowStart)
        {
            var orderStatus = new OrderStatusChangedEventArgs(
                              orderId,
                              _filteredOpenOrdersList.Count,
                              ProcessedOrders)
                              {
                                  OrderStatus = OrderProcessorStatus.Rejected,
                                  RejectStatus = reason,
                                  AllowToStartProcessOfOrder = allowStart
                              };
            AddOrderToStatusDictionary(orderId, orderStatus);
            OnOrderStatusChanged(orderStatus);
        }

        protected void ProcessNextOrder()
        {
            // Any advance from an index of 0 or more gives at least 1, so a result above 0 means
            // another order exists. Example with 3 orders: 0 becomes 1, 1 becomes 2, and at 2 the
            // result is -1 and ProcessEnded is set.
            if (GetNextOrderToProcess() > 0)
            {
                this.ProcessOrder(_filteredOpenOrdersList[_nextOrderIndexToProcess]);
            }
        }

        /// <summary>Helper method to fire event.</summary>
        protected virtual void OnOrdersLoaded(OrdersLoadedEventArgs e)
        {
            OrdersLoaded.SafeInvoke(this, e);
        }

        /// <summary>Helper method to fire event.</summary>
        protected virtual void OnOrderStatusChanged(OrderStatusChangedEventArgs e)
        {
            OrderStatusChanged.SafeInvoke(this, e);
        }

        /// <summary>Helper method to fire event.</summary>
        protected virtual void OnStartAllowedChanged(StartAllowedChangedEventArgs e)
        {
            StartAllowedChanged.SafeInvoke(this, e);
        }

        /// <summary>
        /// Called for each dispatched order; the default does nothing.
        /// </summary>
        protected virtual void ProcessOrder(OrderInfo order)
        {
        }

        /// <summary>
        /// Runs once per trade interface, right after the service provider returns it and before it
        /// is cached, so per-object setup done here is not repeated.
        /// </summary>
        protected virtual void TradeObjectCreated(IOrderTradeBase tradeObject)
        {
        }

        /// <summary>
        /// Keeps the snapshot's order and returns an empty list when no ids are given;
        /// fullOrderList must be non-null when ids are present. Each order costs a linear Contains
        /// over the ids.
        /// </summary>
        protected virtual OrderInfoList FilterOrderInfoList(OrderInfoList fullOrderList, IList<int> ordersIdsToFilter)
        {
            OrderInfoList newList = new OrderInfoList();
            if (ordersIdsToFilter != null)
            {
                foreach (var order in fullOrderList)
                {
                    if (ordersIdsToFilter.Contains(order.OrderId))
                    {
                        newList.Add(order);
                    }
                }
            }

            return newList;
        }

        /// <summary>Method which filters the open orders with the order ids to process and fires the OrdersLoaded event.</summary>
        protected virtual void GenerateOpenOrdersList()
        {
            // Replaces the filtered list and raises OrdersLoaded on every call, even when the
            // result is unchanged.
            _filteredOpenOrdersList = FilterOrderInfoList(_openOrdersList, _orderIdsToProcess);
            OnOrdersLoaded(new OrdersLoadedEventArgs(_filteredOpenOrdersList));
        }

        /// <summary>Returns the next order to process.</summary>
        private int GetNextOrderToProcess()
        {
            // Once the index is -1 it stays there, and no further ProcessEnded is raised.
            if (_nextOrderIndexToProcess >= 0)
            {
                // Example with 2 orders: index 0 advances to 1, and index 1 fails this test and
                // ends the run.
                if (_nextOrderIndexToProcess < (_filteredOpenOrdersList.Count - 1))
                {
                    _nextOrderIndexToProcess++;
                }
                else
                {
                    _nextOrderIndexToProcess = -1;
                    ProcessEnded = true;
                }
            }

            return _nextOrderIndexToProcess;
        }

        private T CreateTradeObject<T>()
            where T : class, IOrderTradeBase
        {
            T tradeObject;
            string typeName = typeof(T).ToString();
            // The first request for a type resolves it, runs TradeObjectCreated and caches it;
            // later requests return the cached instance cast back to T.
            if (!_tradeObjects.ContainsKey(typeName))
            {
                tradeObject = _serviceProvider.GetService<T>();
                TradeObjectCreated(tradeObject);
                _tradeObjects.Add(typeName, tradeObject);
            }
            else
            {
                tradeObject = (T)_tradeObjects[typeName];
            }

            return tradeObject;
        }
    }
}
