/*
 * Declares a collapsible option greeks panel that pairs eight read-only strings with eight
 * read-only Show flags of matching names.
 */
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IGreeksViewModel : INotifyPropertyChanged, IDisposable
    {
        bool IsVisible { get; }
        bool IsCollapsed { get; set; }
        bool ShowGreeksVolatilityBid { get; }
        bool ShowGreeksVolatilityAsk { get; }
        bool ShowGreeksVolatilityMid { get; }
        bool ShowGreeksDeltaMid { get; }
        bool ShowGreeksGammaMid { get; }
        bool ShowGreeksRhoMid { get; }
        bool ShowGreeksThetaMid { get; }
        bool ShowGreeksVegaMid { get; }

        /// <summary>
        /// Values are exposed as strings, so views bind them as text.
        /// </summary>
        string GreeksVolatilityBid { get; }
        string GreeksVolatilityAsk { get; }
        string GreeksVolatilityMid { get;}
        string GreeksDeltaMid { get;}
        string GreeksGammaMid { get;}
        string GreeksRhoMid { get;}
        string GreeksThetaMid { get;}
        string GreeksVegaMid { get; }
    }
}
