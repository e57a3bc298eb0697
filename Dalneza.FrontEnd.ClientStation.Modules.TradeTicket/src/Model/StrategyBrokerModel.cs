using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Model of the strategy and broker panel: the strategy groups valid for the instrument and
    /// the brokers of the chosen group, both taken from the strategy provider. Choosing a group
    /// keeps the chosen broker when the group offers it, else takes the group's first broker.
    /// </summary>
    public class StrategyBrokerModel : NotifyPropertyChangedBase, IStrategyBrokerModel
    {
        private IStrategyProvider _strategySource;

        public StrategyBrokerModel(IStrategyProvider strategySource)
        {
            _strategySource = strategySource;
            _strategySource.PropertyChanged += StrategySourcePropertyChanged;
        }

        public IAlgorithmicOrderStrategyGroup SelectedStrategyGroup
        {
            get { return _strategySource.SelectedStrategyGroup; }
        }

        public IAlgorithmicOrderBroker SelectedBroker
        {
            get { return _strategySource.SelectedStrategyBroker; }
        }

        public string ExchangeName
        {
            get { return _strategySource.ExchangeName; }
        }

        /// <summary>
        /// The panel is offered once the instrument has strategy groups.
        /// </summary>
        public bool IsStrategyBrokerPanelEnabledFromState
        {
            get { return _strategySource.ValidStrategyGroups != null && _strategySource.ValidStrategyGroups.Count > 0; }
        }

        public bool Initialized
        {
            get { return _strategySource.ValidStrategyGroups != null; }
        }

        public IList<IAlgorithmicOrderStrategyGroup> GetStrategyGroups()
        {
            return _strategySource.ValidStrategyGroups ?? new List<IAlgorithmicOrderStrategyGroup>();
        }

        public void SetStrategyGroup(IAlgorithmicOrderStrategyGroup strategyGroup)
        {
            var brokers = _strategySource.GetBrokersForStrategyGroup(strategyGroup);
            var broker = brokers != null && brokers.Contains(SelectedBroker) ? SelectedBroker : brokers?.FirstOrDefault();
            _strategySource.SetStrategy(strategyGroup, broker);
        }

        public IList<IAlgorithmicOrderBroker> GetSupportedBrokers()
        {
            return SelectedStrategyGroup == null ? _strategySource.Brokers : _strategySource.GetBrokersForStrategyGroup(SelectedStrategyGroup);
        }

        public void SetBroker(IAlgorithmicOrderBroker brokerName)
        {
            _strategySource.SetStrategy(SelectedStrategyGroup, brokerName);
        }

        private void StrategySourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public void Dispose()
        {
            if (_strategySource != null)
            {
                _strategySource.PropertyChanged -= StrategySourcePropertyChanged;
                _strategySource = null;
            }
        }
    }
}
