/*
 * Abstract base for a news subscription that keeps the subscription and user ids from a
 * SubscriptionInfo and turns exceptions into a NewsErrorOccurred event. Derived classes supply
 * reconnect handling and disposal. They can pass an exception to OnNewsErrorOccurred, which
 * classifies it by type and logs it at debug level through the service locator's ILog. It then
 * raises the event with this subscription's id in a one-element list and the exception message.
 */
using System;
using System.Collections.Generic;

using AcquireMedia.NewsEdge.API.News;

using News.Common;

using News.Feed.Common;


namespace News.Feed.AcquireMedia
{
    abstract class Subscription : IDisposable
    {
        private readonly string _subscriptionId;
        private readonly int _userId;

        internal abstract void NotifyReconnected();
        public abstract void Dispose();

        public event EventHandler<NewsErrorOccurredEventArgs> NewsErrorOccurred;

        public Subscription(SubscriptionInfo subscriptionInfo)
        {
            _subscriptionId = subscriptionInfo.SubscriptionId;
            _userId = subscriptionInfo.UserId;
        }

        /// <summary>
        /// The checks run in this order and the first matching exception type wins. Any exception
        /// that matches none of them is reported as SystemError.
        /// </summary>
        protected virtual void OnNewsErrorOccurred(Exception error)
        {
            NewsErrorType errorType;
            if (error is ConnectionFailureException)
            {
                errorType = NewsErrorType.RecoverableFeedDisconnectError;
            }
            else if(error is NoResultException)
            {
                errorType = NewsErrorType.NoResultError;
            }
            else if (error is QueryErrorException)
            {
                errorType = NewsErrorType.QueryError;
            }
            else if (error is RefineQueryErrorException)
            {
                errorType = NewsErrorType.RefineQueryError;
            }
            else
            {
                errorType = NewsErrorType.SystemError;
            }

            Singleton<ServiceLocator>.Instance.GetService<ILog>().Debug("News.Feed.AcquireMedia:: Subscription.OnNewsErrorOccurred() handling exception of class {0} as error type {1}", error.GetType(), errorType);
            
            NewsErrorOccurredEventArgs e = new NewsErrorOccurredEventArgs(SubscriptionAsList(), errorType, error.Message);
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler<NewsErrorOccurredEventArgs> handler = NewsErrorOccurred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public string SubscriptionId
        {
            get { return _subscriptionId; }
        }

        public int UserId
        {
            get { return _userId; }
        }

        /// <summary>
        /// A new single-item read-only list is built on each call, so callers cannot alter a shared
        /// instance.
        /// </summary>
        protected System.Collections.ObjectModel.ReadOnlyCollection<string> SubscriptionAsList()
        {
            return new System.Collections.ObjectModel.ReadOnlyCollection<string>(new List<string> { SubscriptionId });
        }
    }
}
