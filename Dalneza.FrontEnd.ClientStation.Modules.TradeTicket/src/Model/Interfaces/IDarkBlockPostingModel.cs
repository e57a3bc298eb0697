/*
 * State for the dark block posting panel: collapse and enabled-from-state flags, whether mandatory
 * parameters exist, which features are supported, and the user's cross, posting, limit price and
 * allocation rate values.
 */
using Dalneza.FrontEnd.ClientStation.Types;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IDarkBlockPostingModel : ITabModel, IAccountProvider, IInstrumentProvider, INotifyPropertyChanged, IDisposable
    {
        bool IsDarkAccessPanelEnabledFromState { get; }
		bool DarkBlockPostingPanelCollapsed { get; set; }
        bool HasMandatoryDarkBlockPostingParameters { get; }
        /// <summary>
        /// These four Supports flags share their names with members of IAlgorithmicOrderStrategy.
        /// </summary>
        bool SupportsDarkBlockCross { get; }
        bool SupportsDarkBlockPosting { get; }
		bool SupportsDarkBlockLimitPrice { get; }
		bool SupportsNighthawkAllocationRate { get; }
		bool UseDarkBlockCross { get; set; }
        bool UseDarkBlockPosting { get; set; }
        Double DarkBlockLimitPrice { get; set; }
        Double NighthawkAllocationRate { get; set; }
    }
}
