/*
 * Declares the display quantity panel contract. A checked flag and a DisplayQuantityMode sit
 * beside two settable values, Shares and AverageDepth, each with a read-only Show flag, plus
 * collapse and visibility state.
 */
using System;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IDisplayQuantityViewModel: INotifyPropertyChanged, IDisposable
    {
        bool IsCollapsed { get; set; }
        bool IsVisible { get; }

        double Shares { get; set; }
        double AverageDepth { get; set; }
        InstrumentData Instrument { get; }
        bool DisplayQuantityChecked { get; set; }
        DisplayQuantityMode DisplayQuantityMode { get; set; }
        bool ShowShares { get; }
        bool ShowAverageDepth { get; }
 
        /// <summary>
        /// Only the enabling half of the per-parameter trio is declared here, and mandatory state
        /// is reduced to this single flag.
        /// </summary>
        bool HasMandatoryParameters { get; }

        void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable);
    }
}
