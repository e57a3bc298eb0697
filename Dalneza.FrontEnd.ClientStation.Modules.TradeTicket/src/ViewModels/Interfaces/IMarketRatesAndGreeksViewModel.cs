/*
 * Declares a collapsible panel exposing mid spot, forward, volatility and four greeks as read-only
 * strings, observable and disposable.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IMarketRatesAndGreeksViewModel : IDisposable, INotifyPropertyChanged
    {
        bool IsCollapsed { get; set; }
        bool IsVisible { get; }

        string MidSpot { get; }
        string MidForward { get; }
        string MidVolatility { get; }
        string Delta { get; }
        string Gamma { get; }
        string Theta { get; }
        string Vega { get; }
    }
}
