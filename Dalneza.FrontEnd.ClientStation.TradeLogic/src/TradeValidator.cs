/*
 * Checks trade and order tickets before they are sent. Problems are collected as errors, warnings,
 * information and pre-trade disclaimers in one ValidationResult; the checks do not stop at the
 * first problem. Create picks a validator by instrument-type flags and attaches the disclaimer
 * rules that currently apply. ValidateTrade, ValidateOrder and ValidateAllocationSelection then
 * run a fixed sequence of checks: account, allocation key, instrument, amount, value, order
 * parameters, market price, basic state and disclaimers. Later checks read result.Status, so an
 * error added early suppresses some informational messages. Most checks return true only when the
 * number of result entries grew while they ran.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Boolean = System.Boolean;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Base validator with general rules for every instrument type; its virtual members are the
	/// points a derived validator can replace.
	/// </summary>
	public class TradeValidator
	{
		/// <summary>
		/// Currency code that gates the minimum-commission value checks in ValidateTradeValue and
		/// ValidateOrderValue.
		/// </summary>
		private const string CurrencyUsd = "USD";

		/// <summary>
		/// The flags are tested in a fixed order and the first match wins, so a mask holding both
		/// Forex and Stock yields a ForexTradeValidator. Future and CryptoFuture both get a
		/// FuturesTradeValidator. CFD, Option and OptionRoot share CfdTradeValidator. A mask that
		/// matches none of the branches gets this base class.
		/// </summary>
		public static TradeValidator Create(InstrumentTypes instrumentType)
		{
			TradeValidator tradeValidator;
			if ((instrumentType & InstrumentTypes.Forex) != 0)
			{
				tradeValidator = new ForexTradeValidator();
			}
			else if ((instrumentType & InstrumentTypes.Future) != 0)
			{
				tradeValidator = new FuturesTradeValidator();
			}
			else if ((instrumentType & InstrumentTypes.CryptoFuture) != 0)
			{
				tradeValidator = new FuturesTradeValidator();
			}
			else if ((instrumentType & (InstrumentTypes.CFD | InstrumentTypes.Option | InstrumentTypes.OptionRoot))
				!= 0)
			{
				tradeValidator = new CfdTradeValidator();
			}
			else if ((instrumentType & InstrumentTypes.Stock) != 0)
			{
				tradeValidator = new StockTradeValidator();
			}
			else if ((instrumentType & (InstrumentTypes.ContractForDifference | InstrumentTypes.CfdOption)) != 0)
			{
				tradeValidator = new ContractOptionTradeValidator();
			}
			else
			{
				tradeValidator = new TradeValidator();
			}

			// The rule list is always created, even when the shell is null or has no rules, so the
			// validator starts with an empty collection rather than null.
			tradeValidator.PreTradeDisclaimerRules = new List<PreTradeDisclaimerRule>();
			if (ClientStation.Shell != null && ClientStation.Shell.PreTradeDisclaimerRules != null && ClientStation.Shell.PreTradeDisclaimerRules.Count > 0)
			{
				foreach (var rule in ClientStation.Shell.PreTradeDisclaimerRules)
				{
					if (rule != null)
					{
						// CompatibleInstruments of None accepts every instrument; otherwise any
						// shared bit is enough here. IsPreTradeRuleInstrumentMatch later demands
						// that all bits of the traded instrument's type are covered and that the
						// subtype fits.
						if (rule.CompatibleInstruments == InstrumentTypes.None || (rule.CompatibleInstruments & instrumentType) != InstrumentTypes.None)
						{
							// A rule is kept if it is always shown, or if its trade counter has
							// not been reached, or if it needs no count and is not yet signed off.
							// For example, TradesNeeded 3 with 1 trade after sign-off is kept; 3
							// after sign-off is dropped.
							if (rule.ShowAlways || (rule.TradesNeeded > 0 && rule.TradesAfterSigningOff < rule.TradesNeeded) ||
								(rule.TradesNeeded == 0 && !rule.SignedOff))
							{
								tradeValidator.PreTradeDisclaimerRules.Add(rule);
							}
						}
					}
				}
			}

			return tradeValidator;
		}

		/// <summary>
		/// Creates the result when the caller passes null, which is why it is a ref parameter. Each
		/// check appends to the same result, and the basic-state check runs late so it sees errors
		/// added before it.
		/// </summary>
		public virtual void ValidateTrade(TradeParameters tradeParameters, TradeValidationMarketData marketData, TradeValidationData validationData, ref ValidationResult result)
		{
			if (result == null)
			{
				result = new ValidationResult(null, null);
			}

			ValidateAccount(validationData.Account, validationData.Instrument, validationData.AllocatedAccounts, result);
			ValidateAllocationKeys(tradeParameters.Amount, validationData.Instrument, validationData, result);
			ValidateInstrument(validationData, result);
			// The minimum amount is 1e-15 when decimals are allowed and 1.0 otherwise. The price
			// given for minimum-size messages is the bid/ask midpoint, for example (1.1002 +
			// 1.1000) / 2 = 1.1001. A non-zero ClosePositionId marks the trade as closing a
			// position.
			ValidateAmount(tradeParameters.Amount, validationData.MaxAmount, validationData.AllowDecimalAmount ? 1e-15 : 1.0, tradeParameters.ClosePositionAmount, validationData.MaxOrderAmount, validationData.AmountValueFormat, validationData.PriceToContractFactor, validationData.TickSize, (marketData.AskPrice + marketData.BidPrice) / 2, validationData.NetPosition, tradeParameters.ClosePositionId != 0, validationData.Instrument, tradeParameters.BuySell, validationData.AllowDecimalAmount, validationData.Account, result);
			ValidateTradeValue(tradeParameters, marketData, validationData, result);
			// The market side comes from the buy/sell direction with OrderType.Undefined, and a
			// null instrument falls back to InstrumentTypes.Undefined so the lookup never
			// dereferences null.
			ValidateMarketPrice(marketData, validationData, result, PriceHelper.GetMarketSide(tradeParameters.BuySell, OrderType.Undefined, validationData.Instrument?.Type ?? InstrumentTypes.Undefined));
			ValidateBasicState(marketData, validationData, result, PriceHelper.GetMarketSide(tradeParameters.BuySell, OrderType.Undefined, validationData.Instrument?.Type ?? InstrumentTypes.Undefined));
			ValidatePreTradeDisclaimers(tradeParameters, validationData, result);
		}

		/// <summary>
		/// Same entry point as ValidateTrade for resting orders. It adds the order-specific amount,
		/// value, parameter, short-sale and amount-relation checks through the private
		/// ValidateOrder overload.
		/// </summary>
		public virtual void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ref ValidationResult result)
		{
			if (result == null)
			{
				result = new ValidationResult(null, null);
			}

			ValidateAccount(validationData.Account, validationData.Instrument, validationData.AllocatedAccounts, result);
			ValidateAllocationKeys(orderParameters.Amount, orderParameters.AmountRemaining, validationData.Instrument, validationData, result);
			// Instrument validation is skipped only when the skip option is set and an instrument
			// exists, so a missing instrument is always reported.
			var skipInstrumentValidation = (validationData.Options & OrderValidationOptions.SkipInstrumentValidityValidation) == OrderValidationOptions.SkipInstrumentValidityValidation;
			if (validationData.Instrument == null || !skipInstrumentValidation)
			{
				ValidateInstrument(validationData, result);
			}

			ValidateOrder(orderParameters, marketData, validationData, result);
			ValidateMarketPrice(marketData, validationData, result, PriceHelper.GetMarketSide(orderParameters.BuySell, orderParameters.OrderType, validationData.Instrument?.Type ?? InstrumentTypes.Undefined));
			ValidateBasicState(marketData, validationData, result, PriceHelper.GetMarketSide(orderParameters.BuySell, orderParameters.OrderType, validationData.Instrument?.Type ?? InstrumentTypes.Undefined));
			ValidatePreTradeDisclaimers(orderParameters, validationData, result);
		}

		/// <summary>
		/// Convenience overload without trade parameters; the amount becomes NaN in the full
		/// overload.
		/// </summary>
		public void ValidateAllocationSelection(TradeValidationData validationData, ref ValidationResult result)
		{
			ValidateAllocationSelection(validationData, null, ref result);
		}

		/// <summary>
		/// Checks only the account and the allocation key. Unlike the trade and order entry points,
		/// it throws on a null validationData.
		/// </summary>
		public virtual void ValidateAllocationSelection(TradeValidationData validationData, TradeParameters tradeParameters, ref ValidationResult result)
		{
			if (validationData == null)
			{
				throw new ArgumentNullException(nameof(validationData));
			}

			if (result == null)
			{
				result = new ValidationResult(null, null);
			}

			ValidateAccount(validationData.Account, validationData.Instrument, validationData.AllocatedAccounts, result);
			// With no trade parameters the amount is NaN. Every amount comparison in
			// ValidateAllocationKeys is guarded by IsNaN, so only key presence, key status and
			// account rules are checked then.
			ValidateAllocationKeys(tradeParameters?.Amount ?? double.NaN, validationData.Instrument, validationData, result);
		}

		#region General Validation

		/// <summary>
		/// Adds only information entries about the quality of the market price on the side the
		/// trade would use.
		/// </summary>
		protected virtual void ValidateMarketPrice(
			TradeValidationMarketData marketData,
			TradeValidationData validationData,
			ValidationResult result,
			MarketSide side)
		{
			// If the trading is not enabled, do not perform any market price validations
			if (!validationData.IsTradingEnabled)
			{
				return;
			}

			// The market-closed notice does not depend on the ValidateMarketPrice option; it is
			// added whenever trading is enabled.
			if ((marketData.PriceAttributes & PriceAttributes.MarketClosed) != 0)
			{
				result.AddEntry(ValidationStatus.Information, "", Strings.ValidationWarningMarketClosed);
			}

			if ((validationData.TradeValidationOptions & TradeValidationOptions.ValidateMarketPrice) != 0)
			{
				// Delayed prices take precedence: when the delayed flag is set, the price-type
				// checks below are not run.
				if ((marketData.PriceAttributes & PriceAttributes.Delayed) != 0)
				{
					result.AddEntry(ValidationStatus.Information, "MarketPrice", Strings.ValidationInformationDelayedPrice);
				}
				else
				{
					PriceType priceType;
					// Bid or ask sides use their own price type. Any other side combines both
					// through TradeHelper.GetJoinedPriceType.
					switch (side)
					{
						case MarketSide.Bid:
							priceType = marketData.BidPriceType;
							break;
						case MarketSide.Ask:
							priceType = marketData.AskPriceType;
							break;
						default:
							priceType = TradeHelper.GetJoinedPriceType(marketData.AskPriceType, marketData.BidPriceType);
							break;
					}

					// Unreliable prices are always reported. Indicative prices are reported only
					// when WarnOnIndicativeMarketPrice is set. RedirectToOrderTicket selects the
					// wording that points the user to orders.
					if (priceType == PriceType.Unreliable)
					{
						if ((validationData.TradeValidationOptions & TradeValidationOptions.RedirectToOrderTicket) != 0)
						{
							result.AddEntry(ValidationStatus.Information, "MarketPrice", Strings.ValidationInfoPriceUnreliableUseOrders);
						}
						else
						{
							result.AddEntry(ValidationStatus.Information, "MarketPrice", Strings.ValidationInfoPriceUnreliable);
						}
					}
					else if ((priceType == PriceType.Indicative) && (validationData.TradeValidationOptions & TradeValidationOptions.WarnOnIndicativeMarketPrice) != 0)
					{
						if ((validationData.TradeValidationOptions & TradeValidationOptions.RedirectToOrderTicket) != 0)
						{
							result.AddEntry(ValidationStatus.Information, "MarketPrice", Strings.ValidationInfoPriceIndicativeUseOrders);
						}
						else
						{
							result.AddEntry(ValidationStatus.Information, "MarketPrice", Strings.ValidationInfoPriceIndicative);
						}
					}
				}
			}
		}

		/// <summary>
		/// The else-if chain adds at most one entry. A stored reject text wins and is an error.
		/// Every later branch is skipped once the result already holds an error.
		/// </summary>
		public virtual void ValidateBasicState(
			TradeValidationMarketData marketData,
			TradeValidationData validationData,
			ValidationResult result,
			MarketSide side)
		{
			// The reject text is shown only when the trade data is marked invalid, and
			// GetValidationSource ties it to the field that caused the rejection.
			if (!validationData.IsTradeDataValid && !String.IsNullOrEmpty(validationData.LastTradeRejectReasonErrorText))
			{
				result.AddEntry(ValidationStatus.Error, GetValidationSource(validationData), validationData.LastTradeRejectReasonErrorText);
			}
			else if (result.Status != ValidationStatus.Error && side == MarketSide.Ask && marketData.AskPriceType == PriceType.Pending)
			{
				result.AddEntry(ValidationStatus.Information, "", Strings.ValidationInfoPricePending);
			}
			else if (result.Status != ValidationStatus.Error && side == MarketSide.Bid && marketData.BidPriceType == PriceType.Pending)
			{
				result.AddEntry(ValidationStatus.Information, "", Strings.ValidationInfoPricePending);
			}
			else if (!validationData.IsTradeDataValid && result.Status != ValidationStatus.Error && marketData.AskPriceType == PriceType.Pending && marketData.BidPriceType == PriceType.Pending)
			{
				result.AddEntry(ValidationStatus.Information, "", Strings.ValidationInfoPricePending);
			}
			else if (!validationData.IsTradingEnabled && result.Status != ValidationStatus.Error)
			{
				result.AddEntry(ValidationStatus.Information, "", Strings.ValidationInfoTradingIsDisabled);
			}
		}

		/// <summary>
		/// Orders raise the minimum by what is already filled. For example, 300 filled gives a
		/// minimum of 301 without decimals; ValidateAmount shows it rounded up with Math.Ceiling.
		/// The entry order amount plays the role of the close amount, and the price comes from
		/// PriceHelper.GetExpectedFillPrice instead of the midpoint.
		/// </summary>
		private void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ValidationResult result)
		{
			ValidateAmount(orderParameters.Amount, validationData.MaxAmount, orderParameters.AmountFilled + (validationData.AllowDecimalAmount ? 1e-15 : 1.0), validationData.EntryOrderInfo.Amount, validationData.MaxOrderAmount, validationData.AmountValueFormat, validationData.PriceToContractFactor, validationData.TickSize, PriceHelper.GetExpectedFillPrice(orderParameters.BuySell, orderParameters.OrderType, validationData.Instrument?.Type ?? InstrumentTypes.Undefined, orderParameters.OrderPrice, marketData.BidPrice, marketData.AskPrice), validationData.NetPosition, orderParameters.ClosePositionId != 0, validationData.Instrument, orderParameters.BuySell, validationData.AllowDecimalAmount, validationData.Account, result);
			ValidateOrderValue(orderParameters, marketData, validationData, result);
			ValidateOrderParameters(orderParameters, marketData, validationData, result);
			// The short-sale check uses AmountRemaining, the part not yet filled, and compares it
			// with the entry order amount.
			ValidateShortTrade(orderParameters.AmountRemaining, orderParameters.BuySell, validationData, result, validationData.EntryOrderInfo.Amount);
			ValidateAmountRelation(orderParameters, validationData.EntryOrderInfo, marketData, result);
		}

		/// <summary>
		/// FIFO close orders are exempt. A differing total amount is only information, but a
		/// differing remaining amount is an error.
		/// </summary>
		protected virtual void ValidateAmountRelation(OrderParameters orderParameters, RelatedOrderInfo entryOrder, TradeValidationMarketData marketData, ValidationResult result)
		{
			if (Equals(orderParameters.OrderRelation, OpenOrderRelation.FifoCloseOrder))
			{
				return;
			}

			// A positive entry amount means there is a related entry order. The message depends on
			// whether it is filled or still open; other statuses add nothing.
			if (entryOrder.Amount > 0 && (entryOrder.Amount != orderParameters.Amount))
			{
				if (Equals(entryOrder.Status, RelatedOrderStatus.Filled))
				{
					result.AddEntryFormat(ValidationStatus.Information, "Amount", Strings.ValidationInfoAmountDifferentThanPosition);
				}
				else if (Equals(entryOrder.Status, RelatedOrderStatus.NotPlacedYet) 
					|| Equals(entryOrder.Status, RelatedOrderStatus.PlacedButNotFilled))
				{
					result.AddEntryFormat(ValidationStatus.Information, "Amount", Strings.ValidationInfoAmountDifferentThanEntry);
				}
			}

			// If the related entry has a remaining amount, this order's remaining amount must
			// equal it exactly, for example 500 against 500.
			if (entryOrder.AmountRemaining > 0 && entryOrder.AmountRemaining != orderParameters.AmountRemaining)
			{
				result.AddEntryFormat(ValidationStatus.Error, "Amount", Strings.ValidationErrorAmountMustBeIdentical);
			}
		}

		/// <summary>
		/// Maps the last reject reason to the input field name so the error is attached to that
		/// field. Unlisted reasons give an empty source.
		/// </summary>
		protected virtual string GetValidationSource(TradeValidationData validationData)
		{
			switch (validationData.LastTradeRejectReasonError)
			{
				case RejectReason.UnknownInstrument:
				case RejectReason.InactiveInstrument:
					return "Instrument";
				case RejectReason.AccountNotAvailableForTrading:
					return "Account";
				case RejectReason.InvalidAmount:
					return "Amount";
				default:
					return "";
			}
		}

		/// <summary>
		/// Order variant that lets the caller skip allocation-key validation with an option flag.
		/// </summary>
		protected virtual void ValidateAllocationKeys(double amount, double amountRemaining, InstrumentData instrument, OrderValidationData validationData, ValidationResult result)
		{
			if ((validationData.Options & OrderValidationOptions.SkipAllocationKeyValidation) == 0)
			{
				ValidateAllocationKeys(amount, instrument, validationData, result);
			}
		}

		/// <summary>
		/// Pre-allocation accounts must carry a usable allocation key. Any other account must not
		/// be a passthrough allocation account and must not carry a key.
		/// </summary>
		protected virtual void ValidateAllocationKeys(double amount, InstrumentData instrument, TradeValidationData validationData, ValidationResult result)
		{
			// For a null account the else branch runs; its passthrough test and the key test both
			// handle the null.
			if (validationData.Account != null && validationData.Account.IsPreAllocationAccount)
			{
				if (validationData.AllocationKey == null)
				{
					result.AddEntry(ValidationStatus.Error, "AllocationKey", Strings.ValidationErrorMissingAllocationKey);
				}
				else if (validationData.AllocationKey.Status != AllocationKeyStatus.Locked)
				{
					// Without position build-up, an amount below the key's units is an error, for
					// example 30 against 50 units. Locked keys skip all of these amount checks.
					if (!validationData.PositionBuildUp && !double.IsNaN(amount) && (amount < validationData.AllocationKey.Units))
					{
						result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationErrorAmountMustBeGreaterThanAllocationKeyUnits);
					}
					else if (validationData.PositionBuildUp)
					{
						if (!SupportsPositionBuildUp(instrument))
						{
							result.AddEntryFormat(ValidationStatus.Error, "PositionBuildUp", Strings.ValidationErrorUnsupportedInstrumentForBuildup);
						}

						if (!double.IsNaN(amount) && (amount % validationData.AllocationKey.Units != 0))
						{
							result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningAllocationKeyUnitMismatch);
						}
					}
					else if (!double.IsNaN(amount) && (amount % validationData.AllocationKey.Units != 0))
					{
						if (validationData.AllocationKey.HasRemainder)
						{
							result.AddEntry(ValidationStatus.Warning, "Amount", Strings.ValidationWarningAllocationKeyUnitMismatch);
						}
						else
						{
							result.AddEntry(ValidationStatus.Warning, "Amount", String.Format(CultureInfo.CurrentCulture, Strings.ValidationWarningAllocationKeyUnitMismatch1, Formatting.FormatAmount(amount % validationData.AllocationKey.Units)));
						}
					}
				}

				// Inactive and deleted status are checked after the amount rules, so their entries
				// are added on top of any amount entries. Inactive is information; deleted is an
				// error.
				if (validationData.AllocationKey != null && validationData.AllocationKey.Status == AllocationKeyStatus.Inactive)
				{
					result.AddEntry(ValidationStatus.Information, "", ClientStation.Strings.AllocationKeyStatusInactive);
					return;
				}

				if (validationData.AllocationKey != null && validationData.AllocationKey.Status == AllocationKeyStatus.Deleted)
				{
					result.AddEntry(ValidationStatus.Error, "", ClientStation.Strings.AllocationKeyStatusDeleted);
					return;
				}
			}
			else
			{
				// Passthrough allocation accounts cannot trade directly; the method returns at
				// once so no key error is added.
				if (validationData.Account != null && validationData.Account.AllocationType == AccountAllocationType.Passthrough)
				{
					result.AddEntry(ValidationStatus.Error, "Account", ClientStation.Strings.AllocationAccountTradeNotAllowed);
					return;
				}

				// A key on a non-pre-allocation account is an error; a null account formats as an
				// empty account id.
				if (validationData.AllocationKey != null)
				{
					if (validationData.Account == null || !validationData.Account.IsPreAllocationAccount)
					{
						result.AddEntry(ValidationStatus.Error, "Account", string.Format(ClientStation.Strings.ErrorBlockTradingAccountOnly1, validationData.Account?.AccountId));
					}
				}
			}
		}

		/// <summary>
		/// Returns true when it added entries. A null account is an error. Better-account
		/// suggestions need an instrument and more than one allocated account; they are only
		/// warnings.
		/// </summary>
		public virtual bool ValidateAccount(Account account, InstrumentData instrument, List<Account> allocatedAccounts, ValidationResult result)
		{
			var entriesCount = result.ValidationEntries?.Count ?? 0;
			if (account == null)
			{
				result.AddEntry(ValidationStatus.Error, "Account", Strings.ValidationErrorInvalidAccount);
			}
			else if (instrument != null && allocatedAccounts != null && allocatedAccounts.Count > 1)
			{
				// Bonds, mutual funds, listed CFDs and contract-for-difference instruments use
				// their trade currency; every other type uses the instrument currency.
				var instCurr = (instrument.Type & (InstrumentTypes.Bond | InstrumentTypes.MutualFund | InstrumentTypes.ListedCfd | InstrumentTypes.ContractForDifference)) != 0
					? instrument.GetTradeCurrency()
					: instrument.Currency;
				if (account.BaseCurrency != instCurr)
				{
					// A suggestion is only made when another suitable account in the wanted
					// currency exists. A currency mismatch with no alternative adds nothing.
					var accountForInstrCurr = FindCurrencyAccountForInstrument(account, instrument, instCurr, allocatedAccounts);
					if (accountForInstrCurr != null)
					{
						string profitLossOrPremium;
						// The message prefix depends on the type. Futures get profit/loss wording.
						// Types whose bits all lie in the warrant, mini-future or CFD set, or all
						// in the CFD option/option root set, get premium wording.
						if ((instrument.Type == InstrumentTypes.Future) || (instrument.Type == InstrumentTypes.CryptoFuture))
						{
							profitLossOrPremium = $"{instrument.Symbol} profit/loss is";
						}
						else if (((instrument.Type & (InstrumentTypes.VisualCoveredWarrant | InstrumentTypes.MiniFuture |InstrumentTypes.ContractForDifference|InstrumentTypes.ListedCfd)) == instrument.Type || (instrument.Type & (InstrumentTypes.CfdOption|InstrumentTypes.OptionRoot)) == instrument.Type))
						{
							profitLossOrPremium = $"{instrument.Symbol} option premiums are";
						}
						else
						{
							profitLossOrPremium = $"{instrument.Symbol} is";
						}
						var warning =
							string.Format(Strings.ValidationWarningAccountCurrencyIsNotOptimal4,
								profitLossOrPremium, 
								instCurr,
								accountForInstrCurr.BaseCurrency,
								accountForInstrCurr.AccountId);
						result.AddEntry(ValidationStatus.Warning, "Account", warning);
					}
				}

				// The account must allow every bit of the instrument type, not just one. For
				// example, an account allowing only one of two set bits fails and triggers the
				// suggestion search.
				if ((account.LegalInstrumentTypes & instrument.Type) != instrument.Type)
				{
					var accountForInstr= FindValidAccountForInstrument(account, instrument, allocatedAccounts);
					if (accountForInstr != null)
					{
						var warning =
							string.Format(Strings.ValidationWarningAccountValidForInstrument1, accountForInstr.AccountId);
						result.AddEntry(ValidationStatus.Warning, "Account", warning);
					}

				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Picks the first account in list order that has the wanted base currency and allows the
		/// preferred instrument type. It must share the current account's client, trial, DMA,
		/// sharing and group settings, and must not be the same account or a GeneralPublic account.
		/// </summary>
		private static Account FindCurrencyAccountForInstrument(Account account, InstrumentData instrument, string currency, IEnumerable<Account> allocatedAccounts)
		{
			var prefType = InstrumentData.GetPreferredInstrumentType(instrument.Type);
			var accountForInstrCurr = allocatedAccounts.FirstOrDefault(
				acc =>
					acc.BaseCurrency == currency &&
					(acc.LegalInstrumentTypes & prefType) == prefType &&
					acc.AccountId != account.AccountId &&
					(acc.ClientId == account.ClientId) &&
					acc.IsTrialOnly == account.IsTrialOnly &&
					acc.IsDmaAccount == account.IsDmaAccount &&
					acc.SharingType == account.SharingType &&
					acc.AccountGroup == account.AccountGroup &&
					!(acc.Type == AccountType.GeneralPublic)
				);
			return accountForInstrCurr;
		}

		/// <summary>
		/// Like FindCurrencyAccountForInstrument but matches the owner instead of the client and
		/// ignores currency in the filter. The sort places accounts in the instrument's currency
		/// first. OrderBy is stable, so ties keep their list order.
		/// </summary>
		private static Account FindValidAccountForInstrument(Account account, InstrumentData instrument, IEnumerable<Account> allocatedAccounts)
		{
			var prefType = InstrumentData.GetPreferredInstrumentType(instrument.Type);
			var accountForInstrCurr = allocatedAccounts.Where(
				acc =>
					(acc.LegalInstrumentTypes & prefType) == prefType &&
					acc.AccountId != account.AccountId &&
					acc.OwnerId == account.OwnerId &&
					acc.IsTrialOnly == account.IsTrialOnly &&
					acc.IsDmaAccount == account.IsDmaAccount &&
					acc.SharingType == account.SharingType &&
					acc.AccountGroup == account.AccountGroup &&
					!(acc.Type == AccountType.GeneralPublic)

				)
				.OrderBy(acc => acc.BaseCurrency == instrument.Currency ? 0 : 1).FirstOrDefault();
			return accountForInstrCurr;
		}

		/// <summary>
		/// Checks in order of severity: missing or invalid, unsupported type, not tradable, then
		/// expiry. The first failing test decides; only expiry produces a warning instead of an
		/// error.
		/// </summary>
		protected virtual bool ValidateInstrument(TradeValidationData validationData, ValidationResult result)
		{
			var instrument = validationData.Instrument;
			var entriesCount = result.ValidationEntries?.Count ?? 0;
			// Today's date is marked as UTC only so it can be compared; only the date parts are
			// compared below.
			var baseLine = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);

			if (instrument == null || !instrument.IsValid)
			{
				result.AddEntry(ValidationStatus.Error, "Instrument", Strings.ValidationErrorInvalidInstrument);
			}
			else if (!IsSupportedInstrumentType(instrument.Type, validationData))
			{
				result.AddEntryFormat(ValidationStatus.Error, "Instrument", Strings.ErrorUnsupportedInstrument1, instrument.Symbol);
			}
			else if (!instrument.IsTradable)
			{
				result.AddEntryFormat(ValidationStatus.Error, "Instrument", Strings.ErrorInstrumentNotTradable1, instrument.Symbol);
			}
			else if (instrument.ExpiryDate != DateTime.MinValue)
			{
				if (baseLine.Date > instrument.ExpiryDate.Date)
				{
					result.AddEntryFormat(ValidationStatus.Warning, "", Strings.ErrorInstrumentExpired1, instrument.Symbol);
				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// The branches form one chain and only the first matching rule adds an entry. The decimal
		/// check after the chain runs independently. Returns true when any entry was added.
		/// </summary>
		protected virtual bool ValidateAmount(
			double amount,
			double maxAmount,
			double minAmount,
			double closePositionAmount,
			double maxOrderAmount,
			AmountInputFormat inputFormat,
			double priceFactor,
			double tickSize,
			double price,
			NetPosition netPosition,
			bool isCloseposition,
			InstrumentData instrument,
			BuySellType buySellType,
			bool allowDecimalAmount,
			Account account,
			ValidationResult result)
		{

			// Computed before the chain because a trade that brings an exposure-netted position
			// back to zero relaxes the minimum-lot and odd-lot rules below.
			bool matchesExposure = MatchesExposure(netPosition, account, amount, buySellType);
			
			var entriesCount = result.ValidationEntries?.Count ?? 0;

			if (double.IsNaN(amount) || double.IsInfinity(amount))
			{
				result.AddEntry(ValidationStatus.Error, "Amount", Strings.ErrorValueIsInvalid);
			}
			else if (maxAmount > 0 && amount > maxAmount)
			{
				result.AddEntryFormat(ValidationStatus.Error, "Amount", Strings.ErrorValueMustBeLessThan1, Formatting.FormatAmount(maxAmount));
			}
			else if (!double.IsNaN(maxOrderAmount) && amount > maxOrderAmount)
			{
				result.AddEntryFormat(ValidationStatus.Error, "Amount", Strings.ValidationErrorAmountTooLarge1, Formatting.FormatAmount(maxOrderAmount));
			}
			else if ((instrument != null) && (instrument.MinimumLotSize > 0) && (amount < instrument.MinimumLotSize) && !isCloseposition && !matchesExposure)
			{
				string message = GetMinimumLotSizeErrormessage(instrument, inputFormat, priceFactor, tickSize, price);

				result.AddEntry(ValidationStatus.Error, "Amount", message);
			}
			else if ((instrument != null) && ((instrument.LotSizeType == LotSizeType.Univ) || ((instrument.LotSizeType == LotSizeType.Norm) && ((isCloseposition && (amount == closePositionAmount)) || matchesExposure))))
			{
				if (amount < minAmount)
				{
					result.AddEntry(ValidationStatus.Error, "Amount", GetMinimumValueErrorMessage(instrument, Math.Ceiling(minAmount), inputFormat, priceFactor, tickSize, price));
				}
				else if ((amount < Math.Max(1, instrument.LotSize)) || ((amount % Math.Max(1, instrument.LotSize)) != 0))
				{
					result.AddEntry(ValidationStatus.Warning, "Amount", String.Format(Strings.ValidationWarningAmountIsAnOddLot1, amount % Math.Max(1, instrument.LotSize)));
				}
			}
			else if ((instrument != null) && (instrument.LotSizeType == LotSizeType.Norm))
			{
				if (amount < minAmount)
				{
					result.AddEntry(ValidationStatus.Error, "Amount", GetMinimumValueErrorMessage(instrument, Math.Ceiling(minAmount), inputFormat, priceFactor, tickSize, price));
				}
				else if ((amount < Math.Max(1, instrument.LotSize)) || ((amount % Math.Max(1, instrument.LotSize)) != 0))
				{
					result.AddEntry(ValidationStatus.Error, "Amount", String.Format(Strings.ValidationErrorAmountIsAnOddLot1, Math.Max(1, instrument.LotSize)));
				}
			}
			else if ((instrument != null) && (amount < minAmount))
			{
				result.AddEntry(ValidationStatus.Error, "Amount", GetMinimumValueErrorMessage(instrument, Math.Ceiling(minAmount), inputFormat, priceFactor, tickSize, price));
			}
			else if (isCloseposition && (netPosition != null) && netPosition.IsValid && (netPosition.Overall == 0))
			{
				double newNetPosition = netPosition.Overall;

				if (buySellType == BuySellType.Buy)
				{
					newNetPosition += amount;
				}
				else if (buySellType == BuySellType.Sell)
				{
					newNetPosition -= amount;
				}

				if (newNetPosition > 0)
				{
					result.AddEntry(ValidationStatus.Warning, "", String.Format(Strings.ValidationInfoAmountCrossingSquare1, ClientStation.Strings.TextLong));
				}
				else if (newNetPosition < 0)
				{
					result.AddEntry(ValidationStatus.Warning, "", String.Format(Strings.ValidationInfoAmountCrossingSquare1, ClientStation.Strings.TextShort));
				}
			}

			// Without decimal support a fractional amount warns and shows the truncated value, for
			// example 10.5 is shown next to 10.
			if (!allowDecimalAmount && (amount != (long)amount))
				result.AddEntryFormat(ValidationStatus.Warning, "Amount", Strings.ValidationWarningAmountHasDecimals2, Formatting.FormatAmount(amount, 0, 16), Formatting.FormatAmount((long)amount));

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Applies only to sells of instruments that cannot be shorted, and only warns. A null net
		/// position counts as zero.
		/// </summary>
		protected virtual bool ValidateShortTrade(double amount, BuySellType buySell, TradeValidationData validationData, ValidationResult result, double entryOrderAmount)
		{
			var entriesCount = result.ValidationEntries?.Count ?? 0;
			var instrument = validationData.Instrument;
			if (instrument != null && buySell == BuySellType.Sell && instrument.IsShortTradeDisabled)
			{
				var disabledShortErrorMessage = Strings.ValidationWarningInstrumentNotShorted;
				var netPosition = validationData.NetPosition ?? NetPosition.Zero;


				// The check applies when selling more than the entry order amount, or when there
				// is no entry order.
				if (((entryOrderAmount > 0) && (amount > entryOrderAmount)) ||
					(entryOrderAmount == 0))
				{
					// The entry amount plus the net position is what can be sold without going
					// short. Example: no entry order, net 500, sell 800: 500 is positive and 800
					// exceeds it, so Amount warns. With net -200 the sum is not positive, so
					// BuySell warns.
					double closeAmount = entryOrderAmount + netPosition.Overall;
					if (closeAmount <= 0)
						result.AddEntryFormat(ValidationStatus.Warning, "BuySell", disabledShortErrorMessage);
					if (closeAmount > 0 && amount > closeAmount)
						result.AddEntryFormat(ValidationStatus.Warning, "Amount", disabledShortErrorMessage);
				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Enforces the instrument's minimum order value, or the minimum commission value for USD
		/// build-up trades. Closing trades, trades matching the exposure and missing prices are
		/// exempt and return false.
		/// </summary>
		protected virtual bool ValidateTradeValue(TradeParameters tradeParameters, TradeValidationMarketData marketData, TradeValidationData validationData, ValidationResult result)
		{
			var instrument = validationData.Instrument;
			if ((instrument == null) || !marketData.HasValidPrices || tradeParameters.ClosePositionId != 0 || TradeMatchesExposure(validationData, tradeParameters))
			{
				return false;
			}

			var entriesCount = result.ValidationEntries?.Count ?? 0;

			// Minimum order value is only enforced when it is quoted in the instrument currency;
			// no conversion is done. Both bid and ask values are tested, so either one being too
			// small raises the error.
			if ((instrument.MinimumOrderValue > 0) && (instrument.MinimumOrderValueCurrency == instrument.Currency))
			{
				// Example: bid 1.25, amount 10000 and factor 1 give 12500. A non-positive price or
				// amount gives NaN, which fails the "> 0" test and raises no error.
				double nominalValueBid = NominalValue(marketData.BidPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));
				double nominalValueAsk = NominalValue(marketData.AskPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));

				if (((nominalValueBid > 0) && (nominalValueBid < instrument.MinimumOrderValue)) ||
					((nominalValueAsk > 0) && (nominalValueAsk < instrument.MinimumOrderValue)))
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimum1, Formatting.FormatCurrency(instrument.MinimumOrderValue, instrument.MinimumOrderValueCurrency));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);
				}
			}
			else if (validationData.PositionBuildUp && (instrument.MinimumCommissionOrderValue > 0) && (instrument.Currency == CurrencyUsd))
			{
				double nominalValueBid = NominalValue(marketData.BidPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));
				double nominalValueAsk = NominalValue(marketData.AskPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));

				if (((nominalValueBid > 0) && (nominalValueBid < instrument.MinimumCommissionOrderValue)) ||
					((nominalValueAsk > 0) && (nominalValueAsk < instrument.MinimumCommissionOrderValue)))
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimumCommission1, Formatting.FormatCurrency(instrument.MinimumCommissionOrderValue, instrument.Currency));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);
				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Same rules as ValidateTradeValue, but a single value is computed from the expected fill
		/// price of the order. Non-market orders also flag OrderPrice, since changing the price can
		/// also lift the value over the minimum.
		/// </summary>
		protected virtual bool ValidateOrderValue(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ValidationResult result)
		{
			var instrument = validationData.Instrument;
			if ((instrument == null) || !marketData.HasValidPrices || orderParameters.ClosePositionId != 0 || OrderMatchesExposure(validationData, orderParameters))
			{
				return false;
			}

			var entriesCount = result.ValidationEntries?.Count ?? 0;

			if ((instrument.MinimumOrderValue > 0) && (instrument.MinimumOrderValueCurrency == instrument.Currency))
			{
				double expectedFillPrice = PriceHelper.GetExpectedFillPrice(orderParameters.BuySell, orderParameters.OrderType, instrument.Type, orderParameters.OrderPrice, marketData.BidPrice, marketData.AskPrice);
				double nominalValue = NominalValue(expectedFillPrice, orderParameters.Amount, PriceToContractFactor(validationData, instrument));

				if (nominalValue > 0 && (nominalValue < instrument.MinimumOrderValue))
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimum1, Formatting.FormatCurrency(instrument.MinimumOrderValue, instrument.MinimumOrderValueCurrency));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);

					if (!TradeHelper.IsMarketOrder(orderParameters.OrderType))
					{
						result.AddEntryFormat(ValidationStatus.Error, "OrderPrice", message);
					}
				}
			}
			else if (validationData.PositionBuildUp && (instrument.MinimumCommissionOrderValue > 0) && (instrument.Currency == CurrencyUsd))
			{
				double expectedFillPrice = PriceHelper.GetExpectedFillPrice(orderParameters.BuySell, orderParameters.OrderType, instrument.Type, orderParameters.OrderPrice, marketData.BidPrice, marketData.AskPrice);
				double nominalValue = NominalValue(expectedFillPrice, orderParameters.Amount, PriceToContractFactor(validationData, instrument));

				if (nominalValue > 0 && (nominalValue < instrument.MinimumCommissionOrderValue))
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimumCommission1, Formatting.FormatCurrency(instrument.MinimumCommissionOrderValue, CurrencyUsd));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);
					if (!TradeHelper.IsMarketOrder(orderParameters.OrderType))
					{
						result.AddEntryFormat(ValidationStatus.Error, "OrderPrice", message);
					}
				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Checks direction, order type, algorithmic restrictions, duration, open/close, limit and
		/// stop prices, rounding, market distance and trailing-stop fields. Each problem adds its
		/// own entry; returns true when any was added.
		/// </summary>
		protected virtual bool ValidateOrderParameters(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ValidationResult result)
		{
			int entriesCount = result.ValidationEntries?.Count ?? 0;

			bool bidOrAskIsZero;
			// The zero-price test uses the market side the order price depends on, not the side
			// the order executes against. An invalid price on that side counts as not zero.
			var side = PriceHelper.GetMarketSideForPriceCalculation(orderParameters.BuySell, orderParameters.OrderType);

			// the price should be that of the side our order depends on, not the side we execute.
			if (marketData.HasValidPrice(side))
			{
				double bidAskPrice = side == MarketSide.Ask ? marketData.AskPrice : marketData.BidPrice;
				bidOrAskIsZero = MathHelper.AlmostEqual2(bidAskPrice, 0, 2);
			}
			else
			{
				bidOrAskIsZero = false;
			}

			// Enum.IsDefined also rejects numeric values cast into BuySellType that have no name.
			if ((orderParameters.BuySell == BuySellType.Undefined) || !Enum.IsDefined(typeof(BuySellType), orderParameters.BuySell))
			{
				result.AddEntry(ValidationStatus.Error, "BuySell", Strings.ValidationErrorInvalidBuySell);
			}

			var instrument = validationData.Instrument;
			var skipInstrumentValidation = (validationData.Options & OrderValidationOptions.SkipInstrumentValidityValidation) == OrderValidationOptions.SkipInstrumentValidityValidation;
			// Instrument-dependent checks run only with an instrument that is valid, or when the
			// caller asked to skip instrument validity.
			if (instrument != null)
			{
				if (skipInstrumentValidation || instrument.IsValid)
				{
					// Market orders may go through on empty or zero prices only when the caller
					// set AllowMarketOrdersOnZeroPricesAndNoMarket.
					bool allowMarketOrderPricesEmpty = TradeHelper.IsMarketOrder(orderParameters.OrderType) && (validationData.Options & OrderValidationOptions.AllowMarketOrdersOnZeroPricesAndNoMarket) == OrderValidationOptions.AllowMarketOrdersOnZeroPricesAndNoMarket;

					if ((orderParameters.OrderType == OrderType.Undefined) || !Enum.IsDefined(typeof(OrderType), orderParameters.OrderType))
					{
						result.AddEntry(ValidationStatus.Error, "OrderType", Strings.ValidationErrorInvalidOrderType);
					}
					else if (!IsSupportedOrderType(orderParameters.OrderType, validationData.SupportedOrderTypes))
					{
						result.AddEntry(ValidationStatus.Error, "OrderType", Strings.ValidationErrorUnsupportedOrderType);
					}
					else if (TradeHelper.IsMarketOrder(orderParameters.OrderType) && !allowMarketOrderPricesEmpty)
					{
						if (orderParameters.BuySell == BuySellType.Buy && marketData.AskPriceType == PriceType.Nonexistent)
						{
							result.AddEntry(ValidationStatus.Error, "OrderType", Strings.ValidationErrorNoMarketAsk);
						}
						else if (orderParameters.BuySell == BuySellType.Sell && marketData.BidPriceType == PriceType.Nonexistent)
						{
							result.AddEntry(ValidationStatus.Error, "OrderType", Strings.ValidationErrorNoMarketBid);
						}
					}

					// Algorithmic orders must name a positive strategy id and cannot be related to
					// other orders or placed against a position; each breach is a separate error.
					if (TradeHelper.IsAlgorithmicOrder(orderParameters.OrderType))
					{
						if (orderParameters.AlgorithmicOrderStrategyId <= 0)
						{
							result.AddEntry(ValidationStatus.Error, "AlgorithmicOrderStrategyId", Strings.ValidationErrorInvalidAlgorithmicOrderStrategy);
						}

						if (orderParameters.RelatedOrderId != 0)
						{
							result.AddEntry(ValidationStatus.Error, "RelatedOrderId", Strings.ValidationErrorCannotPlaceRelatedOrders);
						}

						if (orderParameters.SecondRelatedOrderId != 0)
						{
							result.AddEntry(ValidationStatus.Error, "SecondRelatedOrderId", Strings.ValidationErrorCannotPlaceRelatedOrders);
						}

						if (!Equals(orderParameters.OrderRelation, OpenOrderRelation.Undefined))
						{
							result.AddEntry(ValidationStatus.Error, "OrderRelation", Strings.ValidationErrorCannotPlaceRelatedOrders);
						}

						if (orderParameters.ClosePositionId != 0)
						{
							result.AddEntry(ValidationStatus.Error, "ClosePositionId", Strings.ValidationErrorCannotPlaceOrderAgainstPosition);
						}
					}

					// A near-zero price on the relevant side blocks non-limit orders unless the
					// instrument trades at zero or negative prices or market orders may go through
					// on empty prices.
					if (bidOrAskIsZero && !instrument.CanTradeZeroAndNegativePrices && !allowMarketOrderPricesEmpty && !TradeHelper.IsLimitOrder(orderParameters.OrderType))
					{
						result.AddEntry(ValidationStatus.Error, "OrderType", Strings.ValidationErrorUnsupportedZeroOrderType);
					}

					// Duration must be defined and supported. A good-till-date expiry must be
					// after today, so an expiry of today is an error.
					if ((orderParameters.OrderDuration == null) || (orderParameters.OrderDuration.Duration == DurationType.Undefined) || !Enum.IsDefined(typeof(DurationType), orderParameters.OrderDuration.Duration))
					{
						result.AddEntry(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorInvalidOrderDuration);
					}
					else if (!IsSupportedOrderDuration(orderParameters.OrderDuration.Duration, validationData.SupportedOrderDurations))
					{
						result.AddEntry(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorUnsupportedOrderDuration);
					}
					else if (orderParameters.OrderDuration.Duration == DurationType.GoodTillDate)
					{
						if (orderParameters.OrderDuration.ExpiryDate <= DateTime.Today)
						{
							result.AddEntry(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorOrderExpiryDateTooSoon);
						}
					}

					// Options must state open or close. Instruments that are neither options nor
					// option roots must leave it Undefined, while option roots may use either.
					if (instrument.IsOption && orderParameters.OpenClose == OpenCloseType.Undefined)
					{
						result.AddEntry(ValidationStatus.Error, "OpenClose", Strings.ValidationErrorInvalidOpenClose);
					}

					if (!instrument.IsOption && !instrument.IsOptionRoot && orderParameters.OpenClose != OpenCloseType.Undefined)
					{
						result.AddEntry(ValidationStatus.Error, "OpenClose", Strings.ValidationErrorUnsupportedOpenClose);
					}
				}
			}

			// Price checks apply only to orders that carry a price: not market orders, not
			// Undefined, and not when SkipPricesValidation is set. They run even without an
			// instrument; the helpers accept a null instrument.
			if (!TradeHelper.IsMarketOrder(orderParameters.OrderType) && (orderParameters.OrderType != OrderType.Undefined) && ((validationData.Options & OrderValidationOptions.SkipPricesValidation) == 0))
			{
				string message;
				ValidationStatus status;

				if ((status = CheckOrderPrice(instrument, orderParameters, validationData.Options, out message)) != ValidationStatus.Valid)
				{
					result.AddEntry(status, "OrderPrice", message);
				}

				// These options decide whether an unrounded price is only a warning and whether
				// the tolerance-order tick size is used.
				bool allowUnroundedOrderPrice = (validationData.Options & OrderValidationOptions.AllowUnroundedOrderPrice) != 0;
				bool toleranceOrder = (validationData.Options & OrderValidationOptions.ToleranceOrderRounding) != 0;
				if ((status = CheckOrderPriceRounding(orderParameters.OrderPrice, instrument, allowUnroundedOrderPrice, toleranceOrder, out message)) != ValidationStatus.Valid)
				{
					result.AddEntry(status, "OrderPrice", message);
				}

				if (marketData.HasValidPrices)
				{
					if ((validationData.Options & OrderValidationOptions.MarketPrices) != 0)
					{
						// Only validate market distance if included in validation options and bid and ask prices are valid
						if (((validationData.Options & OrderValidationOptions.SkipMarketDistanceWithZeroPrice) == 0) || !bidOrAskIsZero)
						{
							double bidPrice = marketData.BidPrice;
							double askPrice = marketData.AskPrice;
							
							// For CFD options and option roots, a boxed price replaces both bid
							// and ask when one is available.
							if ((instrument.Type & (InstrumentTypes.CfdOption | InstrumentTypes.OptionRoot)) != 0 && !double.IsNaN(marketData.BoxedPrice))
								askPrice = bidPrice = marketData.BoxedPrice;
							if (!CheckOrderPriceAgainstMarket(orderParameters.OrderPrice, orderParameters.BuySell, orderParameters.OrderType, bidPrice, askPrice, validationData.MaxInMarket, validationData.MaxFromMarket, instrument, marketData.BidPriceType, marketData.AskPriceType, out message))
							{
								// With TrailingStopDistanceOnly the user edits the distance, so
								// the warning is attached to that field instead of the order
								// price.
								string propName = TradeHelper.IsTrailingStopOrder(orderParameters.OrderType) && (validationData.Options & OrderValidationOptions.TrailingStopDistanceOnly) != 0 ? "TrailingStopPriceDistance" : "OrderPrice";
								result.AddEntry(ValidationStatus.Warning, propName, message);
							}
						}
					}
				}

				// Trailing stops validate the distance and the change threshold. NaN or infinite
				// values are errors unless the value counts as NaN or auto-suggest.
				if (TradeHelper.IsTrailingStopOrder(orderParameters.OrderType))
				{
					if (double.IsNaN(orderParameters.TrailingStopPriceDistance) || double.IsInfinity(orderParameters.TrailingStopPriceDistance))
					{
						if (!orderParameters.TrailingStopPriceDistance.IsNaNOrAutoSuggestPriceValue())
						{
							result.AddEntry(ValidationStatus.Error, "TrailingStopPriceDistance", Strings.ErrorValueIsInvalid);
						}
					}
					else
					{
						// A zero distance, with the price-only and market-price options set, means
						// the price sits on the market; the message names the price to trail when
						// market data allows.
						if ((orderParameters.TrailingStopPriceDistance == 0) && ((validationData.Options & OrderValidationOptions.TrailingStopPriceOnly) != 0) && ((validationData.Options & OrderValidationOptions.MarketPrices) != 0))
						{
							if ((instrument != null) && instrument.IsValid && marketData.HasValidPrices)
							{
								double priceToTrail = PriceHelper.GetPriceToTrail(orderParameters.BuySell, orderParameters.OrderType, instrument.Type, marketData.BidPrice, marketData.AskPrice);
								string str = Formatting.FormatOrderPrice(priceToTrail, instrument);
								string messageFormat = orderParameters.BuySell == BuySellType.Buy ? Strings.ValidationErrorPriceMustBeAboveMarket1 : Strings.ValidationErrorPriceMustBeBelowMarket1;
								message = String.Format(CultureInfo.CurrentCulture, messageFormat, str);
							}
							else
							{
								message = Strings.ValidationErrorPriceForcesZeroTrailingDistance;
							}

							result.AddEntry(ValidationStatus.Error, "OrderPrice", message);
						}
						else if ((instrument != null) && instrument.IsValid && (orderParameters.TrailingStopPriceDistance < GetTickSize(0.0, instrument, TickSizeType.Unrounded)) && !orderParameters.TrailingStopPriceDistance.IsNaNOrAutoSuggestPriceValue())
						{
							string tickSize = Formatting.FormatOrderPrice(GetTickSize(0, instrument, TickSizeType.Unrounded), instrument);

							result.AddEntryFormat(ValidationStatus.Error, "TrailingStopPriceDistance", Strings.ValidationErrorValueMustBeXOrGreater1, tickSize);
						}
						else if ((orderParameters.TrailingStopPriceDistance <= 0) && !orderParameters.TrailingStopPriceDistance.IsNaNOrAutoSuggestPriceValue())
						{
							result.AddEntry(ValidationStatus.Error, "TrailingStopPriceDistance", Strings.ErrorValueMustBePositive);
						}
					}

					// Distance rounding is only checked when the distance itself is entered, not
					// when only the price is edited.
					if ((validationData.Options & OrderValidationOptions.TrailingStopPriceOnly) == 0)
					{
						if ((status = CheckTrailingStopRounding(orderParameters.TrailingStopPriceDistance, instrument, out message)) != ValidationStatus.Valid)
						{
							result.AddEntry(status, "TrailingStopPriceDistance", message);
						}
					}

					if (double.IsNaN(orderParameters.TrailingStopPriceChangeThreshold) || double.IsInfinity(orderParameters.TrailingStopPriceChangeThreshold))
					{
						if (!orderParameters.TrailingStopPriceChangeThreshold.IsNaNOrAutoSuggestPriceValue())
						{
							result.AddEntry(ValidationStatus.Error, "TrailingStopPriceChangeThreshold", Strings.ErrorValueIsInvalid);
						}
					}
					else
					{
						if ((orderParameters.TrailingStopPriceChangeThreshold < 0) && !orderParameters.TrailingStopPriceChangeThreshold.IsNaNOrAutoSuggestPriceValue())
						{
							result.AddEntry(ValidationStatus.Error, "TrailingStopPriceChangeThreshold", Strings.ErrorValueMustBePositive);
						}
					}

					if ((status = CheckTrailingStopRounding(orderParameters.TrailingStopPriceChangeThreshold, instrument, out message)) != ValidationStatus.Valid)
					{
						result.AddEntry(status, "TrailingStopPriceChangeThreshold", message);
					}

					// A zero threshold is allowed and only notes that the default will be used.
					if (orderParameters.TrailingStopPriceChangeThreshold == 0)
					{
						result.AddEntry(ValidationStatus.Information, "TrailingStopPriceChangeThreshold", Strings.ValidationInfoDefaultValueWillBeUsed);
					}
				}

				// Only stop-limit orders have a second price level (the limit).
				if (TradeHelper.IsBaseStopOrderType(OrderType.StopLimit, orderParameters.OrderType))
				{
					if (double.IsNaN(orderParameters.PriceLevel2) || double.IsInfinity(orderParameters.PriceLevel2))
					{
						if (!orderParameters.PriceLevel2.IsNaNOrAutoSuggestPriceValue())
						{
							result.AddEntry(ValidationStatus.Error, "PriceLevel2", Strings.ErrorValueIsInvalid);
						}
					}
					else if ((instrument != null) && instrument.IsValid && !orderParameters.PriceLevel2.IsNaNOrAutoSuggestPriceValue() && (orderParameters.PriceLevel2 < GetTickSize(0, instrument, TickSizeType.Unrounded)))
					{
						string tickSize = Formatting.FormatMarketPrice(GetTickSize(0, instrument, TickSizeType.Unrounded), instrument);
						result.AddEntryFormat(ValidationStatus.Error, "PriceLevel2", Strings.ValidationErrorValueMustBeXOrGreater1, tickSize);
					}
					else if ((orderParameters.PriceLevel2 <= 0) && !orderParameters.PriceLevel2.IsNaNOrAutoSuggestPriceValue())
					{
						result.AddEntry(ValidationStatus.Error, "PriceLevel2", Strings.ErrorValueMustBePositive);
					}
					else if (!orderParameters.PriceLevel2.IsNaNOrAutoSuggestPriceValue() && !orderParameters.OrderPrice.IsNaNOrAutoSuggestPriceValue() &&
						!CheckStopLimitPrice(instrument, orderParameters.BuySell, orderParameters.OrderPrice, orderParameters.PriceLevel2, out message))
					{
						result.AddEntry(ValidationStatus.Error, "PriceLevel2", message);
					}

					// The second price level is always checked against the unrounded tick, never
					// the tolerance-order tick.
					if (!orderParameters.PriceLevel2.IsNaNOrAutoSuggestPriceValue())
					{
						if ((status = CheckOrderPriceRounding(orderParameters.PriceLevel2, instrument, allowUnroundedOrderPrice, false, out message)) != ValidationStatus.Valid)
						{
							result.AddEntry(status, "PriceLevel2", message);
						}
					}
				}
			}

			return result.ValidationEntries != null && (result.ValidationEntries.Count > entriesCount);
		}

		/// <summary>
		/// Rounds the price to the tick at that price and compares it with the original. An
		/// unrounded price is a warning naming the rounded value if allowed, otherwise an error
		/// naming the tick. For example, 1.23 with a 0.05 tick is not on the grid and is flagged.
		/// </summary>
		protected ValidationStatus CheckOrderPriceRounding(double price, InstrumentData instrument, bool allowUnroundedOrderPrice, bool toleranceOrder, out string message)
		{
			var status = ValidationStatus.Valid;
			message = "";

			if ((instrument != null) && instrument.IsValid && !price.IsNaNOrAutoSuggestPriceValue())
			{
				double roundedPrice = RoundPriceToTickSize(price, GetTickSize(price, instrument, toleranceOrder ? TickSizeType.ToleranceOrder : TickSizeType.Unrounded));

				if (!MathHelper.AlmostEqual2(price, roundedPrice, 10))
				{
					if (allowUnroundedOrderPrice)
					{
						status = ValidationStatus.Warning;

						string tickString = Formatting.FormatOrderPrice(roundedPrice, instrument);
						message = string.Format(CultureInfo.CurrentCulture, Strings.ValidationWarningPriceWillBeRoundedToTickSize1, tickString);
					}
					else
					{
						status = ValidationStatus.Error;

						string tickString = Formatting.FormatOrderPrice(GetTickSize(price, instrument, TickSizeType.Unrounded), instrument);
						message = string.Format(CultureInfo.CurrentCulture, Strings.ValidationErrorPriceMustBeRoundedToTickSize1, tickString);
					}
				}
			}

			return status;
		}

		/// <summary>
		/// A null instrument gives a tick of 1 so callers can still compute.
		/// </summary>
		protected virtual double GetTickSize(double price, InstrumentData instrument, TickSizeType tickSizetype)
		{
			if (instrument == null)
			{
				return 1;
			}

			return instrument.GetTickSize(price, tickSizetype);
		}

		/// <summary>
		/// Rounds a trailing-stop value to the tick at price 0. A mismatch is only a warning that
		/// names the rounded value, never an error.
		/// </summary>
		private ValidationStatus CheckTrailingStopRounding(double value, InstrumentData instrument, out string message)
		{
			var status = ValidationStatus.Valid;
			message = "";

			if ((instrument != null) && instrument.IsValid && !value.IsNaNOrAutoSuggestPriceValue())
			{
				double unadjustedTickSize = GetTickSize(0, instrument, TickSizeType.Unrounded);
				double roundedTickSize = RoundPriceToTickSize(value, unadjustedTickSize);

				if (!MathHelper.AlmostEqual2(value, roundedTickSize, 10))
				{
					status = ValidationStatus.Warning;

					string roundedTickSizeString = Formatting.FormatOrderPrice(roundedTickSize, instrument);
					message = String.Format(CultureInfo.CurrentCulture, Strings.ValidationWarningPriceWillBeRoundedToTickSize1, roundedTickSizeString);
				}
			}

			return status;
		}

		/// <summary>
		/// PriceHelper.GetOrderPriceMarketRelation classifies the price as too far from or too
		/// close to the market. Stop orders get "must be above/below" wording, other orders "too
		/// far above/below". When the trade price type is Nonexistent, the "last market" variants
		/// are used. Returns false whenever a message was chosen.
		/// </summary>
		protected virtual bool CheckOrderPriceAgainstMarket(double p, BuySellType buySellType, OrderType orderType, double marketBidPrice, double marketAskPrice, PriceFactors maxInMarket, PriceFactors maxFromMarket, InstrumentData instrument, PriceType bidPriceType, PriceType askPriceType, out string message)
		{
			bool ok = true;
			message = "";

			PriceMarketLevel priceMarketLevel;
			PriceMarketRelation priceMarketRelation = PriceHelper.GetOrderPriceMarketRelation(p, buySellType, orderType, instrument.Type, marketBidPrice, marketAskPrice, maxInMarket, maxFromMarket, PriceHelper.GetOrderDefaultTickSize(instrument), out priceMarketLevel);

			string messageFormat = null;
			var tradePriceType = PriceHelper.GetTradePriceType(buySellType, orderType, instrument.Type, bidPriceType, askPriceType);
			if (priceMarketRelation == PriceMarketRelation.TooFarFromMarket)
			{
				if (TradeHelper.IsStopOrder(orderType))
				{
					if (tradePriceType == PriceType.Nonexistent)
					{
						messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceMustBeBelowLastMarket1 : Strings.ValidationWarningOrderPriceMustBeAboveLastMarket1;
					}
					else
					{
						messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceMustBeBelowMarket1 : Strings.ValidationWarningOrderPriceMustBeAboveMarket1;
					}
					ok = false;
				}
				else
				{
					if (tradePriceType == PriceType.Nonexistent)
					{
						messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceTooFarAboveLastMarket1 : Strings.ValidationWarningOrderPriceTooFarBelowLastMarket1;
					}
					else
					{
						messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceTooFarAboveMarket1 : Strings.ValidationWarningOrderPriceTooFarBelowMarket1;
					}
					ok = false;
				}
			}
			else if (priceMarketRelation == PriceMarketRelation.TooCloseToMarket)
			{
				if (tradePriceType == PriceType.Nonexistent)
				{
					messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceTooFarAboveLastMarket1 : Strings.ValidationWarningOrderPriceTooFarBelowLastMarket1;
				}
				else
				{
					messageFormat = (priceMarketLevel == PriceMarketLevel.AboveMarket) ? Strings.ValidationWarningOrderPriceTooFarAboveMarket1 : Strings.ValidationWarningOrderPriceTooFarBelowMarket1;
				}
				ok = false;
			}

			// The reference price in the message comes from a different PriceHelper method
			// depending on whether the price was too close or too far.
			if (messageFormat != null)
			{
				double priceToTrail;
				if (priceMarketRelation == PriceMarketRelation.TooCloseToMarket)
				{
					priceToTrail = PriceHelper.GetTradePriceBasedOnTFFMValidation(buySellType, orderType, instrument.Type, marketBidPrice, marketAskPrice);
				}
				else
				{
					priceToTrail = PriceHelper.GetTradePrice(buySellType, orderType, instrument.Type, marketBidPrice, marketAskPrice);
				}

				string str = Formatting.FormatOrderPrice(priceToTrail, instrument);
				message = String.Format(messageFormat, str);
			}

			return ok;
		}

		/// <summary>
		/// A buy stop-limit needs a limit above the stop, and a sell stop-limit needs one below.
		/// For example, a buy with stop 100 and limit 99 fails, and so does a limit equal to the
		/// stop.
		/// </summary>
		private static bool CheckStopLimitPrice(InstrumentData instrument, BuySellType buySell, double stopPrice, double stopLimitPrice, out string message)
		{
			bool ok = true;
			message = "";

			string messageFormat = null;
			if ((buySell == BuySellType.Buy) && (stopLimitPrice <= stopPrice))
			{
				messageFormat = Strings.ValidationErrorStopLimitPriceMustBeAboveStopPrice1;
			}
			else if ((buySell == BuySellType.Sell) && (stopLimitPrice >= stopPrice))
			{
				messageFormat = Strings.ValidationErrorStopLimitPriceMustBeBelowStopPrice1;
			}

			if (messageFormat != null)
			{
				ok = false;

				// The message names the formatted stop price only for a valid instrument;
				// otherwise a generic message is used.
				if ((instrument != null) && instrument.IsValid)
				{
					string str = Formatting.FormatOrderPrice(stopPrice, instrument);
					message = string.Format(CultureInfo.CurrentCulture, messageFormat, str);
				}
				else
				{
					message = Strings.ErrorStopLimitPriceOnWrongSideOfStopPrice;
				}
			}

			return ok;
		}

		/// <summary>
		/// A NaN, auto-suggest or infinite price is an error. Unless zero or negative prices are
		/// allowed, the price must be at least one tick, using the multi-leg tick for multi-leg
		/// orders; a non-positive price is also an error.
		/// </summary>
		private ValidationStatus CheckOrderPrice(InstrumentData instrument, OrderParameters orderParameters, OrderValidationOptions orderValidationOptions, out string message)
		{
			var status = ValidationStatus.Valid;
			message = "";

			if (orderParameters.OrderPrice.IsNaNOrAutoSuggestPriceValue() || double.IsInfinity(orderParameters.OrderPrice))
			{
				status = ValidationStatus.Error;
				message = Strings.ErrorValueIsInvalid;
			}
			else if ((instrument != null) && instrument.IsValid && ((orderValidationOptions & OrderValidationOptions.SkipZeroAndNegativePricesValidation) == 0) && !instrument.CanTradeZeroAndNegativePrices)
			{
				double unadjustedTickSize = GetTickSize(0, instrument, (orderValidationOptions & OrderValidationOptions.OrderIsMultiLeggedOrder) != 0 ? TickSizeType.MultiLegged : TickSizeType.Unrounded);
				if (orderParameters.OrderPrice < unadjustedTickSize)
				{
					status = ValidationStatus.Error;
					string tickSize = Formatting.FormatOrderPrice(unadjustedTickSize, instrument);
					message = String.Format(Strings.ValidationErrorOrderPriceMustBeXOrGreater1, tickSize);
				}
				else if (orderParameters.OrderPrice <= 0d)
				{
					status = ValidationStatus.Error;
					message = Strings.ErrorValueMustBePositive;
				}
			}

			return status;
		}

		#endregion // General Validation

		#region Pretrade disclaimer validation

		/// <summary>
		/// Set once by Create. A validator built with new instead of Create leaves it null, which
		/// ValidatePreTradeDisclaimers treats like no rules.
		/// </summary>
		private ICollection<PreTradeDisclaimerRule> PreTradeDisclaimerRules { get; set; }

		private void ValidatePreTradeDisclaimers(TradeParameters tradeParameters, TradeValidationData validationData, ValidationResult result)
		{
			ValidatePreTradeDisclaimers(tradeParameters.Amount, tradeParameters.BuySell, validationData, result);
		}

		/// <summary>
		/// Orders that represent a position get no disclaimers at all.
		/// </summary>
		private void ValidatePreTradeDisclaimers(OrderParameters orderParameters, OrderValidationData validationData, ValidationResult result)
		{
			if ((validationData.Options & OrderValidationOptions.OrderRepresentsPosition) == OrderValidationOptions.OrderRepresentsPosition)
			{
				// for orders represnting position, do not attempt to show any pretrade validation
				return;
			}

			ValidatePreTradeDisclaimers(orderParameters.Amount, orderParameters.BuySell, validationData, result);
		}

		/// <summary>
		/// Repeats the show conditions used in Create and adds the stricter instrument match and,
		/// for ExposureIncreaseOnly rules, the exposure test. Matching rules are added as
		/// disclaimers, not validation entries.
		/// </summary>
		private void ValidatePreTradeDisclaimers(double amount, BuySellType buySell, TradeValidationData validationData, ValidationResult result)
		{
			// no rules -> no sense to validate for pretrade disclaimers

			if (PreTradeDisclaimerRules == null || PreTradeDisclaimerRules.Count == 0)
			{
				return;
			}

			if (validationData.Instrument == null || !validationData.Instrument.IsValid)
			{
				// no valid instrument; cannot validate anything for individual rules, so do not add disclaimers
				return;
			}

			foreach (PreTradeDisclaimerRule disclaimer in PreTradeDisclaimerRules)
			{
				// rule dependent on instrument type?

				if (IsPreTradeRuleInstrumentMatch(disclaimer, validationData.Instrument))
				{
					if (disclaimer.ShowAlways || ((disclaimer.TradesNeeded > 0) && (disclaimer.TradesAfterSigningOff < disclaimer.TradesNeeded)) || ((disclaimer.TradesNeeded == 0) && (!disclaimer.SignedOff)))
					{
						if (!disclaimer.ExposureIncreaseOnly || IncreaseExposure(validationData.NetPosition, amount, buySell))
						{
							// pretrade disclaimer should be checked and shown
							result.AddDisclaimer(disclaimer);
						}
					}
				}
			}
		}

		#endregion // Pretrade disclaimer validation

		/// <summary>
		/// A callback, when set, fully replaces the bitmask test; otherwise any shared bit with the
		/// supported mask is enough.
		/// </summary>
		protected virtual bool IsSupportedInstrumentType(InstrumentTypes instrumentType, TradeValidationData validationData)
		{
			if (validationData.InstrumentTypeCallback != null)
			{
				return validationData.InstrumentTypeCallback(instrumentType);
			}

			return 0 != (validationData.SupportedInstrumentTypes & instrumentType);
		}

		/// <summary>
		/// A null list of supported order types means no order type is supported.
		/// </summary>
		private static bool IsSupportedOrderType(OrderType orderType, OrderType[] supportedOrderTypes)
		{
			return supportedOrderTypes != null && supportedOrderTypes.Any(ot => ot == orderType);
		}

		/// <summary>
		/// A null list of supported durations means no duration is supported.
		/// </summary>
		private static bool IsSupportedOrderDuration(DurationType orderDuration, DurationType[] supportedOrderDurations)
		{
			return supportedOrderDurations != null && supportedOrderDurations.Any(dt => dt == orderDuration);
		}

		/// <summary>
		/// Returns NaN instead of zero for non-positive input. Comparisons with NaN are false, so
		/// callers add no minimum-value error for it.
		/// </summary>
		protected static double NominalValue(double price, double amount, double priceToContractFactor)
		{
			double value;
			if (price > 0 && amount > 0)
			{
				value = priceToContractFactor * price * amount;
			}
			else
			{
				value = double.NaN;
			}

			return value;
		}

		/// <summary>
		/// Falls back to the instrument's figure size when no positive factor is supplied.
		/// </summary>
		protected static double PriceToContractFactor(TradeValidationData validationData, InstrumentData instrument)
		{
			// Returns the calculated price-to-contract-factor from price and tick size if available
			// if not, instrument figure size is used.

			if (validationData.PriceToContractFactor > 0)
			{
				return validationData.PriceToContractFactor;
			}

			return instrument.FigureSize;
		}

		private static double RoundPriceToTickSize(double price, double tickSize)
		{
			return Rounding.RoundPriceToTickSize(price, tickSize);
		}

		/// <summary>
		/// Default message; derived validators can build one from the format, factor, tick size and
		/// price passed in.
		/// </summary>
		protected virtual string GetMinimumLotSizeErrormessage(InstrumentData instrument, AmountInputFormat amountValueFormat, double priceFactor, double tickSize, double price)
		{
			return Strings.ValidationErrorAmountIsBelowMinimumSize;
		}

		protected virtual string GetMinimumValueErrorMessage(InstrumentData instrument, double minAmount, AmountInputFormat amountValueFormat, double priceFactor, double tickSize, double price)
		{
			return String.Format(Strings.ValidationErrorValueMustBeXOrGreater1, Formatting.FormatAmount(minAmount));
		}

		/// <summary>
		/// Base validators reject position build-up for every instrument.
		/// </summary>
		protected virtual bool SupportsPositionBuildUp(InstrumentData instrument)
		{
			return false;
		}

		/// <summary>
		/// Trades test the close-position amount; orders test their order amount.
		/// </summary>
		protected virtual bool TradeMatchesExposure(TradeValidationData validationData, TradeParameters tradeParameters)
		{
			return MatchesExposure(validationData.NetPosition, validationData.Account, tradeParameters.ClosePositionAmount, tradeParameters.BuySell);
		}

		protected virtual bool OrderMatchesExposure(OrderValidationData validationData, OrderParameters orderParameters)
		{
			return MatchesExposure(validationData.NetPosition, validationData.Account, orderParameters.Amount, orderParameters.BuySell);
		}

		/// <summary>
		/// Applies only to exposure-netted accounts with a valid net position. The trade matches
		/// when the signed amount brings the overall net to exactly zero. Without a definite side,
		/// either sign may match.
		/// </summary>
		public static bool MatchesExposure(NetPosition netPosition, Account account, double amount, BuySellType buySell)
		{

			if (account == null || account.NettingMode != PositionNettingMode.Exposure || netPosition == null || !netPosition.IsValid)
			{
				return false;
			}

			if (buySell == BuySellType.Buy || buySell == BuySellType.Sell)
			{
				return (netPosition.Overall + AmountHelper.SignedAmount(amount, buySell)) == 0;
			}

			return (netPosition.Overall + AmountHelper.SignedAmount(amount, BuySellType.Buy)) == 0 || (netPosition.Overall + AmountHelper.SignedAmount(amount, BuySellType.Sell)) == 0;
		}


		/// <summary>
		/// Non-positive amounts never increase exposure, and an unknown net position counts as an
		/// increase. With a side, a flat position, the same sign, or crossing to the other side
		/// counts. For example, net 100 plus a signed amount of -150 gives -50; signs 1 and -1 sum
		/// to 0, so it counts.
		/// </summary>
		private static bool IncreaseExposure(NetPosition netPosition, double amount, BuySellType buySell)
		{
			if (amount <= 0)
			{
				return false;
			}

			// NOTE: unknown net position consider position as increaased for now
			if (netPosition == null)
			{
				return true;
			}

			if (buySell == BuySellType.Buy || buySell == BuySellType.Sell)
			{
				// increase exposure is defined as increase of position in the direction of the trade
				amount = AmountHelper.SignedAmount(amount, buySell);
				return (Math.Sign(netPosition.Overall) == Math.Sign(amount)) || (Math.Sign(netPosition.Overall) == 0) || ((Math.Sign(netPosition.Overall) + Math.Sign(netPosition.Overall + amount)) == 0);
			}

			// convenient check, but this code will probably never be reached
			amount = AmountHelper.SignedAmount(amount, BuySellType.Buy);
			if ((Math.Sign(netPosition.Overall) == Math.Sign(amount)) || (Math.Sign(netPosition.Overall) == 0) || ((Math.Sign(netPosition.Overall) + Math.Sign(netPosition.Overall + amount)) == 0))
			{
				return true;
			}
			amount = AmountHelper.SignedAmount(amount, BuySellType.Sell);
			return (Math.Sign(netPosition.Overall) == Math.Sign(amount)) || (Math.Sign(netPosition.Overall) == 0) || ((Math.Sign(netPosition.Overall) + Math.Sign(netPosition.Overall + amount)) == 0);
		}

		/// <summary>
		/// Unlike the filter in Create, every bit of the instrument type must lie within the rule's
		/// compatible types, and the rule must also accept the instrument's subtype.
		/// </summary>
		private static bool IsPreTradeRuleInstrumentMatch(PreTradeDisclaimerRule rule, InstrumentData instrument)
		{
			return ((rule.CompatibleInstruments == InstrumentTypes.None) || ((rule.CompatibleInstruments & instrument.Type) == instrument.Type)) && rule.IsCompatibleSubTypes(instrument.SubType);
		}
	}
}
