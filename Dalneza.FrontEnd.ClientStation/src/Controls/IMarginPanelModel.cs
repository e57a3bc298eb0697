/*
 * Models a margin panel: read-only buy and sell initial and maintenance margin changes, net free
 * balance, price validity and display flags, with settable collapse and visibility state.
 * INotifyPropertyChanged lets a view follow changes, IDisposable means the owner should dispose
 * it, and RequestUpdateMargin asks for new figures.
 */
using System;
using System.ComponentModel;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IMarginPanelModel : INotifyPropertyChanged, IDisposable
	{
		string BaseCurrency { get; }
		bool CanRefresh { get; }
		double InitialMarginChangeBuy { get; }
		double InitialMarginChangeSell { get; }
		bool IsCollapsed { get; set; }

		bool IsMarginInfoAvailable { get; }
		bool IsMarginInfoValid { get; }
		bool IsVisible { get; set; }
		double MaintenanceMarginChangeBuy { get; }
		double MaintenanceMarginChangeSell { get; }
		double InitialNetFreeBalance { get; }
		PriceValidity MarginAskPriceValidity { get; }
		PriceValidity MarginBidPriceValidity { get; }
		bool ShowBuyMargin { get; }
		bool ShowSellMargin { get; }
		void RequestUpdateMargin();
	}
}
