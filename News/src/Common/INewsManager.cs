using System;
using System.ComponentModel;
using System.Linq;

namespace News.Common
{
    /// <summary>
    /// Client-facing contract: after Initialize, subscriptions are addressed by the string id that
    /// StartSubscription or AdjustSubscription returns.
    /// </summary>
    public interface INewsManager
    {
        /// <summary>
        /// Receives the factory for the INewsFeed behind this manager; a NewsFeedCreator needs an
        /// ILog, and NullLog.Instance can serve where no logging is wanted.
        /// </summary>
        void Initialize(NewsFeedCreator newsFeedCreator);

        /// <summary>
        /// Starts a new news subscription for the requested query. If the callback is used to communicate with the current
        /// thread then a synchronizing object must be supplied.
        /// </summary>
        /// <param name="userId">The AD id of the user making the request.</param>
        /// <param name="query">The news query to execute.</param>
        /// <param name="pageSize">How many results to return on each page.</param>
        /// <param name="headlinesReadyCallback">The page of headlines callback.</param>
        /// <param name="errorCallback">The error callback.</param>
        /// <param name="synchronizingObject">An object on the current thread used to marshal the callback to the current thread.</param>
        /// <returns>Returns a user subscription.</returns>
        String StartSubscription(int userId, NewsSubscriptionQuery query, int pageSize, NewsHeadlinesReady headlinesReadyCallback,
            NewsErrorOccurred errorCallback, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator);

        /// <summary>
        /// Retrieves the next or previous page of news results.
        /// </summary>
        /// <param name="subscriptionId">The unique subscription identifier.</param>
        /// <param name="currentFirstItemId">The header id of the first news result currently displayed.</param>
        /// <param name="currentLastItemId">The header id of the last news result currently displayed.</param>
        /// <param name="direction">The direction to navigate.</param>
        /// <param name="pageSize">How many results to return on each page.</param>
        void GoToPage(String subscriptionId, String currentFirstItemId, String currentLastItemId,
            PageMoveDirection direction, int pageSize);

        /// <summary>
        /// Adjusts the query on an existing news subscription.
        /// </summary>
        /// <param name="userId">The AD id of the user making the request.</param>
        /// <param name="existingSubscriptionId"></param>
        /// <param name="newQuery">The new news query to execute.</param>
        /// <param name="pageSize">How many results to return on each page.</param>
        /// <param name="headlinesReadyCallback">The page of headlines callback.</param>
        /// <param name="errorCallback">The error callback.</param>
        /// <param name="synchronizingObject">The current thread to marshall callback to.</param>
        /// <returns>Returns a user subscription.</returns>
        String AdjustSubscription(int userId, String existingSubscriptionId, NewsSubscriptionQuery newQuery, int pageSize, 
            NewsHeadlinesReady headlinesReadyCallback, NewsErrorOccurred errorCallback, ISynchronizeInvoke synchronizingObject, 
            IInstrumentTranslator instrumentTranslator);

        /// <summary>
        /// Stops a subscription which removes it from memory.
        /// </summary>
        /// <param name="subscriptionId">The unique subscription identifier.</param>
        void StopSubscription(String subscriptionId);

        /// <summary>
        /// Fetches one story. The result goes to storyReadyCallback and failures go to
        /// storyErrorCallback, with synchronizingObject used as in StartSubscription.
        /// </summary>
        void FetchStory(int userId, string storyId, string providerId, NewsStoryParams storyParams, NewsStoryReady storyReadyCallback, NewsErrorOccurred storyErrorCallback, ISynchronizeInvoke synchronizingObject, IInstrumentTranslator instrumentTranslator);

        /// <summary>
        /// Call before the NewsManager is shutdown. This removes all callbacks from results being generated.
        /// The news feed implementor containing the WCF connection to AcquireMedia is closed.
        /// </summary>
        void Close();

        /// <summary>
        /// Returns one filter tree, of the same kinds INewsFeed.LoadFilterTrees returns keyed by
        /// FilterTreeType.
        /// </summary>
        NodeData GetTree(FilterTreeType type);
    }
}
