/*
 * Declares a client for orders made of several legs, each given as an IOrderLegTradeParameters,
 * with calls to set up, place, change and cancel such an order. Unlike most of the other trade
 * interfaces here, it lists IOrderTradeBase but not IOrderTrade among its bases and declares no
 * events of its own.
 */
namespace Dalneza.Mits2.Communication.Clients.Trade
{
    public interface IMultiLegOrderTrade : Dalneza.Mits2.Communication.Clients.IOrderTradeBase, Dalneza.Mits2.Communication.Clients.ITrade, Dalneza.Mits2.Communication.Clients.INotifyConnectionStateChange, System.IDisposable
    {
        bool SetOrderInstrument(string account, Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters, Dalneza.Mits2.Communication.Clients.AllocationParameters allocationParameters, System.Collections.Generic.IEnumerable<Dalneza.Mits2.Communication.Clients.IOrderLegTradeParameters> orderLegs);

        bool RequestCancelOrder(string account, int linkId);

        bool RequestPlaceOrder(Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters, Dalneza.Mits2.Communication.Clients.AllocationParameters allocationParameters, System.Collections.Generic.IEnumerable<Dalneza.Mits2.Communication.Clients.IOrderLegTradeParameters> orderLegs);

        /// <summary>
        /// Both change and cancel address the order by linkId, but only RequestCancelOrder also
        /// takes an account.
        /// </summary>
        bool RequestChangeOrder(int linkId, Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters, System.Collections.Generic.IEnumerable<Dalneza.Mits2.Communication.Clients.IOrderLegTradeParameters> orderLegs);
    }
}
