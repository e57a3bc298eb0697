/*
 * Defines a disposable, change-notifying view model that exposes an underlying legs strategy
 * definition, a summary string, a visibility flag and a nested grid view model.
 */
using System;
using System.ComponentModel;

using Dalneza.Mits2.Communication.Clients.Internal;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IUnderlyingLegsViewModel: INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }
        string Summary { get; }

        UnderlyingLegsViewModel.IUnderlyingLegsGridViewModel GridViewModel { get; }
        IStrategyDefinition UnderlyingLegs { get; }
    }
}
