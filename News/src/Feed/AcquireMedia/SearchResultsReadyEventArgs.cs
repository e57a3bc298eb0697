using News.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// One page of a historic search. The headlines replace those shown before, so
    /// ClearExistingHeadlines is true for every page the search delivers.
    /// </summary>
    public class SearchResultsReadyEventArgs : System.EventArgs
    {
        public SearchResultsReadyEventArgs(string subscriptionId, bool clearExistingHeadlines, bool isNextPageAvailable, Headline[] headlines)
        {
            SubscriptionId = subscriptionId;
            ClearExistingHeadlines = clearExistingHeadlines;
            IsNextPageAvailable = isNextPageAvailable;
            Headlines = headlines;
        }

        public string SubscriptionId { get; private set; }
        public bool ClearExistingHeadlines { get; private set; }
        public bool IsNextPageAvailable { get; private set; }
        public Headline[] Headlines { get; private set; }
    }
}
