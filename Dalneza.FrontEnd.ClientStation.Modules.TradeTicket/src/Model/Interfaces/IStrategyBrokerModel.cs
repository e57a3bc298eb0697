/*
 * Declares a model for choosing an algorithmic order strategy group and a broker. It lists the
 * groups and supported brokers, takes selections through setters, exposes the selections as
 * read-only properties, reports changes through property-change notification and is disposable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces
{
    public interface IStrategyBrokerModel : INotifyPropertyChanged, IDisposable
    {
        IAlgorithmicOrderStrategyGroup SelectedStrategyGroup { get; }
        IAlgorithmicOrderBroker SelectedBroker { get; }
        string ExchangeName { get; }
        IList<IAlgorithmicOrderStrategyGroup> GetStrategyGroups();
        void SetStrategyGroup(IAlgorithmicOrderStrategyGroup strategyGroup);
        IList<IAlgorithmicOrderBroker> GetSupportedBrokers();
        void SetBroker(IAlgorithmicOrderBroker brokerName);
        bool IsStrategyBrokerPanelEnabledFromState { get; }
        bool Initialized { get; }
    }
}
