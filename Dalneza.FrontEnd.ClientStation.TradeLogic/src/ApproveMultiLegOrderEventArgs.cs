using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Arguments of ApproveOrder event of MultiLegOrderTradeLogic.
	/// </summary>
	public class ApproveMultiLegOrderEventArgs : ApproveOrdersBaseEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ApproveMultiLegOrderEventArgs"/> class.
		/// </summary>
		/// <param name="orderApproval">The order approval interface.</param>
		/// <param name="accountId">The account id.</param>
        /// <param name="instrumentData">The instrument data.</param>
		/// <param name="order">The trade order.</param>
		/// <param name="relatedPosition">The related position.</param>
		/// <param name="allocationKey">The allocation key.</param>
		/// <param name="positionBuildUp">if set to <c>true</c> [position build up].</param>
        public ApproveMultiLegOrderEventArgs(IOrderApproval orderApproval, string accountId, InstrumentData instrumentData, MultiLegOrderApprovalData order, PositionInfo relatedPosition, AllocationKeyInfo allocationKey, bool positionBuildUp)
            : base(orderApproval, accountId, instrumentData, null, relatedPosition, allocationKey, positionBuildUp)
		{
            // The base receives null contract parameters, so ContractParameters is always null for
            // multi-leg approvals. Handlers must read this Order instead.
            Order = order;
		}

		/// <summary>
		/// Gets the trade order.
		/// </summary>
		/// <value>The trade order.</value>
		public MultiLegOrderApprovalData Order { get; private set; }
	}
}
