using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// The balance received for one calculation entity (an account or a client).
    /// </summary>
    public class BalanceReceivedEventArgs : EventArgs
    {
        public BalanceReceivedEventArgs(string calculationEntityId, Balance balance)
        {
            CalculationEntityId = calculationEntityId;
            Balance = balance;
        }

        public string CalculationEntityId { get; }

        public Balance Balance { get; }
    }
}
