/*
 * Event data for a payment check: an amount and currency, the translated amount and currency, two
 * rates and a commission, held as an immutable set of values.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    [Serializable]
    public class CheckPaymentCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Every value is set only here; the private setters keep an instance unchanged after it is
        /// created.
        /// </summary>
        public CheckPaymentCompletedEventArgs(double amount, string currency, double translatedAmount,
            string translatedCurrency, double rate, double uncutRate, double commission)
        {
            Amount = amount;
            Currency = currency;
            TranslatedAmount = translatedAmount;
            TranslatedCurrency = translatedCurrency;
            Rate = rate;
            UncutRate = uncutRate;
            Commission = commission;
        }

        public double Amount { get; private set; }
        public string Currency { get; private set; }
        public double TranslatedAmount { get; private set; }
        public string TranslatedCurrency { get; private set; }
        public double Rate { get; private set; }
        public double UncutRate { get; private set; }
        public double Commission { get; private set; }
    }
}
