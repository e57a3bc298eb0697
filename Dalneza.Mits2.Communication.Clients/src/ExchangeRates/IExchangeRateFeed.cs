/*
 * Defines an exchange-rate feed keyed by account and currency pair, with connection-state
 * notification from INotifyConnectionStateChange. Updates, invalid-instrument rejections and cut
 * percentages all arrive through events. Cut percentages can be requested one at a time, which
 * returns a bool, or as a batch, which returns nothing.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    // ReSharper disable once InconsistentNaming
    public interface IExchangeRateFeed : INotifyConnectionStateChange, IDisposable
    {
        bool SetSubscription(string accountId, CurrencyPair currencyPair, IEnumerable<TradeFeedField> fields = null);
        bool Unsubscribe();
        void RequestExchangeRateCutPercentages(IEnumerable<ExchangeRateCutRequest> cutRequests);
        bool RequestExchangeRateCutPercentage(ExchangeRateCutRequest cutRequest);
        event EventHandler<RejectedEventArgs> InvalidInstrument;
        event EventHandler<ExchangeRateFeedUpdateEventArgs> ExchangeRateFeedUpdate;
        event EventHandler<ExchangeRateCutPercentageUpdateEventArgs> ExchangeRateCutPercentageUpdate;
    }
}
