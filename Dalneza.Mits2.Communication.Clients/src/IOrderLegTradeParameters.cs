/*
 * Pairs an order trade object with extended parameters for one leg.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public interface IOrderLegTradeParameters
    {
        IOrderTrade TradeObject { get; }

        ExtendedOrderParameters ExtendedOrderParameters { get;}
    }
}
