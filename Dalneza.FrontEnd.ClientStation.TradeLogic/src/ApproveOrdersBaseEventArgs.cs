using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Arguments of ApproveOrder event of Order Trade logic and Multi-leg Order Trade Logic.
	/// </summary>
	public abstract class ApproveOrdersBaseEventArgs : CancelEventArgs
	{
	    /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="orderApproval">The order approval interface.</param>
        /// <param name="accountId">The account id.</param>
        /// <param name="instrumentData">The instrument data.</param>
		/// <param name="contractParameters">The contract parameters.</param>
        /// <param name="relatedPosition">The related position.</param>
        /// <param name="allocationKey">The allocation key.</param>
        /// <param name="positionBuildUp">if set to <c>true</c> [position build up].</param>
		protected ApproveOrdersBaseEventArgs(IOrderApproval orderApproval, string accountId, InstrumentData instrumentData, ContractParameters contractParameters, PositionInfo relatedPosition, AllocationKeyInfo allocationKey, bool positionBuildUp)
		{
			// Arguments are stored as given, with no null checks. After construction, handlers can
			// only change Pending and the inherited Cancel flag. ContractParameters is null when
			// the event comes from a multi-leg approval.
			OrderApproval = orderApproval;
			AccountId = accountId;
            Instrument = instrumentData;
			ContractParameters = contractParameters;
			RelatedPosition = relatedPosition;
            AllocationKey = allocationKey;
            PositionBuildUp = positionBuildUp;
		}

		/// <summary>
		/// Gets or sets a value indicating whether fetch is pending.
		/// </summary>
		public bool Pending { get; set; }

		/// <summary>
		/// Gets the order approval interface.
		/// </summary>
		public IOrderApproval OrderApproval { get; private set; }

		/// <summary>
		/// Gets the account ID.
		/// </summary>
		public string AccountId { get; private set; }

		/// <summary>
		/// Gets the allocation key.
		/// </summary>
        /// <value>The allocation key.</value>
        public AllocationKeyInfo AllocationKey { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this order is a part of position build-up.
        /// </summary>
		public bool PositionBuildUp { get; private set; }

		/// <summary>
		/// Gets the instrument data.
		/// </summary>
        public InstrumentData Instrument { get; private set; }

		/// <summary>
		/// Gets the contract parameters.
		/// </summary>
		/// <value>The contract parameters.</value>
		public ContractParameters ContractParameters { get; private set; }

		/// <summary>
		/// Gets the related position.
		/// </summary>
		public PositionInfo RelatedPosition { get; private set; }
	}

    /// <summary>
    /// Arguments of ApproveOrder event of Order Trade logic.
    /// </summary>
    public class ApproveOrderTradeEventArgs : ApproveOrdersBaseEventArgs
    {
        /// <summary>
		/// Initializes a new instance of the <see cref="ApproveOrderTradeEventArgs"/> class.
        /// </summary>
        /// <param name="orderApproval">The order approval interface.</param>
        /// <param name="accountId">The account id.</param>
		/// <param name="instrumentData">The instrument data.</param>
		/// <param name="contractParameters">The contract parameters.</param>
        /// <param name="order">The trade order.</param>
        /// <param name="relatedPosition">The related position.</param>
        /// <param name="allocationKey">The allocation key.</param>
        /// <param name="positionBuildUp">if set to <c>true</c> [position build up].</param>
        public ApproveOrderTradeEventArgs(IOrderApproval orderApproval, string accountId, InstrumentData instrumentData, ContractParameters contractParameters, OrderTradeData order, PositionInfo relatedPosition, AllocationKeyInfo allocationKey, bool positionBuildUp)
            : base(orderApproval, accountId, instrumentData, contractParameters, relatedPosition, allocationKey, positionBuildUp)
        {
            // This Order is single-order data. The multi-leg args carry an Order of a different
            // type, so handlers of the base type must check the concrete class to reach it.
            Order = order;
        }

        /// <summary>
        /// Gets the trade order.
        /// </summary>
		/// <value>The trade order.</value>
        public OrderTradeData Order { get; private set; }
    }
}
