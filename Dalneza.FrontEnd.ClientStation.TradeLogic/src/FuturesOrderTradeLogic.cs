/*
 * Specializes the shared order trade logic for futures around a FuturesTradeLogic that is created
 * here or supplied. When no primary order is being sent, each trade data update copies cost,
 * initial margin and maintenance margin from the trade logic onto the primary order, then
 * refreshes prices if the trade data is valid. While an order is being sent, the update is
 * deferred once instead.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
	public class FuturesOrderTradeLogic : OrderTradeLogic
	{
		#region Constructors

		public FuturesOrderTradeLogic(
			IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache,
			ISynchronizeInvoke control)
			: this(serviceProvider, positionsAndOrdersCache, new FuturesTradeLogic(serviceProvider, control))
		{
			// The owner flag is set only when this object built the trade logic itself.
			IsOwnerOfTradeLogic = true;
		}

		public FuturesOrderTradeLogic(
			IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache,
			FuturesTradeLogic tradeLogic)
			: base(serviceProvider, positionsAndOrdersCache, tradeLogic)
		{ }

		#endregion Constructors

		#region Inherited methods

		protected override InstrumentTypes InstrumentType { get { return InstrumentTypes.Futures; } }
		private FuturesTradeLogic TypedTradeLogic => TradeLogic as FuturesTradeLogic;

		protected override void OnTradeDataUpdated()
		{
			// Do nothing while a primary order is being sent.
			if (!Working)
			{
				OnBidAskChanged();

				if (OrderPrimary != null)
				{
					// The margin casts assume the primary order is a FuturesOpenOrderItem, which
					// both CreateOpenOrderItem overrides here produce; any other type would throw
					// InvalidCastException.
					OrderPrimary.Cost = TypedTradeLogic.Cost;
					((FuturesOpenOrderItem)OrderPrimary).InitialMargin = TypedTradeLogic.InitialMargin;
					((FuturesOpenOrderItem)OrderPrimary).MaintenanceMargin = TypedTradeLogic.MaintenanceMargin;
				}

				if (TradeLogic.IsTradeDataValid)
				{
					UpdatePrices();
				}
				RaiseBidAskChanged();
			}
			else if (!IsTradeDataUpdatedDefered)
			{
				// The flag check means only the first update during sending asks for deferral.
				DeferTradeDataUpdated(true);
			}

			OnDataChanged();
		}

		#endregion Inherited methods

		#region IOrderTradeLogic implementation

		public override IOpenOrderItem CreateOpenOrderItem()
		{
			return new FuturesOpenOrderItem(this);
		}

		protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
		{
			return new FuturesOpenOrderItem(this, original);
		}

		#endregion IOrderTradeLogic implementation
	}
}
