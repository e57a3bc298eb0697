/*
 * Serves as the base class for news subscriptions. It holds the feed, subscription info, logger,
 * error handler and synchronizing object, and exposes one lock for derived classes to guard their
 * state. Feed errors pass through NewsFeed_NewsError to the error handler, using BeginInvoke when
 * the synchronizing object requires it. Headline asset strings are translated through the
 * instrument translator, on the synchronizing object's thread when one is set; lookup failures are
 * logged and become empty strings.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using News.Common;

namespace News.Manager
{
    internal abstract class Subscription
    {
        /// <summary>
        /// Exposed through Lock so derived classes guard their own state with this same object.
        /// </summary>
        private readonly object _lock = new object();
        private SubscriptionInfo _subscriptionInfo;
        private INewsFeed _newsFeed;
        private ILog _logger;
        private ISynchronizeInvoke _synchronizingObject;
        private NewsErrorOccurred _newsErrorHandler;
        IInstrumentTranslator _instrumentTranslator;

        protected Subscription(INewsFeed newsFeed, SubscriptionInfo subscriptionInfo, ILog logger, NewsErrorOccurred newsErrorHandler, ISynchronizeInvoke synchronizingObject,
            IInstrumentTranslator instrumentTranslator)
        {
            _newsFeed = newsFeed;
            _subscriptionInfo = subscriptionInfo;
            _logger = logger;
            _newsErrorHandler = newsErrorHandler;
            _synchronizingObject = synchronizingObject;
            _instrumentTranslator = instrumentTranslator;
        }

        public abstract void Stop();

        protected object Lock
        {
            get { return _lock; }
        }

        public SubscriptionInfo SubscriptionInfo
        {
            get { return _subscriptionInfo; }
        }

        protected INewsFeed NewsFeed
        {
            get { return _newsFeed; }
        }

        protected ILog Logger
        {
            get { return _logger; }
        }

        protected ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
        }

        public bool Started { get; set; }

        public void NewsFeed_NewsError(NewsErrorType errorType, string errorMessage, bool errorStopsSubscription)
        {
            InvokeNewsErrorOccurred(errorType, errorMessage, errorStopsSubscription);
        }

        protected void InvokeNewsErrorOccurred(NewsErrorType errorType, string errorMessage, bool errorStopsSubscription)
        {
            if (_newsErrorHandler != null)
            {
                // BeginInvoke does not wait, so the handler may run after this method returns.
                // Without a synchronizing object, or when already on its thread, the handler runs
                // inline.
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    SynchronizingObject.BeginInvoke(_newsErrorHandler, new object[] { errorType, errorMessage, errorStopsSubscription });
                }
                else
                {
                    _newsErrorHandler(errorType, errorMessage, errorStopsSubscription);
                }
            }
        }

        protected string TranslateInstruments(string instruments)
        {
            try
            {
                return _instrumentTranslator.MapAssets(instruments);
            }
            catch (Exception exc)
            {
              // Any exception from MapAssets is logged as a warning with the input string and
              // yields null instead of propagating.
              var  logMessage = string.Format(CultureInfo.InvariantCulture, "Error looking up instrument [{0}]", instruments);
                Logger.WarnException(NewsLogEventId.NewsFeedInstrumentLookupError, logMessage, exc);
                return null;
            }
        }

        

        private delegate void TranslateHeadlinesDelegate(Headline[] headlines);

        protected void TranslateHeadlines(Headline[] headlines)
        {
            // Unlike the error path, this uses the blocking Invoke whenever a synchronizing object
            // is set, without checking InvokeRequired, so translation finishes before the caller
            // continues.
            if (SynchronizingObject != null)
            {
                SynchronizingObject.Invoke(new TranslateHeadlinesDelegate(TranslateHeadlinesSyncronised), new object[] { headlines });
                return;
            }
            TranslateHeadlinesSyncronised(headlines);
        }

        private void TranslateHeadlinesSyncronised(Headline[] headlines)
        {
            foreach (var headline in headlines)
            {
                // A null from TranslateInstruments becomes an empty string, so this loop never
                // leaves Assets null.
                headline.Assets = TranslateInstruments(headline.Assets) ?? "";
            }
        }
       
    }
}
