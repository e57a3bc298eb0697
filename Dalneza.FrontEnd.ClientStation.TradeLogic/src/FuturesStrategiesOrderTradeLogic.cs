/*
 * Specializes the shared order trade logic for futures strategies, reported as the Futures
 * instrument type, around a FuturesStrategiesTradeLogic that the caller must supply. When no
 * primary order is being sent, trade data updates copy cost and both margins onto the primary
 * order and refresh prices if the trade data is valid. While an order is being sent, only
 * OnDataChanged runs, and no deferral is requested.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public class FuturesStrategiesOrderTradeLogic : OrderTradeLogic
	{
		#region Constructors

		public FuturesStrategiesOrderTradeLogic(
			IServiceProviderExt serviceProvider,
			IPositionsAndOrdersCache positionsAndOrdersCache,
			FuturesStrategiesTradeLogic tradeLogic)
			: base(serviceProvider, positionsAndOrdersCache, tradeLogic)
		{ }

		#endregion Constructors

		#region Inherited methods

		protected override InstrumentTypes InstrumentType { get { return InstrumentTypes.Futures; } }
		private FuturesStrategiesTradeLogic TypedTradeLogic => TradeLogic as FuturesStrategiesTradeLogic;

		protected override void OnTradeDataUpdated()
		{
			// Do nothing while a primary order is being sent.
			if (!Working)
			{
				OnBidAskChanged();
				if (OrderPrimary != null)
				{
					// The margin casts rely on the primary order being a
					// FuturesStrategiesOpenOrderItem, the type both CreateOpenOrderItem overrides
					// create; any other type would throw InvalidCastException.
					OrderPrimary.Cost = TypedTradeLogic.Cost;
					((FuturesStrategiesOpenOrderItem)OrderPrimary).InitialMargin = TypedTradeLogic.InitialMargin;
					((FuturesStrategiesOpenOrderItem)OrderPrimary).MaintenanceMargin = TypedTradeLogic.MaintenanceMargin;
				}

				if (TradeLogic.IsTradeDataValid)
				{
					UpdatePrices();
				}

				RaiseBidAskChanged();
			}

			// Runs whether or not an order is being sent, so listeners always hear of the update.
			OnDataChanged();
		}

		#endregion Inherited methods

		#region IOrderTradeLogic implementation

		public override IOpenOrderItem CreateOpenOrderItem()
		{
			return new FuturesStrategiesOpenOrderItem(this);
		}

		protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
		{
			return new FuturesStrategiesOpenOrderItem(this, original);
		}

		#endregion IOrderTradeLogic implementation
	}
}
