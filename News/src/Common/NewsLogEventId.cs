using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace News.Common
{
    /// <summary>
    /// These constants are used with the logging tool box.  They should only be used from News.Common.ILog.
    /// Users of ILog should pass the appropriate value as the first argument.  All Event IDs must contains 4 digits.
    /// The first three digits correspond to the category of the message, while the last one corresponds to a 
    /// category-specific identifier.  Callers of ILog should never branch their code based on an event ID value.
    /// These are only general values used for grouping and filtering messages.
    /// </summary>
    public enum NewsLogEventId
    {
        /// <summary>
        /// Default is 0, so an unset NewsLogEventId reads as Default.
        /// </summary>
        Default = 0,

        // News system wide
        NewsFeedInitialized = 777,
        /// <summary>
        /// The first three digits give the category and the last one the item, so 2202 and 2203
        /// share category 220.
        /// </summary>
        NewsLoggerError = 2202,
        PerformanceCounterError = 2203,

        // News feed
        //------------------------------
        NewsFeedSearchGetFirstPageFailed = 2211,
        /// <summary>
        /// Feed operations use category 221 (2211-2218), and callback failures use 222 (2220-2223).
        /// </summary>
        NewsFeedSearchGetNextPageFailed = 2212,
        NewsFeedStartStreamingNewsFailed = 2213,
        NewsFeedStopStreamingNewsFailed = 2214,
        NewsFeedGetStoryFailed = 2215,
        NewsFeedRemoveSubscriptionFailed = 2216,
        NewsFeedLoadFilterTreesFailed = 2217,
        NewsFeedUserDoesNotHaveAccess = 2218,
        NewsFeedCallbackSearchResultsReadyFailed = 2220,
        NewsFeedCallbackStreamingNewsReadyFailed = 2221,
        NewsFeedCallbackStoryReadyReadyFailed = 2222,
        NewsFeedInstrumentLookupError = 2223,


        // News feed: WCF connection
        NewsFeedWcfConnectionEstablished = 2230,
        /// <summary>
        /// WCF ids use category 223: 2230-2233 for the connection and 2234-2236 for its callback.
        /// </summary>
        NewsFeedWcfConnectionError = 2231,
        NewsFeedWcfConnectionRemoved = 2232,
        NewsFeedWcfDisposalError = 2233,
        NewsFeedWcfCallbackEstablished = 2234,
        NewsFeedWcfCallbackError = 2235,
        NewsFeedWcfCallbackRemoved = 2236,


        // News feed: Initialization
        NewsFeedInitializationError = 2241,
        /// <summary>
        /// Initialization ids use category 224.
        /// </summary>
        NewsFeedInitializationMachineNameNotInConfigError = 2242,
        NewsFeedInitializationConfigError = 2243,


        // News feed: ProviderConnection
        NewsFeedProviderConnectionCreation = 2250,
        /// <summary>
        /// Provider connection ids use category 225, from 2250 to 2258.
        /// </summary>
        NewsFeedProviderInitialConnectionCreation = 2251,
        NewsFeedProviderConnectionEstablished = 2252,
        NewsFeedProviderConnectionSummary = 2253,
        NewsFeedProviderConnectionRemove = 2254,
        NewsFeedProviderConnectionRemoveAll = 2255,
        NewsFeedProviderConnectionError = 2256,
        NewsFeedProviderAlertError = 2257,
        NewsFeedTimeoutRemovingAlert = 2258,


        // News Manager
        //-------------------------------------
        NewsManagerGoToPageFailed = 2260,
        /// <summary>
        /// Manager ids use category 226, from 2260 to 2265.
        /// </summary>
        NewsManagerFetchStoryFailed = 2261,
        NewsManagerAdjustFailed = 2262,
        NewsManagerStopStreamingFailed = 2263,
        NewsManagerStartStreamingFailed = 2264,

        NewsManagerFetchStoryWrongHtml = 2265,

        // AcquireMedia
        //--------------------------------------
        AcquireMediaLogMessage = 2299
    }
}
