namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Defines the base value of calculation.
    /// </summary>
    public enum ProfitLossRelation
    {
        /// <summary>
        /// There is no base value.
        /// </summary>
        None,
        /// <summary>
        /// The base value is price as defined in the order.
        /// </summary>
        Order,
        /// <summary>
        /// The base value is positions value.
        /// </summary>
        Position,

        // Further members the callers use.
        Between,
        EntryOrderProfitLoss,
        FromOrder,
        FromParent,
        Nothing,
        PositionProfitLoss,
    }
}
