/*
 * Bundles a set of algorithmic order strategies with a display name, a description, the order type
 * the group is monitored as, and the durations it allows. The constructor stores the strategy list
 * and the duration array it is given without copying them, so later changes the caller makes to
 * them show through. HasStrategyForExchange scans that list to decide whether the group can serve
 * a given exchange, instrument type and account type.
 */
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
    public class AlgorithmicOrderStrategyGroup : IAlgorithmicOrderStrategyGroup
    {
        public IList<IAlgorithmicOrderStrategy> Strategies { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public OrderType MonitorAsOrderType { get; private set; }

        public DurationType[] SupportedDurations { get; private set; }

        public AlgorithmicOrderStrategyGroup(List<IAlgorithmicOrderStrategy> strategies, string name, string description, OrderType monitorAsOrderType, DurationType[] supportedDurations)
        {
            Strategies = strategies;
            Name = name;
            Description = description;
            MonitorAsOrderType = monitorAsOrderType;
            SupportedDurations = supportedDurations;
        }

        public bool HasStrategyForExchange(string exchangeShortName, InstrumentTypes instrumentType, AccountType accountType)
        {
            // Each flag in instrumentType must be supported: with supported flags A|B and a
            // requested A, (A|B) & A equals A and the check passes, while a request for A|C fails.
            // A null SupportedAccountType accepts any account. The first matching strategy ends
            // the scan, and an empty list gives false.
            return Strategies.Any(strat => (strat.SupportedInstrumentTypes & instrumentType) == instrumentType &&
                                           strat.Exchanges.Contains(exchangeShortName) &&
                                           (!strat.SupportedAccountType.HasValue || strat.SupportedAccountType == accountType));
        }
    }
}
