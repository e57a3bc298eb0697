/*
 * Specializes the shared order trade logic for contract options. It wraps a
 * ContractOptionsTradeLogic that is either created here or passed in, and reacts to that trade
 * logic's data updates by refreshing the primary order's cost and prices. Primary orders start
 * with no open/close value. Whatever open/close value an order gets when its side is set is copied
 * back into the trade logic. Bid and ask are both read from the trade logic's boxed price, and new
 * order items are ContractOptionsOpenOrderItem instances bound to this object.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ContractOptionsOrderTradeLogic : OrderTradeLogic
	{
		#region Constructors

		public ContractOptionsOrderTradeLogic(
			IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache,
			ISynchronizeInvoke control)
			: this(serviceProvider, positionsAndOrdersCache, new ContractOptionsTradeLogic(serviceProvider, control))
		{
			// This constructor built the trade logic itself, so it marks itself as the owner; the
			// overload that takes an existing trade logic leaves the flag unset.
			IsOwnerOfTradeLogic = true;
		}

		public ContractOptionsOrderTradeLogic(
			IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache,
			ContractOptionsTradeLogic tradeLogic)
			: base(serviceProvider, positionsAndOrdersCache, tradeLogic)
		{ }

		~ContractOptionsOrderTradeLogic()
		{
			// Passes false, the usual signal in the dispose pattern that the call comes from the
			// finalizer rather than from an explicit Dispose.
			Dispose(false);
		}

		#endregion Constructors

		#region Inherited methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				bool b = IsDisposed;
			}

			base.Dispose(disposing);
		}

		#endregion Inherited methods

		#region Public properties

		protected override IOpenOrderItem CreatePrimaryOrder()
		{
			IOpenOrderItem tmp = base.CreatePrimaryOrder();
			// Any open/close value the base set is reset to NotSet for contract options, so the
			// primary order starts without one.
			tmp.OpenClose = Mits2.Communication.OpenCloseType.NotSet;
			return tmp;
		}

		protected override void SetOrderSide(IOpenOrderItem item)
		{
			base.SetOrderSide(item);
			// Runs after the base has set the side, so the trade logic receives the order's final
			// open/close value.
			TypedTradeLogic.OpenClose = item.OpenClose;
		}

		protected override InstrumentTypes InstrumentType { get { return InstrumentTypes.ContractOptions; } }
		protected override double MarketAsk { get { return TypedTradeLogic.BoxedPrice; } }
		protected override double MarketBid { get { return TypedTradeLogic.BoxedPrice; } }

		private ContractOptionsTradeLogic TypedTradeLogic => TradeLogic as ContractOptionsTradeLogic;

		#endregion Public properties

		#region Protected Methods

		protected override void OnTradeDataUpdated()
		{
			// Do nothing while a primary order is being sent.
			if (!Working)
			{
				OnBidAskChanged();

				if (OrderPrimary != null)
				{
					// Cost is taken from the trade logic's CostIfFilled, not from a plain cost
					// property as in the futures and forex variants.
					OrderPrimary.Cost = TypedTradeLogic.CostIfFilled;
				}

				if (TradeLogic.IsTradeDataValid)
				{
					UpdatePrices();
				}
				RaiseBidAskChanged();
			}
			else if (!IsTradeDataUpdatedDefered)
			{
				// While an order is being sent, the update is deferred; the flag check means only
				// the first update in that period asks for deferral.
				DeferTradeDataUpdated(true);
			}

			// Runs on both paths, so data-change listeners are notified even when the price work
			// was deferred.
			OnDataChanged();
		}

		protected override void SetRelatedOrderValidationData(OrderValidationData orderValidationData,
			IOpenOrderItem openOrderItem,
			IOpenOrderItem primaryOrderItem,
			IOpenOrderItem otherRelatedOrder)
		{
			base.SetRelatedOrderValidationData(orderValidationData, openOrderItem, primaryOrderItem, otherRelatedOrder);
			// The base fills the shared validation data first, then a summary of the other related
			// order is added for validation.
			orderValidationData.OtherRelatedOrderInfo = RelatedOrderInfo.Create(otherRelatedOrder);
		}

		#endregion Protected Methods

		#region IOrderTradeLogic implementation

		public override IOpenOrderItem CreateOpenOrderItem()
		{
			return new ContractOptionsOpenOrderItem(this);
		}

		protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
		{
			return new ContractOptionsOpenOrderItem(this, original);
		}

		#endregion IOrderTradeLogic implementation
	}
}
