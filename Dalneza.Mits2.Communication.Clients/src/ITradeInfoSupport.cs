/*
 * Trade info subscriptions filtered by a TradeInfoTypes mask, opened by days back or by a UTC time
 * window, each capped by maxRecordsInSnapshot and reported to a handler.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface ITradeInfoSupport : IDisposable
    {
        CacheResult RefreshTradeInfoList(TradeInfoTypes typeMask, int daysBackInSnapshot, int maxRecordsInSnapshot, EventHandler<TradeInfoUpdatedEventArgs> handler);
        CacheResult RefreshTradeInfoList(TradeInfoTypes typeMask, DateTime firstUtcTimeInSubscription, DateTime lastUtcTimeInSubscription, int maxRecordsInSnapshot, EventHandler<TradeInfoUpdatedEventArgs> handler);
        void UnsubscribeAll(object subscriber);
        void Unsubscribe(EventHandler<TradeInfoUpdatedEventArgs> handler);

        TradeInfoList GetTradeInfoList(string accountId, EventHandler<TradeInfoUpdatedEventArgs> handler);

        /// <summary>
        /// Returns the first and last day and a completeness flag through out parameters, looked up
        /// by handler.
        /// </summary>
        bool GetTradeInfoRelatedValues(EventHandler<TradeInfoUpdatedEventArgs> handler, out DateTime firstDay, out DateTime lastDay, out bool allDataReceived);
    }
}
