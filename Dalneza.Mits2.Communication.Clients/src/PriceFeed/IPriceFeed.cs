/*
 * Defines a price feed. Subscribe returns an int id that Unsubscribe and RequestExecuteTrade take,
 * while SubscribeList returns only a bool, so a batch call gives back no ids. UnsubscribeList
 * takes an array of ids. Updates, rejected subscriptions, rejected trade requests and executed
 * trades arrive as events, so handlers must be attached to see results.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.PriceFeed
{
    public interface IPriceFeed : IDisposable
    {
        void Suspend();
        void Resume();
        int Subscribe(PriceFeedSubscriptionParameters subscriptionParameters, PriceFeedField[] fields);
        bool SubscribeList(PriceFeedSubscriptionParameters[] subscriptionParameters, PriceFeedField[] fields);
        bool Unsubscribe(int subscriptionId);
        bool Unsubscribe(int subscriptionId, PriceFeedField[] fields);
        bool UnsubscribeList(int[] subscriptionIds);
        void UnsubscribeAll();
        bool RequestExecuteTrade(int subscriptionId, Dalneza.Mits2.Communication.BuySellType buySell, AllocationParameters allocationParameters);

        int PriceSubscriptionExMaxFields { get; }

        event EventHandler<PriceFeedUpdateEventArgs> PriceFeedUpdate;
        event EventHandler<SubscriptionRejectedEventArgs> SubscriptionRejected;
        event EventHandler<PriceFeedRequestExecuteTradeRejectedEventArgs> RequestExecuteTradeRejected;
        event EventHandler<PriceFeedTradeExecutedEventArgs> TradeExecuted;
    }
}
