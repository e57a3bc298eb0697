/*
 * A user control that picks which trading parameters a keyboard action carries: account,
 * instrument, amount, and the hidden order type and duration, each switched on by its own
 * checkbox. SetAccountSelectorInfo has to run before SetControlEnabledStates or any checkbox
 * change, because UpdateControlEnabledStates reads the stored client's account count.
 * SetControlEnabledStates takes a CompatibleParameters flag set and instrument types, decides
 * which checkboxes are usable, and sets up the instrument and account selectors. The Parameters
 * getter builds a new ModuleParameters from each row that is both enabled and checked, and the
 * setter loads one back. Every selector and checkbox event ends in OnParametersUpdated, which
 * stays silent while _loadingParams is set by those two bulk loaders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Keybindings
{
    internal partial class ParametersControl : UserControl
    {
        /// <summary>
        /// Marks the amount selector with an information message from UpdateValidation; its icon,
        /// alignment and blink style are set once in InitializeValidation.
        /// </summary>
        readonly ErrorProvider _informationProvider = new ErrorProvider();

        /// <summary>
        /// True only while SetControlEnabledStates or the Parameters setter runs, so the
        /// CheckedChanged and selection events they trigger do not raise ParametersUpdated.
        /// </summary>
        bool _loadingParams;
        /// <summary>
        /// Cached from the CompatibleParameters flags in SetControlEnabledStates and read by
        /// EnableSetAmount and UpdateValidation.
        /// </summary>
        bool _allowSetAmount;
        bool _allowSetInstrument;

        /// <summary>
        /// Supplied by SetAccountSelectorInfo; its account count decides whether the account row
        /// can be used.
        /// </summary>
        IClientInformation _clientInfo;

        public ParametersControl()
        {
            InitializeComponent();
            // Order type and duration rows start hidden and disabled, so the Parameters getter
            // skips them and they never keep the control enabled in SetControlEnabledStates.
            orderDurationSelector.Visible = false;
            cbOrderDuration.Visible = false;
            orderTypeSelector.Visible = false;
            cbOrderType.Visible = false;
            orderDurationSelector.Enabled = false;
            cbOrderDuration.Enabled = false;
            orderTypeSelector.Enabled = false;
            cbOrderType.Enabled = false;

            // The Parameters getter also rejects an all-accounts selection, so both sides keep a
            // single account.
            accountSelector.EnableAllAccountsSelection = false;
            instrumentSelector.InstrumentSelected += instrumentSelector_InstrumentSelected;
            orderDurationSelector.SelectionChanged += orderDurationSelector_SelectionChanged;
            orderTypeSelector.SelectionChanged += orderTypeSelector_SelectionChanged;
            amountSelector.AmountChanged += amountSelector_AmountChanged;
            
            // Each checkbox handler first runs UpdateControlEnabledStates so its selector is
            // enabled or reset before the change is reported.
            cbAccount.CheckedChanged += cbAccount_CheckedChanged;
            cbAmount.CheckedChanged += cbAmount_CheckedChanged;
            cbInstrument.CheckedChanged += cbInstrument_CheckedChanged;
            cbOrderDuration.CheckedChanged += cbOrderDuration_CheckedChanged;
            cbOrderType.CheckedChanged += cbOrderType_CheckedChanged;
            accountSelector.AccountSelected += accountSelector_AccountSelected;
            InitializeValidation();
        }

        void InitializeValidation()
        {
            _informationProvider.Icon = ClientStation.Resources.GetIcon(306);
            _informationProvider.SetIconAlignment(cbAmount, ErrorIconAlignment.MiddleRight);
            // The mark is informational, so it is shown steadily instead of flashing.
            _informationProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Avoid Enter key to execute command, since we know it will be used in the instrument autocomplete search feature.
            if (ActiveControl == instrumentSelector && keyData == Keys.Return)
            {
                // Returning true tells WinForms the key was handled, so Enter goes no further;
                // other keys, and Enter in other controls, still reach the base class.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void cbOrderType_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlEnabledStates();
            OnParametersUpdated(e);
        }

        private void cbOrderDuration_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlEnabledStates();
            OnParametersUpdated(e);
        }

        private void cbInstrument_CheckedChanged(object sender, EventArgs e)
        {
            // UpdateControlEnabledStates clears the instrument when unchecked;
            // UpdateAmountSelector then recomputes whether an amount may be set for what is left.
            UpdateControlEnabledStates();
            UpdateAmountSelector();
            OnParametersUpdated(e);
        }

        private void cbAmount_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlEnabledStates();
            // Read after UpdateControlEnabledStates, so it reflects the checkbox's new state and
            // any amount reset already made.
            bool hadAmount = Parameters.IsAmountValid;
            bool wantsToSetAmount = cbAmount.Checked;
            if (hadAmount && !wantsToSetAmount)
            {
                // Unchecking while an amount is valid sets NaN; checking with no valid amount
                // reloads the instrument's default through UpdateAmountSelector.
                amountSelector.Amount = double.NaN;
            }
            else if (!hadAmount && wantsToSetAmount)
            {
                UpdateAmountSelector();
            }
            OnParametersUpdated(e);
        }

        private void cbAccount_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlEnabledStates();
            OnParametersUpdated(e);
        }

        private void UpdateControlEnabledStates()
        {
            // Example: with one account the selector stays disabled even when checked, and the
            // first or default account is selected instead.
            accountSelector.Enabled = cbAccount.Checked && cbAccount.Enabled && _clientInfo.Accounts.Count > 1;
            if (!accountSelector.Enabled)
            {
                accountSelector.SelectFirstOrDefaultAccount();
            }

            amountSelector.Enabled = cbAmount.Checked && cbAmount.Enabled;
            if(!amountSelector.Enabled)
            {
                // A zero amount is left out, because the Parameters getter requires an amount
                // above 0.
                amountSelector.Amount = 0;
            }

            instrumentSelector.Enabled = cbInstrument.Checked && cbInstrument.Enabled;
            if(!instrumentSelector.Enabled)
            {
                // Clearing the instrument also detaches it from the amount selector.
                instrumentSelector.SetSelectedInstrumentData(null);
                amountSelector.Instrument = null;
            }

            orderDurationSelector.Enabled = cbOrderDuration.Checked && cbOrderDuration.Enabled;
            orderTypeSelector.Enabled = cbOrderType.Checked && cbOrderType.Enabled;
        }

        public void SetAccountSelectorInfo(IClientInformation clientInfo)
        {
            _clientInfo = clientInfo;
        }

        void amountSelector_AmountChanged(object sender, EventArgs e)
        {
            OnParametersUpdated(e);
        }

        void orderTypeSelector_SelectionChanged(object sender, EventArgs e)
        {
            UpdateOrderDurationSelector();
            OnParametersUpdated(e);
        }

        void orderDurationSelector_SelectionChanged(object sender, EventArgs e)
        {
            OnParametersUpdated(e);
        }

        void instrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            UpdateAmountSelector();
            UpdateOrderTypeSelector();
            OnParametersUpdated(e);
        }

        void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            // Selections made while the selector is disabled, such as the fallback in
            // UpdateControlEnabledStates, are not reported.
            if (accountSelector.Enabled)
            {
                OnParametersUpdated(e);
            }
        }

        public event EventHandler<EventArgs> ParametersUpdated;

        private void OnParametersUpdated(EventArgs e)
        {
            // Nothing is raised while parameters are being loaded in bulk, so loading does not
            // echo back as a user edit.
            if (ParametersUpdated != null && !_loadingParams)
            {
                ParametersUpdated.Invoke(this, e);
            }
        }

        /// <summary>
        /// Points the amount selector at the chosen instrument and loads that instrument's default
        /// amount when the amount checkbox is enabled; that test uses the previous enabled state,
        /// which is recomputed only afterwards.
        /// </summary>
        private void UpdateAmountSelector()
        {
            if (instrumentSelector.SelectedInstrumentData != null)
            {
                amountSelector.Instrument = instrumentSelector.SelectedInstrumentData;
                if (cbAmount.Enabled)
                {
                    amountSelector.Amount = ClientStation.Shell.Instruments.GetDefaultAmount(amountSelector.Instrument);
                }
            }
            else
            {
                amountSelector.Instrument = null;
            }
            cbAmount.Enabled = EnableSetAmount;
            // Keeps the box checked only when it is still enabled: checked true and enabled false
            // gives false.
            cbAmount.Checked &= cbAmount.Enabled;
            amountSelector.Enabled = cbAmount.Enabled && cbAmount.Checked;
            // Refreshed here because EnableSetAmount depends on the instrument that was just
            // applied.
            UpdateValidation();
        }

        void UpdateValidation()
        {
            // The message appears when the action accepts an amount but EnableSetAmount is false;
            // an empty string clears the ErrorProvider mark.
            string msg = _allowSetAmount && !EnableSetAmount ?
                ClientStation.Strings.KeyboardActionInformationCannotSetAmount : string.Empty;
            _informationProvider.SetError(amountSelector, msg);
        }

        private void UpdateOrderTypeSelector()
        {
            InstrumentData instrumentData = instrumentSelector.SelectedInstrumentData;
            // With no instrument the list holds only Unknown; otherwise it holds the instrument's
            // normal trade types, with Unknown put first when it is absent. Example: supported
            // types A and B give Unknown, A, B.
            var supportedOrderTypes = instrumentData != null ?
                new List<OrderType>(instrumentData.GetOrderTypes(TradeSubTypes.Normal)) :
                new List<OrderType>() { OrderType.Unknown };
            if (!supportedOrderTypes.Contains(OrderType.Unknown))
            {
                supportedOrderTypes.Insert(0, OrderType.Unknown);
            }
            orderTypeSelector.SupportedOrderTypes = supportedOrderTypes.ToArray();

            var supportedDurationTypes = instrumentData != null ?
                new List<DurationType>(instrumentData.GetDurationTypes(TradeSubTypes.Normal)) :
                new List<DurationType>() { DurationType.Unknown };
            // Duration list keeps Unknown, then GoodForDay and GoodForWeek in that order, each
            // only when the instrument supports it.
            var includedDurationTypes = new List<DurationType>() { DurationType.Unknown };
            if (supportedDurationTypes.Contains(DurationType.GoodForDay))
            {
                includedDurationTypes.Add(DurationType.GoodForDay);
            }
            if (supportedDurationTypes.Contains(DurationType.GoodForWeek))
            {
                includedDurationTypes.Add(DurationType.GoodForWeek);
            }
        }

        private void UpdateOrderDurationSelector()
        {
        }

        protected bool EnableSetAmount
        {
            get
            {
                // Example: with amount and instrument both allowed but no valid instrument
                // selected, the result is false; without the instrument flag it is just the amount
                // flag.
                bool result = _allowSetAmount;
                if (_allowSetInstrument)
                {
                    result &= instrumentSelector.SelectedInstrumentData != null && instrumentSelector.SelectedInstrumentData.IsValid;
                }
                return result;
            }
        }

        public void SetControlEnabledStates(CompatibleParameters compatibleParams, InstrumentTypes compatibleInstruments)
        {
            try
            {
                _loadingParams = true;
                // Enabled is set first because a child's Enabled reads false while its parent is
                // disabled, and the checkbox states are read back at the end.
                Enabled = true;
                // The account row needs the Account flag, a client, and more than one account.
                cbAccount.Enabled = (compatibleParams & CompatibleParameters.Account) > 0 &&
                    _clientInfo != null && _clientInfo.Accounts.Count > 1;
                _allowSetAmount = (compatibleParams & CompatibleParameters.Amount) > 0;
                _allowSetInstrument = (compatibleParams & CompatibleParameters.Instrument) > 0;
                cbInstrument.Enabled = _allowSetInstrument;

                // cbAmount.Enabled here follows the flags and the instrument still selected in the
                // instrument selector.
                amountSelector.Instrument = null;
                cbAmount.Enabled = EnableSetAmount;

                // When the instrument cannot be set, the selector is not narrowed to the
                // compatible types.
                InstrumentTypes instrumentFilter = cbInstrument.Enabled ? compatibleInstruments : InstrumentTypes.All;
                // BeginInit and EndInit wrap first-time initialization or the type change, plus
                // the display mode and filter, so they are applied together.
                instrumentSelector.BeginInit();
                if (!instrumentSelector.IsInitialized)
                {
                    instrumentSelector.Initialize(ClientStation.Shell,
                        null,
                        ClientStation.Shell.Instruments,
                        instrumentFilter,
                        ForexOptionStrategyTypes.None,
                        InstrumentDisplayMode.NameOnly,
                        null);
                }
                else
                {
                    instrumentSelector.ChangeInstrumentTypes(instrumentFilter);
                }

                // Without the Tradable flag, only instruments tradable as the filtered types show,
                // by name; with it, any tradable instrument shows in both display modes.
                if ((compatibleParams & CompatibleParameters.Tradable) == 0)
                {
                    instrumentSelector.SetDisplayMode(InstrumentDisplayMode.NameOnly);
                    instrumentSelector.ChangeFilter(
                        new TradableInstrumentTypeFilter(instrumentFilter));
                }
                else
                {
                    instrumentSelector.SetDisplayMode(InstrumentDisplayMode.Both);
                    instrumentSelector.ChangeFilter(
                        new TradableInstrumentTypeFilter(InstrumentTypes.All));
                }
                instrumentSelector.EndInit();

                // The account selector is limited to the compatible instrument types, or to all
                // types when none are given, and is initialized on first use.
                if (compatibleInstruments != InstrumentTypes.None)
                {
                    if (!accountSelector.IsInitialized)
                    {
                        accountSelector.Initialize(_clientInfo, compatibleInstruments, string.Empty);
                    }
                    else
                    {
                        accountSelector.InstrumentTypes = compatibleInstruments;
                    }
                }
                else if (!accountSelector.IsInitialized)
                {
                    accountSelector.Initialize(_clientInfo, InstrumentTypes.All, string.Empty);
                }
                else
                {
                    accountSelector.InstrumentTypes = InstrumentTypes.All;
                }

                // The whole control is disabled when no checkbox can be used.
                Enabled = cbAccount.Enabled
                    || cbAmount.Enabled
                    || cbInstrument.Enabled
                    || cbOrderDuration.Enabled
                    || cbOrderType.Enabled;

                // Runs while _loadingParams is still set, so the resets it makes are not reported.
                this.UpdateControlEnabledStates();
            }
            finally
            {
                _loadingParams = false;
            }
        }

        /// <summary>
        /// Lets an instrument through when its tradable types overlap the given types by at least
        /// one bit; objects that are not InstrumentData always pass.
        /// </summary>
        class TradableInstrumentTypeFilter : IInstrumentFilter
        {
            readonly InstrumentTypes _instrumentTypes;

            public TradableInstrumentTypeFilter(InstrumentTypes instrumentTypes)
            {
                _instrumentTypes = instrumentTypes;
            }

            public bool Allow(Instrument instrument)
            {
                InstrumentData instrumentData = instrument as InstrumentData;
                if (instrumentData == null)
                {
                    return true;
                }

                bool result = (instrumentData.TradableInstrumentTypes & _instrumentTypes) != 0;
                return result;
            }
        }

        /// <summary>
        /// Hidden from the designer's property grid and never serialized by it, since the value is
        /// built live from the child controls.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ModuleParameters Parameters
        {
            get
            {
                // Each row contributes only when its checkbox is enabled and checked and its
                // selector holds a meaningful value.
                ModuleParameters result = new ModuleParameters();
                if (cbAccount.Enabled && cbAccount.Checked &&
                    !String.IsNullOrEmpty(accountSelector.SelectedAccountId) && !accountSelector.AllAccountsSelected)
                {
                    result.Account = accountSelector.SelectedAccountId;
                    result.ClientId = accountSelector.SelectedAccount.ClientId;
                }

                if (cbAmount.Enabled && cbAmount.Checked && amountSelector.Amount > 0)
                {
                    // Example: minimum 1, maximum 100 and amount 250 store 100.
                    result.Amount = MathHelper.Clamp(amountSelector.Amount, amountSelector.Minimum, amountSelector.Maximum);
                }

                if (cbInstrument.Enabled && cbInstrument.Checked &&
                    instrumentSelector.SelectedInstrumentData != null)
                {
                    result.InstrumentPersistDataList.Clear();
                    result.InstrumentPersistDataList.Add(instrumentSelector.SelectedInstrumentData.GetPersistData());
                }

                if (cbOrderType.Enabled && cbOrderType.Checked &&
                    orderTypeSelector.OrderType != OrderType.Unknown)
                {
                    result.OrderType = orderTypeSelector.OrderType;

                    // A duration is stored only together with an order type.
                    if (cbOrderDuration.Enabled && cbOrderDuration.Checked &&
                        orderDurationSelector.Duration != DurationType.Unknown)
                    {
                        result.OrderDuration = orderDurationSelector.Duration;
                    }
                }
                return result;
            }
            set
            {
                try
                {
                    // Rows are filled in order, and instrument comes before amount because
                    // UpdateAmountSelector reads the chosen instrument.
                    _loadingParams = true;
                    cbAccount.Checked = value.IsAccountValid;
                    accountSelector.SetSelectedAccountId(value.IsAccountValid ? value.Account : null, false);
                    // Only the first list entry or instrument is used; haveInstrument becomes true
                    // even if that entry resolves to an invalid instrument, which checks the box
                    // without changing the selection.
                    bool haveInstrument = false;
                    if (value.IsInstrumentPersistDataValid)
                    {
                        foreach (InstrumentPersistData instrumentPersistData in value.InstrumentPersistDataList)
                        {
                            InstrumentData instrumentData = ClientStation.Shell.Instruments.GetInstrument(instrumentPersistData);
                            if (instrumentData.IsValid)
                            {
                                instrumentSelector.SetSelectedInstrumentData(instrumentData);
                            }
                            haveInstrument = true;
                            break;
                        }
                    }
                    else if (value.AreInstrumentsValid)
                    {
                        foreach (Instrument instrument in value.Instruments)
                        {
                            InstrumentData instrumentData = ClientStation.Shell.Instruments.GetInstrument(instrument);
                            if (instrumentData.IsValid)
                            {
                                instrumentSelector.SetSelectedInstrumentData(instrumentData);
                            }
                            haveInstrument = true;
                            break;
                        }
                    }
                    else if (value.IsSymbolValid && value.IsInstrumentTypeValid)
                    {
                        haveInstrument = true;
                        InstrumentData instrumentData = ClientStation.Shell.Instruments.GetInstrument(
                            value.Symbol, value.InstrumentType);
                        if (instrumentData.IsValid)
                        {
                            instrumentSelector.SetSelectedInstrumentData(instrumentData);
                        }
                    }                    

                    cbInstrument.Checked = haveInstrument;

                    // Reset before UpdateAmountSelector, which may load a default amount; a valid
                    // stored amount then overrides it.
                    amountSelector.Amount = 0;

                    UpdateAmountSelector();

                    if (value.IsAmountValid)
                    {
                        amountSelector.Amount = value.Amount;
                    }
                    cbAmount.Checked = value.IsAmountValid;

                    UpdateOrderTypeSelector();
                    orderTypeSelector.OrderType = value.IsOrderTypeValid ? value.OrderType : OrderType.Unknown;
                    cbOrderType.Checked = value.IsOrderTypeValid;

                    UpdateOrderDurationSelector();
                    cbOrderDuration.Checked = value.IsOrderDurationValid;

                    // Final sync, which resets the selector of any row whose checkbox ended up
                    // unchecked.
                    UpdateControlEnabledStates();
                }
                finally
                {
                    _loadingParams = false;
                }
            }
        }
    }
}
