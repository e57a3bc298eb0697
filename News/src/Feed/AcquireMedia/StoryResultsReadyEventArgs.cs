/*
 * Pairs a fetched Story with the subscription id it answers; both are stored unchecked in the
 * constructor and fixed afterwards by the private setters.
 */
using News.Common;

namespace News.Feed.AcquireMedia
{
    /// <summary>
    /// A story fetched for one subscription.
    /// </summary>
    public class StoryResultsReadyEventArgs : System.EventArgs
    {
        public StoryResultsReadyEventArgs(string subscriptionId, Story story)
        {
            SubscriptionId = subscriptionId;
            Story = story;
        }

        public string SubscriptionId { get; private set; }
        public Story Story { get; private set; }
    }
}
