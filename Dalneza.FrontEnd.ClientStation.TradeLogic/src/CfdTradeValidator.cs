/*
 * Adds CFD-specific checks on top of the rules in the TradeValidator base class. It also rewords
 * minimum-size and minimum-value messages for the CFD instrument types. Each Validate method runs
 * the base checks first and then appends entries to the same ValidationResult. An IOC
 * (immediate-or-cancel) order must be aggressive and must not trip the large-amount error. Other
 * orders get a warning when their value is large. For options, the message-building helpers
 * convert the minimum amount into the user's amount input format, rounding up, before showing it.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation
{
    public class CfdTradeValidator : TradeValidator
    {
        public override void ValidateTrade(TradeParameters tradeParameters, TradeValidationMarketData marketData, TradeValidationData validationData, ref ValidationResult result)
        {
            // The base rules run first, so the entries below are added after whatever the base
            // already reported.
            base.ValidateTrade(tradeParameters, marketData, validationData, ref result);

            // A large amount is a hard error only for IOC trades. Otherwise the check falls
            // through to the softer large-value warning.
            if (validationData.LargeOrderAmountError && tradeParameters.Duration == DurationType.IOC)
            {
                result.AddEntry(ValidationStatus.Error, "Amount", Strings.ValidationWarningLargeIocOrderUseOrders);
            }
            else if (validationData.LargeOrderValueWarning)
            {
                result.AddEntry(ValidationStatus.Warning, "Amount", Strings.ValidationWarningLargeOrder);
            }
        }

        public override void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ref ValidationResult result)
        {
            base.ValidateOrder(orderParameters, marketData, validationData, ref result);

            // A market order with any duration other than DAY is rejected. The same message is
            // added for both OrderType and OrderDuration so that both inputs are flagged.
            if (TradeHelper.IsMarketOrder(orderParameters.OrderType) && orderParameters.OrderDuration.Duration != DurationType.DAY)
            {
                result.AddEntryFormat(ValidationStatus.Error, "OrderType", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
                result.AddEntryFormat(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
            }

            var instrument = validationData.Instrument;

            // A GTD order may not outlive its instrument. An instrument ExpiryDate equal to
            // DateTime.MinValue is treated as having no expiry, so the check is skipped for it.
            if (instrument != null && instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.GTD && orderParameters.OrderDuration.ExpiryDate > instrument.ExpiryDate && instrument.ExpiryDate > DateTime.MinValue)
            {
                result.AddEntry(ValidationStatus.Invalid, "OrderDuration", Strings.ValidationErrorOrderExpiryIsAfterInstrumentExpiry);
            }

            if (instrument != null && instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.IOC)
            {
                // An IOC order counts as aggressive only if all four of these hold: the price is
                // market-quoted, the instrument is a Future or Option, the order is not a Stop or
                // Trigger, and PriceHelper judges the limit aggressive against bid/ask using the
                // momentary tick size at the order price.
                var isAggressive =
                    (marketData.PriceAttributes & PriceAttributes.MarketQuoted) != 0 && (instrument.Type == InstrumentTypes.Future || instrument.Type == InstrumentTypes.Option) &&
                    !(orderParameters.OrderRelation == OpenOrderRelation.Stop || orderParameters.OrderRelation == OpenOrderRelation.Trigger) &&
                    PriceHelper.IsAggressiveLimitOrder(orderParameters.BuySell, orderParameters.OrderType,
                                                       orderParameters.OrderPrice, marketData.BidPrice,
                                                       marketData.AskPrice,
                                                       instrument.GetTickSize(orderParameters.OrderPrice,
                                                                              TickSizeType.Momentary));

                if (!isAggressive)
                {
                    result.AddEntry(ValidationStatus.Error, "OrderDuration",
                                    string.Format(Strings.ValidationErrorMustNotUseDurationType1,
                                                  StringHelper.GetString(orderParameters.OrderDuration.Duration)));
                    // Returns early so that a rejected IOC order gets no further amount messages.
                    return;
                }

                if (validationData.LargeOrderAmountError)
                {
                    result.AddEntry(ValidationStatus.Error, "Amount",
                                    Strings.ValidationWarningLargeIocOrderUseOrders);
                    // For an aggressive IOC order with no large-amount error, neither branch adds
                    // anything, so the large-value warning is never shown for it.
                    return;
                }
            }
            else if (validationData.LargeOrderValueWarning)
            {
                result.AddEntry(ValidationStatus.Warning, "Amount", Strings.ValidationWarningLargeOrder);
            }
        }

        protected override bool SupportsPositionBuildUp(InstrumentData instrument)
        {
            // Any non-null instrument supports position build-up here, regardless of its type.
            return instrument != null;
        }

        protected override string GetMinimumLotSizeErrormessage(InstrumentData instrument, AmountInputFormat inputFormat, double priceFactor, double tickSize, double price)
        {
            var message = string.Empty;
            // CfdOnStock shows the raw minimum lot size. Option converts it into the chosen input
            // format. Every other type gets the generic message with no number.
            switch (instrument.Type)
            {
                case InstrumentTypes.CfdOnStock:
                    message = string.Format(Strings.ValidationErrorAmountIsBelowMinimumSize1, Formatting.FormatAmount(instrument.MinimumLotSize));
                    break;
                case InstrumentTypes.Option:
                    message = FormatMessage(instrument, instrument.MinimumLotSize, inputFormat, priceFactor, tickSize, price);
                    break;
                default:
                    message = Strings.ValidationErrorAmountIsBelowMinimumSize;
                    break;
            }
            return message;
        }

        protected override string GetMinimumValueErrorMessage(InstrumentData instrument, double minAmount, AmountInputFormat inputFormat, double priceFactor, double tickSize, double price)
        {
            string message;
            // Only options get a custom minimum-value message. All other types keep the base
            // wording.
            switch (instrument.Type)
            {
                case InstrumentTypes.Option:
                    message = FormatMessage(instrument, minAmount, inputFormat, priceFactor, tickSize, price);
                    break;
                default:
                    message = base.GetMinimumValueErrorMessage(instrument, minAmount, inputFormat, priceFactor, tickSize, price);
                    break;
            }
            return message;
        }

        private static string FormatMessage(InstrumentData instrument, double minAmount, AmountInputFormat inputFormat, double priceFactor, double tickSize, double price)
        {
            string format;
            // Integer input shows the amount with its unit text. Tick and Nominal input show the
            // converted minimum. Any other format yields an empty message.
            switch (inputFormat)
            {
                case AmountInputFormat.Integer:
                    format = string.Format(Strings.ValidationErrorAmountIsBelowMinimumSize2, Formatting.FormatAmount(minAmount), UIHelper.GetUnitText(instrument, string.Empty, LabelFormat.None, false));
                    break;
                case AmountInputFormat.Tick:
                    var min = GetMinimum(minAmount, inputFormat, priceFactor, tickSize, price);
                    // A NaN minimum cannot be shown as a number, so the "minimum value unknown"
                    // text is used instead.
                    if (Double.IsNaN(min))
                    {
                        format = ClientStation.Strings.ValidationErrorMinimumValueUnknown;
                    }
                    else
                    {
                        format = string.Format(ClientStation.Strings.ValidationErrorXMustBeGreater2,
                                               string.Format(ClientStation.Strings.AmountCurrencyPerTick1, instrument.Currency),
                                               Formatting.FormatAmount(min));
                    }
                    break;
                case AmountInputFormat.Nominal:
                    min = GetMinimum(minAmount, inputFormat, priceFactor, tickSize, price);
                    if (Double.IsNaN(min))
                    {
                        format = ClientStation.Strings.ValidationErrorMinimumValueUnknown;
                    }
                    else
                    {
                        format = string.Format(ClientStation.Strings.ValidationErrorXMustBeGreater2,
                                               ClientStation.Strings.AmountNominalValue,
                                               Formatting.FormatAmount(min));
                    }
                    break;
                default:
                    format = "";
                    break;
            }
            return format;
        }

        /// <summary>
        /// Converts a minimum given in whole units into the target input format. Integer needs no
        /// conversion, and unsupported formats return NaN.
        /// </summary>
        private static double GetMinimum(double minAmount, AmountInputFormat inputFormat, double priceFactor, double tickSize, double price)
        {
            switch (inputFormat)
            {
                case AmountInputFormat.Integer:
                    return minAmount;
                case AmountInputFormat.Tick:
                    // Ceiling rounds the converted minimum up, so the displayed limit is never
                    // below the real one. For example, a converted 12.3 is shown as 13.
                    return Math.Ceiling(AmountHelper.Convert(minAmount, AmountInputFormat.Integer, inputFormat, priceFactor, tickSize, price, false));
                case AmountInputFormat.Nominal:
                    return Math.Ceiling(AmountHelper.Convert(minAmount, AmountInputFormat.Integer, inputFormat, priceFactor, tickSize, price, false));
                default:
                    return Double.NaN;
            }
        }
    }
}
