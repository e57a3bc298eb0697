/*
 * Lets the user pick an option contract's expiry, strike and call/put from three drop-down lists,
 * and shows the underlying instrument's description in a read-only box. Initialize must run first:
 * it builds the view model through the factory, binds the lists to it and subscribes to its
 * PropertyChanged. User selections are not sent at once; each commit restarts a 500 ms timer, and
 * only when it elapses are all three selections written to the view model together. View-model
 * changes flow back the other way, updating list contents, selections, visibility and enabled
 * state on the UI thread, and a new specific option raises ContractOptionsInstrumentChanged.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Timer = System.Timers.Timer;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    internal partial class ContractOptionsSelector : UserControl, IControlVisibility
    {
        /// <summary>
        /// Created in Initialize and owned by this control, which disposes it in Dispose.
        /// </summary>
        private IContractOptionsSelectorViewModel _viewModel;
        /// <summary>
        /// Child control that had focus when the view model entered its waiting state; it is
        /// refocused when waiting ends.
        /// </summary>
        private Control _lastFocused;
        private ToolTip _tooltip;
        private const double UpdateDelay = 500;
        /// <summary>
        /// Restarted on every committed selection, so changes made within UpdateDelay milliseconds
        /// of each other are sent as one update: picking an expiry at 0 ms and a strike at 300 ms
        /// pushes both at 800 ms.
        /// </summary>
        readonly Timer _updateDelayTimer = new Timer(UpdateDelay);

        public ContractOptionsSelector()
        {
            InitializeComponent();

            _updateDelayTimer.BeginInit();
            try
            {
                // Makes the timer raise Elapsed through this control's invoke, so the handler
                // reads the combo boxes on the UI thread rather than on a thread-pool thread.
                _updateDelayTimer.SynchronizingObject = this;
                _updateDelayTimer.Elapsed += UpdateDelayTimerElapsed;
            }
            finally
            {
                _updateDelayTimer.EndInit();
            }
        }

        private void UpdateDelayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // A System.Timers.Timer auto-resets by default, so it is stopped here to fire once per
            // burst of selections.
            _updateDelayTimer.Stop();

            // All three selections are written each time, even if only one list changed.
            _viewModel.SelectedExpiry = (ExpiryDate)expiryCombo.SelectedItem;
            _viewModel.SelectedStrike = (StrikePrice)strikeCombo.SelectedItem;
            _viewModel.SelectedCallPut = UIHelper.ComboItemToPutCallType((SimpleComboItem)callPutCombo.SelectedItem);
        }

        public void Initialize(IContractOptionsProvider provider, IViewModelFactory factory)
        {
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            _viewModel = factory.CreateContractOptionsViewModel(provider.ContractOptionsModel);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            // Bindings need the view model, so they come after it is created; UpdateVisualState
            // then applies its visibility and enabled flags.
            InitializeBindings();
            UpdateVisualState();
        }

        private void UpdateUnderlyingInstrument()
        {
            if (_viewModel != null && _viewModel.SpecificOption != null)
            {
                // The underlying description and its label are hidden for FX options and shown for
                // other option types.
                specificOptionLabel.Visible =
                    specificTextBox.Visible = _viewModel.SpecificOption.Type != InstrumentTypes.FxOption;
            }

            var instr = _viewModel.UnderlyingInstrument;
            // A null underlying leaves the box and tooltip as they are; one of type None clears
            // both; otherwise the box shows the description and the tooltip shows the symbol.
            if (instr != null)
            {
                if (instr.InstrumentTypes == InstrumentTypes.None)
                {
                    specificTextBox.Text = string.Empty;
                    SetUnderlyingToolTip(_tooltip, string.Empty);
                }
                else
                {
                    specificTextBox.Text = instr.Description;
                    SetUnderlyingToolTip(_tooltip, instr.Symbol);
                }
            }
        }

        private void SetUnderlyingToolTip(ToolTip tooltip, string value)
        {
            UIHelper.SetToolTip(tooltip, specificTextBox, value);
        }

        private void InitializeBindings()
        {
            // DataSource is set before SelectedItem so the selection is looked up in the view
            // model's list; DisplayMember names the item property shown as text.
            expiryCombo.DataSource = _viewModel.Expiries;
            expiryCombo.DisplayMember = "DisplayDate";
            expiryCombo.SelectedItem = _viewModel.SelectedExpiry;
            // SelectionChangeCommitted fires only for user changes, so selections set from the
            // view model do not restart the timer.
            expiryCombo.SelectionChangeCommitted += StartUpdateDelayTimer;

            strikeCombo.DataSource = _viewModel.Strikes;
            strikeCombo.DisplayMember = "DisplayStrike";
            strikeCombo.SelectedItem = _viewModel.SelectedStrike;
            strikeCombo.SelectionChangeCommitted += StartUpdateDelayTimer;

            // Call/put values are converted to combo items, so the selection is set through the
            // helper rather than through SelectedItem.
            callPutCombo.DataSource = UIHelper.PutCallTypeListToComboItemList(_viewModel.CallPuts);
            UIHelper.SetPutCallAgainstCombo(callPutCombo, _viewModel.SelectedCallPut);
            callPutCombo.SelectionChangeCommitted += StartUpdateDelayTimer;
        }

        public event EventHandler ContractOptionsInstrumentChanged;
        
        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may arrive on another thread; the handler re-posts itself to the UI
            // thread and returns.
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(ViewModelPropertyChanged), sender, e);
                return;
            }

            switch (e.PropertyName)
            {
                // For these changes only visibility and enabled state are refreshed.
                case "Instrument":
                case "OptionRootInstrument":
                    UpdateVisualState();
                    break;
                case "SpecificOption":
                    UpdateUnderlyingInstrument();
                    UpdateVisualState();
                    OnContractOptionsInstrumentChanged();
                    break;
                case "Waiting":
                    // Focus is saved before the lists are disabled and restored after they are
                    // re-enabled, so the user's place is kept across a wait.
                    if (_viewModel.Waiting && Focused)
                        _lastFocused = ActiveControl;

                    SetEnabledState();

                    if (!_viewModel.Waiting && Focused && _lastFocused != null)
                        _lastFocused.Focus();
                    break;
                // These cases push view-model values into the lists; since
                // SelectionChangeCommitted does not fire for them, no update loops back through
                // the timer.
                case "SelectedExpiry":
                    expiryCombo.SelectedItem = _viewModel.SelectedExpiry;
                    break;
                case "Expiries":
                    expiryCombo.DataSource = _viewModel.Expiries;
                    break;
                case "SelectedStrike":
                    strikeCombo.SelectedItem = _viewModel.SelectedStrike;
                    break;
                case "Strikes":
                    strikeCombo.DataSource = _viewModel.Strikes;
                    break;
                case "SelectedCallPut":
                    UIHelper.SetPutCallAgainstCombo(callPutCombo, _viewModel.SelectedCallPut);
                    break;
                case "CallPuts":
                    callPutCombo.DataSource = UIHelper.PutCallTypeListToComboItemList(_viewModel.CallPuts);
                    break;
            }
        }

        private void SetEnabledState()
        {
            expiryCombo.Enabled = _viewModel.IsEnabled;
            strikeCombo.Enabled = _viewModel.IsEnabled;
            callPutCombo.Enabled = _viewModel.IsEnabled;
        }

        private void UpdateVisualState()
        {
            Visible = _viewModel.IsVisible;
            SetEnabledState();
            // Raising SizeChanged lets listeners re-run layout after the control shows, hides or
            // changes state.
            OnSizeChanged(EventArgs.Empty);
        }
        
        public ToolTip ToolTipProvider
        {
            set
            {
                _tooltip = value;

                // If the underlying is already known and valid, the tooltip is applied at once;
                // otherwise it is set when SpecificOption next changes.
                if (_viewModel != null)
                {
                    var instr = _viewModel.UnderlyingInstrument;

                    if (instr != null && instr.IsValid)
                        SetUnderlyingToolTip(_tooltip, instr.Symbol);
                }
            }
            get
            {
                return _tooltip;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached and the timer stopped before the view model is disposed,
                // so no pending Elapsed or PropertyChanged reaches a disposed view model.
                RemoveBindings();

    			if (_updateDelayTimer != null)
                {
                    _updateDelayTimer.Stop();
                    _updateDelayTimer.Elapsed -= UpdateDelayTimerElapsed;
                    _updateDelayTimer.Dispose();
                }

                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        void RemoveBindings()
        {
            expiryCombo.SelectionChangeCommitted -= StartUpdateDelayTimer;
            strikeCombo.SelectionChangeCommitted -= StartUpdateDelayTimer;
            callPutCombo.SelectionChangeCommitted -= StartUpdateDelayTimer;
        }

        /// <summary>
        /// Event-handler form shared by the SelectionChangeCommitted events of all three lists.
        /// </summary>
        public void StartUpdateDelayTimer(object sender, EventArgs e)
        {
            StartUpdateDelayTimer();
        }

        void StartUpdateDelayTimer()
        {
            // Stop then Start restarts the full interval rather than keeping the earlier deadline.
            _updateDelayTimer.Stop();
            _updateDelayTimer.Start();
        }

        void OnContractOptionsInstrumentChanged()
        {
            ContractOptionsInstrumentChanged.SafeInvoke(this, EventArgs.Empty);
        }

        public bool IsControlVisible
        {
            // Reads the view model directly, so Initialize must have run first.
            get { return _viewModel.IsVisible; }
        }
    }
}
