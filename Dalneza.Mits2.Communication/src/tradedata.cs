using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// Keeps trade informations.
	/// </summary>
	[DebuggerDisplay("TS={TradeState} A={Account} S={Instrument} T={InstrumentType} E={ErrorCode}")]
	public class TradeData
	{
		/// <summary>
		/// NaN marks "not set" for prices and costs. Any comparison with NaN is false, so tests for
		/// "not set" must use double.IsNaN.
		/// </summary>
		const double NoValue = Double.NaN;

		/// <summary>
		/// Set for open position limiting rules.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FLAG")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MANAGEMENT")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "FLAG")]
		public const byte ISF_MANAGEMENT_FLAG = 0x10;

		// InstrSpecFlags - CFD
		/// <summary>
		/// Indicates whether the CFD instrument is suspended (meaning market data is not available).
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CFD")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SUSPENDED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		public const byte ISF_CFD_SUSPENDED = 0x01;
		/// <summary>
		/// Indicates whether the corresponding exchange of the underlying instrument is
		/// currently closed or suspended (meaning market data is not available).
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CFD")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SUSPENDED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "EXCHANGE")]
		public const byte ISF_CFD_EXCHANGE_SUSPENDED = 0x02;
		/// <summary>
		/// Indicates whether the trade object is about a starter (meaning that it is disfunctional for trading).
		/// This flag is mirrored in the instrument summary.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CFD")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STARTER")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		public const byte ISF_CFD_STARTER = 0x10;

		// InstrSpecFlags - FX
		/// <summary>
		/// Indicates whether the FX instrument is not auto-executed.
		/// This is used for decision whether to call requestExecuteAmount.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "AUTOEXEC")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "NOT")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public const byte ISF_FX_NOT_AUTOEXEC = 0x01;
		/// <summary>
		/// Indicates whether the FX instrument is auto-hedged.
		/// This is used for decision whether to call requestExecuteAmount.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "AUTOHEDGE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OPT")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public const byte ISF_FX_OPT_AUTOHEDGE = 0x04;
		/// <summary>
		/// Indicates whether the trade object is about a starter (meaning that it is disfunctional for trading).
		/// This flag is mirrored in the instrument summary.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STARTER")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public const byte ISF_FX_STARTER = 0x10;

		// InstrSpecFlags - FUTURE
		/// <summary>
		/// Indicates whether the FUTURE instrument is in marketable state, i.e. not in the preopen phase
		/// where the price isn't tradeable. As that price can't be obtained different way, use this flag
		/// instead, since this prevents zero amount orders.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "TRADED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PIT")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FUTURE")]
		public const byte ISF_FUTURE_PIT_TRADED = 0x01;
		/// <summary>
		/// Indicates whether the FUTURE instrument has delayed pricing
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PRICE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FUTURE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "DELAYED")]
		public const byte ISF_FUTURE_DELAYED_PRICE = 0x04;

		// InstrSpecFlags - STOCK
		/// <summary>
		/// Indicates whether the STOCK instrument is suspended (meaning market data is not available).
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SUSPENDED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STOCK")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		public const byte ISF_STOCK_SUSPENDED = 0x01;

		/// <summary>
		/// Obsolete; use ISF_STOCK_MARKET_CLOSED_PRICE instead.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "SUSPENDED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STOCK")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OBSOLETE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "EXCHANGE")]
		public const byte ISF_STOCK_EXCHANGE_SUSPENDED_OBSOLETE = 0x02;
		/// <summary>
		/// Indicates whether the STOCK instrument has delayed pricing
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "DELAYED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PRICE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STOCK")]
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		public const byte ISF_STOCK_DELAYED_PRICE = 0x04;

		/// <summary>
		/// Indicates whether the STOCK instrument has manipulated pricing
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STOCK")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PRICE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MANIPULATED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		public const byte ISF_STOCK_MANIPULATED_PRICE = 0x08;

		/// <summary>
		/// Indicates whether the corresponding exchange of the STOCK instrument is closed
		/// meaning that the market is not in the open phase or in a pre- and post-open phase.
		/// Replaces ISF_STOCK_EXCHANGE_SUSPENDED_OBSOLETE.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "STOCK")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MARKET")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CLOSED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PRICE")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		public const byte ISF_STOCK_MARKET_CLOSED_PRICE = 0x10;

		/// <summary>
		/// No external data for trade object is present.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PRESENT")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "EXT")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "DATA")]
		public const byte NO_EXT_DATA_PRESENT = 0;

		//
		// PlaceOrder - KeepOtherRelatedOrder flags
		//

		/// <summary>
		/// When the order is opening new position, other position(s) will be accepted, but the existing
		/// related orders (with the same local session prefix) will not be deleted.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ISF")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "KEEP")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OTHER")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "RELATED")]
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ORDER")]
		public const byte ISF_KEEP_OTHER_RELATED_ORDER = 0x40;

		/// <summary>
		/// Account.
		/// </summary>
		public string Account { get; set; }

		/// <summary>
		/// Current state of the data.
		/// </summary>
		public TradeMsgStates TradeState { get; set; }

		//
		// for RequestNewInstrument
		//  - Account
		//  - TradeState
		//  - InstrumentType
		//  - Instrument
		//  - Amount
		//  - AmountInPriceCurrency
		//  - AllowAmountInPriceCurrency
		//  - PutCall
		//  - Strike
		//  - ExpiryDate
		//  - UpFrontCost
		//  - CommissionIfFilled
		//
		// NewInstrumentNotification
		//  - InstrumentType
		//  - Instrument
		//  - PutCall
		//  - Strike
		//  - ExpiryDate
		//  - PriceCurrency
		//  - ServerTime
		//
		// RequestQuote
		//  - Account
		//  - TradeState
		//  - Amount
		//  - AmountInPriceCurrency
		//  - AllowAmountInPriceCurrency
		//  - PriceCurrency
		//  - BuySell
		//  - Timeout
		//
		// RequestExecute, RequestExecutePrice
		//  - Account
		//  - TradeState
		//  - LastBid/Ask (DealerQuote / OrderedPrice)
		//  - BuySell
		//  - Timeout
		//  - [PlaceCFDatMarketPrice - for PlaceOrder]
		//  - [PriceLevel2 - for Level II]
		//  - [TrailingStopPriceDiff/ChangeThreshold - for Trailing stop order]
		//  - [DirectAccessOrder]
		//  - [SecondOtherOrderId]
		//  - [DisplayExchangeId - optional: 0 = Use default]
		//
		//  - MaxSlippage - optional: NaN = Not Set
		//  - MaxSlippageFormat - optional: effective only if MaxSlippage is set (!NaN)
		//  - BidPriceUsedForMaxSlippage (for request to server)
		//  - AskPriceUsedForMaxSlippage (for request to server)
		//
		// RequestChangeOrders
		//  - Account
		//  - TradeState
		//  - OrderId
		//  - BuySell
		//  - Amount (if changed!)
		//  - OrderPrice
		//  - OrderType
		//  - OrderExpiryDateTime
		//  - OrderNote
		//  - Timeout
		//  - [SecondOtherOrderId]
		//  - [AmountInPriceCurrency]
		//  - [TrailingStopPriceDiff/ChangeThreshold - for Trailing stop order]
		//  - [SubObjectHandle] [PriceLevel2] [2nd leg Instrument for Level II]
		//  - [PlaceCFDatMarketPrice - for PlaceOrder]
		//  - [DisplayExchangeId - optional: 0 = Use default]
		//
		//  - MaxSlippage - optional: NaN = Not Set
		//  - MaxSlippageFormat - optional: effective only if MaxSlippage is set (!NaN)
		//  - BidPriceUsedForMaxSlippage (for request to server)
		//  - AskPriceUsedForMaxSlippage (for request to server)
		//
		// RequestCancelOrder
		//  - Account
		//  - TradeState
		//  - OrderId
		//  - BuySell
		//  - OrderPrice
		//  - Timeout
		//
		// RequestClosePosition
		//  - Account
		//  - TradeState
		//  - Amount (Can be negative based on amount being bought or sold)
		//  - PutCall
		//  - Strike
		//  - ExpiryDate
		//  - Timeout
		//  - OtherPositionId (Optional)
		//  - LowerBarrier/UpperBarrier (Optional: Options)
		//  - MaxSlippage - optional: NaN = Not Set
		//  - MaxSlippageFormat - optional: effective only if MaxSlippage is set (!NaN)
		//  - BidPriceUsedForMaxSlippage (for request to server)
		//  - AskPriceUsedForMaxSlippage (for request to server)
		//
		// RequestOpenFutureSpreadPosition
		//  - Account
		//  - TradeState
		//  - Amount
		//  - OrderId
		//  - SecondOtherOrderId
		//  - Timeout
		//
		//  - MaxSlippage - optional: NaN = Not Set
		//  - MaxSlippageFormat - optional: effective only if MaxSlippage is set (!NaN)
		//  - BidPriceUsedForMaxSlippage (for request to server)
		//  - AskPriceUsedForMaxSlippage (for request to server)
		//

		/// <summary>
		/// Type of the instrument.
		/// </summary>
		public InstrumentTypes InstrumentType { get; set; }

		/// <summary>
		/// Instrument name.
		/// </summary>
		public string Instrument { get; set; }

		/// <summary>
		/// Requested Deal Amount.
		/// </summary>
		public double Amount { get; set; }

		/// <summary>
		/// Whether the amount is expressed in the price currency.
		/// </summary>
		public bool AmountInPriceCurrency { get; set; }

		/// <summary>
		/// Whether the resulting amount can be expressed in price currency.
		/// </summary>
		public bool AllowAmountInPriceCurrency { get; set; }

		/// <summary>
		/// Is it put or call option.
		/// </summary>
		public PutCallType PutCall { get; set; }

		/// <summary>
		/// strike of options
		/// </summary>
		public double Strike { get; set; }

		/// <summary>
		/// expiry date of options
		/// </summary>
		public DateTime ExpiryDate { get; set; }

		/// <summary>
		/// For TurboWarrants: the value date as determined at product creation or DateTime.MinValue indicating undefined;
		/// add ExpirationCut for exact timestamp.
		/// </summary>
		public DateTime ValueDate { get; set; }

		/// <summary>
		/// For FX Turbo Warrants: the date of Spot rates provided in the message (Bid/Ask/SwapBid/SwapAsk);
		/// add ExpirationCut for exact timestamp.
		/// </summary>
		public DateTime SpotDate { get; set; }

		/// <summary>
		/// Trade data attributes.
		/// </summary>
		public TradeDataAttributes TradeDataAttributes { get; set; }

		/// <summary>
		/// Provides factor between market price and contract price, needed for futures on DJI Index, Gold, Silver
		/// </summary>
		public double MarketPriceToContractPrice { get; set; }

		/// <summary>
		/// When new instrument is requested, client can specify currency of price
		/// used. This field is modified by server during the 'NewInstrument' request handling
		/// and can be empty.
		/// Only the first three characters are transferred.
		/// </summary>
		public string PriceCurrency { get; set; }

		/// <summary>
		/// Price current for offering
		/// </summary>
		public double DealerBid { get; set; }

		/// <summary>
		/// Price current in buying
		/// </summary>
		public double DealerAsk { get; set; }

		/// <summary>
		/// Spot bid
		/// </summary>
		public double SpotBid { get; set; }

		/// <summary>
		/// Spot ask
		/// </summary>
		public double SpotAsk { get; set; }

		/// <summary>
		/// Swap bid
		/// </summary>
		public double SwapBid { get; set; }

		/// <summary>
		/// Swap ask
		/// </summary>
		public double SwapAsk { get; set; }

		//
		// for PlaceOrder
		//  - Account
		//  - TradeState
		//  - Amount
		//  - AmountInPriceCurrency
		//  - PutCall
		//  - Strike
		//  - ExpiryDate
		//  - BuySell
		//  - Price
		//  - Timeout
		//  - PlaceOrderType
		//  - PlaceOrderDuration
		//  - PlaceOrderRelation
		//  - OtherOrderId
		//  - OrderNote
		//  - [PlaceCFDatMarketPrice - for PlaceOrder]
		//  - [PriceLevel2 - for Level II]
		//  - [TrailingStopPriceDiff/ChangeThreshold - for Trailing stop order]
		//  - [DirectAccessOrder]
		//  - [SecondOtherOrderId]
		//  - [RecommendationId - for Recommendations Feature]
		//  - DisplayExchangeId [optional: 0 -> use default]
		//  - PriceTypeAsk [optional: for Recommendations]
		//  - PriceTypeBid [optional: for Recommendations]
		//
		//  - MaxSlippage - optional: NaN = Not Set
		//  - MaxSlippageFormat - optional: effective only if MaxSlippage is set (!NaN)
		//  - BidPriceUsedForMaxSlippage (for request to server)
		//  - AskPriceUsedForMaxSlippage (for request to server)
		//  - LinkType, LinkId [optional]
		//
		// for ForceCloseTrader
		//  - Account
		//

		/// <summary>
		/// Order id.
		/// </summary>
		public int OrderId { get; set; }

		/// <summary>
		/// To buy or sell.
		/// </summary>
		public BuySellType BuySell { get; set; }

		/// <summary>
		/// Order price.
		/// </summary>
		public double Price { get; set; }

		/// <summary>
		/// Type of order to place (limit/stop).
		/// </summary>
		public OrderType PlaceOrderType { get; set; }

		/// <summary>
		/// Validity of order to place.
		/// </summary>
		public DurationType PlaceOrderDuration { get; set; }

		/// <summary>
		/// Relation to the potentially opened position.
		/// </summary>
		public OpenOrderRelation PlaceOrderRelation { get; set; }

		/// <summary>
		/// None, Other or Previous order id.
		/// </summary>
		public int OtherOrderId { get; set; }

		/// <summary>
		/// Order note.
		/// </summary>
		public string OrderNote { get; set; }

		/// <summary>
		/// Error code of the message.
		/// </summary>
		public RejectReason ErrorCode { get; set; }

		/// <summary>
		/// Server timestamp.
		/// </summary>
		public DateTime ServerTime { get; set; }

		/// <summary>
		/// Timeout in milliseconds.
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// One's own object ID to be returned by the server, to recognize the order type when the order is updated. 
		/// </summary>
		public short SubObjectHandle { get; set; }

		/// <summary>
		/// Used to synchronize CFD with market price on place order.
		/// </summary>
		public double PlaceMarketPrice { get; set; }

		/// <summary>
		/// Use CFD's price instead of source instrument's price in place order.
		/// </summary>
		public bool PlaceCFDatMarketPrice { get; set; }

		/// <summary>
		/// Up front cost.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "UpFront")]
		public double UpFrontCost { get; set; }

		/// <summary>
		/// Commission if the request is a fill (i.e. conditionals, options, turbowarrants, futures spreads)
		/// </summary>
		public double CommissionIfFilled { get; set; }

		/// <summary>
		/// Specifies the other position ID,
		/// which is planned to be possibly closed within the same input message.
		/// </summary>
		public int OtherPositionId { get; set; }

		/// <summary>
		/// (Future Spreads) Specifies other order id that is to be executed within
		/// the same action.
		/// </summary>
		public int SecondOtherOrderId { get; set; }

		/// <summary>
		/// Set to true in case of direct access order (no quote request prior to place request).
		/// </summary>
		public bool DirectAccessOrder { get; set; }

		/// <summary>
		/// Optional second Limit price used with StopLimit/NotHeld/IfTouchedLimit/Conditionals order types.
		/// </summary>
		public double PriceLevel2 { get; set; }

		/// <summary>
		/// Specifies corresponding recommendation id.
		/// Zero value indicates absence of connection with recommendation.
		/// </summary>
		public int RecommendationId { get; set; }

		/// <summary>
		/// Market depth state.
		/// </summary>
		public MarketDepthStates MarketDepthState { get; set; }

		/// <summary>
		/// See ISF_xxx constants. More than one flag can be valid / set.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags")]
		public byte InstrSpecFlags { get; set; }

		/// <summary>
		/// Order expiry date and time.
		/// </summary>
		public DateTime OrderExpiryDateTime { get; set; }

		/// <summary>
		/// Price difference.
		/// </summary>
		public double TrailingStopPriceDiff { get; set; }

		/// <summary>
		/// ChangeThreshold.
		/// </summary>
		public double TrailingStopPriceChangeThreshold { get; set; }

		/// <summary>
		/// Offset of extended data from the beginning of the message.
		/// </summary>
		public int ExtTradeDataOffset { get; protected internal set; }

		/// <summary>
		/// For Turbo-Warrants only: ExpirationCut of the ordered leveraged instrument.
		/// </summary>
		public ExpirationCut ExpirationCut { get; set; }

		/// <summary>
		/// [Turbo-Warrants] Level at which the Knock-Out event occurs for Call Turbo-Warrant or for non-turbo Exotic Options.
		/// </summary>
		public double LowerBarrier { get; set; }
		/// <summary>
		/// [Turbo-Warrants] Level at which the Knock-Out event occurs for Put Turbo-Warrant.
		/// </summary>
		public double UpperBarrier { get; set; }

		/// <summary>
		/// (Future Spreads) Specifies the second other position ID,
		/// which is planned to be possibly closed within the same input message.
		/// </summary>
		public int SecondOtherPositionId { get; set; }

		/// <summary>
		/// Used for positions on contractual products.
		/// -1 means that the ContractId isn't used when doing the match.
		/// </summary>
		public int ContractId { get; set; }

		/// <summary>
		/// If set to True, the position will be a result of a position build up operation.
		/// If set to False, the position is not subject to position build ups.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "BuildUp")]
		public bool PositionBuildUp { get; set; }

		/// <summary>
		/// Set to 0, if there's no need to allocate.
		/// Otherwise, ID of the allocation key is provided.
		/// </summary>
		public int AllocationKeyId { get; set; }

		/// <summary>
		/// Whether the position is cash settled.
		/// </summary>
		public bool CashSettled { get; set; }

		/// <summary>
		/// Open/close flags for Order entry.
		/// </summary>
		public OpenCloseType OpenCloseType { get; set; }

		/// <summary>
		/// <para>For Turbo Warrants only,</para>
		/// <para>Estimated cost of exercising turbo with unknown price</para>
		/// </summary>
		public double EstimatedCostToExercise { get; set; }

		/// <summary>
		/// Kind of originating account and instrument to trade.
		/// </summary>
		public TradeOrigin TradeOrigin { get; set; }

		/// <summary>
		/// Unique identifier of the algorithmic strategy.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Algo")]
		public int AlgoStrategyId { get; set; }

		/// <summary>
		/// From PriceType enum
		/// </summary>
		public Clients.PriceType PriceTypeBid { get; set; }

		/// <summary>
		/// From PriceType enum
		/// </summary>
		public Clients.PriceType PriceTypeAsk { get; set; }

		//
		// For Hybrid instruments
		//
		/// <summary>
		/// Use the DisplayExchangeId for the price - possible with instruments with multiple exchanges, such as ETFs.
		/// The value of 0 (or -1) represents the default.
		/// </summary>
		public int DisplayExchangeId { get; set; }

		//
		// For box orders
		//
		/// <summary>
		/// The price at which a box order (a group) was placed or converted to a single order in group.
		/// </summary>
		public double BoxedPrice { get; set; }

		/// <summary>
		/// Max order amount, non-negative, NaN if none
		/// </summary>
		public double MaxOrderAmount { get; set; }

		/// <summary>
		/// Max slippage, non-negative, NaN if not set
		/// </summary>
		public double MaxSlippage { get; set; }

		/// <summary>
		/// Max slippage value, non-negative, NaN if not set
		/// </summary>
		public double MaxSlippageValue { get; set; }

		/// <summary>
		/// Distance format of MaxSlippageValue
		/// </summary>
		public DistanceFormat MaxSlippageFormat { get; set; }

		/// <summary>
		/// Bid price used for calculation of MaxSlippage for inbound quotes
		/// </summary>
		public double BidPriceUsedForMaxSlippage { get; set; }

		/// <summary>
		/// Ask price used for calculation of MaxSlippage for inbound quotes
		/// </summary>
		public double AskPriceUsedForMaxSlippage { get; set; }

		/// <summary>
		/// Set of flags
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags")]
		public TradableFlags TradableFlags { get; set; }

		/// <summary>
		/// Override any default behavior, as based on the prefered type of underlying of each instrumentType
		/// </summary>
		public LinkType LinkType { get; set; }

		/// <summary>
		/// Used in messages from server only: if not zero, then overrides any other default.
		/// </summary>
		public int LinkId { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		public TradeData()
		{
			// A new instance starts from Reset's values rather than the CLR zeros, so prices are
			// NaN, ContractId is -1 and DisplayExchangeId is -1.
			Reset();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="source">Instance to copy fields from.</param>
		public TradeData( TradeData source )
		{
			// This copy is field by field, and source must not be null. A property added to the
			// class has to be added here, in Reset, in ToStream and in FromStream, or it is
			// silently dropped.
			Account						=	source.Account;
			TradeState					=	source.TradeState;
			InstrumentType				=	source.InstrumentType;
			Instrument					=	source.Instrument;
			Amount						=	source.Amount;
			AmountInPriceCurrency		=	source.AmountInPriceCurrency;
			AllowAmountInPriceCurrency	=	source.AllowAmountInPriceCurrency;
			PutCall						=	source.PutCall;
			Strike						=	source.Strike;
			ExpiryDate					=	source.ExpiryDate;
			ValueDate					=	source.ValueDate;
			SpotDate					=	source.SpotDate;
			TradeDataAttributes			=	source.TradeDataAttributes;
			MarketPriceToContractPrice	=	source.MarketPriceToContractPrice;
			PriceCurrency				=	source.PriceCurrency;
			DealerBid					=	source.DealerBid;
			DealerAsk					=	source.DealerAsk;
			SpotBid						=	source.SpotBid;
			SpotAsk						=	source.SpotAsk;
			SwapBid						=	source.SwapBid;
			SwapAsk						=	source.SwapAsk;
			OrderId						=	source.OrderId;
			BuySell						=	source.BuySell;
			Price						=	source.Price;
			PlaceOrderType				=	source.PlaceOrderType;
			PlaceOrderDuration			=	source.PlaceOrderDuration;
			PlaceOrderRelation			=	source.PlaceOrderRelation;
			OtherOrderId				=	source.OtherOrderId;
			OrderNote					=	source.OrderNote;
			ErrorCode					=	source.ErrorCode;
			ServerTime					=	source.ServerTime;
			Timeout						=	source.Timeout;
			SubObjectHandle				=	source.SubObjectHandle;
			PlaceMarketPrice			=	source.PlaceMarketPrice;
			PlaceCFDatMarketPrice		=	source.PlaceCFDatMarketPrice;
			UpFrontCost					=	source.UpFrontCost;
			CommissionIfFilled			=	source.CommissionIfFilled;
			OtherPositionId				=	source.OtherPositionId;
			SecondOtherOrderId			=	source.SecondOtherOrderId;
			DirectAccessOrder			=	source.DirectAccessOrder;
			PriceLevel2					=	source.PriceLevel2;
			RecommendationId			=	source.RecommendationId;
			MarketDepthState			=	source.MarketDepthState;
			InstrSpecFlags				=	source.InstrSpecFlags;
			OrderExpiryDateTime			=	source.OrderExpiryDateTime;
			TrailingStopPriceDiff		=	source.TrailingStopPriceDiff;
			TrailingStopPriceChangeThreshold = source.TrailingStopPriceChangeThreshold;
			ExtTradeDataOffset			=	source.ExtTradeDataOffset;
			ExpirationCut				=	source.ExpirationCut;
			LowerBarrier				=	source.LowerBarrier;
			UpperBarrier				=	source.UpperBarrier;
			SecondOtherPositionId		=	source.SecondOtherPositionId;
			ContractId					=	source.ContractId;
			AllocationKeyId				=	source.AllocationKeyId;
			PositionBuildUp				=	source.PositionBuildUp;
			CashSettled					=	source.CashSettled;
			TradableFlags				=	source.TradableFlags;
			OpenCloseType				=	source.OpenCloseType;
			EstimatedCostToExercise		=	source.EstimatedCostToExercise;
			TradeOrigin					=	source.TradeOrigin;
			AlgoStrategyId				=	source.AlgoStrategyId;
			PriceTypeBid				=	source.PriceTypeBid;
			PriceTypeAsk				=	source.PriceTypeAsk;
			BoxedPrice					=	source.BoxedPrice;
			MaxOrderAmount				=	source.MaxOrderAmount;
			MaxSlippage					=	source.MaxSlippage;
			MaxSlippageValue			=	source.MaxSlippageValue;
			MaxSlippageFormat			=	source.MaxSlippageFormat;
			BidPriceUsedForMaxSlippage	=	source.BidPriceUsedForMaxSlippage;
			AskPriceUsedForMaxSlippage	=	source.AskPriceUsedForMaxSlippage;
			DisplayExchangeId			=	source.DisplayExchangeId;
			LinkType					=	source.LinkType;
			LinkId						=	source.LinkId;
		}

		/// <summary>
		/// Reset data structure to default values.
		/// </summary>
		public void Reset()
		{
			// Strings are set to empty rather than null because ToStream reads Account, Instrument
			// and OrderNote lengths without a null check.
			Account						=	String.Empty;
			TradeState					=	TradeMsgStates.InstanceClosed;
			InstrumentType				=	InstrumentTypes.CFD;
			Instrument					=	String.Empty;
			Amount						=	0;
			AmountInPriceCurrency		=	false;
			AllowAmountInPriceCurrency	=	false;
			PutCall						=	PutCallType.Put;
			Strike						=	0;
			ExpiryDate					=	new DateTime(0);
			ValueDate					=	new DateTime(0);
			SpotDate					=	new DateTime(0);
			TradeDataAttributes			=	Communication.TradeDataAttributes.None;
			// A factor of 1.0 leaves a market price unchanged when it is converted to a contract
			// price.
			MarketPriceToContractPrice	=	1.0;
			PriceCurrency				=	String.Empty;
			// Dealer, spot and swap prices start as "not set" rather than zero, since zero could
			// be a real quote.
			DealerBid					=	DealerAsk			=	NoValue;
			SpotBid						=	SpotAsk				=	NoValue;
			SwapBid						=	SwapAsk				=	NoValue;
			OrderId						=	0;
			BuySell						=	BuySellType.Sell;
			Price						=	0;
			PlaceOrderType				=	OrderType.AtMarket;
			PlaceOrderDuration			=	DurationType.GoodTillCancel;
			PlaceOrderRelation			=	OpenOrderRelation.None;
			OtherOrderId				=	0;
			OrderNote					=	String.Empty;
			ErrorCode					=	RejectReason.NoError;
			ServerTime					=	new DateTime(0);
			Timeout						=	0;
			SubObjectHandle				=	0;
			PlaceMarketPrice			=	NoValue;
			PlaceCFDatMarketPrice		=	false;
			UpFrontCost					=	NoValue;
			CommissionIfFilled			=	NoValue;
			OtherPositionId				=	0;
			SecondOtherOrderId			=	0;
			DirectAccessOrder			=	false;
			PriceLevel2					=	NoValue;
			RecommendationId			=	0;
			MarketDepthState			=	MarketDepthStates.NoAccess;
			InstrSpecFlags				=	0;
			OrderExpiryDateTime			=	new DateTime(0);
			TrailingStopPriceDiff		=	0;
			TrailingStopPriceChangeThreshold = 0;
			ExtTradeDataOffset			=	0;
			ExpirationCut				=	ExpirationCut.Unset;
			LowerBarrier				=	UpperBarrier		=	0;
			SecondOtherPositionId		=	0;
			// A ContractId of -1 excludes the contract from position matching.
			ContractId					=	-1;
			AllocationKeyId				=	0;
			PositionBuildUp				=	false;
			CashSettled					=	false;
			TradableFlags				=	Communication.TradableFlags.None;
			OpenCloseType				=	OpenCloseType.OpenCloseAuto;
			EstimatedCostToExercise		=	NoValue;
			TradeOrigin					=	TradeOrigin.None;
			AlgoStrategyId				=	0;
			PriceTypeBid				=	Clients.PriceType.Unknown;
			PriceTypeAsk				=	Clients.PriceType.Unknown;
			BoxedPrice					=	NoValue;
			MaxOrderAmount				=	NoValue;
			MaxSlippage					=	NoValue;
			MaxSlippageValue			=	NoValue;
			MaxSlippageFormat			=	DistanceFormat.NotSet;
			BidPriceUsedForMaxSlippage	=	NoValue;
			AskPriceUsedForMaxSlippage	=	NoValue;
			// A DisplayExchangeId of -1 selects the default exchange, as 0 does.
			DisplayExchangeId			=	-1;
			LinkType					=	LinkType.Auto;
			LinkId						=	0;
		}

		/// <summary>
		/// Returns true if the argument instance has the same instrument.
		/// </summary>
		/// <param name="other">TradeData to compare with.</param>
		/// <returns><b>true</b>, if the argument instance has the same instrument.</returns>
		public bool IsSameInstrument( TradeData other )
		{
			// The account check is one-sided. When this instance's Account is exactly "No account
			// info" (ordinal), any account in other matches, but not the reverse, so
			// a.IsSameInstrument(b) can differ from b.IsSameInstrument(a). Doubles use ==, so a
			// NaN Amount, Strike or barrier never matches. other must not be null.
			return ( Account == other.Account							||
					 String.Compare( Account, "No account info", StringComparison.Ordinal ) == 0 )	&&
					InstrumentType == other.InstrumentType				&&
					Instrument == other.Instrument						&&
					Amount == other.Amount								&&
					AmountInPriceCurrency == other.AmountInPriceCurrency&&
					ValueDate == other.ValueDate						&&
					PutCall == other.PutCall							&&
					Strike == other.Strike								&&
					ExpiryDate == other.ExpiryDate						&&
					LowerBarrier == other.LowerBarrier					&&
					UpperBarrier == other.UpperBarrier					&&
					ExpirationCut == other.ExpirationCut				&&
					SecondOtherPositionId == other.SecondOtherPositionId;
		}

		/// <summary>
		/// Returns true if the argument instance has the same instrument.
		/// </summary>
		/// <param name="other">TradeData to compare with.</param>
		/// <returns><b>true</b>, if the argument instance has the same instrument.</returns>
		public bool IsSameInstrumentLight( TradeData other )
		{
			// This is the same one-sided account wildcard, but only type and name are compared.
			// Amount, option terms, dates and barriers are ignored.
			return ( Account == other.Account ||
					 String.Compare( Account, "No account info", StringComparison.Ordinal ) == 0 ) &&
					InstrumentType == other.InstrumentType &&
					Instrument == other.Instrument;
		}

		/// <summary>
		/// Returns string representation of the TradeState.
		/// </summary>
		/// <returns>String representation of TradeState</returns>
		[SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate" )]
		[SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity" )]
		public string GetStateAsText()
		{
			// A state not listed falls back to "Unknown". The rejected states drop the "Request"
			// prefix.
			switch( TradeState )
			{
				case TradeMsgStates.InstanceClosed:
					return "Instance Closed";
				case TradeMsgStates.NewInstrument:
					return "New Instrument";
				case TradeMsgStates.RequestQuote:
					return "Request Quote";
				case TradeMsgStates.RequestExecute:
					return "Request Execute";
				case TradeMsgStates.RequestPlaceOrder:
					return "Request Place Order";
				case TradeMsgStates.RequestChangeOrder:
					return "Request Change Order";
				case TradeMsgStates.RequestCancelOrder:
					return "Request Cancel Order";
				case TradeMsgStates.NewOrderInstrument:
					return "New Order Instrument";
				case TradeMsgStates.ReqExecuteOnAutoQuote:
					return "Request Execute On Auto Quote";
				case TradeMsgStates.RequestExecuteAmount:
					return "Request Execute Amount";
				case TradeMsgStates.PriceUpdate:
					return "Price Update";
				case TradeMsgStates.DealerQuote:
					return "Dealer Quote";
				case TradeMsgStates.AutoQuote:
					return "Auto Quote";
				case TradeMsgStates.QuoteTimeout:
					return "Quote Timeout";
				case TradeMsgStates.OrderExecuted:
					return "Order Executed";
				case TradeMsgStates.OrderPartiallyExecuted:
					return "Order Partially Executed";
				case TradeMsgStates.OrderPlaced:
					return "Order Placed";
				case TradeMsgStates.OrderChanged:
					return "Order Changed";
				case TradeMsgStates.OrderCanceled:
					return "Order Canceled";
				case TradeMsgStates.OrderPriceUpdate:
					return "Order Price Update";
				case TradeMsgStates.InvalidInstrument:
					return "Invalid Instrument";
				case TradeMsgStates.RequestQuoteRejected:
					return "Quote Rejected";
				case TradeMsgStates.RequestExecuteRejected:
					return "Execute Rejected";
				case TradeMsgStates.RequestPlaceRejected:
					return "Place Rejected";
				case TradeMsgStates.RequestChangeRejected:
					return "Change Rejected";
				case TradeMsgStates.RequestCancelRejected:
					return "Cancel Rejected";
				case TradeMsgStates.CancelQuote:
					return "Quote Canceled";
				case TradeMsgStates.OtherSubscription:
					return "Other Subscription";
				default:
					return "Unknown";
			}
		}

		//
		// MarketDepthState
		//

		/// <summary>
		/// Enables the state of the MarketDepthState.
		/// </summary>
		/// <returns>Returns true if changed successfully, false if request cannot be fulfilled in given state.</returns>
		public bool SetEnableMarketDepth()
		{
			// MarketDepthState combines an access right with an enabled flag. Enabling maps
			// NoAccess to L2Enabled and L2DisabledAccess to L2Access; any other state is left as
			// is and false is returned.
			switch( MarketDepthState )
			{
				case MarketDepthStates.NoAccess:			MarketDepthState	=	MarketDepthStates.L2Enabled;	return true;
				case MarketDepthStates.L2DisabledAccess:	MarketDepthState	=	MarketDepthStates.L2Access;		return true;
				default: return false;
			}
		}

		/// <summary>
		/// Disable the state of the MarketDepthState.
		/// </summary>
		/// <returns>Returns true if changed successfully, false if request cannot be fulfilled in given state.</returns>
		public bool SetDisableMarketDepth()
		{
			// This is the inverse of SetEnableMarketDepth: L2Enabled goes back to NoAccess and
			// L2Access to L2DisabledAccess, and any other state returns false unchanged.
			switch( MarketDepthState )
			{
				case MarketDepthStates.L2Enabled:	MarketDepthState	=	MarketDepthStates.NoAccess;		return true;
				case MarketDepthStates.L2Access:	MarketDepthState	=	MarketDepthStates.L2DisabledAccess;	return true;
				default: return false;
			}
		}

		/// <summary>
		/// Returns true if MarketDepthState member signals the access right for L2.
		/// </summary>
		/// <returns>true, if MarketDepthState member signals the access right for L2.</returns>
		public bool HasMarketDepthAccess()
		{
			// The access right is held only by the two states reached by enabling or disabling
			// L2DisabledAccess/L2Access; L2Enabled alone does not grant it.
			switch( MarketDepthState )
			{
				case MarketDepthStates.L2DisabledAccess:
				case MarketDepthStates.L2Access:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if MarketDepthState member signals the L2 mode to be enabled.
		/// </summary>
		/// <returns>true, if MarketDepthState member signals the L2 mode to be enabled.</returns>
		public bool IsMarketDepthEnabled()
		{
			// L2 counts as enabled with or without the access right.
			switch( MarketDepthState )
			{
				case MarketDepthStates.L2Enabled:
				case MarketDepthStates.L2Access:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Construct a TradeData request messageto the TCP stream.
		/// </summary>
		/// <param name="stream">stream to send.</param>
		/// <returns>true if successful</returns>
		public virtual bool ToStream( MsgStream stream )
		{
			/* default parameter value to call the extended method */
			return ToStream(stream, null);
		}

		/// <summary>
		/// Construct a TradeData message to the TCP stream.
		/// </summary>
		/// <param name="stream">stream to send</param>
		/// <param name="tradeDataExt">external trade data, which is serialized depending
		/// on the type of this object</param>
		/// <returns>true if successful</returns>
		public bool ToStream(MsgStream stream, TradeDataExt tradeDataExt)
		{
			// A null stream throws. Length and size problems are reported by returning false
			// instead.
			if ( stream == null )
			{
				throw new ArgumentNullException( "stream" );
			}

			// Each string is budgeted as Length + 1 bytes, capped at 255. An over-long Account,
			// Instrument or OrderNote makes the whole write return false with nothing written.
			int accountLength = Account.Length + 1;
			if( accountLength > 255 )
			{
				return false;
			}

			int instrumentLength = Instrument.Length + 1;
			if( instrumentLength > 255 )
			{
				return false;
			}

			int	orderNoteSize = OrderNote.Length + 1;
			if ( orderNoteSize > 255 )
			{
				return false;
			}

			// This check only compares the stream's TotalLength with 198 plus the three string
			// budgets. It runs before any write, so a false return leaves the stream untouched.
			if( stream.TotalLength < (198 + accountLength + instrumentLength + orderNoteSize))
			{
				Logger.Log.Warn("TradeData.ToStream: stream size is small");
				return false;
			}

			// The write order below is the wire layout that FromStream reads back by byte offset.
			// Reordering, resizing or inserting a field shifts every later offset on both sides.
			stream.WriteANSIString1( Account );
			stream.WriteByte( (byte)TradeState );
			// InstrumentType is sent as a 4-byte int, while the other enums are cast to a single
			// byte. A byte-cast enum value above 255 would lose its high bits.
			stream.WriteInt( (int)InstrumentType );
			stream.WriteANSIString1( Instrument );
			stream.WriteDouble( Amount );
			stream.WriteBoolean( AmountInPriceCurrency );
			stream.WriteBoolean( AllowAmountInPriceCurrency );
			stream.WriteByte( (byte)PutCall );
			stream.WriteDouble( Strike );
			stream.WriteDateTime( ExpiryDate );
			stream.WriteDateTime( ValueDate );
			stream.WriteDateTime( SpotDate );
			stream.WriteInt( (int)TradeDataAttributes );
			stream.WriteDouble( MarketPriceToContractPrice );

			// A null PriceCurrency is treated as empty here. The three other strings have no such
			// guard, so their Length calls above need them non-null.
			byte[] priceCurrency = Internal.EncodingHelper.GetBytes( PriceCurrency ?? "", Internal.StringEncoding.Ansi );
			byte[] tmpPriceCurrency = new byte[ 4 ];
			// At most four bytes are copied, and byte 3 is then forced to zero, so only three
			// characters reach the wire. For example, "EURO" goes out as 'E','U','R',0; an empty
			// or null currency goes out as four zero bytes.
			Array.Copy( priceCurrency, tmpPriceCurrency, Math.Min( priceCurrency.Length, tmpPriceCurrency.Length ));
			tmpPriceCurrency[ 3 ] = 0;
			stream.WriteStream( tmpPriceCurrency );

			stream.WriteDouble( DealerBid );
			stream.WriteDouble( DealerAsk );
			stream.WriteDouble( SpotBid );
			stream.WriteDouble( SpotAsk );
			stream.WriteDouble( SwapBid );
			stream.WriteDouble( SwapAsk );
			stream.WriteInt( OrderId );
			stream.WriteByte( (byte)BuySell );
			stream.WriteDouble( Price );
			stream.WriteByte( (byte)PlaceOrderType );
			stream.WriteByte( (byte)PlaceOrderDuration );
			stream.WriteByte( (byte)PlaceOrderRelation );
			stream.WriteInt( OtherOrderId );
			stream.WriteANSIString1( OrderNote );
			stream.WriteByte( (byte)ErrorCode );
			stream.WriteDateTime( ServerTime );
			stream.WriteInt( Timeout );
			stream.WriteShort( SubObjectHandle );
			stream.WriteDouble( PlaceMarketPrice );
			stream.WriteBoolean( PlaceCFDatMarketPrice );
			stream.WriteDouble( UpFrontCost );
			stream.WriteDouble( CommissionIfFilled );
			stream.WriteInt( OtherPositionId );
			stream.WriteInt( SecondOtherOrderId );
			stream.WriteBoolean( DirectAccessOrder );
			stream.WriteDouble( PriceLevel2 );
			stream.WriteInt( RecommendationId );
			stream.WriteByte( (byte)MarketDepthState );
			// The ISF_ bit meanings overlap across instrument types. 0x01 is ISF_CFD_SUSPENDED,
			// ISF_FX_NOT_AUTOEXEC, ISF_FUTURE_PIT_TRADED or ISF_STOCK_SUSPENDED, and 0x10 is
			// shared by several flags. The byte can only be decoded together with InstrumentType.
			stream.WriteByte( InstrSpecFlags );
			stream.WriteDateTime( OrderExpiryDateTime );
			stream.WriteDouble( TrailingStopPriceDiff );
			stream.WriteDouble( TrailingStopPriceChangeThreshold );

			// Without a tradeDataExt, the type is UnknownType, so no extension is written and the
			// offset slot stays zero.
			ExtTradeDataTypes extTradeDataType = (tradeDataExt != null) ?
				tradeDataExt.ExtTradeDataType : ExtTradeDataTypes.UnknownType;

			// Zero means "no back-patch". The slot never lands at position zero because the
			// account string and other fields are written before it.
			int offsetCorrectionPos = 0;
			if (extTradeDataType == ExtTradeDataTypes.IncrementalSubscription ||
			    extTradeDataType == ExtTradeDataTypes.RawAlgorithmicStrategyData)
				offsetCorrectionPos = stream.Position;
				
			// This 16-bit slot holds the message-relative offset of the extended data. It stays
			// zero unless one of the two extension types above is written; the reader treats zero
			// as "no extension".
			stream.WriteUInt16( (ushort)0 ); // ExtTradeDataOffset placeholder
			stream.WriteByte( (byte)ExpirationCut );
			stream.WriteDouble( LowerBarrier );
			stream.WriteDouble( UpperBarrier );
			stream.WriteInt( SecondOtherPositionId );
			stream.WriteInt( ContractId );
			stream.WriteBoolean( PositionBuildUp );
			stream.WriteInt( AllocationKeyId );
			stream.WriteBoolean( CashSettled );
			stream.WriteByte( (byte) TradableFlags );
			stream.WriteByte( (byte) OpenCloseType );
			stream.WriteDouble( EstimatedCostToExercise );
			stream.WriteByte( (byte) TradeOrigin );
			stream.WriteInt( AlgoStrategyId );

			// For backward compatibility transfer the previously used member
			// as the smaller one of the two new members
			stream.WriteInt( (int) GetJoinedPriceType( PriceTypeBid, PriceTypeAsk ) );
			// This position once carried a byte flag and is now always false. It is kept so that
			// all later offsets stay where older readers expect them.
			stream.WriteBoolean( false ); // was (byte): pricesProvidedByRequester

			// Sixteen zero bytes keep the slot of two retired doubles; the reader skips them.
			stream.WriteBytes(0, 16); // Was: BestBid, BestAsk
			stream.WriteInt( (int) PriceTypeBid );
			stream.WriteInt( (int) PriceTypeAsk );

			// These are sixteen zero bytes for two more retired doubles, skipped on read.
			stream.WriteBytes(0, 16); // Was: MinBid, MinAsk
			stream.WriteDouble( BoxedPrice );
			stream.WriteDouble( MaxOrderAmount );
			stream.WriteDouble( MaxSlippage );
			stream.WriteInt( DisplayExchangeId );
			// Both ints are always zero here; the reader skips these 8 bytes.
			stream.WriteInt( 0 ); // OrderGroupId
			stream.WriteInt( 0 ); // InherentSIGroup
			stream.WriteByte( (byte) LinkType );
			stream.WriteInt( LinkId );

			stream.WriteByte( (byte)MaxSlippageFormat );
			stream.WriteDouble( MaxSlippageValue );
			stream.WriteDouble( BidPriceUsedForMaxSlippage );
			stream.WriteDouble( AskPriceUsedForMaxSlippage );
			// Twelve zero bytes follow; the reader skips them before the 16-bit error code.
			stream.WriteBytes(0, 12);

			// The 16-bit copy lets codes above 255 survive, while the byte written earlier keeps
			// older readers working.
			stream.WriteUInt16( (ushort)ErrorCode );

			// The back-patch runs only for the two extension types chosen above. For any other
			// tradeDataExt, its data is not written at all.
			if (offsetCorrectionPos > 0) {
				// the extended data follows here; its offset is written back into the placeholder above
				int curPos = stream.Position;
				// The extension is appended after the fixed layout, so curPos, taken just before,
				// is where it starts.
				tradeDataExt.ToStream (stream);
				int curPos2 = stream.Position;

				// The real offset is written back into the placeholder, and the position is then
				// restored to the end of the extension. The offset must fit 16 bits, because the
				// ushort cast drops anything above 65535.
				stream.Position = offsetCorrectionPos; // relative in MsgStream, which starts at the beginning of the Actual message.
				stream.WriteUInt16( (ushort) curPos);
				stream.Position = curPos2;
			}

			return true;
		}
		
		/// <summary>
		/// Construct a TradeData message from the TCP stream.
		/// </summary>
		/// <param name="stream">stream containing message to read.</param>
		/// <returns>true if successful</returns>
		public virtual bool FromStream( MsgStream stream )
		{
			// With a null extension the extended data is never read, even when the message carries
			// an offset.
			TradeDataExt dummy = null;
			return FromStream(stream, ref dummy);
		}
		
		/// <summary>
		/// Construct a TradeData message from the TCP stream.
		/// </summary>
		/// <param name="stream">stream containing message to read</param>
		/// <param name="tradeDataExt">external trade data, which is deserialized depending
		/// on the type of this object</param>
		/// <returns>true if successful</returns>
		[SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#" )]
		public bool FromStream(MsgStream stream, ref TradeDataExt tradeDataExt)
		{
			try
			{
				// Offsets inside the message, including ExtTradeDataOffset, count from this
				// starting position, not from the start of the stream.
				int positionInitial = stream.Position; // to compute correct offset for ext data which might lie in rest of packet
				// These are the bytes available from the start of this message to the end of the
				// stream; all length thresholds are measured against it.
				int streamLength = stream.TotalLength - positionInitial;
				int accountlen = 0;
				int instrLength = 0;
				int orderNoteLen = 0;

				Account = stream.ReadANSIString1( ref accountlen );
				TradeState = (TradeMsgStates)stream.ReadByte();
				InstrumentType = (InstrumentTypes)stream.ReadInt();
				Instrument = stream.ReadANSIString1( ref instrLength );
				Amount = stream.ReadDouble();
				AmountInPriceCurrency = stream.ReadBoolean();
				AllowAmountInPriceCurrency = stream.ReadBoolean();
				PutCall = (PutCallType)stream.ReadByte();
				Strike = stream.ReadDouble();
				ExpiryDate = stream.ReadUtcDateTime();
				ValueDate = stream.ReadUtcDateTime();
				SpotDate = stream.ReadUtcDateTime();
				TradeDataAttributes = (TradeDataAttributes)stream.ReadInt();
				MarketPriceToContractPrice = stream.ReadDouble();
				byte[] priceCurrency = stream.ReadStream( 4 );
				PriceCurrency = Internal.EncodingHelper.GetString( priceCurrency, true, Internal.StringEncoding.Ansi );
				DealerBid = stream.ReadDouble();
				DealerAsk = stream.ReadDouble();
				SpotBid = stream.ReadDouble();
				SpotAsk = stream.ReadDouble();
				SwapBid = stream.ReadDouble();
				SwapAsk = stream.ReadDouble();
				OrderId = stream.ReadInt();
				BuySell = (BuySellType)stream.ReadByte();
				Price = stream.ReadDouble();
				PlaceOrderType = (OrderType)stream.ReadByte();
				PlaceOrderDuration = (DurationType)stream.ReadByte();
				PlaceOrderRelation = (OpenOrderRelation)stream.ReadByte();
				OtherOrderId = stream.ReadInt();
				OrderNote = stream.ReadANSIString1( ref orderNoteLen );
				ErrorCode = (RejectReason)stream.ReadByte();
				ServerTime = stream.ReadUtcDateTime();
				Timeout = stream.ReadInt();
				SubObjectHandle = stream.ReadShort();
				PlaceMarketPrice = stream.ReadDouble();
				PlaceCFDatMarketPrice = stream.ReadBoolean();
				UpFrontCost = stream.ReadDouble();
				CommissionIfFilled = stream.ReadDouble();
				OtherPositionId = stream.ReadInt();
				SecondOtherOrderId = stream.ReadInt();
				DirectAccessOrder = stream.ReadBoolean();
				PriceLevel2 = stream.ReadDouble();
				RecommendationId = stream.ReadInt();

				// Every threshold below is the fixed byte count needed to include that field, plus
				// the bytes the three strings took. The thresholds add up to 395 fixed bytes for
				// the full layout. A field whose threshold is not reached keeps whatever value
				// this instance already held, so call Reset first when reusing an instance.
				int variableLengthTotal = accountlen + instrLength + orderNoteLen;

				// MarketDepthState needs 197 fixed bytes and InstrSpecFlags 198. When only 197 are
				// present, the flags are cleared rather than left stale.
				if( streamLength > 196 + variableLengthTotal )
				{
					MarketDepthState = (MarketDepthStates)stream.ReadByte();

					if( streamLength > 197 + variableLengthTotal )
						InstrSpecFlags = stream.ReadByte();
					else
						InstrSpecFlags = 0;
				}
				else
				{
					// In this shortest layout only MarketDepthState is defaulted; InstrSpecFlags
					// keeps its previous value.
					MarketDepthState = MarketDepthStates.NoAccess;
				}

				// The step from 198 to 222 bytes is one DateTime plus two doubles, so the layout
				// treats each DateTime as 8 bytes.
				if ( streamLength >= 222 + variableLengthTotal )
				{
					OrderExpiryDateTime = stream.ReadUtcDateTime();
					TrailingStopPriceDiff = stream.ReadDouble();
					TrailingStopPriceChangeThreshold = stream.ReadDouble();
				}

				// If the offset slot is absent, ExtTradeDataOffset keeps the value this instance
				// already had.
				if ( streamLength >= 224 + variableLengthTotal )
					ExtTradeDataOffset = stream.ReadUShort();

				// Fields from here on are read only up to the start of the extended data, so
				// extension bytes are never taken for base fields. For example, streamLength 500
				// with ExtTradeDataOffset 420 gives messageLength 420. An offset of zero means
				// there is no extension, and the whole remaining stream counts.
				int messageLength = ExtTradeDataOffset > 0 ? Math.Min( streamLength, ExtTradeDataOffset ) : streamLength;

				if( messageLength >= 241 + variableLengthTotal )
				{
					ExpirationCut = (ExpirationCut)stream.ReadByte();
					LowerBarrier = stream.ReadDouble();
					UpperBarrier = stream.ReadDouble();
				}

				if( messageLength >= 245 + variableLengthTotal )
					SecondOtherPositionId = stream.ReadInt();
				if( messageLength >= 249 + variableLengthTotal )
					ContractId = stream.ReadInt();
				if( messageLength >= 254 + variableLengthTotal )
				{
					PositionBuildUp = stream.ReadBoolean();
					AllocationKeyId = stream.ReadInt();
				}
				if( messageLength >= 255 + variableLengthTotal )
					CashSettled = stream.ReadBoolean();
				if( messageLength >= 256 + variableLengthTotal )
					TradableFlags = (TradableFlags)stream.ReadByte();
				if( messageLength >= 257 + variableLengthTotal )
					OpenCloseType = (OpenCloseType)stream.ReadByte();
				if( messageLength >= 265 + variableLengthTotal )
					EstimatedCostToExercise = stream.ReadDouble();
				if (messageLength >= 266 + variableLengthTotal)
					TradeOrigin = (TradeOrigin) stream.ReadByte();
				if (messageLength >= 270 + variableLengthTotal)
					AlgoStrategyId = stream.ReadInt();
				// The joined price type from older layouts seeds both PriceTypeBid and
				// PriceTypeAsk. The separate values further down replace them only when both are
				// known.
				if( messageLength >= 274 + variableLengthTotal ) // Proceed with reading deprecated/joined price type
				{
					int joinedPriceType = stream.ReadInt();
					Clients.PriceType joinedPriceTypeValue = (Clients.PriceType) joinedPriceType;
					PriceTypeAsk = (Clients.PriceType) joinedPriceType;
					PriceTypeBid = joinedPriceTypeValue;
				}
				if( messageLength >= 275 + variableLengthTotal ) // Skip deprecated byte parameter
					stream.SkipByte();
				if( messageLength >= 291 + variableLengthTotal ) // Skip deprecated Best PRICE bid/ask members
					stream.SkipBytes(16);
				if( messageLength >= 299 + variableLengthTotal ) // Price type bid/ask
				{
					Clients.PriceType priceTypeBid = (Clients.PriceType) stream.ReadInt();
					Clients.PriceType priceTypeAsk = (Clients.PriceType) stream.ReadInt();
					// If either separate value is Unknown, both fields keep the joined value, so a
					// half-filled pair never overwrites it.
					if( priceTypeAsk != Clients.PriceType.Unknown && priceTypeBid != Clients.PriceType.Unknown )
					{
						PriceTypeBid = priceTypeBid;
						PriceTypeAsk = priceTypeAsk;
					}
				}
				if ( messageLength >= 315 + variableLengthTotal ) // Skip deprecated Min PRICE bid/ask members
					stream.SkipBytes( 16 );
				if ( messageLength >= 323 + variableLengthTotal ) // Boxed price
					BoxedPrice = stream.ReadDouble();
				if ( messageLength >= 331 + variableLengthTotal ) // MaxOrderAmount
					MaxOrderAmount = stream.ReadDouble();
				if ( messageLength >= 339 + variableLengthTotal ) // MaxSlippage
					MaxSlippage = stream.ReadDouble();
				if ( messageLength >= 343 + variableLengthTotal ) // DisplayExchangeId
					DisplayExchangeId = stream.ReadInt();
				if ( messageLength >= 351 + variableLengthTotal ) // Skip OrderGroupId and InherentSIGroup
					stream.SkipBytes( 8 );
				if ( messageLength >= 352 + variableLengthTotal ) // LinkType
					LinkType = (LinkType) stream.ReadByte();
				if ( messageLength >= 356 + variableLengthTotal ) // LinkId
					LinkId = stream.ReadInt();

				// max slippage-related values
				if ( messageLength >= 357 + variableLengthTotal )
					MaxSlippageFormat = (DistanceFormat)stream.ReadByte();
				if ( messageLength >= 365 + variableLengthTotal )
					MaxSlippageValue = stream.ReadDouble();
				if ( messageLength >= 373 + variableLengthTotal )
					BidPriceUsedForMaxSlippage = stream.ReadDouble();
				if ( messageLength >= 381 + variableLengthTotal )
					AskPriceUsedForMaxSlippage = stream.ReadDouble();
				if ( messageLength >= 393 + variableLengthTotal )
					stream.SkipBytes( 12 );

				// ErrorCode goes on the wire twice: once as a byte and once as a 16-bit value at
				// the tail. This read overrides the byte read earlier. A code of 300, for example,
				// first arrives as 44 (300 - 256) and is corrected to 300 here. A message too
				// short to hold the tail keeps the truncated byte value.
				if( messageLength >= 395 + variableLengthTotal )
					ErrorCode = ( RejectReason )stream.ReadUInt16(); // Here we override the value we read at an earlier stage

				// read extended trade data: the passed reference ("tradeDataExt") is not altered when no extended data is present
				if (ExtTradeDataOffset > 0 && ExtTradeDataOffset < streamLength && tradeDataExt != null) {
					// set exact value of current position within message to start reading extended trade data from there
					stream.Position = positionInitial + ExtTradeDataOffset; 
					// Extended data is read only when the offset lies inside the stream and the
					// caller supplied an instance. The reference itself is never replaced, so the
					// caller decides the extension type.
					tradeDataExt.FromStream(stream);
				}
			}
			catch ( Exception e )
			{
				// Exceptions that ExceptionHelper.IsCriticalException flags are rethrown. Any
				// other exception is logged and turned into a false return.
				if( ExceptionHelper.IsCriticalException( e ))
					throw;

				// At this point the fields read before the failure are already overwritten, so the
				// instance holds a mix of new and old values.
				Logger.Log.Error( "TradeData.FromStream: Incorrect message body", e );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Joins the bid and ask price types into a single price type.
		/// </summary>
		/// <param name="priceTypeBid">Price type bid.</param>
		/// <param name="priceTypeAsk">Price type ask.</param>
		/// <returns>The joined price type.</returns>
		public static Clients.PriceType GetJoinedPriceType( Clients.PriceType priceTypeBid, Clients.PriceType priceTypeAsk )
		{
			// Equal inputs, including both Unknown, come back unchanged.
			if( priceTypeBid == priceTypeAsk )
				return priceTypeBid;

			// take the (for a client) less favorable price type
			Clients.PriceType joinedPriceType = (Clients.PriceType)Math.Min( (int)priceTypeBid, (int)priceTypeAsk );
			// Outside the range between EOD and Hybrid the smaller value wins outright. Inside
			// that range Hybrid, then SuspendedExchange, take precedence over the minimum. For
			// example, Bid = Hybrid with an Ask between EOD and Hybrid yields Hybrid.
			if( (int)joinedPriceType <= (int)Clients.PriceType.EOD || (int)joinedPriceType >= (int)Clients.PriceType.Hybrid )
				return joinedPriceType;

			// prefer hybrid:
			if( priceTypeBid == Clients.PriceType.Hybrid || priceTypeAsk == Clients.PriceType.Hybrid )
				return Clients.PriceType.Hybrid;

			// prefer "closed underlying market" - suspended exchange
			if( priceTypeBid == Clients.PriceType.SuspendedExchange || priceTypeAsk == Clients.PriceType.SuspendedExchange )
				return Clients.PriceType.SuspendedExchange;

			return joinedPriceType;
		}

	} // class TradeData
} // namespace Dalneza.Mits2.Communication
