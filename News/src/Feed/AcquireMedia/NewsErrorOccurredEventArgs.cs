/*
 * Carries the subscription ids, error type and message of a feed error, set once in the
 * constructor and read-only afterwards because every setter is private.
 */
using System.Collections.ObjectModel;
using News.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// An error for one or more subscriptions, passed on to INewsFeedCallback.ErrorOccurred.
    /// </summary>
    public class NewsErrorOccurredEventArgs : System.EventArgs
    {
        /// <summary>
        /// Stores the arguments as given; none is checked for null.
        /// </summary>
        public NewsErrorOccurredEventArgs(ReadOnlyCollection<string> subscriptionIds, NewsErrorType errorType, string message)
        {
            SubscriptionIds = subscriptionIds;
            ErrorType = errorType;
            Message = message;
        }

        public ReadOnlyCollection<string> SubscriptionIds { get; private set; }
        public NewsErrorType ErrorType { get; private set; }
        public string Message { get; private set; }
    }
}
