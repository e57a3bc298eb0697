/*
 * Formats profit or loss amounts as currency text. One class uses the base currency of the client
 * or account, the other the instrument currency. For a currency without decimals, the value is
 * rounded to a whole number before formatting and that fact is passed to FormatCurrency. NaN gives
 * null.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation
{
    internal class ProfitLossBaseCurrencyFormatterWithDecimals : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double profitLoss, IPositionModelItem modelItem)
        {
            if (double.IsNaN(profitLoss))
                return null;

            // In all-accounts mode the client's base currency is used, otherwise the account's;
            // e.g. 1234.56 in a currency without decimals is rounded to 1235 first.
            var currencyCode = modelItem.IsInAllAccountsMode ? modelItem.ClientBaseCurrencyCode : modelItem.AccountBaseCurrencyCode;
            var currencyHasDecimals = CurrencyHelper.CurrencyHasDecimals(currencyCode);

            if (!currencyHasDecimals)
            {
                profitLoss = Rounding.RoundToDecimals(profitLoss, 0);
            }

            var text = Formatting.FormatCurrency(profitLoss, currencyCode, !currencyHasDecimals);
            return text;
        }
    }

    internal class ProfitLossFormatterWithDecimals : PositionPropertyFormatter<double>
    {
        protected override object FormatValue(double profitLoss, IPositionModelItem modelItem)
        {
            if (double.IsNaN(profitLoss))
                return null;

            var currencyCode = modelItem.InstrumentCurrencyCode;
            var currencyHasDecimals = CurrencyHelper.CurrencyHasDecimals(currencyCode);

            if (!currencyHasDecimals)
            {
                profitLoss = Rounding.RoundToDecimals(profitLoss, 0);
            }

            var text = Formatting.FormatCurrency(profitLoss, modelItem.InstrumentCurrencyCode, !currencyHasDecimals);
            return text;
        }
    }
}
