/*
 * Defines a disposable subscription identified by its SubscriptionId string.
 */
using System;

namespace News.Feed.Common
{
    public interface ISubscription : IDisposable
    {
        String SubscriptionId { get; }
    }
}
