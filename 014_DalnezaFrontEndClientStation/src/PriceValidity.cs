namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Values are in use for dual pricing.
    /// </summary>
    public enum PriceValidity
    {
        /// <summary>
        /// Valid is the default value, 0, so an unset field reads as Valid.
        /// </summary>
        Valid,
        Invalid,
        NoAccess,
        NoMarket,
        Pending
    }
}
