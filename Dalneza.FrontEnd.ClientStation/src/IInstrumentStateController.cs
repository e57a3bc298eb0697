/*
 * Disposable contract for tracking the currently selected instrument, running an action on an
 * instrument, and raising alert, alert-over and flash events to subscribers.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IInstrumentStateController : IDisposable
    {
        event EventHandler<InstrumentAlertArgs> OnInstrumentAlert;
        event EventHandler<EventArgs> OnInstrumentAlertOver;
        event EventHandler<InstrumentFlashArgs> OnInstrumentFlash;

        InstrumentData CurrentlySelectedInstrument { get; }

        void SetSelectedInstrument(InstrumentData instrument);
        void DoAction(InstrumentData instrument);
    }
}
