/*
 * Declares a delegate that takes an EventHandler<T> callback, where T must derive from EventArgs.
 */
using System;

namespace News.Feed.AcquireMedia
{
    public delegate void SynchronousEventCall<T>(EventHandler<T> callbackEventHandler) where T : EventArgs;
}
