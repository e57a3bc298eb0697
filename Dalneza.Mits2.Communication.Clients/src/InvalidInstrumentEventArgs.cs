/*
 * Event data for a rejection caused by an invalid instrument. It keeps the base class's reject
 * reason and adds the account, instrument, contract parameters and amount, all set once in the
 * constructor.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class InvalidInstrumentEventArgs : RejectedEventArgs
    {
        public InvalidInstrumentEventArgs(string accountId, Instrument instrument, ContractParameters contractParameters, double amount, RejectReason reason)
            : base(reason)
        {
            AccountId = accountId;
            Instrument = instrument;
            ContractParameters = contractParameters;
            Amount = amount;
        }

        public string AccountId { get; private set; }

        public Instrument Instrument { get; private set; }

        public ContractParameters ContractParameters { get; private set; }

        public double Amount { get; private set; }
    }
}
