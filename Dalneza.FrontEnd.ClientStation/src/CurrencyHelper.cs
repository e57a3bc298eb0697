using System;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Facts about currencies that the display of amounts needs.
    /// </summary>
    public static class CurrencyHelper
    {
        // ISO 4217 currencies whose minor unit is 0: their amounts are shown without decimals.
        private static readonly HashSet<string> s_currenciesWithoutDecimals = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "UYI", "VND", "VUV", "XAF", "XOF", "XPF"
        };

        /// <summary>
        /// False for currencies that have no minor unit (JPY, KRW...); true for all others, and for
        /// an unknown or empty currency code.
        /// </summary>
        public static bool CurrencyHasDecimals(string currencyCode)
        {
            if (string.IsNullOrEmpty(currencyCode))
                return true;
            return !s_currenciesWithoutDecimals.Contains(currencyCode.Trim());
        }
    }
}
