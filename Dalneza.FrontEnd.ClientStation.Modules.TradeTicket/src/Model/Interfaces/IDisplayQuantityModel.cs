/*
 * Display quantity panel state: a checkbox, a mode choosing between shares and percent of average
 * depth, a value for each mode, and a show flag for each of the two value fields.
 */
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IDisplayQuantityModel : IInstrumentProvider, INotifyPropertyChanged, IDisposable
    {
        bool IsDisplayQuantityPanelEnabledFromState { get; }
        bool DisplayQuantityPanelCollapsed { get; set; }
        bool HasMandatoryDisplayQuantityParameters { get; }
        bool DisplayQuantityChecked { get; set; }
		DisplayQuantityMode DisplayQuantityMode { get; set; }
		Double DisplayQuantityShares { get; set; }
        Double DisplayQuantityAverageDepth { get; set; }
        bool ShowDisplayQuantityShares { get; }
        bool ShowDisplayQuantityAverageDepth { get; }

        /// <summary>
        /// Turns a single meta parameter on or off, like
        /// IAlgorithmicOrderStrategy.SetParameterEnabled.
        /// </summary>
        void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable);
    }
}
