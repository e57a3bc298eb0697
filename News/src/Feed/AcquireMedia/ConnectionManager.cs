/*
 * Keeps a pool of connections to the news server and spreads subscriptions across them,
 * remembering which connection owns each subscription id. A timer and CreateInitialConnections
 * both run CreateConnections. When no session token authentication is set, it opens one connection
 * per credential not yet in use; otherwise it opens a single connection, and only when none
 * exists. Creating a subscription removes any earlier one with the same id, picks the connection
 * with the fewest subscriptions of that kind, and records the pairing. A fatal connection error
 * drops that connection's subscriptions and the connection itself, frees its credential for the
 * next timer pass, and is passed on through ConnectionError.
 */
namespace News.Feed.AcquireMedia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    using News.Common;
    using News.Feed.Common;
    using News.Feed.Common.Exception;

    /// <summary>
    /// Handles news connections.
    /// </summary>
    internal class ConnectionManager : IDisposable
    {
        /// <summary>
        /// Both the first delay and the period of the reconnect timer, in milliseconds, so a
        /// reconnect pass starts every 30 seconds.
        /// </summary>
        private const int CreateConnectionDelay = 30000;

        /// <summary>
        /// Guards _subscriptions, _connectionAccountList and every swap of _connections. Monitor
        /// locks are reentrant, so code holding it may call methods that take it again, as
        /// RemoveOrphanSubscription does through GetSubscription.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Only ever taken with TryEnter. A timer tick that finds a pass already running therefore
        /// returns at once instead of queueing behind it.
        /// </summary>
        private readonly object _createConnectionSyncRoot = new object();
        /// <summary>
        /// Not readonly because adds and removes never edit the list in place. They build a copy
        /// and assign it here, so a loop over an earlier reference sees a stable list.
        /// </summary>
        private List<Connection> _connections;
        /// <summary>
        /// Maps subscription id to the connection that created it. GetSubscription and every
        /// removal route through this map to reach that connection.
        /// </summary>
        private readonly Dictionary<string, Connection> _subscriptions;
        private readonly AMConnectionSettings _connectionSettings;
        private Timer _createConnectionTimer;
        /// <summary>
        /// Maps each credential to whether a live connection currently uses it. Entries set to
        /// false are the ones the next CreateConnections pass tries.
        /// </summary>
        private readonly Dictionary<AMCredential, bool> _connectionAccountList = new Dictionary<AMCredential, bool>();
        /// <summary>
        /// Flag to ensure connectionError is only raised once. Set to true after first error, reset to false on successful connection by CreateConnections.
        /// </summary>
        private bool _connectionFailed;

        /// <summary>
        /// Raised after a failed connection and its subscriptions have been removed, and outside
        /// _syncRoot.
        /// </summary>
        public event EventHandler<NewsErrorOccurredEventArgs> ConnectionError;

        public ConnectionManager(AMConnectionSettings connectionSettings)
        {
            _connectionSettings = connectionSettings;
            _connections = new List<Connection>();
            _subscriptions = new Dictionary<string, Connection>();

            // With no credentials the account list stays empty, so in the no-token mode no
            // connection is ever attempted.
            if (connectionSettings.Credentials != null)
            {
                foreach (var credential in connectionSettings.Credentials)
                {
                    _connectionAccountList.Add(credential, false);
                }
            }

            // Starts ticking 30 s after construction, whether or not CreateInitialConnections is
            // called, and keeps retrying until Dispose.
            _createConnectionTimer = new Timer(CreateConnections, null, CreateConnectionDelay, CreateConnectionDelay);
        }

        /// <summary>
        /// Creates the initial connections.
        /// </summary>
        public void CreateInitialConnections()
        {
            // The count logged is the number of credentials in the no-token mode, and 1 in token
            // mode.
            ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderInitialConnectionCreation, "ConnectionManager is trying to create {0} connections to the News server.", _connectionSettings.AuthenticationType == SessionTokenAuthType.None ? _connectionAccountList.Count : 1);
            // Runs a first pass synchronously on the caller's thread, blocking until each Connect
            // returns.
            CreateConnections(null);
            // Throws only when no connection came up at all. Success with some of the credentials
            // is accepted, and the rest are retried by the timer.
            if (_connections.Count <= 0)
            {
                throw new ConnectionException("Failed to create any connections to News server.");
            }
        }

        /// <summary>
        /// Creates new fetch news story subscription.
        /// </summary>
        /// <param name="subscriptionInfo">The subscription info.</param>
        /// <returns>Returns fetch news story subscription object.</returns>
        public FetchNewsStory CreateFetchNewsStory(SubscriptionInfo subscriptionInfo)
        {
            FetchNewsStory subscription;
            lock (_syncRoot)
            {
                // If the id is already in use, the old subscription is removed first, and stopped
                // if it is streaming. Without this, the Add below would throw on a duplicate key.
                RemoveOrphanSubscription(subscriptionInfo.SubscriptionId);
                // Throws ConnectionException when no connection can take a story subscription,
                // leaving the map unchanged.
                var connection = GetConnection(NewsSubscriptionType.Story);
                subscription = connection.CreateFetchNewsStory(subscriptionInfo);
                // Keyed by the id on the returned subscription, which is the same id later passed
                // to GetSubscription and RemoveSubscription.
                _subscriptions.Add(subscription.SubscriptionId, connection);
                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: ConnectionManager.CreateFetchNewsStory(), subscription with id '{0}' created. Number of subscriptions: {1}.", subscriptionInfo.SubscriptionId, _subscriptions.Count);
            }

            return subscription;
        }

        /// <summary>
        /// Creates historic search subscription.
        /// </summary>
        /// <param name="subscriptionInfo">The subscription info.</param>
        /// <param name="newsSubscriptionQuery">The news subscription query.</param>
        /// <returns>Retuns historic search subscription object.</returns>
        public HistoricSearch CreateHistoricSearch(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            HistoricSearch subscription;
            lock (_syncRoot)
            {
                RemoveOrphanSubscription(subscriptionInfo.SubscriptionId);
                // Historic searches are balanced on the same counter as story fetches.
                var connection = GetConnection(NewsSubscriptionType.Historic);
                subscription = connection.CreateHistoricSearch(subscriptionInfo, newsSubscriptionQuery);
                _subscriptions.Add(subscription.SubscriptionId, connection);
                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: ConnectionManager.CreateHistoricSearch(), subscription with id '{0}' created. Number of subscriptions: {1}.", subscriptionInfo.SubscriptionId, _subscriptions.Count);
            }

            return subscription;
        }

        /// <summary>
        /// Creates streaming subscription.
        /// </summary>
        /// <param name="subscriptionInfo">The subscription info.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>Returns streaming news subscription object.</returns>
        public StreamingNews CreateStreamingNews(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery filter)
        {
            StreamingNews subscription;
            lock (_syncRoot)
            {
                RemoveOrphanSubscription(subscriptionInfo.SubscriptionId);
                // Streaming subscriptions are balanced on the connection's alert count instead.
                var connection = GetConnection(NewsSubscriptionType.Streaming);
                subscription = connection.CreateStreamingNews(subscriptionInfo, filter);
                _subscriptions.Add(subscription.SubscriptionId, connection);
                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: ConnectionManager.CreateStreamingNews(), subscription with id '{0}' created. Number of subscriptions: {1}.", subscriptionInfo.SubscriptionId, _subscriptions.Count);
            }

            return subscription;
        }

        /// <summary>
        /// Removes subscription with the specified subscriptionId.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        public void RemoveSubscription(string subscriptionId)
        {
            lock (_syncRoot)
            {
                RemoveSubscriptionNoLock(subscriptionId);
            }
        }

        /// <summary>
        /// Gets the subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <returns>Returns subscription with the specified subscription Id.</returns>
        public Subscription GetSubscription(string subscriptionId)
        {
            lock (_syncRoot)
            {
                // An unknown id leaves the lock and ends in a ConnectionException rather than a
                // null return.
                if (_subscriptions.ContainsKey(subscriptionId))
                {
                    return _subscriptions[subscriptionId].GetSubscription(subscriptionId);
                }
            }

            throw new ConnectionException(string.Format(CultureInfo.InvariantCulture, "Cannot find subscription in the collection. subscriptionId {0}", subscriptionId));
        }

        /// <summary>
        /// Attached to every connection that CreateConnections opens. The sender is the failing
        /// connection.
        /// </summary>
        private void OnConnectionFatalError(object sender, NewsErrorOccurredEventArgs e)
        {
            Connection connection = (Connection)sender;
            lock (_syncRoot)
            {
                // The ids named in the event are taken out of the map and off the connection
                // before the connection is disposed.
                foreach (var subscriptionId in e.SubscriptionIds)
                {
                    RemoveSubscriptionNoLock(subscriptionId);
                }

                // This also marks the connection's credential as free, so the next timer pass
                // tries it again.
                RemoveConnection(connection);
            }

            // The handler list is copied to a local so that an unsubscribe between the null check
            // and the call cannot cause a null invocation. The event is raised outside the lock,
            // so handlers that call back into this class don't run while holding it.
            var connectionError = ConnectionError;
            if (connectionError != null)
            {
                connectionError(this, e);
            }
        }

        /// <summary>
        /// Least-loaded selection; callers hold _syncRoot. Story and Historic compare
        /// HistoricSubscriptionAndStoryCount, while Streaming compares AlertsCount. Only
        /// connections whose CanCreateSubscription returns true are considered.
        /// </summary>
        private Connection GetConnection(NewsSubscriptionType newsSubscriptionType)
        {
            Connection connection = null;
            // The comparison is strict, so a connection already at the maximum is never chosen,
            // and on a tie the earlier connection in the list wins. Example: with a maximum of 50
            // and counts 12, 7, 7, 50, the first connection with 7 is picked. If every count is
            // 50, connection stays null and the method throws.
            int leastSubscriptionsOnConnection = _connectionSettings.MaxNumberOfObjectsPerConnection; // Maximum connection can have

            foreach (var con in _connections)
            {
                if (con.CanCreateSubscription(newsSubscriptionType))
                {
                    switch (newsSubscriptionType)
                    {
                        case NewsSubscriptionType.Historic:
                        case NewsSubscriptionType.Story:
                            if (con.HistoricSubscriptionAndStoryCount < leastSubscriptionsOnConnection)
                            {
                                leastSubscriptionsOnConnection = con.HistoricSubscriptionAndStoryCount;
                                connection = con;
                            }

                            break;
                        case NewsSubscriptionType.Streaming:
                            if (con.AlertsCount < leastSubscriptionsOnConnection)
                            {
                                leastSubscriptionsOnConnection = con.AlertsCount;
                                connection = con;
                            }

                            break;
                    }
                }
            }

            if (connection == null)
            {
                throw new ConnectionException("No connection available at the moment, please check errors from news sdk.");
            }

            return connection;
        }

        /// <summary>
        /// Timer callback signature; the state argument is not used.
        /// </summary>
        private void CreateConnections(object o)
        {
            // If another thread is already running CreateConnection then exit
            if (!Monitor.TryEnter(_createConnectionSyncRoot))
            {
                return;
            }

            try
            {
                // Counts only the connections made in this pass, for the summary log at the end.
                int connectionCreatedCount = 0;
                if (_connectionSettings.AuthenticationType == SessionTokenAuthType.None)
                {
                    List<AMCredential> availableCredentials;
                    // The free credentials are copied under the lock, so the blocking Connect
                    // calls below run without _syncRoot. Subscription calls can continue while
                    // connecting.
                    lock (_syncRoot)
                    {
						// Find all credentials that don't have connections created with it
						availableCredentials = new List<AMCredential>();
                        foreach (var credential in _connectionAccountList)
                        {
                            if (!credential.Value)
                            {
                                availableCredentials.Add(credential.Key);
                            }
                        }
                    }
                    foreach (var availableCredential in availableCredentials)
                    {
                        try
                        {
                            // _connectionFailed is shared by all credentials in a pass. One
                            // failure stays set for the later attempts until a success clears it.
                            var connection = new Connection(_connectionSettings, _connectionFailed, availableCredential);
                            // Attached before Connect, so any fatal error the connection raises
                            // from then on is handled by this manager.
                            connection.ConnectionFatalError += OnConnectionFatalError;

                            // this is blocking call, will return after connection has been created or connection error
                            connection.Connect();

                            // check if we have connection has been created
                            if (connection.IsConnected)
                            {
                                // A success clears the flag, so the next failure is logged at
                                // error level again.
                                _connectionFailed = false;

                                lock (_syncRoot)
                                {
                                    // create a copy of collection and add new connection, replacing the collection atomically
                                    var connectionCopy = new List<Connection>(_connections);
                                    connectionCopy.Add(connection);
                                    _connections = connectionCopy;
                                    // Only a successful connection marks its credential as used. A
                                    // credential that fails stays false and is tried again on the
                                    // next tick.
                                    _connectionAccountList[availableCredential] = true;
                                }

                                connectionCreatedCount++;

                                ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionCreation, "ConnectionManager created new connection to the News server - User Name: {0}", availableCredential.UserName);

                                // Update connection performance counter
                                if (PerformanceCounters.Instance.ConnectionCount != null)
                                {
                                    // The counter is set to the current pool size rather than
                                    // incremented, so it stays in step with adds and removes.
                                    PerformanceCounters.Instance.ConnectionCount.RawValue = _connections.Count;
                                }
                            }
                            else
                            {
                                // A connection that returns without an exception but isn't
                                // connected only sets the flag; nothing is logged.
                                _connectionFailed = true;
                            }
                        }
                        catch (Exception e) // Don't miss
                        {
                            /*
                            ** this is not an error since we need to try to connect to multiple news servers,
                            ** since news are not the same on all our sites
                            ** also any exception should have been called ConnectionFatalError event and
                            ** informed the higher layers about the error
                            */

                            // Log the error only once
                            if (!_connectionFailed)
                            {
                                // The first failure after a success, or after start, is logged as
                                // an error, and later ones go to debug until a success resets the
                                // flag. Example: three credentials failing in a row give one error
                                // entry and two debug entries.
                                _connectionFailed = true;
                                ServiceLocator.Instance.GetService<ILog>().ErrorException(NewsLogEventId.NewsFeedProviderConnectionError, string.Format(CultureInfo.InvariantCulture, "ConnectionManager could not create connection. User Name: {0}", availableCredential.UserName), e);
                            }
                            else
                            {
                                ServiceLocator.Instance.GetService<ILog>().DebugException(string.Format(CultureInfo.InvariantCulture, "ConnectionManager could not create connection. User Name: {0}", availableCredential.UserName), e);
                            }
                        }
                    }
                }
                else // Authentication with ST & SC, only support single connection
                {
                    // In token mode at most one connection exists. Once it is up, every tick
                    // returns here, and the finally block still releases the gate.
                    if (_connections.Count > 0)
                    {
                        // Already have connection, don't need to create a new one, since we can't create multi with st & sc
                        return;
                    }

                    try
                    {
                        _connectionFailed = false;
                        // Created without a credential, so no account entry is marked for this
                        // connection.
                        var connection = new Connection(_connectionSettings, _connectionFailed);
                        connection.ConnectionFatalError += OnConnectionFatalError;

                        // this is blocking call, will return after connection has been created or connection error
                        connection.Connect();

                        // check if we have connection has been created
                        if (connection.IsConnected)
                        {
                            lock (_syncRoot)
                            {
                                // create a copy of collection and add new connection, replacing the collection atomically
                                var connectionCopy = new List<Connection>(_connections);
                                connectionCopy.Add(connection);
                                _connections = connectionCopy;
                            }

                            connectionCreatedCount++;

                            ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionCreation, "ConnectionManager successfully created new connection to the News server. Using tokens, userid={0}, type={1}", _connectionSettings.UserId, _connectionSettings.AuthenticationType);

                            // Update connection performance counter
                            if (PerformanceCounters.Instance.ConnectionCount != null)
                            {
                                PerformanceCounters.Instance.ConnectionCount.RawValue = _connections.Count;
                            }
                        }
                        else
                        {
                            _connectionFailed = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // Log the error only once
                        if (!_connectionFailed)
                        {
                            _connectionFailed = true;
                            ServiceLocator.Instance.GetService<ILog>().ErrorException(
                                NewsLogEventId.NewsFeedProviderConnectionError,
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "ConnectionManager could not create connection. userid={0}, type={1}",
                                    _connectionSettings.UserId, _connectionSettings.AuthenticationType),
                                    e);
                        }
                        else
                        {
                            ServiceLocator.Instance.GetService<ILog>().DebugException(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "ConnectionManager could not create connection. userid={0}, type={1}",
                                    _connectionSettings.UserId, _connectionSettings.AuthenticationType),
                                    e);
                        }
                    }

                }

                // The summary is written only when this pass made at least one connection.
                if (connectionCreatedCount > 0)
                {
                    ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionSummary, "ConnectionManager successfully created {0} new connections to the News server. Total number of connections: {1}", connectionCreatedCount, _connections.Count);
                }
            }

            finally
            {
                // Released in finally, so the early return in token mode and any exception still
                // free the gate for the next tick.
                Monitor.Exit(_createConnectionSyncRoot);
            }
        }

        /// <summary>
        /// Removes connection, subscription etc
        /// Connection object cleanup / dispose etc.
        /// </summary>
        /// <param name="connection">Connection object.</param>
        private void RemoveConnection(Connection connection)
        {
            // Detached before Dispose, so nothing the connection raises while being torn down
            // reaches this manager again.
            connection.ConnectionFatalError -= OnConnectionFatalError;

            lock (_syncRoot)
            {
                // The Contains check lets a connection that was already removed pass through
                // without changing the list.
                if (_connections.Contains(connection))
                {
                    // create a copy of collection and remove connection, replacing the collection atomically
                    var connectionCopy = new List<Connection>(_connections);
                    connectionCopy.Remove(connection);
                    _connections = connectionCopy;
                }
            }

            // Disposed outside the list swap. In OnConnectionFatalError the caller still holds
            // _syncRoot here.
            connection.Dispose();

            // Token-mode connections have no credential entry, so only the log line differs for
            // them.
            if (connection.ConnectionAccount != null)
            {
                lock (_syncRoot)
                {
                    _connectionAccountList[connection.ConnectionAccount] = false;
                }

                ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionRemove, "ConnectionManager removed connection to the News server. User Name: {0}. Total number of connections is now: {1}", connection.ConnectionAccount.UserName, _connections.Count);
            }
            else
            {
                ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionRemove, "ConnectionManager removed connection to the News server. Session Token Authentication. Total number of connections is now: {0}", _connections.Count);
            }

            // Update connection performance counter
            if (PerformanceCounters.Instance.ConnectionCount != null)
            {
                PerformanceCounters.Instance.ConnectionCount.RawValue = _connections.Count;
            }
        }

        /// <summary>
        /// Removes orphan subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        private void RemoveOrphanSubscription(string subscriptionId)
        {
            // Callers are the Create methods, which already hold _syncRoot.
            if (_subscriptions.ContainsKey(subscriptionId))
            {
                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: ConnectionManager.RemoveOrphanSubscription(), removing orphan subscription. subscriptionId = {0}", subscriptionId);

                // A streaming subscription is stopped before removal. Other kinds are only
                // removed.
                StreamingNews streamingNews = GetSubscription(subscriptionId) as StreamingNews;
                if (streamingNews != null)
                {
                    streamingNews.Stop();
                }

                RemoveSubscriptionNoLock(subscriptionId);
            }
        }

        /// <summary>
        /// Closes all connection to the news server.
        /// </summary>
        private void Close()
        {
            // Reached from Dispose with _syncRoot held. Each connection has its own try, so one
            // failing Dispose doesn't stop the others from closing.
            foreach (var connection in _connections)
            {
                try
                {
                    connection.ConnectionFatalError -= OnConnectionFatalError;
                    connection.Dispose();

                    if (connection.ConnectionAccount != null)
                    {
                        lock (_syncRoot)
                        {
                            _connectionAccountList[connection.ConnectionAccount] = false;
                        }
                    }
                }
                catch (Exception e)   // Handle external exceptions
                {
                    ServiceLocator.Instance.GetService<ILog>().TraceException("News.Feed.AcquireMedia:: ConnectionManager.Close()", e);
                }
            }

            lock (_syncRoot)
            {
                // The map is cleared directly, without calling RemoveSubscription on each
                // connection, because those connections have just been disposed.
                _connections = new List<Connection>();
                _subscriptions.Clear();
            }

            ServiceLocator.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionRemoveAll, "ConnectionManager removed all connections to the News server and all associated subscriptions");

            // Update connection performance counter
            if (PerformanceCounters.Instance.ConnectionCount != null)
            {
                PerformanceCounters.Instance.ConnectionCount.RawValue = _connections.Count;
            }
        }

        /// <summary>
        /// Removes subscription
        /// </summary>
        /// <param name="subscriptionId">The subscription id to remove</param>
        /// <remarks>Assumes that it is called in a thread safe way</remarks>
        private void RemoveSubscriptionNoLock(string subscriptionId)
        {
            // An unknown id is ignored, so removing the same id twice is harmless.
            if (_subscriptions.ContainsKey(subscriptionId))
            {
                var connection = _subscriptions[subscriptionId];

                // The map entry goes first, so even if the connection's RemoveSubscription throws,
                // the id is no longer routed to it.
                _subscriptions.Remove(subscriptionId);
                connection.RemoveSubscription(subscriptionId);

                ServiceLocator.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: ConnectionManager.RemoveSubscriptionNoLock(), subscription with id '{0}' removed. Number of subscriptions: {1}.", subscriptionId, _subscriptions.Count);
            }
        }

        /// <summary>
        /// Disposes all connections
        /// </summary>
        public void Dispose()
        {
            // The standard dispose pattern; the real work is in Dispose(bool).
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes timer and <see cref="ConnectionManager"/>.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The timer is disposed before Close, so no further ticks are scheduled once the
            // connections start closing.
            lock (_syncRoot)
            {
                if (disposing)
                {
                    if (_createConnectionTimer != null)
                    {
                        _createConnectionTimer.Dispose();
                        // Set to null so that a second Dispose skips the timer, and Close then
                        // runs over an already empty list.
                        _createConnectionTimer = null;
                    }

                    Close();
                }
            }
        }
    }
}
