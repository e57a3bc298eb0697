/*
 * Lets a client trade CFD and spot instruments over a MITS connection. It sends instrument, place,
 * change, cancel and interest-rate requests, and turns the server's replies into typed events.
 * Quick-trade and order subscriptions are recorded by SetQuickTradeInstrument and
 * SetOrderInstrument in the inherited TradeData and TradeInstanceState. RequestPlaceOrder only
 * sends while TradeInstanceState holds one of the instrument or quote states, and
 * CreatePlaceOrderTradeData refuses unless TradeData passes ReadyToSetInstrument, so one of the
 * two setters has to run first. The TradeBase overrides in the protected section receive server
 * traffic and raise the matching event only for CFD or Spot data where they check the type.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients.Internal.Extensions;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.Mits2.Communication.Clients.Trade
{
	/// <summary>
	/// TradeData, TradeInstanceState, Connection and the Send helpers are not declared in this
	/// non-partial class, so they come from TradeBase; the methods here read and overwrite the
	/// single inherited TradeData instance rather than keeping their own request state.
	/// </summary>
	internal class CfdTrade : TradeBase, ICfdTrade
	{
		#region Properties

		#region Server data

		public int UniqueId
		{
			get;
			set;
		}

		#endregion

		#endregion

		#region Constructor
		/// <summary>
		/// MarketDepthSupport is switched on here; OnMarketDepthUpdate below is the override that
		/// turns depth books into MarketDepthPriceUpdate events.
		/// </summary>
		public CfdTrade( IConnectionInternal connection )
			: base( connection )
		{
			ResetInstrumentInfo();
			MarketDepthSupport = true;
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Setting each event to null releases every subscriber delegate, so disposed instances
		/// stop raising events and no longer hold references to handlers. The IsDisposed guard
		/// makes this run once, while base.Dispose is still called on every path.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && !IsDisposed )
			{
				TradeExecuted = null;

				OrderCanceled = null;
				RequestCancelOrderRejected = null;

				OrderPlaced = null;
				RequestPlaceOrderRejected = null;
				RequestChangeOrderRejected = null;

				QuickTradePriceUpdate = null;
				OrderPriceUpdate = null;
				MarketDepthPriceUpdate = null;
				InterestRateUpdate = null;
				BorrowingCostUpdate = null;
			}
			base.Dispose( disposing );
		}

		#endregion

		#region ITrade

		public event EventHandler<TradeExecutedEventArgs> TradeExecuted;

		/// <summary>
		/// Adapter from the OrderParameters form to the positional overload below. It returns false
		/// for null parameters and otherwise passes closePositionId 0 and the algorithmic strategy
		/// id through.
		/// </summary>
		public bool SetOrderInstrument( string account, Instrument instrument, ContractParameters contractParameters, OrderParameters orderParameters )
		{
			CheckState();

			if ( orderParameters == null )
			{
				return false;
			}

			// A NaN or auto-suggest price becomes 0, and any market order is forced to 0 whatever
			// was supplied; this keeps the positional overload's price < 0 and NaN checks from
			// rejecting such orders.
			var price = TradeHelper.IsNaNOrAutoSuggestPriceValue( orderParameters.OrderPrice ) ? 0 : orderParameters.OrderPrice;
			if(TradeHelper.IsMarketOrder(orderParameters.OrderType))
			{
				price = 0;
			}

			// Without AllowDecimalAmount the cast truncates toward zero, so an Amount of 2.7 is
			// sent as 2 contracts.
			var amount = orderParameters.AllowDecimalAmount ? orderParameters.Amount : ( int )orderParameters.Amount;
			return SetOrderInstrument( account, instrument, orderParameters.BuySell, orderParameters.OrderType, amount, price,
									   0, orderParameters.AlgorithmicOrderStrategyId );
		}

		/// <summary>
		/// Builds a small stand-alone TradeData instead of using the shared one, so a cancel does
		/// not disturb the current subscription. An empty account throws rather than returning
		/// false.
		/// </summary>
		public bool RequestCancelOrder( string account, int orderId, bool keepOtherRelatedOrder )
		{
			CheckState();

			if ( string.IsNullOrEmpty( account ) )
			{
				throw new InvalidOperationException( "Account must be set." );
			}

			var msgTradeData = new TradeData
							   {
								   OrderId = orderId,
								   Account = account,
								   PlaceCFDatMarketPrice = true // Must be true so that Trading Service can identify product type
							   };

			if ( keepOtherRelatedOrder )
			{
				// The flag is OR-ed into InstrSpecFlags, so any other bits already in the new
				// TradeData stay set.
				msgTradeData.InstrSpecFlags |= TradeData.ISF_KEEP_OTHER_RELATED_ORDER;
			}

			return SendTradeMessage( TradeMsgStates.CancelOrder, msgTradeData );
		}

		/// <summary>
		/// Prepares the same message RequestPlaceOrder would send but does not send it. Both outs
		/// are null whenever it returns false. The readiness test runs before the OrderId test, so
		/// with no usable instrument in TradeData the call returns false instead of throwing for a
		/// non-zero OrderId.
		/// </summary>
		public bool CreatePlaceOrderTradeData( ExtendedOrderParameters extendedOrderParameters, out TradeData tradeData, out TradeDataExt tradeDataExt )
		{
		    tradeData = null;
		    tradeDataExt = null;
		    CheckState();

			//Check for subscription established before sending message
			if ( TradeData == null || ReadyToSetInstrument( TradeData.Account, TradeData.Instrument,
				TradeData.InstrumentType, TradeData.Amount ) == false )
			{
				return false;
			}

			if ( extendedOrderParameters.OrderParameters.OrderId != 0 )
			{
				throw new ArgumentException( "Order ID should be 0", "extendedOrderParameters" );
			}

            // The message is built on a new TradeData constructed from the shared one, and the
            // shared TradeData is not assigned to here, unlike in RequestPlaceOrder.
            tradeData = new TradeData(TradeData);
			var orderType = extendedOrderParameters.OrderParameters.OrderType;

            UpdateTradeDataForPlaceOrder( extendedOrderParameters.OrderParameters, extendedOrderParameters.AllocationParameters, tradeData);

			// With a trade-ticket request CallbackRequest is set and JoinRequest follows
			// joinRequest. Without one only CallbackRequest is cleared, and JoinRequest keeps
			// whatever value came from TradeData.
			if ( extendedOrderParameters.TradeTicketRequest )
			{
				if ( extendedOrderParameters.JoinRequest )
				{
                    tradeData.TradeDataAttributes |= TradeDataAttributes.JoinRequest;
				}
				else
				{
                    tradeData.TradeDataAttributes &= ~TradeDataAttributes.JoinRequest;
				}

                tradeData.TradeDataAttributes |= TradeDataAttributes.CallbackRequest;
			}
			else
			{
                tradeData.TradeDataAttributes &= ~TradeDataAttributes.CallbackRequest;
			}

            // For CFDs the requested price travels in PlaceMarketPrice and Price is set to -1;
            // GetOrderParameters reads it back from the same field. For Spot, Price keeps the
            // value UpdateTradeDataForPlaceOrder gave it.
            tradeData.PlaceCFDatMarketPrice = tradeData.InstrumentType == InstrumentTypes.CFD;
			if ( tradeData.PlaceCFDatMarketPrice )
			{
                tradeData.Price = -1;
                tradeData.PlaceMarketPrice = extendedOrderParameters.OrderParameters.OrderPrice;
			}

            // tradeDataExt is filled only by this call, so the outs are both set just before the
            // method returns true.
            UpdateTradeDataWithAlgorithmicOrderData(extendedOrderParameters.OrderParameters, orderType, tradeData, out tradeDataExt);

		    return true;
		}

        /// <summary>
        /// Unlike CreatePlaceOrderTradeData this writes into the shared TradeData, so the attribute
        /// and price changes remain on the subscription after the send. It also skips
        /// ReadyToSetInstrument and relies on TradeInstanceState alone.
        /// </summary>
        public bool RequestPlaceOrder( OrderParameters orderParameters, AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest )
		{
			CheckState();

			if ( orderParameters.OrderId != 0 )
			{
				throw new ArgumentException( "Order ID should be 0", "orderParameters" );
			}

			// Checking instrument status is vital, because a price update and a TradeMsgUpdate could object coming in one left over from a previous instrument

			switch ( TradeInstanceState )
			{
				// SetQuickTradeInstrument leaves the state at InstrumentChanged and
				// SetOrderInstrument at OrderInstrumentChanged, so sending is allowed straight
				// after either call without waiting for a quote.
				case TradeStates.InstrumentChanged:
				case TradeStates.ValidInstrument:
				case TradeStates.ValidQuote:
				case TradeStates.OrderInstrumentChanged:
				case TradeStates.ValidOrderInstrument:
					{
						var orderType = orderParameters.OrderType;
                        UpdateTradeDataForPlaceOrder( orderParameters, allocationParameters, TradeData );

						if ( tradeTicketRequest )
						{
							if ( joinRequest )
							{
								TradeData.TradeDataAttributes |= TradeDataAttributes.JoinRequest;
							}
							else
							{
								TradeData.TradeDataAttributes &= ~TradeDataAttributes.JoinRequest;
							}

							TradeData.TradeDataAttributes |= TradeDataAttributes.CallbackRequest;
						}
						else
						{
							TradeData.TradeDataAttributes &= ~TradeDataAttributes.CallbackRequest;
						}

						TradeData.PlaceCFDatMarketPrice = TradeData.InstrumentType == InstrumentTypes.CFD;
						if ( TradeData.PlaceCFDatMarketPrice )
						{
							TradeData.Price = -1;
							TradeData.PlaceMarketPrice = orderParameters.OrderPrice;
						}

                        TradeDataExt tradeDataExt;
                        UpdateTradeDataWithAlgorithmicOrderData( orderParameters, orderType, TradeData, out tradeDataExt );

						// Only tradeDataExt is handed to SendTradeMessage here, while
						// RequestChangeOrder passes both the TradeData and the extension.
						return SendTradeMessage( TradeMsgStates.PlaceOrderRequest, tradeDataExt );
					}
				// In any other state nothing is sent and false is returned, without an exception.
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds a stand-alone TradeData from orderParameters alone, so changing an order neither
		/// needs nor alters the current subscription. OrderId must be non-zero and account
		/// non-empty, or it throws.
		/// </summary>
		public bool RequestChangeOrder( string account, OrderParameters orderParameters )
		{
			CheckState();

			if ( orderParameters.OrderId == 0 )
			{
				throw new ArgumentException( "Order ID should be non-zero", "orderParameters" );
			}

			if ( string.IsNullOrEmpty( account ) )
			{
				throw new InvalidOperationException( "Account must be set." );
			}

			// The helper gets a local variable by ref, so whatever it changes lands in the message
			// and never in orderParameters.OrderDuration.
			var orderExpiryDate = orderParameters.OrderDuration.ExpiryDate;
			ZeroNonGtdExpiryDate( orderParameters.OrderDuration.Duration, ref orderExpiryDate );

			var orderType = orderParameters.OrderType;
			var trailingStopPriceDistance = orderParameters.TrailingStopPriceDistance;
			var trailingStopPriceChangeThreshold = orderParameters.TrailingStopPriceChangeThreshold;
            // Again locals are adjusted by ref: the server-side order type and trailing-stop
            // values go into the message while orderParameters keeps the caller's values.
            TradeHelper.AdjustOrderTypeToServer(ref orderType, ref trailingStopPriceDistance, ref trailingStopPriceChangeThreshold);

            var tradeData = new TradeData
			{
				OrderId = orderParameters.OrderId,
				Account = account,
				PlaceOrderType = orderType,
				Amount = orderParameters.Amount,
				MaxSlippage = double.NaN,
				MaxSlippageValue = double.NaN,
				MaxSlippageFormat = DistanceFormat.RawPrice,
				PlaceOrderDuration = orderParameters.OrderDuration.Duration,
				OrderExpiryDateTime = orderExpiryDate,
				PlaceCFDatMarketPrice = true, // Must be true so that Trading Service can identify product type
				Price = -1,
				PlaceMarketPrice = orderParameters.OrderPrice,
				PriceLevel2 = orderParameters.PriceLevel2,
				TrailingStopPriceDiff = trailingStopPriceDistance,
				TrailingStopPriceChangeThreshold = trailingStopPriceChangeThreshold,
				OrderNote = orderParameters.Note,
				PlaceOrderRelation = orderParameters.OrderRelation,
				OtherOrderId = orderParameters.RelatedOrderId,
				SecondOtherOrderId = orderParameters.SecondRelatedOrderId,
			};

			// Checked after the adjustment, so the test sees the order type the server will
			// receive.
			if ( tradeData.PlaceOrderType == OrderType.AlgorithmicOrder )
			{
				var extTradeData = new TradeDataExt
				{
					ExtTradeDataType = ExtTradeDataTypes.Algorithmic
				};

				extTradeData.AlgorithmicData.AlgorithmicStrategyID = orderParameters.AlgorithmicOrderStrategyId;

				// Each parameter is written into extTradeData by SetAlgoParameterValue; an empty
				// list sends the extension with only the strategy id.
				foreach ( var algoParameter in orderParameters.AlgorithmicOrderParameterList )
				{
					SetAlgoParameterValue( extTradeData, algoParameter );
				}

				return SendTradeMessage( TradeMsgStates.ChangeOrderRequest, tradeData, extTradeData );
			}

			// Non-algorithmic changes are sent without an extension block.
			return SendTradeMessage( TradeMsgStates.ChangeOrderRequest, tradeData );
		}

		public event EventHandler<OrderCanceledEventArgs> OrderCanceled;

		public event EventHandler<RequestCancelOrderRejectedEventArgs> RequestCancelOrderRejected;

		public event EventHandler<OrderPlacedEventArgs> OrderPlaced;

		public event EventHandler<RequestPlaceOrderRejectedEventArgs> RequestPlaceOrderRejected;

		public event EventHandler<RequestChangeOrderRejectedEventArgs> RequestChangeOrderRejected;

		#endregion

		#region ICfdTrade

		/// <summary>
		/// Subscribes the shared TradeData to quick-trade prices for one instrument. It returns
		/// false without sending for a null instrument or when ReadyToSetInstrument fails.
		/// Afterwards OnPriceUpdate raises QuickTradePriceUpdate from the fields the server fills.
		/// </summary>
		public bool SetQuickTradeInstrument( string account, Instrument instrument, double contracts, int closePositionId )
		{
			CheckState();

			if ( instrument == null )
			{
				return false;
			}

			//Check for subscription established before sending message
			if ( ReadyToSetInstrument( account, instrument.Symbol, instrument.Type, contracts ) == false )
			{
				return false;
			}

			// CFDRefinitive is folded into CFD before the subscription is compared and stored, so
			// an instrument given as either type is matched and kept as CFD.
			var instrumentType = instrument.Type == InstrumentTypes.CFDRefinitive ? InstrumentTypes.CFD : instrument.Type;

			// Reset runs only when account, symbol or type differ, so repeating the call for the
			// same instrument keeps the existing state apart from the fields overwritten below.
			if ( !IsSameInstrumentSubscription( TradeData, account, instrument.Symbol, instrumentType, null, true ) )
			{
				Reset();
			}

			TradeData.Account = account;
			TradeData.InstrumentType = instrumentType;
			TradeData.Instrument = instrument.Symbol;
			// Order type, side, order id and slippage are set to neutral values because a
			// quick-trade subscription does not describe an order.
			TradeData.PlaceOrderType = OrderType.NotApplicable;
			TradeData.Amount = contracts;
			TradeData.OrderId = 0;

			TradeData.BuySell = BuySellType.NotApplicable;
			TradeData.MaxSlippage = double.NaN;
			TradeData.MaxSlippageValue = double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.RawPrice;

			TradeData.Strike = -1;

			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;

			// The state is set before SendTradeMessage, so it is already InstrumentChanged even if
			// the send returns false.
			TradeInstanceState = TradeStates.InstrumentChanged;

			// All cached prices are set to -1 so values left from a previous instrument are not
			// carried into the new subscription.
			TradeData.Price = -1;
			TradeData.PlaceMarketPrice = -1;
			TradeData.DealerBid = TradeData.DealerAsk = -1;
			TradeData.SpotBid = TradeData.SpotAsk = -1;
			TradeData.SwapBid = TradeData.SwapAsk = -1;

			TradeData.OtherPositionId = closePositionId;

			return SendTradeMessage( TradeMsgStates.SetQuickTradeInstr );
		}

		/// <summary>
		/// Subscribes the shared TradeData to order prices for one instrument and side. On top of
		/// ReadyToSetInstrument it needs a finite, non-negative price and an applicable side and
		/// order type. A price of 0 passes, which is what the OrderParameters overload sends for
		/// market orders.
		/// </summary>
		public bool SetOrderInstrument( string account, Instrument instrument, BuySellType buySell, OrderType orderType,
										double contracts, double price, int closePositionId, int algorithmicOrderStrategyId = 0 )
		{
			CheckState();

			if ( instrument == null )
			{
				return false;
			}

			//Check for subscription established before sending message
			if ( ReadyToSetInstrument( account, instrument.Symbol, instrument.Type, contracts ) == false )
			{
				return false;
			}

			// NaN fails no comparison, so price < 0 lets it through and the separate IsNaN test
			// below is what rejects it.
			if ( price < 0 )
			{
				return false;
			}

			if ( double.IsNaN( price ) )
			{
				return false;
			}

			if ( double.IsInfinity( price ) )
			{
				return false;
			}

			if ( buySell == BuySellType.NotApplicable )
			{
				return false;
			}

			if ( orderType == OrderType.NotApplicable )
			{
				return false;
			}

			// Same CFDRefinitive-to-CFD folding as in SetQuickTradeInstrument, so both kinds of
			// subscription compare alike.
			var instrumentType = instrument.Type == InstrumentTypes.CFDRefinitive ? InstrumentTypes.CFD : instrument.Type;

			if ( !IsSameInstrumentSubscription( TradeData, account, instrument.Symbol, instrumentType, null, true ) )
			{
				Reset();
			}

			var trailingStopPriceDiff = 0.0;
			var trailingStopPriceChangeThreshold = 0.0;
            // Only the adjusted orderType is kept. The two trailing-stop locals are zeroed inputs
            // for the helper's signature and are discarded after the call.
            TradeHelper.AdjustOrderTypeToServer( ref orderType, ref trailingStopPriceDiff, ref trailingStopPriceChangeThreshold );

			TradeData.Account = account;
			TradeData.InstrumentType = instrumentType;
			TradeData.Instrument = instrument.Symbol;
			TradeData.PlaceOrderType = orderType;
			TradeData.Amount = contracts;
			TradeData.OrderId = 0;

			TradeData.BuySell = buySell;
			TradeData.MaxSlippage = double.NaN;
			TradeData.MaxSlippageValue = double.NaN;
			TradeData.MaxSlippageFormat = DistanceFormat.RawPrice;
			// Set to true here for every accepted type, Spot included, so the limit price is
			// carried in PlaceMarketPrice and Price is -1.
			TradeData.PlaceCFDatMarketPrice = true;

			TradeData.Price = -1;
			TradeData.PlaceMarketPrice = price;

			TradeData.Strike = -1;

			TradeData.AllocationKeyId = 0;
			TradeData.PositionBuildUp = false;

			// This is the state RequestPlaceOrder accepts next; it is set before the send, so it
			// holds even if the send fails.
			TradeInstanceState = TradeStates.OrderInstrumentChanged;

			TradeData.DealerBid = TradeData.DealerAsk = -1;
			TradeData.SpotBid = TradeData.SpotAsk = -1;
			TradeData.SwapBid = TradeData.SwapAsk = -1;

			TradeData.OtherPositionId = closePositionId;
			// AlgoStrategyId defaults to 0 when the optional argument is omitted.
			TradeData.AlgoStrategyId = algorithmicOrderStrategyId;

			return SendTradeMessage( TradeMsgStates.SetOrderInstr );
		}

		/// <summary>
		/// The request body is one sub-function byte followed by the currency string. A null or
		/// empty currency returns false without sending. TradeSupCfdIrEx replies handled by
		/// OnTradeSupportMessage raise InterestRateUpdate.
		/// </summary>
		public bool RequestInterestRates( string currency )
		{
			CheckState();

			if ( string.IsNullOrEmpty( currency ) )
			{
				return false;
			}

			var msgStream = new MsgStream();
			msgStream.WriteByte( ( byte )MsgTradeSupportSubFunc.TradeSupCfdInterestRatesRequestEx );
			msgStream.WriteUnicodeString( currency );

			return Send( MessageTypes.TradeSupport, msgStream );
		}

		public event EventHandler<CfdQuickTradePriceUpdateEventArgs> QuickTradePriceUpdate;

		public event EventHandler<CfdOrderPriceUpdateEventArgs> OrderPriceUpdate;

		public event EventHandler<CfdMarketDepthPriceUpdateEventArgs> MarketDepthPriceUpdate;

		public event EventHandler<CfdInterestRateUpdateEventArgs> InterestRateUpdate;

		public event EventHandler<CfdBorrowingCostUpdateEventArgs> BorrowingCostUpdate;

		#endregion

		#region Raise events

		/// <summary>
		/// The margin and market-limit values in the event come from the inherited properties at
		/// the moment of raising, not from the arguments; the bid and ask price types are wrapped
		/// with DataProvider and the exchange id into one PriceInfo.
		/// </summary>
		private void RaiseQuickTradePriceUpdate( double dealerBid, double dealerAsk,
			double costSell, double costBuy, double marketBid, double marketAsk,
			string currency, DateTime valueDate, bool validForTrade, double priceToContractFactor,
			TradeDataAttributes tradeDataAttributes, PriceType priceTypeBid, PriceType priceTypeAsk,
			int displayExchangeId )
		{
			var handler = QuickTradePriceUpdate;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new CfdQuickTradePriceUpdateEventArgs( dealerBid, dealerAsk,
						costSell, costBuy, marketBid, marketAsk, currency, valueDate, priceToContractFactor,
						tradeDataAttributes, InitialMargin, MaintenanceMargin, MaxInMarket, MaxFromMarket, new PriceInfo( priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId ) ),
						"CfdTrade.QuickTradePriceUpdate" );
			}
		}

		/// <summary>
		/// Like the quick-trade version, margins and limits are read from inherited properties at
		/// raise time, and marketDepthSupported is passed through so subscribers can tell whether
		/// depth data may follow.
		/// </summary>
		private void RaiseOrderPriceUpdate( double dealerBid, double dealerAsk, double marketBid, double marketAsk,
			double upFrontCost, double commissionIfFilled, double estimatedCfdPrice, string currency, DateTime valueDate,
			double priceToContractFactor, double roundingPipSize, TradeDataAttributes tradeDataAttributes, PriceType priceTypeBid,
			PriceType priceTypeAsk, bool marketDepthSupported, int displayExchangeId )
		{
			var handler = OrderPriceUpdate;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new CfdOrderPriceUpdateEventArgs( dealerBid, dealerAsk, marketBid, marketAsk,
						upFrontCost, commissionIfFilled, estimatedCfdPrice, currency, valueDate, priceToContractFactor,
						roundingPipSize, tradeDataAttributes, InitialMargin, MaintenanceMargin, MaxInMarket,
						MaxFromMarket, new PriceInfo( priceTypeBid, priceTypeAsk, DataProvider, displayExchangeId ), marketDepthSupported ), "CfdTrade.OrderPriceUpdate" );
			}
		}

		private void RaisePriceUpdateMarketDepth( MarketDepthInfo marketDepthInfo, int displayExchangeId )
		{
			var handler = MarketDepthPriceUpdate;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new CfdMarketDepthPriceUpdateEventArgs( marketDepthInfo, displayExchangeId ), "CfdTrade.MarketDepthPriceUpdate" );
			}
		}

		public void RaiseInterestRateUpdate( string currency, string account,
			double oneDayBuyInterestRate, double oneDaySellInterestRate, int decimals, double oneDayBuyHardToFinanceRate )
		{
			var handler = InterestRateUpdate;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new CfdInterestRateUpdateEventArgs( currency, account,
						oneDayBuyInterestRate, oneDaySellInterestRate, decimals, oneDayBuyHardToFinanceRate ), "CfdTrade.InterestRateExUpdate" );
			}
		}

		public void RaiseCfdBorrowingCostUpdate( Instrument instrument, double oneDayBorrowingCost )
		{
			var handler = BorrowingCostUpdate;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new CfdBorrowingCostUpdateEventArgs( instrument, oneDayBorrowingCost ), "CfdTrade.BorrowingCostUpdate" );
			}
		}

		private void RaiseOrderCanceled( string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters )
		{
			var handler = OrderCanceled;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new OrderCanceledEventArgs( account, new Instrument( instrumentSymbol, instrumentType, false ), orderParameters, null ), "CfdTrade.OrderCanceled" );
			}
		}

		private void RaiseRequestCancelOrderRejected( string account, int orderId, RejectReason reason )
		{
			var handler = RequestCancelOrderRejected;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new RequestCancelOrderRejectedEventArgs( account, orderId, reason ), "CfdTrade.RequestCancelOrderRejected" );
			}
		}

		/// <summary>
		/// Connection.OnTradeActionCompleted is told before subscribers and is called even when no
		/// handler is attached, since this method has no handler check.
		/// </summary>
		private void RaiseOrderPlaced( string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters )
		{
			var e = new OrderPlacedEventArgs( account, new Instrument( instrumentSymbol, instrumentType, false ), orderParameters, null );
			Connection.OnTradeActionCompleted( e );

			RaiseConnectionEvent( OrderPlaced, e, "CfdTrade.OrderPlaced" );
		}

		private void RaiseRequestPlaceOrderRejected( string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason )
		{
			var handler = RequestPlaceOrderRejected;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new RequestPlaceOrderRejectedEventArgs( account, new Instrument( instrumentSymbol, instrumentType, false ), orderParameters, reason, null ), "CfdTrade.RequestPlaceOrderRejected" );
			}
		}

		private void RaiseRequestChangeOrderRejected( string account, InstrumentTypes instrumentType, string instrumentSymbol, OrderParameters orderParameters, RejectReason reason )
		{
			var handler = RequestChangeOrderRejected;
			if ( handler != null )
			{
				RaiseConnectionEvent( handler, new RequestChangeOrderRejectedEventArgs( account, new Instrument( instrumentSymbol, instrumentType, true ), orderParameters, reason, null ), "CfdTrade.RequestChangeOrderRejected" );
			}
		}

		/// <summary>
		/// positionId is filled from the message's OrderId by OnTradeExecuted. As with OrderPlaced,
		/// the connection is notified first and with or without subscribers.
		/// </summary>
		private void RaiseTradeExecuted( string account, int positionId, InstrumentTypes instrumentType, string instrumentSymbol, BuySellType buySell, double contracts, double price, DateTime valueDate )
		{
			var e = new TradeExecutedEventArgs( account, positionId, new Instrument( instrumentSymbol, instrumentType, false ), buySell, contracts, price, valueDate, null );
			Connection.OnTradeActionCompleted( e );

			RaiseConnectionEvent( TradeExecuted, e, "CfdTrade.TradeExecuted" );
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// The price type is derived from the dealer bid and ask, whether the price is valid for
		/// trading, the delayed-or-modified flag and the server error code on the message.
		/// </summary>
		protected override PriceType GetPriceType( TradeData tradeData, bool validForTrade )
		{
			var delayedOrModifiedPrice = DelayedOrModifiedPrice( tradeData.TradeDataAttributes );
			var priceType = PriceTypeHelper.CreatePriceType( tradeData.DealerBid, tradeData.DealerAsk,
				validForTrade, delayedOrModifiedPrice, tradeData.ErrorCode );
			return priceType;
		}

		/// <summary>
		/// Mirrors how this class sends prices: when PlaceCFDatMarketPrice is set the real price is
		/// in PlaceMarketPrice and Price holds -1, so reading Price would give -1.
		/// </summary>
		protected override OrderParameters GetOrderParameters( TradeData tradeData )
		{
			var orderParameter = base.GetOrderParameters( tradeData );
			orderParameter.OrderPrice = tradeData.PlaceCFDatMarketPrice ? tradeData.PlaceMarketPrice : tradeData.Price;

			return orderParameter;
		}

		/// <summary>
		/// Only CFD and Spot subscriptions raise QuickTradePriceUpdate; other types are ignored.
		/// The bid and ask price types from the feed are merged with the type computed from the
		/// dealer prices before raising.
		/// </summary>
		protected override void OnPriceUpdate( bool tradeable )
		{
			var instrumentType = TradeData.InstrumentType;
			if(instrumentType == InstrumentTypes.CFD || instrumentType == InstrumentTypes.Spot)
			{
				var priceBidType = TradeData.PriceTypeBid;
				var priceAskType = TradeData.PriceTypeAsk;
				var priceType = GetPriceType( TradeData, tradeable );
				priceBidType = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds( priceBidType, priceType, "CfdTrade.OnPriceUpdate, Bid", TradeData );
				priceAskType = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds( priceAskType, priceType, "CfdTrade.OnPriceUpdate, Ask", TradeData );

				// Spot instruments, and symbols whose corrected type is CFDRefinitive, report -1
				// instead of the server's DisplayExchangeId.
				var displayExchangeId = (TradeData.InstrumentType == InstrumentTypes.Spot || Instrument.CorrectInstrumentType(TradeData.Instrument, TradeData.InstrumentType) == InstrumentTypes.CFDRefinitive) ? -1 : TradeData.DisplayExchangeId;
				// By parameter order, SwapBid and SwapAsk become costSell and costBuy and SpotBid
				// and SpotAsk become the market bid and ask. Math.Abs drops the sign of each, so a
				// stored -101.5 is raised as 101.5.
				RaiseQuickTradePriceUpdate( Math.Abs( TradeData.DealerBid ), Math.Abs( TradeData.DealerAsk ),
					Math.Abs( TradeData.SwapBid ), Math.Abs( TradeData.SwapAsk ),
					Math.Abs( TradeData.SpotBid ), Math.Abs( TradeData.SpotAsk ),
					TradeData.PriceCurrency, TradeData.ValueDate, tradeable, TradeData.MarketPriceToContractPrice, TradeData.TradeDataAttributes, priceBidType, priceAskType, displayExchangeId );
			}
		}

		protected override void OnQuoteTimeout()
		{
		}

		/// <summary>
		/// Trades on other instrument types are ignored. The message's OrderId is passed on as the
		/// position id of the executed trade.
		/// </summary>
		protected override void OnTradeExecuted( TradeData msgTradeData )
		{
			var instrumentType = msgTradeData.InstrumentType;
			if(instrumentType == InstrumentTypes.CFD || instrumentType == InstrumentTypes.Spot)
			{
				RaiseTradeExecuted( msgTradeData.Account, msgTradeData.OrderId, msgTradeData.InstrumentType, msgTradeData.Instrument,
					msgTradeData.BuySell, msgTradeData.Amount, msgTradeData.Price, msgTradeData.ValueDate );
			}
		}

		protected override void OnOrderPlaced( TradeData msgTradeData )
		{
			RaiseOrderPlaced( msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters( msgTradeData ) );
		}

		protected override void OnOrderCanceled( TradeData msgTradeData )
		{
			RaiseOrderCanceled( msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters( msgTradeData ) );
		}

		/// <summary>
		/// Rejected place and change requests carry the instrument and rebuilt order parameters; a
		/// rejected cancel carries only account, order id and reason. Any other TradeState is
		/// ignored.
		/// </summary>
		protected override void OnRequestRejected( TradeData msgTradeData )
		{
			switch ( msgTradeData.TradeState )
			{
				case TradeMsgStates.RejectPlaceOrderRequest:
					RaiseRequestPlaceOrderRejected( msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters( msgTradeData ), msgTradeData.ErrorCode );
					break;

				case TradeMsgStates.RejectChangeOrderRequest:
					RaiseRequestChangeOrderRejected( msgTradeData.Account, msgTradeData.InstrumentType, msgTradeData.Instrument, GetOrderParameters( msgTradeData ), msgTradeData.ErrorCode );
					break;

				case TradeMsgStates.RejectCancelOrderRequest:
					RaiseRequestCancelOrderRejected( msgTradeData.Account, msgTradeData.OrderId, msgTradeData.ErrorCode );
					break;
			}
		}

		protected override void OnQuoteCancel( RejectReason reason )
		{
		}

		/// <summary>
		/// Same structure as OnPriceUpdate but for order subscriptions. The price type is computed
		/// with validForTrade false, and TradeData.Price is passed as the estimated CFD price after
		/// Math.Abs.
		/// </summary>
		protected override void OnOrderPriceUpdate()
		{
			var instrumentType = TradeData.InstrumentType;
			if (instrumentType == InstrumentTypes.CFD || instrumentType == InstrumentTypes.Spot)
			{
				var priceBidType = TradeData.PriceTypeBid;
				var priceAskType = TradeData.PriceTypeAsk;
				var priceType = GetPriceType( TradeData, false );
				priceBidType = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds( priceBidType, priceType, "CfdTrade.OnOrderPriceUpdate, Bid", TradeData );
				priceAskType = PriceTypeHelper.ProcessAndCheckPriceTypeFromFeds( priceAskType, priceType, "CfdTrade.OnOrderPriceUpdate, Ask", TradeData );

				var displayExchangeId = (TradeData.InstrumentType == InstrumentTypes.Spot || Instrument.CorrectInstrumentType(TradeData.Instrument, TradeData.InstrumentType) == InstrumentTypes.CFDRefinitive) ? -1 : TradeData.DisplayExchangeId;
				RaiseOrderPriceUpdate( Math.Abs( TradeData.DealerBid ), Math.Abs( TradeData.DealerAsk ),
					Math.Abs( TradeData.SpotBid ), Math.Abs( TradeData.SpotAsk ),
					Math.Abs( TradeData.UpFrontCost ), Math.Abs( TradeData.CommissionIfFilled ), Math.Abs( TradeData.Price ), TradeData.PriceCurrency, TradeData.ValueDate,
					TradeData.MarketPriceToContractPrice, TradeData.SpotDate.ToOADate(), TradeData.TradeDataAttributes, priceBidType, priceAskType,
					TradeData.HasMarketDepthAccess(), displayExchangeId );
			}
		}

        /// <summary>
        /// Appends the depth field updates to the caller's updates collection before raising the
        /// event, so the caller sees them whether or not anyone subscribes.
        /// </summary>
        protected override void OnMarketDepthUpdate(MarketDepthData marketDepthData, bool tradeable, ICollection<FeedData> updates)
        {
			var marketDepthBook = marketDepthData.MarketDepthBook;
			var marketDepthInfo = MarketDepthHelper.GetMarketDepthInfo(marketDepthBook);

			var marketDepthPrices = MarketDepthHelper.GetMarketDepthFieldUpdates(marketDepthInfo, marketDepthBook.UsingOrders);
			updates.AddRange(marketDepthPrices);

			// display exchange id exists only on CFD-type orders so only produce it for market-depth orders
			var displayExchangeId = (TradeData.InstrumentType == InstrumentTypes.Spot ||
				Instrument.CorrectInstrumentType(TradeData.Instrument, TradeData.InstrumentType) == InstrumentTypes.CFDRefinitive ? -1 : TradeData.DisplayExchangeId);

			RaisePriceUpdateMarketDepth(marketDepthInfo, displayExchangeId);
		}

		/// <summary>
		/// Handles trade-support replies addressed to this instance. It returns true only for a
		/// recognised sub-function whose body could be read in full. Too short a body, an unknown
		/// sub-function or a truncated payload returns false, and no event is raised.
		/// </summary>
		protected override bool OnTradeSupportMessage( MitsMessage message )
		{
			// The body must hold the sub-function byte plus at least one more byte before anything
			// is read.
			const int minBodyLength = 2;

			var bodyLen = ( long )message.Body.Length;
			if ( bodyLen < minBodyLength )
			{
				return false;
			}

			var subFunc = ( MsgTradeSupportSubFunc )message.Body.ReadByte();
			switch ( subFunc )
			{
				// Layout: three length-prefixed Unicode strings (currency, account, error), then
				// buy and sell rates as doubles, an int decimal count and an optional trailing
				// double. PeekShort reads each length prefix without consuming it so it can be
				// checked before reading.
				case MsgTradeSupportSubFunc.TradeSupCfdIrEx:
					{
						// read the interest collection
						var stringLength = message.Body.PeekShort();
						if ( !message.Body.CanReadBytes( sizeof( short ) + stringLength ) )
						{
							return false;
						}
						var currencySymbol = message.Body.ReadUnicodeString();

						stringLength = message.Body.PeekShort();
						if ( !message.Body.CanReadBytes( stringLength ) )
						{
							return false;
						}
						var account = message.Body.ReadUnicodeString();

						stringLength = message.Body.PeekShort();
						if ( !message.Body.CanReadBytes( stringLength ) )
						{
							return false;
						}
						var error = message.Body.ReadUnicodeString(); // always empty... do not carry anymore error-strings

						// 20 bytes covers the two doubles (8 + 8) and the int (4) that must follow
						// the strings.
						if ( !message.Body.CanReadBytes( 20 ) )
						{
							return false;
						}
						var buyInterestRate = message.Body.ReadDouble();
						var sellInterestRate = message.Body.ReadDouble();
						var decimals = message.Body.ReadInt();

						// A message that ends after the decimals field still raises the event,
						// with the hard-to-finance rate reported as NaN.
						var hardToFinanceCost = double.NaN;
						if (message.Body.CanReadBytes(sizeof(double)))
						{
							hardToFinanceCost = message.Body.ReadDouble();
						}

						RaiseInterestRateUpdate( currencySymbol, account,
							buyInterestRate, sellInterestRate, decimals, hardToFinanceCost );
					}

					break;

				// One check covers the length prefix, the symbol and the trailing double together,
				// so a message that is short at any point returns false before anything is read.
				case MsgTradeSupportSubFunc.TradeSupCfdBorrowingCost:
					var symbolLength = message.Body.PeekShort();
					if ( !message.Body.CanReadBytes( sizeof( short ) + symbolLength + sizeof( double ) ) )
					{
						return false;
					}

					var instrumentSymbol = message.Body.ReadUnicodeString();
					var oneDayBorrowingCost = message.Body.ReadDouble();

					// The instrument in the event is always typed CFD, since the message carries
					// only the symbol.
					var instrument = new Instrument(instrumentSymbol, InstrumentTypes.CFD, false);
					RaiseCfdBorrowingCostUpdate( instrument, oneDayBorrowingCost );

					break;

				default:
					return false;
			}

			return true;
		}

		protected override void DoResetInstrumentInfo()
		{
		}

		#endregion

		#region Private methods
		/// <summary>
		/// &amp;&amp; binds tighter than ||, so this is true when DelayedPrice is set, or when
		/// ModifiedPrice and ModelPrice are both set; ModifiedPrice alone gives false.
		/// </summary>
		private bool DelayedOrModifiedPrice( TradeDataAttributes attr )
		{
			return ( ( attr & TradeDataAttributes.DelayedPrice ) != 0 || ( attr & TradeDataAttributes.ModifiedPrice ) != 0 && ( attr & TradeDataAttributes.ModelPrice ) != 0 );
		}

		/// <summary>
		/// Shared precondition for both instrument setters and CreatePlaceOrderTradeData. It needs
		/// a non-empty account and symbol, a type of Spot, CFD or CFDRefinitive, and a finite,
		/// non-negative contract count. Zero contracts is accepted, and CFDRefinitive is checked
		/// here before the callers fold it into CFD.
		/// </summary>
		private bool ReadyToSetInstrument( string account, string symbol, InstrumentTypes type, double contracts )
		{
			if ( string.IsNullOrEmpty( account ) )
			{
				return false;
			}

			if ( string.IsNullOrEmpty( symbol ) )
			{
				return false;
			}

			if ( type != InstrumentTypes.Spot && type != InstrumentTypes.CFDRefinitive
				&& type != InstrumentTypes.CFD )
			{
				return false;
			}

			if ( double.IsNaN( contracts ) )
			{
				return false;
			}

			if ( double.IsInfinity( contracts ) )
			{
				return false;
			}
			if ( contracts < 0 )
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
