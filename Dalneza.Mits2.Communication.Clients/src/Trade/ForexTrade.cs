using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal.Extensions;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	internal class ForexTrade : TradeBase, IForexTrade
	{

		#region Additional region

		private Double m_MaxGStopOrderSize;

		public int UniqueId { get; set; }


		#endregion Additional region


		#region Constructors

		public ForexTrade(Internal.IConnectionInternal connection) :
			base(connection)
		{
			// Clears the cached maximum guaranteed-stop size through DoResetInstrumentInfo before
			// any data arrives.
			ResetInstrumentInfo();
			MarketDepthSupport = true;
		}

		#endregion Constructors

		#region IDispose implementation

		/// <summary>
		/// Clears every event handler list only on the first explicit dispose, so subscribers are
		/// not kept alive by this object.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			//if Dispose() calls Dispose(true)
			if (disposing && !IsDisposed)
			{
				//remove events handlers - clean up memory
				QuoteTimeout = null;
				QuoteCanceled = null;
				QuoteRequestRejected = null;
				TradeExecuted = null;
				RequestExecuteTradeRejected = null;
				OrderCanceled = null;
				RequestCancelOrderRejected = null;
				OrderPlaced = null;
				RequestPlaceOrderRejected = null;
				RequestChangeOrderRejected = null;
				SpotPriceUpdate = null;
				ForwardPriceUpdate = null;
				OptionPriceUpdate = null;
				OrderSpotPriceUpdate = null;
				OrderForwardPriceUpdate = null;
				MarketDepthPriceUpdate = null;
				OptionInfoUpdate = null;
				SpotDateUpdate = null;
                CashSettledChangeResponse = null;
			}
			// The base class is always given the call, including on repeated or finalizer
			// disposal.
			base.Dispose(disposing);
		}

		#endregion

		#region IForexTrader members

		#region Methods

		public Boolean RequestQuote(Int32 closePositionId)
		{
			CheckState();
			return InternalRequestQuote(closePositionId);
		}

		public Boolean CancelQuoteRequest()
		{
			CheckState();
			Boolean result = false;

			// Only these three states have a quote to cancel; in every other state the method
			// returns false and nothing changes.
			switch (TradeInstanceState)
			{
				case TradeStates.InstrumentChanged:
				case TradeStates.ValidInstrument:
				case TradeStates.ValidQuote:
					{
						#region "save" current trade instance state

						// The current subscription is copied first because SetNoInstrument clears
						// the trade data it is read from.
						String account = TradeData.Account;
						// A fresh Instrument is built from the stored symbol and type so it
						// survives the reset.
						Instrument instrument = new Instrument(TradeData.Instrument, TradeData.InstrumentType, false);
						Double amount = TradeData.Amount;
						ContractParameters contractParameters = TradeData.ContractParameters();
						Int32 closePositionId = TradeData.OtherPositionId;

						#endregion "save" current trade instance state end

						// Cancelling a quote is done by dropping the instrument and subscribing
						// again to the same one.
						result = SetNoInstrument();

						if (result)
						{
							if ((instrument.Type == InstrumentTypes.Forex) || (instrument.Type == InstrumentTypes.Forward) || IsForexOption(instrument.Type))
							{
								result = SetInstrument(account, instrument, contractParameters, amount, closePositionId);
							}
							else
							{
								Log.Error("ForexTrade - CancelQuoteRequest failed, unhandled instrument type: " + instrument.Type.ToString());
								result = false;
							}
						}

						// if not success we remain in no instrument state, but retain not supported instrument nevertheless we return false
						break;
					}
			}
			return result;
		}

		#region User events

		/// <summary>
		/// Quote timeout 
		/// </summary> 
		/// <remarks>
		/// Occurs when Quote timeout. 
		/// Price is untradable after this event.
		/// </remarks>
		public event EventHandler QuoteTimeout;
		/// <summary>
		/// Quote canceled
		/// </summary> 
		/// <remarks>
		/// Occurs when Quote is canceled. Client MUST call Cancel Quote method on this event. 
		/// Reasons: non-market open, Rollover, etc.
		/// </remarks>
		public event EventHandler<RejectedEventArgs> QuoteCanceled;
		/// <summary>
		/// QuoteRequestRejected event
		/// </summary> 
		/// <remarks>
		/// Quote Request rejected. Reasons: API_ERR_INVALID_MAX_SLIPPAGE, API_ERR_TRADING_NOT_AUTHORIZED 
		/// -no rollover will update the instrument, but not raise the QuoteCanceled event.
		/// </remarks>
		public event EventHandler<QuoteRequestRejectedEventArgs> QuoteRequestRejected;
		/// <summary>
		/// Trade executed event
		/// </summary> 
		/// <remarks>
		/// Occurs when Trade executed
		/// </remarks>
		public event EventHandler<TradeExecutedEventArgs> TradeExecuted;
		/// <summary>
		/// Request trade rejected
		/// </summary> 
		/// <remarks>
		/// Occurs when requested trade execution or trade quote is rejected
		/// </remarks>
		public event EventHandler<RequestExecuteTradeRejectedEventArgs> RequestExecuteTradeRejected;

		#endregion User events

		#endregion Methods
		#endregion IForexTrader members
		#region OrderTrader members

		#region Methods

		/// <summary>
		/// Set current instrument.
		/// </summary>
		/// <param name="account">account object for order</param>
		/// <param name="instrument">instrument object for order</param>
		/// <param name="contractParameters">contract parameters, mandatory for forward trades or forex options, unused, can be null otherwise</param>
		/// <param name="orderParameters">order parameters</param>
		/// <returns>
		/// true if instrument has been successfully changed
		/// false if an error occurs
		/// </returns>
		/// <remarks>
		/// After successful instrument change the MDC framework gets prices asynchronously, and raises Forex Price Update event when new price is arrived. 
		/// If error has occurred the SetInstrument method returns false without generating exception message
		/// The account, instrument and instrument price are stored in context and used in Place Order and Set Order command </remarks>
		public Boolean SetOrderInstrument(string account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters)
		{
			CheckState();

			if (orderParameters == null)
				return false;

			// A NaN or auto-suggest price is sent as zero, which the price check in the other
			// overload accepts.
			Double price = TradeHelper.IsNaNOrAutoSuggestPriceValue(orderParameters.OrderPrice) ? 0 : orderParameters.OrderPrice;

            // Market orders carry no price, so any price the caller supplied is dropped.
            if (TradeHelper.IsMarketOrder(orderParameters.OrderType))
				price = 0;

			// The amount is truncated to a whole number here, so 1500.75 is passed on as 1500.
			return SetOrderInstrument(account, instrument, contractParameters, orderParameters.BuySell, orderParameters.OrderType, (int)orderParameters.Amount, price);
		}

		/// <summary>
		/// Request Cancel Order.
		/// </summary>
		/// <param name="account">account object for order</param>
		/// <param name="orderId">Order number that identifies order placed.</param>
        /// <param name="keepOtherRelatedOrder">
        /// If Order is one of linked order - set it true to cancel only that order and keep other linked orders.
        /// Else set false means that if Order is one of linked order - cancel order and all related (linked/oco) orders
        /// </param>
		/// <returns>
		/// true if order has been successfully canceled
		/// false if an error occurs
		/// </returns>
        /// <remarks>Non related (OCO/If-Done) orders just canceled. Related orders will be canceled depending on setting from parameter keepOtherRelatedOrder.</remarks>
        public bool RequestCancelOrder(string account, int orderId, bool keepOtherRelatedOrder)
		{
			CheckState();

            return InternalRequestCancelOrder(account, orderId, keepOtherRelatedOrder);
		}

        public Boolean CreatePlaceOrderTradeData(ExtendedOrderParameters extendedOrderParameters, out TradeData tradeData, out TradeDataExt tradeDataExt)
		{
            tradeData = null;
            tradeDataExt = null;
            CheckState();
			// The current trade data must already describe a valid account, symbol and spot or
			// forward type; option types fail because spotTrade is false.
			if (TradeData == null || !ReadyToSetInstrument(TradeData.Account, TradeData.Instrument, TradeData.InstrumentType, TradeData.Amount, false))
				return false;

			OrderParameters orderParameters = extendedOrderParameters.OrderParameters;

            // A new order must not carry an id; a nonzero id throws rather than returning false
            // because it is a caller error.
            if (orderParameters.OrderId != 0)
			{
				throw new ArgumentException("Order ID should be 0", "orderParameters");
			}

			// Only spot and forward orders can be placed; options are refused without an
			// exception.
			if (TradeData.InstrumentType != InstrumentTypes.Forex && TradeData.InstrumentType != InstrumentTypes.Forward)
				return false;

            // A copy is filled so the live trade data is left untouched; tradeDataExt is always
            // returned as null.
            tradeData = new TradeData(TradeData);

			UpdateTradeDataForPlaceOrder(orderParameters, extendedOrderParameters.AllocationParameters, tradeData);

			return true;
		}

		/// <summary>
		/// Place order.
		/// </summary>
		/// <param name="orderParameters">order parameters</param>
        /// <param name="allocationParameters">allocation parameters</param>
		/// <param name="joinRequest"/>
		/// <param name="tradeTicketRequest"/>
		/// <returns>
		/// true if order request is successfully sent
		/// false if an error occurs
		/// </returns>
		/// <remarks>Success status of the operation is raised asynchronously by Order Placed event.
		/// Errors status of the operation is raised asynchronously by Request Place Order Rejected.</remarks>
		public Boolean RequestPlaceOrder(OrderParameters orderParameters, AllocationParameters allocationParameters, Boolean joinRequest, Boolean tradeTicketRequest)
		{
			CheckState();

            // The id check runs before the state check, so a nonzero id throws even when no
            // instrument is set.
            if (orderParameters.OrderId != 0)
            {
                throw new ArgumentException("Order ID should be 0", "orderParameters");
            }

			// TradeData is read without a null check here, unlike in CreatePlaceOrderTradeData.
			if (TradeData.InstrumentType != InstrumentTypes.Forex && TradeData.InstrumentType != InstrumentTypes.Forward)
				return false;

			// Orders may be placed from either a quote or an order subscription, but not while an
			// execution is pending or the instrument is invalid.
			switch (TradeInstanceState)
			{
				case TradeStates.ValidInstrument:
				case TradeStates.ValidQuote:
				case TradeStates.OrderInstrumentChanged:
				case TradeStates.ValidOrderInstrument:
					// The live trade data is changed before the message is sent, so a failed send
					// still leaves it updated.
					UpdateTradeDataForPlaceOrder(orderParameters, allocationParameters, TradeData);
					return base.SendTradeMessage(TradeMsgStates.PlaceOrderReq);
				case TradeStates.InvalidInstrument:
				case TradeStates.ExecutePending:
				default:
					return false;
			}
		}

		/// <summary>
		/// Request order change
		/// </summary>
		/// <param name="account">account object for order</param>
		/// <param name="orderParameters">order parameters</param>
		/// <returns>
		/// true if Change Order request is successfully sent
		/// false if an error occurs
		/// 
		/// </returns>
        public Boolean RequestChangeOrder(String account, OrderParameters orderParameters)
		{
			CheckState();
            return InternalRequestChangeOrder(account, orderParameters);
		}

		#endregion Methods
		#region User events

		/// <summary>
		/// Order canceled event 
		/// </summary> 
		/// <remarks>
		/// Occurs when order canceled
		/// </remarks>
		public event EventHandler<OrderCanceledEventArgs> OrderCanceled;
		/// <summary>
		/// Request cancel order is rejected 
		/// </summary> 
		/// <remarks>
		/// Occurs when cancel order request is rejected
		/// </remarks>
		public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;
		/// <summary>
		/// Order placed successfully  
		/// </summary> 
		/// <remarks>
		/// Occurs when order placed successfully
		/// </remarks>
		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;
		/// <summary>
		/// Request place order is rejected 
		/// </summary> 
		/// <remarks>
		/// Occurs when request place order request is rejected
		/// </remarks>
		public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;
        /// <summary>
        /// Request change order is rejected 
        /// </summary> 
        /// <remarks>
        /// Occurs when request change order request is rejected
        /// </remarks>
        public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

		#endregion User events
		#endregion OrderTrader members

		#region ITrader members
		#region Methods

		/// <summary>
		/// Set current instrument.
		/// </summary>
		/// <param name="contractParameters">contract parameters, mandatory for forward trades and forex options, not applicable (can be null) for otherwise</param>
		/// <param name="account"></param>
		/// <param name="instrument"></param>
		/// <param name="amount"></param>
		/// <returns> true for success
		///			  false if an error occurs
		/// </returns>
		/// <remarks>
		/// After successful instrument change the MDC framework gets prices asynchronously, and raises ForexPriceUpdate event when new price arrived. If error has occurred the SetInstrument method returns false without generating exception message
		/// The instrument and instrument price are stored in context and used in Place Order and Set Order command </remarks>
		public Boolean SetInstrument(String account, Instrument instrument, ContractParameters contractParameters, Double amount, Int32 closePositionId)
		{
			CheckState();

			// check whether the data is valid
			if (instrument == null || !ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, amount, true))
				return false;

			// Forwards need contract parameters with a set forward date; an OLE date below zero
			// means a date before 30 December 1899 and is refused.
			if (instrument.Type == InstrumentTypes.Forward)
			{
				if (contractParameters == null)
				{
					return false;
				}
				else if (contractParameters.ForwardDate.Type == ForwardDateType.None)
				{
					return false;
				}
				else if (contractParameters.ForwardDate.Date.ToOADate() < 0)
				{
					return false;
				}
			}
			else if (IsForexOption(instrument.Type))
			{
				if (contractParameters == null)
				{
					return false;
				}
				else if (contractParameters.ExpiryDate.ToOADate() < 0)
				{
					return false;
				}
			}

			// The subscription is reset only when account, instrument or contract differ, so
			// resending the same instrument keeps what has been received for it.
			if (!IsSameInstrumentSubscription(this.TradeData, account, instrument, contractParameters, true))
			{
				Reset();
			}

			//order is arrived, save order information
			TradeData.Account = account;
			TradeData.InstrumentType = instrument.Type;
			TradeData.Instrument = instrument.Symbol;
			TradeData.PlaceOrderType = OrderType.None;
			TradeData.Amount = amount;
			TradeData.AmountInPriceCurrency = false;
			TradeData.OrderId = 0;
			// Minus one marks a price or quote that has not yet arrived from the server.
			TradeData.Price = -1;
			TradeData.BuySell = BuySellType.None;
			TradeData.MaxSlippage = Double.NaN;
			TradeData.MaxSlippageValue = Double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.None;
			// The value date is taken from the contract only for forwards; for spot it is left as
			// received.
			if (instrument.Type == InstrumentTypes.Forward)
			{
				TradeData.ValueDate = contractParameters.ForwardDate.Date;
			}
			else if (IsForexOption(instrument.Type))
			{
				TradeData.PutCall = contractParameters.PutCallType;
				TradeData.Strike = contractParameters.Strike;
				TradeData.ExpiryDate = contractParameters.ExpiryDate;
				// Repeats the setting made above for all types; options never quote the amount in
				// the price currency.
				TradeData.AmountInPriceCurrency = false;
				TradeData.UpperBarrier = contractParameters.UpperBarrier;
				TradeData.LowerBarrier = contractParameters.LowerBarrier;
				TradeData.ExpirationCut = contractParameters.ExpirationCut;
				TradeData.ContractId = contractParameters.ContractId;
                TradeData.CashSettled = contractParameters.CashSettled;
			}
			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;
			TradeData.DealerBid = TradeData.DealerAsk = -1;
			TradeData.SpotBid = TradeData.SpotAsk = TradeData.SwapBid = TradeData.SwapAsk = -1;
			TradeData.OtherPositionId = closePositionId;

			// The state is set before sending, so the request is marked as pending even if the
			// send fails.
			TradeInstanceState = TradeStates.InstrumentChanged;
			return SendTradeMessage(TradeMsgStates.OpenPositionReq);
		}

		/// <summary>
		/// Request order execution
		/// </summary>
		/// <param name="buySell">if Buy - the client wants to buy instrument
		///                       if Sell - the client wants to sell instrument</param>
		/// <param name="closePositionId"></param>
		/// <param name="hedgePositionId"></param>
        /// <param name="allocationParameters">allocation parameters</param>
		/// <returns>If Success - order request is successfully sent,
		///			 If error - an executed order failed, only on error</returns>
		/// <remarks>Success status of the operation is raised asynchronously by
		///			 Trade Executed event. Errors status of the operation is raised asynchronously by Request Execute Trade Rejected event</remarks>
		public Boolean RequestExecuteTrade(BuySellType buySell, Int32 closePositionId, Int32 hedgePositionId, AllocationParameters allocationParameters)
		{
			CheckState();

			return InternalRequestExecuteTrade(buySell, closePositionId, hedgePositionId, allocationParameters);
		}

		/// <summary>
		/// Set current instrument.
		/// </summary>
		/// <param name="buySell">if Buy - the client wants to buy instrument
		///                       if Sell - the client wants to sell instrument
		///                       if None - the client receives instrument price</param>
		/// <param name="orderType">Order type: Entry, Limit, Stop</param>
		/// <param name="amount">amount value</param>
		/// <param name="price">limit/stop order price. Must not be negative</param>
		/// <param name="account"></param>
		/// <returns>If Success - Instrument is supported once instrument changed, otherwise false</returns>
		/// <param name="instrument"></param>
		/// <param name="contractParameters"></param>
		/// <remarks>
		/// After successful instrument change the MDC framework gets prices asynchronously, and raises Forex Order Price Update event when new price arrived. 
		/// If error has occurred the SetInstrument method returns false without generating exception message </remarks>
		public Boolean SetOrderInstrument(String account, Instrument instrument, ContractParameters contractParameters, BuySellType buySell, OrderType orderType, Double amount, Double price)
		{
			CheckState();

			// check whether the data is valid
			if (instrument == null || !ReadyToSetInstrument(account, instrument.Symbol, instrument.Type, amount, false))
				return false;

			if (instrument.Type == InstrumentTypes.Forward)
			{
				if (contractParameters == null)
				{
					return false;
				}
				else if (contractParameters.ForwardDate.Type == ForwardDateType.None)
				{
					return false;
				}
				else if (contractParameters.ForwardDate.Date.ToOADate() < 0)
				{
					return false;
				}
			}

            // Zero is an allowed price; negative, NaN and infinite prices are refused.
            if (price < 0 || double.IsNaN(price) || double.IsInfinity(price))
				return false;
			if (buySell == BuySellType.None)
				return false;
			if (orderType == OrderType.None)
				return false;

			if (!IsSameInstrumentSubscription(TradeData, account, instrument, contractParameters, true))
			{
				Reset();
			}

			// The closing flag is cleared before storing, so the placed order type never carries
			// it.
			orderType = orderType & ~OrderType.IsClosingOrder; //remove if Closing flag from order type

			// order is arrived, save order information
			TradeData.Account = account;
			TradeData.InstrumentType = instrument.Type;
			TradeData.Instrument = instrument.Symbol;
			TradeData.PlaceOrderType = orderType;
			TradeData.Amount = amount;
			TradeData.OrderId = 0;
			TradeData.BuySell = buySell;
			TradeData.MaxSlippage = Double.NaN;
			TradeData.MaxSlippageValue = Double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.None;
			TradeData.Price = price;
			if (instrument.Type == InstrumentTypes.Forward)
			{
				TradeData.ValueDate = contractParameters.ForwardDate.Date;
			}
			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;
			TradeData.DealerBid = TradeData.DealerAsk = -1;
			TradeData.SpotBid = TradeData.SpotAsk = TradeData.SwapBid = TradeData.SwapAsk = -1;

			// This state lets RequestPlaceOrder send a place request before any price has arrived.
			TradeInstanceState = TradeStates.OrderInstrumentChanged;

			return SendTradeMessage(TradeMsgStates.OpenOrderReq);
		}
		
		#endregion Methods
		#endregion
		#region IFeedStateSupport members
		#region Methods

		/// <summary>
		/// Request spot date for a forward instrument.
		/// </summary>
		/// <param name="instrument">Forward instrument for which to request the spot date.</param>
		/// <returns>spot date will be available on Spot Date Update event</returns>
		public Boolean RequestSpotDate(Instrument instrument)
		{
			CheckState();
			// A missing or empty symbol throws rather than returning false.
			if (instrument == null || instrument.Symbol == null || instrument.Symbol.Length == 0)
				throw new ArgumentException("Request Spot Date: Incorrect instrument");

			MsgStream msgStream = new MsgStream();
			msgStream.WriteByte((byte)MsgTradeSupportSubFunc.TradeSupSpotDate);
			msgStream.WriteUnicodeString(instrument.Symbol);

			return Send(MessageTypes.TradeSupport, msgStream);
		}

        /// <summary>
        /// Request option Cash Settled/Deliverable type change  
        /// </summary>
        /// <param name="positionId">A position id on which the change should be performed (must be a forex option position).</param>
        /// <param name="accountId">Option parent account id. SHOULD BE SAME AS FOR POSITION (didn't remove this parameter only due to client compatibility issue)</param>
        /// <param name="cashSettled">A new option type</param>
        /// <returns>result will be available on ChangeCashSettledUpdate event</returns>
        public bool RequestCashSettledChange(int positionId, string accountId, bool cashSettled)
        {
            CheckState();
            // Position id zero is rejected at once; no other check is made on the id or on the
            // account string.
            if (positionId == 0)
                throw new ArgumentException("Request Cash Settlement Option Change: Unknown position");

            MsgStream msgStream = new MsgStream();
            msgStream.WriteByte((byte)MsgTradeSupportSubFunc.TradeSupChangeCashSettled);
            msgStream.WriteUnicodeString(accountId);
            msgStream.WriteInt(positionId);
            // The flag is written inverted, so the wire value is true when the position should
            // become deliverable rather than cash settled.
            msgStream.WriteBoolean(!cashSettled);

            return Send(MessageTypes.TradeSupport, msgStream);
        }

		#endregion Methods
		#region User events

		/// <summary>
		/// Event is raised when Forex Price Update
		/// </summary>
		public event EventHandler<ForexSpotPriceUpdateEventArgs> SpotPriceUpdate;

		/// <summary>
		/// Event is raised when Forex Price Update
		/// </summary>
		public event EventHandler<ForexForwardPriceUpdateEventArgs> ForwardPriceUpdate;

		/// <summary>
		/// Event is raised when Forex Price Update
		/// </summary>
        public event EventHandler<ForexOptionPriceUpdateEventArgs> OptionPriceUpdate;

		/// <summary>
		/// Event is raised when Forex Order Price Update
		/// </summary>
		public event EventHandler<ForexOrderSpotPriceUpdateEventArgs> OrderSpotPriceUpdate;

		/// <summary>
		/// Event is raised when Forex Order Price Update
		/// </summary>
		public event EventHandler<ForexOrderForwardPriceUpdateEventArgs> OrderForwardPriceUpdate;

        /// <summary>
        /// Event is raised when Forex Price Update
        /// </summary>
        public event EventHandler<ForexMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

		/// <summary>
		/// Option Info Update event
		/// </summary>
		/// <remarks>
		/// Occurs when option's extended fields like delta, gamma and others are updated.
		/// Raises for Forex options only.
		/// </remarks>
		public event EventHandler<ForexOptionInfoUpdateEventArgs> OptionInfoUpdate;
        /// <summary>
        /// Spot date Update 
        /// </summary> 
        /// <remarks>
        /// Occurs when spot date is arrived.
        /// </remarks>
        public event EventHandler<ForexSpotDateUpdateEventArgs> SpotDateUpdate;
        /// <summary>
        /// Option Cash Settled Change Response
        /// </summary>
        /// <remarks>
        /// Occurs when response on option cash settlement change/freeze is arrived.
        /// </remarks>
        public event EventHandler<ForexOptionCashSettledChangeResponseEventArgs> CashSettledChangeResponse;

		#region Raising events

		private void RaiseQuoteTimeout()
		{
			RaiseConnectionEvent(QuoteTimeout, "ForexTrade.QuoteTimeout");
		}

		private void RaiseQuoteCanceled(RejectReason reason)
		{
			if (QuoteCanceled != null)
				RaiseConnectionEvent(QuoteCanceled, new RejectedEventArgs(reason), "ForexTrade.QuoteCanceled");
		}

		private void RaiseOrderCanceled(String account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters)
		{
			if (OrderCanceled != null)
				RaiseConnectionEvent(OrderCanceled, new OrderCanceledEventArgs(account, instrument, orderParameters, contractParameters), "ForexTrade.OrderCanceled");
		}

		private void RaiseRequestCancelOrderRejected(String account, Int32 orderId, RejectReason reason)
		{
			if (RequestCancelOrderRejected != null)
				RaiseConnectionEvent(RequestCancelOrderRejected, new RequestCancelOrderRejectedEventArgs(account, orderId, reason), "ForexTrade.RequestCancelOrderRejected");
		}

		private void RaiseOrderPlaced(String account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters)
		{
			// The connection is told about the placed order before the handlers of this instance
			// are raised, and is told even when no handler is attached.
			OrderPlacedEventArgs args = new OrderPlacedEventArgs(account, instrument, orderParameters, contractParameters);
			Connection.OnTradeActionCompleted(args);
			RaiseConnectionEvent(OrderPlaced, args, "ForexTrade.OrderPlaced");
		}

		private void RaiseRequestPlaceOrderRejected(String account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters, RejectReason reason)
		{
			if (RequestPlaceOrderRejected != null)
				RaiseConnectionEvent(RequestPlaceOrderRejected, new RequestPlaceOrderRejectedEventArgs(account, instrument, orderParameters, reason, contractParameters), "ForexTrade.RequestPlaceOrderRejected");
		}

		private void RaiseRequestChangeOrderRejected(String account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters, RejectReason reason)
		{
			if (RequestChangeOrderRejected != null)
				RaiseConnectionEvent(RequestChangeOrderRejected, new RequestChangeOrderRejectedEventArgs(account, instrument, orderParameters, reason, contractParameters), "ForexTrade.RequestChangeOrderRejected");
		}

        private void RaiseSpotPriceUpdate(
            Double dealerBid, 
            Double dealerAsk, 
            DateTime valueDate, 
            Double cost, 
            PriceType priceTypeBid, 
            PriceType priceTypeAsk, 
            Double maxOrderAmount, 
            TradeDataAttributes tradeDataAttributes, 
            Boolean marketDepthSupported, 
            Int32 displayExchangeId)
		{
			// The handler is copied to a local so a subscriber leaving between the check and the
			// call cannot cause a null call.
			EventHandler<ForexSpotPriceUpdateEventArgs> handler = SpotPriceUpdate;
			
			if (handler != null)
				RaiseConnectionEvent(handler, new ForexSpotPriceUpdateEventArgs(dealerBid, dealerAsk, valueDate, cost, m_MaxGStopOrderSize, maxOrderAmount, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), tradeDataAttributes, marketDepthSupported), "ForexTrade.SpotPriceUpdate");
		}

        private void RaiseForwardPriceUpdate(
            Double dealerBid, 
            Double dealerAsk, 
            Double spotBid, 
            Double spotAsk, 
            Double swapBid, 
            Double swapAsk, 
            DateTime valueDate, 
            DateTime spotDate, 
            Double cost, 
            PriceType priceTypeBid, 
            PriceType priceTypeAsk, 
            Double maxOrderAmount, 
            TradeDataAttributes tradeDataAttributes, Int32 displayExchangeId)
		{
			EventHandler<ForexForwardPriceUpdateEventArgs> handler = ForwardPriceUpdate;
			if (handler != null)
			{
				RaiseConnectionEvent(handler, new ForexForwardPriceUpdateEventArgs(dealerBid, dealerAsk, spotBid, spotAsk, swapBid, swapAsk, valueDate, spotDate, cost, maxOrderAmount, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), tradeDataAttributes), "ForexTrade.ForwardPriceUpdate");
			}
		}

        private void RaiseOptionPriceUpdate(
            Double dealerBid, 
            Double dealerAsk, 
            Double fxSpotBid, 
            Double fxSpotAsk, 
            Double fxSwapBid, 
            Double fxSwapAsk, 
            DateTime expiryDate, 
            DateTime valueDate, 
            DateTime spotDate, 
            Double cost, 
            PriceType priceTypeBid, 
            PriceType priceTypeAsk,
            TradeDataAttributes tradeDataAttributes, 
            Int32 displayExchangeId)
		{
			EventHandler<ForexOptionPriceUpdateEventArgs> handler = OptionPriceUpdate;
			if (handler != null)
			{
				RaiseConnectionEvent(handler, new ForexOptionPriceUpdateEventArgs(dealerBid, dealerAsk, fxSpotBid, fxSpotAsk, fxSwapBid, fxSwapAsk, expiryDate, valueDate, spotDate, cost, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), tradeDataAttributes ), "ForexTrade.SpotOtcOptionPriceUpdate");
			}
		}

        private void RaiseQuoteRequestRejected(String account, InstrumentTypes instrumentType, string instrumentSymbol, Double amount, RejectReason reason)
        {
			if (QuoteRequestRejected != null)
				RaiseConnectionEvent(QuoteRequestRejected, new QuoteRequestRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), amount, reason), "ForexTrade.QuoteRequestRejected");
        }

        /// <summary>
        /// As with orders, the connection is notified of every execution even when TradeExecuted
        /// has no handlers.
        /// </summary>
        private void RaiseTradeExecuted(String account, Int32 positionId, Instrument instrument, ContractParameters contractParameters, BuySellType buySell, Double amount, Double price, DateTime valueDate)
        {
            TradeExecutedEventArgs args = new TradeExecutedEventArgs(account, positionId, instrument, buySell, amount, price, valueDate, contractParameters);
            Connection.OnTradeActionCompleted(args);
            RaiseConnectionEvent(TradeExecuted, args, "ForexTrade.TradeExecuted");
        }

        private void RaiseRequestExecuteTradeRejected(String account, InstrumentTypes instrumentType, String instrumentSymbol, BuySellType buySell, Double amount, Double price, RejectReason reason)
        {
			if (RequestExecuteTradeRejected != null)
				RaiseConnectionEvent(RequestExecuteTradeRejected, new RequestExecuteTradeRejectedEventArgs(account, new Instrument(instrumentSymbol, instrumentType, false), buySell, amount, price, reason), "ForexTrade.RequestExecuteTradeRejected");
		}

        private void RaiseOrderSpotPriceUpdate(
            Double dealerBid, 
            Double dealerAsk, 
            DateTime valueDate, 
            Double cost, 
            PriceType priceTypeBid,
            PriceType priceTypeAsk, 
            Double maxOrderAmount,
            TradeDataAttributes tradeDataAttributes, 
            Boolean marketDepthSupported, 
            Int32 displayExchangeId)
		{
			EventHandler<ForexOrderSpotPriceUpdateEventArgs> handler = OrderSpotPriceUpdate;
			
			if (handler != null)
				RaiseConnectionEvent(handler, new ForexOrderSpotPriceUpdateEventArgs(dealerBid, dealerAsk, valueDate, cost, m_MaxGStopOrderSize, MaxInMarket, MaxFromMarket, maxOrderAmount, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), tradeDataAttributes, marketDepthSupported), "ForexTrade.OrderSpotPriceUpdate");
		}

        private void RaiseOrderForwardPriceUpdate(
            Double dealerBid, 
            Double dealerAsk, 
            Double fxSpotBid, 
            Double fxSpotAsk, 
            Double fxSwapBid, 
            Double fxSwapAsk, 
            DateTime valueDate, 
            DateTime spotDate, 
            Double cost, 
            PriceType priceTypeBid, 
            PriceType priceTypeAsk, 
            Double maxOrderAmount,
            TradeDataAttributes tradeDataAttributes, 
            Int32 displayExchangeId)
		{
			EventHandler<ForexOrderForwardPriceUpdateEventArgs> handler = OrderForwardPriceUpdate;
			
			if (handler != null)
				RaiseConnectionEvent(handler, new ForexOrderForwardPriceUpdateEventArgs(dealerBid, dealerAsk, fxSpotBid, fxSpotAsk, fxSwapBid, fxSwapAsk, valueDate, spotDate, cost, MaxInMarket, MaxFromMarket, maxOrderAmount, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId), tradeDataAttributes), "ForexTrade.OrderForwardPriceUpdate");
		}

		private void RaisePriceUpdateMarketDepth(
            MarketDepthInfo marketDepthInfo, 
            PriceType priceTypeBid, 
            PriceType priceTypeAsk, 
            Int32 displayExchangeId)
		{
			EventHandler<ForexMarketDepthPriceUpdateEventArgs> handler = MarketDepthPriceUpdate;
			if (handler != null)
				RaiseConnectionEvent(handler, new ForexMarketDepthPriceUpdateEventArgs(marketDepthInfo, new PriceInfo(priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId)), "ForexTrade.MarketDepthPriceUpdate");
		}

		private void RaiseSubSpotDateUpdate(Instrument instrument, DateTime spotDate)
		{
			EventHandler<ForexSpotDateUpdateEventArgs> handler = SpotDateUpdate;
			if (handler != null)
			{
				RaiseConnectionEvent(handler, new ForexSpotDateUpdateEventArgs(instrument, spotDate), "ForexTrade.SpotDateUpdate");
			}
		}

        private void RaiseSubChangeCashSettled(Int32 positionId, String account, RejectReason rejectReason)
        {
            EventHandler<ForexOptionCashSettledChangeResponseEventArgs> handler = CashSettledChangeResponse;
            if (handler != null)
            {
                RaiseConnectionEvent(handler, new ForexOptionCashSettledChangeResponseEventArgs(positionId, account, rejectReason), "ForexTrade.ChangeCashSettledUpdate");
            }
        }


		/// <summary>
		/// This method raises the <see cref="OptionInfoUpdate"/> event.
		/// </summary>
		/// <param name="delta"></param>
		/// <param name="gamma"></param>
		/// <param name="theta"></param>
		/// <param name="vega"></param>
		/// <param name="midVol"></param>
		private void RaiseForexOptionInfoUpdate(Double delta, Double gamma, Double theta, Double vega, Double midVol)
		{
			EventHandler<ForexOptionInfoUpdateEventArgs> handler = OptionInfoUpdate;

			if (handler != null)
			{
				RaiseConnectionEvent(handler, new ForexOptionInfoUpdateEventArgs(delta, gamma, theta, vega, midVol), "ForexTrade.OptionInfoUpdate");
			}
		}

		#endregion Raising events
		#endregion Methods
		#endregion ITrader members

		#region Handle events from base class

		#region Market price update handling

		/// <summary>
		/// Dealer prices are passed as absolute values; a stored minus one for a missing price is
		/// sent as one.
		/// </summary>
		protected override void OnPriceUpdate(Boolean tradeable)
		{
			PriceType priceTypeBid = TradeData.PriceTypeBid;
			PriceType priceTypeAsk = TradeData.PriceTypeAsk;
			// Bid and ask price types are each merged with the type derived from the current state
			// before being reported.
			PriceType curPriceType = GetPriceType(TradeData, tradeable);
			priceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBid, curPriceType, "ForexTrade.OnPriceUpdate Bid", TradeData);
			priceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAsk, curPriceType, "ForexTrade.OnPriceUpdate Ask", TradeData);

			switch (TradeData.InstrumentType)
			{
				case InstrumentTypes.Forex:
					RaiseSpotPriceUpdate(
                        Math.Abs(TradeData.DealerBid), 
                        Math.Abs(TradeData.DealerAsk), 
                        TradeData.ValueDate,
                        TradeData.CommissionIfFilled, 
                        priceTypeBid,
                        priceTypeAsk, 
                        TradeData.MaxOrderAmount, 
                        TradeData.TradeDataAttributes,
						TradeData.HasMarketDepthAccess(),
                        TradeData.DisplayExchangeId);
					break;
				case InstrumentTypes.Forward:
					RaiseForwardPriceUpdate(
                        Math.Abs(TradeData.DealerBid), 
                        Math.Abs(TradeData.DealerAsk), 
                        TradeData.SpotBid, 
                        TradeData.SpotAsk, 
                        TradeData.SwapBid, 
                        TradeData.SwapAsk, 
                        TradeData.ValueDate, 
                        TradeData.SpotDate,
                        TradeData.CommissionIfFilled, 
                        priceTypeBid,
                        priceTypeAsk,   
                        TradeData.MaxOrderAmount, 
                        TradeData.TradeDataAttributes, 
                        TradeData.DisplayExchangeId);
					break;
				case InstrumentTypes.SpotOtcOption:
				case InstrumentTypes.ForexEuropeanOption:
				case InstrumentTypes.ForexAmericanOption:
				case InstrumentTypes.ForexEuropeanOptionPhysicallySettled:
				case InstrumentTypes.ForexAmericanOptionPhysicallySettled:
				case InstrumentTypes.ForexEuropeanDigitalOption:
					RaiseOptionPriceUpdate(
                        Math.Abs(TradeData.DealerBid), 
                        Math.Abs(TradeData.DealerAsk), 
                        TradeData.SpotBid, 
                        TradeData.SpotAsk, 
                        TradeData.SwapBid, 
                        TradeData.SwapAsk, 
                        TradeData.ExpiryDate, 
                        TradeData.ValueDate, 
                        TradeData.SpotDate, 
                        TradeData.CommissionIfFilled, 
                        priceTypeBid,
                        priceTypeAsk, 
                        TradeData.TradeDataAttributes, 
                        TradeData.DisplayExchangeId);
					break;
				default:
					break;
			}
		}

		protected override void OnQuoteTimeout()
		{
			RaiseQuoteTimeout();
		}

		#endregion
		#region Trade Support (OrderTrade) messages handling

		/// <summary>
		/// Trades of any other instrument type are dropped without an event.
		/// </summary>
		protected override void OnTradeExecuted(TradeData msgTradeData)
		{
			switch (msgTradeData.InstrumentType)
			{
				case InstrumentTypes.Forex:
				case InstrumentTypes.Forward:
				case InstrumentTypes.SpotOtcOption:
				case InstrumentTypes.ForexEuropeanOption:
				case InstrumentTypes.ForexAmericanOption:
				case InstrumentTypes.ForexEuropeanOptionPhysicallySettled:
				case InstrumentTypes.ForexAmericanOptionPhysicallySettled:
				case InstrumentTypes.ForexEuropeanDigitalOption:
					// The order id of the message is reported as the position id of the executed
					// trade.
					RaiseTradeExecuted(
						msgTradeData.Account,
						msgTradeData.OrderId,
						new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false),
						msgTradeData.ContractParameters(),
						msgTradeData.BuySell,
						msgTradeData.Amount,
						msgTradeData.Price,
						msgTradeData.ValueDate);
					break;
				default:
					break;
			}
		}

		protected override void OnOrderPlaced(TradeData msgTradeData)
		{
			Instrument instrument = new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false);
            RaiseOrderPlaced(msgTradeData.Account, instrument, msgTradeData.ContractParameters(), GetOrderParameters(msgTradeData));
		}

		protected override void OnOrderCanceled(TradeData msgTradeData)
		{
		    Instrument instrument = new Instrument(msgTradeData.Instrument,msgTradeData.InstrumentType, false);
            RaiseOrderCanceled(msgTradeData.Account, instrument, msgTradeData.ContractParameters(), GetOrderParameters(msgTradeData));
		}

		protected override void OnRequestRejected(TradeData msgTradeData)
		{
			switch (msgTradeData.TradeState)
			{
				case TradeMsgStates.OpenPositionQuoteRejected:
					RaiseQuoteRequestRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, msgTradeData.Amount, msgTradeData.ErrorCode);
					break;
				case TradeMsgStates.OpenPositionReqRejected:
					switch (msgTradeData.InstrumentType)
					{
						case InstrumentTypes.Forex:
						case InstrumentTypes.Forward:
						case InstrumentTypes.SpotOtcOption:
						case InstrumentTypes.ForexEuropeanOption:
						case InstrumentTypes.ForexAmericanOption:
						case InstrumentTypes.ForexEuropeanOptionPhysicallySettled:
						case InstrumentTypes.ForexAmericanOptionPhysicallySettled:
						case InstrumentTypes.ForexEuropeanDigitalOption:
							RaiseRequestExecuteTradeRejected(msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, msgTradeData.BuySell, msgTradeData.Amount, msgTradeData.Price, msgTradeData.ErrorCode);
							break;
						default:
							break;
					}
					break;
				case TradeMsgStates.OpenOrderReqRejected:
					RaiseRequestPlaceOrderRejected(msgTradeData.Account, new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, false), msgTradeData.ContractParameters(), GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
					break;
				case TradeMsgStates.ChangeOrderReqRejected:
					// Only the change order rejection builds its instrument with the third flag
					// set to true.
					RaiseRequestChangeOrderRejected(msgTradeData.Account, new Instrument(msgTradeData.Instrument, msgTradeData.InstrumentType, true), msgTradeData.ContractParameters(), GetOrderParameters(msgTradeData), msgTradeData.ErrorCode);
					break;
				case TradeMsgStates.CancelOrderReqRejected:
					RaiseRequestCancelOrderRejected(msgTradeData.Account, msgTradeData.OrderId, msgTradeData.ErrorCode);
					break;
			}
		}

		protected override void OnQuoteCancel(RejectReason reason)
		{
			RaiseQuoteCanceled(reason);
		}

		/// <summary>
		/// Order prices are never reported as tradeable, and only spot and forward types raise an
		/// event.
		/// </summary>
		protected override void OnOrderPriceUpdate()
		{
			PriceType priceTypeBid = TradeData.PriceTypeBid;
			PriceType priceTypeAsk = TradeData.PriceTypeAsk;
			PriceType curPriceType = GetPriceType(TradeData, false);
			priceTypeBid = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBid, curPriceType, "ForexTrade.OnOrderPriceUpdate Bid", TradeData);
			priceTypeAsk = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAsk, curPriceType, "ForexTrade.OnOrderPriceUpdate Ask", TradeData);

			switch (TradeData.InstrumentType)
			{
				case InstrumentTypes.Forex:
                    RaiseOrderSpotPriceUpdate(
                        Math.Abs(TradeData.DealerBid), 
                        Math.Abs(TradeData.DealerAsk), 
                        TradeData.ValueDate,
                        TradeData.CommissionIfFilled, 
                        priceTypeBid,
                        priceTypeAsk, 
                        TradeData.MaxOrderAmount, 
                        TradeData.TradeDataAttributes,
                        TradeData.HasMarketDepthAccess(),
                        TradeData.DisplayExchangeId);
					break;
				case InstrumentTypes.Forward:
					RaiseOrderForwardPriceUpdate(
                        Math.Abs(TradeData.DealerBid), 
                        Math.Abs(TradeData.DealerAsk), 
                        TradeData.SpotBid, 
                        TradeData.SpotAsk, 
                        TradeData.SwapBid, 
                        TradeData.SwapAsk, 
                        TradeData.ValueDate, 
                        TradeData.SpotDate,
                        TradeData.CommissionIfFilled, 
                        priceTypeBid,
                        priceTypeAsk,   
                        TradeData.MaxOrderAmount, 
                        TradeData.TradeDataAttributes, 
                        TradeData.DisplayExchangeId);
					break;
				default:
					break;
			}
		}

		protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, Boolean tradeable, ICollection<FeedData> updates)
		{
			MarketDepthBook mdb = marketDepthData.MarketDepthBook;

			// The counts come from the book itself rather than from the array lengths.
			int bidsCount = mdb.NoOfBids;
			int asksCount = mdb.NoOfOffers;
			// true when there are no depth values or the best depth value is empty
			bool priceTypeBid = (bidsCount <= 0 || mdb.BidSizesArray[0] == 0);
			bool priceTypeAsk = (asksCount <= 0 || mdb.AskSizesArray[0] == 0);

			RejectReason reason = marketDepthData.ErrorCode;
			PriceType priceTypeBid2 = marketDepthData.PriceTypeBid;
			PriceType priceTypeAsk2 = marketDepthData.PriceTypeAsk;
			// One price type is built for both sides: if either side is empty, the combined type
			// reflects that.
			PriceType priceType = PriceTypeHelper.CreatePriceType(priceTypeBid || priceTypeAsk, reason);

			priceTypeBid2 = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeBid2, priceType, "ForexTrade.OnMarketDepthUpdate Bid", TradeData);
			priceTypeAsk2 = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds(priceTypeAsk2, priceType, "ForexTrade.OnMarketDepthUpdate Ask", TradeData);

			MarketDepthInfo marketDepthInfo = MarketDepthHelper.GetMarketDepthInfo(mdb);
			IList<FeedData> marketDepthFieldUpdates = MarketDepthHelper.GetMarketDepthFieldUpdates(marketDepthInfo, mdb.UsingOrders);
			// Depth field updates are appended to the caller's collection before the event is
			// raised, so listeners and feed consumers see the same book.
			updates.AddRange(marketDepthFieldUpdates);

            RaisePriceUpdateMarketDepth(marketDepthInfo, priceTypeBid2, priceTypeAsk2, TradeData.DisplayExchangeId);
		}

		protected override Boolean OnTradeSupportMessage(MitsMessage message)
		{
			// A trade support body needs at least the sub-function byte plus further data, so
			// anything under two bytes is not handled here.
			if (message.Body.Length < 2) //check message length
				return false;

			// Reading the sub-function advances the body, so each case below starts reading at its
			// own payload.
			MsgTradeSupportSubFunc subFunc = (MsgTradeSupportSubFunc)message.Body.ReadByte(); //read message id from message body
			
			switch (subFunc)
			{
				case MsgTradeSupportSubFunc.TradeSupSpotDate:
                    { 
						// The spot date reply must hold a length-prefixed symbol (two-byte length
						// plus the characters), a four-byte roll interest and an eight-byte date;
						// anything shorter is left unprocessed and reported as not handled.
						if (!message.Body.CanReadBytes(2 + message.Body.PeekShort() + 4 + 8)) //check message length: sizeof(string)+string+int32+double
							return false;
                        string instrumentSymbol = message.Body.ReadUnicodeString();
                        // Roll interest is read only to advance past it in the stream; it is not
                        // passed on to the event.
                        int rollInterest = message.Body.ReadInt();
                        DateTime spotDate = message.Body.ReadUtcDateTime();

                        // The reply carries only a symbol, so the instrument is always reported as
                        // a Forex type whatever type the request was made with.
                        var instrument = new Instrument(instrumentSymbol, InstrumentTypes.Forex, false);

                        RaiseSubSpotDateUpdate(instrument, spotDate);
                        break;
                    }

                case MsgTradeSupportSubFunc.TradeSupChangeCashSettled:
                    {
                        // The peeked short is the string length prefix, read without advancing so
                        // that ReadUnicodeString can consume it afterwards.
                        int bodyLeft = message.Body.PeekShort();
                        // The body needs the prefixed account string followed by two four-byte
                        // integers, the position id and the reject reason.
                        if (!message.Body.CanReadBytes(2 + bodyLeft + 4 + 4)) //check message length
                            return false;

                        var accountId = message.Body.ReadUnicodeString();
                        var positionId = message.Body.ReadInt();
                        var rejectReason = message.Body.ReadInt();
                        RaiseSubChangeCashSettled(positionId, accountId, (RejectReason)rejectReason);
                        break;
                    }
				default:
					return false;
			}

			return true; //command processed
		}

		/// <summary>
		/// Option sensitivities are reported only while the current subscription is a forex option;
		/// the event carries five of them, and rho and phi reach only the feed updates.
		/// </summary>
		protected override Boolean OnTradeDataExtUpdate(TradeDataExt tradeDataExt, Boolean fromMsgTradeExt, ICollection<FeedData> updates)
		{
			if (tradeDataExt.ExtTradeDataType == ExtTradeDataTypes.OptionsGreeks)
			{
				if (Instrument.IsForexOption(TradeData.InstrumentType))
				{
					updates.Add(new FeedData(TradeFeedField.ForexOptionGamma, tradeDataExt.ForexOptionsGreeks.Gamma));
					updates.Add(new FeedData(TradeFeedField.ForexOptionDelta, tradeDataExt.ForexOptionsGreeks.Delta));
					updates.Add(new FeedData(TradeFeedField.ForexOptionTheta, tradeDataExt.ForexOptionsGreeks.Theta));
					updates.Add(new FeedData(TradeFeedField.ForexOptionRho, tradeDataExt.ForexOptionsGreeks.Rho));
                    updates.Add(new FeedData(TradeFeedField.ForexOptionPhi, tradeDataExt.ForexOptionsGreeks.Phi));
					updates.Add(new FeedData(TradeFeedField.ForexOptionVega, tradeDataExt.ForexOptionsGreeks.Vega));
					updates.Add(new FeedData(TradeFeedField.ForexOptionMidVol, tradeDataExt.ForexOptionsGreeks.MidVol));
					RaiseForexOptionInfoUpdate(tradeDataExt.ForexOptionsGreeks.Delta, tradeDataExt.ForexOptionsGreeks.Gamma, tradeDataExt.ForexOptionsGreeks.Theta, tradeDataExt.ForexOptionsGreeks.Vega, tradeDataExt.ForexOptionsGreeks.MidVol);
				}
			}
			else if (tradeDataExt.ExtTradeDataType == ExtTradeDataTypes.NewInstrumentBasic)
			{
				// The maximum guaranteed-stop size is cached so later spot price events can report
				// it.
				m_MaxGStopOrderSize = tradeDataExt.NewInstrumentBasic.MaxGStopOrderSize;
				updates.Add(new FeedData(TradeFeedField.MaxGStopOrderSize, m_MaxGStopOrderSize));
			}
			// The base class always handles the update too, whichever case applied here.
			return base.OnTradeDataExtUpdate(tradeDataExt, fromMsgTradeExt, updates);
		}
		#endregion
		#endregion Handle events from base class


        #region "Forex specific" helpers

        internal static bool IsForexOption(InstrumentTypes type)
        {
            return (type == InstrumentTypes.SpotOtcOption || 
                    type == InstrumentTypes.ForexEuropeanOption || type == InstrumentTypes.ForexAmericanOption || 
                    type == InstrumentTypes.ForexEuropeanOptionPhysicallySettled || type == InstrumentTypes.ForexAmericanOptionPhysicallySettled || 
                    type == InstrumentTypes.ForexEuropeanDigitalOption);
        }

        protected override void DoResetInstrumentInfo()
        {
            m_MaxGStopOrderSize = 0;
        }

        /// <summary>
        /// Options pass only for quote subscriptions (spotTrade true); negative, NaN or infinite
        /// amounts are refused and zero is allowed.
        /// </summary>
        private bool ReadyToSetInstrument(String account, String symbol, InstrumentTypes type, Double contracts, bool spotTrade)
        {
            if (String.IsNullOrEmpty(account))
                return false;

            if (String.IsNullOrEmpty(symbol))
                return false;

            if (!(type == InstrumentTypes.Forex || type == InstrumentTypes.Forward || (IsForexOption(type) && spotTrade)))
                return false;

            if (Double.IsNaN(contracts) || Double.IsInfinity(contracts) || (contracts < 0))
                return false;

            return true;
        }

        #endregion
    }
}
