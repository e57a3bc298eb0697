/*
 * Passes streamed headlines from the news feed to the user's handler while the subscription is
 * running. Start and Stop change a running flag and tell the feed to begin or end streaming, both
 * under the shared Lock. The feed's callback checks that flag under the same Lock and drops
 * batches that arrive when the subscription is not running. Paging is not supported.
 */
namespace News.Manager
{
    using System.ComponentModel;
    using System.Globalization;

    using News.Common;

    /// <summary>
    /// Subscription that provides a stream of assets-only headlines.
    /// </summary>
    internal class AssetsOnlySubscription : AbstractStreamingSubscription
    {
        /// <summary>
        /// Read and written only inside Lock; it decides whether a streamed batch is delivered or
        /// dropped.
        /// </summary>
        private bool _isRunning;

        public AssetsOnlySubscription(
            INewsFeed newsFeed,
            SubscriptionInfo subscriptionInfo,
            ILog logger,
            NewsSubscriptionQuery query,
            NewsHeadlinesReady newsHeadlinesReadyHandler,
            NewsErrorOccurred newsErrorHandler,
            ISynchronizeInvoke synchronizingObject,
            IInstrumentTranslator instrumentTranslator)
            : base(
                    newsFeed,
                    subscriptionInfo,
                    logger,
                    query,
                    newsHeadlinesReadyHandler,
                    newsErrorHandler,
                    synchronizingObject,
                    instrumentTranslator)
        {
        }

        /// <summary>
        /// Start subscription to provide news.
        /// </summary>
        /// <param name="pageSize">Number of headlines to be returned at a time.</param>
        public override void Start(int pageSize)
        {
            lock (Lock)
            {
                Logger.Debug("AssetsOnlySubscription.Start() for subscription: {0}", this.SubscriptionInfo);

                // Set inside the lock, so a feed callback waiting on Lock sees the subscription as
                // running once Start releases it.
                _isRunning = true;

                NewsFeed.StartStreamingNews(this.SubscriptionInfo, this.Query);
            }
        }

        /// <summary>
        /// Stop subscription from providing news.
        /// </summary>
        public override void Stop()
        {
            lock (Lock)
            {
                Logger.Debug("AssetsOnlySubscription.Stop() for subscription: {0}", this.SubscriptionInfo);

                // Cleared before streaming stops, so any callback that takes Lock afterwards
                // returns without delivering.
                _isRunning = false;

                NewsFeed.StopStreamingNews(this.SubscriptionInfo);

                NewsFeed.RemoveSubscription(this.SubscriptionInfo); 
            }
        }

        /// <summary>
        /// New headlines are ready from the news feed streaming subscription.
        /// </summary>
        /// <param name="headlines">Headlines to be passed to the user.</param>
        public override void NewsFeed_StreamingNewsReady(Headline[] headlines)
        {
            NewsHeadlinesReadyArgs headlinesToPassBackToUser = null;

            lock (Lock)
            {
                // A null batch is logged as null rather than as a length, and is still passed on
                // unchanged if the subscription is running.
                Logger.Trace(
                    "AssetsOnlySubscription.NewsFeed_StreamingNewsReady() for subscription: {0} - headlines: {1}",
                    this.SubscriptionInfo,
                    headlines == null ? null : headlines.Length.ToString(CultureInfo.InvariantCulture));

                if (!_isRunning)
                {
                    return;
                }

                // False means the user keeps the existing list and appends to it. The null page
                // reflects that streaming has no paging.
                headlinesToPassBackToUser = new NewsHeadlinesReadyArgs(headlines, false, null);
            }

            // Called outside the lock so the user's handler, whether run directly or through
            // SynchronizingObject, never runs while Lock is held.
            InvokeNewsHeadlinesReady(headlinesToPassBackToUser);
        }

        public override void GoToPage(string currentFirstItemId, string currentLastItemId, PageMoveDirection direction, int pageSize)
        {
            // Always throws, because this subscription keeps no cache or page positions to move
            // between.
            throw new System.NotImplementedException("Can't page an asserts-only subscription - only intended for streaming");
        }
    }
}
