using System;

#region ExchangeRateUpdatedEventArgs
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Defines arguments for exchange rate updated event.
    /// </summary>
    [Serializable]
    public class ExchangeRateUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExchangeRateUpdatedEventArgs"/> class.
        /// </summary>
        /// <param name="primaryCurrency">The primary currency.</param>
        /// <param name="secondaryCurrency">The secondary currency.</param>
        /// <param name="accountId">The account id.</param>
        /// <param name="bid">The bid.</param>
        /// <param name="ask">The ask.</param>
        /// <param name="midBid">The mid bid.</param>
        /// <param name="midAsk">The mid ask.</param>
        public ExchangeRateUpdatedEventArgs(string primaryCurrency,
            string secondaryCurrency, string accountId, double bid, double ask, double midBid, double midAsk)
        {
            // All seven values are stored exactly as passed. No null check is made on the currency
            // or account strings, and there is no ordering check between bid and ask.
            this.PrimaryCurrency = primaryCurrency;
            this.SecondaryCurrency = secondaryCurrency;
            this.AccountId = accountId;
            this.Bid = bid;
            this.Ask = ask;
            this.MidBid = midBid;
            this.MidAsk = midAsk;
        }

        /// <summary>
        /// Gets the primary currency.
        /// </summary>
        /// <value>The primary currency.</value>
        public string PrimaryCurrency { get; private set; }

        /// <summary>
        /// Gets the secondary currency.
        /// </summary>
        /// <value>The secondary currency.</value>
        public string SecondaryCurrency { get; private set; }

        /// <summary>
        /// Gets the account id.
        /// </summary>
        /// <value>The account id.</value>
        public string AccountId { get; private set; }

        /// <summary>
        /// Gets the bid.
        /// </summary>
        /// <value>The bid.</value>
        public double Bid { get; private set; }

        /// <summary>
        /// Gets the ask.
        /// </summary>
        /// <value>The ask.</value>
        public double Ask { get; private set; }

        /// <summary>
        /// Gets the mid bid.
        /// </summary>
        /// <value>The mid bid.</value>
        public double MidBid { get; private set; }

        /// <summary>
        /// Gets the mid ask.
        /// </summary>
        /// <value>The mid ask.</value>
        public double MidAsk { get; private set; }
    }
}
#endregion ExchangeRateUpdatedEventArgs

#region PaymentActionFailedEventArgs
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Defines the data class for events indicating payments action failure.
    /// </summary>
    [Serializable]
    public class PaymentActionFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentActionFailedEventArgs"/> class with
        /// the specified reject reason.
        /// </summary>
        /// <param name="rejectReason">The reject reason.</param>
        public PaymentActionFailedEventArgs(RejectReason rejectReason)
            : base()
        {
            // The reject reason is the one piece of data every payment failure event carries.
            // Derived failure events pass it up through their own constructors.
            this.RejectReason = rejectReason;
        }

        /// <summary>
        /// Gets the reject reason.
        /// </summary>
        /// <value>The reject reason.</value>
        public RejectReason RejectReason { get; private set; }
    }
}
#endregion PaymentActionFailedEventArgs

#region MaxAmountEventArgs
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Defines the data class for events indicating an action to withdraw too high amount.
    /// </summary>
    [Serializable]
    public class MaxWithdrawalEventArgs : PaymentActionFailedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MaxWithdrawalEventArgs"/> class with
        /// the specified 'from' and 'to' account ids, the reject reason and max money amount.
        /// </summary>
        /// <param name="fromAccountId">'From' account id.</param>
        /// <param name="toAccountId">'To' account id.</param>
        /// <param name="rejectReason">The reject reason.</param>
        /// <param name="maxAmount">The max amount.</param>
        public MaxWithdrawalEventArgs(string fromAccountId, string toAccountId,
            RejectReason rejectReason, double maxAmount)
            : base(rejectReason)
        {
            // The account ids are stored as passed, so either one may be null. Unlike the base
            // reject reason, these properties have no setter, so they are fixed once the
            // constructor returns.
            this.FromAccountId = fromAccountId;
            this.ToAccountId = toAccountId;
            this.MaxAmount = maxAmount;
        }

        /// <summary>
        /// Gets the 'from' account id.
        /// </summary>
        /// <value>The 'from' account id.</value>
        public string FromAccountId { get; }

        /// <summary>
        /// Gets the 'to' account id.
        /// </summary>
        /// <value>The 'to' account id.</value>
        public string ToAccountId { get; }

        /// <summary>
        /// Gets the max amount.
        /// </summary>
        /// <value>The max amount.</value>
        public double MaxAmount { get; }
    }
}
#endregion MaxAmountEventArgs

#region CheckPaymentFailedEventArgs
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Defines the data class for events indicating outbound payment failure.
    /// </summary>
    [Serializable]
    public class CheckPaymentFailedEventArgs : PaymentActionFailedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckPaymentFailedEventArgs"/> class with
        /// the specified reject code, max money amount and 'hasOpenPositions' flag.
        /// </summary>
        /// <param name="rejectReason">The reject reason.</param>
        /// <param name="maxAmount">The max amount.</param>
        /// <param name="hasOpenPositions">if set to <c>true</c> [has open positions].</param>
        public CheckPaymentFailedEventArgs(RejectReason rejectReason,
            double maxAmount, bool hasOpenPositions)
            : base(rejectReason)
        {
            // The max amount and the open-positions flag are set only here. They cannot change
            // later, because the setters are private.
            this.MaxAmount = maxAmount;
            this.HasOpenPositions = hasOpenPositions;
        }

        /// <summary>
        /// Gets the max amount.
        /// </summary>
        /// <value>The max amount.</value>
        public double MaxAmount { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has open positions.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has open positions; otherwise, <c>false</c>.
        /// </value>
        public bool HasOpenPositions { get; private set; }
    }
}
#endregion CheckPaymentFailedEventArgs

#region ReservePaymentCompletedEventArgs
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Defines the data class for events indicating the successful completion of reserve payment.
    /// </summary>
    [Serializable]
    public class ReservePaymentCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReservePaymentCompletedEventArgs"/>
        /// class with the specified transaction id.
        /// </summary>
        /// <param name="transactionId">The transaction id.</param>
        public ReservePaymentCompletedEventArgs(string transactionId)
            : base()
        {
            // The transaction id is stored as passed, so it may be null or empty if the caller
            // supplied that.
            this.TransactionId = transactionId;
        }

        /// <summary>
        /// Gets the transaction id.
        /// </summary>
        /// <value>The transaction id.</value>
        public string TransactionId { get; private set; }
    }
}
#endregion ReservePaymentCompletedEventArgs

#region Payment
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Represents an external payment.
    /// </summary>
    public class ExternalBankPayment : Payment
    {
        /// <summary>
        /// These backing fields exist so their setters can turn null into an empty string. Once
        /// constructed, these properties never read back as null.
        /// </summary>
        private string _brokerAccount;
        private string _brokerName;
        private string _clearingCode;
        private string _intermediaryBIC;
        private string _orderingCustomerName;
        private string _remittanceInformation;

        /// <summary>
        /// Gets the account number.
        /// </summary>
        /// <value>The account number.</value>
        public string AccountNumber { get; private set; }

        /// <summary>
        /// Gets the BIC.
        /// </summary>
        /// <value>The BIC.</value>
        public string BIC { get; private set; }

        /// <summary>
        /// Gets the name of the bank.
        /// </summary>
        /// <value>The name of the bank.</value>
        public string BankName { get; private set; }

        /// <summary>
        /// Gets or sets the clearing code.
        /// </summary>
        /// <value>The clearing code.</value>
        public string ClearingCode
        {
            // The getter returns the field unchanged. The setter below guarantees it is never null
            // once the constructor has run.
            get { return _clearingCode; }
            // A null clearing code is stored as an empty string, so readers can skip null checks.
            set { _clearingCode = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the intermediary BIC.
        /// </summary>
        /// <value>The intermediary BIC.</value>
        public string IntermediaryBIC
        {
            get { return _intermediaryBIC; }
            // Null is stored as an empty string, the same rule as the other optional bank fields.
            set { _intermediaryBIC = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the remittance information.
        /// </summary>
        /// <value>The remittance information.</value>
        public string RemittanceInformation
        {
            get { return _remittanceInformation; }
            // Null is stored as an empty string, so the remittance text always reads as a string.
            set { _remittanceInformation = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets the sender to receiver.
        /// </summary>
        /// <value>The sender to receiver.</value>
        public string SenderToReciever { get; private set; }

        /// <summary>
        /// Gets or sets the name of the ordering customer.
        /// </summary>
        /// <value>The name of the ordering customer.</value>
        public string OrderingCustomerName
        {
            get { return _orderingCustomerName; }
            // Null is stored as an empty string, so the ordering customer name always reads as a
            // string.
            set { _orderingCustomerName = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the account number is a IBAN number.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the account number is a IBAN number; otherwise, <c>false</c>.
        /// </value>
        public bool AccountNumberIsIban { get; set; }

        /// <summary>
        /// Gets or sets the broker account.
        /// </summary>
        /// <value>The broker account.</value>
        public string BrokerAccount
        {
            // The getter returns the stored broker account, which the setter keeps non-null.
            get { return _brokerAccount; }
            // Null is stored as an empty string, so the broker account always reads as a string.
            set { _brokerAccount = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the name of the broker.
        /// </summary>
        /// <value>The name of the broker.</value>
        public string BrokerName
        {
            get { return _brokerName; }
            // Null is stored as an empty string, so the broker name always reads as a string.
            set { _brokerName = value ?? string.Empty; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalBankPayment"/> class with
        /// the specified payment account id, currency, amount, BIC and account number.
        /// </summary>
        /// <param name="accountId">Payment account id.</param>
        /// <param name="currency">Currency.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="bic">BIC.</param>
        /// <param name="accountNumber">Account number.</param>
        public ExternalBankPayment(string accountId, string currency, double amount, string bic, string accountNumber)
            : base(accountId, currency, amount)
        {
            // This constructor identifies the bank by BIC. The bank name and clearing code start
            // empty, while the other overload fills them instead of the BIC.
            this.AccountNumber = accountNumber ?? string.Empty;
            this.BIC = bic ?? string.Empty;
            // Every string field starts as empty rather than null. Consumers can then test for an
            // empty length without also guarding against null.
            this.BankName = string.Empty;
            this.ClearingCode = string.Empty;
            this.IntermediaryBIC = string.Empty;
            this.RemittanceInformation = string.Empty;
            // SenderToReciever has only a private setter, so outside this class it always stays
            // empty as initialised here.
            this.SenderToReciever = string.Empty;
            this.OrderingCustomerName = string.Empty;
            this.BrokerAccount = string.Empty;
            this.BrokerName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalBankPayment"/> class with
        /// the specified payment account id, currency, amount, bank name, account number
        /// and clearing code.
        /// </summary>
        /// <param name="accountId">Payment account id.</param>
        /// <param name="currency">Currency.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="bankName">Bank name.</param>
        /// <param name="accountNumber">Account number.</param>
        /// <param name="clearingCode">Clearing code.</param>
        public ExternalBankPayment(string accountId, string currency, double amount, string bankName,
            string accountNumber, string clearingCode)
            : base(accountId, currency, amount)
        {
            // This constructor identifies the bank by name and clearing code. BIC is left empty
            // here, which is the reverse of the BIC overload.
            this.AccountNumber = accountNumber ?? string.Empty;
            this.BIC = string.Empty;
            this.BankName = bankName ?? string.Empty;
            // The null-to-empty conversion here repeats what the ClearingCode setter already does.
            // The result is the same either way.
            this.ClearingCode = clearingCode ?? string.Empty;
            this.IntermediaryBIC = string.Empty;
            this.RemittanceInformation = string.Empty;
            this.SenderToReciever = string.Empty;
            this.OrderingCustomerName = string.Empty;
            this.BrokerAccount = string.Empty;
            this.BrokerName = string.Empty;
        }
    }
}
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Represents an inter account payment.
    /// </summary>
    public class InterAccountPayment : Payment
    {
        /// <summary>
        /// Access to client rate coming only from quote
        /// </summary>
        public double UncutRate { get; set; }

        /// <summary>
        /// Gets the beneficiary account id.
        /// </summary>
        /// <value>The beneficiary account id.</value>
        public string BeneficiaryAccountId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InterAccountPayment"/> class with
        /// the specified payment account id, currency, amount and beneficiary account id.
        /// </summary>
        /// <param name="accountId">Payment account id.</param>
        /// <param name="currency">Currency.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="beneficiaryAccountId">Beneficiary account id.</param>
        public InterAccountPayment(string accountId, string currency, double amount,
            string beneficiaryAccountId)
            : base(accountId, currency, amount)
        {
            // A missing beneficiary is stored as an empty string, never null. The paying account
            // and currency are normalised the same way by the base constructor.
            this.BeneficiaryAccountId = beneficiaryAccountId ?? string.Empty;
        }
    }
}
namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Abstract definition of a base payment.
    /// </summary>
    public abstract class Payment
    {
        /// <summary>
        /// This backing field lets the TranslatedCurrency setter turn null into an empty string.
        /// </summary>
        private string _translatedCurrency;

        /// <summary>
        /// Gets the account id.
        /// </summary>
        /// <value>The account id.</value>
        public string AccountId { get; private set; }

        /// <summary>
        /// Gets the currency.
        /// </summary>
        /// <value>The currency.</value>
        public string Currency { get; private set; }

        /// <summary>
        /// Gets the amount.
        /// </summary>
        /// <value>The amount.</value>
        public double Amount { get; set; }

        /// <summary>
        /// Gets the translated currency.
        /// </summary>
        /// <value>The translated currency.</value>
        public string TranslatedCurrency
        {
            get { return _translatedCurrency; }
            // Null is stored as an empty string. The base constructor sets it to empty first, so
            // it never reads back as null.
            set { _translatedCurrency = value ?? string.Empty; }
        }

        /// <summary>
        /// Amount to withdraw (or it is a withdrawal request in GoToMarket).
        /// </summary>
        /// <value>Amount to withdraw.</value>
        public bool IsAmountToWithdraw { get; set; }

        /// <summary>
        /// Request to close an account (or it is a close account request in GoToMarket).
        /// </summary>
        /// <value>The Amount to close account.</value>
        public bool IsToCloseAccount { get; set; }

        /// <summary>
        /// The flags and amounts below are plain auto-properties with no validation. Any value,
        /// including zero or a negative number, is stored as given.
        /// </summary>
        public bool IsMarginCallAccepted { get; set; }

        /// <summary>
        /// This is a separate figure from Amount. Nothing in this type keeps the two consistent
        /// with Rate, so callers must set them together.
        /// </summary>
        public double TranslatedAmount { get; set; }

        public double Rate { get; set; }

        public double Commission { get; set; }

        /// <summary>
        /// Constructor with specified account and currency parameters.
        /// </summary>
        /// <param name="accountId">The alphanumeric account id.</param>
        /// <param name="currency">The alphanumeric ISO currency id.</param>
        /// <param name="amount">The money amount of operation.</param>
        protected Payment(string accountId, string currency, double amount)
        {

            // Null account and currency ids become empty strings. Derived payment types rely on
            // these two never being null.
            this.AccountId = accountId ?? string.Empty;
            this.Currency = currency ?? string.Empty;
            // The amount is stored unchecked, so zero or a negative value is kept as given. Amount
            // stays publicly settable after construction.
            this.Amount = amount;
            this.TranslatedCurrency = string.Empty;
        }
    }
}
#endregion Payment
