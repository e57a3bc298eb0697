/*
 * A disposable alerter over carriers of instrument subscriptions: it reports changes and user
 * errors through events, and keeps subscriptions that can be cleared or set to a single instrument
 * and account.
 */
using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation.Netting
{
    public interface INetAlerterBase<T, TSubscription> :
        IDisposable
        where T : ISubscriptionCarrier<InstrumentContract> where TSubscription : class {
        event EventHandler<InstrumentAlerterEventArgs<T, TSubscription>> SomethingChanged;
        event EventHandler<ErrorMessageEventArgs> UserError;
        void ClearSubscriptions();
        void SetSingleSubscription(TSubscription instrument, string account);
        bool AlreadySingleSubscribedTo(InstrumentContract instrument, string account);
    }
}
