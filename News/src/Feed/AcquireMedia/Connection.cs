using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Threading;
using ANN = AcquireMedia.NewsEdge.API.News;
using News.Common;
using News.Feed.Common;
using News.Feed.Common.Exception;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// Represents a connection channel to the AcquireMedia server.
    /// </summary>
    internal class Connection : IDisposable
    {
        #region Event Declaration
        /// <summary>
        /// Fires when connection with the AcquireMedia server is terminated
        /// </summary>
        public event EventHandler<NewsErrorOccurredEventArgs> ConnectionFatalError;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs object.
        /// </summary>
        /// <param name="connectionSettings">AcquireMedia connection settings.</param>
        /// <param name="connectionFailed">Flag indicates if the last connection to the AcquireMedia server failed.</param>
        public Connection(AMConnectionSettings connectionSettings, bool connectionFailed) : this(connectionSettings, connectionFailed, null)
        {
        }

        /// <summary>
        /// Constructs object.
        /// </summary>
        /// <param name="connectionSettings">AcquireMedia connection settings.</param>
        /// <param name="connectionFailed">Flag indicates if the last connection to the AcquireMedia server failed.</param>
        /// <param name="connectionAccount">AcquireMedia server login account.</param>
        public Connection(AMConnectionSettings connectionSettings, bool connectionFailed, AMCredential connectionAccount)
        {
            if (connectionSettings == null)
            {
                throw new ArgumentNullException("connectionSettings", "Parameter 'connectionSettings' is null.");
            }

            // An account is only required for password authentication. Session authentication
            // takes its ids from the settings.
            if (connectionSettings.AuthenticationType == SessionTokenAuthType.None)
            {
                if (connectionAccount == null)
                {
                    throw new ArgumentNullException("connectionAccount", "Parameter 'connectionAccount' is null.");
                }
            }

            _connectionAccount = connectionAccount;
            _connectionSettings = connectionSettings;
            _connectionFailed = connectionFailed;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets if the connection is established.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets the maximum number of alerts.
        /// </summary>
        /// <remarks>If number of IsConnected subscriptions reaches the limitation, 
        /// no more subscriptions are allowed. </remarks>
        public virtual int MaxNumberOfAlerts { get; private set; }

        /// <summary>
        /// Gets historic subscriptions and stories limit.
        /// </summary>
        /// <remarks>If number of History searches and Story Queries reaches the limitation, no 
        /// more subscriptions are allowed.</remarks>
        public int HistoricSubscriptionAndStoryCount { get; private set; }

        /// <summary>
        /// Gets alerts count.
        /// </summary>
        public virtual int AlertsCount
        {
            // This reads the live count from the session's alert manager, so it needs a current
            // session.
            get { return _newsTrade.GetAlertMgr().TotalInUse; }
        }

        /// <summary>
        /// Gets AcquireMedia server login account.
        /// </summary>
        public AMCredential ConnectionAccount
        {
            get { return _connectionAccount; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Connects to the News database.
        /// </summary>
        public void Connect()
        {
            Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("News.Feed.AcquireMedia:: Connection.Connect()");

            string userId = string.Empty;
            string password = string.Empty;

            if(_connectionSettings.AuthenticationType == SessionTokenAuthType.None)
            {
                userId = _connectionAccount.UserName;
                password = _connectionAccount.Password;
            }
            else
            { 
                // In session mode the user name and password passed to ConnectionInfo stay empty,
                // and this string carries the credentials instead. tid is the integer value of
                // AuthenticationType.
                _sessionAuthentication = string.Format(CultureInfo.InvariantCulture, "uid={0}; sid={1}; tid={2}", _connectionSettings.UserId, _connectionSettings.SessionCookie, (int)_connectionSettings.AuthenticationType); 
                // This is the same string with the session cookie masked, for use in logs.
                _sessionAuthenticationForLog = string.Format(CultureInfo.InvariantCulture, "uid={0}; sid=***; tid={1}", _connectionSettings.UserId, (int)_connectionSettings.AuthenticationType);
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("Using session authentication, string = [{0}]", _sessionAuthenticationForLog);
            }

            ANN.ConnectionInfo connectionInfo = new ANN.ConnectionInfo(_connectionSettings.ServerAddress, _connectionSettings.PortNumber, userId,
                                                                          password, "", Utilities.CallingAssemblyProductName,
                                                                         Utilities.CallingAssemblyVersion.ToString(), _sessionAuthentication);

            LogRoutingEventListener eventListener = new LogRoutingEventListener(Singleton<ServiceLocator>.Instance.GetService<ILog>());
            // Need to log an error when a connection fails only after the last retry failed.
            _newsTrade = new ANN.NewsEdgeSession(connectionInfo, eventListener);
            // Only library events at Error level are passed to the listener.
            _newsTrade.EventLoggerConfig.LogLvl = ANN.LogLevel.Error;
            // While the previous attempt had failed, library events are logged as debug, so
            // repeated retries don't flood the log with errors. This is turned off again once the
            // link is up.
            eventListener.LogAsDebug = _connectionFailed;

            _newsTrade.ConnectionStatusChanged += Connection_ConnectionStatus;

            try
            {
                _newsTrade.Start(null);

                Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Connect(), after NewsEdgeSession.Start");

                // The wait ends either when a successful status event sets the handle or after 30
                // seconds. IsConnected is checked as well because a failure status arriving after
                // the handle was set clears it again.
                if(!_connected.WaitOne(30000, false) || !IsConnected)
                {
                    throw new ConnectionException("Failure to successfully connect within allowed timeout.", _connectionSettings.ServerAddress, userId, _sessionAuthentication);
                }

                // Set event logger routing back to level Debug
                eventListener.LogAsDebug = false;

                Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Connect(), after NewsEdgeSession connected");

                ANN.IAlertMgr alertManager = _newsTrade.GetAlertMgr();
                // A null result from CallSynchronously is treated as a failure here, so the
                // connect is aborted.
                ANN.AlertMgrRetrievalCompletedEventArgs ar = Utilities.CallSynchronously<ANN.AlertMgrRetrievalCompletedEventArgs>(handler => alertManager.RetrieveAsync(null, handler));
                if (ar == null)
                {
                    throw new ConnectionException("AlertManager Retrieve() method failed.");
                }

                // If error
                if (ar.Error != null)
                {
                    throw new ConnectionException("AlertManager Retrieve() method failed.", ar.Error);
                }

                // Delete all alerts the AM retrieved.
                using (List<ANN.IAlert>.Enumerator enumerator = ar.Alerts.GetEnumerator())
                {
                    // Every alert still held on the server is deleted, so AlertsCount starts from
                    // this session's own alerts. A delete that returns no result (logged as a
                    // timeout) is skipped. A delete that reports an error aborts the whole
                    // connect.
                    while (enumerator.MoveNext())
                    {
                        ANN.IAlert alertInfo = enumerator.Current;

                        Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Connect(), deleting old persisted alert. Alert UID = {0}", alertInfo.UID);

                        ANN.DeleteCompletedEventArgs ar2 = Utilities.CallSynchronously<ANN.DeleteCompletedEventArgs>(eventhandler => alertInfo.DeleteAsync(null, eventhandler));
                        if (ar2 == null)
                        {
                            Singleton<ServiceLocator>.Instance.GetService<ILog>().Warn(NewsLogEventId.NewsFeedTimeoutRemovingAlert, "News.Feed.AcquireMedia:: Connection.Connect(), Timeout deleting profile '{0}'", alertInfo.UID);
                            continue;
                        }
                        if (ar2.Error != null)
                        {
                            // something is definitely wrong on the AM box if we cannot delete at this stage.
                            throw new ConnectionException("Failed to connect, after failure to delete alert '{0}'", ar2.Error, alertInfo.UID);
                        }
                    }
                }

                // Number of REAL alerts that can be in use at any one time
                MaxNumberOfAlerts = ar.TotalAllowed;
            }
            catch(Exception ex)
            {
                // Any failure, including the timeout above, goes through Close. Close stops and
                // drops the session even when IsConnected is false, so a failed Connect leaves no
                // live session behind.
                Singleton<ServiceLocator>.Instance.GetService<ILog>().DebugException("News.Feed.AcquireMedia:: Connection.Connect(), error occured connecting - closing connection before throwing exception.", ex);
                Close();
                throw; // We want to preserve stack trace
            }
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Close()
        {
            // Subscriptions are only disposed when the connection was up. Clearing IsConnected
            // first means a second call skips this block.
            if(IsConnected)
            {
                // make sure the code below is called once only.
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("News.Feed.AcquireMedia:: Connection.Close()");
                IsConnected = false;

                // Need to copy subscription collections before we close them 
                // as those collections will try to remove the complete subscription from the connection, 
                // which will cause the thread to hang as it is already in a loop processing the collection!
                Dictionary<string, Subscription> subscriptionsCopy;
                lock (_subscriptions)
                {
                    // The lock is held only while copying, so each Dispose runs without holding
                    // it.
                    subscriptionsCopy = new Dictionary<string, Subscription>(_subscriptions);
                }

                if (subscriptionsCopy.Count > 0) 
                {
                    foreach (KeyValuePair<string, Subscription> subscription in subscriptionsCopy)
                    {
                        Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Close(), disposing a search object, subscriptionId = {0}.", subscription.Key);
                        subscription.Value.Dispose();
                    }

                    lock (_subscriptions)
                    {
                        _subscriptions.Clear();
                    }
                    // The counter is only reset when there were subscriptions to clear.
                    HistoricSubscriptionAndStoryCount = 0;
                }
            }

            if(_connected != null)
            {
                // The handle is reset so that CheckThatConnectionIsReady and a later Connect wait
                // for a fresh success status.
                _connected.Reset();
            }

            if(_newsTrade != null)
            {
                Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Close(), disposing _newsTrade object.");
                // The handler is detached before Stop, so status changes from the stopped session
                // no longer reach this object.
                _newsTrade.ConnectionStatusChanged -= Connection_ConnectionStatus;
                _newsTrade.Stop();
                _newsTrade = null;
            }
        }

        /// <summary>
        /// Determines if it is possible to create a subscription of the requested type with this connection.
        /// </summary>
        /// <param name="newsSubscriptionType">Type of the requested subscription</param>
        /// <returns>Returns true if it is possible to create a subscription of the requested type with this connection, otherwise false.</returns>
        public bool CanCreateSubscription(NewsSubscriptionType newsSubscriptionType)
        {
            bool retValue = false;

            if(IsConnected)
            {
                // All objects on one connection share one cap. For example, with
                // MaxNumberOfObjectsPerConnection = 10, four historic or story subscriptions and
                // five alerts give 9 < 10, so one more is allowed. AlertsCount is read live from
                // the session each time.
                retValue = HistoricSubscriptionAndStoryCount + AlertsCount < _connectionSettings.MaxNumberOfObjectsPerConnection;
                if(retValue && NewsSubscriptionType.Streaming == newsSubscriptionType)
                {
                    // Alert subscriptions must also stay below the server's alert limit, taken
                    // from TotalAllowed during Connect.
                    retValue = AlertsCount < MaxNumberOfAlerts;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Creates an instance of FetchNewsStory
        /// </summary>
        /// <param name="subscriptionInfo">Metadata about subscription.</param>
        /// <returns>An instance of FetchNewsStory</returns>
        public FetchNewsStory CreateFetchNewsStory(SubscriptionInfo subscriptionInfo)
        {
            CheckThatConnectionIsReady();
            FetchNewsStory retValue = new FetchNewsStory(_newsTrade, subscriptionInfo);
            AddSubscriptionToCollections(subscriptionInfo.SubscriptionId, retValue);
            return retValue;
        }

        /// <summary>
        /// Creates intant of HistoricSearch.
        /// </summary>
        /// <param name="subscriptionInfo">Metadata about subscription.</param>
        /// <param name="newsSubscriptionQuery">Object that describes subscription conditions as defined by subscriber</param>
        /// <returns>An instance of HistoricSearch.</returns>
        public HistoricSearch CreateHistoricSearch(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            CheckThatConnectionIsReady();
            HistoricSearch retValue = new HistoricSearch(_newsTrade, subscriptionInfo, newsSubscriptionQuery, _connectionSettings);
            AddSubscriptionToCollections(subscriptionInfo.SubscriptionId, retValue);
            return retValue;
        }

        /// <summary>
        /// Creates an instance of StreamingNews.
        /// </summary>
        /// <param name="subscriptionInfo">Metadata about subscription.</param>
        /// <param name="filter">A filter that specifies results that this news source should receive.</param>
        /// <returns>An instance of StreamingNews.</returns>
        public StreamingNews CreateStreamingNews(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery filter)
        {
            CheckThatConnectionIsReady();
            StreamingNews retValue = new StreamingNews(_newsTrade, subscriptionInfo, filter, _connectionSettings);
            AddSubscriptionToCollections(subscriptionInfo.SubscriptionId, retValue);
            return retValue;
        }

        /// <summary>
        /// Removes subscription with specified subscriptionId
        /// </summary>
        /// <param name="subscriptionId">Subscription unique identifier.</param>
        public void RemoveSubscription(string subscriptionId)
        {
            Subscription subscription = null;
            lock (_subscriptions)
            {
                if(!_subscriptions.TryGetValue(subscriptionId, out subscription))
                {
                    subscription = null;
                }
            }
            if(subscription != null)
            {
                // The subscription leaves the collection before it is disposed, and Dispose runs
                // outside the lock. An unknown id is ignored.
                RemoveSubscriptionFromCollections(subscription);
                subscription.Dispose();
            }
        }

        /// <summary>
        /// Gets the specified subscription.
        /// </summary>
        /// <param name="subscriptionId">Subscription unique identifier.</param>
        /// <returns>Subscription if found subscription with specified SubscriptionId, otherwise null</returns>
        public Subscription GetSubscription(string subscriptionId)
        {
            Subscription retValue = null;            
            lock(_subscriptions)
            {
                if(_subscriptions.ContainsKey(subscriptionId))
                {
                    retValue = _subscriptions[subscriptionId];
                }
            }

            return retValue;
        }

        #endregion

        #region Private Methods

        private void Connection_ConnectionStatus(object sender, ANN.ConnectionStatusChangedEventArgs statusInfo)
        {
            // A null Error means the session is connected. Any error means the link is down.
            if(statusInfo.Error == null)
            {
                // Connection success scenario:

                _connectionFailed = false;

                // Print out list of Wires available to us
                StringBuilder sb = new StringBuilder();
                foreach(ANN.IWireInfo wire in statusInfo.ServerInfo.AllWires)
                {
                    sb.AppendFormat(
                        CultureInfo.InvariantCulture, "Children: {0}, Code: {1}, Description: {2}, Display Code: {3}, Entitled: {4}, Ext Display Code: {5}, IsSubWire: {6}, Provider Name: {7}, Provider Svc: {8}, Service Name: {9}\n",
                        wire.Children.Count,
                        wire.Code,
                        wire.Description,
                        wire.DisplayCode,
                        wire.Entitled,
                        wire.ExtDisplayCode,
                        wire.IsSubWire,
                        wire.ProviderName,
                        wire.ProviderSvc,
                        wire.ServiceName);
                }

                Singleton<ServiceLocator>.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedProviderConnectionEstablished, "News.Feed.AcquireMedia:: Connection.OnConnectionStatus() - Connection to News server established. ServerAddress: {0}, PortNumber: {1}, UserName: {2}, UserId: {3}, SessionCookie: {4}, AuthType: {5}, TimeZone: {6}, FilterMaxLength: {7}, HistoricalDepth: {8}",
                   _connectionSettings.ServerAddress,
                   _connectionSettings.PortNumber,
                   _connectionAccount == null ? "" : _connectionAccount.UserName,
                   _connectionSettings.UserId,
                   "***",
                   _connectionSettings.AuthenticationType,
                   statusInfo.ServerInfo.ServerTimeZoneName,
                   statusInfo.ServerInfo.FilterMaxLength,
                   statusInfo.ServerInfo.HistoricalDepth); 

                Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("News.Feed.AcquireMedia:: Connection.OnConnectionStatus() - All available wires for this server: \n{0}", sb.ToString());

                // IsConnected is set before the handle, so a thread woken in Connect sees it as
                // true.
                IsConnected = true;
                if(_connected != null)
                {
                    _connected.Set();
                }

                // Reset search and fetch indicator.
                // reset our search currently we have no way to identify the search lost its connection.
                // the search handle becomes redundant.
                List<Subscription> subscriptionsCopy;
                lock (_subscriptions)
                {
                    // The same snapshot pattern as in Close. NotifyReconnected runs without the
                    // lock, on every successful status and not only on the first one.
                    subscriptionsCopy = new List<Subscription>(_subscriptions.Values);
                }

                foreach (Subscription subscription in subscriptionsCopy)
                {
                    subscription.NotifyReconnected();
                }
            }
            else // Alerts stopped scenario (we've disconnected from the AM server):
            {
                IsConnected = false;

                // Handle specific error type: StoppedException, which indicates a fatal connection error occurred
                ANN.StoppedException sx = statusInfo.Error as ANN.StoppedException;
                // Only StoppedException raises ConnectionFatalError. Other errors just clear
                // IsConnected and are logged.
                if(sx != null)
                {
                    OnConnectionFatalError(sx);
                }

                // Only log error if connection failed for the first time or after a success connection.
                if (!_connectionFailed)
                {
                    // Only the first failure after a success is logged as an error. Later failures
                    // go to debug until a success status clears _connectionFailed.
                    _connectionFailed = true;
                    Singleton<ServiceLocator>.Instance.GetService<ILog>().Error(NewsLogEventId.NewsFeedProviderConnectionError, "News.Feed.AcquireMedia:: Connection.OnConnectionStatus() - Cannot connect to News server. Error type = {0}, Error message = '{1}', serverAddress = {2}, portNumber = {3}, userName = {4}, authentication = {5}",
                        statusInfo.Error.GetType().ToString(), statusInfo.Error.Message, _connectionSettings.ServerAddress, _connectionSettings.PortNumber, _connectionAccount == null ? "" : _connectionAccount.UserName, _sessionAuthenticationForLog);
                }
                else 
                {
                    Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("News.Feed.AcquireMedia:: Connection.OnConnectionStatus() - Cannot connect to News server. Error type = {0}, Error message = '{1}', serverAddress = {2}, portNumber = {3}, userName = {4}, authentication = {5}",
                        statusInfo.Error.GetType().ToString(), statusInfo.Error.Message, _connectionSettings.ServerAddress, _connectionSettings.PortNumber, _connectionAccount == null ? "" : _connectionAccount.UserName, _sessionAuthenticationForLog);
                }
            }
        }

        private void OnConnectionFatalError(ANN.StoppedException ex)
        {
            // The delegate is copied to a local, so an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            EventHandler<NewsErrorOccurredEventArgs> handler = ConnectionFatalError;

            if (handler != null)
            {
                ReadOnlyCollection<string> subscriptions;
                lock (_subscriptions)
                {
                    // The ids are snapshotted under the lock. Raising the event does not remove
                    // any subscription itself.
                    subscriptions = new ReadOnlyCollection<string>(new List<string>(_subscriptions.Keys));
                }

                NewsErrorOccurredEventArgs args = new NewsErrorOccurredEventArgs(subscriptions, NewsErrorType.SystemError,
                    String.Format(CultureInfo.InvariantCulture, "Connection to the News server is lost and cannot be repaired. All subscriptions will be removed."+
                        "Original error message: {0}", ex != null ? ex.Message : "No message"));
                handler(this, args);
            }
            
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Close runs first and the wait handle is released afterwards. After this,
                // _connected is null.
                Close();

                if (_connected != null)
                {
                    Singleton<ServiceLocator>.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: Connection.Dispose(), disposing _connected ManualResetEvent.");
                    _connected.Close();
                    _connected = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Blocks the caller for up to 30 seconds until a success status has set the handle,
        /// otherwise it throws. It checks only the handle, not IsConnected.
        /// </summary>
        private void CheckThatConnectionIsReady()
        {
            if(!_connected.WaitOne(30000, false))
            {
                throw new ConnectionException("Connection is not established.", _connectionSettings.ServerAddress, _connectionAccount == null ? "" : _connectionAccount.UserName, _sessionAuthentication);
            }
        }

        private void AddSubscriptionToCollections(string subscriptionId, Subscription subscription)
        {
            lock (_subscriptions)
            {
                // A duplicate SubscriptionId makes Dictionary.Add throw ArgumentException. The
                // counter below is then left unchanged.
                _subscriptions.Add(subscriptionId, subscription);
            }

            // Only FetchNewsStory and HistoricSearch count towards
            // HistoricSubscriptionAndStoryCount. Other subscription types are not counted here.
            if( subscription is FetchNewsStory || subscription is HistoricSearch)
            {
                HistoricSubscriptionAndStoryCount += 1;
            }
        }

        private void RemoveSubscriptionFromCollections(Subscription subscription)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(subscription.SubscriptionId);
            }
            
            if (subscription is FetchNewsStory || subscription is HistoricSearch)
            {
                HistoricSubscriptionAndStoryCount -= 1;
            }
        }

        #endregion

        #region Private Members
        private ANN.NewsEdgeSession _newsTrade;
        private readonly AMConnectionSettings _connectionSettings;

        // Connection 
        private readonly AMCredential _connectionAccount;
        /// <summary>
        /// The handle is set by a successful status event and reset by Close. Connect and
        /// CheckThatConnectionIsReady wait on it.
        /// </summary>
        private ManualResetEvent _connected = new ManualResetEvent(false);
        private string _sessionAuthentication = "";
        private string _sessionAuthenticationForLog = "";

        /// <summary>
        /// Subscriptions are keyed by SubscriptionId. Every access takes a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();

        // Flag indicates last connection failed.
        private bool _connectionFailed;

        #endregion
    }
}
