/*
 * Requests a client's balance for a calculation entity and delivers the result to the given
 * callback.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    public interface IBalanceService
    {
        bool RequestBalance(int clientId, string calculationEntityId, EventHandler<BalanceRequestEventArgs> callback);
    }
}
