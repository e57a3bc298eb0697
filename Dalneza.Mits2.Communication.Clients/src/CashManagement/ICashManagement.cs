/*
 * Defines the cash management contract for validating and executing payments, refreshing exchange
 * rates, querying withdrawal limits and loading cash currencies. Each request method returns a
 * bool, and its result is handed to the matching completed or failed event, so a handler has to be
 * attached before a call to see that call's outcome.
 */
using System;
using System.Data;

namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Payment kinds passed to GetMaxWithdrawal; None is the zero default.
    /// </summary>
    public enum PaymentType : byte
    {
        None = 0,
        ExternalBank = 1,
        InterAccount = 2,
        CreditCard = 3,
    }

    // ReSharper disable once InconsistentNaming
    public interface ICashManagement : IDisposable
    {
        bool ValidatePayment(Payment payment);
        bool ExecuteExternalPayment(ExternalBankPayment payment);
        bool ExecuteInternalPayment(InterAccountPayment accountPayment);
        /// <summary>
        /// The rate arrives through ExchangeRateUpdated, and a failure through GetFxRateFailed.
        /// </summary>
        bool RefreshExchangeRate(string primaryCurrency, string secondaryCurrency, string accountId);
        bool GetMaxWithdrawal(PaymentType paymentType, string fromAccountId, string toAccountId);
        bool RefreshCashCurrencies();
        DataTable CashCurrencies { get; }

        event EventHandler<CheckPaymentCompletedEventArgs> CheckPaymentCompleted;
        event EventHandler<CheckPaymentFailedEventArgs> CheckPaymentFailed;
        event EventHandler<ReservePaymentCompletedEventArgs> ReservePaymentCompleted;
        event EventHandler<PaymentActionFailedEventArgs> ReservePaymentFailed;
        event EventHandler ExecutePaymentCompleted;
        event EventHandler<PaymentActionFailedEventArgs> ExecutePaymentFailed;
        event EventHandler<ExchangeRateUpdatedEventArgs> ExchangeRateUpdated;
        event EventHandler<PaymentActionFailedEventArgs> GetFxRateFailed;
        event EventHandler<MaxWithdrawalEventArgs> GetMaxWithdrawalCompleted;
        event EventHandler<PaymentActionFailedEventArgs> GetMaxWithdrawalFailed;
        event EventHandler CashCurrenciesUpdated;
    }
}
