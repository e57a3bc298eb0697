namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Look ahead data for caching
    /// </summary>
    public class CacheLookAheadData
    {
        /// <summary>
        /// Carries ids used to prefetch related data into the cache.
        /// </summary>
        public string AccountId { get; set; }
        public int OrderId { get; set; }
        public int PositionId { get; set; }
    }
}
