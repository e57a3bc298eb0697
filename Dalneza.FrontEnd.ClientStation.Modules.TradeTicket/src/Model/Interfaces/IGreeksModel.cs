/*
 * Describes the model behind a ticket's Greeks panel: read-only bid, ask and mid volatility and
 * mid Greeks, a flag for whether to show them, and the panel's collapsed and trade-feed switches,
 * on top of the shared tab, account, instrument and net-value contracts.
 */
using System.ComponentModel;


namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
	public interface IGreeksModel : ITabModel, IAccountProvider, IInstrumentProvider,
		INotifyPropertyChanged, INetValueProvider
	{
		bool RequireTradeFeed { get; set; }

		bool GreeksPanelCollapsed { get; set; }

		bool GreeksPanelEnabledFromState { get; }

		bool ShowVolatilityAndGreeks { get; }
		double GreeksVolatilityBid { get; }
		double GreeksVolatilityAsk { get; }
		double GreeksVolatilityMid { get; }
		double GreeksDeltaMid { get; }
		double GreeksGammaMid { get; }
		double GreeksRhoMid { get; }
		double GreeksThetaMid { get; }
		double GreeksVegaMid { get; }
	}
}
