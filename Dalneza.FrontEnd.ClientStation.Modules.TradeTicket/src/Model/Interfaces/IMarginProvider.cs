/*
 * Defines what a ticket model supplies to a margin panel: bid and ask margin prices with their
 * validity, the open/close type, whether a margin request is currently possible, and the panel's
 * collapsed and enabled flags.
 */
using System.ComponentModel;
using Dalneza.Mits2.Communication;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IMarginProvider : ITabModel, IAccountProvider, IInstrumentProvider, INotifyPropertyChanged
	{
		bool MarginPanelCollapsed { get; set; }
		bool MarginPanelEnabledFromSettings { get; set; }
		bool MarginPanelEnabledFromState { get; }

		bool ShowBuyMargin { get; }
		bool ShowSellMargin { get; }
		double MarginBidPrice { get; }
		PriceValidity BidPriceValidity { get; }
		double MarginAskPrice { get; }
		PriceValidity AskPriceValidity { get; }
		bool MarginPriceBasedOnMarketPrice { get; }
		bool MarginRequestCurrentlyPossible { get; }
		OpenCloseType OpenClose { get; }

		/// <summary>
		/// Lets the provider return its own IMarginModel for a given synchronizer; IModelFactory
		/// also declares a CreateMarginModel that takes this provider, a synchronizer and a shell.
		/// </summary>
		IMarginModel CreateMarginModel(System.ComponentModel.ISynchronizeInvoke synchronize);
	}
}
