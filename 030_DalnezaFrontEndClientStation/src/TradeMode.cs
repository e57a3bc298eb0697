namespace Dalneza.FrontEnd.ClientStation 
{ 
    /// <summary>
    /// Advanced and Orders select trading modes; None means no mode is set.
    /// </summary>
    public enum TradeMode
    {
        None,Advanced, Orders, QuoteResponse
    }
}
