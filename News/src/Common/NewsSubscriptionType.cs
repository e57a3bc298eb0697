/*
 * Lists three subscription kinds: Streaming, Historic and Story.
 */
using AcquireMedia.NewsEdge.API.News;

namespace News.Common
{
    public enum NewsSubscriptionType
    {
        Streaming, Historic, Story
    }
}
