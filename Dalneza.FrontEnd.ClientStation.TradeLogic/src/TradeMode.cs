namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Advanced and Orders select trading modes; None means no mode is set.
    /// </summary>
    public enum TradeMode
    {
        None,Advanced, Orders, QuoteResponse,
        Trade = Advanced, Order = Orders,

        // Further names the forex windows use: a market trade is the Advanced mode, an order the Orders mode.
        QuickTrade = Advanced,
        SingleInstrumentSimpleNoTimeout = Advanced,
        PlaceOrder = Orders,
        SingleInstrumentWithPreviewNoTimeout = Orders,

        // Names the trade ticket (TradeTicket) uses: the direct spot trade is the Advanced mode.
        Direct = Advanced,
        Normal = Advanced,
        // Names the futures ticket uses: the spot (market) trade and the advanced order.
        Spot = Advanced,
        AdvancedOrder = Orders
    }
}
