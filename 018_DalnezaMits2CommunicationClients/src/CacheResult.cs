namespace Dalneza.Mits2.Communication.Clients
{
    public enum CacheResult
    {
        /// <summary>
        /// Zero means no result has been set.
        /// </summary>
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
        NeedToLoad = 6,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        InvalidArgs = 20,
        ItemFound = DataAlreadyCached,
        ItemNotFoundFromUpdate = 21,
        NoItemFound = 22,
        SubscribedToBannerAndAwaitingUpdate = 23,
        SubscribedToBannerAndNoItemReturned = 24,
        TransmitToServerFailed = 25,
    }
}
