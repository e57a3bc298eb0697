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
        Pending,

        // Further members the callers use.
        BestPriceAllowed,
        Correct,
        Executable,
        IsValid,
        Live,
        NoValidPrice,
        Normal,
        NotApplicable,
        OK,
        PriceOk,
        Suspend,
        Undefined,
        Unknown,

        // A tradeable price is a valid one (PriceAid.PriceTypeToPriceValidity gives Valid for live prices).
        Tradeable = Valid,

        // The actual price of an order, as the TradeMaker order panel shows it, is a valid one.
        Actual = Valid,

        // An order price that takes no validity from a quote (OrderTradeLogic gives limit and stop orders None) is a valid one.
        None = Valid,
    }
}
