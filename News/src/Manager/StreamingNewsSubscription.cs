/*
 * Keeps a bounded cache of streamed headlines for one subscription and serves pages from it. Start
 * clears the cache and asks the feed to stream. NewsFeed_StreamingNewsReady appends arriving
 * headlines and pushes the new ones while the client is viewing the page at the end of the cache.
 * GoToPage moves between pages, using the story IDs of the client's current page. All of these
 * share the base Lock, and results are passed to InvokeNewsHeadlinesReady only after the lock is
 * released.
 */
using System.Collections.Generic;
using System.ComponentModel;
using News.Common;
using System.Globalization;

namespace News.Manager
{
    internal class StreamingNewsSubscription : AbstractStreamingSubscription
    {
        private HeadlineCache _headlineCache;
        /// <summary>
        /// Set to false by Stop; headlines that arrive afterwards are discarded.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Page size from the last Start or GoToPage; it also sets the page size used when
        /// streaming new headlines.
        /// </summary>
        private int _lastRequestPageSize;
        /// <summary>
        /// Cleared when a served page does not reach the end of the cache, so new headlines are
        /// still cached but not pushed. Start, or paging back to the end, sets it again.
        /// </summary>
        private bool _streamNewHeadlinesToClient = true;

        public StreamingNewsSubscription(INewsFeed newsFeed, SubscriptionInfo subscriptionInfo, ILog logger,
                                         NewsSubscriptionQuery query, NewsHeadlinesReady newsHeadlinesReadyHandler,
                                         NewsErrorOccurred newsErrorHandler, ISynchronizeInvoke synchronizingObject,
                                         int cacheSizeLimit, IInstrumentTranslator instrumentTranslator)
            : base(newsFeed, subscriptionInfo, logger, query, newsHeadlinesReadyHandler, newsErrorHandler, synchronizingObject, instrumentTranslator)
        {
            // With TruncateItemsFromStart, items near index 0 are dropped when the limit is
            // reached and stored indices shift. GoToPage therefore finds pages by story ID rather
            // than by index.
            _headlineCache = new HeadlineCache(logger, cacheSizeLimit, HeadlineCacheLimitMode.TruncateItemsFromStart);
        }

        public override void Start(int pageSize)
        {
            lock (Lock)
            {
                Logger.Debug("StreamingNewsSubscription.Start() for subscription: {0}", SubscriptionInfo);
                // Each Start begins a fresh stream, so headlines cached by a previous run are
                // discarded.
                _headlineCache.Clear();
                _isRunning = true;
                _lastRequestPageSize = pageSize;
                _streamNewHeadlinesToClient = true;
                NewsFeed.StartStreamingNews(SubscriptionInfo, Query);
            }
        }

        public override void Stop()
        {
            lock (Lock)
            {
                Logger.Debug("StreamingNewsSubscription.Stop() for subscription: {0}", SubscriptionInfo);
                _isRunning = false;
                // Stop leaves the cache intact; only the next Start clears it.
                NewsFeed.StopStreamingNews(SubscriptionInfo);
                NewsFeed.RemoveSubscription(SubscriptionInfo);
            }
        }

        public override void GoToPage(string currentFirstItemId, string currentLastItemId, PageMoveDirection direction, int pageSize)
        {
            NewsHeadlinesReadyArgs response = null;
            lock (Lock)
            {
                Logger.Trace("StreamingNewsSubscription.GoToPage() for subscription: {0} - current page story IDs: {1} to {2}, direction: {3}", SubscriptionInfo, currentFirstItemId, currentLastItemId, direction);
                _lastRequestPageSize = pageSize;

                // An ID that is missing, or no longer in the cache, gives -1, and any paging
                // request then falls back to the latest page.
                int firstItemIndex = -1;
                if (!string.IsNullOrEmpty(currentFirstItemId))
                    firstItemIndex = _headlineCache.GetIndexForStoryId(currentFirstItemId);
                int lastItemIndex = -1;
                if (!string.IsNullOrEmpty(currentLastItemId))
                    lastItemIndex = _headlineCache.GetIndexForStoryId(currentLastItemId);

                if (firstItemIndex < 0 || lastItemIndex < 0)
                {
                    // Could not find a current item index for a stored ID - this will happen if the cache has been truncated.
                    // In this situation, return the latest page
                    Logger.Debug("Could not find current first or last items for streaming subscription: {0}, likely cache has been truncated. Cache size: {1}. Returning latest page to user.", SubscriptionInfo, _headlineCache.HeadlineCount);
                    direction = PageMoveDirection.FirstPage;
                }

                int firstIndexToReturn;
                int actualReturnPageSize = pageSize;
                // Indices grow towards the end of the cache, where headlines are appended:
                // PreviousPage moves to higher indices and NextPage to lower ones.
                switch (direction)
                {
                    case PageMoveDirection.PreviousPage:
                        // Example with 50 cached headlines and pageSize 10: lastItemIndex 49 takes
                        // this branch and 42 the next one, both giving first index 40, while 30
                        // returns items 31 to 40.
                        if (lastItemIndex >= _headlineCache.HeadlineCount - 1) // Beyond end of cache
                        {
                            Logger.Debug("Unexpected previous page beyond end of headline cache");
                            firstIndexToReturn = GetLatestPageFirstIndex(pageSize);
                        }
                        else if (lastItemIndex >= _headlineCache.HeadlineCount - pageSize) // At end of cache (We have no further stories in the cache)
                            firstIndexToReturn = GetLatestPageFirstIndex(pageSize);
                        else
                        {
                            // We are returning an existing page - de we have a full page of older stories?
                            firstIndexToReturn = lastItemIndex + 1;
                        }
                        break;

                    case PageMoveDirection.NextPage:
                        // Example with pageSize 10: firstItemIndex 3 returns only items 0 to 2,
                        // the short page before the current one, while firstItemIndex 25 returns
                        // items 15 to 24.
                        if (firstItemIndex == 0) // At start of cache
                        {
                            Logger.Debug("Unexpected next page beyond start of headline cache");
                            firstIndexToReturn = GetLatestPageFirstIndex(pageSize);
                        }
                        else
                        {
                            // We are returning an existing page - de we have a full page of newer stories?
                            if (firstItemIndex < pageSize)
                            {
                                firstIndexToReturn = 0;
                                actualReturnPageSize = firstItemIndex;
                            }
                            else
                                firstIndexToReturn = firstItemIndex - pageSize;
                        }
                        break;

                    // Keeps the current last item at the bottom of the page. For example,
                    // lastItemIndex 25 with pageSize 10 gives items 16 to 25, clamped to start at
                    // 0.
                    case PageMoveDirection.None:
                        // We are adding new items to a page - try to keep the same last stoy for paging ease.
                        firstIndexToReturn = lastItemIndex - pageSize + 1;
                        if (firstIndexToReturn < 0)
                            firstIndexToReturn = 0;
                        break;

                    // This case also serves the not-found fallback above. With fewer headlines
                    // than pageSize, the page starts at 0 and is short.
                    case PageMoveDirection.FirstPage:
                    default:
                        // Just return the lastest page
                        firstIndexToReturn = _headlineCache.HeadlineCount - pageSize;
                        if (firstIndexToReturn < 0)
                            firstIndexToReturn = 0;
                        break;
                }

                // The full-page size and the returned count are equal here, so the whole page is
                // returned. The page's IsStreaming flag then decides whether later headlines are
                // pushed.
                response = GetHeadlinesFromCache(firstIndexToReturn, actualReturnPageSize, actualReturnPageSize, true);
                if (response != null && response.Page != null)
                    _streamNewHeadlinesToClient = response.Page.IsStreaming;
            }
            // A null response, meaning an empty page, sends nothing to the handler.
            if (response != null)
                InvokeNewsHeadlinesReady(response);
        }

        /// <summary>
        /// Start of the last full page in the cache, clamped to 0 when there are fewer headlines
        /// than pageSize.
        /// </summary>
        private int GetLatestPageFirstIndex(int pageSize)
        {
            int firstIndex = _headlineCache.HeadlineCount - pageSize;
            if (firstIndex < 0)
                firstIndex = 0;
            return firstIndex;
        }

        /// <summary>
        /// Builds the paging info from the full page but returns only its last returnLastItemCount
        /// headlines; a full page of 10 with a count of 3 drops the first 7. hasPreviousPage is
        /// true when items exist beyond the page's end, so a page reaching the end is marked
        /// streaming. Returns null for an empty page.
        /// </summary>
        private NewsHeadlinesReadyArgs GetHeadlinesFromCache(int fullPageFirstItemIndex, int fullPageSize, int returnLastItemCount, bool isNewPage)
        {
            IList<Headline> headlines= _headlineCache.GetPage(fullPageFirstItemIndex, fullPageSize);
            if (headlines.Count > 0)
            {
                string firstStoryId = headlines[0].Id;
                string lastStoryId = headlines[headlines.Count - 1].Id;
                bool hasPreviousPage = fullPageFirstItemIndex + fullPageSize < _headlineCache.HeadlineCount;
                bool hasNextPage = fullPageFirstItemIndex > 0;
                Logger.Trace("StreamingNewsSubscription.GetHeadlinesFromCache: Page start index: " + fullPageFirstItemIndex + ", hasPreviousPage: " + hasPreviousPage + ", hasNextPage: " + hasNextPage);

                bool isStreaming = !hasPreviousPage;
                var headlinesToReturn = new List<Headline>(headlines);
                if (returnLastItemCount < headlinesToReturn.Count)
                    headlinesToReturn.RemoveRange(0, headlinesToReturn.Count - returnLastItemCount);
                PageData pageData = new PageData(firstStoryId, lastStoryId, isStreaming, hasPreviousPage, hasNextPage);

                return new NewsHeadlinesReadyArgs(headlinesToReturn, isNewPage, pageData);
            }
            return null;
        }

        public override void NewsFeed_StreamingNewsReady(Headline[] headlines)
        {
            NewsHeadlinesReadyArgs response = null;
            // Translation runs before Lock is taken, so the blocking marshal through
            // SynchronizingObject never happens while the lock is held.
            TranslateHeadlines(headlines);
            lock (Lock)
            {
                Logger.Trace("StreamingNewsSubscription.NewsFeed_StreamingNewsReady() for subscription: {0} - headlines: {1}", 
                    SubscriptionInfo, headlines == null ? (string) null : headlines.Length.ToString(CultureInfo.InvariantCulture));
                if (!_isRunning)
                    return;

                bool wasEmpty = _headlineCache.IsEmpty;
                // Only the headlines the cache reports as added count towards what is pushed.
                List<Headline> newHeadlines = _headlineCache.AddHeadlinesToEnd(headlines);
                if (_streamNewHeadlinesToClient)
                {
                    // Return the latest page from the start of the cache, with appropriate paging info
                    int maxToReturn = _lastRequestPageSize;
                    // Example: page size 10, 3 new headlines and 25 cached give a full page of
                    // items 15 to 24, and only its last 3 are sent. With 4 cached, the page is
                    // items 0 to 3. wasEmpty marks the first batch as a new page.
                    int headlinesCount = newHeadlines.Count < maxToReturn ? newHeadlines.Count : maxToReturn;
                    int startIndex = _headlineCache.HeadlineCount < maxToReturn ? _headlineCache.HeadlineCount : maxToReturn;
                    response = GetHeadlinesFromCache(_headlineCache.HeadlineCount - startIndex, startIndex, headlinesCount, wasEmpty);
                }
            }
            if (response != null)
                InvokeNewsHeadlinesReady(response);
        }
    }
}
