/*
 * Declares a disposable, collapsible view model with a visibility flag, an instrument and an
 * Initialize call, and it reports changes through property-change notification.
 */
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IAaopInfoViewModel : IDisposable, INotifyPropertyChanged
    {
        bool IsCollapsed { get; set; }
        bool IsVisible { get; }
        InstrumentData Instrument { get; }
        void Initialize();
    }
}
