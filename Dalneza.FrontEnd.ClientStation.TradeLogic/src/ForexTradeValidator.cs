/*
 * Adds forex-specific checks on top of the TradeValidator base. Each override first runs the base
 * version, then appends errors or warnings to the shared ValidationResult, keyed by the name of
 * the field they concern. Trade checks branch on instrument type into spot, forward and forex
 * option rules: large amounts, forward dates, put/call type, strike, barriers and expiry. Order
 * checks cover guaranteed stop size and the IOC duration rules tied to the DMA and Pinned price
 * attributes. Value checks compare nominal value with the minimum commission and the amount with
 * available liquidity, while private helpers test contract size, decimal rounding and tick size
 * and hand back a message for the caller to record.
 */
using System;
using System.Globalization;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Keeps no fields, so every check depends only on the parameters, market data and validation
	/// data passed in on each call.
	/// </summary>
	public class ForexTradeValidator : TradeValidator
	{
		/// <summary>
		/// Problems are recorded as entries in result, not thrown. Nothing beyond the base checks
		/// runs unless the instrument is tradable, a contract is present and validationData is a
		/// ForexTradeValidationData.
		/// </summary>
		public override void ValidateTrade(TradeParameters tradeParameters, TradeValidationMarketData marketData, TradeValidationData validationData, ref ValidationResult result)
		{
			// Runs first, so base entries come before the forex entries in result.
			base.ValidateTrade(tradeParameters, marketData, validationData, ref result);

			var instrument = validationData.Instrument;
			// A nonzero ClosePositionId marks a close. Closes and trades that match the exposure
			// skip the strike tick-size check, the single-barrier rounding and spot-distance
			// checks, and the range barrier tick check below.
			bool isClosePosition = (tradeParameters.ClosePositionId != 0);
			bool tradeMatchesExposure = TradeMatchesExposure(validationData, tradeParameters);

			var forexTradeValidationData = validationData as ForexTradeValidationData;

			if (instrument != null && instrument.IsTradable && tradeParameters != null &&
				validationData.Contract != null && forexTradeValidationData != null)
			{
				// Spot is tested as a flag, so any type that includes the Spot bits takes this
				// branch. The large-amount flag becomes an error only when the price carries DMA
				// or Pinned.
				if ((instrument.Type & InstrumentTypes.Spot) == InstrumentTypes.Spot)
				{
					if (validationData.LargeOrderAmountError)
					{
						if ((marketData.PriceAttributes & PriceAttributes.DMA) != 0 ||
							(marketData.PriceAttributes & PriceAttributes.Pinned) != 0)
						{
							result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningLargeIocOrderUseOrders);
						}
					}
				}
				else if (instrument.Type == InstrumentTypes.Forward)
				{
					// For forwards a DMA price is an error in itself, so the forward date is
					// checked only when DMA is absent. The large-amount check is separate and
					// applies to Pinned prices.
					if ((marketData.PriceAttributes & PriceAttributes.DMA) != 0)
					{
						result.AddEntry(ValidationStatus.Error, "ForwardDate", Strings.ValidationErrorForwardNotOnDMAPrices);
					}
					else if (validationData.Contract.ForwardDate.Date < forexTradeValidationData.MinForwardDate ||
						validationData.Contract.ForwardDate.Type == ForwardDateType.None)
					{
						// Raised when the forward date is before the earliest allowed date or has
						// no date type.
						result.AddEntry(ValidationStatus.Error, "ForwardDate", Strings.ValidationErrorInvalidForwardDate);
					}

					if (validationData.LargeOrderAmountError)
					{
						if ((marketData.PriceAttributes & PriceAttributes.Pinned) != 0)
						{
							result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningLargeIocOrder);
						}
					}
				}
				else if(Instrument.IsForexOption(instrument.Type))
				{
					// Check contract size
					string contractSizeMessage;
					// Skipped for contracts without a positive ContractId.
					if (validationData.Contract.ContractId > 0 && forexTradeValidationData != null &&
						!CheckContractSize(tradeParameters.Amount, forexTradeValidationData.OptionContractSize, out contractSizeMessage))
					{
						result.AddEntry(ValidationStatus.Error, "Amount", contractSizeMessage);
					}

					// Check PutCallType
					if (!Enum.IsDefined(typeof(Mits2.Communication.PutCallType), validationData.Contract.PutCallType) ||
						(validationData.Contract.PutCallType == PutCallType.None &&
							(instrument.Type == InstrumentTypes.CallOption || instrument.Type == InstrumentTypes.BarrierIn || instrument.Type == InstrumentTypes.BarrierOut)) ||
						(validationData.Contract.PutCallType != PutCallType.None &&
							(instrument.Type == InstrumentTypes.Call || instrument.Type == InstrumentTypes.OutRange || instrument.Type == InstrumentTypes.Range)))
					{
						// The put/call type is rejected when it is not a defined enum value, when
						// it is None for CallOption, BarrierIn or BarrierOut, or when it is set
						// for Call, OutRange or Range.
						result.AddEntry(ValidationStatus.Error, "PutCallType", Strings.ValidationErrorInvalidForexOptionType);
					}

					// Only these four types are strike-checked. The else-if chain reports at most
					// one strike error, in this order: invalid, then not positive, then off the
					// tick size.
					if (instrument.Type == InstrumentTypes.CallOption ||
						instrument.Type == InstrumentTypes.Call || instrument.Type == InstrumentTypes.BarrierIn || instrument.Type == InstrumentTypes.BarrierOut)
					{
						// Values accepted by PriceHelper.IsNaNOrAutoSuggestPriceValue pass both
						// the invalid and the positive test.
						if ((Double.IsNaN(validationData.Contract.Strike) || Double.IsInfinity(validationData.Contract.Strike)) &&
							!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.Strike))
						{
							result.AddEntry(ValidationStatus.Error, "Strike", Strings.ErrorValueIsInvalid);
						}
						else if (validationData.Contract.Strike <= 0 &&
							!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.Strike))
						{
							result.AddEntry(ValidationStatus.Error, "Strike", Strings.ErrorValueMustBePositive);
						}
						else if (!(isClosePosition || tradeMatchesExposure))
						{
							string message;
							// The tick size is checked only for new exposure, not for closes or
							// trades that match the exposure.
							if (!CheckOptionStrikeTickSize(validationData.Contract.Strike, instrument, out message))
							{
								result.AddEntry(ValidationStatus.Error, "Strike", message);
							}
						}
					}

					// The XOR is true when exactly one barrier is missing, meaning NaN, infinite
					// or not above zero. Example: upper 0 and lower 1.1500 give true. Both
					// positive give false and the two-barrier branch runs; both missing also give
					// false.
					bool hasSingleSidedBarrier = ((instrument.Type == InstrumentTypes.BarrierIn || instrument.Type == InstrumentTypes.BarrierOut) &&
						((Double.IsNaN(validationData.Contract.UpperBarrier) || Double.IsInfinity(validationData.Contract.UpperBarrier) ||
							validationData.Contract.UpperBarrier <= 0) ^ (Double.IsNaN(validationData.Contract.LowerBarrier) ||
							Double.IsInfinity(validationData.Contract.LowerBarrier) || validationData.Contract.LowerBarrier <= 0)));

					if (hasSingleSidedBarrier)
					{
						// Uses the lower barrier unless it is missing, in which case the upper one
						// is the single barrier.
						var barrierPrice = validationData.Contract.LowerBarrier;
						if (Double.IsNaN(barrierPrice) || Double.IsInfinity(barrierPrice) || barrierPrice <= 0)
						{
							barrierPrice = validationData.Contract.UpperBarrier;
						}

						var forexMarketData = marketData as ForexTradeValidationMarketData;

						// The spot bounds widen the bid down by 0.5% and the ask up by 0.5%. A
						// zero bound means there is no usable spot price and turns the distance
						// test off. Example: bid 1.2000 and ask 1.2002 give 1.1940 and 1.206201.
						double minSpotPrice = 0;
						if (forexMarketData != null && forexMarketData.SpotBid > 0)
						{
							minSpotPrice = forexMarketData.SpotBid * 0.995;
						}
						double maxSpotPrice = 0;
						if (forexMarketData != null && forexMarketData.SpotAsk > 0)
						{
							maxSpotPrice = forexMarketData.SpotAsk * 1.005;
						}

						if ((Double.IsNaN(barrierPrice) || Double.IsInfinity(barrierPrice)) &&
							!PriceHelper.IsNaNOrAutoSuggestPriceValue(barrierPrice))
						{
							result.AddEntry(ValidationStatus.Error, "Barrier", Strings.ErrorValueIsInvalid);
						}
						else if (barrierPrice <= 0 &&
							!PriceHelper.IsNaNOrAutoSuggestPriceValue(barrierPrice))
						{
							result.AddEntry(ValidationStatus.Error, "Barrier", Strings.ErrorValueMustBePositive);
						}

						// Bad rounding only warns, while a barrier strictly inside the widened
						// spot band is an error. Both checks are skipped for closes and
						// exposure-matching trades.
						if (!(isClosePosition || tradeMatchesExposure))
						{
							string message;

							if (!CheckOptionBarrierPriceRounding(barrierPrice, instrument, out message))
							{
								result.AddEntry(ValidationStatus.Warning, "Barrier", message);
							}

							// With the example bounds, a barrier of 1.2000 lies between 1.1940 and
							// 1.2062 and is rejected, while 1.1900 passes.
							if (minSpotPrice > 0 && barrierPrice > minSpotPrice &&
								maxSpotPrice > 0 && barrierPrice < maxSpotPrice)
							{
								result.AddEntry(ValidationStatus.Error, "Barrier",
									String.Format(Strings.ValidationErrorValueMustBeAboveOrBelowSpotPrice2,
										Formatting.FormatStrikePrice(minSpotPrice, instrument),
										Formatting.FormatStrikePrice(maxSpotPrice, instrument)));
							}
						}
					}
					else
					{
						// Barrier types reach here only when both barriers are present or both are
						// missing. The checks need a positive UpperBarrier, so nothing is reported
						// when both are missing.
						if (instrument.Type == InstrumentTypes.BarrierIn || instrument.Type == InstrumentTypes.BarrierOut)
						{
							if (validationData.Contract.UpperBarrier > 0)
							{
								var forexMarketData = marketData as ForexTradeValidationMarketData;

								double minSpotPrice = 0;
								double maxSpotPrice = 0;

								if (forexMarketData != null && forexMarketData.SpotBid > 0)
								{
									minSpotPrice = forexMarketData.SpotBid * 0.995;
								}
								if (forexMarketData != null && forexMarketData.SpotAsk > 0)
								{
									maxSpotPrice = forexMarketData.SpotAsk * 1.005;
								}

								if ((Double.IsNaN(validationData.Contract.LowerBarrier) ||
									Double.IsInfinity(validationData.Contract.LowerBarrier)) &&
									!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.LowerBarrier))
								{
									result.AddEntry(ValidationStatus.Error, "LowerBarrier", Strings.ErrorValueIsInvalid);
								}
								else if (validationData.Contract.LowerBarrier <= 0 &&
									!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.LowerBarrier))
								{
									result.AddEntry(ValidationStatus.Error, "LowerBarrier", Strings.ErrorValueMustBePositive);
								}

								string message;

								// Unlike the single-barrier path, rounding here is checked even
								// for closes and exposure-matching trades.
								if (!CheckOptionBarrierPriceRounding(validationData.Contract.LowerBarrier, instrument, out message))
								{
									result.AddEntry(ValidationStatus.Warning, "LowerBarrier", message);
								}

								// The lower barrier must sit below bid*0.995 and the upper above
								// ask*1.005. With bid 1.2000, a lower barrier of 1.1950 exceeds
								// 1.1940 and fails.
								if (minSpotPrice > 0 && validationData.Contract.LowerBarrier > minSpotPrice)
								{
									result.AddEntry(ValidationStatus.Error, "LowerBarrier",
										String.Format(Strings.ValidationErrorValueMustBeBelowSpotPrice1,
											Formatting.FormatStrikePrice(minSpotPrice, instrument)));
								}

								if ((Double.IsNaN(validationData.Contract.UpperBarrier) ||
									Double.IsInfinity(validationData.Contract.UpperBarrier)) &&
									!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.UpperBarrier))
								{
									result.AddEntry(ValidationStatus.Error, "UpperBarrier", Strings.ErrorValueIsInvalid);
								}
								else if (validationData.Contract.UpperBarrier <= 0 &&
									!PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.UpperBarrier))
								{
									result.AddEntry(ValidationStatus.Error, "UpperBarrier", Strings.ErrorValueMustBePositive);
								}

								if (!CheckOptionBarrierPriceRounding(validationData.Contract.UpperBarrier, instrument, out message))
								{
									result.AddEntry(ValidationStatus.Warning, "UpperBarrier", message);
								}

								if (maxSpotPrice > 0 && validationData.Contract.UpperBarrier < maxSpotPrice)
								{
									result.AddEntry(ValidationStatus.Error, "UpperBarrier",
										String.Format(Strings.ValidationErrorValueMustBeAboveSpotPrice1,
											Formatting.FormatStrikePrice(maxSpotPrice, instrument)));
								}

								// The ordering test runs only when neither barrier is NaN or an
								// auto-suggest value. An equal pair such as 1.15 and 1.15 fails,
								// and the message goes under both field names so that both inputs
								// are flagged.
								if (!(PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.LowerBarrier) ||
									PriceHelper.IsNaNOrAutoSuggestPriceValue(validationData.Contract.UpperBarrier)))
								{
									if (validationData.Contract.LowerBarrier >= validationData.Contract.UpperBarrier)
									{
										message = Strings.ValidationErrorLowerBarrierGreaterThanUpper;
										result.AddEntry(ValidationStatus.Error, "LowerBarrier", message);
										result.AddEntry(ValidationStatus.Error, "UpperBarrier", message);
									}
								}
							}
						}
						else if (instrument.Type == InstrumentTypes.Range || instrument.Type == InstrumentTypes.OutRange)
						{
							if (!(isClosePosition || tradeMatchesExposure))
							{
								// Range and OutRange get a tick-size check on one barrier only:
								// the lower one, or the upper one when the lower is missing.
								double price = validationData.Contract.LowerBarrier;
								if (Double.IsNaN(price) || Double.IsInfinity(price) || price <= 0)
								{
									price = validationData.Contract.UpperBarrier;
								}

								string message;
								if (!CheckOptionBarrierTickSize(price, instrument, out message))
								{
									result.AddEntry(ValidationStatus.Error, "Barrier", message);
								}
							}
						}
					}

					// DateTime comparison ignores Kind, so this compares the local calendar date
					// with the expiry. An unset expiry (MinValue) is skipped; an expiry of
					// yesterday fails and an expiry of today passes.
					var today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);
					if (validationData.Contract.ExpiryDate != DateTime.MinValue && today.Date > validationData.Contract.ExpiryDate)
					{
						result.AddEntry(ValidationStatus.Error, "ExpiryDate", Strings.ValidationErrorOrderExpiryDateTooSoon);
					}
				}
			}
		}

		/// <summary>
		/// Any amount is accepted when contractSize is 1 or less. Otherwise the amount must be at
		/// least one contract and a whole number of contracts, within the tolerance
		/// MathHelper.AlmostEqual2 applies. Example: size 100000 with amount 200000 gives 2 and
		/// passes, while 250000 gives 2.5 and 50000 gives 0.5, and both fail with the formatted
		/// size in the message.
		/// </summary>
		private bool CheckContractSize(double amount, double contractSize, out string message)
		{
			message = "";

			bool ok = true;
			if (contractSize > 1)
			{
				double nrContracts = amount / contractSize;
				double nearestInt = Rounding.Round(nrContracts);

				if (nrContracts < 1 || !MathHelper.AlmostEqual2(nrContracts, nearestInt, 2))
				{
					ok = false;

					var contractSizeText = Formatting.FormatAmount(contractSize, false, null);
					message = String.Format(CultureInfo.CurrentCulture, Strings.ValidationErrorAmountNotRoundedToContractSize1, contractSizeText);
				}
			}

			return ok;
		}

		/// <summary>
		/// Order counterpart of ValidateTrade: the base checks run first, then the forex checks run
		/// only for a valid instrument with ForexOrderValidationData.
		/// </summary>
		public override void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ref ValidationResult result)
		{
			base.ValidateOrder(orderParameters, marketData, validationData, ref result);

			ForexOrderValidationData forexValidationData = validationData as ForexOrderValidationData;
			var instrument = validationData.Instrument;
			if (instrument != null && instrument.IsValid && forexValidationData != null)
			{
				// Maximum guaranteed stop orders
				if ((marketData.PriceAttributes & PriceAttributes.DMA) == 0 &&
					TradeHelper.IsBaseStopOrderType(OrderType.Stop, orderParameters.OrderType) &&
					forexValidationData.MaxGuaranteedStopOrderSize > 0 &&
					orderParameters.Amount > forexValidationData.MaxGuaranteedStopOrderSize)
				{
					// The guaranteed stop size limit applies only without a DMA price, only to
					// stop-based order types and only when a positive limit is set. The message is
					// added under both Amount and OrderType.
					var message = String.Format(CultureInfo.CurrentCulture, Strings.ErrorMaxGuaranteedStopOrdersSize2,
						Formatting.FormatAmount(forexValidationData.MaxGuaranteedStopOrderSize, false, null),
						instrument.Symbol);
					result.AddEntry(ValidationStatus.Error, "Amount", message);
					result.AddEntry(ValidationStatus.Error, "OrderType", message);
				}

				if ((instrument.Type & InstrumentTypes.Spot) == InstrumentTypes.Spot)
				{
					if (instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.IOC)
					{
						// An IOC spot order is refused when the price has neither DMA nor Pinned,
						// when the order is in an OCO or OUO relation, or when it is a limit order
						// PriceHelper does not treat as aggressive against the current bid and
						// ask. Whether DMA is set picks the message. Otherwise only the
						// large-amount flag is reported.
						if (((marketData.PriceAttributes & PriceAttributes.DMA) == 0 &&
							(marketData.PriceAttributes & PriceAttributes.Pinned) == 0) ||
							orderParameters.OrderRelation == OpenOrderRelation.OCO ||
							orderParameters.OrderRelation == OpenOrderRelation.OUO ||
							(!TradeHelper.IsMarketOrder(orderParameters.OrderType) &&
								!PriceHelper.IsAggressiveLimitOrder(orderParameters.BuySell, orderParameters.OrderType, orderParameters.OrderPrice,
								marketData.BidPrice, marketData.AskPrice,
								instrument.GetTickSize(orderParameters.OrderPrice, TickSizeType.Order))))
						{
							if ((marketData.PriceAttributes & PriceAttributes.DMA) != 0)
							{
								result.AddEntry(ValidationStatus.Error, "OrderDuration",
									String.Format(Strings.ValidationErrorMustNotUseDurationTypeForNonDMA1,
										StringHelper.GetString(orderParameters.OrderDuration.Duration)));
							}
							else
							{
								result.AddEntry(ValidationStatus.Error, "OrderDuration",
									String.Format(Strings.ValidationErrorMustNotUseDurationTypeForex1,
										StringHelper.GetString(orderParameters.OrderDuration.Duration)));
							}
						}
						else
						{
							if (validationData.LargeOrderAmountError)
							{
								result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningLargeIocOrderUseOrders);
							}
						}
					}
					else
					{
						// A non-IOC spot order that would qualify for DMA is told to use IOC
						// instead. It qualifies with a DMA price, no OCO or OUO relation, and a
						// market or aggressive limit order type.
						bool isDMAOrder = ((marketData.PriceAttributes & PriceAttributes.DMA) != 0 &&
							orderParameters.OrderRelation != OpenOrderRelation.OCO &&
							orderParameters.OrderRelation != OpenOrderRelation.OUO &&
							(TradeHelper.IsMarketOrder(orderParameters.OrderType) ||
								PriceHelper.IsAggressiveLimitOrder(orderParameters.BuySell, orderParameters.OrderType, orderParameters.OrderPrice,
									marketData.BidPrice, marketData.AskPrice,
									instrument.GetTickSize(orderParameters.OrderPrice, TickSizeType.Order))));
						if (isDMAOrder && orderParameters.OrderDuration.Duration != DurationType.IOC)
						{
							result.AddEntry(ValidationStatus.Error, "OrderDuration",
								String.Format(Strings.ValidationErrorMustUseDurationTypeForDMA1, StringHelper.GetString(DurationType.IOC)));
						}
					}
				}
				else if ((instrument.Type & InstrumentTypes.Forward) == InstrumentTypes.Forward)
				{
					if (instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.IOC)
					{
						// Forwards qualify on the Pinned attribute rather than on DMA. DMA only
						// selects which refusal message is shown.
						bool isDMAOrder = (((marketData.PriceAttributes & PriceAttributes.Pinned) != 0 &&
								orderParameters.OrderRelation != OpenOrderRelation.OCO &&
								orderParameters.OrderRelation != OpenOrderRelation.OUO &&
								(TradeHelper.IsMarketOrder(orderParameters.OrderType) ||
									PriceHelper.IsAggressiveLimitOrder(orderParameters.BuySell, orderParameters.OrderType, orderParameters.OrderPrice,
										marketData.BidPrice, marketData.AskPrice,
										instrument.GetTickSize(orderParameters.OrderPrice, TickSizeType.Order)))));

						if (!isDMAOrder)
						{
							if ((marketData.PriceAttributes & PriceAttributes.DMA) != 0)
							{
								result.AddEntry(ValidationStatus.Error, "OrderDuration",
									String.Format(Strings.ValidationErrorMustNotUseDurationTypeForNonDMA1,
										StringHelper.GetString(orderParameters.OrderDuration.Duration)));
							}
							else
							{
								result.AddEntry(ValidationStatus.Error, "OrderDuration",
									String.Format(Strings.ValidationErrorMustNotUseDurationTypeForex1,
										StringHelper.GetString(orderParameters.OrderDuration.Duration)));
							}
						}
						else
						{
							if (validationData.LargeOrderAmountError)
							{
								result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningLargeIocOrder);
							}
						}
					}
					else
					{
						// Non-IOC forward limit orders on a Pinned price must switch to IOC.
						// Unlike spot, market orders are not covered here.
						bool isDMALimitOrder = ((marketData.PriceAttributes & PriceAttributes.Pinned) != 0 &&
							TradeHelper.IsLimitOrder(orderParameters.OrderType));
						if (isDMALimitOrder && orderParameters.OrderDuration.Duration != DurationType.IOC)
						{
							// DMA limit orders must use duration IOC.
							result.AddEntry(ValidationStatus.Error, "OrderDuration",
								String.Format(Strings.ValidationErrorMustUseDurationTypeForDMA1, StringHelper.GetString(DurationType.IOC)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the base or this method reported anything. Because the base result
		/// short-circuits, the forex value checks run only when the base found nothing. Entries
		/// added here are detected by comparing the entry count before and after.
		/// </summary>
		protected override bool ValidateTradeValue(TradeParameters tradeParameters, TradeValidationMarketData marketData,
			TradeValidationData validationData, ValidationResult result)
		{
			if (base.ValidateTradeValue(tradeParameters, marketData, validationData, result))
			{
				return true;
			}

			var instrument = validationData.Instrument;
			if (instrument == null)
			{
				return false;
			}

			int count = result.ValidationEntries?.Count ?? 0;

			var bidPrice = marketData.BidPrice;
			var askPrice = marketData.AskPrice;
			var forexValidationData = validationData as ForexTradeValidationData;

			// The minimum commission check applies only to position build-up that opens new
			// exposure. Nominal value is computed at both bid and ask, and either valid side below
			// the minimum raises one error.
			if (validationData.PositionBuildUp && instrument.MinimumCommissionOrderValue > 0 &&
				tradeParameters.ClosePositionId == 0 && !TradeMatchesExposure(validationData, tradeParameters))
			{
				var nominalValueBid = NominalValue(bidPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));
				var nominalValueAsk = NominalValue(askPrice, tradeParameters.Amount, PriceToContractFactor(validationData, instrument));

				if ((marketData.HasValidBidPrice &&
					nominalValueBid > 0 && nominalValueBid < instrument.MinimumCommissionOrderValue) ||
					(marketData.HasValidAskPrice &&
					nominalValueAsk > 0 && nominalValueAsk < instrument.MinimumCommissionOrderValue))
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimumCommission1,
						Formatting.FormatCurrency(instrument.MinimumCommissionOrderValue, instrument.Currency));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);
				}
			}

			// Liquidity is checked for spot on a DMA price, or for spot or forward on a Pinned
			// price. It is checked only when market orders use IOC and liquidity is known (not
			// NaN). Zero liquidity is an error; an amount above the available liquidity is a
			// warning.
			if (((((instrument.Type & InstrumentTypes.Spot) != 0 &&
					(marketData.PriceAttributes & PriceAttributes.DMA) != 0)) ||
				(((instrument.Type & (InstrumentTypes.Spot | InstrumentTypes.Forward)) != 0) &&
					(marketData.PriceAttributes & PriceAttributes.Pinned) != 0)) &&
				forexValidationData != null)
			{
				if (forexValidationData.MarketOrderDurationType == DurationType.IOC &&
					!Double.IsNaN(forexValidationData.AvailableLiquidity))
				{
					if (forexValidationData.AvailableLiquidity == 0)
					{
						result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationErrorNoLiquidity);
					}
					else if (tradeParameters.Amount > forexValidationData.AvailableLiquidity)
					{
						result.AddEntry(ValidationStatus.Warning, "Amount", Strings.ValidationWarningTotalAvailableLiquidityFullyFilled);
					}
				}
			}

			return result.ValidationEntries != null && result.ValidationEntries.Count > count;
		}

		/// <summary>
		/// Uses the same count-based return as ValidateTradeValue, but returns false without
		/// running any checks when prices are not valid.
		/// </summary>
		protected override bool ValidateOrderValue(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ValidationResult result)
		{
			if (base.ValidateOrderValue(orderParameters, marketData, validationData, result))
			{
				return true;
			}

			var instrument = validationData.Instrument;
			if (instrument == null || !marketData.HasValidPrices)
			{
				return false;
			}

			int count = result.ValidationEntries?.Count ?? 0;

			if (validationData.PositionBuildUp && instrument.MinimumCommissionOrderValue > 0 &&
				orderParameters.ClosePositionId == 0 && !OrderMatchesExposure(validationData, orderParameters))
			{
				// Nominal value uses the expected fill price, worked out from the order side, type
				// and price against bid and ask. For a non-market order the error is also attached
				// to OrderPrice, since the price feeds that value.
				var expectedFillPrice = PriceHelper.GetExpectedFillPrice(orderParameters.BuySell, orderParameters.OrderType, instrument.Type, 
					orderParameters.OrderPrice, marketData.BidPrice, marketData.AskPrice);
				var nominalValue = NominalValue(expectedFillPrice, orderParameters.Amount, PriceToContractFactor(validationData, instrument));

				if (nominalValue > 0 && nominalValue < instrument.MinimumCommissionOrderValue)
				{
					string message = String.Format(Strings.ValidationErrorOrderValueIsBelowMinimumCommission1,
						Formatting.FormatCurrency(instrument.MinimumCommissionOrderValue, instrument.Currency));
					result.AddEntryFormat(ValidationStatus.Error, "Amount", message);
					if (!TradeHelper.IsMarketOrder(orderParameters.OrderType))
					{
						result.AddEntryFormat(ValidationStatus.Error, "OrderPrice", message);
					}
				}
			}

			if ((instrument.Type & InstrumentTypes.Spot) == InstrumentTypes.Spot &&
				(marketData.PriceAttributes & PriceAttributes.DMA) != 0)
			{
				var forexValidationData = validationData as ForexOrderValidationData;
				if (forexValidationData != null)
				{
					// Liquidity is compared only for spot DMA orders that are market or aggressive
					// limit orders with IOC duration.
					bool isDMAOrder = TradeHelper.IsMarketOrder(orderParameters.OrderType) ||
							PriceHelper.IsAggressiveLimitOrder(orderParameters.BuySell, orderParameters.OrderType, orderParameters.OrderPrice,
								marketData.BidPrice, marketData.AskPrice,
								instrument.GetTickSize(orderParameters.OrderPrice, TickSizeType.Order));

					if (isDMAOrder && orderParameters.OrderDuration.Duration == DurationType.IOC &&
						!Double.IsNaN(forexValidationData.AvailableLiquidity))
					{
						if (forexValidationData.AvailableLiquidity == 0)
						{
							result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationErrorNoLiquidity);
						}
						else if (orderParameters.Amount > forexValidationData.AvailableLiquidity)
						{
							result.AddEntry(ValidationStatus.Warning, "Amount", Strings.ValidationWarningTotalAvailableLiquidityFullyFilled);
						}
					}
				}
			}

			return result.ValidationEntries != null && result.ValidationEntries.Count > count;
		}

		/// <summary>
		/// Forex options are accepted only with the TenAMNewYork expiration cut. Returns true when
		/// the base or this check added entries.
		/// </summary>
		protected override bool ValidateInstrument(TradeValidationData validationData, ValidationResult result)
		{
			if (base.ValidateInstrument(validationData, result))
			{
				return true;
			}

			var instrument = validationData.Instrument;
			int count = result.ValidationEntries?.Count ?? 0;

			if (Instrument.IsForexOption(instrument.Type) &&
				validationData.Contract.ExpirationCut != ExpirationCut.TenAMNewYork)
			{
				result.AddEntry(ValidationStatus.Error, "Instrument", Strings.ValidationErrorInvalidExpirationCut);
			}

			return result.ValidationEntries != null && result.ValidationEntries.Count > count;
		}

		protected override string GetValidationSource(TradeValidationData validationData)
		{
			// Maps an InvalidExpiration rejection to the field to highlight: ForwardDate for a
			// type equal to Forward, ExpiryDate for any type with an Options flag. Other reasons
			// fall back to the base mapping.
			var reason = validationData.LastTradeRejectReasonError;

			if (reason == RejectReason.InvalidExpiration)
			{
				var instrument = validationData.Instrument;

				if (instrument.Type == InstrumentTypes.Forward)
				{
					return "ForwardDate";
				}
				
				if ((instrument.Type & InstrumentTypes.Options) != 0)
				{
					return "ExpiryDate";
				}
			}

			return base.GetValidationSource(validationData);
		}

		/// <summary>
		/// Warns rather than fails: a barrier with more decimals than the instrument allows is
		/// reported with its rounded value. Example: with 4 decimals, 1.23456 becomes 1.2346. NaN
		/// or auto-suggest values and invalid instruments pass.
		/// </summary>
		private static bool CheckOptionBarrierPriceRounding(double price, InstrumentData instrument, out string message)
		{
			bool ok = true;
			message = "";
			if (instrument != null && instrument.IsValid && !PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
			{
				double roundedPrice = Rounding.RoundToDecimals(price, instrument.Decimals);

				if (!MathHelper.AlmostEqual2(price, roundedPrice, 10))
				{
					ok = false;
					var priceText = Formatting.FormatStrikePrice(roundedPrice, instrument);
					message = String.Format(CultureInfo.CurrentCulture, Strings.ValidationWarningPriceWillBeRoundedToTickSize1, priceText);
				}
			}

			return ok;
		}

		private static bool CheckOptionStrikeTickSize(double price, InstrumentData instrument, out string message)
		{
			return CheckPriceTickSize(price, instrument, TickSizeType.Strike, out message);
		}

		private static bool CheckOptionBarrierTickSize(double price, InstrumentData instrument, out string message)
		{
			return CheckPriceTickSize(price, instrument, TickSizeType.Barrier, out message);
		}

		/// <summary>
		/// Shared by the strike and barrier checks, which differ only in the tick size type.
		/// Example: with tick 0.0005, price 1.2347 is not a multiple, so the rounded price differs
		/// and the message names 0.0005, while 1.2345 passes.
		/// </summary>
		private static bool CheckPriceTickSize(double price, InstrumentData instrument, TickSizeType tickSizeType, out string message)
		{
			message = "";

			bool ok = true;

			if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
			{
				return ok;
			}

			double tickSize = instrument.GetTickSize(price, tickSizeType);
			double roundedPrice = Rounding.RoundPriceToTickSize(price, tickSize);

			if (!MathHelper.AlmostEqual2(price, roundedPrice, 10))
			{
				ok = false;
				message = String.Format(CultureInfo.CurrentCulture, Strings.ValidationErrorPriceMustBeRoundedToTickSize1, tickSize);
			}

			return ok;
		}
	}
}
