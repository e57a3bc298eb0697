/*
 * Provides option instruments and the picker model to a ticket tab. It exposes the root, specific
 * and initial underlying instruments, a TrySetOption that reports success, an editing-orders flag,
 * and calls that begin and end an option change.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IContractOptionsProvider : ITabModel, IAccountProvider, IInstrumentProvider, INotifyPropertyChanged
	{
        InstrumentData OptionRootInstrument { get; }
        InstrumentData SpecificOptionInstrument { get; }
        InstrumentData InitialUnderlyingInstrument { get; }

		bool TrySetOption(InstrumentData instrument);
		bool IsEditingOrders { get; }
        IContractOptionsModel ContractOptionsModel { get; }
        void BeginChangeOption();
		void EndChangeOption();
	}
}
