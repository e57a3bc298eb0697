/*
 * Connects a trading ticket to the forex trade service for spot, forward and forex option
 * instruments. The constructor subscribes to the service's price, quote, order and rejection
 * events. Each price handler caches dealer, spot, swap, cost and value-date data, then runs the
 * resulting actions. User edits of contract fields (forward date, put/call, strike, barriers,
 * expiry, cut, contract id, strategy) are kept in one mutable _contractParameters object, and
 * GetContractParameters turns them into read-only, optionally rounded copies that DoSetInstrument
 * sends through SetInstrument or SetOrderInstrument. Property setters wrap their work in
 * BeginChanges/EndChanges, price handlers wrap theirs in DeferChanges(true)/DeferChanges(false),
 * and pending quote and trade flags set by requests are cleared by the matching result or
 * rejection handler.
 */
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Trade;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Logic for forex trading, including validation of input data.
	/// </summary>
	public class ForexTradeLogic
		: TradeLogic, IForexTradeLogic, IValidator
	{
		/// <summary>
		/// Trade service taken from the service provider in the constructor; every request,
		/// subscription and price event goes through it, and Dispose sets it to null after
		/// disposing it.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.Trade.IForexTrade _forexTrade;

		#region Fields

		/// <summary>
		/// Dealer prices from the most recent price event of any kind, NaN after ResetTradeData;
		/// GetAdvancedOrderTradeOrderParameters uses them as the order price for offer, bid and
		/// join trades.
		/// </summary>
		private double _dealerBid;
		private double _dealerAsk;
		/// <summary>
		/// Value date of the last price update, DateTime.MinValue after ResetTradeData.
		/// </summary>
		private DateTime _valueDate;
		/// <summary>
		/// Cost reported by the last price event; GetOrderTradeInfo passes it on only when it is
		/// positive and uses NaN otherwise.
		/// </summary>
		private double _cost;
		/// <summary>
		/// Spot prices are set only by option and forward price updates, not by the spot handler; a
		/// positive pair counts as having a spot price in DoSetInstrument and
		/// GetContractParameters.
		/// </summary>
		private double _spotBid;
		private double _spotAsk;
		/// <summary>
		/// Backing field of SpotValueDate; DateTime.MinValue means unknown, which makes
		/// DefaultMinForwardDate fall back to today's UTC date.
		/// </summary>
		private DateTime _spotValueDate;
		private bool _isDmaPrice;
		/// <summary>
		/// Null means no answer yet or no instrument set; IsMarketDepthSupported reads null as
		/// false, and forward and option updates force it to false.
		/// </summary>
		private bool? _isMarketDepthSupported;
		/// <summary>
		/// Swap prices are reset to 0 rather than NaN by ResetTradeData.
		/// </summary>
		private double _swapBid;
		private double _swapAsk;
		/// <summary>
		/// Becomes true on the first option info update and false on ResetTradeData; changes go
		/// through SetForexOptionInfoValid so listeners are notified.
		/// </summary>
		private bool _forexOptionInfoValid;
		/// <summary>
		/// Price types captured when a quote request is accepted and restored by
		/// ResetQuotePriceType; PriceType.None means nothing is captured for that side.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.PriceType _priceTypeBidBeforeQuote;
		private Dalneza.Mits2.Communication.Clients.PriceType _priceTypeAskBeforeQuote;

		/// <summary>
		/// Single mutable store behind the contract properties; strike and both barriers start at
		/// -Double.Epsilon, the auto-suggest value, so the first option price update fills them
		/// with suggestions.
		/// </summary>
		private readonly Dalneza.Mits2.Communication.Clients.ContractParameters _contractParameters =
			new Dalneza.Mits2.Communication.Clients.ContractParameters(PutCallType.Call, default(DateTime), -Double.Epsilon,
				ExpirationCut.NewYork, -Double.Epsilon, -Double.Epsilon, -1, ForexOptionStrategyTypes.None);

		/// <summary>
		/// Starts at -Double.Epsilon and is reset to it on instrument change; only an exact 0
		/// removes guaranteed-stop order types in GetSupportedOrderTypes, so the start value keeps
		/// them available.
		/// </summary>
		private double _maxGuaranteedStopOrderSize = -Double.Epsilon;
		/// <summary>
		/// Option Greeks and spot/swap values; ResetTradeData replaces it with a new instance, so a
		/// reference obtained earlier from ForexOptionInfo stops receiving updates.
		/// </summary>
		private ForexOptionInfo _forexOptionInfo = new ForexOptionInfo();

		#endregion

		#region Constants

		/// <summary>
		/// Amount increments chosen by UpdateAmountIncrement: options by instrument type, other
		/// instruments by trade currency, with 50000 for any currency other than the two metals.
		/// </summary>
		private const double DefaultLargeAmountIncrement = 50000;
		private const double XauAmountIncrement = 50; // 50 oz of gold
		private const double XagAmountIncrement = 10000; // 10000 oz of silver
		private const double BinaryOptionAmountIncrement = 100;
		private const double OptionAmountIncrement = 10000;
		private const string CurrencyXau = "XAU";
		private const string CurrencyXag = "XAG";

		/// <summary>
		/// Pip distance from mid spot for auto-suggested barriers; the option price handler
		/// converts it to a rate as 10^-Decimals × 200, so 4 decimals give 0.02.
		/// </summary>
		private const int ExoticOptionSuggestDeltaPips = 200;

		#endregion

		#region Construction and disposal

		/// <summary>
		/// Reads the service's market-depth flag so DoSetInstrument can reapply it after each
		/// successful SetInstrument, then wires every service event to its handler here.
		/// </summary>
		public ForexTradeLogic(Dalneza.Mits2.Communication.Clients.IServiceProviderExt serviceProvider, ISynchronizeInvoke control)
			: base(serviceProvider, control)
		{
			// The check runs after the base constructor has already received the same argument.
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			// The event subscriptions below dereference the service, so they must follow this
			// line.
			_forexTrade = serviceProvider.GetService<Dalneza.Mits2.Communication.Clients.Trade.IForexTrade>();
			_enableMarketDepth = _forexTrade.EnableMarketDepth;
			_forexTrade.SpotPriceUpdate += ForexTrade_SpotPriceUpdate;
			_forexTrade.InvalidInstrument += ForexTrade_InvalidInstrument;
			_forexTrade.QuoteRequestRejected += ForexTrade_QuoteRequestRejected;
			_forexTrade.QuoteCanceled += ForexTrade_QuoteCanceled;
			_forexTrade.QuoteTimeout += ForexTrade_QuoteTimeout;
			_forexTrade.RequestExecuteTradeRejected += ForexTrade_RequestExecuteTradeRejected;
			_forexTrade.TradeExecuted += ForexTrade_TradeExecuted;
			_forexTrade.OrderPlaced += ForexTrade_OrderPlaced;
			_forexTrade.OrderCanceled += ForexTrade_OrderCanceled;
			_forexTrade.RequestChangeOrderRejected += ForexTrade_RequestChangeOrderRejected;
			_forexTrade.RequestPlaceOrderRejected += ForexTrade_RequestPlaceOrderRejected;
			_forexTrade.RequestCancelOrderRejected += ForexTrade_RequestCancelOrderRejected;
			_forexTrade.OrderSpotPriceUpdate += ForexTrade_OrderSpotPriceUpdate;
			_forexTrade.OrderForwardPriceUpdate += ForexTrade_OrderForwardPriceUpdate;
			_forexTrade.OptionPriceUpdate += ForexTrade_SpotOtcOptionPriceUpdate;
			_forexTrade.OptionInfoUpdate += ForexTrade_OptionInfoUpdate;
			_forexTrade.ForwardPriceUpdate += ForexTrade_ForwardPriceUpdate;
			_forexTrade.ConnectionStateChanged += ForexTrade_ConnectionStateChanged;
			_forexTrade.MarketDepthPriceUpdate += ForexTrade_MarketDepthPriceUpdate;
			_forexTrade.TradeFeedUpdate += ForexTrade_TradeFeedUpdate;
		}

		/// <summary>
		/// Base disposal runs first; the service is disposed only when disposing explicitly, and
		/// nulling the field keeps it from being disposed twice.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && !IsDisposed && _forexTrade != null)
			{
				_forexTrade.Dispose();
				_forexTrade = null;
			}
		}

		#endregion

		#region Public properties

		#region Public property names

		/// <summary>
		/// Names passed to OnPropertyChanged; listeners compare against these exact strings, so
		/// renaming a property needs the constant changed with it.
		/// </summary>
		public const string PropertyNameForwardDate = "ForwardDate";
		public const string PropertyNameMinForwardDate = "MinForwardDate";
		public const string PropertyNameSpotValueDate = "SpotValueDate";
		public const string PropertyNameExpiryDate = "ExpiryDate";
		public const string PropertyNamePutCallType = "PutCallType";
		public const string PropertyNameStrike = "Strike";

		public const string PropertyNameBarrier = "Barrier";

		public const string PropertyNameLowerBarrier = "LowerBarrier";
		public const string PropertyNameIsLowerBarrierActive = "IsLowerBarrierActive";

		public const string PropertyNameUpperBarrier = "UpperBarrier";
		public const string PropertyNameIsUpperBarrierActive = "IsUpperBarrierActive";

		public const string PropertyNameExpirationCut = "ExpirationCut";

		public const string PropertyNameIsForexOptionInfoValid = "IsForexOptionInfoValid";

		public const string PropertyNameStrategyType = "StrategyType";
		public const string PropertyNameContractId = "ContractId";
		public const string PropertyNameOptionContractSize = "OptionContractSize";
		public const string PropertyNameCashSettled = "CashSettled";

		#endregion

		#region Instrument-related

		/// <summary>
		/// Flags union returned by SupportedInstrumentTypes and handed to TradeValidator.Create in
		/// CreateValidator.
		/// </summary>
		public const InstrumentTypes SupportedInstrumentTypesFilter =
			InstrumentTypes.FxSpot |
			InstrumentTypes.FxForward |
			InstrumentTypes.FxOption |
			InstrumentTypes.FxOptionSpot |
			InstrumentTypes.FxOptionOneTouch |
			InstrumentTypes.FxOptionNoTouch |
			InstrumentTypes.FxOptionDoubleNoTouch |
			InstrumentTypes.FxOptionDoubleOneTouch;

		public override InstrumentTypes SupportedInstrumentTypes
		{
			get { return SupportedInstrumentTypesFilter; }
		}

		/// <summary>
		/// Accepts spot, forward and every type Instrument.IsForexOption accepts; also passed as
		/// the InstrumentTypeCallback of validation data.
		/// </summary>
		public override bool IsSupportedInstrumentType(InstrumentTypes type)
		{
			return type == InstrumentTypes.FxSpot || type == InstrumentTypes.FxForward || Dalneza.Mits2.Communication.Clients.Instrument.IsForexOption(type);
		}

		/// <summary>
		/// Only spot and forward can be traded as orders; for options GetSupportedOrderTypes
		/// returns no types and DoSetInstrument in Orders mode sets nothing.
		/// </summary>
		private bool SupportsOrders(InstrumentTypes type)
		{
			return type == InstrumentTypes.FxSpot || type == InstrumentTypes.FxForward;
		}

		#endregion

		#region Price-related

		/// <summary>
		/// Gets the price-related attributes.
		/// </summary>
		public override PriceAttributes PriceAttributes
		{
			// Direct is added for DMA prices and ForexBfd for non-DMA spot or forward; the two
			// never appear together because HasForexRtcPrices requires IsDmaPrice to be false.
			get
			{
				PriceAttributes attributes = base.PriceAttributes;
				if (IsDmaPrice)
					attributes |= PriceAttributes.Direct;
				if (HasForexRtcPrices)
					attributes |= PriceAttributes.ForexBfd;
				return attributes;
			}
		}

		/// <summary>
		/// Returns whether indicative price validation accepts unrounded order prices.
		/// </summary>
		/// <returns>
		/// <see langword="true"/>, if price validation accepts unrounded prices, otherwise
		/// <see langword="false"/>.
		/// </returns>
		public override bool AllowUnroundedOrderPrice
		{
			// Forex order prices must be rounded to pass indicative price validation.
			get { return false; }
		}

		#endregion

		#endregion

		#region Instrument

		#region Protected methods

		/// <summary>
		/// Resets cached trade data to its default values.
		/// </summary>
		protected override void ResetTradeData()
		{
			// Clears prices to NaN, costs and swaps to 0, liquidity to NaN so validation sees NaN
			// until feed data arrives, and marks option info invalid.
			base.ResetTradeData();
			_dealerBid = Double.NaN;
			_dealerAsk = Double.NaN;
			ResetPriceMovement();
			_valueDate = DateTime.MinValue;
			_cost = 0;
			_swapBid = 0;
			_swapAsk = 0;
			_bidMarketLiquidity = Double.NaN;
			_askMarketLiquidity = Double.NaN;
			_bidLargestQuantity = Double.NaN;
			_askLargestQuantity = Double.NaN;
			PriceToContractFactor = 1;
			// Uses the stored spot value date, which this method leaves untouched;
			// ResetBaseInstrumentTradeData is the one that clears it.
			_minForwardDate = DefaultMinForwardDate(_spotValueDate);
			_minExpiryDate = DefaultMinExpiryDate();
			SetForexOptionInfoValid(false);
			_forexOptionInfo = new ForexOptionInfo();
		}

		/// <summary>
		/// Resets core trade data.
		/// </summary>
		protected override void ResetCoreTradeData()
		{
			// DMA state is recomputed from the default trade subtype first; the attributes field
			// is then cleared directly, bypassing the setter, which would call
			// SetIsDmaPrice(false) and undo that result.
			ResetIsDmaPrice();
			_tradeDataAttributes = 0;
		}

		/// <summary>
		/// Resets market information relevant to the instrument.
		/// </summary>
		protected override void ResetMarketInfo()
		{
			base.ResetMarketInfo();
			// Fresh empty market info so depth displays nothing until the next
			// MarketDepthPriceUpdate.
			_bidInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo();
			_askInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo();
		}

		/// <summary>
		/// Gets the default forward date (forward date = spotValueDate + 1 day, or current UTC date + 1 day, unless spotValueDate
		/// specified).
		/// </summary>
		/// <returns>Returns the default forward date.</returns>
		public static DateTime DefaultMinForwardDate(DateTime spotValueDate)
		{
			// With a known spot value date of the 10th this returns the 11th, moved by
			// AdjustToWorkingDay if needed; with DateTime.MinValue it uses today's UTC date plus
			// one day.
			DateTime forwardDate = DateTime.UtcNow.Date;
			if (spotValueDate != DateTime.MinValue)
				forwardDate = spotValueDate;
			return forwardDate.AddDays(1).AdjustToWorkingDay();
		}

		/// <summary>
		/// Resets base instrument trade data.
		/// </summary>
		protected override void ResetBaseInstrumentTradeData()
		{
			// Because the spot value date becomes DateTime.MinValue, the minimum forward date is
			// recomputed from today's UTC date; clearing _spotValueDateChanged makes the next
			// SetSupportedForwardDate compare arrays only.
			base.ResetBaseInstrumentTradeData();
			_spotBid = Double.NaN;
			_spotAsk = Double.NaN;
			_spotValueDate = DateTime.MinValue;
			_minForwardDate = DefaultMinForwardDate(_spotValueDate);
			_spotValueDateChanged = false;
		}

		/// <summary>
		/// Get current trade date. If EST time is after 17:00, next day is returned.
		/// </summary>
		/// <returns>Returns Date.</returns>
		private DateTime CurrentTradeDate()
		{
			// Converts UTC now with the Windows time zone id; if the lookup throws, a fixed UTC-5
			// offset without daylight saving is used and the failure is logged.
			const string targetTimeZoneId = "Eastern Standard Time";

			DateTime targetTimeDate;
			try
			{
				targetTimeDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, targetTimeZoneId);
			}
			catch (Exception e)
			{
				targetTimeDate = DateTime.UtcNow.AddHours(-5);
				ClientStation.Log.Error(String.Format("ForexTradeLogic - TimeZone missing from Windows Registry: '{0}'.", targetTimeZoneId), e);
			}

			// If East time 5 o'clock pm or later, return Date value:  the next day date.
			if (targetTimeDate.TimeOfDay > new TimeSpan(17, 0, 0))
				return targetTimeDate.Date.AddDays(1);

			return DateTime.SpecifyKind(targetTimeDate.Date, DateTimeKind.Utc);
		}

		/// <summary>
		/// Gets the default minimum expiry date (current trade date + 1 day, adjusted to a working day).
		/// </summary>
		/// <returns>Returns the default minimum expiry date.</returns>
		private DateTime DefaultMinExpiryDate()
		{
			// For a trade date of the 4th this yields the 5th, moved by AdjustToWorkingDay if
			// needed; evaluated on each ResetTradeData, so it follows the 17:00 rollover.
			return CurrentTradeDate().AddDays(1).AdjustToWorkingDay();
		}

		/// <summary>
		/// Sets the instrument.
		/// </summary>
		/// <returns>
		/// Returns <see langword="true"/>, if the instrument was successfully set, otherwise
		/// <see langword="false"/>.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected internal override bool DoSetInstrument()
		{
			// Result stays false unless one branch's SetInstrument or SetOrderInstrument call
			// returns true; any false outcome clears the service instrument below.
			bool result = false;

			// The lot size subscription is requested on every call, whether or not an instrument
			// is set afterwards.
			UpdateFieldSubscription(s_tradeFeedFields);

			// An empty account, missing or unsupported instrument, or negative amount skips both
			// modes and leads straight to SetNoInstrument.
			if (!String.IsNullOrEmpty(Account) && Instrument != null && IsSupportedInstrumentType(Instrument.Type) && Amount >= 0)
			{
				switch (TradeMode)
				{
					// Trade modes other than Advanced and Orders set nothing, so the instrument is
					// cleared.
					default:
						break;
					case TradeMode.Advanced:
						// A forward without a valid forward date matches no branch and leaves the
						// result false.
						if (Instrument.Type == InstrumentTypes.FxForward && _contractParameters.ForwardDate.IsValid)
						{
							result = _forexTrade.SetInstrument(Account, Instrument, _contractParameters, Amount, ClosePositionId);
						}
						else if (Instrument.IsForexOption(Instrument.Type) &&
							_contractParameters.ExpiryDate != default(DateTime) &&
							_contractParameters.GetOptionType(Instrument.Type) != OptionType.None)
						{
							// This does the mapping between barrier and continuous option -> barrier option...
							if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.UpperBarrier) && IsUpperBarrierActive) ||
								(PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.LowerBarrier) && IsLowerBarrierActive) ||
								(PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.Strike) &&
								Instrument.Type != InstrumentTypes.FxOptionDoubleOneTouch && Instrument.Type != InstrumentTypes.FxOptionDoubleNoTouch))
							{
								// While an active barrier or a needed strike is still
								// auto-suggest, a plain call FxOption is requested with all three
								// fields forced to auto-suggest; the option price handler then
								// fills suggestions and adds Actions.SetInstrument for the real
								// option type.
								Dalneza.Mits2.Communication.Clients.ContractParameters suggestParameters =
									new Dalneza.Mits2.Communication.Clients.ContractParameters(GetContractParameters(true, true));
								// GetContractParameters returns a read-only object, so it is
								// copied before PutCallType is changed.
								suggestParameters.PutCallType = PutCallType.Call;
								result = _forexTrade.SetInstrument(Account, new Dalneza.Mits2.Communication.Clients.Instrument(Instrument.Symbol,
									Dalneza.Mits2.Communication.InstrumentTypes.FxOption), suggestParameters, Amount, ClosePositionId);
							}
							else
							{
								// Without positive spot prices the automatic barrier placement in
								// GetContractParameters cannot run, so the flag makes the next
								// option price update recheck the barriers and resend if they
								// move.
								bool hasSpotPrice = SpotAsk > 0 && SpotBid > 0;
								_forceBarrierSwitch = !hasSpotPrice;
								Dalneza.Mits2.Communication.Clients.ContractParameters contractParameters = GetContractParameters(false, true);
								result = _forexTrade.SetInstrument(Account, Instrument, contractParameters, Amount, ClosePositionId);
							}
						}
						else if (Instrument.Type == InstrumentTypes.FxSpot)
						{
							// Spot instruments carry no contract parameters.
							result = _forexTrade.SetInstrument(Account, Instrument, null, Amount, ClosePositionId);
						}
						break;
					// Orders mode requires an order-capable type, a valid forward date for
					// forwards, and both a side and an order type.
					case TradeMode.Orders:
						if (SupportsOrders(Instrument.Type))
						{
							if (Instrument.Type != InstrumentTypes.FxForward || _contractParameters.ForwardDate.IsValid)
							{
								if (BuySell != BuySellType.None && OrderType != OrderType.None)
								{
									// Proceeds for market orders, positive prices, auto-suggest or
									// NaN prices, or while trade data is not yet valid.
									if (TradeHelper.IsMarketOrder(OrderType) || OrderPrice > 0 || PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || !IsTradeDataValid)
									{
										// Auto-suggest and NaN prices are sent as 0, and market
										// orders always send 0.
										double orderPrice = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) ? 0 : OrderPrice;
										if (TradeHelper.IsMarketOrder(OrderType))
											orderPrice = 0;
										Dalneza.Mits2.Communication.Clients.ContractParameters contractParameters =
											GetContractParameters(false, true);
										result = _forexTrade.SetOrderInstrument(Account, Instrument, contractParameters, BuySell, OrderType, Amount, orderPrice);
									}
								}
							}
						}
						break;
				}
			}

			// Enable/disable market depth support - always disabled unless set.
			if (!result)
			{
				// Clears the service instrument and sets market depth support back to unknown,
				// notifying listeners so a depth view can close.
				_forexTrade.SetNoInstrument();
				// In case that market depth was supported, reset it.
				_isMarketDepthSupported = null;
				OnMarketDepthSupportUpdated();
			}
			else
				_forexTrade.EnableMarketDepth = _enableMarketDepth;

			return result;
		}

		/// <summary>
		/// Base fields plus the six bid/ask and liquidity fields that ForexTrade_TradeFeedUpdate
		/// reads.
		/// </summary>
		protected override IEnumerable<TradeFeedField> MandatoryTradeFeedFields
		{
			get
			{
				return Algorithms.Union(base.MandatoryTradeFeedFields, s_mandatoryTradeFeedFields);
			}
		}

		/// <summary>
		/// Bid/ask prices plus the tradable and largest quantities that feed the liquidity fields
		/// used in validation.
		/// </summary>
		private static readonly TradeFeedField[] s_mandatoryTradeFeedFields = new[] {
			TradeFeedField.Ask,
			TradeFeedField.Bid,
			TradeFeedField.TradableQuantityBid,
			TradeFeedField.TradableQuantityAsk,
			TradeFeedField.TradableQuantityLargestBid,
			TradeFeedField.TradableQuantityLargestAsk
		};

		/// <summary>
		/// Passed to UpdateFieldSubscription at the start of every DoSetInstrument.
		/// </summary>
		private static readonly TradeFeedField[] s_tradeFeedFields =
		{
			TradeFeedField.LotSize
		};

		/// <summary>
		/// Maps an option type to its instrument type, e.g. BinaryUpCall to FxOptionOneTouch and
		/// Classic to FxOptionSpot; any type not listed returns InstrumentTypes.None.
		/// </summary>
		public static InstrumentTypes InstrumentTypesFromOptionType(OptionType type)
		{
			switch (type)
			{
				case OptionType.Call:
				case OptionType.Put:
					return InstrumentTypes.FxOption;

				case OptionType.OneTouch:
				case OptionType.OneTouchClassic:
				case OptionType.BinaryDownCall:
				case OptionType.BinaryUpCall:
					return InstrumentTypes.FxOptionOneTouch;

				case OptionType.NoTouch:
				case OptionType.NoTouchClassic:
				case OptionType.BinaryDownPut:
				case OptionType.BinaryUpPut:
					return InstrumentTypes.FxOptionNoTouch;

				case OptionType.Classic:
				case OptionType.Spot:
					return InstrumentTypes.FxOptionSpot;

				case OptionType.DoubleOneTouch:
				case OptionType.OutsideOneTouch:
					return InstrumentTypes.FxOptionDoubleOneTouch;

				case OptionType.DoubleNoTouch:
					return InstrumentTypes.FxOptionDoubleNoTouch;

				default:
					return InstrumentTypes.None;
			}
		}

		/// <summary>
		/// The same array instance is returned to every caller of GetAllPriceValueFormats.
		/// </summary>
		private static readonly PriceValueFormat[] s_allPriceValueFormats = new[]
		{
			PriceValueFormat.Standard,
			PriceValueFormat.Xau,
			PriceValueFormat.Xag,
			PriceValueFormat.PiPipette,
			PriceValueFormat.PiPointDays
		};

		#endregion

		/// <summary>
		/// Gets a value indicating whether to calculate max slippage pips or grades.
		/// </summary>
		/// <value><see langword="true"/> if max slippage should be calculated <see langword="false"/> otherwise.</value>
		protected override bool ShouldCalculateMaxSlippage
		{
			get
			{
				// Max slippage is calculated only for spot and forward, on top of the base
				// condition.
				return base.ShouldCalculateMaxSlippage &&
					Instrument != null &&
					(Instrument.Type == InstrumentTypes.FxSpot ||
					Instrument.Type == InstrumentTypes.FxForward);
			}
		}

		/// <summary>
		/// Gets all price value formats supported for forex instruments.
		/// </summary>
		protected override PriceValueFormat[] GetAllPriceValueFormats()
		{
			return s_allPriceValueFormats;
		}

		#endregion

		#region Persistent configuration

		#region Filters

		/// <summary>
		/// Orders with RTC prices are limited to FillorKill; passing null removes the restriction.
		/// It is called on instrument, trade mode and DMA changes because each affects the
		/// condition.
		/// </summary>
		private void UpdateSupportedDurationFilter()
		{
			if (TradeMode == TradeMode.Orders && HasForexRtcPrices)
				SetSupportedOrderDurationsFilter(new[] { DurationType.FillorKill }, true);
			else
				SetSupportedOrderDurationsFilter(null, true);
		}

		#endregion

		#endregion

		#region ITrade Members

		/// <summary>
		/// TradeObjectBase and TradeObject both expose the same service instance.
		/// </summary>
		public override Dalneza.Mits2.Communication.Clients.ITrade TradeObjectBase
		{
			get { return _forexTrade; }
		}

		public Dalneza.Mits2.Communication.Clients.Trade.IForexTrade TradeObject
		{
			get { return _forexTrade; }
		}

		#region EnableMarketDepth

		/// <summary>
		/// Last value requested through EnableMarketDepth, seeded from the service in the
		/// constructor and reapplied after each successful DoSetInstrument.
		/// </summary>
		private bool _enableMarketDepth;
		public override bool EnableMarketDepth
		{
			get
			{
				return _forexTrade.EnableMarketDepth;
			}
			set
			{
				_forexTrade.EnableMarketDepth = value;
				_enableMarketDepth = value;
			}
		}

		#endregion

		#region ForwardDates

		/// <summary>
		/// Starts empty, and SetSupportedForwardDate turns null into an empty array, so readers can
		/// iterate it without a null check.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.ForwardDate[] _supportedForwardDates = new Dalneza.Mits2.Communication.Clients.ForwardDate[0];
		public Dalneza.Mits2.Communication.Clients.ForwardDate[] SupportedForwardDates
		{
			get { return _supportedForwardDates; }
			// Assignments go through the merge in SetSupportedForwardDate rather than replacing
			// the list.
			protected set { SetSupportedForwardDate(value); }
		}

		#endregion

		#region IsMarketDepthSupported

		public override bool IsMarketDepthSupported
		{
			get
			{
				return _isMarketDepthSupported == true;
			}
		}

		#endregion

		#region MarketInfo

		/// <summary>
		/// Replaced as whole objects by the market depth handler and by ResetMarketInfo.
		/// </summary>
		private Dalneza.Mits2.Communication.Clients.MarketInfo _bidInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo();
		public override Dalneza.Mits2.Communication.Clients.MarketInfo BidInfo
		{
			get { return _bidInfo; }
		}

		private Dalneza.Mits2.Communication.Clients.MarketInfo _askInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo();
		public override Dalneza.Mits2.Communication.Clients.MarketInfo AskInfo
		{
			get { return _askInfo; }
		}

		#endregion

		protected override void OnInstrumentChanged()
		{
			// In Advanced mode the forward list is regenerated keeping only a dated custom forward
			// date; the resets below come before base.OnInstrumentChanged so base handling sees
			// auto-suggest strike and barriers and a cleared contract id.
			if (TradeMode == TradeMode.Advanced)
			{
				// A custom forward date with a real date survives the instrument change; anything
				// else becomes ForwardDate.Empty.
				ForwardDate forward = ForwardDate.Type == ForwardDateType.Custom && ForwardDate.Date != DateTime.MinValue ? ForwardDate : ForwardDate.Empty;
				SupportedForwardDates = TradeHelper.GenerateForwardDates(forward, SpotValueDate);
			}
			_maxGuaranteedStopOrderSize = -Double.Epsilon;
			_contractParameters.Strike = -Double.Epsilon;
			OnPropertyChanged(PropertyNameStrike);
			_contractParameters.LowerBarrier = -Double.Epsilon;
			OnPropertyChanged(PropertyNameLowerBarrier);
			_contractParameters.UpperBarrier = -Double.Epsilon;
			OnPropertyChanged(PropertyNameUpperBarrier);
			_contractParameters.ContractId = 0;
			_contractParameters.StrategyType = ForexOptionStrategyTypes.None;

			base.OnInstrumentChanged();
			UpdateSupportedDurationFilter();
		}

		#region UpdateAmountIncrement

		protected override void UpdateAmountIncrement()
		{
			// A null instrument leaves the increment unchanged. Examples: FxOptionSpot gives 100,
			// FxOptionOneTouch gives 10000, spot trading XAU gives 50, any other currency gives
			// 50000.
			if (Instrument != null)
			{
				if (Instrument.IsForexOption(Instrument.Type))
				{
					switch (Instrument.Type)
					{
						case InstrumentTypes.FxOptionSpot:
						case InstrumentTypes.FxOptionDoubleNoTouch:
						case InstrumentTypes.FxOptionDoubleOneTouch:
							AmountIncrement = BinaryOptionAmountIncrement;
							break;
						default:
							AmountIncrement = OptionAmountIncrement;
							break;
					}
				}
				else
				{
					string tradeCurrency = Instrument.GetTradeCurrency();
					if (tradeCurrency == CurrencyXau)
						AmountIncrement = XauAmountIncrement;
					else if (tradeCurrency == CurrencyXag)
						AmountIncrement = XagAmountIncrement;
					else
						AmountIncrement = DefaultLargeAmountIncrement;
				}
			}
		}

		#endregion

		#region SupportedOrderTypes

		public override OrderType[] GetSupportedOrderTypes(Dalneza.Mits2.Communication.Clients.InstrumentData instrument, Dalneza.Mits2.Communication.Clients.TradeSubTypes tradeSubType)
		{
			OrderType[] supportedOrderTypes;
			// Guaranteed-stop types are removed only when the size is exactly 0 and the subtype is
			// not Direct; the -Double.Epsilon start value keeps them.
			if (instrument == null || !SupportsOrders(instrument.Type))
				supportedOrderTypes = EmptyOrderTypes;
			else if ((_maxGuaranteedStopOrderSize == 0) && tradeSubType != Dalneza.Mits2.Communication.Clients.TradeSubTypes.Direct)
				supportedOrderTypes = instrument.GetOrderTypes(tradeSubType).Subtraction(s_guaranteedStopOrderTypes);
			else
				supportedOrderTypes = instrument.GetOrderTypes(tradeSubType);
			return supportedOrderTypes;
		}

		protected override void OnTradeModeChanged()
		{
			// The duration filter depends on Orders mode, so it is refreshed after the base
			// handling.
			base.OnTradeModeChanged();
			UpdateSupportedDurationFilter();
		}

		private static readonly OrderType[] s_guaranteedStopOrderTypes = new[]
		{
			OrderType.GuaranteedStop,
			OrderType.LimitIfTouchedGuaranteedStop
		};

		/// <summary>
		/// Removed from the list when buying by SetSupportedOrderTypes.
		/// </summary>
		private static readonly OrderType[] s_stopIfOfferedOrderTypes = new[]
		{
			OrderType.StopIfOffered,
			OrderType.StopIfOfferedGuaranteedStop
		};

		/// <summary>
		/// Removed from the list when selling; with BuySell None neither group is removed.
		/// </summary>
		private static readonly OrderType[] s_stopIfBidOrderTypes = new[]
		{
			OrderType.StopIfBid,
			OrderType.StopIfBidGuaranteedStop
		};

		protected override void SetSupportedOrderTypes(OrderType[] orderTypes)
		{
			if (BuySell == BuySellType.Buy)
				orderTypes = orderTypes.Subtraction(s_stopIfOfferedOrderTypes);
			else if (BuySell == BuySellType.Sell)
				orderTypes = orderTypes.Subtraction(s_stopIfBidOrderTypes);

			base.SetSupportedOrderTypes(orderTypes);
		}

		#endregion

		#region IForexTradeLogic Members

		#region MinForwardDate

		/// <summary>
		/// Raised by forward price updates and recomputed on resets without notification; the
		/// private setter notifies only when the value changes.
		/// </summary>
		private DateTime _minForwardDate = DateTime.MinValue;
		public DateTime MinForwardDate
		{
			get { return _minForwardDate; }
			private set
			{
				if (_minForwardDate != value)
				{
					_minForwardDate = value;
					OnPropertyChanged(PropertyNameMinForwardDate);
				}
			}
		}

		#endregion

		#region ForwardDate

		public ForwardDate ForwardDate
		{
			get { return _contractParameters.ForwardDate; }
			set
			{
				// The date is only ever moved later by the adjustment: value 5th and adjusted 8th
				// gives the 8th, while an adjusted date earlier than the value is ignored.
				ForwardDate adjustedForwardDate = ForwardDate.AdjustForwardDate(value, _spotValueDate);
				if (adjustedForwardDate.Date > value.Date)
					value = adjustedForwardDate;

				// Equal values do nothing, so the SpotValueDate setter's reassignment has an
				// effect only when the adjustment moved the date.
				if (_contractParameters.ForwardDate != value)
				{
					_contractParameters.ForwardDate = value;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameForwardDate);
						// Forward instruments get the full property actions keeping base data; for
						// other instruments only basic actions run, deferred when
						// ShouldDeferActions is set.
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.Type == InstrumentTypes.FxForward)
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
					// Regenerating the list can reassign ForwardDate through UpdateForwardDate;
					// the re-entry stops once the chosen date equals the stored one or the
					// generated list matches the stored one.
					if (TradeMode == TradeMode.Advanced)
						SupportedForwardDates = TradeHelper.GenerateForwardDates(ForwardDate, SpotValueDate);
				}
			}
		}

		#endregion

		#region PutCallType

		public PutCallType PutCallType
		{
			get { return _contractParameters.PutCallType; }
			set
			{
				if (value != _contractParameters.PutCallType)
				{
					// Changing put/call resets both barriers to auto-suggest and clears contract
					// id and strategy.
					_contractParameters.PutCallType = value;
					// When changing this after having selected an option from the GPW name input list, consider contract
					// ID to be vacant and reset strategy type to default.
					_contractParameters.ContractId = 0;
					_contractParameters.StrategyType = ForexOptionStrategyTypes.None;
					try
					{
						BeginChanges();
						// The barrier fields are set directly, so no LowerBarrier or UpperBarrier
						// change notifications are raised here.
						_contractParameters.LowerBarrier = -Double.Epsilon;
						_contractParameters.UpperBarrier = -Double.Epsilon;
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNamePutCallType);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region CashSettled

		public bool CashSettled
		{
			get { return _contractParameters.CashSettled; }
			set
			{
				if (value != _contractParameters.CashSettled)
				{
					// Unlike strike and expiry changes, this keeps the contract id and strategy
					// type.
					_contractParameters.CashSettled = value;
					try
					{
						BeginChanges();
						OnPropertyChanged(PropertyNameCashSettled);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region Strike

		public double Strike
		{
			get { return _contractParameters.Strike; }
			set
			{
				// Equal values are a no-op. Negative values other than the auto-suggest value
				// throw: -1 throws ArgumentOutOfRangeException, while -Double.Epsilon is accepted
				// and requests a suggestion. NaN passes the first check but fails the second.
				if (MathHelper.DoublesDiffer(value, _contractParameters.Strike))
				{
					if (value < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(value))
						throw new ArgumentOutOfRangeException("strike", value, Strings.ErrorValueMustBePositive);
					if (Double.IsNaN(value) || Double.IsInfinity(value))
						throw new ArgumentException(Strings.ErrorValueIsInvalid, "strike");
					_contractParameters.Strike = value;
					// When changing this after having selected an option from the GPW name input list, consider contract
					// ID to be vacant and reset strategy type to default.
					_contractParameters.ContractId = 0;
					_contractParameters.StrategyType = ForexOptionStrategyTypes.None;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameStrike);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region LowerBarrier

		public double LowerBarrier
		{
			get { return _contractParameters.LowerBarrier; }
			set
			{
				// Same checks as Strike; unlike Strike, the contract id and strategy type are
				// kept.
				if (MathHelper.DoublesDiffer(value, _contractParameters.LowerBarrier))
				{
					if (value < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(value))
						throw new ArgumentOutOfRangeException("lowerbarrier", value, Strings.ErrorValueMustBePositive);
					if (Double.IsNaN(value) || Double.IsInfinity(value))
						throw new ArgumentException(Strings.ErrorValueIsInvalid, "lowerbarrier");

					_contractParameters.LowerBarrier = value;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameLowerBarrier);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		private bool _isLowerBarrierActive = false;
		public bool IsLowerBarrierActive
		{
			get { return _isLowerBarrierActive; }
			set
			{
				if (value != _isLowerBarrierActive)
				{
					// Toggling resets the barrier to auto-suggest, so the next option price update
					// suggests mid spot minus the pip distance.
					_isLowerBarrierActive = value;
					try
					{
						BeginChanges();
						_contractParameters.LowerBarrier = -Double.Epsilon;
						OnPropertyChanged(PropertyNameIsLowerBarrierActive);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		private bool _autoLocateSingleBarrier = true;
		/// <summary>
		/// Read by GetContractParameters to move a single active barrier to the side of spot it
		/// lies on.
		/// </summary>
		public bool AutoLocateSingleBarrier
		{
			get { return _autoLocateSingleBarrier; }
			set
			{
				if (value != _autoLocateSingleBarrier)
				{
					_autoLocateSingleBarrier = value;
					try
					{
						BeginChanges();
						// Raised under the IsLowerBarrierActive name, so listeners for that
						// property refresh when this flag changes.
						OnPropertyChanged(PropertyNameIsLowerBarrierActive);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region UpperBarrier

		public double UpperBarrier
		{
			get { return _contractParameters.UpperBarrier; }
			set
			{
				if (MathHelper.DoublesDiffer(value, _contractParameters.UpperBarrier))
				{
					if (value < 0 && !PriceHelper.IsNaNOrAutoSuggestPriceValue(value))
						throw new ArgumentOutOfRangeException("upperbarrier", value, Strings.ErrorValueMustBePositive);
					if (Double.IsNaN(value) || Double.IsInfinity(value))
						throw new ArgumentException(Strings.ErrorValueIsInvalid, "upperbarrier");

					_contractParameters.UpperBarrier = value;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameUpperBarrier);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		private bool _isUpperBarrierActive = false;
		public bool IsUpperBarrierActive
		{
			get { return _isUpperBarrierActive; }
			set
			{
				if (value != _isUpperBarrierActive)
				{
					_isUpperBarrierActive = value;
					try
					{
						BeginChanges();
						_contractParameters.UpperBarrier = -Double.Epsilon;
						OnPropertyChanged(PropertyNameIsUpperBarrierActive);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region ExpirationCut

		/// <summary>
		/// Set by DoSetInstrument when no spot price is known; the next option price update
		/// consumes it and clears it.
		/// </summary>
		private bool _forceBarrierSwitch;

		public ExpirationCut ExpirationCut
		{
			get { return _contractParameters.ExpirationCut; }
			set
			{
				if (value != _contractParameters.ExpirationCut)
				{
					// Expiration cut changes keep the contract id and strategy type.
					_contractParameters.ExpirationCut = value;
					try
					{
						BeginChanges();
						OnPropertyChanged(PropertyNameExpirationCut);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region ExpiryDate

		/// <summary>
		/// Recomputed only by ResetTradeData, without a change notification.
		/// </summary>
		private DateTime _minExpiryDate;

		public DateTime MinExpiryDate
		{
			get { return _minExpiryDate; }
		}

		public DateTime DefaultExpiryDate
		{
			// Trade date plus 30 days, moved by AdjustToWorkingDay; computed on each read, so it
			// follows the 17:00 rollover in CurrentTradeDate.
			get { return CurrentTradeDate().AddDays(30).AdjustToWorkingDay(); }
		}

		public DateTime ExpiryDate
		{
			get { return _contractParameters.ExpiryDate; }
			set
			{
				if (value != _contractParameters.ExpiryDate)
				{
					// A manual change to a selected contract's expiry is logged before the
					// contract id is cleared.
					if (_contractParameters.ContractId > 0)
					{
						ClientStation.Log.WarnFormat("ForexTradeLogic - Option expiry date for contract ID {0} changed from {1} to {2}", _contractParameters.ContractId,
							_contractParameters.ExpiryDate, value);
					}
					_contractParameters.ExpiryDate = value;
					// When changing this after having selected an option from the GPW name input list, consider contract
					// ID to be vacant and reset strategy type to default.
					_contractParameters.ContractId = 0;
					_contractParameters.StrategyType = ForexOptionStrategyTypes.None;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameExpiryDate);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region ContractId

		public int ContractId
		{
			get { return _contractParameters.ContractId; }
			set
			{
				// The only setter that stores a contract id instead of clearing it; it notifies
				// and runs actions like the others.
				if (value != _contractParameters.ContractId)
				{
					_contractParameters.ContractId = value;
					try
					{
						BeginChanges();
						OnPropertyChanged(PropertyNameContractId);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region StrategyType

		public ForexOptionStrategyTypes StrategyType
		{
			get { return _contractParameters.StrategyType; }
			set
			{
				if (value != _contractParameters.StrategyType)
				{
					// The new strategy is kept while the contract id is cleared.
					_contractParameters.StrategyType = value;
					// When changing this after having selected an option from the GPW name input list, consider contract
					// ID to be vacant.
					_contractParameters.ContractId = 0;
					try
					{
						BeginChanges();
						UpdateNettingSubscriptions();
						OnPropertyChanged(PropertyNameStrategyType);
						Actions actions = Actions.BasicPropertyActions;
						if (Instrument != null && Instrument.IsForexOption(Instrument.Type))
							actions |= Actions.AllPropertyActionsKeepBaseData;
						if (ShouldDeferActions)
							AddDeferredActions(actions);
						else
							PerformActions(actions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region OptionContractSize

		private double _optionContractSize;
		public double OptionContractSize
		{
			get { return _optionContractSize; }
			set
			{
				// Zero, negative, NaN and Double.MaxValue are silently ignored; actions run
				// immediately rather than being deferred. GetTradeValidationData uses the size
				// only when a contract id is set.
				if (value > 0 && value < Double.MaxValue && MathHelper.DoublesDiffer(value, _optionContractSize))
				{
					_optionContractSize = value;
					try
					{
						BeginChanges();
						OnPropertyChanged(PropertyNameOptionContractSize);
						PerformActions(Actions.BasicPropertyActions);
					}
					finally
					{
						EndChanges();
					}
				}
			}
		}

		#endregion

		#region GetInstrumentContract

		public override Dalneza.Mits2.Communication.Clients.InstrumentContract GetInstrumentContract()
		{
			// Without an instrument there is no contract; otherwise the instrument is paired with
			// rounded, read-only parameters.
			if (Instrument == null)
				return null;
			return new Dalneza.Mits2.Communication.Clients.InstrumentContract(Instrument, GetContractParameters());

		}

		#endregion

		#region GetContractParameters

		public override Dalneza.Mits2.Communication.Clients.ContractParameters GetContractParameters()
		{
			// The public overload never forces suggestions and always rounds.
			return this.GetContractParameters(false, true);
		}

		private Dalneza.Mits2.Communication.Clients.ContractParameters GetContractParameters(bool forceSuggestedPriceUpdate, bool roundContractParameters)
		{
			// With forced suggestions the copy keeps expiry, cut and put/call but gets
			// auto-suggest strike and barriers. Otherwise strike is 0 for double-touch types, each
			// barrier is 0 unless active, and values are rounded to Instrument.Decimals when
			// requested and not auto-suggest.
			Dalneza.Mits2.Communication.Clients.ContractParameters result = new Dalneza.Mits2.Communication.Clients.ContractParameters(_contractParameters);

			if (forceSuggestedPriceUpdate)
			{
				// When updating suggestions, set the fields to the auto-suggest value.
				result.Strike = -Double.Epsilon;
				result.LowerBarrier = -Double.Epsilon;
				result.UpperBarrier = -Double.Epsilon;
			}
			else
			{
				double strike;
				if (Instrument != null && Instrument.Type != InstrumentTypes.FxOptionDoubleOneTouch && Instrument.Type != InstrumentTypes.FxOptionDoubleNoTouch)
				{
					// Validation data asks for unrounded values, so it sees exactly what the user
					// entered.
					if (roundContractParameters && !PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.Strike))
						strike = Rounding.RoundToDecimals(_contractParameters.Strike, Instrument.Decimals);
					else
						strike = _contractParameters.Strike;
				}
				else
					strike = 0;

				double lowerBarrier = 0;
				if (IsLowerBarrierActive)
				{
					if ((Instrument != null) && roundContractParameters && !PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.LowerBarrier))
						lowerBarrier = Rounding.RoundToDecimals(_contractParameters.LowerBarrier, Instrument.Decimals);
					else
						lowerBarrier = _contractParameters.LowerBarrier;
				}

				double upperBarrier = 0;
				if (IsUpperBarrierActive)
				{
					if ((Instrument != null) && roundContractParameters && !PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.UpperBarrier))
						upperBarrier = Rounding.RoundToDecimals(_contractParameters.UpperBarrier, Instrument.Decimals);
					else
						upperBarrier = _contractParameters.UpperBarrier;
				}

				// Only with positive spot prices, one active barrier is moved to the side of
				// SpotAsk it lies on. SpotAsk 1.1000 with only lower 1.1200 gives upper 1.1200 and
				// lower 0; auto-suggest values are not above 0, so they stay in place.
				bool hasLastPrice = SpotAsk > 0 && SpotBid > 0;
				if (_autoLocateSingleBarrier && hasLastPrice)
				{
					if (lowerBarrier > 0 && upperBarrier == 0)
					{
						if (lowerBarrier > SpotAsk)
						{
							upperBarrier = lowerBarrier;
							lowerBarrier = 0;
						}
					}
					else if (lowerBarrier == 0 && upperBarrier > 0)
					{
						if (upperBarrier < SpotAsk)
						{
							lowerBarrier = upperBarrier;
							upperBarrier = 0;
						}
					}
				}
				result.Strike = strike;
				result.LowerBarrier = lowerBarrier;
				result.UpperBarrier = upperBarrier;

				result.StrategyType = _contractParameters.StrategyType;
				result.ContractId = _contractParameters.ContractId;
			}
			// The copy is read-only, so callers must copy it before editing, as DoSetInstrument
			// does.
			result.MakeReadOnly();
			return result;
		}

		private void SetExpiryDateInternal(DateTime expiryDate)
		{
			// Server-driven expiry update: unlike the ExpiryDate setter it keeps contract id and
			// strategy and runs no actions, only notifying listeners.
			if (_contractParameters.ExpiryDate != expiryDate)
			{
				if (_contractParameters.ContractId > 0)
				{
					ClientStation.Log.WarnFormat("ForexTradeLogic - Option expiry date for contract ID: {0} changed by DS from: {1} to: {2}",
						_contractParameters.ContractId, _contractParameters.ExpiryDate, expiryDate);
				}
				_contractParameters.ExpiryDate = expiryDate;
				OnPropertyChanged(PropertyNameExpiryDate);
			}
		}

		private void SetForwardDateInternal(DateTime valueDate, DateTime spotValueDate)
		{
			// Keeps the existing forward date type while taking the value date from the server; in
			// Advanced mode the list is regenerated with the event's spot date, before the caller
			// updates SpotValueDate.
			if (_contractParameters.ForwardDate.Date != valueDate)
			{
				var forwardDateType = _contractParameters.ForwardDate.Type;
				_contractParameters.ForwardDate = new ForwardDate(valueDate, forwardDateType);
				OnPropertyChanged(PropertyNameForwardDate);
				if (TradeMode == TradeMode.Advanced)
					SupportedForwardDates = TradeHelper.GenerateForwardDates(ForwardDate, spotValueDate);
			}
		}

		#endregion

		#region SupportedForwardDates

		private void SetSupportedForwardDate(ForwardDate[] forwardDates)
		{
			// Nothing happens when the arrays are equal and the spot value date has not changed
			// since the last merge.
			if (_spotValueDateChanged || !_supportedForwardDates.ArrayEquals(forwardDates))
			{
				_spotValueDateChanged = false;

				if (forwardDates == null)
				{
					_supportedForwardDates = new ForwardDate[0];
				}
				else if (Instrument != null && _supportedForwardDatesUic == Instrument.Uic)
				{
					// Client-selected custom forward date takes priority, unless value dates have been updated. In this case, update
					// both custom date and all existing dynamic dates.
					List<ForwardDate> list = new List<ForwardDate>();
					bool hasCustomDate = false;
					foreach (ForwardDate forwardDate in forwardDates)
					{
						// Each non-custom incoming date is matched by type in the current list and
						// the later date kept: current 1W on the 12th with incoming 11th keeps the
						// 12th. An incoming type absent from the current list is not added.
						if (forwardDate.Type != ForwardDateType.Custom)
						{
							foreach (ForwardDate element in _supportedForwardDates)
							{
								if (forwardDate.Type == element.Type)
								{
									if (forwardDate.Date < element.Date)
										list.Add(element);
									else
										list.Add(forwardDate);
								}
							}
						}
						else
						{
							// A dated incoming custom date is kept and stops older custom dates
							// from being carried over.
							if (forwardDate.Date > DateTime.MinValue)
							{
								list.Add(forwardDate);
								hasCustomDate = true;
							}
						}
					}
					// Without a new dated custom date, every dated custom date already in the list
					// is preserved.
					if (!hasCustomDate)
					{
						// No custom date was specified: determine all existing custom date forward contracts and preserve them.
						foreach (ForwardDate forwardDate in _supportedForwardDates)
						{
							if (forwardDate.Type == ForwardDateType.Custom && forwardDate.Date > DateTime.MinValue)
								list.Add(forwardDate);
						}
					}
					// Undated custom entries are appended after all dated ones.
					foreach (ForwardDate forwardDate in forwardDates)
					{
						if (forwardDate.Type == ForwardDateType.Custom && forwardDate.Date == DateTime.MinValue)
							list.Add(forwardDate);
					}
					_supportedForwardDates = list.ToArray();
				}
				else
				{
					_supportedForwardDates = forwardDates;
				}
				// Remembers which instrument the list belongs to, 0 without an instrument, for the
				// next merge decision.
				_supportedForwardDatesUic = Instrument != null ? Instrument.Uic : 0;
				OnPropertyChanged(PropertyNameSupportedForwardDates);
				// Re-selects the forward date from the new list, which can re-enter the
				// ForwardDate setter.
				ForwardDate = UpdateForwardDate(ForwardDate);
			}
		}

		private ForwardDate UpdateForwardDate(ForwardDate forwardDate)
		{
			// An exact match returns the date unchanged; otherwise the last entry of the same type
			// wins, else a default ForwardDate. List [1W 12th, 1M 5th] with current 1W 11th yields
			// 1W 12th.
			ForwardDate[] supportedForwardDates = SupportedForwardDates;
			ForwardDate newForwardDate = new ForwardDate();
			if (supportedForwardDates != null)
			{
				foreach (ForwardDate supformwardDate in supportedForwardDates)
				{
					if (supformwardDate == forwardDate)
						return forwardDate;
					if (supformwardDate.Type == forwardDate.Type)
						newForwardDate = supformwardDate;
				}
			}
			return newForwardDate;
		}
		#endregion

		#region PriceLevel2

		protected override void OnPriceLevel2Changed()
		{
			try
			{
				BeginChanges();
				// An auto-suggest level 2 price is replaced with a suggested stop-limit price
				// before base notification runs, but only once trade data is valid.
				if (PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2) && IsTradeDataValid)
					SetPriceLevel2Internal(SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument));
				base.OnPriceLevel2Changed();
			}
			finally
			{
				EndChanges();
			}
		}

		#endregion

		#region SpotPriceUpdate

		/// <summary>
		/// Uic of the instrument for which _supportedForwardDates was built, 0 if none.
		/// </summary>
		private int _supportedForwardDatesUic = 0;

		#region TradeSubType

		public override Dalneza.Mits2.Communication.Clients.TradeSubTypes TradeSubType
		{
			get
			{
				// DMA gives Direct, non-DMA spot or forward gives Bfd, and everything else,
				// including options, gives Regular.
				if (IsDmaPrice)
					return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Direct;
				else if (HasForexRtcPrices)
					return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Bfd;
				else
					return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Regular;
			}
		}

		public override Dalneza.Mits2.Communication.Clients.TradeSubTypes DefaultTradeSubType(Dalneza.Mits2.Communication.Clients.InstrumentData instrument, string account)
		{
			// Decided from the instrument, account and client before prices arrive;
			// HasForexRtcPrices reads the current Instrument and DMA flag rather than the
			// instrument argument.
			if (instrument != null && instrument.IsValid && account != null && ClientInformation != null)
			{
				Dalneza.Mits2.Communication.Clients.Client client = ClientInformation.GetClient(account);
				if (client != null)
				{
					if (ClientStation.Shell.Instruments.WillBeForexDmaTraded(instrument, client))
						return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Direct;
					else if (HasForexRtcPrices)
						return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Bfd;
				}
			}
			return Dalneza.Mits2.Communication.Clients.TradeSubTypes.Regular;
		}

		#endregion

		#endregion

		#region MaxSlippage

		#region UseMaxSlippage

		protected override void OnUseMaxSlippageChanged()
		{
			try
			{
				BeginChanges();
				base.OnUseMaxSlippageChanged();
				// Price update actions run only in Advanced mode when max slippage applies, inside
				// one change batch.
				if (TradeMode == TradeMode.Advanced && SupportsMaxSlippage)
					PerformActions(Actions.AllPriceUpdateActions);
			}
			finally
			{
				EndChanges();
			}
		}

		#endregion

		protected override void OnMaxSlippageChanged()
		{
			try
			{
				BeginChanges();
				base.OnMaxSlippageChanged();
				// Same rule as OnUseMaxSlippageChanged: price actions only in Advanced mode with
				// max slippage support.
				if (TradeMode == TradeMode.Advanced && SupportsMaxSlippage)
					PerformActions(Actions.AllPriceUpdateActions);
			}
			finally
			{
				EndChanges();
			}
		}

		#endregion

		#endregion

		#region IOrderTradeBase Members

		#region SupportedOrderTypes

		protected override void OnAccountObjectChanged(bool accountOwnerSwitched)
		{
			BeginChanges();
			try
			{
				// On an owner switch DMA is cleared; when it was already off, types and durations
				// are refreshed directly, since SetIsDmaPrice would not run its updates.
				if (accountOwnerSwitched)
				{
					if (IsDmaPrice)
					{
						SetIsDmaPrice(false);
						// Set supported durations and types will be called by SetIsDmaPrice.
					}
					else
					{
						UpdateSupportedDurationTypes();
						UpdateSupportedOrderTypes();
					}
				}
				base.OnAccountObjectChanged(accountOwnerSwitched);
			}
			finally
			{
				EndChanges();
			}

		}

		#endregion

		#endregion

		#region IOrderTrade Members

		#region Buy / Sell

		protected override void OnBuySellChanged()
		{
			base.OnBuySellChanged();
			// The stop-if filter in SetSupportedOrderTypes depends on the side, so types are
			// recomputed after a side change.
			UpdateSupportedOrderTypes();
		}

		protected override void AdjustOrderTypeOnSupportedOrderTypesChenged()
		{
			// Maps the selected order type to the current side before base adjustment, keeping
			// whether the user set it.
			SetOrderType(TradeHelper.MapOrderTypeToMatchBuySell(OrderType, BuySell), IsOrderTypeSetByUser);

			base.AdjustOrderTypeOnSupportedOrderTypesChenged();
		}

		#endregion

		#endregion

		#endregion

		#region Functions related to ClientStation

		public bool HasForexRtcPrices
		{
			get
			{
				// Bitmask test for spot or forward, excluding DMA prices.
				return Instrument != null && ((Instrument.Type & (InstrumentTypes.FxSpot | InstrumentTypes.FxForward)) != 0) && !IsDmaPrice;
			}
		}

		#region RequestQuote

		public override bool SupportsRequestQuote
		{
			get
			{
				// Quotes and direct trades are offered only in Advanced mode when max slippage
				// does not apply.
				return TradeMode == TradeMode.Advanced && !SupportsMaxSlippage;
			}
		}

		public override bool CanRequestQuote
		{
			get
			{
				// Needs a tradeable, idle ticket, streaming, indicative or unknown prices on both
				// sides, a positive amount and validation that did not fail.
				if (SupportsRequestQuote && CanTrade && !IsQuotePending && !IsTradePending && !AwaitingPriceUpdateAfterTrade)
				{
					if ((DealerBidPriceType == PriceType.Streaming || DealerBidPriceType == PriceType.Indicative || DealerBidPriceType == PriceType.Unknown) &&
						(DealerAskPriceType == PriceType.Streaming || DealerAskPriceType == PriceType.Indicative || DealerAskPriceType == PriceType.Unknown))
					{
						if (Amount > 0)
						{
							return (ValidationResult.Status != ValidationStatus.Failed);
						}
					}
				}
				return false;
			}
		}

		protected override bool DoRequestQuote()
		{
			// Price types are captured only when the service accepts the request, so
			// ResetQuotePriceType has something to restore.
			bool result = _forexTrade.RequestQuote(ClosePositionId);
			if (result)
			{
				_priceTypeBidBeforeQuote = DealerBidPriceType;
				_priceTypeAskBeforeQuote = DealerAskPriceType;
			}
			return result;
		}

		private void ResetQuotePriceType()
		{
			// For each side with a tradable price the captured type is restored unless it is None
			// or Cfd, in which case Streaming is used; sides without a tradable price keep their
			// captured type for a later call.
			if (GetHasTradablePrice(BuySellType.Sell))
			{
				if (_priceTypeBidBeforeQuote != PriceType.None && _priceTypeBidBeforeQuote != PriceType.Cfd)
					SetPriceTypeBid(_priceTypeBidBeforeQuote);
				else
					SetPriceTypeBid(PriceType.Streaming);
				_priceTypeBidBeforeQuote = PriceType.None;
			}

			if (GetHasTradablePrice(BuySellType.Buy))
			{
				if (_priceTypeAskBeforeQuote != PriceType.None && _priceTypeAskBeforeQuote != PriceType.Cfd)
					SetPriceTypeAsk(_priceTypeAskBeforeQuote);
				else
					SetPriceTypeAsk(PriceType.Streaming);
				_priceTypeAskBeforeQuote = PriceType.None;
			}
		}

		public override bool CanCancelQuoteRequest
		{
			get
			{
				return IsTradeDataValid && IsQuoteRequested && !IsTradePending && Connection.IsLoggedInStandard;
			}
		}

		public override bool CancelQuoteRequest()
		{
			// Flags are cleared locally at once, without waiting for a QuoteCanceled event.
			if (!CanCancelQuoteRequest)
				return false;

			_forexTrade.CancelQuoteRequest();
			IsQuoteRequested = IsQuotePending = false;
			OnTradeStateUpdated();
			return true;
		}

		#endregion

		#region DirectTrade

		public override bool SupportsDirectTrade(Dalneza.Mits2.Communication.BuySellType buySell)
		{
			return TradeMode == TradeMode.Advanced && !SupportsMaxSlippage;
		}

		public override bool CanDirectTrade(Dalneza.Mits2.Communication.BuySellType buySell)
		{
			// Requires a quote, manual quick trade, or quick trade not gated by
			// EnableBeforeQuickTrade, plus a positive, valid amount and allocation approval when
			// an allocation key is set.
			if (CanTrade && SupportsDirectTrade(buySell) && !IsTradePending && GetHasTradablePrice(buySell) &&
				IsPriceValidForTrade(buySell) && AllowDirectTradeOnTradablePrice)
			{
				if (IsQuoteRequested || IsQuickTradeManuallyEnabled || !EnableBeforeQuickTrade)
				{
					if (Amount > 0 && ValidationResult.Status != ValidationStatus.Failed)
						return AllocationKey == null || CanAllocateDirectTrade(buySell);
				}
			}
			return false;
		}

		protected override bool DoRequestDirectTrade(Dalneza.Mits2.Communication.BuySellType buySell)
		{
			// Captured price types are restored right after the request, whatever the result.
			bool result = _forexTrade.RequestExecuteTrade(buySell, ClosePositionId, HedgePositionId, GetAllocationParameters());
			ResetQuotePriceType();
			return result;
		}

		#endregion

		#region GetHasTradablePrice

		public override bool GetHasTradablePrice(Dalneza.Mits2.Communication.BuySellType buySell)
		{
			// With max slippage, direct trades at tradable prices are never offered.
			return !SupportsMaxSlippage && base.GetHasTradablePrice(buySell);
		}

		#endregion

		#region AdvancedOrderTrade

		public override bool GetHasAdvancedOrderPrice(AdvancedTradeType trade)
		{
			// Delayed or modified prices and a missing market side rule out every advanced trade.
			if (DelayedPrices || ModifiedPrices)
				return false;

			MarketSide marketSide = GetMarketSide(trade);
			if (marketSide == MarketSide.None)
				return false;

			Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
			if (!IsSupportedOrderType(orderParameters.OrderType))
				return false;
			Dalneza.Mits2.Communication.Clients.PriceType priceType = GetPriceType(marketSide);
			// Disallow quick trade at non-streaming price types when using FillorKill duration.
			if (HasForexRtcPrices && orderParameters.OrderDuration.Duration == DurationType.FillorKill && priceType != PriceType.Cfd)
			{
				if (priceType != PriceType.Streaming || Instrument.Type == InstrumentTypes.FxForward)
					return false;
			}
			switch (trade)
			{
				case AdvancedTradeType.BuyMarket:
				case AdvancedTradeType.SellMarket:
				case AdvancedTradeType.BuyMaxSlippage:
				case AdvancedTradeType.SellMaxSlippage:
					return SupportsMaxSlippage &&
						(priceType == PriceType.Cfd || priceType == PriceType.Streaming);

				case AdvancedTradeType.BuyOffer:
				case AdvancedTradeType.SellBid:
					return !SupportsMaxSlippage && priceType == PriceType.Streaming;

				case AdvancedTradeType.JoinBid:
				case AdvancedTradeType.JoinOffer:
					return priceType == PriceType.Cfd || priceType == PriceType.Streaming;

				default:
					return false;
			}
		}

		public override bool CanAdvancedOrderTrade(AdvancedTradeType trade)
		{
			// All general conditions must hold before the per-trade price check; max-slippage
			// trades also need UseMaxSlippage and a non-negative MaxSlippage, and unknown kinds
			// give false.
			bool result = CanTrade &&
				TradeMode == TradeMode.Advanced &&
				GetHasAdvancedOrderPrice(trade) &&
				!IsQuoteRequested &&
				!IsTradePending &&
				this.AllowAdvancedOrderTrade &&
				(IsQuickTradeManuallyEnabled || !EnableBefore(trade)) &&
				Amount > 0 &&
				ValidationResult.Status != ValidationStatus.Failed &&
				((AllocationKey == null) || CanAllocateOrderTrade());
			if (result)
				result = IsPriceValidForAdvancedTradeOrder(trade);
			if (result)
			{
				switch (trade)
				{
					default:
						result = false;
						break;
					case AdvancedTradeType.BuyOffer:
					case AdvancedTradeType.JoinBid:
					case AdvancedTradeType.SellBid:
					case AdvancedTradeType.JoinOffer:
					case AdvancedTradeType.BuyMarket:
					case AdvancedTradeType.SellMarket:
						break;
					case AdvancedTradeType.BuyMaxSlippage:
					case AdvancedTradeType.SellMaxSlippage:
						result = this.UseMaxSlippage && this.MaxSlippage >= 0;
						break;
				}
			}
			return result;
		}

		public override Dalneza.Mits2.Communication.Clients.OrderParameters GetAdvancedOrderTradeOrderParameters(AdvancedTradeType trade)
		{
			Dalneza.Mits2.Communication.BuySellType buySell;
			double price;
			switch (trade)
			{
				// Unknown values throw and None returns null; BuyOffer and JoinOffer use the
				// dealer ask, SellBid and JoinBid the dealer bid, market trades price 0.
				default:
					throw new ArgumentException("Unknown AdvancedTradeType value", "trade");
				case AdvancedTradeType.BuyOffer:
					buySell = Dalneza.Mits2.Communication.BuySellType.Buy;
					price = _dealerAsk;
					break;
				case AdvancedTradeType.JoinBid:
					buySell = Dalneza.Mits2.Communication.BuySellType.Buy;
					price = _dealerBid;
					break;
				case AdvancedTradeType.SellBid:
					buySell = Dalneza.Mits2.Communication.BuySellType.Sell;
					price = _dealerBid;
					break;
				case AdvancedTradeType.JoinOffer:
					buySell = Dalneza.Mits2.Communication.BuySellType.Sell;
					price = _dealerAsk;
					break;
				case AdvancedTradeType.BuyMarket:
					buySell = Dalneza.Mits2.Communication.BuySellType.Buy;
					price = 0;
					break;
				case AdvancedTradeType.SellMarket:
					buySell = Dalneza.Mits2.Communication.BuySellType.Sell;
					price = 0;
					break;
				case AdvancedTradeType.BuyMaxSlippage:
					buySell = Dalneza.Mits2.Communication.BuySellType.Buy;
					price = this.MaxSlippageAdvancedTradeBuyPrice;
					break;
				case AdvancedTradeType.SellMaxSlippage:
					buySell = Dalneza.Mits2.Communication.BuySellType.Sell;
					price = this.MaxSlippageAdvancedTradeSellPrice;
					break;
				case AdvancedTradeType.None:
					return null;
			}

			Dalneza.Mits2.Communication.OrderType orderType;
			orderType = GetAdvancedTradeOrderType(trade);

			Dalneza.Mits2.Communication.DurationType tradeDuration;
			// Market orders use FillorKill with max slippage, else GoodTillCancel; aggressive
			// limits use FillorKill with max slippage, else the ticket duration; a None result
			// becomes DayOrCancel if supported, else GoodTillCancel.
			if (TradeHelper.IsMarketOrder(orderType))
				tradeDuration = SupportsMaxSlippage ? DurationType.FillorKill : DurationType.GoodTillCancel;
			else
			{
				if (PriceHelper.IsAggressiveLimitOrder(buySell, orderType, price, MarketBidPrice, MarketAskPrice, (Instrument?.GetTickSize(price)) ?? 1d))
					tradeDuration = SupportsMaxSlippage ? DurationType.FillorKill : OrderDuration.Duration;
				else
					tradeDuration = OrderDuration.Duration;
			}
			if (tradeDuration == DurationType.None)
				tradeDuration = IsSupportedOrderDuration(DurationType.DayOrCancel) ? DurationType.DayOrCancel : DurationType.GoodTillCancel;
			// The close position id is sent only with max slippage.
			int closePositionId = 0;
			if (SupportsMaxSlippage)
				closePositionId = ClosePositionId;
			bool isMaxSlippage = trade == AdvancedTradeType.BuyMaxSlippage || trade == AdvancedTradeType.SellMaxSlippage;
			var result = new Dalneza.Mits2.Communication.Clients.OrderParameters()
			{
				BuySell = buySell,
				Amount = Amount,
				OrderPrice = price,
				OrderType = orderType,
				OrderDuration = IsSupportedOrderDuration(tradeDuration) ? new OrderDuration(tradeDuration, OrderDuration.ExpiryDate, DurationPeriod.None) : OrderDuration,
				OrderRelation = OpenOrderRelation.None,
				ClosePositionId = closePositionId,
				// Finally, since this is an immediately executed trade, make sure that if we had a max slippage before,
				// we still keep it (this can happen when switching orderTypes to market order after making a max 
				// slippage trade).
				MaxSlippage = isMaxSlippage ? MaxSlippage : Double.NaN,
				MaxSlippageFormat = isMaxSlippage ? MaxSlippageFormat : Dalneza.Mits2.Communication.DistanceFormat.None,
				MaxSlippageValue = isMaxSlippage ? MaxSlippageValue : Double.NaN,
				BidPriceUsedForMaxSlippage = MarketBidPrice,
				AskPriceUsedForMaxSlippage = MarketAskPrice,
			};
			return result;
		}

		public override bool RequestAdvancedOrderTrade(AdvancedTradeType trade)
		{
			if (!CanAdvancedOrderTrade(trade))
				return false;

			bool joinRequest = trade == AdvancedTradeType.JoinBid || trade == AdvancedTradeType.JoinOffer;
			Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters = GetAdvancedOrderTradeOrderParameters(trade);
			Dalneza.Mits2.Communication.Clients.AllocationParameters allocationParameters = GetAllocationParameters();
			RelatedOrderInfo relatedPosition = RelatedPosition != null ? new RelatedOrderInfo(RelatedPosition.Amount, 0, 0, RelatedOrderStatus.None) : null;
			bool verified = false;
			// NeedsApproval sends the order now, Done counts as success without sending, and any
			// other result returns false.
			OrderApprovalResult approval = OnApproveOrderTrade(orderParameters, allocationParameters, relatedPosition, joinRequest, TradeMode == TradeMode.Advanced, trade);
			if (approval == OrderApprovalResult.NeedsApproval)
			{
				verified = DoRequestPlaceOrChangeOrder(orderParameters, allocationParameters, joinRequest, TradeMode == TradeMode.Advanced);
			}
			else if (approval == OrderApprovalResult.Done)
			{
				verified = true;
			}
			return verified;
		}

		protected override bool DoRequestPlaceOrChangeOrder(Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters,
			Dalneza.Mits2.Communication.Clients.AllocationParameters allocationParameters, bool joinRequest, bool tradeTicketRequest)
		{
			bool result;
			// Order id 0 places a new order, anything else changes the existing one; a successful
			// trade ticket placement blocks further advanced trades until AllowAdvancedOrderTrade
			// is set again.
			if (orderParameters.OrderId == 0)
			{
				result = _forexTrade.RequestPlaceOrder(orderParameters, allocationParameters, joinRequest, tradeTicketRequest);
				if (tradeTicketRequest)
					AllowAdvancedOrderTrade = !result;
			}
			else
			{
				result = _forexTrade.RequestChangeOrder(Account, orderParameters);
			}

			// Pending state is cleared later by OrderPlaced or a rejection handler.
			IsTradePending = result;
			OnTradeStateUpdated();

			return result;
		}

		#endregion

		#region DeleteOrder

		protected override bool DoRequestCancelOrder(string account, int orderId)
		{
			// Pending state is cleared by OrderCanceled or RequestCancelOrderRejected.
			bool result = _forexTrade.RequestCancelOrder(account, orderId, true);
			IsTradePending = result;
			OnTradeStateUpdated();
			return result;
		}

		#endregion

		#region EvaluateOptionsTrade

		public bool CanEvaluateOptionsTrade(MarketSide side)
		{
			if (IsInstrumentSetPending || !Connection.IsLoggedInStandard || TradeMode != TradeMode.Advanced || IsTradePending)
				return false;
			// A specific side needs valid prices, a positive valid amount and option info;
			// MarketSide.None only asks whether either side has a valid price.
			if (side != MarketSide.None)
				return HasValidPrice(side) && ArePricesValidForTrade && AllowDirectTradeOnTradablePrice &&
					Amount > 0 && ValidationResult.Status != ValidationStatus.Failed && IsForexOptionInfoValid;
			else
				return HasValidPrice(MarketSide.Bid) || HasValidPrice(MarketSide.Ask);
		}

		#endregion

		public static bool IsInvalidBarrier(double barrier)
		{
			// 0, negative values including -Double.Epsilon, NaN and infinities are invalid; 1.2 is
			// valid.
			return Double.IsNaN(barrier) || Double.IsInfinity(barrier) || barrier <= 0;
		}

		#endregion

        #region Netting Positions

        protected override Dalneza.Mits2.Communication.DurationType GetDefaultDurationTypeForCurrentOrderSettings()
        {
            // DMA market orders and aggressive limit orders default to FillorKill; the
            // aggressiveness check is skipped while ForceOrderPriceUpdate is set.
            if (IsDmaPrice)
            {
                if (TradeHelper.IsMarketOrder(OrderType) ||
                    (!ForceOrderPriceUpdate && PriceHelper.IsAggressiveLimitOrder(BuySell, OrderType, OrderPrice, MarketBidPrice, MarketAskPrice, (Instrument?.GetTickSize(OrderPrice)) ?? 1d)))
                {
                    return DurationType.FillorKill;
                }
            }
            return base.GetDefaultDurationTypeForCurrentOrderSettings();
        }

        #endregion

        #region Non-public functionality

        public override bool SupportsMaxSlippage
		{
			get
			{
				// Applies only with DMA or RTC prices, so options and Regular subtypes never use
				// max slippage.
				return base.SupportsMaxSlippage &&
					((IsDmaPrice || HasForexRtcPrices));
			}
			protected set { base.SupportsMaxSlippage = value; }
		}

        /// <summary>
        /// Gets the (join) bid price of the current quote.
        /// </summary>
        public override double DealerBidPrice
        {
            get { return _dealerBid; }
        }
        
        /// <summary>
        /// Gets the (join) offer price of the current quote.
        /// </summary>
        public override double DealerAskPrice
        {
            get { return _dealerAsk; }
        }

		/// <summary>
		/// Gets the value date
		/// </summary>
		public DateTime ValueDate
		{
			get { return _valueDate; }
		}

		/// <summary>
		/// Gets the cost.
		/// </summary>
		public double Cost
		{
			get { return _cost; }
		}

		public override bool IsDmaPrice
		{
			get
			{
				return _isDmaPrice;
			}
		}

		private void SetIsDmaPrice(bool isDmaPrice)
		{
			// A change notifies, refreshes order types, duration filter and durations, then resets
			// trade state.
			if (_isDmaPrice != isDmaPrice)
			{
				_isDmaPrice = isDmaPrice;
				OnPropertyChanged(PropertyNameIsDmaPrice);
				// Note: The two functions below will cause a price update which may lead to an OnOrderPriceUpdate call,
				// not triggered by an updateTradeData call - so we must make it safe even when called multiple
				// times in a row (but not static for performance reasons).
				UpdateSupportedOrderTypes();
				UpdateSupportedDurationFilter();
				UpdateSupportedDurationTypes();
				PerformActions(Actions.ResetTradeState);
			}
		}

		private void ResetIsDmaPrice()
		{
			// DMA is assumed when the default subtype for the current instrument and account is
			// Direct.
			SetIsDmaPrice(DefaultTradeSubType(Instrument, Account) == Dalneza.Mits2.Communication.Clients.TradeSubTypes.Direct);
		}

		private Dalneza.Mits2.Communication.TradeDataAttributes _tradeDataAttributes;
		private Dalneza.Mits2.Communication.TradeDataAttributes TradeDataAttributes
		{
			get { return _tradeDataAttributes; }
			// Every price event assigns this, so DMA state follows the Direct flag of each update.
			set
			{
				_tradeDataAttributes = value;
				bool isDmaPrice = (Dalneza.Mits2.Communication.TradeDataAttributes.Direct & value) != 0;
				SetIsDmaPrice(isDmaPrice);
			}
		}

		public double MaxGuaranteedStopOrderSize
		{
			get { return _maxGuaranteedStopOrderSize; }
		}

		protected bool SetMaxGuaranteedStopOrderSize(double value)
		{
			bool result = false;
			// Returns true only when the size changes. The revert test runs before
			// UpdateSupportedOrderTypes, so it sees the order type selected before the list
			// shrinks.
			if (_maxGuaranteedStopOrderSize != value)
			{
				_maxGuaranteedStopOrderSize = value;
				bool revertToBaseOrderType =
					((OrderType == OrderType.GuaranteedStop || OrderType == OrderType.LimitIfTouchedGuaranteedStop) &&
					(_maxGuaranteedStopOrderSize == 0 || Amount > _maxGuaranteedStopOrderSize));
				OnPropertyChanged("MaxGuaranteedStopOrderSize");
				// Note: This function must be safe in the event that it is called in a unexpected order - i.e.
				// we may not assume that it is called when changing orderType.
				UpdateSupportedOrderTypes();
				if (revertToBaseOrderType)
				{
					// Picks the first stop type in the list, swapping StopIfOffered to StopIfBid
					// for buys and StopIfBid to StopIfOffered for sells when supported;
					// StopIfTradeable if the list has no stop type. Amount 200000 with size 100000
					// reverts a GuaranteedStop order.
					OrderType orderType = OrderType.StopIfTradeable;
					foreach (OrderType ot in SupportedOrderTypes)
					{
						if (TradeHelper.IsStopOrder(ot))
						{
							if (BuySell == BuySellType.Buy)
							{
								if (ot == OrderType.StopIfOffered && IsSupportedOrderType(OrderType.StopIfBid))
								{
									orderType = OrderType.StopIfBid;
									break;
								}
								else
								{
									orderType = ot;
									break;
								}
							}
							else
							{
								if (ot == OrderType.StopIfBid && IsSupportedOrderType(OrderType.StopIfOffered))
								{
									orderType = OrderType.StopIfOffered;
									break;
								}
								else
								{
									orderType = ot;
									break;
								}
							}
						}
					}
					OrderType = orderType;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Gets the spot bid price.
		/// </summary>
		public double SpotBid
		{
			get { return _spotBid; }
		}

		/// <summary>
		/// Gets the spot ask price.
		/// </summary>
		public double SpotAsk
		{
			get { return _spotAsk; }
		}

		/// <summary>
		/// Gets the swap bid price.
		/// </summary>
		public double SwapBid
		{
			get { return _swapBid; }
		}

		/// <summary>
		/// Gets the swap ask price.
		/// </summary>
		public double SwapAsk
		{
			get { return _swapAsk; }
		}

		/// <summary>
		/// Gets the Spot Value Date (also called settlement date - related to SpotBid, SpotAsk).
		/// </summary>
		public DateTime SpotValueDate
		{
			get { return _spotValueDate; }
			private set
			{
				// A change marks the spot date as changed so the next forward list assignment
				// merges even if the arrays match.
				if (_spotValueDate != value)
				{
					_spotValueDate = value;
					_spotValueDateChanged = true;
					OnPropertyChanged(PropertyNameSpotValueDate);
					if (TradeMode == TradeMode.Advanced)
					{
						// Reassigning ForwardDate re-adjusts it against the new spot date before
						// the minimum date and list are recomputed.
						ForwardDate = ForwardDate;
						MinForwardDate = DefaultMinForwardDate(SpotValueDate);
						SupportedForwardDates = TradeHelper.GenerateForwardDates(ForwardDate, value);
					}
				}
			}
		}

		#region ForexOptionInfo

		public bool IsForexOptionInfoValid
		{
			get { return _forexOptionInfoValid; }
			protected set { SetForexOptionInfoValid(value); }
		}

		protected void SetForexOptionInfoValid(bool value)
		{
			// Notifies listeners only on a real change.
			if (_forexOptionInfoValid != value)
			{
				_forexOptionInfoValid = value;
				OnPropertyChanged(PropertyNameIsForexOptionInfoValid);
			}
		}

		public IForexOptionInfo ForexOptionInfo
		{
			get
			{
				return _forexOptionInfo;
			}
		}

		#endregion

		/// <summary>
		/// Creates an order trade info containing system-independent trade information.
		/// </summary>
		/// <param name="orderParameters">The order parameters.</param>
		/// <returns>An order trade info.</returns>
		protected override OrderTradeInfo GetOrderTradeInfo(Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters)
		{
			OrderTradeInfo result = base.GetOrderTradeInfo(orderParameters);
			// Zero or negative cost is passed on as NaN.
			if (Cost > 0)
				result.Cost = Cost;
			else
				result.Cost = Double.NaN;
			return result;
		}

		#region Event handlers

		private void ForexTrade_ConnectionStateChanged(object sender, Dalneza.Mits2.Communication.Clients.ConnectionStateChangedEventArgs e)
		{
			OnConnectionStateChanged(e.IsLoggedInStandard);
		}

		private void ForexTrade_MarketDepthPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexMarketDepthPriceUpdateEventArgs e)
		{
			// Updates are ignored without a trade mode, without an instrument, or while an
			// instrument set is pending.
			if (TradeMode != TradeMode.None && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					_bidInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo(e.BidInfo);
					_askInfo = new Dalneza.Mits2.Communication.Clients.MarketInfo(e.AskInfo);
					OnMarketInfoUpdated();
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		private void ForexTrade_SpotPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexSpotPriceUpdateEventArgs e)
		{
			// TradeDataAttributes is set first so IsDmaPrice is current for the price update, the
			// guaranteed-stop check and the duration refresh below.
			if (TradeMode == TradeMode.Advanced && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					TradeDataAttributes = e.TradeDataAttributes;
					_dealerBid = e.DealerBid;
					_dealerAsk = e.DealerAsk;
					if (_isMarketDepthSupported != e.MarketDepthSupported)
					{
						_isMarketDepthSupported = e.MarketDepthSupported;
						OnMarketDepthSupportUpdated();
					}
					_valueDate = e.ValueDate;
					// Going through the SpotValueDate setter can regenerate forward dates in
					// Advanced mode.
					SpotValueDate = e.ValueDate;
					_cost = e.Cost;
					MaxOrderAmount = e.MaxOrderAmount;
					OnSpotPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					DataProvider = e.DataProvider;
					DisplayExchangeId = e.DisplayExchangeId;
					SetMaxGuaranteedStopOrderSize(e.MaxGuaranteedStopOrderSize);
					// Non-DMA FillorKill durations need a refresh after each update because
					// allowed durations depend on price state.
					if (!IsDmaPrice && OrderDuration.Duration == DurationType.FillorKill)
						UpdateSupportedDurationTypes();
					PerformActions(Actions.AllPriceUpdateActions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		/// <summary>
		/// NaN until feed data arrives; an invalid feed value becomes 0.
		/// </summary>
		private double _bidMarketLiquidity = Double.NaN;
		private double _askMarketLiquidity = Double.NaN;
		private double _bidLargestQuantity = Double.NaN;
		private double _askLargestQuantity = Double.NaN;

		private void ForexTrade_SpotOtcOptionPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexOptionPriceUpdateEventArgs e)
		{
			if (TradeMode == TradeMode.Advanced && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					TradeDataAttributes = e.TradeDataAttributes;
					_dealerBid = e.DealerBid;
					_dealerAsk = e.DealerAsk;
					_isMarketDepthSupported = false;
					DataProvider = e.DataProvider;
					DisplayExchangeId = e.DisplayExchangeId;
					_valueDate = e.ValueDate;
					SpotValueDate = e.SpotDate;
					_spotBid = e.FxSpotBid;
					_spotAsk = e.FxSpotAsk;
					_swapBid = e.FxSwapBid;
					_swapAsk = e.FxSwapAsk;
					OnSpotPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					_forexOptionInfo.SetSpotBidAsk(_spotBid, _spotAsk);
					_forexOptionInfo.SetSwapBidAsk(_swapBid, _swapAsk);
					// With 4 decimals and MidSpot 1.1000 the distance is 0.02, giving suggested
					// barriers 1.1200 and 1.0800 rounded to terminal tick size; MidSpot must
					// exceed the distance so the lower barrier stays positive.
					double rateExoticCalculationDeltaPips = Math.Pow(10, -Instrument.Decimals) * ExoticOptionSuggestDeltaPips;
					Actions actions = Actions.AllPriceUpdateActions;
					if (_forceBarrierSwitch)
					{
						// After a set without spot, the rounded, auto-located barriers are
						// compared with the stored ones; a difference schedules SetInstrument. The
						// flag is cleared for every option type.
						if (Instrument.Type == InstrumentTypes.FxOptionOneTouch ||
							Instrument.Type == InstrumentTypes.FxOptionNoTouch ||
							Instrument.Type == InstrumentTypes.FxOptionDoubleNoTouch ||
							Instrument.Type == InstrumentTypes.FxOptionDoubleOneTouch)
						{
							Dalneza.Mits2.Communication.Clients.ContractParameters newParameters = GetContractParameters(false, true);
							if (newParameters.UpperBarrier != UpperBarrier || newParameters.LowerBarrier != LowerBarrier)
								actions |= Actions.SetInstrument;
						}
						_forceBarrierSwitch = false;
					}
					// As we cannot query values less than a tick size (due to rounding) this needs to be bigger
					if (PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.UpperBarrier) && IsUpperBarrierActive &&
						(_forexOptionInfo.MidSpot > 0) && _forexOptionInfo.MidSpot > Math.Abs(rateExoticCalculationDeltaPips))
					{
						// Assigning through the public property runs netting updates and property
						// actions inside the deferred block.
						UpperBarrier = Rounding.RoundPriceToTickSize(_forexOptionInfo.MidSpot + rateExoticCalculationDeltaPips, Instrument.GetTickSize(0, TickSizeType.Terminal));
						actions |= Actions.SetInstrument;
					}
					if (PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.LowerBarrier) && IsLowerBarrierActive &&
						(_forexOptionInfo.MidSpot > 0) && _forexOptionInfo.MidSpot > Math.Abs(rateExoticCalculationDeltaPips))
					{
						LowerBarrier = Rounding.RoundPriceToTickSize(_forexOptionInfo.MidSpot - rateExoticCalculationDeltaPips, Instrument.GetTickSize(0, TickSizeType.Terminal));
						actions |= Actions.SetInstrument;
					}
					if (PriceHelper.IsNaNOrAutoSuggestPriceValue(_contractParameters.Strike) && (_forexOptionInfo.MidSpot > 0) &&
						Instrument.Type != InstrumentTypes.FxOptionDoubleOneTouch && Instrument.Type != InstrumentTypes.FxOptionDoubleNoTouch)
					{
						// The strike suggestion uses mid spot rounded to the strike tick size and
						// is skipped for double-touch types.
						this.Strike = Rounding.RoundPriceToTickSize(_forexOptionInfo.MidSpot, Instrument.GetTickSize(0, TickSizeType.Strike));
						actions |= Actions.SetInstrument;
					}

					_cost = e.Cost;
					// Server expiry is applied after suggestions, keeping the contract id.
					SetExpiryDateInternal(e.ExpiryDate);
					if (!IsDmaPrice && OrderDuration.Duration == DurationType.FillorKill)
						UpdateSupportedDurationTypes();
					PerformActions(actions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		private void ForexTrade_OptionInfoUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexOptionInfoUpdateEventArgs e)
		{
			// Runs with no mode or instrument check and marks option info valid.
			try
			{
				DeferChanges(true);
				_forexOptionInfo.SetDelta(e.Delta);
				_forexOptionInfo.SetRawGamma(e.Gamma);
				_forexOptionInfo.SetTheta(e.Theta);
				_forexOptionInfo.SetRawVega(e.Vega);
				_forexOptionInfo.SetMidVol(e.MidVolatility);
				SetForexOptionInfoValid(true);
				OnTradeDataUpdated();
			}
			finally
			{
				DeferChanges(false);
			}
		}

		private void ForexTrade_ForwardPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexForwardPriceUpdateEventArgs e)
		{
			if (TradeMode == TradeMode.Advanced && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					TradeDataAttributes = e.TradeDataAttributes;
					_dealerBid = e.DealerBid;
					_dealerAsk = e.DealerAsk;
					_isMarketDepthSupported = false;
					DataProvider = e.DataProvider;
					DisplayExchangeId = e.DisplayExchangeId;
					_valueDate = e.ValueDate;
					// The forward date is set before SpotValueDate so the list regeneration uses
					// the event's spot date.
					SetForwardDateInternal(e.ValueDate, e.SpotDate);
					SpotValueDate = e.SpotDate;
					_cost = e.Cost;
					MaxOrderAmount = e.MaxOrderAmount;
					_spotBid = e.SpotBid;
					_spotAsk = e.SpotAsk;
					_swapBid = e.SwapBid;
					_swapAsk = e.SwapAsk;
					OnSpotPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					// The minimum is only raised, to the spot date plus one day without
					// working-day adjustment: spot 10th gives 11th.
					DateTime minForwardDate = e.SpotDate.AddDays(1);
					if (_minForwardDate < minForwardDate)
					{
						_minForwardDate = minForwardDate;
						OnPropertyChanged(PropertyNameMinForwardDate);
					}
					if (!IsDmaPrice && OrderDuration.Duration == DurationType.FillorKill)
						UpdateSupportedDurationTypes();
					PerformActions(Actions.AllPriceUpdateActions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		/// <summary>
		/// Set by the SpotValueDate setter and cleared by SetSupportedForwardDate or
		/// ResetBaseInstrumentTradeData.
		/// </summary>
		private bool _spotValueDateChanged = false;
		private void ForexTrade_OrderSpotPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexOrderSpotPriceUpdateEventArgs e)
		{
			// Orders-mode counterpart of the spot handler that also suggests order, trailing-stop
			// and stop-limit prices.
			if (TradeMode == TradeMode.Orders && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					TradeDataAttributes = e.TradeDataAttributes;
					DataProvider = e.DataProvider;
					DisplayExchangeId = e.DisplayExchangeId;
					_dealerBid = e.DealerBid;
					_dealerAsk = e.DealerAsk;
					if (_isMarketDepthSupported != e.MarketDepthSupported)
					{
						_isMarketDepthSupported = e.MarketDepthSupported;
						OnMarketDepthSupportUpdated();
					}
					_valueDate = e.ValueDate;
					_cost = e.Cost;
					MaxInMarket = e.MaxInMarket;
					MaxFromMarket = e.MaxFromMarket;
					MaxOrderAmount = e.MaxOrderAmount;
					OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					// Captured before suggestions fill the order price, so level 2 is still
					// refreshed in the same update.
					bool changePrice = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate;
					// && binds tighter than ||, so the last clause means a trailing-stop order
					// whose mode is not FlatPrice.
					if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate ||
						PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance) || TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.FlatPrice)
					{
						if (!TradeHelper.IsTrailingStopOrder(OrderType))
						{
							// Order prices are suggested only with valid trade data; trailing
							// stops update price and distance together instead.
							if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate) && IsTradeDataValid)
								SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, _dealerBid, _dealerAsk));
						}
						else
						{
							UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
						}
					}
					if (TradeHelper.IsTrailingStopOrder(OrderType) && PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
						TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
					if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, OrderType))
					{
						if (changePrice || PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
							PriceLevel2 = SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
					}
					// The guaranteed-stop size can change the order type, so it runs after
					// suggestions.
					SetMaxGuaranteedStopOrderSize(e.MaxGuaranteedStopOrderSize);
					if (!IsDmaPrice && OrderDuration.Duration == DurationType.FillorKill)
						UpdateSupportedDurationTypes();
					PerformActions(Actions.AllPriceUpdateActions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		private void ForexTrade_OrderForwardPriceUpdate(object sender, Dalneza.Mits2.Communication.Clients.Trade.ForexOrderForwardPriceUpdateEventArgs e)
		{
			// Same as the order spot handler, but also sets the forward date and spot data; it
			// does not touch the guaranteed-stop size.
			if (TradeMode == TradeMode.Orders && Instrument != null && !IsInstrumentSetPending)
			{
				try
				{
					DeferChanges(true);
					TradeDataAttributes = e.TradeDataAttributes;
					DataProvider = e.DataProvider;
					DisplayExchangeId = e.DisplayExchangeId;
					_dealerBid = e.DealerBid;
					_dealerAsk = e.DealerAsk;
					_isMarketDepthSupported = false;
					_valueDate = e.ValueDate;
					SetForwardDateInternal(e.ValueDate, e.SpotDate);
					SpotValueDate = e.SpotDate;
					_cost = e.Cost;
					MaxInMarket = e.MaxInMarket;
					MaxFromMarket = e.MaxFromMarket;
					MaxOrderAmount = e.MaxOrderAmount;
					_spotBid = e.SpotBid;
					_spotAsk = e.SpotAsk;
					_swapBid = e.SwapBid;
					_swapAsk = e.SwapAsk;
					OnOrderPriceUpdate(e.PriceTypeBid, e.PriceTypeAsk, _dealerBid, _dealerAsk);
					bool changePrice = PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate;
					if (PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate ||
						PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceDistance) || TradeHelper.IsTrailingStopOrder(OrderType) && TrailingStopMode != TrailingStopMode.FlatPrice)
					{
						if (!TradeHelper.IsTrailingStopOrder(OrderType))
						{
							if ((PriceHelper.IsNaNOrAutoSuggestPriceValue(OrderPrice) || ForceOrderPriceUpdate) && IsTradeDataValid)
								SetOrderPriceInternal(SuggestPrice(BuySell, OrderType, _dealerBid, _dealerAsk));
						}
						else
						{
							UpdateOrderPriceAndTrailingStopPriceDistance(ForceOrderPriceUpdate);
						}
					}
					if (TradeHelper.IsTrailingStopOrder(OrderType) && PriceHelper.IsNaNOrAutoSuggestPriceValue(TrailingStopPriceChangeThreshold))
						TrailingStopPriceChangeThreshold = SuggestTrailingStopPriceChangeThreshold();
					if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, OrderType))
					{
						if (changePrice || PriceHelper.IsNaNOrAutoSuggestPriceValue(PriceLevel2))
							PriceLevel2 = SuggestStopLimitOrderPrice(BuySell, OrderPrice, Instrument);
					}
					if (!IsDmaPrice && OrderDuration.Duration == DurationType.FillorKill)
						UpdateSupportedDurationTypes();
					PerformActions(Actions.AllPriceUpdateActions);
				}
				finally
				{
					DeferChanges(false);
				}
			}
		}

		private void ForexTrade_TradeFeedUpdate(object sender, Dalneza.Mits2.Communication.Clients.TradeFeedUpdateEventArgs e)
		{
			// Runs with no mode check; any present field schedules validation, otherwise
			// Actions.None is performed.
			Actions actions = Actions.None;

			Dalneza.Mits2.Communication.Clients.FeedData feedData;
			if (e.GetFieldData(Dalneza.Mits2.Communication.TradeFeedField.TradableQuantityBid, out feedData))
			{
				_bidMarketLiquidity = feedData.IsValid ? feedData.Value : 0;
				actions = Actions.Validate;
			}
			if (e.GetFieldData(Dalneza.Mits2.Communication.TradeFeedField.TradableQuantityAsk, out feedData))
			{
				_askMarketLiquidity = feedData.IsValid ? feedData.Value : 0;
				actions = Actions.Validate;
			}
			if (e.GetFieldData(Dalneza.Mits2.Communication.TradeFeedField.TradableQuantityLargestBid, out feedData))
			{
				_bidLargestQuantity = feedData.IsValid ? feedData.Value : 0;
				actions = Actions.Validate;
			}
			if (e.GetFieldData(Dalneza.Mits2.Communication.TradeFeedField.TradableQuantityLargestAsk, out feedData))
			{
				_askLargestQuantity = feedData.IsValid ? feedData.Value : 0;
				actions = Actions.Validate;
			}

			PerformActions(actions);
		}

		private void ForexTrade_InvalidInstrument(object sender, Dalneza.Mits2.Communication.Clients.RejectedEventArgs e)
		{
			// Reset state before update - data reset is necessary because we use the same data variables
			// for prices and tradability state.
			ResetTradeData();
			ResetBaseInstrumentTradeData();
			ResetState();
			OnTradeDataUpdated();
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		private void ForexTrade_QuoteRequestRejected(object sender, Dalneza.Mits2.Communication.Clients.QuoteRequestRejectedEventArgs e)
		{
			// Clears quote flags and shows a warning; unlike cancel and timeout, price types are
			// not restored here.
			IsQuoteRequested = IsQuotePending = false;
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Warning, e.Reason);
		}

		private void ForexTrade_QuoteCanceled(object sender, Dalneza.Mits2.Communication.Clients.RejectedEventArgs e)
		{
			// Clears quote flags and restores the captured price types.
			IsQuoteRequested = IsQuotePending = false;
			ResetQuotePriceType();
			OnTradeDataUpdated();
			OnTradeStateUpdated();
		}

		private void ForexTrade_QuoteTimeout(object sender, EventArgs e)
		{
			// Same handling as a canceled quote.
			IsQuoteRequested = IsQuotePending = false;
			ResetQuotePriceType();
			OnTradeDataUpdated();
			OnTradeStateUpdated();
		}

		private void ForexTrade_RequestExecuteTradeRejected(object sender, Dalneza.Mits2.Communication.Clients.RequestExecuteTradeRejectedEventArgs e)
		{
			ResetState();
			OnTradeStateUpdated();
			// Clears state before re-setting the instrument, then reports the error.
			DoSetInstrument(); // Restore quotes (valuePromise valid again once next quote has been received).
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		private void ForexTrade_OrderCanceled(object sender, Dalneza.Mits2.Communication.Clients.OrderCanceledEventArgs e)
		{
			// Clears pending state after a cancel request succeeds.
			IsTradePending = false;
			OnTradeStateUpdated();
		}

		private void ForexTrade_TradeExecuted(object sender, Dalneza.Mits2.Communication.Clients.TradeExecutedEventArgs e)
		{
			ResetState();
			OnTradeStateUpdated();
			// Compares against the ticket amount before OnTradeExecuted and ResetAfterTrade run.
			if (e.Amount < Amount)
				OnUserMessage(String.Format(ClientStation.Strings.MessagePartialFill2, Formatting.FormatAmount(e.Amount), Formatting.FormatAmount(Amount)), MessageType.Info);
			OnTradeExecuted(e);
			ResetAfterTrade();
		}

		private void ForexTrade_OrderPlaced(object sender, Dalneza.Mits2.Communication.Clients.OrderPlacedEventArgs e)
		{
			// Clears pending state before reporting the placed order and resetting.
			IsTradePending = false;
			OnTradeStateUpdated();
			OnOrderPlacedOrChange(e);
			ResetAfterTrade();
		}

		private void ForexTrade_RequestCancelOrderRejected(object sender, Dalneza.Mits2.Communication.Clients.RequestCancelOrderRejectedEventArgs e)
		{
			// Clears pending state and reports the reason as an error.
			IsTradePending = false;
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		private void ForexTrade_RequestPlaceOrderRejected(object sender, Dalneza.Mits2.Communication.Clients.RequestPlaceOrderRejectedEventArgs e)
		{
			IsTradePending = false;
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		private void ForexTrade_RequestChangeOrderRejected(object sender, Dalneza.Mits2.Communication.Clients.RequestChangeOrderRejectedEventArgs e)
		{
			IsTradePending = false;
			OnTradeStateUpdated();
			OnRejectMessage(MessageType.Error, e.Reason);
		}

		#endregion

		#region Validation
		protected override TradeValidator CreateValidator()
		{
			// Validator built from the same instrument filter as SupportedInstrumentTypes.
			return TradeValidator.Create(SupportedInstrumentTypesFilter);
		}

		public override TradeValidationMarketData GetMarketData()
		{
			// Market data for validation: market and dealer prices, price attributes and spot
			// prices.
			var result = new ForexTradeValidationMarketData
			{
				BidPrice = MarketBidPrice,
				AskPrice = MarketAskPrice,
				BidPriceType = DealerBidPriceType,
				AskPriceType = DealerAskPriceType,
				PriceAttributes = PriceAttributes,
				SpotBid = SpotBid,
				SpotAsk = SpotAsk,
			};
			return result;
		}

		protected override TradeValidationData GetTradeValidationData()
		{
			double availableLiquidity;
			// DMA liquidity is the smaller side: bid 3M and ask 1M give 1M; otherwise NaN.
			if (IsDmaPrice)
				availableLiquidity = Math.Min(_bidMarketLiquidity, _askMarketLiquidity);
			else
				availableLiquidity = Double.NaN;
			var result = new ForexTradeValidationData
			{
				TradeValidationOptions = SupportsMaxSlippage ? ((EnableMaxSlippage || ((Instrument)Instrument).Type == InstrumentTypes.FxForward ? TradeValidationOptions.MaxSlippage : TradeValidationOptions.GradeAndSlippage) | (HasForexRtcPrices ? TradeValidationOptions.IndicativeIntraDayLevels : 0)) : 0,
				InstrumentTypeCallback = IsSupportedInstrumentType,
				IsTradingEnabled = IsTradingEnabled,
				MaxAmount = MaxAmount,
				MaxOrderAmount = MaxOrderAmount,
				PriceToContractFactor = PriceToContractFactorInternal,
				TickSize = DefaultTickSize,
				MinForwardDate = MinForwardDate,
				AllocationKey = AllocationKey,
				PositionBuildUp = PositionBuildUp,
				NetPosition = NetPosition,
				Account = AccountObject,
				Instrument = Instrument,
				Contract = GetContractParameters(false, false),
				IsTradeDataValid = GetTradeDataValid(MarketSide.Bid) || GetTradeDataValid(MarketSide.Ask),
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				AvailableLiquidity = availableLiquidity,
				MarketOrderDurationType = DurationType.FillorKill,
				LargeOrderAmountError = (TradeDataAttributes & Dalneza.Mits2.Communication.TradeDataAttributes.LargeOrderAmountError) != 0,
				ClientProductAreaList = Connection?.ClientProductAreaList,
			};
			// Option contract size is validated only for a selected contract.
			if (_contractParameters.ContractId > 0)
				result.OptionContractSize = OptionContractSize;
			return result;
		}

		public override OrderValidationData GetOrderValidationData()
		{
			// The side comes from side, order type and instrument type; DMA FillorKill uses
			// tradable liquidity, other durations the largest quantity.
			MarketSide marketSide = PriceHelper.GetMarketSide(BuySell, OrderType, Instrument?.Type ?? Dalneza.Mits2.Communication.InstrumentTypes.None);
			double availableLiquidity;
			if (IsDmaPrice)
			{
				if (OrderDuration.Duration == DurationType.FillorKill)
					availableLiquidity = marketSide == MarketSide.Bid ? _bidMarketLiquidity : _askMarketLiquidity;
				else
					availableLiquidity = marketSide == MarketSide.Bid ? _bidLargestQuantity : _askLargestQuantity;
			}
			else
				availableLiquidity = Double.NaN;

			var result = new ForexOrderValidationData
			{
				InstrumentTypeCallback = IsSupportedInstrumentType,
				IsTradingEnabled = IsTradingEnabled,
				MaxAmount = MaxAmount,
				MaxOrderAmount = MaxOrderAmount,
				PriceToContractFactor = PriceToContractFactorInternal,
				TickSize = DefaultTickSize,
				MaxInMarket = MaxInMarket,
				MaxFromMarket = MaxFromMarket,
				SupportedOrderTypes = SupportedOrderTypes,
				SupportedOrderDurations = SupportedOrderDurations,
				NetPosition = NetPosition,
				MaxGuaranteedStopOrderSize = this.MaxGuaranteedStopOrderSize,
				AllocationKey = AllocationKey,
				PositionBuildUp = PositionBuildUp,
				Account = AccountObject,
				Instrument = Instrument,
				Contract = GetContractParameters(false, false),
				EntryOrderInfo = RelatedOrderInfo.None,
				IsTradeDataValid = IsTradeDataValid,
				LastTradeRejectReasonErrorText = LastTradeRejectReasonErrorText,
				LastTradeRejectReasonError = LastTradeRejectReasonError,
				AllocatedAccounts = AllocatedAccounts,
				AvailableLiquidity = availableLiquidity,
				LargeOrderAmountError = (TradeDataAttributes & Dalneza.Mits2.Communication.TradeDataAttributes.LargeOrderAmountError) != 0,
				ClientProductAreaList = Connection?.ClientProductAreaList,
			};

			return result;
		}

		protected override void DoValidate(ValidationResult result)
		{
			base.DoValidate(result);
			// Large IOC flag fails the amount in Advanced mode with DMA or RTC prices.
			if (IsTradeDataValid && TradeMode == TradeMode.Advanced && (TradeDataAttributes & Dalneza.Mits2.Communication.TradeDataAttributes.LargeIocOrderAmountError) != 0)
			{
				if (IsDmaPrice || HasForexRtcPrices)
					result.AddEntry(ValidationStatus.Failed, PropertyNameAmount, Strings.ValidationWarningLargeIocOrder);
			}
		}

		public override void ValidateOrder(Dalneza.Mits2.Communication.Clients.OrderParameters orderParameters, TradeValidationMarketData marketData,
			OrderValidationData orderValidationData, ValidationResult result)
		{
			base.ValidateOrder(orderParameters, marketData, orderValidationData, result);
			// FillorKill orders fail on the large IOC flag only when validated against current
			// trade data.
			if (IsTradeDataValid && orderValidationData.Options.HasFlag(OrderValidationOptions.CurrentTradeData) &&
				(TradeDataAttributes & Dalneza.Mits2.Communication.TradeDataAttributes.LargeIocOrderAmountError) != 0 &&
				orderParameters.OrderDuration.Duration == DurationType.FillorKill)
			{
				result.AddEntry(ValidationStatus.Failed, PropertyNameAmount, Strings.ValidationWarningLargeIocOrder);
			}
		}
		#endregion

		#endregion
	}
}
