namespace Dalneza.Mits2.Communication.Clients
{
    // ReSharper disable once InconsistentNaming
    public enum TradeType {
        /// <summary>
        /// Normal is 0 and therefore the default.
        /// </summary>
        Normal = 0,
        Exercise = 1,
        Assigned = 2,

        // Names the client modules use: the types above, and the positions list's own types
        StopLoss = 3,
        TakeProfit = 4,
        DivTrade = 5,
        InvalidTradeType = -1,
        None = Normal,
        NewOrder = Normal,
        Assign = Assigned,
        Assignment = Assigned,
    }

}
