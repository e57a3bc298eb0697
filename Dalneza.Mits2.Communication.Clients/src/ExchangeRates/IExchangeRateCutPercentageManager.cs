/*
 * Defines a batch request for exchange-rate cut percentages. Callers pass any number of
 * ExchangeRateCutRequest values, each a currency pair, a cut profile id and a position contract
 * type, and receive results through ExchangeRateCutPercentageUpdate.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    [Serializable]
    public struct ExchangeRateCutRequest
    {
        public CurrencyPair CurrencyPair;
        public int CurrencyCutProfileId;
        public string ContractTypeOfPosition;
    }

    public interface IExchangeRateCutPercentageManager : IDisposable
    {
        void RequestExchangeRateCutPercentages(IEnumerable<ExchangeRateCutRequest> cutRequests);
        event EventHandler<ExchangeRateCutPercentageUpdateEventArgs> ExchangeRateCutPercentageUpdate;
    }
}
