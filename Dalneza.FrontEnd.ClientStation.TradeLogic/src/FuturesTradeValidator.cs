using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Adds futures rules on top of the base validation: market orders must be Day orders, and
    /// dated orders should not outlive the instrument.
    /// </summary>
    public class FuturesTradeValidator : TradeValidator
    {
        /// <summary>
        /// Validate the order parameters. Use this method to reject trades immediately, before sending them to the
        /// back end.
        /// </summary>
        /// <param name="orderParameters">Order parameters</param>
        /// <param name="marketData">Market data (if applicable) for the trade</param>
        /// <param name="validationData">Additional validation data</param>
        /// <param name="result">A result object. Use this to add entries (warnings, status OK, etc...)</param>
        public override void ValidateOrder(OrderParameters orderParameters, TradeValidationMarketData marketData, OrderValidationData validationData, ref ValidationResult result)
        {
            // Base checks run first, so their entries precede the futures-specific ones in result.
            base.ValidateOrder(orderParameters, marketData, validationData, ref result);

            if (TradeHelper.IsMarketOrder(orderParameters.OrderType) && orderParameters.OrderDuration.Duration != DurationType.Day)
            {
                // The same error is recorded against both fields so each input can be flagged.
                result.AddEntryFormat(ValidationStatus.Error, "OrderType", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
                result.AddEntryFormat(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
            }

            var instrument = validationData.Instrument;

            // This is checked only for Date durations on a valid instrument. It compares dates
            // only, so the same day as expiry passes.
            if (instrument != null && instrument.IsValid && orderParameters.OrderDuration.Duration == DurationType.Date)
            {
                if (orderParameters.OrderDuration.ExpiryDate.Date > instrument.ExpiryDate.Date)
                {
                    // This is a warning, not an error, so the order may still be submitted.
                    result.AddEntry(ValidationStatus.Warning, "OrderDuration", Strings.ValidationErrorOrderExpiryIsAfterInstrumentExpiry);
                }
            }
        }
    }
}
