/*
 * Implements stock trading on top of the shared TradeBase machinery, with all methods reading and
 * writing the one TradeData object the base class holds. A caller first calls a SetOrderInstrument
 * overload, which checks the input, refills TradeData, sets the state to OrderInstrumentChanged
 * and sends a trade subscription. RequestPlaceOrder works only after that, because it requires
 * OrderInstrumentChanged or ValidOrderInstrument. Incoming messages arrive through the protected
 * overrides: price and market depth updates work out a ClientStation price type, reconcile it with
 * the received one through PriceTypeHelper and raise price events. Order placed, canceled and
 * rejected responses are mapped onto typed events.
 */
#region using

using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Internal.Extensions;

#endregion using

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// Stock trade session; only cash index and non-US equity instruments pass
	/// ReadyToSetInstrument, so every other instrument type is refused by the setup and placement
	/// methods.
	/// </summary>
	internal class StockTrade : TradeBase, IStockTrade
	{
		/// <summary><see cref="T:Dalneza.Mits2.Communication.Clients.ITrade.UniqueId"/></summary>
		public int UniqueId
		{
			get;
			set;
		}

		/// <summary>
		/// The constructor sets MarketDepthSupport to true, so stock trades take part in market
		/// depth updates handled by OnMarketDepthUpdate.
		/// </summary>
		public StockTrade(IConnectionInternal connection)
			: base(connection)
        {
			ResetInstrumentInfo();
			MarketDepthSupport = true;
		}

		/// <summary><see cref="T:Dalneza.Mits2.Communication.Clients.ITrade.Dispose"/></summary>
		protected override void Dispose(bool disposing)
		{
			// Event subscribers are only dropped on an explicit dispose and only the first time,
			// while base.Dispose runs on every call.
			if (disposing)
			{
				if (!IsDisposed)
				{
					OrderCanceled = null;
					RequestCancelOrderRejected = null;
					OrderPlaced = null;
					RequestPlaceOrderRejected = null;
					RequestChangeOrderRejected = null;
					OrderPriceUpdate = null;
					MarketDepthPriceUpdate = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="account">Account the order is placed for</param>
		/// <param name="instrument"></param>
		/// <param name="contractParameters">n/a. Must be null.</param>
		/// <param name="orderParameters">Parameters of the order</param>
		/// <returns></returns>
		public bool SetOrderInstrument(string account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters)
		{
			// CheckState runs before any argument is inspected, so a call in a bad state goes to
			// CheckState first, even with null orderParameters.
			CheckState();
			if (orderParameters == null)
			{
				return false;
			}
			// A NaN or auto-suggest price becomes 0, which the seven-argument overload accepts,
			// because it rejects only negative, NaN and infinite prices.
			double num = (TradeHelper.IsNaNOrAutoSuggestPriceValue(orderParameters.OrderPrice))
                ? 0
                : orderParameters.OrderPrice;
			// Market orders always carry price 0, whatever price the caller gave.
			if (TradeHelper.IsMarketOrder(orderParameters.OrderType))
			{
				num = 0;
			}
			// Amount is cast to int, which truncates it, so 10.7 becomes 10; contractParameters is
			// not passed on.
			return SetOrderInstrument(account, instrument, orderParameters.BuySell, orderParameters.OrderType, (int)orderParameters.Amount, num, orderParameters.AlgorithmicOrderStrategyId);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="account"></param>
		/// <param name="orderId"></param>
		/// <param name="keepOtherRelatedOrder"></param>
		/// <returns></returns>
		public bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
		{
			CheckState();
            return InternalRequestCancelOrder(account, 
				orderId, 
				keepOtherRelatedOrder);
		}

        /// <summary>
        /// IOrderTrade.CreatePlaceOrderTradeData(...)
        /// </summary>
        /// <param name="extendedOrderParameters"></param>
        /// <param name="tradeData"></param>
        /// <param name="tradeDataExt"></param>
        /// <returns></returns>
        public bool CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters, out TradeData tradeData, out TradeDataExt tradeDataExt)
        {
            // The out values are set to null first, so any false return leaves both of them null.
            tradeData = null;
            tradeDataExt = null;
            CheckState();
            // The order instrument must already be set: the current TradeData must exist and still
            // pass ReadyToSetInstrument with its own account, symbol, type and amount.
            if (this.TradeData == null || !ReadyToSetInstrument(TradeData.Account, TradeData.Instrument, TradeData.InstrumentType, TradeData.Amount))
            {
                return false;
            }
            OrderParameters orderParameters = extendedOrderParameters.OrderParameters;
            // The order id is checked only after the readiness check, so an instance that is not
            // ready returns false rather than throwing.
            if (orderParameters.OrderId != 0)
            {
                throw new ArgumentException("Order ID should be 0", "orderParameters");
            }
            // Builds a new TradeData from the current one, and the two updates below write into
            // that new object; no trade message is sent, unlike RequestPlaceOrder.
            tradeData = new TradeData(TradeData);
            OrderType orderType = extendedOrderParameters.OrderParameters.OrderType;
            UpdateTradeDataForPlaceOrder(orderParameters, extendedOrderParameters.AllocationParameters, tradeData);
            UpdateTradeDataWithAlgorithmicOrderData(orderParameters, orderType, tradeData, out tradeDataExt);
            return true;
        }


        /// <summary>
        /// IOrderTrade.RequestPlaceOrder(...)
        /// </summary>
        /// <exception cref="T:System.ArgumentException"><c>orderId</c> in is not 0. Only 0 is valid for new order placed.</exception>
        /// <param name="orderParameters"><c>orderParameters</c> order related data.</param>
        /// <param name="allocationParameters">allocation related data.</param>
        /// <param name="joinRequest">if true, the server will not guard against placing same or better order.</param>
        /// <param name="tradeTicketRequest">if true, stock trade ticket will be showed first for user review. Newly placed order will not be allocated. </param>
        /// <returns><c>bool</c></returns>
        public bool RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
		{
			CheckState();
			// The order id check comes before the state check, so a non-zero id throws even when
			// the instance is in the wrong state.
			if (orderParameters.OrderId != 0)
			{
				throw new ArgumentException("Order ID should be 0", "orderParameters");
			}
			TradeStates tradeInstanceState = base.TradeInstanceState;
			// Only the states reached after a SetOrderInstrument call (OrderInstrumentChanged) or
			// a later validation (ValidOrderInstrument) allow a place request; any other state
			// returns false without sending.
			if (tradeInstanceState != TradeStates.OrderInstrumentChanged && tradeInstanceState != TradeStates.ValidOrderInstrument)
			{
				return false;
			}
			OrderType orderType = orderParameters.OrderType;
			// Unlike CreatePlaceOrderTradeData, this changes the instance's own TradeData, which
			// is then the data sent with the request.
			UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, TradeData);
            UpdateTradeDataWithAlgorithmicOrderData(orderParameters, 
				orderType, 
				TradeData, 
				out TradeDataExt tradeDataExt);

            // The algorithmic-order extension data produced just above travels with the
            // RequestNewOrder message; the return value is the send result, not the order outcome.
            return SendTradeMessage(TradeMsgStates.RequestNewOrder, 
				tradeDataExt);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="account"></param>
		/// <param name="orderParameters"></param>
		/// <returns></returns>
		public bool RequestChangeOrder(string account, OrderParameters orderParameters)
		{
			CheckState();
			return InternalRequestChangeOrder(account, orderParameters);
		}

		/// <summary>
		/// Fired when ClientStation receives the information that the order has been canceled.
		/// </summary>
		public event EventHandler<OrderCanceledEventArgs> OrderCanceled;

		/// <summary>
		/// Fired when ClientStation receives the information that the request to cancel the order has been rejected.
		/// </summary>
		public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;

		/// <summary>
		/// Fired when ClientStation receives the information that the order has been placed.
		/// </summary>
		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;

		/// <summary>
		/// Fired when ClientStation receives the information that the request to place the order has been rejected.
		/// </summary>
		public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;

		/// <summary>
		/// Fired when ClientStation receives the information that the request to modify the order has been rejected.
		/// </summary>
		public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

		/// <summary><see cref="T:Dalneza.Mits2.Communication.Clients.Trade.IStockTrade.SetOrderInstrument"/></summary>
		public bool SetOrderInstrument(string account, Instrument instrument, int contracts, int algorithmicOrderStrategyId = 0)
		{
			CheckState();
			// A null instrument returns false before ReadyToSetInstrument, which would otherwise
			// read Symbol and Type from it.
			if (instrument == null)
			{
				return false;
			}
            if (!ReadyToSetInstrument(account, 
				instrument.Symbol,
                instrument.Type,
				contracts))
			{
				return false;
			}
            
			// Readiness is checked with the caller's instrument type, but TradeData stores and
			// compares the type after CompensateShareIndicesToServer.
			InstrumentTypes instrumentTypes = TradeDataHelper.CompensateShareIndicesToServer(instrument.Type);
            // When account, symbol or server-side type differ from the current subscription, Reset
            // clears the old state before the fields are overwritten.
            if (!TradeBase.IsSameInstrumentSubscription(TradeData, 
				account,
                instrument.Symbol,
                instrumentTypes,
				null,
				true))
			{
				Reset();
			}
			TradeData.Account = account;
			TradeData.InstrumentType = instrumentTypes;
			TradeData.Instrument = instrument.Symbol;
			// This overload only subscribes for prices: the order type is WholesalerOrder, the
			// side is sNone and no price is set.
			TradeData.PlaceOrderType = OrderType.WholesalerOrder;
			TradeData.Amount = contracts;
			TradeData.OrderId = 0;
			TradeData.BuySell = BuySellType.sNone;
			TradeData.MaxSlippage = double.NaN;
			TradeData.MaxSlippageValue = double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.dfPips;
			TradeData.Strike = -1;
			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;
			TradeInstanceState = TradeStates.OrderInstrumentChanged;
			// Prices start at -1 until real data arrives; with a negative DealerBid, GetPriceType
			// yields Old (bid -1, ask -1 gives Old unless ErrorCode is SupressedByMarketLogic,
			// which gives None).
			TradeData.DealerBid = (TradeData.DealerAsk = -1.0);
			TradeData.SpotBid = (TradeData.SpotAsk = -1.0);
			TradeData.SwapBid = (TradeData.SwapAsk = -1.0);
			TradeData.AlgoStrategyId = algorithmicOrderStrategyId;
			// The subscription request is the last step, so all TradeData fields and the new state
			// are set before any reply can arrive.
			return SendTradeMessage(TradeMsgStates.RequestTradesubscription, null);
		}

		/// <summary><see cref="T:Dalneza.Mits2.Communication.Clients.Trade.IStockTrade.SetOrderInstrument"/></summary>
		public bool SetOrderInstrument(string account, Instrument instrument, BuySellType buySell, OrderType orderType, int contracts, double price, int algorithmicOrderStrategyId = 0)
		{
			CheckState();
			if (instrument == null)
			{
				return false;
			}
            if (!ReadyToSetInstrument(account, 
				instrument.Symbol, 
				instrument.Type, 
				contracts))
			{
				return false;
			}
			// Zero is allowed here, which is what the four-parameter overload passes for market
			// and auto-suggest orders.
			if (price < 0.0 || double.IsNaN(price) || double.IsInfinity(price))
			{
				return false;
			}
			if (buySell == BuySellType.sNone)
			{
				return false;
			}
			if (orderType == OrderType.None)
			{
				return false;
			}
			// Checks happen in order: instrument, readiness, price, side, order type; the first
			// failure returns false and nothing in TradeData is changed.
			InstrumentTypes instrumentTypes = TradeDataHelper.CompensateShareIndicesToServer(instrument.Type);
            
            if (!TradeBase.IsSameInstrumentSubscription(TradeData, 
				account, 
				instrument.Symbol, 
				instrumentTypes, 
				null,
				true))
			{
				Reset();
			}
			double num = 0.0;
			double lowerlimit = 0.0;
			// AdjustOrderTypeToServer may rewrite orderType, and that adjusted value is what is
			// stored in PlaceOrderType below.
			TradeHelper.AdjustOrderTypeToServer(ref orderType, ref num, ref lowerlimit);
            TradeData.Account = account;
			TradeData.InstrumentType = instrumentTypes;
			TradeData.Instrument = instrument.Symbol;
			TradeData.PlaceOrderType = orderType;
			TradeData.Amount = contracts;
			TradeData.OrderId = 0;
			TradeData.BuySell = buySell;
			TradeData.MaxSlippage = double.NaN;
			TradeData.MaxSlippageValue = double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.dfPips;
			TradeData.Price = price;
			TradeData.Strike = -1.0;
			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;
			TradeInstanceState = TradeStates.OrderInstrumentChanged;
			// As in the other overload, bid and ask start at -1, so price types read Old until the
			// first price or depth update replaces them.
			TradeData.DealerBid = (TradeData.DealerAsk = -1.0);
			TradeData.SpotBid = (TradeData.SpotAsk = -1.0);
			TradeData.SwapBid = (TradeData.SwapAsk = -1.0);
			TradeData.AlgoStrategyId = algorithmicOrderStrategyId;
			return SendTradeMessage(TradeMsgStates.RequestTradesubscription, null);
		}

		/// <summary>
		/// Fired when ClientStation receives stock order prices from MITS.
		/// </summary>
		public event EventHandler<StockOrderPriceUpdateEventArgs> OrderPriceUpdate;

		/// <summary>
		/// Fired when ClientStation receives market depth prices from MITS.
		/// </summary>
		public event EventHandler<StockMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaiseOrderPriceUpdate(double marketBid, double marketOffer, double costBuy, double costSell, string currency, DateTime valueDate, double priceToContractFactor, double roundingPipSize, bool delayedPrices, bool modifiedPrices, bool marketClosed, PriceType priceTypeBid, PriceType priceTypeAsk, bool marketDepthSupported, int displayExchangeId)
		{
			// The handler is read into a local once, so a subscriber that unsubscribes between the
			// null check and the call cannot cause a null invocation.
			EventHandler<StockOrderPriceUpdateEventArgs> orderPriceUpdate = this.OrderPriceUpdate;
			if (orderPriceUpdate != null)
			{
				// Market bid and offer are turned positive with Math.Abs, so subscribers see
				// magnitudes and learn about old prices only through the PriceInfo types.
				base.RaiseConnectionEvent<StockOrderPriceUpdateEventArgs>(orderPriceUpdate, new StockOrderPriceUpdateEventArgs(costSell, costBuy, Math.Abs(marketBid), Math.Abs(marketOffer), currency, valueDate, priceToContractFactor, roundingPipSize, MaxInMarket, MaxFromMarket, delayedPrices, modifiedPrices, marketClosed, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), marketDepthSupported), "StockTrade.PriceUpdate");
			}
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaisePriceUpdateMarketDepth(MarketDepthInfo marketDepthInfo, double lastTradedPrice, PriceType priceTypeBid, PriceType priceTypeAsk, int displayExchangeId)
		{
			EventHandler<StockMarketDepthPriceUpdateEventArgs> marketDepthPriceUpdate = this.MarketDepthPriceUpdate;
			if (marketDepthPriceUpdate != null)
			{
				// Both sides' price types and the display exchange id are wrapped in a PriceInfo
				// together with the base DataProvider.
				base.RaiseConnectionEvent<StockMarketDepthPriceUpdateEventArgs>(marketDepthPriceUpdate, new StockMarketDepthPriceUpdateEventArgs(marketDepthInfo, lastTradedPrice, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "StockTrade.MarketDepthPriceUpdate");
			}
		}

		private void RaiseOrderPlaced(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
		{
			// Stock instruments are always built as non-spread instruments.
			OrderPlacedEventArgs orderPlacedEventArgs = new OrderPlacedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, isSpread: false), orderParameters, null);
			// The connection is told the trade action completed before the OrderPlaced event is
			// raised, and this call happens whether or not anyone subscribed.
			Connection.OnTradeActionCompleted(orderPlacedEventArgs);
			base.RaiseConnectionEvent<OrderPlacedEventArgs>(OrderPlaced, orderPlacedEventArgs, "StockTrade.OrderPlaced");
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaiseRequestPlaceOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
		{
			EventHandler<RequestPlaceOrderRejectedEventArgs> requestPlaceOrderRejected = this.RequestPlaceOrderRejected;
			if (requestPlaceOrderRejected != null)
			{
				base.RaiseConnectionEvent<RequestPlaceOrderRejectedEventArgs>(requestPlaceOrderRejected, new RequestPlaceOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, isSpread: false), orderParameters, reason, null), "StockTrade.RequestPlaceOrderRejected");
			}
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaiseOrderCanceled(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters)
		{
			EventHandler<OrderCanceledEventArgs> orderCanceled = this.OrderCanceled;
			if (orderCanceled != null)
			{
				base.RaiseConnectionEvent<OrderCanceledEventArgs>(orderCanceled, new OrderCanceledEventArgs(account, new Instrument(instrumentSymbol, instrumentType, isSpread: false), orderParameters, null), "StockTrade.OrderCanceled");
			}
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaiseRequestCancelOrderRejected(string account, int orderId, RejectReason reason)
		{
			EventHandler<RequestCancelOrderRejectedEventArgs> requestCancelOrderRejected = this.RequestCancelOrderRejected;
			if (requestCancelOrderRejected != null)
			{
				base.RaiseConnectionEvent<RequestCancelOrderRejectedEventArgs>(requestCancelOrderRejected, new RequestCancelOrderRejectedEventArgs(account, orderId, reason), "StockTrade.RequestCancelOrderRejected");
			}
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		private void RaiseRequestChangeOrderRejected(string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason)
		{
			EventHandler<RequestChangeOrderRejectedEventArgs> requestChangeOrderRejected = this.RequestChangeOrderRejected;
			if (requestChangeOrderRejected != null)
			{
				base.RaiseConnectionEvent<RequestChangeOrderRejectedEventArgs>(requestChangeOrderRejected, new RequestChangeOrderRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, isSpread: false), orderParameters, reason, null), "StockTrade.RequestChangeOrderRejected");
			}
		}

		protected override PriceType GetPriceType(TradeData tradeData, bool validForTrade)
		{
			// Bits 4 and 8 of InstrSpecFlags are read under the names isIndicative and
			// isOnlyPrice; either one counts as delayedOrModified below.
			bool isIndicative = (tradeData.InstrSpecFlags & 4) != 0;
			bool isOnlyPrice = (tradeData.InstrSpecFlags & 8) != 0;
			// CreatePriceType is called with validForTrade false, so the result is Old for a
			// negative bid or ask, None for a suppressed error code or for a flag with both prices
			// zero, and otherwise Indicative; it is never Live.
			PriceType result = PriceTypeHelper.CreatePriceType(tradeData.DealerBid, tradeData.DealerAsk, false, isOnlyPrice || isIndicative, tradeData.ErrorCode);
			return result;
		}

		/// <summary>
		/// Stock trades do nothing on these callbacks; prices reach subscribers only through
		/// OnOrderPriceUpdate and OnMarketDepthUpdate.
		/// </summary>
		protected override void OnPriceUpdate(bool tradeable)
		{
		}

		protected override void OnQuoteTimeout()
		{
		}

		protected override void OnOrderPriceUpdate()
		{
			// Bits 4, 8 and 16 of InstrSpecFlags feed the delayed, modified and market-closed
			// arguments of the price event.
			bool isIndicative = (TradeData.InstrSpecFlags & 4) != 0;
			bool isOnlyPrice = (TradeData.InstrSpecFlags & 8) != 0;
			bool isMarketClosed = (TradeData.InstrSpecFlags & 16) != 0;

			// These are the types held in TradeData, which OnMarketDepthUpdate writes back after
			// its own reconciliation, so one handler's result becomes the other's input.
			PriceType priceTypeBid = TradeData.PriceTypeBid;
			PriceType priceTypeAsk = TradeData.PriceTypeAsk;

			// Monitor mis-match of feds and ClientStation pricetype calculations
			PriceType csPriceType = this.GetPriceType(this.TradeData, false);
			// One ClientStation type is used for both sides; the received type is kept only when
			// it is UnderlyingCash or Settlement, otherwise csPriceType replaces it and any
			// mismatch may be shown in the monitor window.
			priceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBid, csPriceType, "StockTrade.OnOrderPriceUpdate Bid", this.TradeData);
			priceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAsk, csPriceType, "StockTrade.OnOrderPriceUpdate Ask", this.TradeData);

			// Bid and ask are passed as absolute values, and the Swap fields travel in the cost
			// parameters of the price event.
			RaiseOrderPriceUpdate(Math.Abs(TradeData.DealerBid), 
				Math.Abs(TradeData.DealerAsk), 
				TradeData.SwapAsk, 
				TradeData.SwapBid, 
				TradeData.PriceCurrency, 
				TradeData.ValueDate, 
				TradeData.MarketPriceToContractPrice, 
				TradeData.SpotDate.ToOADate(), 
				isIndicative, 
				isOnlyPrice, 
				isMarketClosed, 
				priceTypeBid, 
				priceTypeAsk, 
				TradeData.HasMarketDepthAccess(), 
				TradeData.DisplayExchangeId);
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
		{
			MarketDepthBook marketDepthBook = marketDepthData.MarketDepthBook;
			byte noOfBids = marketDepthBook.NoOfBids;
			byte noOfOffers = marketDepthBook.NoOfOffers;
			// A side counts as old when it has no levels, when its top level has size zero or
			// less, or when bit 1 of InstrSpecFlags is set; for example 3 bids with a top size of
			// 0 make the bid old.
			bool isOldPriceBid = (noOfBids <= 0 
					|| marketDepthBook.BidSizesArray[0] <= 0 
					|| (TradeData.InstrSpecFlags & 1) != 0);
			bool isOldPriceAsk = (noOfOffers <= 0 
					|| marketDepthBook.AskSizesArray[0] <= 0 
					|| (TradeData.InstrSpecFlags & 1) != 0);
			// With no levels on a side, that side keeps the existing DealerBid or DealerAsk
			// instead of reading past the end of the array.
			double num = (noOfBids >= 1) ? marketDepthBook.BidsArray[0] : TradeData.DealerBid;
			double num2 = (noOfOffers >= 1) ? marketDepthBook.AsksArray[0] : TradeData.DealerAsk;
			// The top-of-book prices and old flags pass through NegateOldPrice and are stored in
			// TradeData, so later order price updates read these values.
			TradeData.DealerBid = TradeBase.NegateOldPrice(num, isOldPriceBid);
			TradeData.DealerAsk = TradeBase.NegateOldPrice(num2, isOldPriceAsk);

			PriceType priceTypeBid = marketDepthData.PriceTypeBid;
			PriceType priceTypeAsk = marketDepthData.PriceTypeAsk;
			RejectReason errorCode = marketDepthData.ErrorCode;

			// One type covers both sides: Old if either side is old, Indicative otherwise, and
			// None when the error code is SupressedByMarketLogic.
			PriceType csPriceType = PriceTypeHelper.CreatePriceType(isOldPriceBid || isOldPriceAsk, errorCode);
			priceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBid, csPriceType, "StockTrade.OnMarketDepthUpdate Bid", this.TradeData);
			priceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAsk, csPriceType, "StockTrade.OnMarketDepthUpdate Ask", this.TradeData);

			// The reconciled types are stored before the event is raised, so subscribers and the
			// next OnOrderPriceUpdate see the same values.
			TradeData.PriceTypeBid = priceTypeBid;
			TradeData.PriceTypeAsk = priceTypeAsk;
			MarketDepthInfo marketDepthInfo = MarketDepthHelper.GetMarketDepthInfo(marketDepthBook);
			IList<FeedData> values = MarketDepthHelper.GetMarketDepthFieldUpdates(marketDepthInfo, marketDepthBook.UsingOrders);
			// The caller's updates collection gets the depth fields, then the two computed price
			// types as byte-valued feed fields.
			updates.AddRange(values);
			updates.Add(new FeedData(TradeFeedField.fldCompBidPriceType, (byte)priceTypeBid));
			updates.Add(new FeedData(TradeFeedField.fldCompOfferPriceType, (byte)priceTypeAsk));
			RaisePriceUpdateMarketDepth(marketDepthInfo, marketDepthData.LastTradedPrice, priceTypeBid, priceTypeAsk, TradeData.DisplayExchangeId);
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		protected override void OnTradeExecuted(TradeData msgTradeData)
		{
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		protected override void OnOrderPlaced(TradeData msgTradeData)
		{
			// Order parameters are rebuilt from the message data, not taken from the earlier
			// request.
			RaiseOrderPlaced(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		protected override void OnOrderCanceled(TradeData msgTradeData)
		{
			RaiseOrderCanceled(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData));
		}

		/// <exception cref="T:System.Exception">A delegate callback throws an exception.</exception>
		protected override void OnRequestRejected(TradeData msgTradeData)
		{
			TradeMsgStates tradeState = msgTradeData.TradeState;
			// The response state of the rejected message picks which rejection event fires; any
			// other state raises nothing.
			if (tradeState == TradeMsgStates.ResponseNewOrder)
			{
				RaiseRequestPlaceOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
			}
			else if (tradeState == TradeMsgStates.ResponseChangeOrder)
			{
				RaiseRequestChangeOrderRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
			}
			else if (tradeState == TradeMsgStates.ResponseCancelOrder)
			{
				// Cancel rejections carry only account, order id and reason, not the instrument or
				// order parameters.
				RaiseRequestCancelOrderRejected(msgTradeData.Account, msgTradeData.OrderId, msgTradeData.ErrorCode);
			}
		}

		protected override void OnQuoteCancel(RejectReason reason)
		{
		}

		/// <summary>
		/// Returns false for every support message, so stock trades handle none of them here.
		/// </summary>
		protected override bool OnTradeSupportMessage(MitsMessage message)
		{
			return false;
		}

		protected override void DoResetInstrumentInfo()
		{
		}

		private bool ReadyToSetInstrument(string account, string symbol, InstrumentTypes type, double contracts)
		{
			// Account and symbol must be non-empty before the type is even checked.
			if (string.IsNullOrEmpty(account))
			{
				return false;
			}
			if (string.IsNullOrEmpty(symbol))
			{
				return false;
			}
			// Only CashIndex and NonUsEquity may pass; every other type returns false without
			// looking at contracts.
			switch (type)
			{
			case InstrumentTypes.CashIndex:
			case InstrumentTypes.NonUsEquity:
				// Zero contracts are accepted, while negative, NaN or infinite counts are refused,
				// so NonUsEquity with 0 returns true and with -1 returns false.
				if (contracts < 0.0 || double.IsNaN(contracts) || double.IsInfinity(contracts))
				{
					return false;
				}
				return true;
			default:
				return false;
			}
		}
	}
}
