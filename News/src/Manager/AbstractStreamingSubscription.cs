namespace News.Manager
{
    using System.ComponentModel;

    using News.Common;

    /// <summary>
    /// Subscription that provides a stream of headlines.
    /// </summary>
    internal abstract class AbstractStreamingSubscription : HeadlineSubscription
    {
        /// <summary>
        /// A callback from the news servers informing of new headlines.
        /// </summary>
        /// <param name="headlines">The news headlines.</param>
        public abstract void NewsFeed_StreamingNewsReady(Headline[] headlines);
       
        /// <summary>
        /// Adds only the feed callback contract; all state lives in the derived classes.
        /// </summary>
        protected AbstractStreamingSubscription(INewsFeed newsFeed, SubscriptionInfo subscriptionInfo, ILog logger, NewsSubscriptionQuery query, NewsHeadlinesReady newsHeadlinesReadyHandler, NewsErrorOccurred newsErrorHandler, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator)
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
        }
    }
}
