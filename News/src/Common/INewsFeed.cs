using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Xsl;

namespace News.Common
{
    /// <summary>
    /// Creates an instance of a INewsFeed implementor.
    /// </summary>
    /// <param name="newsCallback">The callback the news feed should communicate results to.</param>
    /// <param name="log">The log the news feed should use to log messages.</param>
    /// <returns>A instance of INewsFeed.</returns>
    public delegate INewsFeed NewsFeedCreator(INewsFeedCallback newsCallback, ILog log);

    /// <summary>
    /// Feed methods return no results; data and failures reach the INewsFeedCallback that
    /// NewsFeedCreator passed in, matched by subscription id. Dispose the feed when it is no longer
    /// needed.
    /// </summary>
    public interface INewsFeed : IDisposable
    {
        /// <summary>
        /// Searches using the specfied query.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        /// <param name="newsSubscriptionQuery">The query to return results for.</param>
        void SearchGetFirstPage(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery);

        /// <summary>
        /// Gets the next page of search results.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        void SearchGetNextPage(SubscriptionInfo subscriptionInfo);

        /// <summary>
        /// Starts streaming news for the specfied query.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        /// <param name="newsSubscriptionQuery">The query to return results for.</param>
        void StartStreamingNews(SubscriptionInfo subscriptionInfo, NewsSubscriptionQuery newsSubscriptionQuery);

        /// <summary>
        /// Stops streaming news for the specfied query.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        void StopStreamingNews(SubscriptionInfo subscriptionInfo);

        /// <summary>
        /// Gets the story.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        /// <param name="storyId">The story to look up.</param>
        [Obsolete("Use GetXmlStory")]
        void GetStory(SubscriptionInfo subscriptionInfo, String storyId);

        /// <summary>
        /// Gets the xml story.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        /// <param name="storyId">The story to look up.</param>
        void GetXmlStory(SubscriptionInfo subscriptionInfo, string storyId);

        /// <summary>
        /// Removes a user's subscription from the server. This is typically used when a user navigates away from the
        /// page.
        /// </summary>
        /// <param name="subscription">A user's subscription identifier.</param>
        void RemoveSubscription(SubscriptionInfo subscriptionInfo);

        /// <summary>
        /// Returns trees of the available search options.
        /// </summary>
        Dictionary<FilterTreeType, NodeData> LoadFilterTrees();

        /// <summary>
        /// Returns the story stylesheet as text; the compiled variant below returns it ready to
        /// run.
        /// </summary>
        string LoadNewsStoryXSLT();

        /// <summary>
        /// Returns an XslCompiledTransform, so callers can apply it without compiling the
        /// stylesheet themselves.
        /// </summary>
        XslCompiledTransform LoadNewsStoryXSLTCompiled();
    }
}
