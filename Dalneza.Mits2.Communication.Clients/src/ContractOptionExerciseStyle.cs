namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants for contract option styles.
    /// </summary>
    public enum ContractOptionExerciseStyle : int
    {
        /// <summary>
        /// Indicates that the contract option style is undefined.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates that the foreign exchange option can be exercised at any time prior to expiration date.
        /// </summary>
        American = 1,

        /// <summary>
        /// Indicates that the foreign exchange option can be exercised only on the expiration date.
        /// </summary>
        European = 2,
    }
}
