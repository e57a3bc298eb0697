/*
 * Binds the display quantity panel of an algorithmic order ticket to an IDisplayQuantityModel.
 * Edits to shares, average depth, mode and the checkbox go straight to the model, while the view
 * model itself keeps only the collapsed and visible flags. Model changes are re-raised by name,
 * and a Strategy change also recomputes collapse and visibility. A collapse change in the model is
 * copied into IsCollapsed, which writes it back, so both sides hold the same value.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Enums;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class DisplayQuantityViewModel : ViewModelBase, IDisplayQuantityViewModel
    {
        readonly IDisplayQuantityModel _model;
        /// <summary>
        /// Local copy of the panel's collapsed state, mirrored into the model by IsCollapsed.
        /// </summary>
        bool _collapsed;
        /// <summary>
        /// Starts true and is replaced by model state in the constructor.
        /// </summary>
        bool _isVisible = true;

        public DisplayQuantityViewModel(IDisplayQuantityModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            _model = model;
            _model.PropertyChanged += Model_PropertyChanged;

            // Visibility is set before the collapsed state is read from the model.
            UpdateVisibility();

            IsCollapsed = _model.DisplayQuantityPanelCollapsed;
        }
        
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // On a new strategy, the panel is collapsed only if it is enabled and has no
                // mandatory fields, and visibility is then refreshed.
                case "Strategy":
                    UpdateCollapsed();
                    UpdateVisibility();
                    break;
                case "DisplayQuantityPanelCollapsed":
                    IsCollapsed = _model.DisplayQuantityPanelCollapsed;
                    break;
            }
            // Every name is forwarded after the local updates, so listeners see the new
            // IsCollapsed and IsVisible values first.
            OnPropertyChanged(e.PropertyName);
        }

        public bool HasMandatoryParameters
        {
            get { return _model.HasMandatoryDisplayQuantityParameters; }
        }

        public void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable)
        {
            _model.EnableParameter(param, enable);
        }

        public double Shares
        {
            get
            {
                return _model.DisplayQuantityShares;
            }

            set
            {
                _model.DisplayQuantityShares = value;
            }
        }

        public double AverageDepth
        {
            get
            {
                return _model.DisplayQuantityAverageDepth;
            }

            set
            {
                _model.DisplayQuantityAverageDepth = value;
            }
        }

        public InstrumentData Instrument
        {
            get
            {
                return _model.Instrument;
            }
        }

        public bool DisplayQuantityChecked
        {
            get
            {
                return _model.DisplayQuantityChecked;
            }

            set
            {
                _model.DisplayQuantityChecked = value;
            }
        }

        public DisplayQuantityMode DisplayQuantityMode
        {
            get
            {
                return _model.DisplayQuantityMode;
            }

            set
            {
                _model.DisplayQuantityMode = value;
            }
        }

        public bool ShowShares
        {
            get { return _model.ShowDisplayQuantityShares; }
        }

        public bool ShowAverageDepth
        {
            get { return _model.ShowDisplayQuantityAverageDepth; }
        }

        public bool IsCollapsed
        {
            get { return _collapsed; }

            // There is no equality check, so each set writes the model and raises IsCollapsed even
            // when the value is unchanged.
            set
            {
                _collapsed = value;
                _model.DisplayQuantityPanelCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            protected set
            {
                // Only a real change raises IsVisible.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        private void UpdateVisibility()
        {
            IsVisible = _model.IsDisplayQuantityPanelEnabledFromState;
        }

        private void UpdateCollapsed()
        {
            // Worked cases: a panel that is enabled with no mandatory parameters gives true
            // (collapsed). An enabled panel with mandatory parameters gives false, so those
            // parameters stay in view. A panel disabled from state gives false.
            IsCollapsed = _model.IsDisplayQuantityPanelEnabledFromState && !_model.HasMandatoryDisplayQuantityParameters;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The constructor guarantees _model is set, so only the handler is detached here.
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
        }

        #endregion
    }
}
