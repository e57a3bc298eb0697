namespace News.Manager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using News.Common;

    /// <summary>
    /// Provides access to a paged set of headlines from the past.
    /// </summary>
    internal class HistoricSearchSubscription : HeadlineSubscription
    {
        /// <summary>
        /// The maximum number of headlines we will cache for temporary storage
        /// </summary>
        private int _headlineCacheSizeLimit;

        /// <summary>
        /// Temporary. Headline may previously have been stored in a dictionary so
        /// that we can tell if we had already see them. But that would take too much memory
        /// on a long running subscription.
        /// </summary>
        private HeadlineCache _headlineCache;

        /// <summary>
        /// The newest item so far collected in the current request
        /// </summary>
        private int _currentRequestMostRecentHeadlineIndex = -1;

        /// <summary>
        /// The page size of the current request
        /// </summary>
        private int _currentRequestPageSize;

        /// <summary>
        /// Whether the subscription is running
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// The feed tells us with each response whether it knows the result
        /// has more pages. The initial state is that it does.
        /// </summary>
        private bool _feedHasMorePages = true;

        /// <summary>
        /// cacheSizeLimit also limits how far forward the user can page; see nextPagePossible in
        /// GetHeadlinesFromCache.
        /// </summary>
        public HistoricSearchSubscription(
            INewsFeed newsFeed,
            SubscriptionInfo subscriptionInfo,
            ILog logger,
            NewsSubscriptionQuery query,
            NewsHeadlinesReady newsHeadlinesReadyHandler,
            NewsErrorOccurred newsErrorHandler,
            ISynchronizeInvoke synchronizingObject,
            int cacheSizeLimit,
            IInstrumentTranslator instrumentTranslator)
            :
                base(
                    newsFeed,
                    subscriptionInfo,
                    logger,
                    query,
                    newsHeadlinesReadyHandler,
                    newsErrorHandler,
                    synchronizingObject,
                    instrumentTranslator)
        {
            // Truncates from the end so cached page positions never shift as results arrive.
            _headlineCache = new HeadlineCache(logger, cacheSizeLimit, HeadlineCacheLimitMode.TruncateItemsFromEnd);
            _headlineCacheSizeLimit = cacheSizeLimit;
        }

        /// <summary>
        /// Start subscription to provide news.
        /// </summary>
        /// <param name="pageSize">Number of headlines to be returned at a time.</param>
        public override void Start(int pageSize)
        {
            lock (Lock)
            {
                Logger.Debug("HistoricSearchSubscription.Start() for subscription: {0}", this.SubscriptionInfo);

                _headlineCache.Clear();

                // Set to 0 rather than -1 so the first page of results is delivered as soon as it
                // arrives.
                _currentRequestMostRecentHeadlineIndex = 0;
                // The reply to the first page request ends with GetHeadlinesFromCache(0,
                // pageSize).
                _currentRequestPageSize = pageSize;
                // Assumed true until the feed's first reply says otherwise.
                _feedHasMorePages = true;
                _isRunning = true;

                NewsFeed.SearchGetFirstPage(this.SubscriptionInfo, this.Query);
            }
        }

        /// <summary>
        /// Stop subscription from providing news.
        /// </summary>
        public override void Stop()
        {
            lock (Lock)
            {
                Logger.Debug("HistoricSearchSubscription.Stop() for subscription: {0}", this.SubscriptionInfo);

                // Clearing on Stop releases the cached headlines; Start clears again anyway.
                _headlineCache.Clear();

                _isRunning = false;

                NewsFeed.RemoveSubscription(this.SubscriptionInfo);
            }
        }

        /// <summary>
        /// Go to a certain page of news within the historic search subscription. 
        /// </summary>
        /// <param name="currentFirstItemId">Current first item story ID for subscription (or null).</param>
        /// <param name="currentLastItemId">Current last item story ID for subscription (or null).</param>
        /// <param name="direction">Direction in which to go to the page (next or previous).</param>
        /// <param name="pageSize">Maximum number of headlines to be returned at a time.</param> 
        public override void GoToPage(string currentFirstItemId, string currentLastItemId, PageMoveDirection direction, int pageSize)
        {
            NewsHeadlinesReadyArgs headlinesToPassBackToUser = null;

            lock (Lock)
            {
                Logger.Trace(
                    "HistoricSearchSubscription.GoToPage() for subscription: {0} - current page story IDs: {1} to {2}, direction: {3}",
                    this.SubscriptionInfo,
                    currentFirstItemId,
                    currentLastItemId,
                    direction);

                // Work out page we want to go to (or next page going up from here to older headlines)
                int mostRecentHeadline = -1;
                // Cache index 0 is the newest headline; the index grows toward older news.
                if (!string.IsNullOrEmpty(currentFirstItemId))
                {
                    mostRecentHeadline = _headlineCache.GetIndexForStoryId(currentFirstItemId);
                }

                int lastHeadline = -1;
                if (!string.IsNullOrEmpty(currentLastItemId))
                {
                    lastHeadline = _headlineCache.GetIndexForStoryId(currentLastItemId);
                }

                // We now require some arguments, so if we don't have then refer back to first page
                if (mostRecentHeadline < 0 || lastHeadline < 0)
                {
                    Logger.Debug("Could not find current first or last items for historic subscription: {0}, unexpected. Cache size: {1}. Returning latest page to user.", this.SubscriptionInfo, _headlineCache.HeadlineCount);

                    // Ids that are missing or no longer in the cache (e.g. after a restart) make
                    // every direction fall back to the first page.
                    direction = PageMoveDirection.FirstPage;
                }

                int mostRecentHeadlineIndex;
                switch (direction)
                {
                    case PageMoveDirection.NextPage:
                        // Next page begins just after the current first item, e.g. a current first
                        // item at index 9 gives index 10.
                        mostRecentHeadlineIndex = mostRecentHeadline + 1;
                        if (mostRecentHeadlineIndex > _headlineCache.HeadlineCount - 1 && !_feedHasMorePages)
                        {
                            Logger.Warn(
                                NewsLogEventId.NewsManagerGoToPageFailed,
                                "Unexpected next page beyond end of headline cache - sending user to start");

                            mostRecentHeadlineIndex = 0;
                        }

                        break;
                    case PageMoveDirection.PreviousPage:
                        if (lastHeadline == 0)
                        {
                            Logger.Warn(
                                NewsLogEventId.NewsManagerGoToPageFailed,
                                "Unexpected previous page beyond start of headline cache - sending user to start");

                            mostRecentHeadlineIndex = 0;
                            break;
                        }

                        // Moves back one page from the current last item, e.g. lastHeadline 15
                        // with pageSize 10 gives 5, clamped at 0.
                        mostRecentHeadlineIndex = lastHeadline - pageSize;
                        if (mostRecentHeadlineIndex < 0)
                        {
                            mostRecentHeadlineIndex = 0;
                        }

                        break;
                    case PageMoveDirection.None:
                        // Just refresh the page
                        mostRecentHeadlineIndex = lastHeadline;

                        if (mostRecentHeadlineIndex > _headlineCache.HeadlineCount - 1 && !_feedHasMorePages)
                        {
                            Logger.Warn(
                                NewsLogEventId.NewsManagerGoToPageFailed,
                                "Unexpected page refresh beyond end of headline cache - sending user to start");

                            mostRecentHeadlineIndex = 0;
                        }

                        break;
                    default:
                        // Don't know what to do - just go to latest page
                        mostRecentHeadlineIndex = 0;
                        break;
                }

                headlinesToPassBackToUser = this.TryToReturnPage(mostRecentHeadlineIndex, pageSize);
            }

            if (headlinesToPassBackToUser != null)
            {
                InvokeNewsHeadlinesReady(headlinesToPassBackToUser);
            }
        }

        /// <summary>
        /// Try to return a page of search results to user - either from cache, or note that we need to request them
        /// </summary>
        /// <param name="mostRecentHeadlineIndex">The index of the most recent headline in the response.</param>
        /// <param name="pageSize">The page size; the requested number of consecutive headlines.</param>
        /// <returns>Headlines to return to user, or 'null' value if we need to request more from feed first.</returns>
        private NewsHeadlinesReadyArgs TryToReturnPage(int mostRecentHeadlineIndex, int pageSize)
        {
            // A page that reaches past the cache triggers one feed request, unless the feed has no
            // more pages or the cache is full, in which case a short page is served from the
            // cache.
            if (mostRecentHeadlineIndex + pageSize > _headlineCache.HeadlineCount - 1 && _feedHasMorePages && !_headlineCache.IsFull)
            {
                // We need to request more pages from server
                // ... keep track of the parameters of our request:
                if (_currentRequestMostRecentHeadlineIndex >= 0)
                {
                    // Can't deal with two overlapping requests for some reason (this is expected to synchronise the asynchronous search calls for a single client - something is wrong if we receive multiple requests at the same time)
                    Logger.Info(
                        NewsLogEventId.NewsManagerGoToPageFailed,
                        "HistoricSearchSubscription TryToReturnPage called while waiting on the return from server for a previous TryToReturnPage call. Not expected - ignoring this new request.");
                }
                else
                {
                    _currentRequestMostRecentHeadlineIndex = mostRecentHeadlineIndex;
                    _currentRequestPageSize = pageSize;

                    Logger.Debug(
                        "HistoricSearchSubscription TryToReturnPage needs items starting at at: {0} - need more from server",
                        mostRecentHeadlineIndex);

                    NewsFeed.SearchGetNextPage(this.SubscriptionInfo);
                }

                // Nothing to return to the user yet...
                return null;
            }

            // An index equal to the count gives an empty page rather than null.
            if (mostRecentHeadlineIndex <= _headlineCache.HeadlineCount)
            {
                // Return from cache
                return GetHeadlinesFromCache(mostRecentHeadlineIndex, pageSize);
            }
            
            Logger.Warn(NewsLogEventId.NewsManagerGoToPageFailed, "Request for more history than we can return - should not have reached this - returning nothing.");
            return null;
        }

        /// <summary>
        /// Get headlines to return to caller, from object cache in this instance. Wraps this information in an arguments object.
        /// </summary>
        /// <param name="mostRecentHeadlineIndex">The index of the first item in this request</param>
        /// <param name="pageSize">The number of items required</param>
        /// <returns>Information to return to user</returns>
        private NewsHeadlinesReadyArgs GetHeadlinesFromCache(int mostRecentHeadlineIndex, int pageSize)
        {
            List<Headline> returnPage = _headlineCache.GetPage(mostRecentHeadlineIndex, pageSize);

            // Reverse list, as feed gives them to us newest first, but we want the user to have the oldest first
            returnPage.Reverse();

            string firstIdOnPage = string.Empty;
            string lastIdOnPage = string.Empty;
            if (returnPage.Count > 0)
            {
                firstIdOnPage = returnPage[0].Id;
                lastIdOnPage = returnPage[returnPage.Count - 1].Id;
            }

            bool previousPagePossible = mostRecentHeadlineIndex > 0;
            // Also false once the next page would start at or past the cache size limit, e.g.
            // limit 100, index 90, page 10.
            bool nextPagePossible = (mostRecentHeadlineIndex + pageSize < _headlineCache.HeadlineCount || _feedHasMorePages) && mostRecentHeadlineIndex + pageSize < _headlineCacheSizeLimit;

            // Give up holding the request millstone!
            _currentRequestMostRecentHeadlineIndex = -1;
            _currentRequestPageSize = 0;

            return new NewsHeadlinesReadyArgs(returnPage, true, new PageData(firstIdOnPage, lastIdOnPage, false, previousPagePossible, nextPagePossible));
        }

        /// <summary>
        /// Search results ready from the news feed.
        /// </summary>
        /// <param name="isNextPageAvailable">A value indicating whether more results are available in the search results pages.</param>
        /// <param name="headlinesReverseOrder">Headlines in reverse-time-order, to be passed to the user.</param>
        public void NewsFeed_SearchResultsReady(bool isNextPageAvailable, Headline[] headlinesReverseOrder)
        {
            NewsHeadlinesReadyArgs headlinesToPassBackToUser = null;

            // Logged oldest to newest: the array's last element is the oldest.
            if (headlinesReverseOrder.Length > 0)
            {
                Logger.Trace(
                    "HistoricSearchSubscription.NewsFeed_SearchResultsReady received headlines for times from {0} to {1}; more available: {2}",
                    headlinesReverseOrder[headlinesReverseOrder.Length - 1].DateTime,
                    headlinesReverseOrder[0].DateTime,
                    isNextPageAvailable);
            }

            // Translation runs before the lock is taken.
            TranslateHeadlines(headlinesReverseOrder);

            var headlines = new List<Headline>(headlinesReverseOrder);
            // The cache takes them in the order given here, and index 0 ends up newest; changing
            // this order changes which headlines each page index refers to.
            headlines.Reverse();  // All the code expects them in time-increasing order at this stage

            lock (Lock)
            {
                // And bomb out if there's been an error and we're stopped
                if (!_isRunning)
                {
                    // Results that arrive after Stop are dropped, so a stopped subscription's
                    // cache stays empty.
                    return;
                }

                _headlineCache.AddHeadlinesToEnd(headlines);

                // Updated after adding, so the check below uses the feed's latest answer.
                _feedHasMorePages = isNextPageAvailable;

                // Note that none of the newly added headlines are to be sent back to the user right now ...
                // ... now see if the headlines currently requested from the feed are available:
                if (_currentRequestMostRecentHeadlineIndex > -1 && _currentRequestPageSize > 0)
                {
                    // Same rule as TryToReturnPage: keep fetching while the page is incomplete,
                    // the feed has more, and the cache has room.
                    if (_feedHasMorePages &&
                          _currentRequestMostRecentHeadlineIndex + _currentRequestPageSize > _headlineCache.HeadlineCount - 1 &&
                          !_headlineCache.IsFull)
                    {
                        // Still not got enough, so request more from the feed
                        // (perhaps we asked for a very large page last time - multiple pages at the previous large size would have been fine)
                        EmptyAction fireAndForget = () => NewsFeed.SearchGetNextPage(this.SubscriptionInfo);

                        fireAndForget.BeginInvoke(
                            result =>
                            {
                                fireAndForget.EndInvoke(result);
                            },
                            fireAndForget);
                    }
                    else
                    {
                        // Sends the page even if it is short, once the feed is exhausted or the
                        // cache is full.
                        headlinesToPassBackToUser = GetHeadlinesFromCache(_currentRequestMostRecentHeadlineIndex, _currentRequestPageSize);
                        _currentRequestMostRecentHeadlineIndex = -1;
                        _currentRequestPageSize = 0;
                    }
                }
            }

            if (headlinesToPassBackToUser != null)
            {
                InvokeNewsHeadlinesReady(headlinesToPassBackToUser);
            }
        }
    }
}
