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

        // Names the chart (010) uses: a new order's single item, and the related stop loss and take profit.
        Basic = Primary, StopLoss = SecondaryStopLoss, TakeProfit = SecondaryTakeProfit,
        // The trade ticket (031) names the primary item so.
        PrimaryOrder = Primary
    }
}
