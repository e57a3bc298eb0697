/*
 * Builds binary request messages for cash operations and sends them over the owning connection,
 * then decodes the matching replies and raises one event per outcome. The operations are payment
 * validation, external and internal payment execution, FX rate lookup, maximum withdrawal and the
 * cash currency list. Each public request method calls CheckState, writes fields into a MsgStream
 * in a fixed order that forms the wire layout, and returns the result of Send. The answer arrives
 * later through TreatMessage, which routes it by message type to a Treat method. Replies other
 * than CashCurrencies are handled only when their SubObjectHandle equals this instance's. The cash
 * currency table is cached after the first good reply and served from the cache afterwards.
 */
using System;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.CashManagement
{
    /// <summary>
    /// Requests and replies are paired only by message type and handle: each request method returns
    /// once the message is handed to Send, and results reach callers only through the events
    /// declared below.
    /// </summary>
    internal class CashManagement : ConnectionSubObject, ICashManagement
    {
        #region Constructors and destructors

        internal CashManagement(IConnectionInternal connection)
            : base(connection)
        {
        }

        #endregion Constructors and destructors


        #region Dispose

        /// <summary>
        /// Drops the subscribers of all eleven events before the base class disposes, but only on
        /// the first call with disposing true; a call with disposing false, or a later call, leaves
        /// the handlers attached.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsDisposed)
            {
                CheckPaymentCompleted = null;
                CheckPaymentFailed = null;
                ReservePaymentCompleted = null;
                ReservePaymentFailed = null;
                ExecutePaymentCompleted = null;
                ExecutePaymentFailed = null;
                ExchangeRateUpdated = null;
                GetFxRateFailed = null;
                GetMaxWithdrawalCompleted = null;
                GetMaxWithdrawalFailed = null;
                CashCurrenciesUpdated = null;
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
        #region Members of ICashManagment

        #region Methods of ICashManagment

        /// <summary>
        /// Sends a payment for validation; the CashValidatePayment reply is decoded by
        /// TreatCheckPayment and ends in CheckPaymentCompleted or CheckPaymentFailed. Only
        /// ExternalBankPayment and InterAccountPayment are accepted, tested in that order, and any
        /// other Payment type throws NotSupportedException before anything is sent.
        /// </summary>
        public bool ValidatePayment(Payment payment)
        {
            CheckState();
            if (payment == null)
            {
                throw new ArgumentNullException("payment");
            }
            MsgStream stream = new MsgStream();
            if (payment is ExternalBankPayment)
            {
                ExternalBankPayment extBankPayment = (ExternalBankPayment) payment;
                // The leading category byte tells the receiver which of the two layouts follows;
                // the field order after it must match the receiver's reader exactly, so no field
                // may be moved, dropped or inserted.
                stream.WriteByte((byte) PaymentCategory.ExternalBank);
                stream.WriteUnicodeString(extBankPayment.AccountId);
                stream.WriteDouble(extBankPayment.Amount);
                stream.WriteUnicodeString(extBankPayment.Currency);
                stream.WriteBoolean(extBankPayment.IsAmountToWithdraw);
                stream.WriteUnicodeString(extBankPayment.IntermediaryBIC);
                stream.WriteUnicodeString(extBankPayment.AccountNumber);
                stream.WriteUnicodeString(extBankPayment.BIC);
                stream.WriteUnicodeString(extBankPayment.BankName);
                stream.WriteUnicodeString(extBankPayment.ClearingCode);
                stream.WriteUnicodeString(string.Empty); // Reserved field can't be removed without breakin the compatibility with other MITS platform
                stream.WriteUnicodeString(string.Empty); // Reserved field can't be removed without breakin the compatibility with other MITS platform
                stream.WriteUnicodeString(extBankPayment.RemittanceInformation);
                stream.WriteUnicodeString(extBankPayment.SenderToReciever);
                stream.WriteUnicodeString(extBankPayment.OrderingCustomerName);
                stream.WriteBoolean(extBankPayment.IsToCloseAccount);
                stream.WriteBoolean(extBankPayment.IsMarginCallAccepted);
                stream.WriteBoolean(extBankPayment.AccountNumberIsIban);
                // The external layout for validation ends with a constant false and carries none
                // of the translated-amount, rate, commission or broker fields that
                // ExecuteExternalPayment sends.
                stream.WriteBoolean(false);
            }
            else if (payment is InterAccountPayment)
            {
                InterAccountPayment interAccPayment = (InterAccountPayment) payment;
                stream.WriteByte((byte) PaymentCategory.InternalTransfer);
                stream.WriteUnicodeString(interAccPayment.AccountId);
                stream.WriteDouble(interAccPayment.Amount);
                stream.WriteUnicodeString(interAccPayment.Currency);
                stream.WriteBoolean(interAccPayment.IsAmountToWithdraw);
                stream.WriteUnicodeString(interAccPayment.BeneficiaryAccountId);
                stream.WriteBoolean(interAccPayment.IsToCloseAccount);
                stream.WriteBoolean(interAccPayment.IsMarginCallAccepted);
            }
            else
            {
                throw new NotSupportedException(string.Format("Payment type '{0}' is not supported", payment.GetType()));
            }

            return Send(MessageTypes.CashValidatePayment, stream);
        }

        /// <summary>
        /// The reply to this request (ExecuteCashExtPayment) is handled by TreatReservePayment and
        /// raises ReservePaymentCompleted with a payment id, or ReservePaymentFailed, rather than
        /// the ExecutePayment events.
        /// </summary>
        public bool ExecuteExternalPayment(ExternalBankPayment payment)
        {
            CheckState();
            if (payment == null)
            {
                throw new ArgumentNullException("payment");
            }
            MsgStream stream = new MsgStream();

            // PaymentCategory (1)
            stream.WriteByte((byte) PaymentCategory.ExternalBank);

            stream.WriteUnicodeString(payment.AccountId); // AccountID
            stream.WriteDouble(payment.Amount); // Amount
            stream.WriteUnicodeString(payment.Currency); // Currency
            stream.WriteBoolean(payment.IsAmountToWithdraw); // IsAmountToWithdraw

            stream.WriteUnicodeString(payment.IntermediaryBIC); // IntermediaryBIC

            stream.WriteUnicodeString(payment.AccountNumber); // To - Account Number
            stream.WriteUnicodeString(payment.BIC); // To - BIC
            stream.WriteUnicodeString(payment.BankName); // To - BankName
            stream.WriteUnicodeString(payment.ClearingCode); // To - ClearingCode
            stream.WriteUnicodeString(string.Empty); // To - Reserved
            stream.WriteUnicodeString(string.Empty); // To - Reserved

            stream.WriteUnicodeString(payment.RemittanceInformation); // RemittanceInformation
            stream.WriteUnicodeString(payment.SenderToReciever); // SenderToReciever
            stream.WriteUnicodeString(payment.OrderingCustomerName); // OrderingCustomerName
            stream.WriteBoolean(payment.IsToCloseAccount); // IsToCloseAccount
            stream.WriteBoolean(payment.IsMarginCallAccepted); // IsMarginCallAccepted
            // From here the layout departs from ValidatePayment: four translated-amount and
            // pricing values come before AccountNumberIsIban, and the broker pair follows it, so
            // the two external layouts are not interchangeable.
            stream.WriteDouble(payment.TranslatedAmount); // TranslatedAmount
            stream.WriteUnicodeString(payment.TranslatedCurrency); // TranslatedCurrency
            stream.WriteDouble(payment.Rate); // Rate
            stream.WriteDouble(payment.Commission); // Commission
            stream.WriteBoolean(payment.AccountNumberIsIban); // AccountNumberIsIban

            stream.WriteUnicodeString(payment.BrokerName); // BrokerName
            stream.WriteUnicodeString(payment.BrokerAccount); // BrokerAccount

            return Send(MessageTypes.ExecuteCashExtPayment, stream);
        }

        /// <summary>
        /// Its reply (ExecuteCashIntPayment) is handled by TreatExecutePayment, which raises
        /// ExecutePaymentCompleted with no data or ExecutePaymentFailed with a reject reason.
        /// </summary>
        public bool ExecuteInternalPayment(InterAccountPayment accountPayment)
        {
            CheckState();
            if (accountPayment == null)
            {
                throw new ArgumentNullException("accountPayment");
            }
            MsgStream stream = new MsgStream();

            // PaymentCategory (1)
            stream.WriteByte((byte) PaymentCategory.InternalTransfer);

            stream.WriteUnicodeString(accountPayment.AccountId); // AccountID
            stream.WriteDouble(accountPayment.Amount); // Amount
            stream.WriteUnicodeString(accountPayment.Currency); // Currency
            stream.WriteBoolean(accountPayment.IsAmountToWithdraw); // IsAmountToWithdraw

            stream.WriteUnicodeString(accountPayment.BeneficiaryAccountId); // BeneficiaryAccountId

            // Unlike ValidatePayment's internal layout, this one omits IsToCloseAccount and
            // IsMarginCallAccepted and appends pricing values, including UncutRate, which the
            // external layout does not carry.
            stream.WriteDouble(accountPayment.TranslatedAmount); // TranslatedAmount
            stream.WriteUnicodeString(accountPayment.TranslatedCurrency); // TranslatedCurrency
            stream.WriteDouble(accountPayment.Rate); // Rate
            stream.WriteDouble(accountPayment.UncutRate); // UncutRate
            stream.WriteDouble(accountPayment.Commission); // Commission

            return Send(MessageTypes.ExecuteCashIntPayment, stream);
        }

        /// <summary>
        /// No argument is checked here, so null strings go straight to WriteUnicodeString. The
        /// reply is decoded by TreatGetFxRate and raises ExchangeRateUpdated or GetFxRateFailed.
        /// </summary>
        public bool RefreshExchangeRate(string primaryCurrency, string secondaryCurrency, string accountId)
        {
            CheckState();

            MsgStream stream = new MsgStream();
            stream.WriteUnicodeString(primaryCurrency); // PrimaryCurrency
            stream.WriteUnicodeString(secondaryCurrency); // SecondaryCurrency
            stream.WriteUnicodeString(accountId); // AccountID
            return Send(MessageTypes.CashGetFxRate, stream);
        }

        /// <summary>
        /// The reply is decoded by TreatCashGetMaxWithdrawal and raises GetMaxWithdrawalCompleted
        /// or GetMaxWithdrawalFailed.
        /// </summary>
        public bool GetMaxWithdrawal(PaymentType paymentType, string fromAccountId, string toAccountId)
        {
            CheckState();

            MsgStream stream = new MsgStream();
            // The enum is narrowed to a byte, so only PaymentType values from 0 to 255 arrive
            // unchanged.
            stream.WriteByte((byte) paymentType); // PaymentType
            stream.WriteUnicodeString(fromAccountId); // FromAccountId

            // A null toAccountId writes nothing at all rather than an empty string, leaving a
            // shorter message whose end the receiver has to detect; an empty string, by contrast,
            // is sent as a field.
            if (toAccountId != null)
            {
                // Because this field is not existed early, so it was added not like the others
                // And then we must test data existance at the reading part
                stream.WriteUnicodeString(toAccountId); // ToAccountId
            }

            return Send(MessageTypes.CashGetMaxWithdrawal, stream);
        }

        /// <summary>
        /// While a table is cached, the event is raised at once from the cache and true is returned
        /// without contacting the connection. A CashCurrencies request with an empty body is sent
        /// only while the cached field is null.
        /// </summary>
        public bool RefreshCashCurrencies()
        {
            CheckState();
            bool retVal;
            if (_cashCurrencies != null)
            {
                RaiseCashCurrenciesUpdated();
                retVal = true;
            }
            else
            {
                byte[] stream = new byte[0];
                retVal = Send(MessageTypes.CashCurrencies, stream);
            }
            return retVal;
        }

        #endregion

        #region Properties of ICashManagment

        /// <summary>
        /// Returns null until some reply has produced a non-null table; after that it returns the
        /// cached field as it currently stands.
        /// </summary>
        public System.Data.DataTable CashCurrencies
        {
            get
            {
                CheckState();
                if (!_cashCurrenciesValid)
                {
                    return null;
                }
                return _cashCurrencies;
            }
        }

        #endregion

        #endregion


        #region Message treating

        /// <summary>
        /// Lists the six reply types this class decodes; TreatMessage rejects every other type
        /// before touching the body.
        /// </summary>
        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            switch (type)
            {
                case MessageTypes.CashCurrencies:
                case MessageTypes.CashValidatePayment:
                case MessageTypes.ExecuteCashExtPayment:
                case MessageTypes.ExecuteCashIntPayment:
                case MessageTypes.CashGetFxRate:
                case MessageTypes.CashGetMaxWithdrawal:
                    return true;
            }
            return false;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            if (!IsMessageTypeSupported(message.Type))
            {
                return false;
            }
            // Rewinds the body so the Treat methods read from the first field, whatever an earlier
            // reader consumed.
            message.Body.Position = 0;

            if (Log.IsDebugEnabled)
            {
                Log.DebugFormat("CashManagement msg: Type={0} Length={1} ", message.Type, message.Length);
            }

            // Validation replies map to the check events, external execution replies to the
            // reserve events, and internal execution replies to the execute events.
            switch (message.Type)
            {
                case MessageTypes.CashValidatePayment:
                    return TreatCheckPayment(message);

                case MessageTypes.ExecuteCashExtPayment:
                    return TreatReservePayment(message);

                case MessageTypes.ExecuteCashIntPayment:
                    return TreatExecutePayment(message);

                case MessageTypes.CashGetFxRate:
                    return TreatGetFxRate(message);

                case MessageTypes.CashGetMaxWithdrawal:
                    return TreatCashGetMaxWithdrawal(message);

                case MessageTypes.CashCurrencies:
                    return TreatGetCashCurrencies(message);
            }

            return false;
        }

        /// <summary>
        /// A zero status means success; any other value is cast to RejectReason and the failure
        /// layout follows. The two branches read different bodies, so the status must be read
        /// first.
        /// </summary>
        private bool TreatCheckPayment(MitsMessage message)
        {
            // A reply addressed to another sub-object handle is left untreated and false is
            // returned.
            if (message.SubObjectHandle != SubObjectHandle)
            {
                return false;
            }

            int result = message.Body.ReadInt();
            if (result != 0)
            {
                // Failure body: the amount still available for withdrawal, then a flag for
                // unsolved trade orders.
                double availableToWithdrawal = message.Body.ReadDouble();
                bool unsolvedTradeOrderExist = message.Body.ReadBoolean();
                RaiseCheckePaymentFailed(new CheckPaymentFailedEventArgs((RejectReason) result,
                    availableToWithdrawal, unsolvedTradeOrderExist));
            }
            else
            {
                // Success body: seven fields in this exact order; reading them out of order would
                // shift every later value.
                double amountToHold = message.Body.ReadDouble();
                string amountToHoldCurrency = message.Body.ReadUnicodeString();
                double commission = message.Body.ReadDouble();
                string commissionCurrency = message.Body.ReadUnicodeString();
                double plAmount = message.Body.ReadDouble();
                double rate = message.Body.ReadDouble();
                double margin = message.Body.ReadDouble();
                RaisePaymentChecked(new CheckPaymentCompletedEventArgs(amountToHold, amountToHoldCurrency,
                    commission, commissionCurrency, plAmount, rate, margin));
            }
            return true;
        }
        /// <summary>
        /// Decodes the reply to ExecuteExternalPayment; on success the body carries only the
        /// payment id.
        /// </summary>
        private bool TreatReservePayment(MitsMessage message)
        {
            if (message.SubObjectHandle != SubObjectHandle)
            {
                return false;
            }
            int result = message.Body.ReadInt();
            if (result != 0)
            {
                RaiseReservePaymentFailed(new PaymentActionFailedEventArgs((RejectReason) result));
            }
            else
            {
                string paymentId = message.Body.ReadUnicodeString();
                RaiseReservePaymentCompleted(new ReservePaymentCompletedEventArgs(paymentId));
            }
            return true;
        }

        /// <summary>
        /// Decodes the reply to ExecuteInternalPayment; a success carries no further data, so
        /// nothing is read after the status.
        /// </summary>
        private bool TreatExecutePayment(MitsMessage message)
        {
            if (message.SubObjectHandle != SubObjectHandle)
            {
                return false;
            }
            int result = message.Body.ReadInt();
            if (result != 0)
            {
                RaiseExecutePaymentFailed(new PaymentActionFailedEventArgs((RejectReason) result));
            }
            else
            {
                RaiseExecutePaymentCompleted();
            }
            return true;
        }

        private bool TreatGetFxRate(MitsMessage message)
        {
            if (message.SubObjectHandle != SubObjectHandle)
            {
                return false;
            }
            // The category string and the currency pair come before the status, so they are
            // consumed in both outcomes, but only the success event carries them.
            string paymentCatStr = message.Body.ReadUnicodeString();
            string primaryCurrency = message.Body.ReadUnicodeString();
            string secondaryCurrency = message.Body.ReadUnicodeString();
            int result = message.Body.ReadInt();
            if (result != 0)
            {
                RaiseGetFxRateFailed(new PaymentActionFailedEventArgs((RejectReason) result));
            }
            else
            {
                // Ask and bid rates, then ask and bid factor data, in that order.
                double rateAsk = message.Body.ReadDouble();
                double rateBid = message.Body.ReadDouble();
                double factorDataAsk = message.Body.ReadDouble();
                double factorDataBid = message.Body.ReadDouble();
                RaiseExchangeRateUpdated(new ExchangeRateUpdatedEventArgs(paymentCatStr, primaryCurrency, secondaryCurrency,
                    rateAsk, rateBid, factorDataAsk, factorDataBid));
            }
            return true;
        }

        private bool TreatCashGetMaxWithdrawal(MitsMessage message)
        {
            if (message.SubObjectHandle != SubObjectHandle)
            {
                return false;
            }
            // The account id comes before the status and, as in TreatGetFxRate, reaches only the
            // success event.
            string accountId = message.Body.ReadUnicodeString();
            int maxWithdrResult = message.Body.ReadInt();
            if (maxWithdrResult != 0)
            {
                RaiseGetMaxWithdrawalFailed(new PaymentActionFailedEventArgs((RejectReason) maxWithdrResult));
            }
            else
            {
                double maxWithdrAmount = message.Body.ReadDouble();
                // The currency is optional: it stays null unless the body still holds a complete
                // length-prefixed string.
                string maxWithdrCurrency = null;
                if (message.Body.CanReadBytes(2))
                {
                    // The two-byte prefix is peeked without being consumed, and that many further
                    // bytes are required. For example, a prefix of 6 needs 8 readable bytes; with
                    // only 7 left the string is not read and the currency remains null.
                    int len = message.Body.PeekShort();
                    if (message.Body.CanReadBytes(2 + len))
                    {
                        // ReSharper disable once AssignNullToNotNullAttribute
                        maxWithdrCurrency = message.Body.ReadUnicodeString();
                    }
                }

                // The status passed here is always zero, because this branch runs only for a zero
                // result.
                RaiseGetMaxWithdrawalCompleted(
                    new MaxWithdrawalEventArgs(accountId, maxWithdrCurrency, (RejectReason) maxWithdrResult, maxWithdrAmount));
            }
            return true;
        }

        /// <summary>
        /// Unlike the other handlers, this one does not compare SubObjectHandle, so any
        /// CashCurrencies reply refreshes this instance's cache.
        /// </summary>
        private bool TreatGetCashCurrencies(MitsMessage message)
        {
            // Fewer than four readable bytes counts as a malformed table: a warning is logged,
            // false is returned and the cache is left as it was.
            if (!message.Body.CanReadBytes(4))
            {
                Logger.Log.Warn("CashCurrencies. Bad ADO table stream obtained.");
                return false;
            }
            // The cache is overwritten even when the reader returns null. _cashCurrenciesValid is
            // only ever set, never cleared, so after one good table the property returns whatever
            // this latest read produced.
            _cashCurrencies=AdoHelper.ReadDataTableFromAdoFormat(message.Body);
            if (_cashCurrencies != null)
            {
                _cashCurrenciesValid = true;
                RaiseCashCurrenciesUpdated();
            }
            else
            {
                Logger.Log.Warn("CashCurrencies are not updated");
            }
            return true;
        }

        #endregion

        // Payment events
        public event EventHandler<CheckPaymentCompletedEventArgs> CheckPaymentCompleted;
        public event EventHandler<CheckPaymentFailedEventArgs> CheckPaymentFailed;

        public event EventHandler<ReservePaymentCompletedEventArgs> ReservePaymentCompleted;
        public event EventHandler<PaymentActionFailedEventArgs> ReservePaymentFailed;
        public event EventHandler ExecutePaymentCompleted;
        public event EventHandler<PaymentActionFailedEventArgs> ExecutePaymentFailed;

        public event EventHandler<PaymentActionFailedEventArgs> GetFxRateFailed;
        public event EventHandler<PaymentActionFailedEventArgs> GetMaxWithdrawalFailed;
        public event EventHandler<ExchangeRateUpdatedEventArgs> ExchangeRateUpdated;
        public event EventHandler<MaxWithdrawalEventArgs> GetMaxWithdrawalCompleted;

        // Cash management events.
        public event EventHandler CashCurrenciesUpdated;

        /// <summary>
        /// Each Raise method hands its event, arguments and a label to RaiseConnectionEvent; the
        /// two payment-check raisers are internal and the rest are private.
        /// </summary>
        internal void RaisePaymentChecked(CheckPaymentCompletedEventArgs args)
        {
            RaiseConnectionEvent(CheckPaymentCompleted, args, "CashManagement.CheckPaymentCompleted");
        }

        internal void RaiseCheckePaymentFailed(CheckPaymentFailedEventArgs args)
        {
            RaiseConnectionEvent(CheckPaymentFailed, args, "CashManagement.CheckPaymentFailed");
        }

        private void RaiseReservePaymentCompleted(ReservePaymentCompletedEventArgs args)
        {
            RaiseConnectionEvent(ReservePaymentCompleted, args, "CashManagement.ReservePaymentCompleted");
        }

        private void RaiseReservePaymentFailed(PaymentActionFailedEventArgs args)
        {
            RaiseConnectionEvent(ReservePaymentFailed, args, "CashManagement.ReservePaymentFailed");
        }

        private void RaiseExecutePaymentCompleted()
        {
            RaiseConnectionEvent(ExecutePaymentCompleted, "CashManagement.ExecutePaymentCompleted");
        }

        private void RaiseExecutePaymentFailed(PaymentActionFailedEventArgs args)
        {
            RaiseConnectionEvent(ExecutePaymentFailed, args, "CashManagement.ExecutePaymentFailed");
        }

        private void RaiseGetFxRateFailed(PaymentActionFailedEventArgs args)
        {
            RaiseConnectionEvent(GetFxRateFailed, args, "CashManagement.GetFxRateFailed");
        }

        private void RaiseGetMaxWithdrawalFailed(PaymentActionFailedEventArgs args)
        {
            RaiseConnectionEvent(GetMaxWithdrawalFailed, args, "CashManagement.GetMaxWithdrawalFailed");
        }

        private void RaiseExchangeRateUpdated(ExchangeRateUpdatedEventArgs args)
        {
            RaiseConnectionEvent(ExchangeRateUpdated, args, "CashManagement.ExchangeRateUpdated");
        }

        private void RaiseGetMaxWithdrawalCompleted(MaxWithdrawalEventArgs args)
        {
            RaiseConnectionEvent(GetMaxWithdrawalCompleted, args, "CashManagement.GetMaxWithdrawalCompleted");
        }

        #region Members of ICashManagement

        private void RaiseCashCurrenciesUpdated()
        {
            RaiseConnectionEvent(CashCurrenciesUpdated, "CashManagement.CashCurrenciesUpdated");
        }

        /// <summary>
        /// The last table read from a CashCurrencies reply; it is null before any reply and after a
        /// reply whose table could not be read.
        /// </summary>
        private System.Data.DataTable _cashCurrencies;
        /// <summary>
        /// Set once the first non-null table arrives; CashCurrencies returns null while this is
        /// false.
        /// </summary>
        private bool _cashCurrenciesValid;

        #endregion
    }
}
