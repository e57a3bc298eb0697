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

        // Names the new chart (Chart2) uses: a new order's single item, and the related stop loss and take profit.
        Basic = Primary, StopLoss = SecondaryStopLoss, TakeProfit = SecondaryTakeProfit,
        // The trade ticket (TradeTicket) names the primary item so.
        PrimaryOrder = Primary
    }
}
