/*
 * Exposes futures trading to the trade ticket through TradeInterfaceBase. Most members are
 * capability flags that are fixed at true, and cost, price visibility, quick trading, order
 * cancellation and order trade logic creation are forwarded to the FuturesTradeLogic held in
 * _typedTradeLogic. Members that read that field need it to refer to a logic instance.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    #region FuturesTradeInterface

	/// <summary>
	/// Class supporting non equity futures (such as index and equity futures).
	/// </summary>
    public class FuturesTradeInterface : TradeInterfaceBase
	{
		#region Private Members

		/// <summary>
		/// Typed futures logic behind the cost, quick trade, cancel and order logic members; these
		/// members read it without a null check.
		/// </summary>
		private FuturesTradeLogic _typedTradeLogic;

		#endregion

		#region Constructor Destructor

		public FuturesTradeInterface() {}
		#endregion

		#region Properties

		/// <summary>
		/// Costs are always reported as supported, regardless of the value Cost holds.
		/// </summary>
		public override bool SupportsCosts
		{
			get { return true; }
		}
		
		public override bool SupportsNominalValue
		{
			get { return true; }
		}

		/// <summary>
		/// If-filled, buy and sell costs all return the same single Cost value.
		/// </summary>
		public override double CostIfFilled
		{
			get { return _typedTradeLogic.Cost; }
		}

		public override double CostBuy
		{
			get { return _typedTradeLogic.Cost; }
		}

		public override double CostSell
		{
			get { return _typedTradeLogic.Cost; }
		}

		public override bool SupportsDayHighBid
		{
			get{ return true; }				
		}
		
		public override bool SupportsDayLowAsk
		{
			get{ return true; }				
		}

		public override bool SupportsExpiryDate
		{
			get { return true; }
		}
			
		public override bool SupportsNoticeDate
		{
			get { return true; }
		}

		public override bool SupportsLotSize
		{
			get { return true; }
		}

		public override bool SupportsLastTraded
		{
			get { return true; }
		}

		/// <summary>
		/// The ask price is visible only when a quick buy is allowed; PriceBidVisible does the same
		/// for a quick sell.
		/// </summary>
		public override bool PriceAskVisible
		{
			get
			{
				return _typedTradeLogic.CanQuickTrade(BuySellType.Buy);
			}
		}

		public override bool PriceBidVisible
		{
			get
			{
				return _typedTradeLogic.CanQuickTrade(BuySellType.Sell);
			}
		}

		public override bool SupportsAllocation
		{
			get
			{
				return true;
			}
		}
		public override bool SupportsMargin
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region IAssetTypeInterface Members
		public override bool RequestTrade(BuySellType type)
		{
			return _typedTradeLogic.RequestQuickTrade(type);
		}

		/// <summary>
		/// With no TradeObject the cancel request is dropped silently.
		/// </summary>
		public override void RequestCancelOrder(string account, int orderId)
		{
			if (_typedTradeLogic.TradeObject != null)
				_typedTradeLogic.TradeObject.RequestCancelOrder(account, orderId, true);
		}

		/// <summary>
		/// A null cache returns null and leaves OrderTradeLogic unchanged; otherwise the new order
		/// logic is stored and returned.
		/// </summary>
		public override IOrderTradeLogic CreateOrderTradeLogic(IPositionsAndOrdersCache cache)
		{
			if (cache == null)
				return null;

			return OrderTradeLogic = new FuturesOrderTradeLogic(ServiceProvider, cache, _typedTradeLogic);
		}
	
		#endregion

        #region IMarketDepthAble Members

        /// <summary>
        /// Market depth is offered for every futures instrument, with no check on the instrument
        /// type.
        /// </summary>
        public override bool SupportsMarketDepth
        {
            get
            {
                return true;
            }
        }

        #endregion
    }

    #endregion
}
