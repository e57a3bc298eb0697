/*
 * Declares the models that selector controls receive; each builds on ILegacyControlModel, which
 * supplies a Windows Forms ToolTip. The instrument selector model also raises property changes and
 * exposes instrument handling, state, shell, data list, an option sub-model and a validation
 * result. The account and allocation key models both provide client information, and the account
 * model also gives its supported instrument types.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	public interface ILegacyControlModel
	{
		System.Windows.Forms.ToolTip ToolTipProvider { get; }
	}

	public interface IInstrumentSelectorModel : ILegacyControlModel, INotifyPropertyChanged
	{
		IInstrumentHandler InstrumentHandler { get; }
		IInstrumentStateProvider InstrumentStateProvider { get; }
		IShell Shell { get; }
		InstrumentTypes SupportedInstrumentTypes { get; }

		InstrumentDataList InstrumentDataList { get; }
		ContractOptionSelectorViewModel ContractOptionSelectorViewModel { get; }

		IValidationResult ValidationResult { get; }
	}


	public interface IAccountSelectorModel : ILegacyControlModel
	{
		InstrumentTypes SupportedInstrumentTypes { get; }
		IClientInformation ClientInformation { get; }
	}

	public interface IAllocationKeySelectorModel : ILegacyControlModel
	{
		IClientInformation ClientInformation { get; }
	}
}
