using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Stock validation adds only the market-order Day-duration rule to the base checks.
    /// </summary>
    public class StockTradeValidator : TradeValidator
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
            base.ValidateOrder(orderParameters, marketData, validationData, ref result);

            // Same rule as futures: a market order with any duration but Day gets errors on both
            // OrderType and OrderDuration.
            if (TradeHelper.IsMarketOrder(orderParameters.OrderType) && orderParameters.OrderDuration.Duration != DurationType.Day)
            {
                result.AddEntryFormat(ValidationStatus.Error, "OrderType", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
                result.AddEntryFormat(ValidationStatus.Error, "OrderDuration", Strings.ValidationErrorMarketOrdersMustBeDayOrders);
            }
        }

        /// <summary>
        /// This override ignores input format, price factor, tick size and price. The message
        /// always shows the instrument's MinimumLotSize as a plain amount.
        /// </summary>
        protected override string GetMinimumLotSizeErrormessage(InstrumentData instrument, AmountInputFormat inputFormat = AmountInputFormat.Default,
            double priceFactor = 0, double tickSize = 0, double price = -1)
        {
            return string.Format(Strings.ValidationErrorAmountIsBelowMinimumSize1, Formatting.FormatAmount(instrument.MinimumLotSize, false, null));
        }
    }
}
