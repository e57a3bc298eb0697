/*
 * Declares the allocation panel contract. It exposes read-only client, account and allocation-key
 * state, settable buy and sell preview toggles, and position build-up switches. Changes are
 * observable through INotifyPropertyChanged, and the panel is released through IDisposable.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IAllocationViewModel : IDisposable, INotifyPropertyChanged
    {
        bool IsVisible { get; }
        bool AllocationPreviewSell { get; set; }
        bool AllocationPreviewBuy { get; set; }
        bool CurrentAccountSupportsAllocation { get; }

        
        IClientInformation ClientInformation { get; }
        Account Account { get; }
        AllocationKeyInfo AllocationKey { get; }
        bool PositionBuildUp { get; }
        bool AllocationKeyAuto { get; }
        bool SupportsPositionBuildUp { get; }

        void SetAllocationKey(AllocationKeyInfo allocationKey);
        void AllocationAutoCheckChanged(bool autoChecked);
        /// <summary>
        /// Takes the side as an argument, so buy and sell can yield different module parameters
        /// from the same panel state.
        /// </summary>
        ModuleParameters GetAllocationModuleParametersForCurrentTradeLogic(BuySellType buySell);

        void SetPositionBuildUp(bool positionBuildUpEnabled);
        bool PositionBuildUpVisible { get; }

        event EventHandler AllocationPreviewStateUpdated;
    }
}
