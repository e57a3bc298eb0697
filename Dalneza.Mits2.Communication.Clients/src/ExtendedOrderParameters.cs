/*
 * Bundles the order, its allocation and two request flags into one object. The constructor sets
 * every value, and the private setters keep them fixed from then on.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public class ExtendedOrderParameters
    {
        public ExtendedOrderParameters(
            OrderParameters orderParameters,
            AllocationParameters allocationParameters, 
            bool joinRequest,
            bool tradeTicketRequest)
        {
            OrderParameters = orderParameters;
            AllocationParameters = allocationParameters;
            JoinRequest = joinRequest;
            TradeTicketRequest = tradeTicketRequest;
        }

        public OrderParameters OrderParameters { get; private set; }
        public AllocationParameters AllocationParameters { get; private set; }
        public bool JoinRequest { get; private set; }
        public bool TradeTicketRequest { get; private set; }
    }
}
