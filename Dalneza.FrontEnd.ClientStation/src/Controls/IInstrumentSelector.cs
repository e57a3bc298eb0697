/*
 * Describes an instrument picker tied to a module linking group, whose selected InstrumentData can
 * be read or set, and which can show itself and refresh recently traded instruments. A separate
 * interface changes the instrument category.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IInstrumentSelector
	{
		/// <summary>
		/// CancelEventHandler gives subscribers a CancelEventArgs whose Cancel flag they can set.
		/// </summary>
		event CancelEventHandler InstrumentSelected;

		IModuleLinkingGroup ModuleLinkingGroup { get; set; }
		InstrumentData SelectedInstrumentData { get; }

		void ShowSelector();
		void SetSelectedInstrumentData( InstrumentData selection );

		bool Enabled { get; set; }

		void RefreshRecentlyTradedInstruments();

	}

	public interface IInstrumentSelectorSingleBehavior
	{
		void ChangeInstrumentCategory( InstrumentCategory instrumentCategory );
	}
}
