/*
 * Pairs a subscription id with a batch of headlines as read-only event data.
 */
using News.Common;

namespace News.Feed.AcquireMedia
{
    public class StreamingNewsReadyEventArgs : System.EventArgs
    {
        private readonly string _subscriptionId;
        private readonly Headline[] _headlines;

        public StreamingNewsReadyEventArgs(string subscriptionId, Headline[] headlines)
        {
            _subscriptionId = subscriptionId;
            // The array reference is stored as given, so later changes to the caller's array show
            // through Headlines.
            _headlines = headlines;
        }

        public string SubscriptionId
        {
            get
            {
                return _subscriptionId;
            }
        }

        public Headline[] Headlines
        {
            get
            {
                return _headlines;
            }
        }
    }
}
