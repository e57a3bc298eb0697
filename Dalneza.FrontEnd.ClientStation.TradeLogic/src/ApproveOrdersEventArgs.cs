using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    ///   Provides arguments for the <see cref="IOrderTradeLogic.ApproveOrders"/> Event.
    /// </summary>
    public class ApproveOrdersEventArgs : ApproveOrdersBaseEventArgs
    {
        /// <summary>
        ///   Creates a new instance of class.
        /// </summary>
        /// <param name="orderApproval">The object that controls the approval.</param>
        /// <param name="accountId">The account that is the object of the ApproveOrders Event.</param>
        /// <param name="instrumentData">The instrument that is the object of the ApproveOrders Event.</param>
        /// <param name="contractParameters">The cashflows and adjustment cashflows for the instrument, based on relative size.</param>
        /// <param name="order1">A Trigger Order or Primary Order that is the object of the ApproveOrders Event, or <see lang="null"/>.</param>
        /// <param name="order2">One of a pair of OCO Orders that are the object of the ApproveOrders Event, or <see lang="null"/>.</param>
        /// <param name="order3">One of a pair of OCO Orders that are the object of the ApproveOrders Event, or <see lang="null"/>.</param>
        /// <param name="relatedPosition">The position that is closed (reduced) or reversed.</param>
        /// <param name="allocationKey">An <see cref="AllocationKeyInfo"/> object for the selected <see cref="AllocationKeyInfo"/>, if any, or <see lang="null"/>.</param>
        /// <param name="positionBuildUp">True iff the order should build up positions from the backup account.</param>
        public ApproveOrdersEventArgs(IOrderApproval orderApproval, string accountId,
                                      InstrumentData instrumentData, ContractParameters contractParameters,
                                      OrderTradeData order1, OrderTradeData order2, OrderTradeData order3,
                                      PositionInfo relatedPosition, AllocationKeyInfo allocationKey, bool positionBuildUp) :
            base(orderApproval, accountId, instrumentData, contractParameters, relatedPosition, allocationKey, positionBuildUp)
        {
            // Any of the three orders may be null; which ones are set depends on whether this is a
            // single, trigger or OCO approval.
            Order1 = order1;
            Order2 = order2;
            Order3 = order3;
        }

        public OrderTradeData Order1 { get; private set; }
        public OrderTradeData Order2 { get; private set; }
        public OrderTradeData Order3 { get; private set; }
    }
}
