/*
 * Lets a ticket pick an algorithmic strategy group and broker held in an IStrategyBrokerModel.
 * Choices go through SetStrategyGroup and SetBroker to the model. The view model learns the result
 * only from the model's PropertyChanged, which it re-raises by name. The lists are fetched from
 * the model on every read, and Description searches the selected group for the strategy matching
 * the current exchange and broker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class StrategyBrokerViewModel : ViewModelBase, IStrategyBrokerViewModel
    {
        /// <summary>
        /// Dispose sets this to null, and only Description checks for that, so the other members
        /// need an undisposed instance.
        /// </summary>
        private IStrategyBrokerModel _model;
        public bool IsVisible
        {
            get { return _model.IsStrategyBrokerPanelEnabledFromState; }
        }

        public string ExchangeName
        {
            get { return _model.ExchangeName; }
        }

        public IAlgorithmicOrderStrategyGroup StrategyGroup
        {
            get
            {
                return _model.SelectedStrategyGroup;
            }
        }

        public IList<IAlgorithmicOrderStrategyGroup> StrategyGroups
        {
            get
            {
                // Calls GetStrategyGroups on every read, so each binding refresh asks the model
                // again.
                return _model.GetStrategyGroups();
            }
        }

        public IAlgorithmicOrderBroker Broker
        {
            get
            {
                return _model.SelectedBroker;
            }
        }

        public IList<IAlgorithmicOrderBroker> Brokers
        {
            get
            {
                return _model.GetSupportedBrokers();
            }
        }

        public string Description
        {
            get
            {
                // Returns empty text once disposed or when no group is selected.
                if (_model == null || _model.SelectedStrategyGroup == null)
                {
                    return string.Empty;
                }

                // return description of selected strategy which has the same broker, exchange as the one selected in group
                foreach (var strategy in _model.SelectedStrategyGroup.Strategies)
                {
                    // The first strategy whose exchanges include the model's ExchangeName and
                    // whose broker is the same object as the selected Broker wins. For example,
                    // with strategies for brokers A and B on that exchange and B selected, B's
                    // description is returned.
                    if (strategy.Exchanges.Contains(_model.ExchangeName) && strategy.Broker == Broker)
                    {
                        return strategy.Description;
                    }
                }

                return string.Empty;
            }
        }


        public bool Initialized
        {
            get { return _model.Initialized; }
        }

        public StrategyBrokerViewModel(IStrategyBrokerModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            _model = model;
            _model.PropertyChanged += Model_PropertyChanged;
        }

        public void SetStrategyGroup(IAlgorithmicOrderStrategyGroup strategyGroup)
        {
            // The model applies the change and reports it, so no local state is updated here.
            _model.SetStrategyGroup(strategyGroup);
        }

        public void SetBroker(IAlgorithmicOrderBroker broker)
        {
            _model.SetBroker(broker);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // A second Dispose finds _model null and does nothing.
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
                _model = null;
            }
        }

        #endregion
    }
}
