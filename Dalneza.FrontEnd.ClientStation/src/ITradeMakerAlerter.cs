using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Controller for instrument state and alert handling.
    /// </summary>
    public interface ITradeMakerAlerter : IInstrumentStateProvider, IInstrumentAlertSupport, IDisposable
    {
        /// <summary>
        /// Sets up the controller to only subscribe to a specified <paramref name="instrument"/>.
        /// </summary>
        void SetSingleSubscription(InstrumentData instrument);
        
    }
}
