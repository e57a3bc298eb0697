/*
 * Defines the forex options board feed in two layers: layout subscriptions per symbol, strategy
 * type and account, and data subscriptions described by BoardSubscriptionParameters. Each
 * Subscribe method returns an int id that the matching Unsubscribe, IsSubscribed,
 * GetDataSubscription or ChangeSubscriptionWindow call takes. Layout, spot mid price and data
 * results and errors arrive only through the events. Suspend, Resume, connection-state
 * notification and disposal come with the same interface.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    // ReSharper disable once InconsistentNaming
    public interface IForexOptionsBoardFeed : INotifyConnectionStateChange, IDisposable {
        void Suspend();
        void Resume();

        bool IsSubscribed(int layoutSubscriptionId, string symbol, Dalneza.Mits2.Communication.ForexOptionStrategyTypes strategyType, string accountId);
        int SubscribeLayout(string symbol, Dalneza.Mits2.Communication.ForexOptionStrategyTypes strategyType, string accountId);
        bool UnsubscribeLayout(int layoutSubscriptionId);
        bool UnsubscribeAllLayouts();

        int SubscribeData(BoardSubscriptionParameters subscriptionParameters);
        BoardSubscriptionParameters GetDataSubscription(int subscriptionId);
        bool ChangeSubscriptionWindow(int subscriptionId, LayoutWindow window);
        bool UnsubscribeData(int subscriptionId);
        bool UnsubscribeAllData();
        bool UnsubscribeAll();

        event EventHandler<BoardLayoutUpdateEventArgs> LayoutUpdate;
        event EventHandler<BoardLayoutUpdateErrorEventArgs> LayoutUpdateError;
        event EventHandler<SpotMidPriceUpdateEventArgs> SpotMidPriceUpdate;
        event EventHandler<BoardDataUpdateEventArgs> BoardDataUpdate;
        event EventHandler<BoardDataErrorEventArgs> BoardDataUpdateError;
    }
}
