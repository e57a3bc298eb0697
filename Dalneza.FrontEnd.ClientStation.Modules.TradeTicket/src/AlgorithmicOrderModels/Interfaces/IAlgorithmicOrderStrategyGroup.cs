/*
 * Gathers strategies under one name, together with the order type they are monitored as and their
 * allowed durations. HasStrategyForExchange asks whether the group has a strategy for a given
 * exchange, instrument type and account type.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces
{
	public interface IAlgorithmicOrderStrategyGroup
	{
		IList<IAlgorithmicOrderStrategy> Strategies { get; }
		string Name { get; }
		string Description { get; }
		OrderType MonitorAsOrderType { get; }
		DurationType[] SupportedDurations { get; }

		bool HasStrategyForExchange(string exchangeShortName, InstrumentTypes instrumentType, AccountType accountType);
	}
}
