/*
 * Panel state for an instrument: visibility is read-only, while collapse state can be set. Changes
 * are reported through INotifyPropertyChanged.
 */
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IAaopInfoModel : INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }
        bool IsCollapsed { get; set; }
        InstrumentData Instrument { get; }
    }
}
