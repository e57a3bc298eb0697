/*
 * Declares a source of valid strategy groups and brokers, with the brokers for one group looked up
 * on demand. SetStrategy takes the group and the broker together in one call, and changes are
 * reported through property-change notification.
 */
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IStrategyProvider : System.ComponentModel.INotifyPropertyChanged
    {
        IList<IAlgorithmicOrderStrategyGroup> ValidStrategyGroups { get; }
        IAlgorithmicOrderStrategyGroup SelectedStrategyGroup { get; }
        IAlgorithmicOrderBroker SelectedStrategyBroker { get; }
        IList<IAlgorithmicOrderBroker> Brokers { get; }
        string ExchangeName { get; }
        IList<IAlgorithmicOrderBroker> GetBrokersForStrategyGroup(IAlgorithmicOrderStrategyGroup group);
        void SetStrategy(IAlgorithmicOrderStrategyGroup group, IAlgorithmicOrderBroker broker);
    }
}
