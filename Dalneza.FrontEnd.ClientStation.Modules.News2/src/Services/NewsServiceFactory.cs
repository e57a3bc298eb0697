/*
 * Registers the news services with the client station, builds the news server connection from app
 * settings and the shell's session, and keeps that connection current as the session changes.
 * DoCreateService builds the news manager. DoInitializeService loads the resources loader, and for
 * the manager it fills the shared connection info and hands the manager a delegate that creates an
 * AsyncNewsFeed. The feed puts each subscription operation on the thread pool, runs queued
 * operations in enqueue order under one drain lock, and connects on first use. A login
 * notification or a connection error from the feed rereads the session cookie, on the main
 * window's thread when needed, and queues a reconnect if the cookie changed. NewsLoggingFacade
 * forwards the news library's log calls to the client station logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.News2Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using News.Common;
using News.Feed.Common;
using News.Feed.AcquireMedia;
using News.Feed.Common.Exception;
using News.Manager;

namespace Dalneza.FrontEnd.ClientStation.Services
{
    /// <summary>
    /// This class is a factory that registers itself as a news service
    /// </summary>
    [global::Dalneza.FrontEnd.ClientStation.ClientStationService]
    public class NewsServiceFactory : ClientStationServiceBase
    {
        /// <summary>
        /// Headline cache limit passed to the NewsManager constructor in DoCreateService.
        /// </summary>
        private const int HeadlineCacheSizeLimit = 500;
        /// <summary>
        /// Logger name for the log facade that DoCreateService gives the news manager.
        /// </summary>
        private const string LoggerBaseName = "CS2.Comm.News";
        private static readonly object _lock = new object();
        
        /// <summary>
        /// This single instance is handed to every AsyncNewsFeed the delegate creates, so cookie
        /// updates written here, and the cookie cleared by a failed reconnect in the feed, are seen
        /// on both sides.
        /// </summary>
        private readonly AMConnectionInfo _connectionInfo = new AMConnectionInfo();
        private IShell _shell;
        private INewsManager _newsManager;
        /// <summary>
        /// Assigned only when the news manager runs the feed-creator delegate; until then it is
        /// null and CheckAndUpdateSessionId stores a new cookie without reconnecting.
        /// </summary>
        private AsyncNewsFeed _asyncNewsFeed;
        /// <summary>
        /// Read from the resources loader during initialization and passed to each feed the
        /// delegate creates.
        /// </summary>
        private string _sourcesXml;

        /// <summary>
        /// Register the news resources loader, the news manager and the read news service
        /// </summary>
        /// <param name="services">service container</param>
        public override void RegisterServices(IClientStationServices services)
        {
            // The loader is registered as a ready instance; the manager is registered by type
            // only, and DoCreateService has a branch that builds it.
            AddService(services, typeof (INewsResourcesLoader), new NewsResourcesLoader());
            AddService(services, typeof (INewsManager));
            AddService(services, typeof (Dalneza.FrontEnd.ClientStation.Services.IReadNewsService), new Dalneza.FrontEnd.ClientStation.Services.ReadNewsService());
        }

        /// <summary>
        /// Called once per registered service; the two as-casts pick the work, so a loader is
        /// loaded and a manager is configured, while _shell is stored in either case.
        /// </summary>
        protected override void DoInitializeService(IShell shell, object service)
        { 
            NewsResourcesLoader loader = service as NewsResourcesLoader;
            
            if (loader != null)
            {
                // Data comes from the executable's folder; the temp folder is a "news" subfolder
                // of the application temp folder.
                loader.Load(Path.GetDirectoryName(Application.ExecutablePath), Path.Combine(shell.GetApplicationTempFolder(), "news"));
            }

            _shell = shell;

            _newsManager = service as INewsManager;

            if (_newsManager != null)
            {
                _connectionInfo.SessionCookie = shell.SessionInfo.GetSessionCookie();
                _connectionInfo.UserId = shell.SessionInfo.UserId.ToString();

                // A non-empty NewsServerAddress app setting takes precedence over the URL from the
                // shell connection.
                string serverUrl = ConfigurationManager.AppSettings["NewsServerAddress"];

                if(string.IsNullOrEmpty(serverUrl))
                {
                    serverUrl = shell.Connection.NewsServerUrl;
                }

                // The address is read as host:port with an optional third mode segment; for
                // "host:8443:TEST" this sets ServerAddress "host", Port "8443" and Test
                // authentication, while a value with no colon leaves address and port as they
                // were.
                var splitServerUrl = serverUrl.Split(':');
                if (splitServerUrl.Length >= 2)
                {
                    _connectionInfo.ServerAddress = splitServerUrl[0] ?? "";
                    _connectionInfo.Port = splitServerUrl[1] ?? "443";
                }
                // The mode segment is compared case-insensitively, so "test" and "none" match as
                // well.
                if(splitServerUrl.Length >= 3 && (splitServerUrl[2] ?? "").ToUpperInvariant() == "TEST")
                {
                    _connectionInfo.AuthenticationType = SessionTokenAuthType.Test;
                }
                else if(splitServerUrl.Length >= 3 && (splitServerUrl[2] ?? "").ToUpperInvariant() == "NONE")
                {
                    _connectionInfo.AuthenticationType = SessionTokenAuthType.NoAuth;
                }
                else
                {
                    // With no recognized mode segment, the object-token type is chosen by whether
                    // the shell connection reports a Linux server.
                    _connectionInfo.AuthenticationType = shell.Connection.ServerType == ServerType.Linux
                                                        ? SessionTokenAuthType.LantetixObjectToken
                                                        : SessionTokenAuthType.BanzaiObjectToken;
                }

                // Credentials come only from app settings, not from the shell session.
                var credential = new AMCredential()
                {
                    UserName = ConfigurationManager.AppSettings["NewsServerUserName"],
                    Password = ConfigurationManager.AppSettings["NewsServerPassword"]
                };

                // Reset first so the list stays null unless the user name is non-empty and a
                // password setting exists; an empty password string still counts as present.
                _connectionInfo.Credentials = null;
                if (!string.IsNullOrEmpty(credential.UserName) && credential.Password != null)
                {
                    _connectionInfo.Credentials = new List<AMCredential> { credential };
                }

                // The resources loader must already be resolvable from the shell's services here,
                // since its SourcesXml is read straight from the service.
                _sourcesXml = ((IServiceProviderExt)_shell.Services).GetService<INewsResourcesLoader>().SourcesXml;

                // Only whether a cookie is set is logged, never its value.
                ClientStation.Log.DebugFormat(
                        "Creating NewsManager - authType: {0}, userId: {1}, sessionCookie: {2}",
                        _connectionInfo.AuthenticationType,
                        _connectionInfo.UserId,
                        string.IsNullOrEmpty(_connectionInfo.SessionCookie) ? "<none>" : "<set>");

                // The delegate runs each time the manager asks for a feed; each run overwrites
                // _asyncNewsFeed, so later reconnects reach only the most recently created feed.
                _newsManager.Initialize(new NewsFeedCreator((callback, log) =>
                {
                    _asyncNewsFeed = new AsyncNewsFeed(log, callback, _connectionInfo, _sourcesXml);
                    _asyncNewsFeed.ConnectionErrorOccurred += _asyncNewsFeed_ConnectionErrorOccurred;

                    return _asyncNewsFeed;
                }));

                if (_shell != null)
                {
                    // Subscribed only on the manager branch; Dispose removes it.
                    _shell.Notification += Shell_Notification;
                }
            }
        }

        private void Shell_Notification(object sender, Dalneza.FrontEnd.ClientStation.NotifyEventArgs e)
        {
             // when the session has changed, check if we need to reconnect to services that use session information. 
            if(e.EventType == ClientStationEvent.Login)
            {
                CheckAndUpdateSessionId();
            }
        }

        /// <summary>
        /// This method is called by the ServiceContainer to construct a NewsManager or NewsResourcesLoader
        /// </summary>
        /// <param name="container">container in which the service exists</param>
        /// <param name="serviceType">type of service to be created</param>
        /// <returns>newly constructed service object of the desired type</returns>
        protected override object DoCreateService(IServiceContainer container, Type serviceType)
        {
            // The loader branch matches the concrete NewsResourcesLoader type, not
            // INewsResourcesLoader; any other type returns null.
            if (serviceType == typeof(INewsManager))
            {
                News.Common.ILog logger = new NewsLoggingFacade(ClientStation.LogManager.GetLogger(LoggerBaseName));
                // The logger wraps the client station logger named by LoggerBaseName.
                INewsManager newsManager = new NewsManager(logger, 60, HeadlineCacheSizeLimit);
                return newsManager;
            }
            if (serviceType == typeof(NewsResourcesLoader))
            {
                return new NewsResourcesLoader();
            }

            return null;
        }

        private void _asyncNewsFeed_ConnectionErrorOccurred(object sender, EventArgs e)
        {
            // Don't do this synchronously or the _actionQueueDrainLock will deadlock!!
            ThreadPool.QueueUserWorkItem(a =>
            {
                // Runs on a pool thread, so the blocking Invoke onto the main window and the
                // reconnect request happen outside the feed's drain lock.
                CheckAndUpdateSessionId();
            });
        }

        /// <summary>
        /// Reconnects only when a non-empty cookie differs by ordinal comparison from the stored
        /// one. If the stored cookie is "A" and the shell still reports "A", nothing happens. After
        /// a failed reconnect clears the stored cookie to null, any non-empty cookie triggers a new
        /// attempt.
        /// </summary>
        private void CheckAndUpdateSessionId()
        {
            string sessionCookie = null;

            // Only get the session cookie if the main window is initialized
            // This is also important in the case where we called the method to update the session id from the login event - that event comes from the main window!
            if (_shell != null && _shell.MainWindow != null)
            {
                // Invoke blocks until the main window's thread has run the delegate, so
                // sessionCookie is set before the comparison below.
                if (_shell.MainWindow.InvokeRequired)
                {
                    _shell.MainWindow.Invoke(new MethodInvoker(() =>
                    {
                        sessionCookie = GetSessionCookie();
                    }));
                }
                else
                {
                    sessionCookie = GetSessionCookie();
                }
            }

            // Only reconnect if the ids have changed
            if (!string.IsNullOrEmpty(sessionCookie)
                && 0 != string.CompareOrdinal(_connectionInfo.SessionCookie, sessionCookie))
            {
                // Stored even when no feed exists yet, so the first connect uses this cookie.
                _connectionInfo.SessionCookie = sessionCookie;

                if (_asyncNewsFeed != null)
                {
                    _asyncNewsFeed.Reconnect(_connectionInfo);
                }
            }
        }

        /// <summary>
        /// Returns null unless the shell, its session info and a standard login are all present;
        /// null leads CheckAndUpdateSessionId to skip the reconnect.
        /// </summary>
        private string GetSessionCookie()
        {
            string sessionCookie = null;
            if (_shell != null
                && _shell.SessionInfo != null
                && _shell.Connection != null
                && _shell.Connection.IsLoggedInStandard)
            {
                sessionCookie = _shell.SessionInfo.GetSessionCookie();
            }
            return sessionCookie;
        }

        /// <summary>
        /// Clearing _shell makes any later CheckAndUpdateSessionId skip the cookie read and so
        /// never reconnect.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _shell != null)
            {
                _shell.Notification -= Shell_Notification;
                _shell = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Adapts the news library's log interface to the client station logger: Trace calls go to
    /// Debug, and each NewsLogEventId is dropped, so only the message, arguments and exception are
    /// forwarded.
    /// </summary>
    public class NewsLoggingFacade : News.Common.ILog
    {
        private readonly Dalneza.FrontEnd.ClientStation.ILog _wrappedLogger;

        /// <summary>
        /// Create a CS Logging Adapter for the specified Log Facility.
        /// </summary>
        public NewsLoggingFacade(Dalneza.FrontEnd.ClientStation.ILog wrappedLogger)
        {
            _wrappedLogger = wrappedLogger;
        }

        private static string Format(string message, params object[] args)
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args);
        }

        public void Trace(string message, params object[] args)
        {
            _wrappedLogger.DebugFormat(message, args);
        }
        public void Trace(string message)
        {
            _wrappedLogger.Debug(message);
        }
        public void TraceException(string message, Exception exception)
        {
            _wrappedLogger.Debug(message, exception);
        }
        public void Debug(string message, params object[] args)
        {
            _wrappedLogger.DebugFormat(message, args);
        }
        public void Debug(string message)
        {
            _wrappedLogger.Debug(message);
        }
        public void DebugException(string message, Exception exception)
        {
            _wrappedLogger.Debug(message, exception);
        }

        public void Info(NewsLogEventId eventId, string message, params object[] args)
        {
            _wrappedLogger.InfoFormat(message, args);
        }
        public void Info(NewsLogEventId eventId, string message)
        {
            _wrappedLogger.Info(message);
        }
        public void InfoException(NewsLogEventId eventId, string message, Exception exception)
        {
            _wrappedLogger.Info(message, exception);
        }
        public void Warn(NewsLogEventId eventId, string message, params object[] args)
        {
            _wrappedLogger.WarnFormat(message, args);
        }
        public void Warn(NewsLogEventId eventId, string message)
        {
            _wrappedLogger.Warn(message);
        }
        public void WarnException(NewsLogEventId eventId, string message, Exception exception)
        {
            _wrappedLogger.Warn(message, exception);
        }
        public void Error(NewsLogEventId eventId, string message, params object[] args)
        {
            _wrappedLogger.ErrorFormat(message, args);
        }
        public void Error(NewsLogEventId eventId, string message)
        {
            _wrappedLogger.Error(message);
        }
        public void ErrorException(NewsLogEventId eventId, string message, Exception exception)
        {
            _wrappedLogger.Error(message, exception);
        }
    }

    /// <summary>
    /// Wraps the feed so that subscription operations are queued and run in order on pool threads,
    /// off the caller's thread. Filter tree and XSLT loading pass straight through and run
    /// synchronously on the caller's thread.
    /// </summary>
    class AsyncNewsFeed : INewsFeed
    {
        /// <summary>
        /// Serializes the first connect in EnsureFeedConnected.
        /// </summary>
        private readonly object _feedConnectLock = new object();

        /// <summary>
        /// Held during a reconnect; a reconnect that cannot take it at once returns without
        /// reconnecting.
        /// </summary>
        private readonly object _reconnectSyncObject = new object();

        private readonly AcquireMediaNewsFeed _wrappedFeed;
        private readonly INewsFeedCallback _callback;
        /// <summary>
        /// Set once just before the first Connect and never reset, so Connect is attempted at most
        /// once per instance, even if it throws.
        /// </summary>
        private bool _isConnectStarted;
        /// <summary>
        /// Set by Dispose and checked by queued operations, which then return without touching the
        /// feed.
        /// </summary>
        private bool _isDisposed;
        private AMConnectionInfo _connectionInfo;
        private readonly News.Common.ILog _logger;
        public event EventHandler<EventArgs> ConnectionErrorOccurred;

        /// <summary>
        /// Pending operations, guarded by locking the queue object itself.
        /// </summary>
        private readonly Queue<MethodInvoker> _actionQueue = new Queue<MethodInvoker>();
        /// <summary>
        /// Held by the pool thread that is draining, so only one thread runs operations at a time
        /// and they run in enqueue order.
        /// </summary>
        private readonly object _actionQueueDrainLock = new object();

        public AsyncNewsFeed(News.Common.ILog logger,
            INewsFeedCallback callback,
            AMConnectionInfo connectionInfo,
            string sourcesXml)
        {
            // The sources XML is set on the resources only when it is not null.
            var resources = new AcquireMediaResources();

            if(sourcesXml != null)
            {
                resources[AcquireMediaResourceType.Sources] = sourcesXml;
            }

            _wrappedFeed = new AcquireMediaNewsFeed(logger, callback, resources);
            _callback = callback;

            _connectionInfo = connectionInfo;

            _logger = logger;
        }

        public Dictionary<FilterTreeType, NodeData> LoadFilterTrees()
        {
            return _wrappedFeed.LoadFilterTrees();
        }

        [Obsolete]
        public void GetStory(SubscriptionInfo subscriptionInfo, string storyId)
        {
            AsyncCallFeed(subscriptionInfo, "GetStory", feed =>
            {
                feed.GetStory(subscriptionInfo, storyId);
            });
        }

        public void GetXmlStory(SubscriptionInfo subscriptionInfo, string storyId)
        {
            AsyncCallFeed(subscriptionInfo, "GetXmlStory", feed =>
            {
                feed.GetXmlStory(subscriptionInfo, storyId);
            });
        }

        public void RemoveSubscription(SubscriptionInfo subscriptionInfo)
        {
            AsyncCallFeed(subscriptionInfo, "RemoveSubscription", feed =>
            {
                feed.RemoveSubscription(subscriptionInfo);
            });
        }

        public void SearchGetFirstPage(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            AsyncCallFeed(subscriptionInfo, "SearchGetFirstPage", feed =>
            {
                feed.SearchGetFirstPage(subscriptionInfo, newsSubscriptionQuery);
            });
        }

        public void SearchGetNextPage(SubscriptionInfo subscriptionInfo)
        {
            AsyncCallFeed(subscriptionInfo, "SearchGetNextPage", feed =>
            {
                feed.SearchGetNextPage(subscriptionInfo);
            });
        }

        public void StartStreamingNews(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            AsyncCallFeed(subscriptionInfo, "StartStreamingNews", feed =>
            {
                feed.StartStreamingNews(subscriptionInfo, newsSubscriptionQuery);
            });
        }

        public void StopStreamingNews(SubscriptionInfo subscriptionInfo)
        {
            AsyncCallFeed(subscriptionInfo, "StopStreamingNews", feed =>
            {
                feed.StopStreamingNews(subscriptionInfo);
            });
        }

        public string LoadNewsStoryXSLT()
        {
            return _wrappedFeed.LoadNewsStoryXSLT();
        }

        public System.Xml.Xsl.XslCompiledTransform LoadNewsStoryXSLTCompiled()
        {
            return _wrappedFeed.LoadNewsStoryXSLTCompiled();
        }

        /// <summary>
        /// The flag is set before the wrapped feed is disposed, so queued operations that have not
        /// started yet return early; an operation that is already running is not stopped.
        /// </summary>
        public void Dispose()
        {
            _isDisposed = true;
            _wrappedFeed.Dispose();
        }

        private delegate void FeedCall(INewsFeed newsFeed);

        /// <summary>
        /// Wraps the call in an invoker that connects if needed and then runs it. A FilterException
        /// is reported to the callback as a QueryError and is not logged. Any other exception is
        /// logged, reported as a SystemError, and a ConnectionException also raises
        /// ConnectionErrorOccurred. Both reports name the subscription's id.
        /// </summary>
        private void AsyncCallFeed(SubscriptionInfo subscriptionInfo, string operationName, FeedCall call)
        {
            MethodInvoker invoker = () =>
            {
                if (_isDisposed || _wrappedFeed == null)
                {
                    return;
                }

                try
                {
                    EnsureFeedConnected();

                    call(_wrappedFeed);
                }
                catch (FilterException fex)
                {
                    _callback.ErrorOccurred(
                        new System.Collections.ObjectModel.ReadOnlyCollection<string>(new[] { subscriptionInfo.SubscriptionId }),
                        NewsErrorType.QueryError,
                        "Query error calling " + operationName + ": " + fex);
                }
                catch (Exception ex)
                {
                    // An exception that arrives after Dispose is dropped without logging or
                    // reporting it.
                    if (_isDisposed || _wrappedFeed == null)
                    {
                        return;
                    }

                    _logger.ErrorException(NewsLogEventId.Default, String.Format("News2: Error calling operation '{0}'.", operationName), ex);
                    _callback.ErrorOccurred(new System.Collections.ObjectModel.ReadOnlyCollection<string>(new[] { subscriptionInfo.SubscriptionId }),
                        NewsErrorType.SystemError,
                        "Exception calling " + operationName + ": " + ex);

                    if (ex is News.Feed.Common.Exception.ConnectionException)
                    {
                        OnConnectionErrorOccurred();
                    }
                }
            };

            // The queue lock is held only long enough to enqueue, so callers never wait for feed
            // work.
            lock (_actionQueue)
            {
                _actionQueue.Enqueue(invoker);
            }

            // The method invocations can be async to allow the CS to stay responsive, but they need to order the operations
            // in the feed.  This will prevent operations from being called out of order.
            ThreadPool.QueueUserWorkItem(callBackArg =>
            {
                // Each pool item drains everything pending, so another item may find the queue
                // empty. If A, B and C are queued quickly, the first item to take the drain lock
                // may run all three in order and the others run nothing. If it drains after only
                // A, a later item runs B and C. Either way the order holds.
                lock (_actionQueueDrainLock)
                {
                    // Invokers are copied out so the queue lock is released while they run,
                    // letting new calls enqueue during long feed operations.
                    Queue<MethodInvoker> invokers = new Queue<MethodInvoker>();
                    lock (_actionQueue)
                    {
                        while (_actionQueue.Count > 0)
                        {
                            invokers.Enqueue(_actionQueue.Dequeue());
                        }
                    }

                    while (invokers.Count > 0)
                    {
                        MethodInvoker toInvoke = invokers.Dequeue();
                        toInvoke();
                    }
                }
            });
        }

        /// <summary>
        /// A double check: the unlocked test skips the lock once connecting has begun, and the
        /// locked test stops two threads from both calling Connect.
        /// </summary>
        private void EnsureFeedConnected()
        {
            if(!_isConnectStarted && !_isDisposed)
            {
                // Do not lock on isConnectingStarted because that could cause deadlocks
                // with this lock and another lock that we send into callbacks (never
                // get into a situation where we're trying to get _feedConnectLock from
                // a wrappedFeed call.
                lock(_feedConnectLock)
                {
				    if(!_isConnectStarted && !_isDisposed)
				    {
						// Set before Connect, so if Connect throws, later operations do not retry
						// it; the exception reaches the invoker's catch in AsyncCallFeed.
						_isConnectStarted = true;
						AMConnectionSettings connectionSettings = CreateConnectionSettings();
						_wrappedFeed.Connect(connectionSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored until the first connect has begun. Otherwise it is queued like any other
        /// operation, so it runs after the work already queued.
        /// </summary>
        public void Reconnect(AMConnectionInfo connectionInfo)
        {
            if(_isConnectStarted && !_isDisposed)
            {
                AsyncCallFeed(null, "Reconnect", feed =>
                {
                    if(_isConnectStarted && !_isDisposed)
                    {
                        try
                        {
                            if (!Monitor.TryEnter(_reconnectSyncObject))
                            {
                                return;
                            }

                            // From the factory this is the same shared instance, so the assignment
                            // usually leaves the reference unchanged while picking up the newer
                            // cookie.
                            _connectionInfo = connectionInfo;

                            if (!_isDisposed)
                            {
                                AMConnectionSettings connectionSettings = CreateConnectionSettings();
                                _wrappedFeed.Reconnect(connectionSettings);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Clearing the shared cookie makes the factory's next ordinal
                            // comparison differ, so the next session check triggers another
                            // reconnect.
                            if (!_isDisposed && _wrappedFeed != null)
                            {
                                _logger.ErrorException(NewsLogEventId.Default, "News2: Reconnect to News server failed.", ex);

                                // Clear out the session id so that the next time a reconnect is attempted, a new session id will be fetched.
                                _connectionInfo.SessionCookie = null;
                            }
                        }
                        finally
                        {
                            Monitor.Exit(_reconnectSyncObject);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Rebuilt on every connect or reconnect from the current connection info, with the cookie
        /// and user id encrypted each time.
        /// </summary>
        private AMConnectionSettings CreateConnectionSettings()
        {
            string sessionToken = Encrypt(_connectionInfo.SessionCookie);
            string userId = Encrypt(_connectionInfo.UserId);

            return new AMConnectionSettings(_connectionInfo.ServerAddress, _connectionInfo.Port, 450, -300, true, _connectionInfo.Credentials,
                _connectionInfo.AuthenticationType, userId, sessionToken);
        }

        /// <summary>
        /// Loads a fixed RSA public key from its XML form and encrypts the UTF-16 bytes of the
        /// input with PKCS#1 v1.5 padding (false means not OAEP), then returns Base64. The padding
        /// is random, so the same input gives different output each call. The input must be
        /// non-null and small enough for one RSA block of this key, or the framework throws.
        /// </summary>
        internal static string Encrypt(string dataToEncrypt)
        {
            var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();

            rsa.FromXmlString("<RSAKeyValue><Modulus>xmOaUlpnuq62KKqO4U+cNPXBSF/XOJCgbw6/Pl0+RSWJ175mX2x932SbQhpoYzdynQ2Jrkp3W9k7h9AmpwGvbtTfAqMe5fvr1U7pV+r9gbEJ12wlztDwvxMKRfMhcQVixjwioDtFg44EGHhWAX3RfLa/zxmTtiHw8RYilsvFL6s=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");

            byte[] bytesToEncrypt = Encoding.Unicode.GetBytes(dataToEncrypt);
            byte[] encryptedBytes = rsa.Encrypt(bytesToEncrypt, false);

            return Convert.ToBase64String(encryptedBytes);
        }

        private void OnConnectionErrorOccurred()
        {
            // The handler is copied to a local so the invocation uses the subscriber list as read
            // at this moment.
            EventHandler<EventArgs> eventToFire = ConnectionErrorOccurred;
            eventToFire.SafeInvoke(this, new EventArgs());
        }

    }                              

}
