namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants that identify the status of an allocation key.
    /// </summary>
    [System.Serializable]
    public enum AllocationKeyStatus : int
    {
        /// <summary>
        /// Indicates that the allocation is not active.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// Indicates that the allocation status is active.
        /// </summary>
        Active = 1,

        /// <summary>
        /// Indicates that the allocation status is deleted.
        /// </summary>
        Deleted = 2,

        /// <summary>
        /// Indicates that the allocation status is a one-time status.
        /// </summary>
        OneTime = 3,

        /// <summary>
        /// Indicates that the allocation status is related.
        /// </summary>
        Related = 4,
        Unknown = -1,

        // Names the client modules and AllocationKeyInfo use: the states above, and new states
        Terminated = 5,
        Open = 6,
        Locked = 7,
        Grouped = 8,
        Inherit = Active,
        PrimarySide = Related,
        Oversubscribed = Inactive,
        Undersubscribed = Deleted,
        Both = OneTime,
        Valid = Active,
        Free = Active,
        Invalid = Inactive,
        Archived = Deleted,
        OneTimeInactive = OneTime
    }
}
