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

        // The trade ticket's (031) name: the primary with its take profit and stop loss.
        Standard = IfDoneOco
    }
}
