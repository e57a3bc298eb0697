/*
 * Implements INewsFeed by turning each request into a search, a stream or a story read created on
 * the current ConnectionManager, and routing its results and errors to the callback given at
 * construction. Connect sets the manager, Reconnect replaces it and Dispose clears it, each under
 * _syncRoot. Every request reads the manager through Connections, which throws
 * InvalidOperationException before Connect or after Dispose. Errors from the manager and from each
 * subscription all go through OnNewsErrorOccurred. Filter trees and the story stylesheet come from
 * the resources loaded in the constructor, and the compiled stylesheet is cached per instance.
 */
namespace News.Feed.AcquireMedia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Xsl;

    using News.Common;
    using News.Feed.Common;

    /// <summary>
    /// The INewsFeed over the AcquireMedia NewsEdge API: requests go to the subscriptions of a
    /// ConnectionManager, and their results and errors go to the INewsFeedCallback by subscription
    /// id. Connect must be called before any request.
    /// </summary>
    public class AcquireMediaNewsFeed : INewsFeed
    {
        /// <summary>
        /// Receives every result and error; it is set once and never replaced.
        /// </summary>
        private readonly INewsFeedCallback _callback;
        private readonly AcquireMediaResources _resources;
        /// <summary>
        /// Guards _connectionManager and _storyTransform; calls into a manager are made outside the
        /// lock.
        /// </summary>
        private readonly object _syncRoot = new object();
        private ConnectionManager _connectionManager;
        private XslCompiledTransform _storyTransform;

        public AcquireMediaNewsFeed(ILog log, INewsFeedCallback callback, AcquireMediaResources resources)
        {
            // The feed's classes log through the service locator.
            ServiceLocator.Instance.AddService<ILog>(log);
            _callback = callback;
            _resources = resources;
            // LoadFilterTrees later reads these trees back from DataStructureResources.Instance.
            DataStructureResources.Instance.Load(resources);
            log.Info(NewsLogEventId.NewsFeedInitialized, "AcquireMediaNewsFeed created.");
        }

        /// <summary>
        /// Opens the connections the settings allow; throws ConnectionException when none opens.
        /// </summary>
        public void Connect(AMConnectionSettings connectionSettings)
        {
            var connectionManager = new ConnectionManager(connectionSettings);
            // Hooked before CreateInitialConnections, so errors raised while the first connections
            // open reach the callback.
            connectionManager.ConnectionError += OnNewsErrorOccurred;
            lock (_syncRoot)
            {
                // Published before the connections open, so a request arriving meanwhile gets this
                // manager rather than an exception.
                _connectionManager = connectionManager;
            }
            // Runs outside the lock; if it throws, _connectionManager already points at this
            // manager.
            connectionManager.CreateInitialConnections();
        }

        /// <summary>
        /// Connects afresh with new settings (a new session token). The subscriptions of the old
        /// connections end with them, and their subscribers are told so.
        /// </summary>
        public void Reconnect(AMConnectionSettings connectionSettings)
        {
            ConnectionManager old;
            lock (_syncRoot)
            {
                // Read under the lock, then unhooked and disposed outside it.
                old = _connectionManager;
            }
            if (old != null)
            {
                // Unhooked first, so errors raised while the old manager shuts down do not reach
                // the callback.
                old.ConnectionError -= OnNewsErrorOccurred;
                old.Dispose();
                // Passes null for the subscription ids: one system error for the whole feed rather
                // than for particular subscriptions.
                _callback.ErrorOccurred(null, NewsErrorType.SystemError, "The connection to the News server was renewed.");
            }
            Connect(connectionSettings);
        }

        private ConnectionManager Connections
        {
            get
            {
                lock (_syncRoot)
                {
                    if (_connectionManager == null)
                    {
                        throw new InvalidOperationException("The news feed is not connected.");
                    }
                    return _connectionManager;
                }
            }
        }

        public void SearchGetFirstPage(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            // Throws InvalidOperationException when not connected, before any handler is hooked.
            HistoricSearch search = Connections.CreateHistoricSearch(subscriptionInfo, newsSubscriptionQuery);
            search.NewsErrorOccurred += OnNewsErrorOccurred;
            // Both handlers are attached before GetFirstPage, so a page that comes back at once is
            // not missed.
            search.SearchResultsReady += (sender, e) => _callback.SearchResultsReady(e.SubscriptionId, e.IsNextPageAvailable, e.Headlines);
            search.GetFirstPage();
        }

        /// <summary>
        /// The id must belong to a HistoricSearch made by SearchGetFirstPage; any other
        /// subscription type fails the cast with InvalidCastException.
        /// </summary>
        public void SearchGetNextPage(SubscriptionInfo subscriptionInfo)
        {
            ((HistoricSearch)Connections.GetSubscription(subscriptionInfo.SubscriptionId)).GetNextPage();
        }

        public void StartStreamingNews(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery)
        {
            StreamingNews streamingNews = Connections.CreateStreamingNews(subscriptionInfo, newsSubscriptionQuery);
            streamingNews.NewsErrorOccurred += OnNewsErrorOccurred;
            streamingNews.StreamingNewsReady += (sender, e) => _callback.StreamingNewsReady(e.SubscriptionId, e.Headlines);
            streamingNews.Start();
        }

        /// <summary>
        /// The id must belong to a StreamingNews made by StartStreamingNews; any other subscription
        /// type fails the cast with InvalidCastException.
        /// </summary>
        public void StopStreamingNews(SubscriptionInfo subscriptionInfo)
        {
            ((StreamingNews)Connections.GetSubscription(subscriptionInfo.SubscriptionId)).Stop();
        }

        [Obsolete("Use GetXmlStory")]
        public void GetStory(SubscriptionInfo subscriptionInfo, string storyId)
        {
            // Passes false for useXmlNews, where GetXmlStory passes true.
            FetchStory(subscriptionInfo, storyId, false);
        }

        public void GetXmlStory(SubscriptionInfo subscriptionInfo, string storyId)
        {
            FetchStory(subscriptionInfo, storyId, true);
        }

        /// <summary>
        /// A story read serves one story: once it has answered, it is removed from its connection.
        /// </summary>
        private void FetchStory(SubscriptionInfo subscriptionInfo, string storyId, bool useXmlNews)
        {
            // Captured once, so both handlers remove the subscription from the manager that
            // created it, even after Reconnect has replaced _connectionManager.
            ConnectionManager connections = Connections;
            FetchNewsStory fetch = connections.CreateFetchNewsStory(subscriptionInfo);
            fetch.NewsErrorOccurred += (sender, e) =>
            {
                // The subscription is removed before the callback runs, whichever of the two
                // events fires.
                connections.RemoveSubscription(subscriptionInfo.SubscriptionId);
                OnNewsErrorOccurred(sender, e);
            };
            fetch.StoryResultsReady += (sender, e) =>
            {
                connections.RemoveSubscription(subscriptionInfo.SubscriptionId);
                _callback.StoryReady(e.SubscriptionId, e.Story);
            };
            fetch.GetStory(storyId, useXmlNews);
        }

        public void RemoveSubscription(SubscriptionInfo subscriptionInfo)
        {
            Connections.RemoveSubscription(subscriptionInfo.SubscriptionId);
        }

        /// <summary>
        /// Holds one entry per filter tree type, each the tree loaded by the constructor's
        /// DataStructureResources.Load call.
        /// </summary>
        public Dictionary<FilterTreeType, NodeData> LoadFilterTrees()
        {
            DataStructureResources trees = DataStructureResources.Instance;
            return new Dictionary<FilterTreeType, NodeData>
            {
                { FilterTreeType.Countries, trees.Countries.NodeTree },
                { FilterTreeType.Sectors, trees.Sectors.NodeTree },
                { FilterTreeType.Subjects, trees.Subjects.NodeTree },
                { FilterTreeType.Sources, trees.Sources.NodeTree }
            };
        }

        public string LoadNewsStoryXSLT()
        {
            // Returns the stylesheet text stored under NewsStoryXSLT in the resources given to the
            // constructor.
            return _resources[AcquireMediaResourceType.NewsStoryXSLT];
        }

        /// <summary>
        /// Compiled once and kept; the stylesheet calls the story helper through its extension
        /// object.
        /// </summary>
        public XslCompiledTransform LoadNewsStoryXSLTCompiled()
        {
            // The lock makes concurrent first calls compile only once; later calls all return the
            // same XslCompiledTransform instance.
            lock (_syncRoot)
            {
                if (_storyTransform == null)
                {
                    var transform = new XslCompiledTransform();
                    using (XmlReader reader = XmlReader.Create(new StringReader(LoadNewsStoryXSLT())))
                    {
                        // If Load throws, _storyTransform stays null and the next call tries
                        // again.
                        transform.Load(reader);
                    }
                    _storyTransform = transform;
                }
                return _storyTransform;
            }
        }

        /// <summary>
        /// Passes the event's ids, type and message on unchanged.
        /// </summary>
        private void OnNewsErrorOccurred(object sender, NewsErrorOccurredEventArgs e)
        {
            _callback.ErrorOccurred(e.SubscriptionIds, e.ErrorType, e.Message);
        }

        public void Dispose()
        {
            ConnectionManager connectionManager;
            lock (_syncRoot)
            {
                connectionManager = _connectionManager;
                // Cleared under the lock, so later requests throw InvalidOperationException
                // through Connections, and a second Dispose finds null and does nothing.
                _connectionManager = null;
            }
            if (connectionManager != null)
            {
                connectionManager.ConnectionError -= OnNewsErrorOccurred;
                connectionManager.Dispose();
            }
        }
    }
}
