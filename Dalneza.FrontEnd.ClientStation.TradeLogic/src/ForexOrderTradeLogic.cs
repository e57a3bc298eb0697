/*
 * Specializes the shared order trade logic for forex, reported as the Rtc instrument type, around
 * an IForexTradeLogic that is either created here or supplied. Order settings flow into the trade
 * logic: position build-up and the trade maker id are copied over when orders are set up, and the
 * DMA flag is added to each order's trade info. Trade data updates refresh the primary order's
 * cost and notify the primary and secondary orders. When the trade logic's IsDmaPrice property
 * changes, the supported order relations are recomputed and DmaChanged is raised.
 */
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ForexOrderTradeLogic : OrderTradeLogic
	{
		#region Constructors

		public ForexOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, ISynchronizeInvoke control)
			: this(serviceProvider, positionsAndOrdersCache, new ForexTradeLogic(serviceProvider, control))
		{
			// The owner flag is set only here, where this object created the trade logic.
			IsOwnerOfTradeLogic = true;
		}

		public ForexOrderTradeLogic(IServiceProviderExt serviceProvider, IPositionsAndOrdersCache positionsAndOrdersCache, IForexTradeLogic tradeLogic)
			: base(serviceProvider, positionsAndOrdersCache, tradeLogic)
		{
		}

		#endregion Constructors

		#region Public events

		/// <summary>
		/// Raised after the trade logic reports an IsDmaPrice change, once the supported order
		/// relations have been recomputed.
		/// </summary>
		public event EventHandler DmaChanged;

		#endregion Public events

		#region Public properties

		protected override InstrumentTypes InstrumentType { get { return InstrumentTypes.Rtc; } }
		private IForexTradeLogic TypedTradeLogic => TradeLogic as IForexTradeLogic;

		#endregion

		#region Protected methods and properties

		protected override void SetOrderCommon()
		{
			base.SetOrderCommon();
			// Runs after the base setup, so the trade logic receives this object's current
			// position build-up value.
			TradeLogic.PositionBuildUp = PositionBuildUp;
		}

		protected override void SetOrderRelations(IOpenOrderItem item)
		{
			base.SetOrderRelations(item);
			TradeLogic.TradeMakerId = item.TradeMakerId;
		}

		protected override OrderTradeInfo GetOrderTradeInfo(IOpenOrderItem item)
		{
			OrderTradeInfo otInfo = base.GetOrderTradeInfo(item);
			otInfo.IsDma = IsDmaPrice;
			return otInfo;
		}

		protected override void OnTradeDataUpdated()
		{
			// Do nothing while a primary order is being sent.
			if (!Working)
			{
				OnBidAskChanged();

				if (OrderPrimary != null)
				{
					// Only the primary order receives a new cost; it and each existing OCO,
					// stop-loss and take-profit order are then told to refresh.
					OrderPrimary.Cost = TypedTradeLogic.Cost;
					OrderPrimary.NotifyRefresh();
				}

				if (OrderSecondaryOco != null)
				{
					OrderSecondaryOco.NotifyRefresh();
				}

				if (OrderSecondaryStopLoss != null)
				{
					OrderSecondaryStopLoss.NotifyRefresh();
				}

				if (OrderSecondaryTakeProfit != null)
				{
					OrderSecondaryTakeProfit.NotifyRefresh();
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

			OnDataChanged();
		}


		/// <summary>
		/// If rtc / dma prices are available, and the order have been place at a position amount,
		/// then this method will update the order amount to the position amount.
		/// Otherwise it will do nothing and keep the order amount as it is.
		/// </summary>
		/// <returns>
		/// Returns true if order amount was changed, otherwise false.
		/// </returns>
		protected override bool ChangeOrderToMatchPosition(IOpenOrderItem orderItem, IOpenOrderItem position)
		{
			if (IsDmaPrice || TypedTradeLogic.HasForexRtcPrices)
			{
				double amount;
				// A position with a filled amount uses that amount, otherwise its requested
				// amount. Example: AmountFilled 0 and Amount 5000 against an order of 3000 sets
				// the order to 5000 and returns true.
				if (position.AmountFilled > 0)
				{
					amount = position.AmountFilled;
				}
				else
				{
					amount = position.Amount;
				}

				if (orderItem.Amount != amount)
				{
					orderItem.Amount = amount;
					return true;
				}
			}

			return false;
		}

		protected override void OnTradeLogicPropertyChanged(string propertyName)
		{
			base.OnTradeLogicPropertyChanged(propertyName);

			// The property name is matched as a literal string, so renaming the property on the
			// trade logic would silently skip this branch.
			if (propertyName == "IsDmaPrice")
			{
				UpdateSupportedOrderRelations();
				DmaChanged.SafeInvoke(this, EventArgs.Empty);
			}
		}

		#endregion Protected methods and properties

		#region IOrderTradeLogic implementation

		public override IOpenOrderItem CreateOpenOrderItem()
		{
			return new ForexOpenOrderItem(this);
		}

		protected override IOpenOrderItem CreateOpenOrderItem(OrderInfo original)
		{
			return new ForexOpenOrderItem(this, original);
		}

		#endregion IOrderTradeLogic implementation
	}
}
