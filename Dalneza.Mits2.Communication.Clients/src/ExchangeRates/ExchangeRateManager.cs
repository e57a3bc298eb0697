/*
 * Shares exchange rate feeds among event handlers by currency pair and tracks each handler as
 * active or suspended. The handler table drives the feed table.
 * UpdateSubscriptionStateForCurrencyPair opens a feed for a pair once any handler there is active
 * and disposes it once none is. Feeds subscribe only the mid field under the client's default
 * account, which arrives through the client information refresh callback. Mid changes are cached
 * per pair and raised to active handlers, and new or repeated subscriptions get the cached value
 * at once. Handlers can be suspended, resumed or removed as a group by the target object of their
 * delegates.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.ExchangeRates
{
    internal class ExchangeRateManager : ConnectionSubObject, IExchangeRateManager
    {
        /// <summary>
        /// Default account from client information; empty until the refresh callback sets it, and
        /// feeds opened before then are not subscribed.
        /// </summary>
        private string _accountId;
        private IClientInformation _clientInformation;

        /// <summary>
        /// Only mid is requested, so only mid changes reach handlers.
        /// </summary>
        private readonly List<TradeFeedField> _fields = new List<TradeFeedField> {TradeFeedField.Mid};

        /// <summary>
        /// One entry per pair with at least one active handler, holding its feed and last mid.
        /// </summary>
        private readonly Dictionary<CurrencyPair, ExchangeRateSubscriptionData> _feedSubscriptions
            = new Dictionary<CurrencyPair, ExchangeRateSubscriptionData>();

        /// <summary>
        /// Per pair, each handler maps to true when active and false when suspended. A pair stays
        /// here while it has any handler, even if all are suspended.
        /// </summary>
        private readonly Dictionary<CurrencyPair, Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>> _handlers
            = new Dictionary<CurrencyPair, Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>>();

        public ExchangeRateManager(IConnectionInternal connection)
            : base(connection)
        {
            _clientInformation = ((IServiceProviderExt)connection).GetService<IClientInformation>();
            _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_clientInformation != null)
                {
                    // The client information service is disposed together with this manager.
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }
                _handlers.Clear();

                // Each feed is detached from both events before disposal so no later event reaches
                // this manager.
                foreach (ExchangeRateSubscriptionData sd in _feedSubscriptions.Values)
                {
                    if (sd.Feed != null)
                    {
                        sd.Feed.ExchangeRateFeedUpdate -= Feed_ExchangeRateUpdate;
                        sd.Feed.InvalidInstrument -= Feed_InvalidInstrument;
                        sd.Feed.Dispose();
                        sd.Feed = null;
                    }
                }
                _feedSubscriptions.Clear();
            }
            base.Dispose(disposing);
        }

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            return false;
        }

        public override bool TreatMessage(MitsMessage message)
        {
            return false;
        }

        internal override void InvalidateCachedData()
        {
            base.InvalidateCachedData();
            // Only the cached mid is reset; feeds and handlers stay, and the next feed update
            // refills it.
            foreach (ExchangeRateSubscriptionData sd in _feedSubscriptions.Values)
            {
                sd.ClearCachedData();
            }
        }

        private class ExchangeRateSubscriptionData
        {
            public ExchangeRateSubscriptionData(CurrencyPair currencyPair)
            {
                CurrencyPair = currencyPair;
                // NaN means no value yet. Since NaN never compares equal, the first mid from the
                // feed always counts as a change.
                Mid = double.NaN;
            }

            public void ClearCachedData()
            {
                Mid = double.NaN;
            }
            public IExchangeRateFeed Feed { get; set; }
            public CurrencyPair CurrencyPair { get; private set; }
            public double Mid { get; set; }
        }

        /// <summary>
        /// The timestamp is the time the arguments are built, not when the rate arrived.
        /// </summary>
        private static ExchangeRateUpdateEventArgs GetUpdateArgs(
            ExchangeRateSubscriptionData updatedItem)
        {
            var args = new ExchangeRateUpdateEventArgs(
                updatedItem.CurrencyPair,
                updatedItem.Mid,
                DateTime.Now);
            return args;
        }

        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            if (_clientInformation == null || _clientInformation.ClientInfo == null)
            {
                return;
            }

            _accountId = _clientInformation.ClientInfo.DefaultAccountId;
            if (_feedSubscriptions.Count > 0)
            {
                foreach (ExchangeRateSubscriptionData sd in _feedSubscriptions.Values)
                {
                    // Every open feed is sent its subscription again under the new account; with
                    // no account nothing is sent.
                    if (!string.IsNullOrEmpty(_accountId))
                    {
                        sd.Feed.SetSubscription(_accountId, sd.CurrencyPair, _fields);
                    }
                }
            }
        }

        public void SubscribeList(EventHandler<ExchangeRateUpdateEventArgs> handler,
            ICollection<CurrencyPair> currencyPairs)
        {
            // Example: a handler on A and B calls this with {B, C}. B is kept and gets its current
            // value, C is added, and A is unsubscribed.
            List<CurrencyPair> subscribeList = new List<CurrencyPair>(currencyPairs);
            List<CurrencyPair> unsubscribeList = new List<CurrencyPair>();
            // Adds and removals wait for the loops below, because changing _handlers while
            // enumerating it would throw.
            foreach (KeyValuePair<CurrencyPair, Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>> p in
                _handlers)
            {
                if (p.Value.ContainsKey(handler))
                {
                    if (currencyPairs.Contains(p.Key))
                    {
                        subscribeList.Remove(p.Key);
                        FireUpdateForCurrencyPair(p.Key, handler);
                    }
                    else
                    {
                        unsubscribeList.Add(p.Key);
                    }
                }
            }

            foreach (CurrencyPair cp in subscribeList)
            {
                AddSubscription(cp, handler);
            }

            foreach (CurrencyPair cp in unsubscribeList)
            {
                this.Unsubscribe(cp, handler);
            }
        }

        public void AddSubscription(CurrencyPair currencyPair,
            EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> dh;
            if (!_handlers.TryGetValue(currencyPair, out dh))
            {
                dh = new Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>();
                _handlers[currencyPair] = dh;
            }
            // Adding again also reactivates a suspended handler.
            dh[handler] = true;
            FireUpdateForCurrencyPair(currencyPair, handler);
        }

        private void FireUpdateForCurrencyPair(CurrencyPair currencyPair,
            EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            // Null when every handler on the pair is suspended, so nothing is fired. For a feed
            // opened just now, the handler receives Mid as NaN.
            var sd = UpdateSubscriptionStateForCurrencyPair(currencyPair);
            if (sd != null)
            {
                handler(this, GetUpdateArgs(sd));
            }
        }

        private void Feed_ExchangeRateUpdate(object sender, ExchangeRateFeedUpdateEventArgs e)
        {
            if (e.UpdatedFields == null || e.UpdatedFields.Count == 0)
            {
                return;
            }

            ExchangeRateSubscriptionData sd;
            // Updates for a pair without an open feed are dropped.
            if (!_feedSubscriptions.TryGetValue(e.CurrencyPair, out sd))
            {
                return;
            }
            bool anyFieldUpdated = false;
            foreach (FeedData fd in e.UpdatedFields)
            {
                TradeFeedField u = fd.Field;
                // Only a changed mid counts; if one update holds several mid entries, the last one
                // wins.
                if (u == TradeFeedField.Mid && sd.Mid != fd.Value)
                {
                    sd.Mid = fd.Value;
                    anyFieldUpdated = true;
                }
            }

            // A repeat of the same value raises nothing.
            if (!anyFieldUpdated)
            {
                return;
            }

            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> d;
            if (_handlers.TryGetValue(e.CurrencyPair, out d))
            {
                // One argument object is shared by every handler on the pair.
                ExchangeRateUpdateEventArgs args =
                    new ExchangeRateUpdateEventArgs(
                        e.CurrencyPair,
                        sd.Mid,
                        DateTime.Now);

                foreach (KeyValuePair<EventHandler<ExchangeRateUpdateEventArgs>, bool> kv in d)
                {
                    // Suspended handlers are skipped. Resume does not push the missed value; a
                    // later subscribe call does.
                    if (kv.Value)
                    {
                        RaiseConnectionEvent(kv.Key, args, "ExchangeRateUpdate");
                    }
                }
            }
        }

        private void Feed_InvalidInstrument(object sender, RejectedEventArgs e)
        {
            this.Log.Warn("ExchangeRateFeed - invalid instrument: " + e.Reason);
        }

        public bool Unsubscribe(CurrencyPair currencyPair,
            EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            if (currencyPair == null)
            {
                throw new ArgumentNullException(nameof(currencyPair));
            }
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            ExchangeRateSubscriptionData sd;
            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> d;

            // Returns false if the handler is not registered for the pair, whether active or
            // suspended.
            if (_handlers.TryGetValue(currencyPair, out d))
            {
                bool unsubscribedItem = d.Remove(handler);

                // Removing the last handler, active or suspended, closes the pair's feed and drops
                // its cached mid.
                if (d.Count == 0)
                {
                    _handlers.Remove(currencyPair);
                    if (_feedSubscriptions.TryGetValue(currencyPair, out sd))
                    {
                        sd.Feed.ExchangeRateFeedUpdate -= Feed_ExchangeRateUpdate;
                        sd.Feed.InvalidInstrument -= Feed_InvalidInstrument;
                        sd.Feed.Dispose();
                        _feedSubscriptions.Remove(currencyPair);
                    }
                }

                return unsubscribedItem;
            }

            return false;

        }

        /// <summary>
        /// Marks the handler inactive. If it was the last active one, the pair's feed is disposed
        /// and its mid lost, but the handler stays registered.
        /// </summary>
        private bool Suspend(CurrencyPair currencyPair,
            EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> dh;

            if (_handlers.TryGetValue(currencyPair, out dh))
            {
                dh[handler] = false;
                UpdateSubscriptionStateForCurrencyPair(currencyPair);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the handler active and reopens the pair's feed if none is open, without pushing a
        /// value.
        /// </summary>
        private bool Resume(CurrencyPair currencyPair,
            EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> dh;

            if (_handlers.TryGetValue(currencyPair, out dh))
            {
                dh[handler] = true;
                UpdateSubscriptionStateForCurrencyPair(currencyPair);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reconciles the feed table with the handler table for one pair and returns its
        /// subscription data, or null when no handler is active. With one active and one suspended
        /// handler, noHandlers ends false and the feed is kept or created.
        /// </summary>
        private ExchangeRateSubscriptionData UpdateSubscriptionStateForCurrencyPair(CurrencyPair currencyPair)
        {
            Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool> dh;
            ExchangeRateSubscriptionData sd = null;

            if (_handlers.TryGetValue(currencyPair, out dh))
            {
                bool noHandlers;

                // An empty handler map also drops the pair from the handler table.
                if (dh.Count == 0)
                {
                    noHandlers = true;
                    _handlers.Remove(currencyPair);
                }
                else
                {
                    noHandlers = true;
                    foreach (KeyValuePair<EventHandler<ExchangeRateUpdateEventArgs>, bool> kv in dh)
                    {
                        // Stays true only while every flag seen so far is false.
                        noHandlers &= !kv.Value;
                    }
                }

                if (noHandlers)
                {
                    if (_feedSubscriptions.TryGetValue(currencyPair, out sd))
                    {
                        sd.Feed.ExchangeRateFeedUpdate -= Feed_ExchangeRateUpdate;
                        sd.Feed.InvalidInstrument -= Feed_InvalidInstrument;
                        sd.Feed.Dispose();
                        sd = null;
                    }

                    // Removed even when no feed was open.
                    _feedSubscriptions.Remove(currencyPair);
                }
                else
                {
                    if (!_feedSubscriptions.TryGetValue(currencyPair, out sd))
                    {
                        sd = new ExchangeRateSubscriptionData(currencyPair)
                        {
                            Feed = ((IServiceProviderExt)Connection).GetService<IExchangeRateFeed>()
                        };
                        // The new feed is hooked to both events and stored before it is
                        // subscribed, so its first update finds the entry.
                        sd.Feed.ExchangeRateFeedUpdate += Feed_ExchangeRateUpdate;
                        sd.Feed.InvalidInstrument += Feed_InvalidInstrument;
                        _feedSubscriptions[currencyPair] = sd;

                        // Without a default account, the feed waits for the refresh callback to
                        // subscribe it.
                        if (!string.IsNullOrEmpty(_accountId))
                        {
                            sd.Feed.SetSubscription(_accountId, currencyPair, _fields);
                        }
                    }
                }
            }

            return sd;
        }

        public void Unsubscribe(EventHandler<ExchangeRateUpdateEventArgs> handler)
        {
            // Pairs are collected first because Unsubscribe removes entries from _handlers.
            List<CurrencyPair> removal = new List<CurrencyPair>();
            foreach (KeyValuePair<CurrencyPair, Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>> p in
                _handlers)
            {
                if (p.Value.ContainsKey(handler))
                {
                    removal.Add(p.Key);
                }
            }

            foreach (CurrencyPair cp in removal)
            {
                this.Unsubscribe(cp, handler);
            }
        }

        /// <summary>
        /// Matches handlers by delegate target reference, giving one entry per pair. Static
        /// handlers have a null target and are never matched, since callers return early on null.
        /// </summary>
        private Dictionary<CurrencyPair, EventHandler<ExchangeRateUpdateEventArgs>> GetHandlersForSubscriber(
            object subscriber)
        {
            var columns = new Dictionary<CurrencyPair, EventHandler<ExchangeRateUpdateEventArgs>>();
            foreach (KeyValuePair<CurrencyPair, Dictionary<EventHandler<ExchangeRateUpdateEventArgs>, bool>> cds in
                _handlers)
            {
                foreach (var k in cds.Value.Keys)
                {
                    if (k.Target == subscriber)
                    {
                        columns.Add(cds.Key, k);
                    }
                }
            }
            return columns;
        }

        public void UnsubscribeAll(object subscriber)
        {
            // A null subscriber is ignored rather than rejected.
            if (subscriber == null)
            {
                return;
            }

            var columns = this.GetHandlersForSubscriber(subscriber);
            foreach (var column in columns)
            {
                this.Unsubscribe(column.Key, column.Value);
            }
        }

        public void SuspendAll(object subscriber)
        {
            if (subscriber == null)
            {
                return;
            }

            var columns = this.GetHandlersForSubscriber(subscriber);
            foreach (var column in columns)
            {
                this.Suspend(column.Key, column.Value);
            }
        }

        public void ResumeAll(object subscriber)
        {
            if (subscriber == null)
            {
                return;
            }

            var columns = this.GetHandlersForSubscriber(subscriber);
            foreach (var column in columns)
            {
                this.Resume(column.Key, column.Value);
            }
        }
    }
}
