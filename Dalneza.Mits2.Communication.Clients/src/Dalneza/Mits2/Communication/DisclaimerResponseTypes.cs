namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for disclaimer response types.
    /// </summary>
    public enum DisclaimerResponseTypes : byte
    {
        Unknown = 0,
        Seen = 1,
        Accepted = 2,
        Rejected = 3,
        Dismissed = 4,
        /// <summary>
        /// Count is not a response. It equals the number of defined values (5) and is one past
        /// Dismissed.
        /// </summary>
        Count,
        Undefined = Unknown,
        Trade = Accepted
    }
}
