/*
 * Result codes for cache requests. The base values run from 0 to 5 and further distinct values
 * from 6 to 15. Most other names are aliases, so comparing with any alias also matches every other
 * name of that number. A switch also cannot list two names of one value as separate cases.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum CacheResult
    {
        None = 0,
        RequestSent = 1,
        DataAlreadyCached = 2,
        Error = 3,
        NoAccess = 4,
        Postponed = 5,

        // Other names the caches use
        Pending = RequestSent,
        UpdateCall = RequestSent,
        AlreadyUpToDate = DataAlreadyCached,
        CachedAndUpToDate = DataAlreadyCached,
        CommandError = Error,
        RequestRejected = NoAccess,
        RequestPostponed = Postponed,
        /// <summary>
        /// New codes need an unused number, because C# accepts a duplicate enum value without error
        /// and the new name would quietly become an alias.
        /// </summary>
        NeedToLoad = 6,
        NotConnected = 7,
        NotFound = 8,
        InvalidParameters = 9,
        Success = 10,
        ItemNotFoundFromUpdate = 11,
        SubscribedToBannerAndNoItemReturned = 12,
        Expired = 13,
        ProcessingError = 14,
        RequestTimedOut = 15,

        // Names the client modules use for the results above
        Undefined = None,
        /// <summary>
        /// The names from here on add no new values. Started and the other in-progress names all
        /// equal RequestSent (1).
        /// </summary>
        Started = RequestSent,
        AwaitingData = RequestSent,
        DataIncomming = RequestSent,
        SubscriptionAndSnapshot = RequestSent,
        SubscribedToBannerAndAwaitingUpdate = RequestSent,
        CachedPositionsListIsBeingRefreshed = RequestSent,
        CachedData = DataAlreadyCached,
        DataAvailable = DataAlreadyCached,
        ItemFound = DataAlreadyCached,
        Snapshot = DataAlreadyCached,
        CachedPositionsListSent = DataAlreadyCached,
        Failed = Error,
        RequestError = Error,
        CacheRequestError = Error,
        InternalError = Error,
        RequestNotSend = Error,
        TransmitToServerFailed = Error,
        AccessDenied = NoAccess,
        NotAuthorized = NoAccess,
        CacheRequestFailed = NoAccess,
        UnableToSubscribeSnapshot = NoAccess,
        OperationCanceled = NoAccess,
        ServiceNotYetSubscribed = Postponed,
        NoConnection = NotConnected,
        ServerUnavailable = NotConnected,
        NoItemFound = NotFound,
        InvalidArgs = InvalidParameters,
        InvalidRequest = InvalidParameters
    }
}
