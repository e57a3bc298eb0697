/*
 * Declares the dark block panel contract. Supports flags are read-only capabilities, while the
 * matching Use flags, limit price and allocation rate are settable. Parameters keyed by
 * AlgorithmicOrderMetaParameter can be queried for mandatory or enabled state and switched on or
 * off.
 */
using System;
using System.ComponentModel;

using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IDarkBlockPostingViewModel : IDisposable, INotifyPropertyChanged
    {
        bool IsCollapsed { get; set; }
        bool IsVisible { get; }
        bool Initialized { get; }
        bool SupportsDarkBlockCross { get; }
        bool SupportsDarkBlockPosting { get; }
        bool SupportsDarkBlockLimitPrice { get; }
        bool SupportsNighthawkAllocationRate { get; }
        bool UseDarkBlockCross { get; set; }
        bool UseDarkBlockPosting { get; set; }
        double DarkBlockLimitPrice { get; set; }
        double NighthawkAllocationRate { get; set; }
        InstrumentData Instrument { get; }

        /// <summary>
        /// Same per-parameter trio as the algorithmic order contract, keyed by
        /// AlgorithmicOrderMetaParameter.
        /// </summary>
        bool IsMandatory(AlgorithmicOrderMetaParameter param);
        bool IsParameterEnabled(AlgorithmicOrderMetaParameter param);
        void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable);
    }
}
