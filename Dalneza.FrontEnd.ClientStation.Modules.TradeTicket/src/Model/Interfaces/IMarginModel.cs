/*
 * Describes the margin panel model: initial and maintenance margin changes for a buy and a sell,
 * initial net free balance and base currency, availability and validity flags, bid and ask price
 * validity, and panel state. RequestUpdateMargin is its only method, with CanRefresh exposed
 * beside it. It is disposable and notifies property changes.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	
	public interface IMarginModel : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// IsCollapsed and MarginPanelEnabledFromSettings are the only settable members; visibility
		/// and tab selection are read-only.
		/// </summary>
		bool IsCollapsed { get; set; }
		bool MarginPanelEnabledFromSettings { get; set; }
		bool MarginPanelEnabledFromState { get; }
		bool TabIsSelected { get; }
		bool IsVisible { get; }

		bool IsMarginInfoAvailable { get; }

		bool IsMarginInfoValid { get; }

		double InitialMarginChangeBuy { get; }

		double InitialMarginChangeSell { get; }

		double MaintenanceMarginChangeBuy { get; }

		double MaintenanceMarginChangeSell { get; }

		double InitialNetFreeBalance { get; }

		string BaseCurrency { get; }

		bool CanRefresh { get; }

		void RequestUpdateMargin();

		bool ShowBuyMargin { get; }
		bool ShowSellMargin { get; }

		bool BasedOnMarketPrice { get; }

		PriceValidity MarginBidPriceValidity { get; }
		PriceValidity MarginAskPriceValidity { get; }
	}
}
