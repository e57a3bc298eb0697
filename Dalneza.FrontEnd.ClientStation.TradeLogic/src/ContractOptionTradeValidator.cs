/*
 * Validates contract option trades, orders and exercises, adding errors and warnings to a shared
 * ValidationResult. ValidateOrder first flags market orders that are not day orders. Unless the
 * options mark the order as representing a position, it then runs the base, instrument, expiry and
 * netting-data checks. Only when netting data is present does it hand the order to a validator
 * chosen by the Buy/Sell and Open/Close pair. ValidateExercise runs account, instrument, state and
 * amount checks and stops if netting data is missing; otherwise it warns on out-of-the-money
 * exercise and compares the amount with the long position.
 */
using System;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Validation.ContractOptions;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public class ContractOptionTradeValidator : TradeValidator
	{
		/// <summary>
		/// Runs base trade validation first, then adds option checks only when the data is a
		/// ContractOptionValidationData; other data types get just the base entries.
		/// </summary>
		public override void ValidateTrade(TradeParameters tradeParameters, TradeValidationMarketData marketData, TradeValidationData validationData, ref ValidationResult result)
		{
			base.ValidateTrade(tradeParameters, marketData, validationData, ref result);
			ContractOptionValidationData contractOptionValidationData = validationData as ContractOptionValidationData;
			if (contractOptionValidationData != null)
			{
				// A reject reason is reported only against a non-null, valid instrument; a null or
				// invalid instrument adds no entry here.
				if (contractOptionValidationData.Instrument != null && contractOptionValidationData.Instrument.IsValid && !string.IsNullOrEmpty(contractOptionValidationData.InstrumentRejectReason))
				{
					result.AddEntry(ValidationStatus.Error, "Instrument", contractOptionValidationData.InstrumentRejectReason);
				}
				// Without net position or net orders the position rules cannot be evaluated, so a
				// general error with no field name is added.
				if (contractOptionValidationData.NetPosition == null || contractOptionValidationData.NetOrders == null)
				{
					result.AddEntry(ValidationStatus.Error, null, Strings.ValidationErrorCantValidate);
				}
			}
		}

		public override void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ref ValidationResult result)
		{
			// This check runs before, and independently of, the rest, and attaches the same error
			// to both the OrderType and OrderDuration fields.
			if (TradeHelper.IsMarketOrder(orderParameters.OrderType) && orderParameters.OrderDuration.Duration != DurationType.Day)
			{
				result.AddEntryFormat(ValidationStatus.Error, "OrderType", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
				result.AddEntryFormat(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
			}
			// Direct cast: unlike ValidateTrade, any other data type throws InvalidCastException
			// here.
			ContractOptionValidationData contractOptionValidationData = (ContractOptionValidationData) validationData;
			// Orders flagged as representing a position skip every further check, including base
			// order validation; the potential-position check runs only when ValidateOrderBasics
			// returns true.
			if (!OrderRepresentsPosition(orderParameters, contractOptionValidationData) && ValidateOrderBasics(orderParameters, marketData, contractOptionValidationData, ref result))
			{
				ValidateOrderAgainstPotentialNetPosition(orderParameters, contractOptionValidationData, true, result);
			}
		}

		/// <summary>
		/// ValidateOrder always passes includeNetOrders as true; the flag is handed unchanged to
		/// the validator's Init.
		/// </summary>
		public void ValidateOrderAgainstPotentialNetPosition(OrderParameters orderParameters, ContractOptionValidationData contractOptionValidationData, bool includeNetOrders, ValidationResult result)
		{
			ICoPotentialPositionValidator coPotentialPositionValidator = CreatePotentialPositionValidator(orderParameters);
			if (coPotentialPositionValidator != null)
			{
				// Init must come before Validate; a new validator is created on each call, so no
				// state carries over between orders.
				coPotentialPositionValidator.Init(orderParameters, contractOptionValidationData, includeNetOrders);
				coPotentialPositionValidator.Validate(result);
			}
			else
			{
				result.AddEntry(ValidationStatus.Error, null, Strings.ValidationErrorInvalidBuySellOpenCloseCombination);
			}
		}

		/// <summary>
		/// Returns false only when netting data is missing; instrument and expiry findings are
		/// added but do not stop the potential-position check.
		/// </summary>
		private bool ValidateOrderBasics(OrderParameters orderParameters, TradeValidationMarketData marketData, ContractOptionValidationData contractOptionValidationData, ref ValidationResult result)
		{
			base.ValidateOrder(orderParameters, marketData, contractOptionValidationData, ref result);
			InstrumentData instrument = contractOptionValidationData.Instrument;
			if (instrument != null && instrument.IsValid && !string.IsNullOrEmpty(contractOptionValidationData.InstrumentRejectReason))
			{
				result.AddEntry(ValidationStatus.Error, "Instrument", contractOptionValidationData.InstrumentRejectReason);
			}
			// Only the date parts are compared, so a GoodTillDate order expiring later on the last
			// trading day passes; one a day later gets a warning, not an error.
			if (instrument != null && instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.GoodTillDate && orderParameters.OrderDuration.ExpiryDate.Date > instrument.LastTradingDate.Date)
			{
				result.AddEntry(ValidationStatus.Warning, "OrderDuration", Strings.ValidationErrorOrderExpiryIsAfterInstrumentExpiry);
			}
			if (contractOptionValidationData.NetPosition == null || contractOptionValidationData.NetOrders == null)
			{
				result.AddEntry(ValidationStatus.Error, null, Strings.ValidationErrorCantValidate);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps each of the four Buy/Sell and Open/Close pairs to its validator; any other value,
		/// such as BuySellType.None, returns null.
		/// </summary>
		private static ICoPotentialPositionValidator CreatePotentialPositionValidator(OrderParameters orderParameters)
		{
			if (orderParameters.BuySell == BuySellType.Buy && orderParameters.OpenClose == OpenCloseType.Open)
			{
				return new CoBuyToOpenValidator();
			}
			if (orderParameters.BuySell == BuySellType.Sell && orderParameters.OpenClose == OpenCloseType.Close)
			{
				return new CoSellToCloseValidator();
			}
			if (orderParameters.BuySell == BuySellType.Sell && orderParameters.OpenClose == OpenCloseType.Open)
			{
				return new CoSellToOpenValidator();
			}
			if (orderParameters.BuySell == BuySellType.Buy && orderParameters.OpenClose == OpenCloseType.Close)
			{
				return new CoBuyToCloseValidator();
			}
			return null;
		}

		private static bool OrderRepresentsPosition(OrderParameters orderParameters, ContractOptionValidationData validationData)
		{
			// All bits of the OrderRepresentsPosition flag must be set in Options for this to
			// return true.
			return (validationData.Options & OrderValidationOptions.OrderRepresentsPosition) == OrderValidationOptions.OrderRepresentsPosition;
		}

		public void ValidateExercise(ContractOptionValidationData validationData, ExerciseParameters exerciseParameters, TradeValidationMarketData marketData, ExerciseValidationMarketData exerciseMarketData, ref ValidationResult result)
		{
			ValidateAccount(validationData.Account, validationData.Instrument, validationData.AllocatedAccounts, result);
			ValidateInstrument(validationData, result);
			ValidateBasicState(marketData, validationData, result, exerciseParameters.MarketSide);
			ValidateAmount(exerciseParameters.Amount, double.MaxValue, 1.0, double.NaN, double.NaN, AmountInputFormat.Regular, 0.0, 0.0, -1.0, null, false, validationData.Instrument, BuySellType.None, false, validationData.Account, result);
			// The checks above still run when netting data is missing; only the money-ness and
			// amount checks are skipped, since they read NetPosition and NetOrders.
			if (validationData.NetPosition == null || validationData.NetOrders == null)
			{
				result.AddEntry(ValidationStatus.Error, null, Strings.ValidationErrorCantValidate);
				return;
			}
			// Out-of-the-money exercise is only a warning, so the amount checks still follow.
			if (ExerciseIsOutTheMoney(validationData.Instrument, exerciseMarketData))
			{
				result.AddEntry(ValidationStatus.Warning, "ProfitLoss", Strings.ValidationErrorOptionOutTheMoneyExercise);
			}
			ValidateExerciseAmount(validationData, result, exerciseParameters);
		}

		/// <summary>
		/// Reports at most one error, and exceeding the long position takes precedence. Example:
		/// with Long 10 and SellToClose 4, amount 12 gives the first error, amount 7 exceeds 10 - 4
		/// = 6 and gives the second, and amount 6 passes.
		/// </summary>
		private static void ValidateExerciseAmount(ContractOptionValidationData validationData, ValidationResult result, ExerciseParameters exerciseParameters)
		{
			if (exerciseParameters.Amount > validationData.NetPosition.Long)
			{
				// PartialExercise chooses only the message wording; the limits are the same either
				// way.
				string format = exerciseParameters.PartialExercise ? Strings.ValidationErrorPositionAmountExceedsNetPositionExercise : Strings.ValidationErrorOrderAmountTooHighExercise;
				result.AddEntry(ValidationStatus.Error, "Amount", format);
				return;
			}
			if (exerciseParameters.Amount > validationData.NetPosition.Long - validationData.NetOrders.SellToClose)
			{
				string format2 = exerciseParameters.PartialExercise ? Strings.ValidationErrorOpenOrdersPreventPositionExercise : Strings.ValidationErrorOpenOrdersPreventNetExercise;
				result.AddEntry(ValidationStatus.Error, "Amount", format2);
			}
		}

		private static bool ExerciseIsOutTheMoney(InstrumentData instrument, ExerciseValidationMarketData exerciseMarketData)
		{
			// Anything not a put is treated as a call: out of the money when the strike is above
			// the underlying's last value.
			if (instrument.ContractOptionTradeType != PutCallType.Put)
			{
				return instrument.ContractOptionStrike > exerciseMarketData.UnderlyingLastValue;
			}
			// A put is out of the money when the strike is below the underlying; a strike equal to
			// the underlying is not out of the money for either type.
			return instrument.ContractOptionStrike < exerciseMarketData.UnderlyingLastValue;
		}

		/// <summary>
		/// Returns false and fills message whenever PriceHelper reports either market relation;
		/// otherwise message stays empty and true is returned.
		/// </summary>
		protected override bool CheckOrderPriceAgainstMarket(double p, BuySellType buySellType, OrderType orderType, double marketBidPrice, double marketAskPrice, PriceFactors maxInMarket, PriceFactors maxFromMarket, InstrumentData instrument, PriceType bidPriceType, PriceType askPriceType, out string message)
		{
			string text = null;
			bool result = true;
			message = "";
			PriceMarketLevel orderPriceMarketRelation;
			// The out value tells whether the upper (Max) or lower limit was crossed and picks the
			// wording; instrument is cast to Instrument to get its Type.
			PriceMarketRelation orderPriceMarketRelation2 = PriceHelper.GetOrderPriceMarketRelation(p, buySellType, orderType, ((Instrument)instrument).Type, marketBidPrice, marketAskPrice, maxInMarket, maxFromMarket, PriceHelper.GetOrderDefaultTickSize(instrument), out orderPriceMarketRelation);
			if (orderPriceMarketRelation2 == PriceMarketRelation.MarketEventBeforeOrder)
			{
				// Stop orders the market has already passed get a message naming the side of the
				// reference price they belong on; other order types get the too-far wording.
				if (TradeHelper.IsStopOrder(orderType))
				{
					text = ((orderPriceMarketRelation == PriceMarketLevel.Max) ? Strings.ValidationWarningOrderPriceMustBeBelowReferencePrice1 : Strings.ValidationWarningOrderPriceMustBeAboveReferencePrice1);
					result = false;
				}
				else
				{
					text = ((orderPriceMarketRelation == PriceMarketLevel.Max) ? Strings.ValidationWarningOrderPriceTooFarAboveReferencePrice1 : Strings.ValidationWarningOrderPriceTooFarBelowReferencePrice1);
					result = false;
				}
			}
			else if (orderPriceMarketRelation2 == PriceMarketRelation.OrderBeforeMarketEvent)
			{
				text = ((orderPriceMarketRelation == PriceMarketLevel.Max) ? Strings.ValidationWarningOrderPriceTooFarAboveReferencePrice1 : Strings.ValidationWarningOrderPriceTooFarBelowReferencePrice1);
				result = false;
			}
			if (text != null)
			{
				// The formatted reference trade price fills the single placeholder in the chosen
				// message.
				double tradePrice = PriceHelper.GetTradePrice(buySellType, orderType, ((Instrument)instrument).Type, marketBidPrice, marketAskPrice);
				string text2 = Formatting.FormatOrderPrice(tradePrice, instrument);
				message = string.Format(text, text2);
			}
			return result;
		}
	}
}
