namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Primary is a single order; the other modes add linked orders.
    /// </summary>
    public enum OrderTradeLogicMode
    {
        Primary, IfDoneOco, Oco, StopLossTakeProfitOnly
    }
}
