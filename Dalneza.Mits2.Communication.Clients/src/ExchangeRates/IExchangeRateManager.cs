/*
 * Defines exchange-rate subscriptions as a currency pair plus the handler to call. Handlers can be
 * removed for one pair or for all pairs at once, while UnsubscribeAll, SuspendAll and ResumeAll
 * act on everything registered by one subscriber object.
 */
using System;
using System.Collections.Generic;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    public interface IExchangeRateManager : IDisposable
    {
        void AddSubscription(CurrencyPair currencyPair, EventHandler<ExchangeRateUpdateEventArgs> handler);
        void SubscribeList(EventHandler<ExchangeRateUpdateEventArgs> handler, ICollection<CurrencyPair> currencyPairs);
        bool Unsubscribe(CurrencyPair currencyPair, EventHandler<ExchangeRateUpdateEventArgs> handler);
        void Unsubscribe(EventHandler<ExchangeRateUpdateEventArgs> handler);
        void UnsubscribeAll(object subscriber);
        void SuspendAll(object subscriber);
        void ResumeAll(object subscriber);
    }
}
