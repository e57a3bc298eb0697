/*
 * Holds the allocation key and position build-up state for a ticket. The key can be set directly
 * or switched to automatic through AllocationAutoCheckChanged, and a TradeStateUpdated event is
 * available to listeners.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IAllocationModel : IAccountProvider, INotifyPropertyChanged
	{
		event EventHandler TradeStateUpdated;

		AllocationKeyInfo AllocationKey { get; }
		Boolean AllocationKeyAuto { get; }
		IClientInformation ClientInformation { get; }
		Boolean AllocationPreviewBuy { get; }
		Boolean AllocationPreviewSell { get; }
		bool InstrumentSupportsAllocation { get; }
		bool AccountSupportsAllocation { get; }
		bool SupportsPositionBuildUp { get; }
		bool PositionBuildUpVisible { get; }
		bool PositionBuildUp { get; }

        void SetAllocationKey(AllocationKeyInfo key);
		void AllocationAutoCheckChanged(bool autoChecked);

		/// <summary>
		/// Builds module parameters for one trade side at a time, matching the separate
		/// AllocationPreviewBuy and AllocationPreviewSell flags.
		/// </summary>
		ModuleParameters GetAllocationModuleParameters(BuySellType buysell);

		void SetPositionBuildUp(bool positionBuildUp);

        void SetResetAllocationAfterTrade(bool b);
    }
}
