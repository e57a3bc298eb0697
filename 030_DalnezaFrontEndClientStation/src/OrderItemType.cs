namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Which slot of the ticket an order item fills; None means no slot.
    /// </summary>
    public enum OrderItemType
    {
        None,
        Primary, 
        SecondaryOco, 
        SecondaryTakeProfit, 
        SecondaryStopLoss,
        IfDoneSlave,
        Position,

        // Names the trade ticket (031) uses.
        PrimaryOrder = Primary,
        TakeProfit = SecondaryTakeProfit,
        StopLoss = SecondaryStopLoss
    }
}
