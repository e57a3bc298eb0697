using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Keeps a list of subscriptions (instruments) and the data collected for them, tells listeners
    /// when the data of a subscription changes (<see cref="SomethingChanged"/>) and reports the alert
    /// state of instruments (<see cref="IInstrumentStateProvider"/>).
    /// </summary>
    public abstract class InstrumentAlerterBase<T, TSubscription> : IInstrumentStateProvider, IDisposable
        where T : ISubscriptionCarrier<TSubscription>
        where TSubscription : class
    {
        private readonly bool _sendUpdateWhenAdding;
        private readonly List<TSubscription> _subscriptions = new List<TSubscription>();

        /// <param name="serviceProvider">Provides the services the alerter reads from.</param>
        /// <param name="sendUpdateWhenAdding">When true, adding a subscription sends its current data.</param>
        protected InstrumentAlerterBase(IServiceProviderExt serviceProvider, bool sendUpdateWhenAdding)
        {
            ServiceProvider = serviceProvider;
            _sendUpdateWhenAdding = sendUpdateWhenAdding;
        }

        public event EventHandler<InstrumentAlerterEventArgs<T, TSubscription>> SomethingChanged;

        public event EventHandler<ErrorMessageEventArgs> UserError;

        public event EventHandler<InstrumentStateEventArgs> StateChanged;

        protected IServiceProviderExt ServiceProvider { get; private set; }

        /// <summary>
        /// The data collected for the subscriptions.
        /// </summary>
        protected abstract IList<T> InfoCollection { get; }

        public IList<TSubscription> Subscriptions
        {
            get { return _subscriptions; }
        }

        public string ModuleName
        {
            get { return GetModuleName(); }
        }

        public bool AlreadySubscribedTo(TSubscription instrument)
        {
            return _subscriptions.Any(s => InstrumentCondition(s, instrument));
        }

        /// <returns>true if added, false when already subscribed or null</returns>
        public virtual bool AddSubscription(TSubscription instrument)
        {
            if (instrument == null || AlreadySubscribedTo(instrument))
                return false;

            _subscriptions.Add(instrument);
            SubscriptionsChanged();
            if (_sendUpdateWhenAdding)
                SendUpdate(instrument);
            return true;
        }

        /// <returns>true if removed, false otherwise</returns>
        public virtual bool RemoveSubscription(TSubscription instrument)
        {
            var removed = _subscriptions.RemoveAll(s => InstrumentCondition(s, instrument)) > 0;
            if (removed)
                SubscriptionsChanged();
            return removed;
        }

        public virtual void ClearSubscriptions()
        {
            _subscriptions.Clear();
            SubscriptionsChanged();
        }

        /// <summary>
        /// Makes <paramref name="instrument"/> the only subscription; nothing happens when it already is.
        /// </summary>
        public void SetSingleSubscription(TSubscription instrument)
        {
            if (_subscriptions.Count == 1 && AlreadySubscribedTo(instrument))
                return;

            ClearSubscriptions();
            AddSubscription(instrument);
        }

        public bool GetInstrumentState(Instrument instrument, out int iconIndex, out string alertText)
        {
            return OnDoGetInstrumentState(instrument, out iconIndex, out alertText);
        }

        public bool GetInstrumentOpen(Instrument instrument)
        {
            return OnDoGetInstrumentOpen(instrument);
        }

        public void DoAction(Instrument instrument)
        {
            OnDoAction(instrument);
        }

        /// <summary>
        /// Sends the current data of every subscription.
        /// </summary>
        public void SendUpdates()
        {
            foreach (var subscription in _subscriptions.ToList())
            {
                SendUpdate(subscription);
            }
        }

        protected void SendUpdate(TSubscription instrument)
        {
            OnSomethingChanged(instrument, GetFirstInfoObject(instrument));
        }

        /// <summary>
        /// The first collected data item of the subscription, or the default value.
        /// </summary>
        protected T GetFirstInfoObject(TSubscription instrument)
        {
            return InfoCollection.FirstOrDefault(info => InfoMatches(info, instrument));
        }

        /// <summary>
        /// Tells whether a collected data item belongs to the subscription.
        /// </summary>
        protected virtual bool InfoMatches(T info, TSubscription instrument)
        {
            return InstrumentCondition(info.Subscription, instrument);
        }

        /// <summary>
        /// Tells whether two subscriptions are the same one.
        /// </summary>
        protected virtual bool InstrumentCondition(TSubscription first, TSubscription second)
        {
            return Equals(first, second);
        }

        /// <summary>
        /// Called after the subscriptions changed; drops the data of instruments no longer subscribed.
        /// </summary>
        protected virtual void SubscriptionsChanged()
        {
            var stale = InfoCollection.Where(info => !AlreadySubscribedTo(info.Subscription)).ToList();
            foreach (var info in stale)
            {
                InfoCollection.Remove(info);
            }
        }

        protected virtual void OnSomethingChanged(TSubscription instrument, T data = default(T))
        {
            var handler = SomethingChanged;
            if (handler != null)
                handler(this, new InstrumentAlerterEventArgs<T, TSubscription>(instrument, data));
        }

        /// <summary>
        /// Reports the current alert state of <paramref name="instrument"/> to the StateChanged listeners.
        /// </summary>
        protected void OnStateChanged(Instrument instrument)
        {
            var handler = StateChanged;
            if (handler == null)
                return;

            int iconIndex;
            string alertText;
            bool inAlert = GetInstrumentState(instrument, out iconIndex, out alertText);
            handler(this, new InstrumentStateEventArgs(instrument, inAlert, iconIndex, alertText));
        }

        protected void OnUserError(string message)
        {
            var handler = UserError;
            if (handler != null)
                handler(this, new ErrorMessageEventArgs(message));
        }

        /// <summary>
        /// The module that handles the alerts; none unless overridden.
        /// </summary>
        protected virtual string GetModuleName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Alerters without alert states report no alert unless overridden.
        /// </summary>
        protected virtual bool OnDoGetInstrumentState(Instrument instrument, out int iconIndex, out string alertText)
        {
            iconIndex = -1;
            alertText = string.Empty;
            return false;
        }

        protected virtual bool OnDoGetInstrumentOpen(Instrument instrument)
        {
            return false;
        }

        /// <summary>
        /// Alerters without an action ignore the request unless overridden.
        /// </summary>
        protected virtual void OnDoAction(Instrument instrument)
        {
            ClientStation.Log.Debug($"{GetType().Name}: no action for instrument '{instrument}'");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscriptions.Clear();
                SomethingChanged = null;
                UserError = null;
                StateChanged = null;
            }
        }
    }
}
