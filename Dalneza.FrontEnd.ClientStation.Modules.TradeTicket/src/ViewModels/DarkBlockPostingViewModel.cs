using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// View model of the dark block posting panel of the algorithmic order tab. Like the display
    /// quantity panel, it shows while the strategy offers it and starts expanded when the
    /// strategy has mandatory parameters of its own.
    /// </summary>
    public class DarkBlockPostingViewModel : NotifyPropertyChangedBase, IDarkBlockPostingViewModel
    {
        private readonly IDarkBlockPostingModel _model;
        private bool _collapsed;
        /// <summary>
        /// Starts true, so the IsVisible setter in the constructor raises PropertyChanged only when
        /// the model reports the panel disabled.
        /// </summary>
        private bool _isVisible = true;

        public DarkBlockPostingViewModel(IDarkBlockPostingModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            _model.PropertyChanged += ModelPropertyChanged;
            IsVisible = _model.IsDarkAccessPanelEnabledFromState;
            // Takes the model's stored collapsed state as it is; the mandatory-parameter rule
            // applies only from the next Strategy change.
            IsCollapsed = _model.DarkBlockPostingPanelCollapsed;
        }

        /// <summary>
        /// The parameter rules are the algorithmic order model's, the one model with this panel.
        /// </summary>
        private IAlgorithmicOrderModel AlgorithmicOrderModel
        {
            // Throws InvalidCastException if the model does not implement IAlgorithmicOrderModel;
            // only Initialized and the three parameter methods use it, so the other members work
            // with any IDarkBlockPostingModel.
            get { return (IAlgorithmicOrderModel)_model; }
        }

        public bool IsCollapsed
        {
            get { return _collapsed; }
            set
            {
                // No equality check: every set writes the model and raises PropertyChanged, even
                // with an unchanged value.
                _collapsed = value;
                _model.DarkBlockPostingPanelCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            private set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public bool Initialized { get { return AlgorithmicOrderModel.Initialized; } }
        public bool SupportsDarkBlockCross { get { return _model.SupportsDarkBlockCross; } }
        public bool SupportsDarkBlockPosting { get { return _model.SupportsDarkBlockPosting; } }
        public bool SupportsDarkBlockLimitPrice { get { return _model.SupportsDarkBlockLimitPrice; } }
        public bool SupportsNighthawkAllocationRate { get { return _model.SupportsNighthawkAllocationRate; } }

        public bool UseDarkBlockCross
        {
            get { return _model.UseDarkBlockCross; }
            set { _model.UseDarkBlockCross = value; }
        }

        public bool UseDarkBlockPosting
        {
            get { return _model.UseDarkBlockPosting; }
            set { _model.UseDarkBlockPosting = value; }
        }

        public double DarkBlockLimitPrice
        {
            get { return _model.DarkBlockLimitPrice; }
            set { _model.DarkBlockLimitPrice = value; }
        }

        public double NighthawkAllocationRate
        {
            get { return _model.NighthawkAllocationRate; }
            set { _model.NighthawkAllocationRate = value; }
        }

        public InstrumentData Instrument { get { return _model.Instrument; } }

        public bool IsMandatory(AlgorithmicOrderMetaParameter param)
        {
            return AlgorithmicOrderModel.IsMandatory(param);
        }

        public bool IsParameterEnabled(AlgorithmicOrderMetaParameter param)
        {
            return AlgorithmicOrderModel.IsParameterEnabled(param);
        }

        public void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable)
        {
            AlgorithmicOrderModel.EnableParameter(param, enable);
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Strategy":
                    // Collapsed only when the panel is enabled and no mandatory parameters exist;
                    // for example, enabled with mandatory parameters gives false (expanded), and a
                    // disabled panel also gives false.
                    IsCollapsed = _model.IsDarkAccessPanelEnabledFromState && !_model.HasMandatoryDarkBlockPostingParameters;
                    IsVisible = _model.IsDarkAccessPanelEnabledFromState;
                    break;
                case "DarkBlockPostingPanelCollapsed":
                    IsCollapsed = _model.DarkBlockPostingPanelCollapsed;
                    break;
            }
            // Forwarded for every name, including the two handled above, so bindings on the
            // pass-through properties refresh.
            OnPropertyChanged(e.PropertyName);
        }

        public void Dispose()
        {
            _model.PropertyChanged -= ModelPropertyChanged;
        }
    }
}
