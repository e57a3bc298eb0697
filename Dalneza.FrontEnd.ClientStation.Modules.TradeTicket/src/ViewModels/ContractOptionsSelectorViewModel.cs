/*
 * Passes option contract selection (expiry, strike, and put or call) between a view and an
 * IContractOptionsModel. The lists, selections and status come straight from the model, and each
 * model property change is re-raised under the same name, so bindings refresh from the model.
 * Dispose detaches from the model and drops the reference, after which the properties must not be
 * read.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class ContractOptionsSelectorViewModel : ViewModelBase, IContractOptionsSelectorViewModel
    {
        /// <summary>
        /// Not readonly because Dispose sets it to null, and every member other than Dispose
        /// dereferences it.
        /// </summary>
        private IContractOptionsModel _model;

        public ContractOptionsSelectorViewModel(IContractOptionsModel model)
        {
            // A null model throws here rather than on the first property read.
            if (model == null) throw new ArgumentNullException("model");
            _model = model;

            _model.PropertyChanged += ModelPropertyChanged;
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        public BindingList<ExpiryDate> Expiries
        {
            get
            {
                return _model.Expiries;
            }
        }

        public BindingList<StrikePrice> Strikes
        {
            get
            {
                return _model.Strikes;
            }
        }

        public BindingList<PutCallType> CallPuts
        {
            get
            {
                return _model.CallPuts;
            }
        }

        public InstrumentData SpecificOption
        {
            get { return _model.SpecificOption; }
        }

        public string UnderlyingInstrumentDescription
        {
            get
            {
                var instrument = UnderlyingInstrument;
                // Returns null unless the underlying instrument exists and reports IsValid.
                if (instrument != null && instrument.IsValid)
                {
                    return instrument.Description;
                }
                return null;
            }
        }

        public InstrumentData UnderlyingInstrument
        {
            get { return _model.UnderlyingInstrument; }
        }

        #region IContractOptionsSelectorViewModel Members

        public ExpiryDate SelectedExpiry
        {
            get { return _model.SelectedExpiry; }
            // Selections are stored in the model, and the view learns the result through the
            // model's PropertyChanged rather than from this setter.
            set { _model.SelectedExpiry = value; }
        }

        public StrikePrice SelectedStrike
        {
            get { return _model.SelectedStrike; }
            set { _model.SelectedStrike = value; }
        }

        public PutCallType SelectedCallPut
        {
            get { return _model.SelectedCallPut; }
            set { _model.SelectedCallPut = value; }
        }

        public bool Waiting
        {
            get { return _model.Waiting; }
        }

        public bool IsVisible
        {
            get
            {
                // Visibility follows the model's state-driven flag, separate from IsEnabled below,
                // so the selector can be shown yet disabled.
                return _model.IsEnabledFromState;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _model.IsEnabled;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // The null check makes a second Dispose do nothing.
            if (_model != null)
            {
                _model.PropertyChanged -= ModelPropertyChanged;
                _model = null;
            }
        }

        #endregion
    }
}
