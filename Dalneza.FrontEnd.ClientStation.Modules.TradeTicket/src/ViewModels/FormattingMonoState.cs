/*
 * Forwards every call unchanged to the static Formatting methods or to string.Format and adds no
 * state or caching. The results therefore match direct calls to Formatting. Defaults for the
 * optional parameters come from the static type at the call site: a call through IFormatting uses
 * that interface's defaults, not the ones declared here.
 */
using System;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// <see cref="IFormatting"/> over the static <see cref="Formatting"/> methods, so the view
    /// models format through an instance that can be replaced.
    /// </summary>
    public class FormattingMonoState : IFormatting
    {
        public string FormatAmount(double value)
        {
            return Formatting.FormatAmount(value);
        }

        /// <summary>
        /// isDmaPrice and validity are passed on as given; omitting them here means false and
        /// PriceValidity.Valid.
        /// </summary>
        public string FormatMarketPrice(double value, InstrumentData instrument, bool isDmaPrice = false, PriceValidity validity = PriceValidity.Valid)
        {
            return Formatting.FormatMarketPrice(value, instrument, isDmaPrice, validity);
        }

        public string FormatOrderPrice(double value, InstrumentData instrument)
        {
            return Formatting.FormatOrderPrice(value, instrument);
        }

        public string FormatBasePrice(double value, InstrumentData instrument, PriceValidity validity = PriceValidity.Valid)
        {
            return Formatting.FormatBasePrice(value, instrument, validity);
        }

        public string FormatPrice(double value, int decimals)
        {
            return Formatting.FormatPrice(value, decimals);
        }

        public string GetInvalidPriceString(PriceValidity validity)
        {
            return Formatting.GetInvalidPriceString(validity);
        }

        public string FormatCurrency(double value, string currencyCode)
        {
            return Formatting.FormatCurrency(value, currencyCode);
        }

        public string FormatCurrency(double value, string currencyCode, bool hideDecimals)
        {
            return Formatting.FormatCurrency(value, currencyCode, hideDecimals);
        }

        public string FormatCurrency(double value, string currencyCode, bool hideDecimals, PriceValidity validity)
        {
            // Passes null for the argument between hideDecimals and validity, so this overload
            // never sets that argument.
            return Formatting.FormatCurrency(value, currencyCode, hideDecimals, null, validity);
        }

        public string FormatBorrowingCostCurrency(double value, string currencyCode, PriceValidity validity)
        {
            return Formatting.FormatBorrowingCostCurrency(value, currencyCode, validity);
        }

        public string FormatInterestCurrency(double value, string currencyCode, int decimals, CultureInfo culture, PriceValidity validity)
        {
            HorizontalAlignment alignment;
            // The alignment result is discarded; callers of IFormatting get only the string.
            return Formatting.FormatInterestCurrency(value, currencyCode, decimals, culture, validity, out alignment);
        }

        public string FormatInterestCurrency(double value, string currencyCode, PriceValidity validity)
        {
            HorizontalAlignment alignment;
            // The same applies here: the out alignment is dropped and only the text is returned.
            return Formatting.FormatInterestCurrency(value, currencyCode, validity, out alignment);
        }

        /// <summary>
        /// DateTimeFormatFlags.None is the default when the flags are omitted.
        /// </summary>
        public string FormatDate(DateTime date, DateTimeFormatFlags flags = DateTimeFormatFlags.None)
        {
            return Formatting.FormatDate(date, flags);
        }

        public string FormatPercent(double value, bool useSign)
        {
            return Formatting.FormatPercent(value, useSign);
        }

        public string FormatPercent(double value, int decimals, bool useSign)
        {
            return Formatting.FormatPercent(value, decimals, useSign);
        }

        public string Format(string format, object arg0)
        {
            // No format provider is given, so string.Format uses the current culture. A
            // placeholder index beyond the supplied arguments throws FormatException, and a null
            // format throws ArgumentNullException.
            return string.Format(format, arg0);
        }

        public string Format(string format, object arg0, object arg1)
        {
            return string.Format(format, arg0, arg1);
        }

        public string Format(string format, object arg0, object arg1, object arg2)
        {
            // Same rules with three arguments: "{3}" would throw FormatException, since only {0}
            // to {2} exist.
            return string.Format(format, arg0, arg1, arg2);
        }
    }
}
