namespace News.Manager
{
    /// The <see cref="HeadlineCacheLimitMode"/> enumeration represents the mode that should
    /// be used to remove excess cached headlines if a limit is in force.
    internal enum HeadlineCacheLimitMode
    {
        /// <summary>
        /// Indicates that the headlines with the smallest indexes should be removed first.
        /// </summary>
        TruncateItemsFromStart,

        /// <summary>
        /// Indicates that the headlines with the largest indexes should be removed first.
        /// </summary>
        TruncateItemsFromEnd
    }
}
