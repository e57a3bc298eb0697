/*
 * Wraps one allocation model for the view and passes each property read and command straight to
 * it. The model's PropertyChanged is forwarded under the same name after visibility is recomputed,
 * so the view sees a change in IsVisible before the forwarded property. The preview flags are
 * snapshots: they are copied when the object is built and again on each TradeStateUpdated, and
 * AllocationPreviewStateUpdated then tells listeners to reread them. Dispose only detaches the two
 * handlers; the model is not disposed here.
 */
using System;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// View model of the allocation panel: the allocation key and position build-up of the tab's
    /// model. The panel shows while both the account and the instrument support allocation; the
    /// preview flags follow the model after every trade state update.
    /// </summary>
    public class AllocationViewModel : NotifyPropertyChangedBase, IAllocationViewModel
    {
        private readonly IAllocationModel _model;
        private bool _isVisible;

        public AllocationViewModel(IAllocationModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            _model.PropertyChanged += ModelPropertyChanged;
            _model.TradeStateUpdated += ModelTradeStateUpdated;
            // Both preview flags hold the model's values from the start, before any trade state
            // update arrives.
            UpdatePreview();
            // Assigned to the field and not the property, so building the object raises no
            // PropertyChanged.
            _isVisible = CurrentAccountSupportsAllocation && _model.InstrumentSupportsAllocation;
        }

        public event EventHandler AllocationPreviewStateUpdated;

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

        /// <summary>
        /// Public setters, but any value set here is overwritten by the model's value on the next
        /// trade state update.
        /// </summary>
        public bool AllocationPreviewSell { get; set; }
        public bool AllocationPreviewBuy { get; set; }
        public bool CurrentAccountSupportsAllocation { get { return _model.AccountSupportsAllocation; } }
        public IClientInformation ClientInformation { get { return _model.ClientInformation; } }
        public Account Account { get { return _model.Account; } }
        public AllocationKeyInfo AllocationKey { get { return _model.AllocationKey; } }
        public bool PositionBuildUp { get { return _model.PositionBuildUp; } }
        public bool AllocationKeyAuto { get { return _model.AllocationKeyAuto; } }
        public bool SupportsPositionBuildUp { get { return _model.SupportsPositionBuildUp; } }
        public bool PositionBuildUpVisible { get { return _model.PositionBuildUpVisible; } }

        public void SetAllocationKey(AllocationKeyInfo allocationKey)
        {
            _model.SetAllocationKey(allocationKey);
        }

        public void AllocationAutoCheckChanged(bool autoChecked)
        {
            _model.AllocationAutoCheckChanged(autoChecked);
        }

        public ModuleParameters GetAllocationModuleParametersForCurrentTradeLogic(BuySellType buySell)
        {
            return _model.GetAllocationModuleParameters(buySell);
        }

        public void SetPositionBuildUp(bool positionBuildUpEnabled)
        {
            _model.SetPositionBuildUp(positionBuildUpEnabled);
        }

        private void UpdatePreview()
        {
            // Copied without PropertyChanged; AllocationPreviewStateUpdated, raised right after in
            // ModelTradeStateUpdated, is the only signal.
            AllocationPreviewBuy = _model.AllocationPreviewBuy;
            AllocationPreviewSell = _model.AllocationPreviewSell;
        }

        private void ModelTradeStateUpdated(object sender, EventArgs e)
        {
            UpdatePreview();
            AllocationPreviewStateUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every model property change recomputes visibility, whatever its name, since account
            // and instrument support can change through many properties.
            IsVisible = CurrentAccountSupportsAllocation && _model.InstrumentSupportsAllocation;
            // The pass-through properties share the model's names, so forwarding the name
            // refreshes the matching binding here.
            OnPropertyChanged(e.PropertyName);
        }

        public void Dispose()
        {
            _model.PropertyChanged -= ModelPropertyChanged;
            _model.TradeStateUpdated -= ModelTradeStateUpdated;
        }
    }
}
