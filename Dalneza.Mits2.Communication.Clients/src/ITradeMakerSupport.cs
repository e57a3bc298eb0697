/*
 * Trade idea access: a shared list with its own update event, per-instrument lists, single-idea
 * requests and user-state updates. Refreshes come as a RefreshStatus-returning call with a forced
 * flag or as handler subscriptions, overall or per instrument, each with a matching unsubscribe.
 */
using System;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface ITradeMakerSupport : IDisposable
    {
        // Apis for TradeIdeaServer ---------------------------

        TradeIdea GetTradeIdea(int id);

        TradeIdeaList TradeIdeaList { get; }

        TradeIdeaList GetTradeIdeaList(Instrument instrument);

        event EventHandler TradeIdeaListUpdated;

        RefreshStatus RefreshTradeIdeaList(bool forced);

        void RefreshTradeIdeaList(EventHandler<TradeIdeasUpdatedEventArgs> handler);
        
        void RefreshTradeIdeaList(Instrument instrument, EventHandler<TradeIdeasUpdatedEventArgs> handler);

        void UnsubscribeTradeIdeaListUpdated(EventHandler<TradeIdeasUpdatedEventArgs> handler);

        /// <summary>
        /// Counterpart of the per-instrument RefreshTradeIdeaList overload, taking the same
        /// instrument and handler.
        /// </summary>
        void UnsubscribeTradeIdeaListUpdated(Instrument instrument, EventHandler<TradeIdeasUpdatedEventArgs> handler);
        
        /// <summary>Unsubscribes all subscriptions for this subscriber</summary>
        /// <returns>True if there was any subscriptions to unsubscribe from.</returns>
        bool UnsubscribeAll(object sender);

        bool RequestTradeIdea(int id, EventHandler<TradeIdeaReceivedEventArgs> receivedCallback);

        void UpdateTradeIdeaUserState(int id, TradeIdeaUserState userState);
    }
}
