/*
 * Receives a news feed's output: search pages with a next-page flag, streamed headlines, stories,
 * and errors that name a read-only collection of subscription ids.
 */
using System.Collections.ObjectModel;

namespace News.Common
{
    public interface INewsFeedCallback
    {
        void SearchResultsReady(string subscriptionId, bool isNextPageAvailable, Headline[] headlines);
        void StreamingNewsReady(string subscriptionId, Headline[] headlines);
        void StoryReady(string subscriptionId, Story story);
        void ErrorOccurred(ReadOnlyCollection<string> subscriptionIds, NewsErrorType errorType, string errorMessage);
    }
}
