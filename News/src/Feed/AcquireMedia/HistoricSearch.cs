/*
 * Runs one paged historical news search on a NewsEdge session for one subscription and republishes
 * each page through SearchResultsReady. The constructor checks its inputs, builds the filter
 * string and encoded wire list from the query, creates the session's search object with a
 * 50-headline page size, attaches to its Completed event and counts the subscription in a
 * performance counter. GetFirstPage converts the query's UTC dates into the server's time zone and
 * starts the search, and GetNextPage asks for the following page. Each completion goes to a
 * thread-pool worker that either reports the error or reverses the page, converts the headlines
 * with the same time-zone shifter and raises SearchResultsReady. Dispose detaches from and
 * disposes the search object and undoes the counter increment only once.
 */
namespace News.Feed.AcquireMedia
{
    using System;
    using System.Collections.Generic;
    using global::AcquireMedia.NewsEdge.API.News;
    using News.Common;
    using News.Feed.Common;
    using News.Feed.Common.Exception;
    using Singleton = News.Feed.Common.Singleton<Feed.Common.ServiceLocator>;
    using Counters = News.Feed.Common.Singleton<Feed.Common.PerformanceCounters>;


    /// <summary>
    /// Object is used to get news from historical pool.
    ///  </summary>
    internal class HistoricSearch : Subscription
    {
        /// <summary>
        /// News session
        /// </summary>
        private NewsEdgeSession _newsTrade;

        /// <summary>
        /// Search object is used for making news request from the server
        /// and handling given results.
        /// </summary>
        private IHistoricalSearch _searchObject;

        /// <summary>
        /// HistoricalSubscription query
        /// </summary>
        private readonly NewsSubscriptionQuery _query;

        /// <summary>
        /// Filter string
        /// </summary>
        private readonly string _filter;

        /// <summary>
        /// Encoded news sources.
        /// </summary>
        private readonly string _includedWires;

        /// <summary>
        /// Shifts timestamps between UTC and the server's zone by the configured minute offset,
        /// with or without daylight saving; the same instance converts the query range on the way
        /// out and the headline times on the way back.
        /// </summary>
        private TimeZoneChanger _tzInfo;

        /// <summary>
        /// Raised on a thread-pool thread, once for each page that arrives without error; errors go
        /// to the base class's error path instead.
        /// </summary>
        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newsTrade">News trade object.</param>
        /// <param name="subscriptionInfo">Subscription info object</param>
        /// <param name="query">
        /// News query.
        /// <remarks>
        /// The "toDate" is always specified. The difference between
        /// "toDate" and "fromDate" is no more than 30 days.
        /// The "FromDate" chould NEVER be null.
        /// </remarks>
        /// </param>
        /// <param name="settings">AM connection settings</param>
        internal HistoricSearch(NewsEdgeSession newsTrade, SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery query, Common.AMConnectionSettings settings)
            : base(subscriptionInfo)
        {
            // Every check runs before the search object is created or the counter touched, so a
            // rejected construction leaves the subscription count unchanged.
            if (newsTrade == null)
            {
                throw new ArgumentNullException("newsTrade", "Parameter 'newsTrade' is null.");
            }
            if (subscriptionInfo == null)
            {
                throw new ArgumentException("Parameter 'subscriptionInfo' is null.", "subscriptionInfo");
            }
            if (string.IsNullOrEmpty(subscriptionInfo.SubscriptionId))
            {
                throw new ArgumentException("Parameter 'subscriptionId' is null or empty.", "subscriptionInfo");
            }
            if (query == null)
            {
                throw new ArgumentNullException("query", "Parameter 'query' is null.");
            }
            // Only FromDate is checked here; GetFirstPage also reads ToDate.Value, which throws
            // InvalidOperationException if ToDate has no value.
            if (!query.FromDate.HasValue)
            {
                throw new ArgumentException("Parameter 'query.FromDate' is null.", "query");
            }
            if (settings == null)
            {
                throw new ArgumentException("Parameter 'settings' is null.");
            }

            this._tzInfo = new TimeZoneChanger(settings.TimestampAdjustmentMinutes, settings.TimestampObservesDaylightSaving);

            this._filter = FilterString.FilterStringBuilder.Build(query);

            // The length limit comes from the live server info; for example, with a maximum of
            // 1000, a 1001-character filter throws FilterException, and the message includes the
            // whole filter.
            if (this._filter.Length > newsTrade.ServerInfo.FilterMaxLength)
            {
                throw new FilterException("Filter string is invalid, length {0}, max length {1}, Filter string {2}.",
                    this._filter.Length,
                    newsTrade.ServerInfo.FilterMaxLength,
                    this._filter);
            }

            // Merges the included and excluded sources against the source tree into one wire-code
            // string; an empty result is accepted here, but it makes GetFirstPage and GetNextPage
            // log and return without searching.
            this._includedWires =
                SourcesEncoding.Encode(query.Sources, query.SourcesExcluded, DataStructureResources.Instance.Sources.NodeTree);

            this._newsTrade = newsTrade;
            this._query = query;
            this._searchObject = this._newsTrade.CreateHistoricalSearch();
            // Pages hold at most 50 headlines, and the handler is attached before any search can
            // be started, so no completion is missed.
            this._searchObject.HeadlineLimit = 50;
            this._searchObject.Completed += this.OnSearchResult;

            // Increment number of subscriptions
            if (Counters.Instance.HistoricalSubscriptionCount != null)
            {
                // Paired with the single Decrement in Dispose, which only runs while _searchObject
                // is still set.
                Counters.Instance.HistoricalSubscriptionCount.Increment();
            }
        }

        /// <summary>
        /// Requests first page of news data from the service.
        /// </summary>
        public void GetFirstPage()
        {
            Singleton.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: HistoricalSearch.GetFirstPage(), subscriptionId = {0}, filter = {1}, fromDate = {2}, toDate = {3}, _includedWires = {4}.",
                this.SubscriptionId, this._filter, this._query.FromDate, this._query.ToDate, this._includedWires);

            // With no wires the call logs at Info level and returns; no search starts and neither
            // event fires, so the subscriber gets no reply to this request.
            if (string.IsNullOrEmpty(this._includedWires))
            {
                Singleton.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedUserDoesNotHaveAccess, "Unable to start historic search '{0}' for user '{1}' as no news wires are specified. Does user have access to any news?", this.SubscriptionId, this.UserId);
                return;
            }

            // In AM timezone!
            var fromDateAm = this._tzInfo.FromUTC(this._query.ToDate.Value);
            // The names are crossed: toDateAm holds the converted FromDate and fromDateAm the
            // converted ToDate, so Range below still receives start = FromDate and end = ToDate in
            // server time.
            var toDateAm = this._tzInfo.FromUTC(this._query.FromDate.Value);

            this._searchObject.FilterString = this._filter;
            this._searchObject.IncludeWireCodes(this._includedWires);
            this._searchObject.Range(toDateAm, fromDateAm);
            // Returns at once; the page arrives later through OnSearchResult.
            this._searchObject.StartAsync(null);
        }

        /// <summary>
        /// Request the next page of news data from the service.
        /// </summary>
        public void GetNextPage()
        {
            Singleton.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: HistoricalSearch.GetNextPage(), _subscriptionId = {0}.", this.SubscriptionId);

            if (string.IsNullOrEmpty(this._includedWires))
            {
                Singleton.Instance.GetService<ILog>().Info(NewsLogEventId.NewsFeedUserDoesNotHaveAccess, "Unable to start historic search '{0}' for user '{1}' as no news wires are specified. Does user have access to any news?", this.SubscriptionId, this.UserId);
                return;
            }

            // Continues the search begun by GetFirstPage; results come back through the same
            // Completed handler and worker.
            this._searchObject.StartNextPageAsync(null);
        }

        private void OnSearchResult(object sender, HistoricalSearchCompletedEventArgs eventArgs)
        {
            Singleton.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: HistoricalSearch.OnSearchResult(), received headlines from subscription: {0}",
                this.SubscriptionId);
            // BeginInvoke runs SearchResultsAsyncWorker on a thread-pool thread so the search
            // object's callback returns at once; no EndInvoke is ever called, so the worker has to
            // catch and log its own exceptions.
            new SearchResultsHandler(this.SearchResultsAsyncWorker).BeginInvoke(eventArgs.Error, eventArgs.IsNextPageAvailable, eventArgs.Headlines, null, null);
        }

        private delegate void SearchResultsHandler(Exception error, bool isNextPageAvailable, List<IHeadline> headlines);
        private void SearchResultsAsyncWorker(Exception error, bool isNextPageAvailable, List<IHeadline> headlines)
        {
            try
            {
                if (error != null)
                {
                    // On error, no headlines are converted and SearchResultsReady is not raised
                    // for this completion.
                    OnNewsErrorOccurred(error);
                    return;
                }

                if (headlines != null)
                {
                    // Reverses in place within this page only: a page delivered as [c, b, a]
                    // reaches subscribers as [a, b, c], while the order of the pages stays as they
                    // arrive. A null list is passed on to the converter unchanged.
                    headlines.Reverse();
                }

                var newData = new SearchResultsReadyEventArgs(
                    this.SubscriptionId,
                    true,
                    isNextPageAvailable,
                    Utilities.AcquireHeadlineToNewsHeadline(false, headlines, _tzInfo).ToArray());

                OnSearchResultsReady(newData);
            }
            catch (Exception err)
            {
                // Exceptions from the headline conversion or from any SearchResultsReady handler
                // end here and are logged instead of being lost on the worker thread.
                Singleton.Instance.GetService<ILog>().ErrorException(NewsLogEventId.NewsFeedCallbackSearchResultsReadyFailed, "Exception informing subscription about historic headlines or error", err);
            }
        }

        internal override void NotifyReconnected()
        {
            // NewsEdge Historical Search will automatically handle a reconnect for us
        }

        /// <summary>
        /// Fires the event SearchResultsReady.
        /// </summary>
        protected virtual void OnSearchResultsReady(SearchResultsReadyEventArgs e)
        {
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot cause a NullReferenceException.
            var handler = SearchResultsReady;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Dispose events source in the right way.
        /// </summary>
        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called by method Dispose.
        /// </summary>
        /// <param name="disposing">It is true if it is called by method Dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Singleton.Instance.GetService<ILog>().Trace("News.Feed.AcquireMedia:: HistoricalSearch.Dispose(), Releasing subscription '{0}'",
                    this.SubscriptionId);

                // Only a call with disposing true releases anything; the finalizer path, if any,
                // does nothing here.
                this._newsTrade = null;

                if (this._searchObject != null)
                {
                    // The handler is removed before the search object is disposed, so later
                    // completions from it no longer reach this instance.
                    this._searchObject.Completed -= this.OnSearchResult;
                    this._searchObject.Dispose();
                    this._searchObject = null;

                    // Decrement number of subscriptions
                    if (Counters.Instance.HistoricalSubscriptionCount != null)
                    {
                        // Because _searchObject is cleared above, a second Dispose skips this
                        // block and the counter is decremented only once per instance.
                        Counters.Instance.HistoricalSubscriptionCount.Decrement();
                    }
                }
            }
        }

        #endregion
    }
}
