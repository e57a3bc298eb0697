/*
 * Describes a market rates and Greeks panel model: mid spot, forward and volatility, the four
 * values delta, gamma, theta and vega, their currency and trade currency, and a forex option
 * validity flag. TradeDataUpdated is raised alongside property-change notification.
 */
using System.ComponentModel;


using Dalneza.FrontEnd.ClientStation.Modules.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IMarketRatesAndGreeksModel : ITabModel, IAccountProvider, IInstrumentProvider, INotifyPropertyChanged
	{
		event System.EventHandler TradeDataUpdated;

		bool IsValidForForexOption { get; }
		double MidSpot { get; }
		double MidForward { get; }
		double MidVolatility { get; }

		double Delta { get; }
		double Gamma { get; }
		double Theta { get; }
		double Vega { get; }

		/// <summary>
		/// GreekPresentationType and the collapsed and enabled-from-settings flags are the three
		/// members a caller can set; everything else is read-only.
		/// </summary>
		GreekPresentation GreekPresentationType { get; set; }
		string Currency { get; }
		string TradeCurrency { get; }

		bool MarketRatesAndGreeksPanelCollapsed { get; set; }
		bool MarketRatesAndGreeksPanelEnabledFromState { get; }
		bool MarketRatesAndGreeksPanelEnabledFromSettings { get; set; }
	}
}
