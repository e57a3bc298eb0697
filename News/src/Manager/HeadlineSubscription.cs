namespace News.Manager
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using News.Common;

    /// <summary>
    /// Specifically handles subscriptions which have notificatons of headline updates.
    /// </summary>
    internal abstract class HeadlineSubscription : Subscription
    {
        /// <summary>
        /// May be null; delivery is then skipped.
        /// </summary>
        private readonly NewsHeadlinesReady _newsHeadlinesReadyHandler;

        /// <summary>
        /// Starts a subscription to provide news.
        /// </summary>
        /// <param name="pageSize">Headline receive batch size.</param>
        public abstract void Start(int pageSize);

        /// <summary>
        /// Change the current page in a historic search subscription.
        /// </summary>
        /// <param name="currentFirstItemId">Current first item story ID for subscription (or null).</param>
        /// <param name="currentLastItemId">Current last item story ID for subscription (or null).</param>
        /// <param name="direction">Direction in which to go to the page (next or previous).</param>
        /// <param name="pageSize">Maximum number of headlines to be returned at a time.</param>
        public abstract void GoToPage(string currentFirstItemId, string currentLastItemId, PageMoveDirection direction, int pageSize);

        /// <summary>
        /// Gets data used to query history.
        /// </summary>
        public NewsSubscriptionQuery Query { get; private set; }

        protected HeadlineSubscription(INewsFeed newsFeed, SubscriptionInfo subscriptionInfo, ILog logger, NewsSubscriptionQuery query, NewsHeadlinesReady newsHeadlinesReadyHandler, NewsErrorOccurred newsErrorHandler, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
            : base(newsFeed, subscriptionInfo, logger, newsErrorHandler, synchronizingObject, instrumentTranslator)
        {
            Query = query;
            _newsHeadlinesReadyHandler = newsHeadlinesReadyHandler;
        }

        /// <summary>
        /// Invoke the callback for 'new headlines are here'.
        /// </summary>
        /// <param name="args">Arguments with the headlines to return to the user.</param>
        protected void InvokeNewsHeadlinesReady(NewsHeadlinesReadyArgs args)
        {
            if (_newsHeadlinesReadyHandler != null)
            {
                // When a synchronizing object needs marshalling, the handler runs later on its
                // thread through BeginInvoke; otherwise it runs at once on the caller's thread.
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // The array order has to match the NewsHeadlinesReady parameters: headlines,
                    // clear flag, page.
                    SynchronizingObject.BeginInvoke(_newsHeadlinesReadyHandler, new object[] { args.Headlines, args.ClearExistingHeadlines, args.Page });
                }
                else
                {
                    _newsHeadlinesReadyHandler(args.Headlines, args.ClearExistingHeadlines, args.Page);
                }
            }
        }
    }

    /// <summary>
    /// Arguments with the headlines to return to the user.
    /// </summary>
    internal class NewsHeadlinesReadyArgs
    {
        /// <summary>
        /// List of headlines to return to the customer
        /// </summary>
        public IList<Headline> Headlines { get; private set; }

        /// <summary>
        /// Whether the caller should clear its existing list first
        /// </summary>
        public bool ClearExistingHeadlines { get; private set; }

        /// <summary>
        /// Page information for user (if paging is needed)
        /// </summary>
        public PageData Page { get; private set; }

        /// <summary>
        /// clearExistingHeadlines true tells the user to replace the shown list; page is null for
        /// streamed batches.
        /// </summary>
        public NewsHeadlinesReadyArgs(IList<Headline> headlines, bool clearExistingHeadlines, PageData page)
        {
            Headlines = headlines;
            ClearExistingHeadlines = clearExistingHeadlines;
            Page = page;
        }
    }
}
