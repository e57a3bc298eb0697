using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Per-client and per-account caches of positions, net positions, netting details and orders,
    /// with handler subscriptions.
    /// </summary>
    public interface IPositionsAndOrdersCache : IDisposable
    {
        #region Basic

        /// <summary>
        /// Data read before initialisation may be incomplete.
        /// </summary>
        bool IsInitialized();

        /// <summary>
        /// Removes every subscription that belongs to the given sender.
        /// </summary>
        bool UnsubscribeAll(object sender);

        #endregion Basic

        #region NetPositions

        /// <summary>
        /// The handler stays subscribed until removed with UnsubscribeNetPositionsListUpdated.
        /// </summary>
        CacheResult RefreshNetPositionsList(int clientId, EventHandler<CacheUpdatedEventArgs> handler);

        /// <summary> Refresh a subscription to net position snapshot messages from server. Unless this is is the
        /// first time, the GUI might have received an update less than 5 seconds ago. In that case we shouldn't
        /// bother refresh them from server, but do as we are told and deliver a new message to GUI. </summary>
        /// <param name="accountId"> account Id for which we update our cache </param>
        /// <param name="handler"> the event handler to be called when sync of cache is done </param>
        /// <param name="clientId"></param>
        /// <param name="skipRefresh"> Refresh request from server might be skippe </param>
        CacheResult RefreshNetPositionsList(string accountId, EventHandler<CacheUpdatedEventArgs> handler, bool skipRefresh = false, int clientId = -1);

        /// <summary>
        /// Overload that takes the account object instead of its id; a clientId of -1 means no
        /// explicit client.
        /// </summary>
        CacheResult RefreshNetPositionsList(Account account, EventHandler<CacheUpdatedEventArgs> handler, bool skipRefresh = false, int clientId = -1);

        /// <summary>
        /// The errorCode out parameter reports why the list could not be delivered.
        /// </summary>
        NetPositionInfoList GetNetPositionInfoList(int clientId, string symbol, InstrumentTypes type, out int errorCode);

        NetPositionInfoList GetNetPositionInfoList(string accountId, string symbol, InstrumentTypes type, out int errorCode, int clientId = -1);

        NetPositionInfoList GetNetPositionInfoList(Account account, string symbol, InstrumentTypes type, out int errorCode, int clientId = -1);

        /// <summary> Unsubscribes net position cache update notifications for specified event handler. </summary>
        /// <param name="handler"> callback function </param>
        /// <returns> True if a subscription was found and unsubscribed. </returns>
        bool UnsubscribeNetPositionsListUpdated(EventHandler<CacheUpdatedEventArgs> handler);
        #endregion NetPositions

        #region Positions

        /// <summary> Refresh a subscription to position snapshot messages from server. Unless this is is the
        /// first time, the GUI might have received an update less than 5 seconds ago. In that case we shouldn't
        /// bother refresh them from server, but do as we are told and deliver a new message to GUI. </summary>
        /// <param name="clientId"> Client ID for which we update our cache </param>
        /// <param name="handler"> the event handler to be called when sync of cache is done </param>
        /// <param name="lookAhead"> Contains AccountIds entries which will be updated prior to the
        /// rest of the OrdersList, to make any OrderInfo deliverd in call back function with a Position update. </param>
        /// <param name="skipSend"> if true, do not send refresh request to server, just get from cache </param>
        CacheResult RefreshPositionsList(int clientId, EventHandler<CacheUpdatedEventArgs> handler,
            CacheLookAheadData lookAhead = null, bool skipSend = false);

        /// <summary> Refresh a subscription to position snapshot messages from server. Unless this is is the
        /// first time, the GUI might have received an update less than 5 seconds ago. In that case we shouldn't
        /// bother refresh them from server, but do as we are told and deliver a new message to GUI. </summary>
        /// <param name="accountId"> account Id for which we update our cache </param>
        /// <param name="handler"> the event handler to be called when sync of cache is done </param>
        /// <param name="lookAhead"> Contains AccountIds entries which will be updated prior to the
        /// rest of the OrdersList, to make any OrderInfo deliverd in call back function know about its Position. </param>
        /// <param name="skipSend"> if true, do not send refresh request to server, just get from cache </param>
        /// <param name="clientId"></param>
        CacheResult RefreshPositionsList(string accountId, EventHandler<CacheUpdatedEventArgs> handler,
            CacheLookAheadData lookAhead = null, bool skipSend = false, int clientId = -1);

        /// <summary>
        /// Account object overload of the account id overload above.
        /// </summary>
        CacheResult RefreshPositionsList(Account account, EventHandler<CacheUpdatedEventArgs> handler,
            CacheLookAheadData lookAhead = null, bool skipSend = false, int clientId = -1);

        /// <summary>
        /// Symbol and type narrow the list; check errorCode before using the result.
        /// </summary>
        PositionInfoList GetPositionInfoList(int clientId, string symbol, InstrumentTypes type, out int errorCode);

        PositionInfoList GetPositionInfoList(string accountId, string symbol, InstrumentTypes type, out int errorCode, int clientId = -1);

        PositionInfoList GetPositionInfoList(Account account, string symbol, InstrumentTypes type, out int errorCode, int clientId = -1);

        /// <summary>
        /// With byPassIntradayNetting true the position is read without intraday netting applied.
        /// </summary>
        PositionInfo GetPositionInfo(int positionId, int clientId, out int errorCode, bool byPassIntradayNetting = false);

        PositionInfo GetPositionInfo(int positionId, string accountId, out int errorCode, bool byPassIntradayNetting = false);

        /// <summary>
        /// The position created by the given source order.
        /// </summary>
        PositionInfo GetRelatedPositionInfo(int sourceOrderId, int clientId, out int errorCode);

        PositionInfo GetRelatedPositionInfo(int sourceOrderId, string accountId, out int errorCode);

        /// <summary> Unsubscribes position cache update notifications for specified event handler. </summary>
        /// <param name="handler"> callback function </param>
        /// <returns> True if a subscription was found and unsubscribed. </returns>
        bool UnsubscribePositionsListUpdated(EventHandler<CacheUpdatedEventArgs> handler);

        #endregion Positions

        #region NettingDetails

        /// <summary>
        /// A clientId of -1 means no explicit client.
        /// </summary>
        CacheResult RefreshNettingDetailsList(Account account, EventHandler<CacheUpdatedEventArgs> handler, int clientId = -1);

        /// <summary>
        /// Fills the info in current fill info with all the fill objects containing any new information!
        /// </summary>
        NettingDetailsList GetNettingDetailsList(Account account, out int errorCode, int clientId = -1);

        /// <summary>
        /// Unsubscribes netting details cache update notifications for specified event handler.
        /// </summary>
        /// <returns>True if a subscription was found and unsubscribed.</returns>
        bool UnsubscribeNettingDetailsListUpdated(EventHandler<CacheUpdatedEventArgs> handler);

        #endregion NettingDetails

        #region Orders

        /// <summary> Refresh a subscription to position snapshot messages from server. Unless this is is the
        /// first time, the GUI might have received an update less than 5 seconds ago. In that case we shouldn't
        /// bother refresh them from server, but do as we are told and deliver a new message to GUI. </summary>
        /// <param name="clientId"> client Id for which we update our cache </param>
        /// <param name="handler"> the event handler to be called when sync of cache is done </param>
        /// <param name="lookAhead"> Contains AccountIds entries which will be updated prior to the
        /// rest of the OrdersList, to make any OrderInfo deliverd in call back function with updated Positions. </param>
        /// <param name="skipSend"> if true, do not send refresh request to server, just get from cache </param>
        CacheResult RefreshOrdersList(int clientId, EventHandler<CacheUpdatedEventArgs> handler,
            CacheLookAheadData lookAhead = null, bool skipSend = false);

        /// <summary> Refresh a subscription to order snapshot messages from server. Unless this is is the
        /// first time, the GUI might have received an update less than 5 seconds ago. In that case we shouldn't
        /// bother refresh them from server, but do as we are told and deliver a new message to GUI. </summary>
        /// <param name="accountId"> account Id for which we update our cache </param>
        /// <param name="handler"> the event handler to be called when sync of cache is done </param>
        /// <param name="lookAhead"> Contains AccountIds entries which will be updated prior to the
        /// rest of the OrdersList, to make any OrderInfo deliverd in call back function with updated Positions. </param>
        /// <param name="skipSend"> if true, do not send refresh request to server, just get from cache </param>
        /// <param name="skipRefresh"> if true, do not refresh request, if cached data is available. </param>
        CacheResult RefreshOrdersList(string accountId, EventHandler<CacheUpdatedEventArgs> handler,
            CacheLookAheadData lookAhead = null, bool skipSend = false, bool skipRefresh = false);

        /// <summary>
        /// multiHierarchical also takes in orders from client accounts below this client.
        /// </summary>
        OrderInfoList GetOrderInfoList(int clientId, bool multiHierarchical, string symbol,
            InstrumentTypes type);

        OrderInfoList GetOrderInfoList(string accountId, string symbol, InstrumentTypes type);

        OrderInfo GetOrderInfo(int orderId, int clientId, bool multiHierarchical);

        OrderInfo GetOrderInfo(int orderId, string accountId);

        /// <summary>
        /// Multi-leg order identified by its link id.
        /// </summary>
        MultiLegOrderInfo GetMultiLegOrderInfo(int linkId, int clientId);

        /// <summary>
        /// Orders related to a position, such as its stop and limit orders.
        /// </summary>
        OrderInfoList GetRelatedOrderInfoList(int positionId, int clientId, bool multiHierarchical);

        OrderInfoList GetRelatedOrderInfoList(int positionId, string accountId);

        /// <summary> Unsubscribes order cache update notifications for specified event handler. </summary>
        /// <param name="handler"> callback function </param>
        /// <returns> True if a subscription was found and unsubscribed </returns>
        bool UnsubscribeOrdersListUpdated(EventHandler<CacheUpdatedEventArgs> handler);

        #endregion Orders

    }
}
