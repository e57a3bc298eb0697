/*
 * Hosts the contract-options selection panel: a client/account selector, an option-root instrument
 * selector, expiry, strike and call/put combos, and a read-only box showing the specific option.
 * IntializeViewModel must run before the members that use _viewModel. View model PropertyChanged
 * events are marshalled to the UI thread and copied into the controls. User input flows back two
 * ways: selector events write straight into the view model, while combo commits are debounced by a
 * timer and then pushed together. The Waiting flag disables input and later restores focus, and
 * the layout is resized once when the account selector asks for manual sizing.
 */
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal partial class OptionSelector : UserControl
    {
        /// <summary>
        /// Replaced by IntializeViewModel, which moves the event subscriptions from the old
        /// instance to the new one; null until the first call.
        /// </summary>
        private OptionSelectorViewModel _viewModel;
        /// <summary>
        /// Debounce timer for the three combos. Each commit restarts it, and only a quiet period of
        /// UpdateDelay milliseconds lets Elapsed push the selections.
        /// </summary>
        private readonly System.Timers.Timer _updateDelayTimer = new System.Timers.Timer(UpdateDelay);
        /// <summary>
        /// Control that was active when Waiting turned on, so focus can be given back when Waiting
        /// turns off.
        /// </summary>
        private Control _lastFocused;
        /// <summary>
        /// Kept so the underlying-instrument tooltip can be reapplied whenever the specific option
        /// changes.
        /// </summary>
        private ToolTip _toolTip;

        /// <summary>
        /// In milliseconds. Example: an expiry commit at t=0 and a strike commit at t=300 restart
        /// the timer, so it fires once at t=800.
        /// </summary>
        private const double UpdateDelay = 500;

        /// <summary>
        /// Mask intersected with the accounts' legal types in AccountSelectorAccountListUpdated.
        /// </summary>
        private const InstrumentTypes SupportedInstrumentTypes = InstrumentTypes.ContractOptionsAll;

        public OptionSelector()
        {
            InitializeComponent();
            // BeginInit/EndInit bracket the setup so the timer's properties are applied as one
            // initialization; EndInit sits in finally so it runs even if setup throws.
            _updateDelayTimer.BeginInit();
            try
            {
                // With a SynchronizingObject, Elapsed is raised through this control's invoke
                // mechanism, so the handler can read the combos directly.
                _updateDelayTimer.SynchronizingObject = this;  // Picks up the current thread as the call back
                _updateDelayTimer.Elapsed += UpdateDelayTimerElapsed;
            }
            finally
            {
                _updateDelayTimer.EndInit();
            }
        }

        [Browsable(true)]
        [DefaultValue(null)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            get { return _toolTip; }
            // Pushes the provider to the child selectors. The underlying tooltip is set only when
            // a view model exists and its underlying instrument is valid; otherwise it waits for
            // the next SpecificOption change.
            set
            {
                _toolTip = value;
                instrumentSelector.ToolTipProvider = _toolTip;
                clientAccountSelector.AccountSelectorToolTipProvider = _toolTip;
                clientAccountSelector.ClientSelectorToolTipProvider = _toolTip;
                var instrumentData = _viewModel?.UnderlyingInstrument;
                if ((instrumentData != null) && (instrumentData.IsValid))
                {
                    SetUnderlyingToolTip(_toolTip, instrumentData.Symbol);
                }
            }
        }

        /// <summary>
        /// Called when the user has stopped changing the expiry, strike and put call combo boxes
        /// </summary>
        private void UpdateDelayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer auto-resets by default, so it is stopped to make each quiet period fire
            // exactly once.
            _updateDelayTimer.Stop();

            // All three current selections are pushed together, even if only one combo changed.
            // The casts assume the combos hold the view model's ExpiryDate and StrikePrice items
            // and SimpleComboItem call/put items.
            _viewModel.SelectedExpiry = (ExpiryDate)expiryCombo.SelectedItem;
            _viewModel.SelectedStrike = (StrikePrice)strikeCombo.SelectedItem;
            _viewModel.SelectedCallPut = UIHelper.ComboItemToPutCallType((SimpleComboItem)callPutCombo.SelectedItem);
        }

        public void IntializeViewModel(OptionSelectorViewModel viewModel, string initiallySelectedAccountId = "", int initiallySelectedClientId = -1)
        {
            // Captured before _viewModel is replaced so the one-time selector subscriptions below
            // are added only on the first call.
            bool firstInitialization = _viewModel == null;
            if (_viewModel != null)
            {
                // Detaches from the previous view model so its changes no longer drive this
                // control.
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                _viewModel.MruInstumentListUpdated -= ViewModelMRUInstumentListUpdated;
            }

            _viewModel = viewModel;
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.MruInstumentListUpdated += ViewModelMRUInstumentListUpdated;

            InitializeBindings();
            // These selector subscriptions are added on the first call only, so repeated
            // initialization does not add duplicate handlers.
            if (firstInitialization)
            {
                clientAccountSelector.AccountListUpdated += AccountSelectorAccountListUpdated;
                clientAccountSelector.AccountSelected += AccountSelectorAccountSelected;
                clientAccountSelector.ClientSelected += AccountSelectorClientSelected;
                clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;
            }
            // Account/client selection starts from the given ids; the defaults "" and -1 are
            // passed through unchanged.
            clientAccountSelector.Initialize(_viewModel.ClientInformation, _viewModel.InstrumentTypes,
                initiallySelectedAccountId, initiallySelectedClientId, -3);


            // Applies the view model's stored collapse state to the panel.
            summaryPanel.Collapsed = _viewModel.PanelAccountCollapsed;

            // Copies the selector's resulting account and client back into the view model after
            // Initialize has chosen them.
            _viewModel.Account = clientAccountSelector.SelectedAccount;
            _viewModel.Client = clientAccountSelector.SelectedClient;
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // Unsubscribes itself first, so the height adjustments below are applied at most once
            // and never stack.
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

            IClientInformation clientInformation = _viewModel.ClientInformation;

            // Nothing is resized without client information. The handler is already detached, so
            // no adjustment will follow later.
            if (clientInformation == null)
            {
                return;
            }

            // Adjusts the position of the client account selector based on the label width
            clientAccountSelector.SetLabelWidth(contractLabel.Width + 3);
            // The selector column starts where the contract label ends, so the selector gets the
            // remaining width.
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - contractLabel.Bounds.Right);

            // Adjust the size and position of items if their is a client selector
            if (clientInformation.Clients != null && clientInformation.Clients.Count > 1)
            {
                // With more than one client, the account selector doubles in height and everything
                // below moves down by its original height. Example: a height of 25 becomes 50, and
                // each control's Top grows by 25.
                int increaseHeight = clientAccountSelector.Height;
                minSizePanel.Height += increaseHeight;
                summaryPanel.Height += increaseHeight;
                clientAccountSelector.Height += increaseHeight;
                contractLabel.Top += increaseHeight;
                instrumentSelector.Top += increaseHeight;
                expiryLabel.Top += increaseHeight;
                expiryCombo.Top += increaseHeight;
                strikeLabel.Top += increaseHeight;
                strikeCombo.Top += increaseHeight;
                callPutLabel.Top += increaseHeight;
                callPutCombo.Top += increaseHeight;
                specificOptionLabel.Top += increaseHeight;
                specificTextBox.Top += increaseHeight;
            }
            else
            {
                // Shrinks only when both lists are known and hold at most one entry each; a null
                // list leaves the layout unchanged.
                if (clientInformation.Accounts != null && clientInformation.Clients != null &&
                    clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1)
                {
                    // A shared account keeps the selector visible. Otherwise its whole height is
                    // removed and the controls below move up by that amount.
                    if (!clientInformation.Accounts.Any(account => account.IsSharedAccount))
                    {
                        int decreaseHeight = clientAccountSelector.Height;
                        minSizePanel.Height -= decreaseHeight;
                        summaryPanel.Height -= decreaseHeight;
                        clientAccountSelector.Height -= decreaseHeight;
                        contractLabel.Top -= decreaseHeight;
                        instrumentSelector.Top -= decreaseHeight;
                        expiryLabel.Top -= decreaseHeight;
                        expiryCombo.Top -= decreaseHeight;
                        strikeLabel.Top -= decreaseHeight;
                        strikeCombo.Top -= decreaseHeight;
                        callPutLabel.Top -= decreaseHeight;
                        callPutCombo.Top -= decreaseHeight;
                        specificOptionLabel.Top -= decreaseHeight;
                        specificTextBox.Top -= decreaseHeight;
                    }
                }
            }
        }

        /// <summary>
        /// The category icon shown in the selector background comes from the category that
        /// supportedTypes maps to.
        /// </summary>
        public void InitializeInstrumentSelector(IShell shell, TradeMakerAlerter tradeMakerAlerter, InstrumentTypes supportedTypes)
        {
            // Initialize the instrument selector with the supported security types of the module
            instrumentSelector.Initialize(shell, tradeMakerAlerter, shell.Instruments, supportedTypes, 0, InstrumentDisplayMode.Symbol, null);

            // Apply the current icon type to the instruemnt selector background icon
            instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(supportedTypes))));
        }

        private void SetUnderlyingToolTip(ToolTip tooltip, string value)
        {
            UIHelper.SetToolTip(tooltip, specificTextBox, value);
        }

        /// <summary>
        /// A null underlying instrument leaves the text box and tooltip as they are. An instrument
        /// whose type is None clears both.
        /// </summary>
        private void UpdateUnderlyingInstrument()
        {
            var instrument = _viewModel.UnderlyingInstrument;
            if (instrument != null)
            {
                if (instrument.InstrumentTypes == InstrumentTypes.None)
                {
                    specificTextBox.Text = System.String.Empty;
                    SetUnderlyingToolTip(_toolTip, System.String.Empty);
                    return;
                }

                specificTextBox.Text = instrument.Description;
                SetUnderlyingToolTip(_toolTip, instrument.Symbol);
            }
        }

        /// <summary>
        /// Each DataSource is set before SelectedItem so the item to select is already in the list.
        /// Only user-committed changes start the debounce timer; programmatic selection does not.
        /// </summary>
        private void InitializeBindings()
        {
            expiryCombo.DataSource = _viewModel.Expiries;
            expiryCombo.DisplayMember = "DisplayDate";
            expiryCombo.SelectedItem = _viewModel.SelectedExpiry;
            expiryCombo.SelectionChangeCommitted += (s, e) => StartUpdateDelayTimer();

            strikeCombo.DataSource = _viewModel.Strikes;
            strikeCombo.DisplayMember = "DisplayStrike";
            strikeCombo.SelectedItem = _viewModel.SelectedStrike;
            strikeCombo.SelectionChangeCommitted += (s, e) => StartUpdateDelayTimer();

            // Call/put values are wrapped as combo items, and selection goes through the same
            // helper that the SelectedCallPut case uses.
            callPutCombo.DataSource = UIHelper.PutCallTypeListToComboItemList(_viewModel.CallPuts);
            UIHelper.SetPutCallAgainstCombo(callPutCombo, _viewModel.SelectedCallPut);
            callPutCombo.SelectionChangeCommitted += (s, e) => StartUpdateDelayTimer();
        }

        /// <summary>
        /// Disposes the debounce timer along with the designer components before the base control
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_updateDelayTimer != null)
                {
                    _updateDelayTimer.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The view model may raise events from another thread; BeginInvoke reposts the same
            // call asynchronously on the UI thread and returns without waiting.
            if (InvokeRequired)
            {
                BeginInvoke(new PropertyChangedEventHandler(ViewModelPropertyChanged), sender, e);
                return;
            }

            // Cases match by nameof, which gives the bare property name, such as "SelectedExpiry".
            // Other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(_viewModel.OptionRootInstrument):
                    instrumentSelector.SetSelectedInstrumentData(_viewModel.OptionRootInstrument);
                    // The panel caption follows the view model's description whenever the root
                    // instrument or the specific option changes.
                    summaryPanel.Text = _viewModel.InstrumentDescription;
                    break;
                case nameof(_viewModel.SpecificOption):
                    UpdateUnderlyingInstrument();
                    summaryPanel.Text = _viewModel.InstrumentDescription;
                    break;
                case nameof(_viewModel.Waiting):
                    // Focus is saved only while this control has focus, so disabling the children
                    // does not lose the user's place.
                    if (_viewModel.Waiting && Focused)  // If we are about to disable the control remember what had the focus
                    {
                        _lastFocused = ActiveControl;
                    }

                    clientAccountSelector.Enabled = !_viewModel.Waiting;
                    instrumentSelector.Enabled = !_viewModel.Waiting;
                    expiryCombo.Enabled = !_viewModel.Waiting;
                    strikeCombo.Enabled = !_viewModel.Waiting;
                    callPutCombo.Enabled = !_viewModel.Waiting;

                    // Focus is restored only if this control is still focused, so a user who moved
                    // elsewhere meanwhile keeps their new focus.
                    if (!_viewModel.Waiting && Focused && _lastFocused != null)  // if the control is now enabled place the focus to the last focused control
                    {
                        _lastFocused.Focus();
                    }
                    break;

                case nameof(_viewModel.PanelAccountCollapsed):
                    summaryPanel.Collapsed = _viewModel.PanelAccountCollapsed;
                    break;
                case nameof(_viewModel.Account):
                    clientAccountSelector.SetSelectedAccount(_viewModel.Account);
                    break;

                case nameof(_viewModel.SelectedExpiry):
                    expiryCombo.SelectedItem = _viewModel.SelectedExpiry;
                    break;
                case nameof(_viewModel.Expiries):
                    // Replacing a DataSource resets the combo's list; the matching Selected*
                    // property event then sets the selection.
                    expiryCombo.DataSource = _viewModel.Expiries;
                    break;
                case nameof(_viewModel.SelectedStrike):
                    strikeCombo.SelectedItem = _viewModel.SelectedStrike;
                    break;
                case nameof(_viewModel.Strikes):
                    strikeCombo.DataSource = _viewModel.Strikes; ;
                    break;
                case nameof(_viewModel.SelectedCallPut):
                    UIHelper.SetPutCallAgainstCombo(callPutCombo, _viewModel.SelectedCallPut);
                    break;
                case nameof(_viewModel.AllowPanelCollapse):
                    summaryPanel.EnableCollapse = _viewModel.AllowPanelCollapse;
                    break;
                case nameof(_viewModel.CallPuts):
                    callPutCombo.DataSource = UIHelper.PutCallTypeListToComboItemList(_viewModel.CallPuts);
                    break;
            }
        }

        private void ViewModelMRUInstumentListUpdated(object sender, EventArgs e)
        {
            instrumentSelector.RefreshRecentlyTradedInstruments();
        }

        /// <summary>
        /// The CancelEventArgs is never cancelled, so every selection is accepted and passed to the
        /// view model.
        /// </summary>
        private void InstrumentSelectorInstrumentSelected(object sender, CancelEventArgs e)
        {
            _viewModel.OptionRootInstrument = instrumentSelector.SelectedInstrumentData;
        }

        private void AccountSelectorAccountSelected(object sender, EventArgs e)
        {
            // Group entries are excluded, so AllocatedAccounts holds only individual accounts.
            _viewModel.AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();
            _viewModel.Account = clientAccountSelector.SelectedAccount;
        }

        private void AccountSelectorClientSelected(object sender, EventArgs e)
        {
            _viewModel.Client = clientAccountSelector.SelectedClient;
        }

        private void InstrumentSelectorBeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
        {
            // A drag from the instrument selector carries the specific option rather than the
            // option root shown in the selector.
            e.InstrumentOverride = _viewModel.SpecificOption;
        }

        private void AccountSelectorAccountListUpdated(object sender, EventArgs e)
        {
            // ORs the legal types of every listed account, then keeps only the supported option
            // types. Example: with no accounts the result is None, so the selector offers nothing.
            var types = InstrumentTypes.None;
            foreach (Account account in clientAccountSelector.Accounts)
            {
                types |= account.LegalInstrumentTypes;
            }

            instrumentSelector.ChangeInstrumentTypes(SupportedInstrumentTypes & types);
        }

        public int MinimumWidth => minSizePanel.MinimumWidth;

        public System.Drawing.Color SummaryBackColor
        {
            get => summaryPanel.SummaryBackColor;
            set => summaryPanel.SummaryBackColor = value;
        }

        public ClientAccountSelector ClientAccountSelector => clientAccountSelector;

        public IInstrumentSelector InstrumentSelector => instrumentSelector;

        private void PanelAccountInstrumentCollapsedChanged(object sender, EventArgs e)
        {
            if (summaryPanel.Collapsed)
            {
                // The control's own height shrinks or grows by the panel's expand height so the
                // containing layout tracks the collapse, and the new state is saved in the view
                // model.
                Height -= summaryPanel.ExpandHeight;
            }
            else
            {
                Height += summaryPanel.ExpandHeight;
            }
            _viewModel.PanelAccountCollapsed = summaryPanel.Collapsed;
        }

        public void InitializeValidation(params ValidationProvider[] validationProviders)
        {
            // Provider i is paired with the view model's validator i. A pair where either side is
            // null is skipped, and the other indexes are still processed.
            for (int ui = 0; ui < validationProviders.Length; ui++)
            {
                var validation = validationProviders[ui];
                var validator = _viewModel.Validator(ui);
                if (validator != null && validation != null)
                {
                    validation.Validator = validator;
                    UIHelper.InitializeValidationProvider(validation);
                    // Maps validation keys to the controls that show the error icon, with the icon
                    // on the left and a padding of 2.
                    validation.AddMapping("Account", clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);
                    validation.AddMapping("Instrument", instrumentSelector, ErrorIconAlignment.MiddleLeft, 2);
                }
            }
        }

        public void ShowSelector()
        {
            instrumentSelector.ShowSelector();
        }

        private void StartUpdateDelayTimer()
        {
            // Stop then Start restarts the countdown from zero, so only the last of several quick
            // commits triggers an update.
            _updateDelayTimer.Stop();
            _updateDelayTimer.Start();
        }

        public void RefreshData()
        {
            _viewModel.RefreshData();
        }
    }
}
