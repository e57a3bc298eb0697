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
        NeedToLoad = 6
    }
}
