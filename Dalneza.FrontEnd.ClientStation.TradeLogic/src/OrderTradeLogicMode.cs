namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Primary is a single order; the other modes add linked orders.
    /// </summary>
    public enum OrderTradeLogicMode
    {
        Primary, IfDoneOco, Oco, StopLossTakeProfitOnly,

        // Names the callers use: no related orders, and the if-done pair (take profit and stop loss).
        None = Primary, IfDone = IfDoneOco,

        // Names the new chart (Chart2) uses: one order, an OCO pair, an if-done order with its pair, and orders on a position.
        Single = Primary, OneCancelsOther = Oco, OneTriggersOneOrOther = IfDoneOco, ClosePosition = StopLossTakeProfitOnly,

        // The entry with both exit orders, as a trade idea places them.
        Execute = IfDoneOco,
        // The trade ticket's (TradeTicket) name: the primary with its take profit and stop loss.
        Standard = IfDoneOco
    }
}
