/*
 * Defines a disposable, change-notifying view model that exposes the current broker and strategy
 * group, the lists to pick them from, an exchange name, a description and visibility and
 * initialization flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface IStrategyBrokerViewModel: IDisposable, INotifyPropertyChanged
    {
        bool IsVisible { get; }
        IAlgorithmicOrderBroker Broker { get; }
        IAlgorithmicOrderStrategyGroup StrategyGroup { get; }
        IList<IAlgorithmicOrderStrategyGroup> StrategyGroups { get; }
        IList<IAlgorithmicOrderBroker> Brokers { get; }
        string ExchangeName { get; }
        /// <summary>
        /// Broker and StrategyGroup are read-only, so callers change either selection only through
        /// these two methods.
        /// </summary>
        void SetStrategyGroup(IAlgorithmicOrderStrategyGroup strategyGroup);
        void SetBroker(IAlgorithmicOrderBroker broker);
        string Description { get; }
        bool Initialized { get; }
    }
}
