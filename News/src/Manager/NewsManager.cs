/*
 * Coordinates news subscriptions on top of a single news feed object. It creates subscriptions for
 * streaming headlines, historic searches and story fetches, stores them under generated IDs, and
 * routes the feed's callbacks back to the matching subscription. The feed is built by a creator
 * delegate that receives this manager as its callback target, and it must be set, by the first
 * constructor or by Initialize, before StartSubscription, FetchStory or GetTree do anything. All
 * subscriptions live in one lock-guarded store. Errors remove the affected entries under that lock
 * and notify them afterwards on a thread-pool thread, and Dispose disposes the feed and drops the
 * store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using News.Common;
using News.Feed.Common.Exception;

namespace News.Manager
{
    /// <summary>
    /// Acts both as the public manager and as the feed's callback target; the feed reports results
    /// by subscription ID, and each callback looks that ID up in the shared store.
    /// </summary>
    public sealed class NewsManager : INewsManager, INewsFeedCallback, IDisposable
    {
        /// <summary>
        /// Null until Initialize runs, and again after either Dispose path; StartSubscription,
        /// FetchStory and GetTree check it and return early when it is null.
        /// </summary>
        private INewsFeed _newsFeed;
        /// <summary>
        /// Set only on the Dispose(true) path, so a second Dispose call skips Close and the feed
        /// disposal.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Passed to streaming (non-asset) and historic subscriptions unless the constructor taking
        /// headlineCacheLimit overrides it.
        /// </summary>
        private const int DefaultHeadlineCacheLimit = 150;

        /// <summary>
        /// Chains to the logger-only constructor first, so _logger is already wrapped when the
        /// creator delegate receives it.
        /// </summary>
        public NewsManager(ILog logger, int logPoolPeriod, NewsFeedCreator newsFeedCreator)
            : this(logger, logPoolPeriod)
        {
            Initialize(newsFeedCreator);
        }

        /// <summary>
        /// Leaves _newsFeed null; Initialize has to be called before subscriptions can start.
        /// </summary>
        public NewsManager(ILog logger, int logPoolPeriod, int headlineCacheLimit)
            : this(logger, logPoolPeriod)
        {
            _headlineCacheLimit = headlineCacheLimit;
        }

        public void Initialize(NewsFeedCreator newsFeedCreator)
        {
            // Passes this manager as the feed's callback and hands it the pooling logger; calling
            // Initialize again replaces the stored feed reference.
            _newsFeed = newsFeedCreator(this, _logger);
        }

        #region SubscriptionId
        /// <summary>
        /// Each generator pairs a per-instance counter with a GUID created once for that generator,
        /// so IDs from different managers differ even when their counters match.
        /// </summary>
        internal class SubscriptionIdGenerator
        {
            internal SubscriptionInfo NewSubscriptionInfo(int userId)
            {
                lock (_subscriptionIdLock)
                {
                    // The counter starts at 1 and is read and incremented under the lock, so
                    // concurrent callers get distinct numbers; for example, the third call returns
                    // "3#" followed by this generator's GUID.
                    string subscriptionId = (_subscriptionIdCounter++) + "#" + _uniqueNewsManagerId; 
                    return new SubscriptionInfo(userId, subscriptionId); 
                }
            }

            private int _subscriptionIdCounter = 1;
            private readonly Guid _uniqueNewsManagerId = Guid.NewGuid();
            private readonly object _subscriptionIdLock = new object();
        }
        #endregion SubscriptionId

        #region SubscriptionStore

        /// <summary>
        /// Every dictionary access goes through _lock, so the store can be called from the feed's
        /// threads and the caller's threads at once.
        /// </summary>
        private class SubscriptionStore<TValue> where TValue : Subscription
        {
            public void AddSubscription(SubscriptionInfo subscriptionInfo, TValue subscription) 
            {
                lock (_lock)
                {
                    // Indexer assignment means a repeated ID overwrites the earlier entry instead
                    // of throwing.
                    _subscriptions[subscriptionInfo.SubscriptionId] = subscription; 
                }
            }

            public TValue GetSubscription(string subscriptionId)
            {
                lock (_lock)
                {
                    TValue subscription;
                    // For an unknown ID, TryGetValue leaves the out value at its default, so null
                    // is returned.
                    _subscriptions.TryGetValue(subscriptionId, out subscription);
                    return subscription;
                }
            }

            /// <summary>
            /// Returns true only when this call removed the entry, which lets StopSubscription stop
            /// a subscription only if its own call did the removal.
            /// </summary>
            public bool RemoveSubscription(string subscriptionId) 
            {
                bool removed = false;
                lock (_lock)
                {
                    if (_subscriptions.ContainsKey(subscriptionId))
                    {
                        _subscriptions.Remove(subscriptionId);
                        removed = true;
                    }
                }

                return removed; 
            }

            public void StopAndClearAllSubscriptions()
            {
                lock (_lock)
                {
                    foreach (TValue subscription in _subscriptions.Values)
                    {
                        // Stop runs while the lock is held, so other store calls wait until every
                        // subscription has stopped.
                        subscription.Stop();
                    }

                    _subscriptions.Clear();
                }
            }

            public void ErrorSubscriptions(IEnumerable<string> subscriptionIds, NewsErrorType errorType, string errorMessage)
            {
                var affectedSubscriptions = new List<TValue>(); 
                // Only the recoverable disconnect keeps subscriptions in the store; every other
                // error type removes them, after which feed callbacks for those IDs find nothing.
                bool errorStopsSubscription = errorType != NewsErrorType.RecoverableFeedDisconnectError;

                lock (_lock)
                {
                    // A null ID list means a feed-wide error: it affects only entries whose
                    // Started flag is set, so an entry still inside its Start call is skipped.
                    if (subscriptionIds == null)
                    {
                        foreach (var subscriptionValue in _subscriptions)
                        {
                            if (subscriptionValue.Value.Started)
                            {
                                affectedSubscriptions.Add(subscriptionValue.Value);
                            }
                        }
                    }
                    else
                    {
                        foreach (string subscriptionId in subscriptionIds)
                        {
                            TValue value;
                            _subscriptions.TryGetValue(subscriptionId, out value);
                            
                            // IDs that are not in the store are ignored.
                            if (value != null)
                            {
                                affectedSubscriptions.Add(value);
                            }
                        }
                    }

                    if (errorStopsSubscription)
                    {
                        foreach (TValue value in affectedSubscriptions)
                        {
                            Subscription subscription = value;
                            // Removal happens in a separate pass over the collected list, because
                            // removing while enumerating the dictionary would throw.
                            _subscriptions.Remove(subscription.SubscriptionInfo.SubscriptionId); 
                        }
                    }
                }

                // Defer the subscription.NewsFeed_NewsError () call until ths lock is released - it can be a slow call and hold up other calls into this NewsManager
                // waiting for the lock while it is waiting for another lock (see BUG-14672).
                // NewsManager.StopSubscription(), for example, calls SubscriptionStore.RemoveSubscription which calls lock(_lock)
                EmptyAction deferredCleanup = delegate
                {
                    // Each subscription is told whether the error stopped it, matching whether it
                    // was removed from the store above.
                    affectedSubscriptions.ForEach(subscription => subscription.NewsFeed_NewsError(errorType, errorMessage, errorStopsSubscription));
                };

                // BeginInvoke runs the notifications on a thread-pool thread, so this method
                // returns before subscribers hear of the error; the delegate itself is passed as
                // the state so the callback can call EndInvoke on it.
                deferredCleanup.BeginInvoke(AsyncCleanupCallback, deferredCleanup);
            }

            private static void AsyncCleanupCallback(IAsyncResult ar)
            {
                var deferredCleanup = (EmptyAction)ar.AsyncState;
                // EndInvoke completes the asynchronous call and rethrows, on this callback thread,
                // any exception raised by a subscription's error handler.
                deferredCleanup.EndInvoke(ar);
            }

            public int Count()
            {
                lock (_lock)
                {
                    return _subscriptions.Count;
                }
            }

            private readonly IDictionary<string, TValue> _subscriptions = new Dictionary<string, TValue>();
            private readonly object _lock = new object();
        }
        #endregion SubscriptionStore
        private int _headlineCacheLimit = DefaultHeadlineCacheLimit;
        private readonly SubscriptionIdGenerator _subscriptionIdGenerator = new SubscriptionIdGenerator();
        /// <summary>
        /// Set to null by Dispose; StopSubscription, the ErrorOccurred overloads and the feed
        /// callbacks check for null before using it.
        /// </summary>
        private SubscriptionStore<Subscription> _subscriptions = new SubscriptionStore<Subscription>();
        private ILog _logger;
        public NewsManager(ILog logger, int logPoolPeriod)
        {
            // Every subscription receives this wrapped logger rather than the one passed in.
            _logger = new PoolingLogger(logger, logPoolPeriod);
        }

        // Returns the subscription ID
        public string StartSubscription(int userId, NewsSubscriptionQuery query, int pageSize, NewsHeadlinesReady headlinesReadyCallback, NewsErrorOccurred errorCallback, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
        {
            // With no feed, no ID is generated and the caller gets null.
            if (_newsFeed == null)
            {
                return null;
            }

            // The ID is created before the try block so it can be returned even when construction
            // or Start throws.
            SubscriptionInfo subscriptionInfo = _subscriptionIdGenerator.NewSubscriptionInfo(userId); 

            try
            {
                HeadlineSubscription newSubscription;

                // Streaming queries with ReturnAssetsOnly get an AssetsOnlySubscription, which
                // takes no cache limit; other streaming queries get a StreamingNewsSubscription,
                // historic queries a HistoricSearchSubscription, and any other type throws into
                // the general catch below.
                if (query.SubscriptionType == NewsSubscriptionType.Streaming)
                {
                    if (query.ReturnAssetsOnly)
                    {
                        newSubscription = new AssetsOnlySubscription(_newsFeed, subscriptionInfo, _logger, query, headlinesReadyCallback, errorCallback, synchronizingObject, instrumentTranslator);
                    }
                    else
                    {
                        newSubscription = new StreamingNewsSubscription(_newsFeed, subscriptionInfo, _logger, query, headlinesReadyCallback, errorCallback, synchronizingObject, _headlineCacheLimit, instrumentTranslator);
                    }
                }
                else if (query.SubscriptionType == NewsSubscriptionType.Historic)
                {
                    newSubscription = new HistoricSearchSubscription(_newsFeed, subscriptionInfo, _logger, query, headlinesReadyCallback, errorCallback, synchronizingObject, _headlineCacheLimit, instrumentTranslator);
                }
                else
                {
                    throw new ArgumentException("Unknown subscription type!"); 
                }

                // The entry is added before Start so feed callbacks arriving during Start can find
                // it by ID; Started is set only after Start returns, so a feed-wide error raised
                // during Start does not reach it.
                _subscriptions.AddSubscription(subscriptionInfo, newSubscription); 

                newSubscription.Start(pageSize);
                newSubscription.Started = true; 
                _logger.Debug("NewsManager: Started headline subscription {0} - subscription manager now has {1} entries", subscriptionInfo, _subscriptions.Count());
            }
            catch (NewsFeedException newsFeedError)
            {
                // For newsfeed exceptions we have a useful NewsErrorType to return to the calling app.
                _logger.ErrorException(NewsLogEventId.NewsManagerStartStreamingFailed, "Could not start streaming", newsFeedError) ;
                // The feed's own error type is passed on; unless it is the recoverable disconnect,
                // the entry added above is removed from the store and the subscription is notified
                // asynchronously.
                ErrorOccurred(subscriptionInfo.SubscriptionId, "Error starting subscription", newsFeedError.ErrorType);
            }
            catch (Exception e)
            {
                _logger.ErrorException(NewsLogEventId.NewsManagerStartStreamingFailed, "Could not start streaming", e);
                // The two-argument overload reports these as SystemError.
                ErrorOccurred(subscriptionInfo.SubscriptionId, "Error starting subscription");
            }

            return subscriptionInfo.SubscriptionId;
        }

        public void StopSubscription(string subscriptionId)
        {
            try
            {
                if (_subscriptions == null)                
                {
                    return;
                }

                // Unknown IDs are only logged.
                Subscription subscription = _subscriptions.GetSubscription(subscriptionId); 
                if (subscription != null)
                {
                    // Removal comes before Stop, so Stop runs outside the store lock.
                    if (_subscriptions.RemoveSubscription(subscriptionId)) 
                    {
                        subscription.Stop();
                    }
                }
                else
                {
                    _logger.Debug("NewsManager StopSubscription couldn't find subscription with ID: {0}.", subscriptionId);
                }
            }
            catch (Exception e)
            {
                _logger.InfoException(NewsLogEventId.NewsManagerStopStreamingFailed, "Could not stop news subscription: " + subscriptionId, e);
                // If Stop threw, the entry has already been removed, so this SystemError is
                // reported to whatever the store still holds under that ID.
                ErrorOccurred(subscriptionId, "Error stopping subscription");
            }
        }

        public string AdjustSubscription(int userId, string existingSubscriptionId, NewsSubscriptionQuery newQuery, int pageSize, NewsHeadlinesReady headlinesReadyCallback, NewsErrorOccurred errorCallback, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
        {
            try
            {
                // The old subscription is stopped and a new one started with a new ID, so callers
                // must switch to the returned ID.
                StopSubscription(existingSubscriptionId);
            }
            catch (Exception e) 
            {
                _logger.DebugException("NewsManager AdjustSubscription couldn't stop old subscription " + existingSubscriptionId + " - will start a new one anyway.", e);
            }

            try
            {
                return StartSubscription(userId, newQuery, pageSize, headlinesReadyCallback, errorCallback, synchronizingObject, instrumentTranslator);
            }
            catch (Exception e)
            {
                _logger.ErrorException(NewsLogEventId.NewsManagerAdjustFailed, "Could not start new subscription for AdjustSubscription.", e);
                return null;
            }
        }

        public void GoToPage(string subscriptionId, string currentFirstItemId, string currentLastItemId, PageMoveDirection direction, int pageSize)
        {
            try
            {
                // Only headline subscriptions can page; a story fetch or an unknown ID falls
                // through to a SystemError report for that ID.
                HeadlineSubscription headlineSubscription = _subscriptions.GetSubscription(subscriptionId) as HeadlineSubscription;
                if (headlineSubscription != null)
                {
                    headlineSubscription.GoToPage(currentFirstItemId, currentLastItemId, direction, pageSize);
                }
                else
                {
                    ErrorOccurred(subscriptionId, "No subscription found for GoToPage");           
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException(NewsLogEventId.NewsManagerGoToPageFailed, "Could not go to page", e);
                ErrorOccurred(subscriptionId, "Error going to a page");
            }
        }
        
        public void FetchStory(int userId, string storyId, string providerId, NewsStoryParams storyParams, NewsStoryReady storyReadyCallback, NewsErrorOccurred storyErrorCallback, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
        {
            // Results come back only through storyReadyCallback; nothing is returned to the
            // caller.
            if (_newsFeed == null)
            {
                return;
            }

            // Story fetches share the ID generator and the store with headline subscriptions, so
            // they are counted, closed and sent errors in the same way.
            SubscriptionInfo subscriptionInfo = _subscriptionIdGenerator.NewSubscriptionInfo(userId); 

            try
            {
                var newSubscription = new StoryFetchSubscription(_newsFeed, subscriptionInfo, _logger, storyId, providerId, storyParams, storyReadyCallback, storyErrorCallback, synchronizingObject, instrumentTranslator); 
                // Added before Start and flagged as started afterwards, for the same callback and
                // error-routing reasons as in StartSubscription.
                _subscriptions.AddSubscription(subscriptionInfo, newSubscription);
                newSubscription.Start(); 
                newSubscription.Started = true;
                _logger.Debug("NewsManager: Started fetch story subscription {0} - {1} subscriptions outstanding", subscriptionInfo, _subscriptions.Count());
            }
            catch (Exception e)
            {
                _logger.WarnException(NewsLogEventId.NewsManagerFetchStoryFailed, "Could not fetch story", e);
                ErrorOccurred(subscriptionInfo.SubscriptionId, "Error starting a fetch story");
            }
        }

        public NodeData GetTree(FilterTreeType type)
        {
            if (_newsFeed == null) { return null;} 

            NodeData filters;

            // The feed loads the full set of filter trees on every call; the result is null when
            // the feed is missing, the dictionary is null or the type is absent.
            Dictionary<FilterTreeType,NodeData> dict = _newsFeed.LoadFilterTrees();
            if (dict == null) { return null; }

            dict.TryGetValue(type, out filters);

            return filters;
        }

        /// <summary>
        /// Stops and clears every subscription but keeps the feed, so new subscriptions can still
        /// start after Close.
        /// </summary>
        public void Close()
        {
            _logger.Debug("Closing NewsManager - has {0} active subscriptions", _subscriptions.Count());
            _subscriptions.StopAndClearAllSubscriptions(); 
        }

        ~NewsManager()  // Destructor
        {
            // The finalizer path only nulls the fields and touches neither the feed nor the
            // subscriptions, since other objects may already have been finalized.
            Dispose(false); 
        }

        /// <summary>
        /// Dispose method implementing the dispose pattern:
        ///  see http://msdn.microsoft.com/en-us/library/fs2xkftw%28VS.71%29.aspx or
        /// http://stackoverflow.com/questions/2377552/what-is-the-difference-between-isdisposing-and-isdisposable
        /// </summary>
        /// <param name="disposing">True when called from Dispose(), false when called from the finalizer.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!_disposed)
                {
                    try
                    {
                        // Close runs only when the store has entries, and its exceptions are
                        // swallowed so the feed is still disposed.
                        if (_subscriptions != null && _subscriptions.Count() > 0)                
                        {
                            Close(); 
                        }
                    }
                    catch
                    {}

                    if (_newsFeed != null)
                    {
                        _newsFeed.Dispose();
                    }
                }
                
                _disposed = true;
            }
            // Both paths null these fields; after that the feed callbacks return early and
            // StartSubscription and FetchStory do nothing.
            _newsFeed = null; 
            _subscriptions = null; 
        }

        #region IDisposable Members
        public void Dispose()
        {
            // Manual dispose
            Dispose(true);
            // Suppressing finalization after the full cleanup keeps the finalizer from running
            // Dispose(false) again later.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region INewsFeedCallback Members
        private void ErrorOccurred(string subscriptionId, string errorMessage)
        {            
            // Errors without a specific type are reported as SystemError.
            ErrorOccurred(subscriptionId, errorMessage, NewsErrorType.SystemError); 
        }

        private void ErrorOccurred(string subscriptionId, string errorMessage, NewsErrorType errorType)
        {
            _logger.Debug("NewsManager.ErrorOccurred, Ids : {0}, error {1}, type {2}", subscriptionId, errorMessage, errorType);

            // A null ID is sent to every started subscription through the public overload.
            if (subscriptionId == null)
            {
                ErrorOccurred(null, errorType, errorMessage);                
                return;
            }

            // Otherwise just send the error to the one active subscription
            if (_subscriptions != null)
            {                
                // A single ID is wrapped in a list to reuse the store's multi-ID path.
                _subscriptions.ErrorSubscriptions(new List<string> { subscriptionId }, errorType, errorMessage);
            }
        }

        /// <summary>
        /// Entry point used by the feed; a null collection marks a feed-wide error, which the log
        /// line shows as "Null".
        /// </summary>
        public void ErrorOccurred(System.Collections.ObjectModel.ReadOnlyCollection<string> subscriptionIds, NewsErrorType errorType, string errorMessage)
        {
            _logger.Debug("NewsManager.ErrorOccurred, Ids : {0}, error {1}", subscriptionIds == null ? "Null" : string.Join(", ", ToStringArray(subscriptionIds)), errorMessage);
            if (_subscriptions != null)
            {
                _subscriptions.ErrorSubscriptions(subscriptionIds, errorType, errorMessage);
            }
        }

        /// <summary>
        /// Copies the collection into an array in enumeration order so it can be joined for the log
        /// message.
        /// </summary>
        private static string[] ToStringArray(ICollection<string> stringCollection)
        {
            string[] stringArray = new string[stringCollection.Count];
            int cur = 0; 
            foreach (string all in stringCollection)
            {
                stringArray[cur++] = all; 
            }

            return stringArray;
        }

        public void SearchResultsReady(string subscriptionId, bool isNextPageAvailable, Headline[] headlines)
        {
            if (_subscriptions == null)
            {
                return; 
            }

            // Results for IDs that are no longer stored, or that belong to other subscription
            // types, are dropped silently.
            HistoricSearchSubscription headlineSubscription = _subscriptions.GetSubscription(subscriptionId) as HistoricSearchSubscription;
            if (headlineSubscription != null)
            {
                headlineSubscription.NewsFeed_SearchResultsReady(isNextPageAvailable, headlines);
            }
        }

        public void StreamingNewsReady(string subscriptionId, Headline[] headlines)
        {
            if (_subscriptions == null)
            {
                return; 
            }

            // Only entries of the streaming base type receive streamed headlines; other IDs are
            // ignored.
            AbstractStreamingSubscription headlineSubscription = _subscriptions.GetSubscription(subscriptionId) as AbstractStreamingSubscription; 
            if (headlineSubscription != null)
            {
                headlineSubscription.NewsFeed_StreamingNewsReady(headlines);
            }
        }

        // Callback
        public void StoryReady(string subscriptionId, Story story)
        {
            if (_subscriptions == null)
            {
                return; 
            }

            StoryFetchSubscription storyFetchSubscription = _subscriptions.GetSubscription(subscriptionId) as StoryFetchSubscription;
            // The compiled XSLT is fetched from the feed for each story; the entry is removed from
            // the store only when the subscription reports true, otherwise it stays stored.
            if (storyFetchSubscription != null && storyFetchSubscription.NewsFeed_StoryReady(story, _newsFeed.LoadNewsStoryXSLTCompiled()))
            {
                _subscriptions.RemoveSubscription(subscriptionId); 
            }
        }
        #endregion
    }
}
