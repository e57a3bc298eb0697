namespace Dalneza.Mits2.Communication.Clients.Trade
{
    internal abstract class TradeBase : ConnectionSubObject
    {
        protected TradeBase(Internal.IConnectionInternal connection) : base(connection) { }
    }
}
