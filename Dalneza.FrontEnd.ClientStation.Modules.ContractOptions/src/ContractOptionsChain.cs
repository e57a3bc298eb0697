using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Implements the <see cref="ModulePlugIn"/> class that allows for the retrieval of all available contract options
    /// for a single options root instrument. Option contracts are displayed by months/periods in columns across a
    /// selected time frame. When viewing a strike price row, the options each with distinct exipration dates and
    /// strategy are displayed.
    /// </summary>
    public class ContractOptionsChain : ModulePlugIn
    {
        #region Fields

        private readonly IProvideInstrumentLookUp _instrumentLookup;
        private IOptionCache _optionCache;
        private IClientInformation _clientInfo;
        private OptionChainViewModel _viewModel;
        private readonly ModuleProperties _moduleProperties;
        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;

        private System.ComponentModel.IContainer components;
        private OptionChainUnderlyingGridView _optionChainUnderlyingGridView;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel accountPanel;
        private ClientAccountSelector _clientAccountSelector;
        private InstrumentSelectorSingle _instrumentSelector;
        private OptionChainExpiryGridView _optionChainGridView;
        private OptionChainHeading _optionChainHeading;
        private System.Windows.Forms.ComboBox _strikesComboBox;
        private ValidationProvider validationProvider;

        #endregion Fields

        #region Properties

        #region ModuleProperties Class

        /// <summary>
        /// Holds the module's saved settings and writes them to and reads them from the workspace.
        /// Each setter goes through SetAndNotify, so a change can be reported to the persist store
        /// whenever EnableNotify is on.
        /// </summary>
        private class ModuleProperties : ModulePropertiesBase
        {
            #region Fields
            private const string HighlightDurationPersistKey = @"HighlightDuration";
            private const string HighlightFadePersistKey = @"HighlightFade";
            private const string StrikesPersistKey = @"Strikes";
            private const string InstrumentPersistKey = @"Instrument";
            /// <summary>
            /// The underlying grid and the chain grid save their states through the same
            /// GridViewState, so these two prefixes keep their keys apart in one persisted data
            /// set. Renaming either prefix makes workspaces saved earlier load that grid with
            /// default settings.
            /// </summary>
            private const string UnderlyingGridKeyPrefix = @"Underlying"; //the string just needs to uniquely identify if the loaded settings are for underlying or for chain grid
            private const string ChainGridKeyPrefix = @"Chain";
            private const string AccountPersistKey = @"Account";
            private const string ClientIdPersistKey = @"ClientId";

            private const ItemHighlightDuration DefaultHighlightDuration = ItemHighlightDuration.Instant;
            private const int DefaultStrikes = 12;

            private int _clientId;
            private string _account;
            private InstrumentData _instrument;
            private GridViewState _chainGridViewState;
            private GridViewState _underlyingGridViewState;
            private bool _highlightFade;
            private int _strikes;
            private ItemHighlightDuration _highlightDuration;
            #endregion Fields

            /// <summary>
            /// Initializes a new instance of the <see cref="ModuleProperties" /> class. Intializes the properties
            /// class by associating the module and notify by delegate function associated with the main plug-in class.
            /// </summary>
            /// <param name="module">The <see cref="ModulePlugIn" />that owns this instance of this class.</param>
            public ModuleProperties(ModulePlugIn module) : base(module)
            {
            }

            public GridViewState UnderlyingGridViewState
            {
                get { return _underlyingGridViewState; }
                set { SetAndNotify(ref _underlyingGridViewState, value);}
            }

            public int ClientId
            {
                get { return _clientId; }
                set
                {
                    SetAndNotify(ref _clientId, value);
                }
            }

            public string Account
            {
                get { return _account; }
                set { SetAndNotify(ref _account, value); }
            }

            /// <summary>
            /// Get and Sets the private field _instrument
            /// Setting the property causes a notification to change this field in the persist store
            /// </summary>
            /// <value>The instrument.</value>
            public InstrumentData Instrument
            {
                get { return _instrument; }
                set { SetAndNotify(ref _instrument, value); }                
            }

            public int Strikes
            {
                get { return _strikes; }
                set
                {
                    SetAndNotify(ref _strikes, value);
                }
            }

            public GridViewState ChainGridViewState
            {
                get { return _chainGridViewState; }
                set
                {
                    SetAndNotify(ref _chainGridViewState, value);
                }
            }
            
            public ItemHighlightDuration HighlightDuration
            {
                get { return _highlightDuration; }
                set { SetAndNotify(ref _highlightDuration, value); }
            }

            public bool HighlightFade
            {
                get { return _highlightFade; }
                set { SetAndNotify(ref _highlightFade, value); }
            }

            /// <summary>
            /// Returning false means two sets of these properties are never treated as equal,
            /// whatever their values.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                //the persist properties never compare equal
                return false;
            }

            /// <summary>
            /// Instrument is written only when it is set, so an empty module leaves no instrument
            /// key. On import that missing key falls back to InstrumentPersistData.Empty.
            /// </summary>
            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                data.SetEnumValue(HighlightDurationPersistKey, HighlightDuration);
                data.SetValue(HighlightFadePersistKey, HighlightFade);
                data.SetValue(StrikesPersistKey, Strikes);
                data.SetValue(AccountPersistKey, Account);
                data.SetValue(ClientIdPersistKey, ClientId);
                
                if (Instrument != null)
                {
                    data.SetValue(InstrumentPersistKey, Instrument.GetPersistData());
                }
                SaveGridState(UnderlyingGridViewState, UnderlyingGridKeyPrefix, data);
                SaveGridState(ChainGridViewState, ChainGridKeyPrefix, data);
            }

            /// <summary>
            /// Fields are assigned directly, not through the properties, so importing raises no
            /// change notifications. Instrument is the one exception: it goes through its setter,
            /// and only when the looked-up instrument is valid.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                _highlightDuration = data.GetEnumValue(HighlightDurationPersistKey, DefaultHighlightDuration);
                _highlightFade = data.GetValue(HighlightFadePersistKey, true);
                _strikes = data.GetValue(StrikesPersistKey, DefaultStrikes);
                _account = data.GetValue(AccountPersistKey, "");
                // A missing client id reads back as -1. DoResetParameters uses 0 instead, so the
                // two paths do not leave the same value.
                _clientId = data.GetValue(ClientIdPersistKey, -1);
                InstrumentPersistData instrumentData = data.GetValue(InstrumentPersistKey, InstrumentPersistData.Empty);
                InstrumentData instrument = ModulePlugIn.Shell.Instruments.GetInstrument(
                    instrumentData,
                    InstrumentTypes.OptionCombined,
                    InstrumentOptions.UpdateAllFields | (ClientStation.Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.MarkAsNewWorkspace));
                // An invalid lookup result leaves the instrument as it was, so a saved instrument
                // that no longer resolves does not clear the current one.
                if (instrument.IsValid)
                {
                    Instrument = instrument;
                }
                LoadGridState(ref _underlyingGridViewState, UnderlyingGridKeyPrefix, data);
                LoadGridState(ref _chainGridViewState, ChainGridKeyPrefix, data);
            }

            /// <summary>
            /// This reset clears the underlying grid state but leaves the chain grid state alone.
            /// </summary>
            protected override void DoResetParameters()
            {
                //initialize any settings that are not included in the persist data here, for example if settings from 
                //the parameters structure can be used to pre-set these settings
                _underlyingGridViewState = null;
                _highlightDuration = DefaultHighlightDuration;
                _highlightFade = true;
                _strikes = DefaultStrikes;
                _account = "";
                _clientId = 0;
                _instrument = null;
            }

            /// <summary>
            /// Only parameters that are marked valid overwrite account and client id. The
            /// instrument is replaced only when the lookup succeeds, and then it takes the option
            /// root, not the contract or the underlying.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (parameters.IsAccountValid)
                {
                    _account = parameters.Account;
                }
                if (parameters.IsClientIdValid)
                {
                    _clientId = parameters.ClientId;
                }
                InstrumentData rootOption;
                InstrumentData contractOption;
                InstrumentData underlyingInstrument;
                if (ContractOptionsUtils.GetInstrumentDetailsFromModuleParams(parameters, new DefaultInstrumentLookUp(), out rootOption, out contractOption, out underlyingInstrument))
                {
                    _instrument = rootOption;
                }
            }

            /// <summary>
            /// A new GridViewState is assigned before Load, so if loading fails the field still
            /// holds a fresh default state. A non-critical failure is logged and not rethrown, so a
            /// damaged grid entry cannot stop the workspace from loading.
            /// </summary>
            private void LoadGridState(ref GridViewState stateField, string keyPrefix, IPersistedDataGetter data)
            {
                try
                {
                    stateField = new GridViewState();
                    stateField.Load(data, keyPrefix);
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                        throw;
                    ClientStation.Log.Error("OptionChain: Error retrieving the grid state from the workspace, using default settings.", e);
                }
            }

            /// <summary>
            /// A null state is skipped, so the grid keys are written only once a grid has reported
            /// its state. A non-critical save failure is logged so the rest of the workspace still
            /// saves.
            /// </summary>
            private void SaveGridState(GridViewState state, string keyPrefix, IPersistedDataSetter data)
            {
                try
                {
                    if (state != null)
                    {
                        state.Save(data, keyPrefix);
                    }
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                        throw;
                    ClientStation.Log.Error("OptionChain: Error persisting grid state to the workspace.", e);
                }
            }
            
        }

        #endregion ModuleProperties Class

        #endregion Properties 

        #region Methods

        #region Construction / Destruction

        /// <summary>
        /// Creates the chain with its settings, controls and the notifiers that follow linked modules.
        /// </summary>
        public ContractOptionsChain()
        {
            _moduleProperties = (ModuleProperties)Properties;
            _instrumentLookup = new DefaultInstrumentLookUp();

            InitializeComponent();

            _instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>(SelectInstrumentContract);
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(account => _clientAccountSelector.SetSelectedAccountId(account.AccountId));
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ContractOptionsChain"/> and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to
        /// release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The view model's handlers are removed before it is disposed, so events it raises
            // late cannot reach this module after teardown.
            if (disposing)
            {
                if (_viewModel != null)
                {
                    _viewModel.DisplayUserMessage -= ViewModel_DisplayUserMessage;
                    _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }
                if (_optionCache != null)
                {
                    _optionCache.Dispose();
                    _optionCache = null;
                }
                if (_clientInfo != null)
                {
                    _clientInfo.Dispose();
                    _clientInfo = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }

                if (_instrumentNotifier != null)
                {
                    _instrumentNotifier.Dispose();
                }

                if (_accountNotifier != null)
                {
                    _accountNotifier.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion Construction / Destruction

        #region Module Overrides

        #region Properties

        /// <summary>
        /// Gets the module linking version supported by this module.
        /// </summary>
        public override int SupportedModuleLinkingVersion
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Gets the state of the module linking
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                InstrumentContract instrumentContract = null;
                if (_instrumentSelector.SelectedInstrumentData != null)
                {
                    instrumentContract = new InstrumentContract(_instrumentSelector.SelectedInstrumentData);
                }

                // Linked modules receive both the instrument and the account. The instrument entry
                // is null when nothing is selected.
                return new[]
                {
                    new NotifyEventArgs(ClientStationEvent.InstrumentContractChanged, instrumentContract),
                    new NotifyEventArgs(ClientStationEvent.AccountChanged, _clientAccountSelector.SelectedAccount)
                };
            }
        }

        #endregion Properties 

        /// <summary>
        /// Right-click on module tab to view this module's context menu.
        /// </summary>
        /// <param name="sender">
        /// sender param defined in base class but not used in this method.
        /// </param><param name="menu">
        /// The context menu used to display right-click choices.
        /// </param>        
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn.
        /// </remarks>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var copyItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            var pasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);

            // The clipboard goes through the same filter used for pasting, so the Paste item is
            // enabled only when a paste would actually select something.
            var data = Clipboard.GetDataObject();
            var list = ContractOptionsUtils.GetFilteredDropOrPasteList(_instrumentLookup, data);
            // If the data is not valid then there are no values in this list
            // Disable the menu so the user knows that this paste operation is not allowed
            pasteItem.Enabled = list.Count > 0;

            menu.Items.Add(copyItem);
            menu.Items.Add(pasteItem);
        }

        /// <summary>
        /// Initializes the module from persisted data.
        /// </summary>
        /// <param name="data">
        /// Module specific saved state for persist.  The data parameter may be null.
        /// </param>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn.
        /// </remarks>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // When there is no data or the data is empty, the properties keep the values that
            // ModuleInitialize already set from the module parameters.
            if (data != null && data.HasValues())
            {
                _moduleProperties.ImportModuleState(data);
            }
        }

        /// <summary>
        /// Called when creating the properties instance for the <see cref="ModulePlugIn"/>.
        /// </summary>
        /// <returns>Instance of <see cref="ModulePropertiesBase"/> for this <see cref="ModulePlugIn"/>.</returns>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }

        /// <summary>
        /// Saves module state to a new workspace.
        /// </summary>
        /// <param name="data">
        /// Use this module to save its state. The data parameter is not valid and is null when the
        /// workspaceClosing parameter is true.
        /// </param>
        /// <param name="workspaceClosing">
        /// True if the workspace will close after this method and the next <see cref="E:System.Windows.Forms.Control.Dispose"/> call
        /// is called to all the modules.
        /// </param>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn.
        /// </remarks>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Refreshes the module display when the locale changes.
        /// </summary>
        /// <param name="sender">
        /// sender param defined in base class but not used in this method.
        /// </param><param name="e">
        /// e param defined in the base class but not used in this method.
        /// </param>        
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn.
        /// </remarks>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            _optionChainGridView.GridView.Invalidate();
            _optionChainUnderlyingGridView.GridView.Invalidate();
        }

        /// <summary>
        /// Handles events fired through the module notifier.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The notification event arguments.
        /// </param>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn
        /// </remarks>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.InstrumentContractChanged:
                {
                    // Both notifiers are readonly, but no assignment to them is shown, so they are
                    // checked for null before use.
                    if (_instrumentNotifier != null)
                    {
                        _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    }
                    break;
                }
                case ClientStationEvent.AccountChanged:
                {
                    if (_accountNotifier != null)
                    {
                        _accountNotifier.HandleNotification(e.Data as Account);
                    }
                    break;
                }
                case ClientStationEvent.LinkingGroupChanged:
                    _instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                    break;

                case ClientStationEvent.TradingStateChanged:
                    // This runs only after ModuleInitialize has created _viewModel. A
                    // trading-state change that arrives earlier would hit a null view model.
                    _viewModel.TradingState = Shell.IsTradingEnabled ? TradingState.Enabled : TradingState.Disabled;
                    break;

                case ClientStationEvent.ConfigurationChanged:
                    _instrumentSelector.RefreshRecentlyTradedInstruments();
                    break;
            }
        }

        /// <summary>
        /// Handles the case when this module will be suspended.
        /// </summary>
        /// <remarks>
        /// IMPORTANT: In general, this function must return very quickly because its called from the main UI thread.
        /// </remarks>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn
        /// </remarks>
        protected override void ModuleSuspend()
        {
            _viewModel.Suspend();
        }

        /// <summary>
        /// Handles the case when this module is resumed.
        /// </summary>
        /// <remarks>
        /// IMPORTANT: In general, this function must return very quickly because its called from the main UI thread.
        /// </remarks>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn
        /// </remarks>
        protected override void ModuleResume()
        {
            _viewModel.Resume();
        }

        /// <summary>
        ///     Handles reinitializing a module instance for reuse when the host supports that
        ///     (see <see cref="P:Dalneza.FrontEnd.ClientStation.IModulePlugIn.ModuleSupportsReuse" />).
        /// </summary>
        /// <param name="parameters">Contains the instrument information to update the module with.</param>
        /// <returns>A value indicating whether module reuse should proceed or not.</returns>
        /// <remarks>
        ///     This method should completely handle the job of reinitializing the module - similar to what
        ///     should normally be done in ModuleInitializeState, as well as what parameters are used to initialize.
        /// </remarks>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // The module is not reused when the requested instrument type shares no bit with the
            // types the current account may trade. The host then opens a new module instead.
            if ((parameters.InstrumentType & _viewModel.Account.LegalInstrumentTypes) == 0)
            {
                return false;
            }

            // Notification is turned off while the parameters are copied in, so the
            // reinitialization is not reported as a user change, and it is turned back on before
            // returning.
            _moduleProperties.EnableNotify = false;

            _moduleProperties.ImportParameters(parameters);
            _viewModel.Account = _clientInfo.GetAccount(_moduleProperties.Account);
            _viewModel.SelectedOptionRoot = _moduleProperties.Instrument;

            if (_moduleProperties.Instrument != null)
            {
                _viewModel.OptionRootList = _instrumentLookup.InstrumentHandler.GetAllGroupedOptionRoots(_moduleProperties.Instrument);
            }
            
            _moduleProperties.EnableNotify = true;

            return true;
        }

        /// <summary>
        /// Called once when the control is initialized to a fresh starting state.
        /// </summary>
        /// <remarks>
        /// This method implements the framework exposed by ModulePlugIn
        /// </remarks>
        protected override void ModuleInitialize()
        {
            // Notification stays off for the whole initialization, so pushing the stored settings
            // into the controls does not write them straight back as changes.
            _moduleProperties.EnableNotify = false;

            _moduleProperties.ImportParameters(Parameters);

            _optionCache = ServiceProvider.GetService<IOptionCache>();
            _clientInfo = ServiceProvider.GetService<IClientInformation>();

            // The view model is created before the grids get it through SetViewModel and before
            // the validator is read from it, so this line must come before those calls.
            _viewModel = new OptionChainViewModel(_optionCache, _clientInfo, ServiceProvider, ModuleIsSuspended);
            _viewModel.DisplayUserMessage += ViewModel_DisplayUserMessage;

            _optionChainGridView.SetViewModel(_viewModel);
            _optionChainUnderlyingGridView.SetViewModel(_viewModel);
            _instrumentSelector.Initialize(
                Shell,
                null,
                Shell.Instruments,
                InstrumentTypes.OptionCombined | InstrumentTypes.OptionCombined,
                ForexOptionStrategyTypes.None,
                InstrumentDisplayMode.CompositeSymbol,
                null);
            UpdateInstrumentSelector();

            validationProvider.Validator = _viewModel.Validator;
            // This call needs the Validator already assigned, which is why that assignment comes
            // first.
            UIHelper.InitializeValidationProvider(validationProvider); //Call after setting validator
            validationProvider.AddMapping("Instrument", _instrumentSelector, ErrorIconAlignment.MiddleLeft, 2);
            //Ticket 18901 -> Do not make the AccountSelector read-only, it will break module links
            validationProvider.AddMapping("Account", _clientAccountSelector.AccountSelector, ErrorIconAlignment.MiddleLeft, 2);

            // The stored settings are copied into the view model before PropertyChanged is
            // subscribed further down, so these assignments do not push values back into
            // _moduleProperties.
            _viewModel.Strikes = _moduleProperties.Strikes;
            _viewModel.TradingState = Shell.IsTradingEnabled ? TradingState.Enabled : TradingState.Disabled;
            _viewModel.Account = _clientInfo.GetAccount(_moduleProperties.Account);
            _viewModel.SelectedOptionRoot = _moduleProperties.Instrument;

            if (_moduleProperties.Instrument != null)
            {
                _viewModel.OptionRootList = _instrumentLookup.InstrumentHandler.GetAllGroupedOptionRoots(_moduleProperties.Instrument);
            }

            Enabled = _viewModel.IsEnabled;

            // The chain grid's column order is corrected after its saved state is applied, so a
            // stored order cannot override the fixed layout.
            _optionChainGridView.GridView.SetState(_moduleProperties.ChainGridViewState);
            _optionChainGridView.CorrectColumnOrder();
            _optionChainUnderlyingGridView.GridView.SetState(_moduleProperties.UnderlyingGridViewState);
            _optionChainUnderlyingGridView.HighlightDuration = _moduleProperties.HighlightDuration;
            _optionChainUnderlyingGridView.HighlightFade = _moduleProperties.HighlightFade;

            // Must come after the viewmodel is hooked up to UI
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Connect viewmodel and view components 
            ConnectViewModel();

            _optionChainGridView.Initialize();
            _optionChainUnderlyingGridView.Initialize();

            _optionChainUnderlyingGridView.ContextMenuNeeded += OptionChainUnderlyingGridView_ContextMenuNeeded;
            _optionChainGridView.ContextMenuNeeded += OptionChainGridView_ContextMenuNeeded;

            // Both grids share one handler, which reads the state of both grids each time either
            // one changes.
            _optionChainUnderlyingGridView.GridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            _optionChainGridView.GridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            _optionChainUnderlyingGridView.GridView.DragEnterGrid += ContractOptionsChain_DragEnter;
            _optionChainGridView.GridView.DragEnterGrid += ContractOptionsChain_DragEnter;
            _optionChainUnderlyingGridView.GridView.DragDropGrid += ContractOptionsChain_DragDrop;
            _optionChainGridView.GridView.DragDropGrid += ContractOptionsChain_DragDrop;


            _moduleProperties.EnableNotify = true;

        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            // Copy does nothing when no option root is selected.
            if (_viewModel.SelectedOptionRoot != null)
            {
                var dragAssist = new DragAssist();
                dragAssist.Add(_viewModel.SelectedOptionRoot.GetPersistData());
                dragAssist.DoClipboard();
            }
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            DropOrPasteData(Clipboard.GetDataObject());
        }
        
        private void DropOrPasteData(IDataObject data)
        {
            // Get the available instruments in the filtered list, this function's
            // job is to take in raw data objects from the shell and return a valid
            // list of instruments.
            var list = ContractOptionsUtils.GetFilteredDropOrPasteList(_instrumentLookup, data);

            // Make sure the given list has at least one value
            // Select it!
            if ((list.Count >= 1) && (list[0] != null))
            {
                SelectInstrument(list[0]);
            }
        }
        #region DragDrop Routines

        private void ContractOptionsChain_DragEnter(object sender, DragEventArgs e)
        {
            // The effect is None unless the filtered list is non-empty, so a drag of data that
            // cannot be used shows the no-drop cursor.
            e.Effect = DragDropEffects.None;
            if (ContractOptionsUtils.GetFilteredDropOrPasteList(_instrumentLookup, e.Data).Count > 0)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void ContractOptionsChain_DragDrop(object sender, DragEventArgs e)
        {
            DropOrPasteData(e.Data);
        }

        #endregion DragDrop Routines

        /// <summary>
        /// Set views on viewmodel, take the viewmodel values to the gui then add event handlers and bindings.
        /// </summary>
        private void ConnectViewModel()
        {
            _optionChainHeading.SetGridView(_optionChainGridView.GridView);
            UpdateInstrumentSelector();

            // Initialize Account selector
            _clientAccountSelector.AccountListUpdated += AccountSelectorAccountListUpdated;
            _clientAccountSelector.Initialize(
                _viewModel.ClientInformation, 
                InstrumentTypes.OptionCombined | InstrumentTypes.OptionCombined, 
                _viewModel.Account != null ? _viewModel.Account.AccountId : null,_moduleProperties.ClientId, -3);
            _clientAccountSelector.ClientSelected += clientAccountSelector_ClientSelected;
            _clientAccountSelector.AccountSelected += AccountSelector_AccountSelected;

            // Called once by hand so the view model account matches the selector's initial choice
            // before any user selection.
            AccountSelector_AccountSelected(null, null);

            // Toolbar
            ComboBoxBindingHelper.CreateComboBoxBindings(_strikesComboBox, _viewModel.StrikeDropDown, "", "", _viewModel, "Strikes");

            // Window Text
            UpdateWindowCaption();
        }

        /// <summary>
        /// Raised by the account panel when the accounts available changess. This causes the available
        /// instrument types to change.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void AccountSelectorAccountListUpdated(object sender, EventArgs e)
        {
            // Group accounts are left out of the allocated list, but they still count toward the
            // legal instrument types worked out below.
            _viewModel.AllocatedAccounts = _clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();

            InstrumentTypes accountTypes = InstrumentTypes.None;
            foreach (Account account in _clientAccountSelector.Accounts)
            {
                accountTypes |= account.LegalInstrumentTypes;
            }

            InstrumentTypes moduleTypes = (InstrumentTypes.OptionCombined | InstrumentTypes.OptionCombined);
            // The selector offers only the types this module handles that at least one listed
            // account may trade. With no accounts this comes to None.
            InstrumentTypes legalTypes = moduleTypes & accountTypes;
            _instrumentSelector.ChangeInstrumentTypes(legalTypes);
        }

        private void ResetATM_Click(object sender, EventArgs e)
        {
            _viewModel.ResetAtTheMoney();
        }
       

        //Called after the instrument has changed
        private void InstrumentSelector_InstrumentSelected(object sender, CancelEventArgs e)
        {
            SelectInstrument(_instrumentSelector.SelectedInstrumentData);
        }

        private void clientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
        }

        private void AccountSelector_AccountSelected(object sender, EventArgs e)
        {
            _viewModel.Account = _clientAccountSelector.SelectedAccount;

            // The account change is broadcast to linked modules only after initialization, and not
            // while the notifier is handling an incoming notification, so a change that arrived
            // from a link is not echoed back.
            if (IsInitialized && _accountNotifier != null && !_accountNotifier.IsActive)
            {
                _accountNotifier.Notify(_clientAccountSelector.SelectedAccount, ClientStationEvent.AccountChanged, Host, this);
            }
        }

        private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
        {
            _moduleProperties.UnderlyingGridViewState = _optionChainUnderlyingGridView.GridView.GetState();
            _moduleProperties.ChainGridViewState = _optionChainGridView.GridView.GetState();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the ViewModel control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="PropertyChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
            {
                Enabled = _viewModel.IsEnabled;
            }

            if (e.PropertyName == "Strikes")
            {
                _moduleProperties.Strikes = _viewModel.Strikes;
            }
            
            if (e.PropertyName == "OptionRootList")
            {
                // The instrument and the caption are updated when OptionRootList changes, not when
                // SelectedOptionRoot does, because SelectInstrument sets the root list after the
                // root.
                _moduleProperties.Instrument = _viewModel.SelectedOptionRoot;
                UpdateInstrumentSelector();
                UpdateWindowCaption();
            }

            if (e.PropertyName == "Account")
            {
                // This assumes that Account is never null when its change is raised.
                _moduleProperties.ClientId = _viewModel.Account.ClientId;
                _moduleProperties.Account = _viewModel.Account.AccountId;
                _clientAccountSelector.SetSelectedAccount(_viewModel.Account);
                
            }
        }

        private void UpdateInstrumentSelector()
        {
            _instrumentSelector.SetSelectedInstrumentData(_viewModel.SelectedOptionRoot);
            // With no option root selected, the selector still shows the generic option category
            // icon.
            if (_viewModel.SelectedOptionRoot == null)
            {
                var imageId = UIHelper.GetCategoryIconId(InstrumentData.GetInstrumentCategory(
                    InstrumentTypes.OptionCombined | InstrumentTypes.OptionCombined));
                _instrumentSelector.SetCurrentItemImageIndex(ClientStation.Resources.GetIconIndex(imageId));
            }
        }

        private void UpdateWindowCaption()
        {
            string caption = _viewModel.SelectedOptionRoot == null || string.IsNullOrEmpty(_viewModel.SelectedOptionRoot.Symbol)
                                 ? ModuleDisplayName
                                 : (_viewModel.SelectedOptionRoot.Symbol + " - " + ModuleDisplayName);
            ShellSetCaption(caption);
        }

        private void ViewModel_DisplayUserMessage(object sender, UserMessageEventArgs e)
        {
            // The view model can raise messages from other threads, so the handler posts itself
            // back to the UI thread before touching the shell.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)(() => ViewModel_DisplayUserMessage(sender, e)));
                return;
            }

            // This is a reference comparison with the NoMessage instance, which clears the message
            // bar instead of showing anything.
            if (e == UserMessageEventArgs.NoMessage)
            {
                ShellHideMessage();
                return;
            }

            ShellShowMessage(e.Message, (int)e.Icon);
        }

        private void OptionChainGridView_ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            var menu = e.ContextMenuStrip;

            List<InstrumentData> settlements = null;
            var hitTest = e.HitTestInfo;
            if ((hitTest != null) && hitTest.Column != null)
            {
                // Handle the settlement columns check for call or put column
                var dataProperty = e.HitTestInfo.Column.DataPropertyName;

                var items = _viewModel.ExpiryGridViewModel.SelectedModelItems;
                // Which option side goes into the menu depends on the clicked column: call columns
                // collect the call contracts of the selected rows, and put columns collect the put
                // contracts. Rows without that side are skipped.
                if (OptionChainExpiryGridView.IsCallColumn(dataProperty))
                {
                    settlements = items
                        .Where(i => i.CallModel != null)
                        .Select(i => i.CallModel.InstrumentData).ToList();
                }
                if (OptionChainExpiryGridView.IsPutColumn(dataProperty))
                {
                    settlements = items
                        .Where(i => i.PutModel != null)
                        .Select(i => i.PutModel.InstrumentData).ToList();
                }
            }

            // The module launch and copy items are added only when the clicked column produced
            // some contracts. The base menu items are always added.
            if (settlements != null && settlements.Count > 0)
            {
                EventHandler optionMenuClickHandler = (s, e2) =>
                {
                    var tsmi = s as ToolStripMenuItem;
                    if (tsmi != null)
                    {
                        // Launched modules inherit this module's current account and client.
                        UIHelper.LaunchModule(tsmi, settlements, _viewModel.Account.AccountId, ModuleStatistics, null, _viewModel.Account.ClientId);
                    }
                };

                EventHandler copyHandler = (s, e2) =>
                {
                    var dragAssist = new DragAssist();
                    dragAssist.Add(settlements.Select(o => o.GetPersistData()));
                    dragAssist.DoClipboard();
                };

                ContextMenuHelper.AddModulesMenuSection(
                    menu.Items, menu.ImageList, settlements, optionMenuClickHandler, ModuleItem, (mItem) => ModulePlacementInMenu.OnMenu);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ContextMenuHelper.MakeModuleMenuCopyItem(copyHandler));
                // The contract list is attached to the menu so code that only receives the menu
                // can reach it.
                menu.Tag = settlements;
            }

            // always append the base menu stuff too
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        private void OptionChainUnderlyingGridView_ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            var menu = e.ContextMenuStrip;

            var underlyingInstruments = _viewModel.SelectedUnderlyingInstruments;
            // If there are any selected instruments add them to the menu
            if (underlyingInstruments.Count > 0)
            {
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, underlyingInstruments, UnderlyingGridContextMenu_OnClick, ModuleItem, (mItem) => ModulePlacementInMenu.OnMenu);
                menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add(ContextMenuHelper.MakeModuleMenuCopyItem(UnderlyingGridContextMenu_Copy));
                menu.Items.Add(new ToolStripSeparator());
            }

            var highlightDurationSectionItem = ContextMenuHelper.GetHighlightDurationMenuSection(_optionChainUnderlyingGridView.HighlightDuration, ContextMenuHighlightDuration_OnClick, _optionChainUnderlyingGridView.HighlightFade);
            menu.Items.Add(highlightDurationSectionItem);

            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        private void ContextMenuHighlightDuration_OnClick(object sender, HighlightDurationEventArgs e)
        {
            // The click carries either a fade toggle or a new duration, never both. Each is
            // applied to the grid and also stored for the workspace.
            if (e.EnableFade.HasValue)
            {
                _optionChainUnderlyingGridView.HighlightFade = e.EnableFade.Value;
                _moduleProperties.HighlightFade = e.EnableFade.Value;
            }
            else
            {
                _optionChainUnderlyingGridView.HighlightDuration = e.SelectedDuration;
                _moduleProperties.HighlightDuration = e.SelectedDuration;
            }
        }

        private void UnderlyingGridContextMenu_Copy(object sender, EventArgs e)
        {
            _optionChainUnderlyingGridView.GridView.CopySelectedItemsToClipboard();
        }

        private void UnderlyingGridContextMenu_OnClick(object sender, EventArgs e)
        {
            var tsmi = sender as ToolStripMenuItem;

            if (tsmi != null)
            {
                var underlyingInstruments = _viewModel.SelectedUnderlyingInstruments;
                // The selection is read again at click time, so it can differ from the list the
                // menu was built from.
                UIHelper.LaunchModule(tsmi, underlyingInstruments, _viewModel.Account.AccountId, ModuleStatistics, null, _viewModel.Account.ClientId);
            }
        }

        private void SelectInstrumentContract(InstrumentContract contractToSelect)
        {
            if (contractToSelect == null) return;
            SelectInstrument(contractToSelect.Instrument);
        }

        private void SelectInstrument(InstrumentData instrumentToSelect)
        {
            if (instrumentToSelect == null) return;

            InstrumentData optionRoot;
            if (instrumentToSelect.IsOptionRoot)
            {
                optionRoot = instrumentToSelect;
            }
            else
            {
                // Ensures we will not find a cached instrument with only a symbol update
                // Without this overriden instrument even the root fetch below might return an invalid instrument
                var syncOption = instrumentToSelect;
                // An instrument whose type has no option bits is fetched again with the option
                // types before looking up its root, so the root lookup works on an instrument that
                // has option fields.
                if((syncOption.Type & (InstrumentTypes.OptionCombined|InstrumentTypes.OptionCombined)) == 0)
                {
                    // This instrument is an inconsistent one. Create a new one here. (18043/18044)
                    syncOption = Shell.Instruments.GetInstrument(
                        syncOption,
                        InstrumentTypes.OptionCombined | InstrumentTypes.OptionCombined,
                        InstrumentOptions.None);
                }
                optionRoot = _instrumentLookup.InstrumentHandler.GetOptionRoot(syncOption);
            }

            if (optionRoot != null && optionRoot.IsValid)
            {
                // Selecting the root that is already shown changes nothing and sends nothing to
                // linked modules.
                if (optionRoot == _viewModel.SelectedOptionRoot)
                {
                    // #17222 Return if sending the same instrument, data might not be updated.
                    return;
                }

                _viewModel.SelectedOptionRoot = optionRoot;
                _viewModel.OptionRootList = _instrumentLookup.InstrumentHandler.GetAllGroupedOptionRoots(optionRoot);

                // The notification is sent only after initialization, so restoring the startup
                // instrument is not broadcast.
                if (IsInitialized)
                {
                    var args = new InstrumentContract(_viewModel.SelectedOptionRoot);
                    _instrumentNotifier.Notify(
                        args, ClientStationEvent.InstrumentContractChanged, Host, this);
                }
            }
            else
            {
                // An unresolved or invalid root clears both the selection and the root list.
                _viewModel.SelectedOptionRoot = null;
                _viewModel.OptionRootList = null;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Insert with no modifier keys opens the instrument selector. Shift+Insert and
            // Ctrl+Insert are passed on to the base handling.
            if ((keyData & Keys.KeyCode) == Keys.Insert &&
                (keyData & Keys.Modifiers) == 0)
            {
                _instrumentSelector.ShowSelector();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion Module Overrides

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code
        /// editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Panel instrumentPanel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractOptionsChain));
            System.Windows.Forms.Label underlyingInstrumentLabel;
            System.Windows.Forms.Panel strikePanel;
            System.Windows.Forms.Label strikeNumberLabel;
            System.Windows.Forms.Panel atmPanel;
            System.Windows.Forms.Button resetATU;
            this._instrumentSelector = new Dalneza.FrontEnd.ClientStation.Controls.InstrumentSelectorSingle();
            this._strikesComboBox = new System.Windows.Forms.ComboBox();
            this._optionChainUnderlyingGridView = new Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain.OptionChainUnderlyingGridView();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.accountPanel = new System.Windows.Forms.Panel();
            this._clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this._optionChainGridView = new Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain.OptionChainExpiryGridView();
            this._optionChainHeading = new Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain.OptionChainHeading();
            this.validationProvider = new ValidationProvider(this.components);
            instrumentPanel = new System.Windows.Forms.Panel();
            underlyingInstrumentLabel = new System.Windows.Forms.Label();
            strikePanel = new System.Windows.Forms.Panel();
            strikeNumberLabel = new System.Windows.Forms.Label();
            atmPanel = new System.Windows.Forms.Panel();
            resetATU = new System.Windows.Forms.Button();
            instrumentPanel.SuspendLayout();
            strikePanel.SuspendLayout();
            atmPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.accountPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // instrumentPanel
            // 
            instrumentPanel.Controls.Add(this._instrumentSelector);
            instrumentPanel.Controls.Add(underlyingInstrumentLabel);
            resources.ApplyResources(instrumentPanel, "instrumentPanel");
            instrumentPanel.Name = "instrumentPanel";
            // 
            // _instrumentSelector
            // 
            this._instrumentSelector.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._instrumentSelector, "_instrumentSelector");
            this._instrumentSelector.Name = "_instrumentSelector";
            this._instrumentSelector.SelectorFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._instrumentSelector.ToolTipProvider = this.ModuleToolTip;
            this._instrumentSelector.InstrumentSelected += new System.ComponentModel.CancelEventHandler(this.InstrumentSelector_InstrumentSelected);
            // 
            // underlyingInstrumentLabel
            // 
            resources.ApplyResources(underlyingInstrumentLabel, "label1");
            underlyingInstrumentLabel.Name = "label1";
            // 
            // strikePanel
            // 
            strikePanel.Controls.Add(this._strikesComboBox);
            strikePanel.Controls.Add(strikeNumberLabel);
            resources.ApplyResources(strikePanel, "strikePanel");
            strikePanel.Name = "strikePanel";
            // 
            // _strikesComboBox
            // 
            this._strikesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._strikesComboBox.FormattingEnabled = true;
            this._strikesComboBox.Items.AddRange(new object[] {
            resources.GetString("_strikesComboBox.Items"),
            resources.GetString("_strikesComboBox.Items1"),
            resources.GetString("_strikesComboBox.Items2"),
            resources.GetString("_strikesComboBox.Items3"),
            resources.GetString("_strikesComboBox.Items4")});
            resources.ApplyResources(this._strikesComboBox, "_strikesComboBox");
            this._strikesComboBox.Name = "_strikesComboBox";
            // 
            // strikeNumberLabel
            // 
            resources.ApplyResources(strikeNumberLabel, "label3");
            strikeNumberLabel.Name = "label3";
            // 
            // atmPanel
            // 
            atmPanel.Controls.Add(resetATU);
            resources.ApplyResources(atmPanel, "atmPanel");
            atmPanel.Name = "atmPanel";
            // 
            // resetATU
            // 
            resources.ApplyResources(resetATU, "_resetATM");
            resetATU.Name = "_resetATM";
            this.ModuleToolTip.SetToolTip(resetATU, resources.GetString("_resetATM.ToolTip"));
            resetATU.UseVisualStyleBackColor = true;
            resetATU.Click += new System.EventHandler(this.ResetATM_Click);
            // 
            // _optionChainUnderlyingGridView
            // 
            this._optionChainUnderlyingGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this._optionChainUnderlyingGridView, "_optionChainUnderlyingGridView");
            this._optionChainUnderlyingGridView.Name = "_optionChainUnderlyingGridView";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(instrumentPanel);
            this.flowLayoutPanel1.Controls.Add(this.accountPanel);
            this.flowLayoutPanel1.Controls.Add(strikePanel);
            this.flowLayoutPanel1.Controls.Add(atmPanel);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // accountPanel
            // 
            resources.ApplyResources(this.accountPanel, "accountPanel");
            this.accountPanel.Controls.Add(this._clientAccountSelector);
            this.accountPanel.Name = "accountPanel";
            // 
            // _clientAccountSelector
            // 
            resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
            this._clientAccountSelector.AllowDrop = true;
            this._clientAccountSelector.EnableAllClientsSelection = true;
            this._clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.Name = "_clientAccountSelector";
            // 
            // _optionChainGridView
            // 
            this._optionChainGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this._optionChainGridView, "_optionChainGridView");
            this._optionChainGridView.Name = "_optionChainGridView";
            // 
            // _optionChainHeading
            // 
            resources.ApplyResources(this._optionChainHeading, "_optionChainHeading");
            this._optionChainHeading.Name = "_optionChainHeading";
            // 
            // validationProvider
            // 
            this.validationProvider.ContainerControl = this;
            // 
            // ContractOptionsChain
            // 
            this.AllowDrop = true;
            this.Controls.Add(this._optionChainGridView);
            this.Controls.Add(this._optionChainHeading);
            this.Controls.Add(this._optionChainUnderlyingGridView);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "ContractOptionsChain";
            resources.ApplyResources(this, "$this");
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ContractOptionsChain_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ContractOptionsChain_DragEnter);
            instrumentPanel.ResumeLayout(false);
            instrumentPanel.PerformLayout();
            strikePanel.ResumeLayout(false);
            strikePanel.PerformLayout();
            atmPanel.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.accountPanel.ResumeLayout(false);
            this.accountPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.validationProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion Windows Form Designer generated code
        
        #endregion Methods

    }

}
