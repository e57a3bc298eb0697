/*
 * Implements a trade blotter module that shows trades for a chosen date window in a grid, filtered
 * by the account selected in its header. ModuleInitialize imports launch parameters and asks the
 * client information service for clients and accounts. When both callbacks have arrived, Subscribe
 * hides columns that do not apply and requests the trade list. Each callback batch then flows
 * through TradeInfo_TradeInfoUpdated into _tradeDictionary and, filtered by account, into the grid
 * view. A change of date range or display time zone unsubscribes and requests again. Settings are
 * held in the nested ModuleProperties; a static instance of it is shared by every blotter in the
 * process as the set of defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

using Strings = Dalneza.FrontEnd.ClientStation.Modules.Strings;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class TradeBlotter : ModulePlugIn
    {
        /// <summary>
        /// Passed as the row-count argument of every trade list request in DoRefreshTradeInfoList,
        /// alongside the from and to dates.
        /// </summary>
        private const int MaxRowCount = 10000;
        /// <summary>
        /// Becomes true only when ReadDefaultModuleSettings finds non-empty stored defaults. Until
        /// then every new instance tries the shell read again. Because it is static, one successful
        /// read serves every instance in the process.
        /// </summary>
        private static bool s_defaultModulePropertiesInitialized = false;

        // Module settings properties - current and defaults, and selected current values
        private static readonly ModuleProperties s_defaultModuleProperties = new ModuleProperties(null);

        private readonly Dalneza.FrontEnd.ClientStation.Controls.Grid.View.PrintHelper _printHelper = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.PrintHelper();
        /// <summary>
        /// Created in ModuleInitialize, so it is null before then. TradeBlotterUpdate adds one
        /// subscription for each newly stored trade, and TradeBlotterClear removes one for each
        /// stored trade, which keeps the subscriptions in step with _tradeDictionary.
        /// </summary>
        private TradeMakerAlerter _tradeMakerAlerter;
        /// <summary>
        /// True while Subscribe hides columns. It stops StatefulControl_PersistenceStateChanged
        /// from copying that programmatic column layout into the persisted GridViewState.
        /// </summary>
        private bool _suppressControlStateChanged = false;


        /// <summary>
        /// Drives UpdateUIParts, which enables the header and grid only while connected. The
        /// Connected branch also reads it so the shell message is hidden only on the transition
        /// from disconnected.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// This flag and the next one record that the first accounts callback and the first clients
        /// callback have arrived. Subscribe, DoRefreshTradeInfoList and InitializeClientInfoData
        /// all return early until both are true, so whichever callback comes second sets up the
        /// columns and sends the first trade request.
        /// </summary>
        private bool _accountDataInitialized = false;
        private bool _clientDataInitialized = false;
        private readonly ITradeInfoSupport _tradeInfoSupport;
        /// <summary>
        /// Written by SetSingleAccountView and SetMultipleAccountView; Subscribe reads it to decide
        /// whether to hide the Account column.
        /// </summary>
        private bool _isMultiAccount = false;

        /// <summary>
        /// Holds every received trade whatever the account selection, keyed by MakeDictionaryKey.
        /// Account filtering happens only when trades are copied into the grid, so RefreshView can
        /// redraw for another account without a new server request.
        /// </summary>
        private readonly Dictionary<string, TradeInfo> _tradeDictionary;
        /// <summary>
        /// Cache of instrument lookups keyed by TradeInfo.Id. A null value means the key has been
        /// seen but not yet resolved.
        /// </summary>
        private readonly Dictionary<int, InstrumentData> _elementInstruments;
        private ClientTypes _clientTypeId;

        /// <summary>
        /// Set when trades arrive while the module is suspended; ModuleResume rebuilds the grid
        /// from the dictionary only when it is set.
        /// </summary>
        private bool _refreshViewOnResume;

        private readonly ModuleProperties _moduleProperties;
        private IClientInformation _clientInformation;
        /// <summary>
        /// Set when the date selector's drop-down opens and consumed by DatesChanged, so focus
        /// moves to the grid once per drop-down selection.
        /// </summary>
        private bool _stealDatePeriodSelectorFocus;

        /// <summary>
        /// Used to listen for, and handle, notifications of "link on day anchor date changed".
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;

       

        /// <summary>
        /// Resolves both services from the shell's service registry and hands them to the main
        /// constructor.
        /// </summary>
        public TradeBlotter()
            : this(ClientStation.Services.GetService<IClientInformation>(), ClientStation.Services.GetService<ITradeInfoSupport>())
        {
        }

        /// <summary>
        /// InitializeComponent must run first because the lines after it use the designer-created
        /// controls. The cast to ModuleProperties throws InvalidCastException unless Properties
        /// holds the nested type that ModuleCreateProperties returns. The account notifier's
        /// callback pushes a linked account id into the header selector.
        /// </summary>
        public TradeBlotter(IClientInformation clientInformation, ITradeInfoSupport tradeInfoSupport)
        {
            InitializeComponent();

            _clientInformation = clientInformation;
            _tradeInfoSupport = tradeInfoSupport;
            _tradeDictionary = new Dictionary<string, TradeInfo>();
            _elementInstruments = new Dictionary<int, InstrumentData>();
            _moduleProperties = (ModuleProperties)Properties;

            _datePeriodSelectorSimple.Initialize();
            _tradeBlotterView.SetupFilterHighlightControl(_filterHighlightControl);
            _tradeBlotterView.EditSettingsRequested += TradeBlotterView_EditSettingsRequested;
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(account => _clientAccountSelector.SetSelectedAccountId(account.AccountId));
        }
        /// <summary>
        /// Inside the disposing branch it detaches the selector handler, cancels every client
        /// information subscription for this module, disposes the service and nulls the field, so
        /// UpdateCaption's null check then skips the IB client part. The trade info unsubscribe and
        /// the alerter disposal run after base.Dispose, whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (_clientAccountSelector != null)
                    _clientAccountSelector.AccountSelected -= ClientAccountSelector_AccountSelected;

                if (_clientInformation != null)
                {
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }
            }

            base.Dispose(disposing);

            if (_tradeInfoSupport != null)
                _tradeInfoSupport.Unsubscribe(TradeInfo_TradeInfoUpdated);
            if (_tradeMakerAlerter != null)
                _tradeMakerAlerter.Dispose();
        }

        /// <summary>
        /// Delegates to ReadDefaultModuleSettings, which ends by copying the shared defaults into
        /// this instance's properties.
        /// </summary>
        public override void BeforeGetModuleDefaultData()
        {
            ReadDefaultModuleSettings();
        }

        /// <summary>
        /// Imports workspace state only when data is present and holds values; otherwise the
        /// properties keep whatever they already contain, such as defaults copied in earlier.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            if (data != null && data.HasValues())
            {
                _moduleProperties.ImportModuleState(data);
            }
        }

        /// <summary>
        /// Writes every persisted field through DoExportModuleState; workspaceClosing is not used
        /// here.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Notification is switched off while parameters are imported and the UI is set up, so
        /// NotifyChange calls from the property setters do not fire during initialization. It is
        /// switched back on as the last step.
        /// </summary>
        protected override void ModuleInitialize()
        {
            _moduleProperties.EnableNotify = false;

            _moduleProperties.ImportParameters(Parameters);

            // Pass off a reference of the instruments to the view for handling its own lookups (as opposed to the module doing it)
            _tradeBlotterView.ProvideInstrumentHandler(((IShell)Shell).Instruments);
            _tradeBlotterView.Initialize();
            // The alerter is built only after the view is initialized; TradeBlotterUpdate and
            // TradeBlotterClear need it to exist before any trade callback arrives.
            _tradeMakerAlerter = new TradeMakerAlerter((IShell)Shell, ServiceProvider);

            // must do this past the call to ImportParameters()
            SetupAccounts();
            // Font, highlight and grid state are applied before the handlers below are attached,
            // so this initial setup does not write back into the properties through
            // CurrentFontChanged or PersistenceStateChanged.
            InitializeUIFromModuleProperties(true);

            // Listen for changes in the grid view
            _tradeBlotterView.CurrentFontChanged += CurrentFontChanged;
            _tradeBlotterView.ContextMenuNeeded += ContextMenuNeeded;
            _tradeBlotterView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            _tradeBlotterView.GridView.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;
            _moduleProperties.EnableNotify = true;
        }
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.Disconnected:

                    // A disconnect only disables the header and grid; stored trades and
                    // subscriptions are left as they are.
                    _isConnected = false;
                    UpdateUIParts();
                    break;

                case ClientStationEvent.Connected:

                    // Only the first Connected after startup or after a Disconnected hides the
                    // shell message and flips the flag.
                    if (!_isConnected)
                    {
                        ShellHideMessage(false);
                        _isConnected = true;
                        // Because on first connect clients events are not arriving, so initializeClientData never happens.
                    }
                    // Clients and accounts are requested again on every connect. Once both init
                    // flags are set, the callbacks return at once, so later connects only refresh
                    // the client information data.
                    _clientInformation.RefreshClients(ClientInformationClientsUpdated);
                    _clientInformation.RefreshAccounts(ClientInformationAccountsUpdated);
                    UpdateUIParts();
                    break;

                case ClientStationEvent.SettingsChanged:

                    // The display-zone setting shifts the request window in
                    // DoRefreshTradeInfoList, so changing it makes the module request the trade
                    // list again. The match is a plain string comparison on the setting name in
                    // e.Data.
                    if (e.Data.ToString() == "DisplayDateTimeInLocalZone")
                        ChangeDaysTimeback();
                    break;

                // Only notifications whose data is the TradeBlotterSettings type continue past the
                // check below.
                case ClientStationEvent.StationSettingsChanged:
                    // Note: Since this is now handled at a higher level via actions, the notification will be more refined
                    if (e.Data as Type != typeof(TradeBlotterSettings))
                        break;

                    // Note: We need to refresh any of the values that would have been set by persisted settings
                    // Note: Default module settings pages don't try to persist the account
                    s_defaultModuleProperties.Account = _moduleProperties.Account;
                    // ImportProperties replaces every persisted field. Copying the account and
                    // group into the defaults first keeps this instance's selection, while
                    // everything else, grid state included, takes the shared defaults that the
                    // next call applies to the UI.
                    s_defaultModuleProperties.AccountGroupId = _moduleProperties.AccountGroupId;

                    _moduleProperties.ImportProperties(s_defaultModuleProperties);
                    InitializeUIFromModuleProperties(true);
                    // The defaults may carry a different date range, so the subscription is
                    // rebuilt for the new window.
                    ChangeDaysTimeback();
                    break;

                //Used in case when hyper link module is displayed in account selector
                case ClientStationEvent.LinkingAnchorDateChanged:

                    // The helper runs the constructor's callback, which sets the linked account id
                    // in the selector. A non-Account payload reaches it as null.
                    if (_accountNotifier != null)
                        _accountNotifier.HandleNotification(e.Data as Account);
                    break;
            }
        }
        /// <summary>
        /// Items are appended in a fixed order: the module launch section (only when the sender is
        /// the grid and rows are selected), copy, select all, the export submenu, then the settings
        /// submenu. The settings entry opens the dialog on the defaults page; the apply entry
        /// stores this instance's settings as the shared defaults.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            bool tradeBlotterView = (sender == _tradeBlotterView);

            ToolStripMenuItem exportSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);
            ToolStripMenuItem settingsSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            ToolStripMenuItem settings = new ToolStripMenuItem_WithClickCleanup(
                ClientStation.Strings.ContextMenuSettingsSubMenu + "...", ClientStation.Resources.GetIcon(20).ToBitmap(), ContextMenuDefaultSettings_OnClick
            );
            ToolStripMenuItem applySettings = new ToolStripMenuItem_WithClickCleanup(
                Strings.TradeBlotterApplySettingsToAll, null, ContextMenuApplySettingsToAll_OnClick
            );
            settingsSubMenu.DropDown.ImageList = menu.ImageList;
            settingsSubMenu.DropDownItems.AddRange(new ToolStripItem[] { settings, applySettings });

            // When in TradeBlotter View (the main grid part), we set the Module section (ie. Switch To... menu)
            if (tradeBlotterView)
            {
                // Each selected row's instrument data is gathered so the modules section can offer
                // launches for exactly those instruments.
                List<TradeBlotterModelItem> selectedItems = _tradeBlotterView.GetSelectedItems();
                if (selectedItems.Count > 0)
                {
                    var list = new List<InstrumentData>();
                    foreach (var item in selectedItems)
                    {
                        list.Add(item.InstrumentData);
                    }

                    ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, list, ContextMenuModule_OnClick, ModuleItem, _tradeMakerAlerter);
                    menu.Items.Add(new ToolStripSeparator());
                }
            }

            exportSubMenu.DropDown.ImageList = menu.ImageList;
            ToolStripMenuItem selectAll = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);
            // Enabled from the count of stored trades, not displayed rows, so it stays enabled
            // even when the account filter hides every row.
            selectAll.Enabled = _tradeDictionary.Count > 0;
            ToolStripMenuItem copyMenuItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            // Copy and "export selected" are both enabled only when at least one grid row is
            // selected.
            copyMenuItem.Enabled = _tradeBlotterView.GetSelectedItems().Count != 0;
            ToolStripMenuItem exportSelectedToCSV = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV, null, ContextMenuExportToCSV_OnClick);
            exportSelectedToCSV.Enabled = copyMenuItem.Enabled;
            ToolStripMenuItem exportAllToCSV = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV, Dalneza.FrontEnd.ClientStation.ClientStation.Resources.GetIcon(84).ToBitmap(), ContextMenuExportAllToCSV_OnClick);
            menu.Items.AddRange(new ToolStripItem[] { 
                copyMenuItem, new ToolStripSeparator(), 
                selectAll, new ToolStripSeparator(), 
            });
            exportSubMenu.DropDownItems.AddRange(new ToolStripItem[] { 
               exportSelectedToCSV, exportAllToCSV
            });
            menu.Items.AddRange(new ToolStripItem[] { exportSubMenu, new ToolStripSeparator() });
            menu.Items.Add(settingsSubMenu);
        }

        /// <summary>
        /// Rebuilds every row from the stored trades so they are re-created under the new locale.
        /// </summary>
        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            RefreshView();
        }

        /// <summary>
        /// Print and print preview both render the grid's HTML export view under the module's
        /// display name.
        /// </summary>
        public override void ModulePrint()
        {
            _printHelper.Print((IShell)Shell, ModuleDisplayName, _tradeBlotterView.GetGridExportViewForHTML());
        }

        public override void ModulePrintPreview()
        {
            _printHelper.PrintPreview((IShell)Shell, ModuleDisplayName, _tradeBlotterView.GetGridExportViewForHTML());
        }
        /// <summary>
        /// After suspension, a full rebuild happens only if trades arrived meanwhile; otherwise
        /// only the header and caption are refreshed, bringing the counts and period back into the
        /// caption.
        /// </summary>
        protected override void ModuleResume()
        {
            if (_refreshViewOnResume)
                RefreshView();
            else
            {
                SetHeaderPanelText();
                UpdateCaption();
            }
        }
        /// <summary>
        /// While suspended, UpdateCaption leaves out the row counts, the data period and the IB
        /// client part, so the caption shortens at once.
        /// </summary>
        protected override void ModuleSuspend()
        {
            _refreshViewOnResume = false;
            SetHeaderPanelText();
            UpdateCaption();
        }
        /// <summary>
        /// Supplies the nested properties type that the constructor's cast relies on.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }

        // ==============================
        // Non-Overridden member functions
        // ==============================
        private void TradeBlotterUpdate(TradeInfoList infos, bool isUpdate)
        {
            // A null batch is ignored. Example: three trades arrive and one key is already stored.
            // That entry is replaced, the two new ones are added (and highlighted if isUpdate),
            // all three go to UpdateView, and only the two new ones get alerter subscriptions.
            if (infos != null)
            {
                TradeInfoList list = new TradeInfoList();
                foreach (TradeInfo info in infos)
                {
                    // create id string
                    var id = MakeDictionaryKey(info);
                    // A known key replaces the stored TradeInfo. Only new keys are
                    // gathered into list, and list is what gets alerter subscriptions further
                    // down.
                    if (_tradeDictionary.ContainsKey(id))
                    {
                        _tradeDictionary[id] = info;
                    }
                    else
                    {
                        _tradeDictionary.Add(id, info);
                        list.Add(info);
                        if (isUpdate)
                            _tradeBlotterView.HighlightItem(new TradeBlotterModelItem(info, InstrumentData.NoInstrument, Account.None, id));
                    }
                }

                // While suspended nothing is drawn; the flag makes ModuleResume redraw everything
                // from the dictionary.
                if (ModuleIsSuspended)
                {
                    _refreshViewOnResume = true;
                }
                else
                {
                    // The whole batch is passed, replaced entries included, so rows for existing
                    // keys are updated as well as new rows added.
                    UpdateView(infos);
                }

                // Update the red/yellow/green instrument state.
                foreach (TradeInfo info in list)
                {
                    // Add the references (for single legs) to _tradeMakerAlerter
                    _tradeMakerAlerter.AddSubscription(GetInstrument(info.Id, info.Instrument));
                }
            }
        }
        /// <summary>
        /// Grid rows are cleared first. Subscriptions are removed for each stored trade before the
        /// dictionary is emptied, because clearing first would leave nothing to enumerate.
        /// GetInstrument returns the cached object, or NoInstrument for combined types, so removals
        /// mirror the earlier additions.
        /// </summary>
        private void TradeBlotterClear()
        {
            _tradeBlotterView.RemoveAllTrades();

            // Update the red/yellow/green instrument state.
            foreach (TradeInfo info in _tradeDictionary.Values)
            {
                // Remove the references (for single legs) from _tradeMakerAlerter
                _tradeMakerAlerter.RemoveSubscription(GetInstrument(info.Id, info.Instrument));
            }

            _tradeDictionary.Clear();

            // Refresh the header (in the case where the account id was just set by the server so we can go all the way back to
            // the top level since the padlock will be locked and you can't change it)
            SetHeaderPanelText();
            UpdateCaption();
        }
        /// <summary>
        /// Clearing runs before the update, so a batch that arrives with ClearCachedData rebuilds
        /// the dictionary and grid from nothing. A null or empty batch still clears when asked to
        /// but adds nothing.
        /// </summary>
        private void TradeInfo_TradeInfoUpdated(object sender, TradeInfoUpdatedEventArgs e)
        {
            if (e.ClearCachedData)
                TradeBlotterClear();

            if (e.Data != null && e.Data.Count > 0)
                TradeBlotterUpdate(e.Data, e.IsUpdate);
        }

        // ==============================
        //   Initialization
        // ==============================
        private void InitializeUIFromModuleProperties(bool initializeGridState)
        {
            // Need to do the group selection first if it is on because setting the account will override AccountGroupId
            if (_moduleProperties.AccountGroupId != ClientAccountSelector.AllAccountsId)
                _clientAccountSelector.SetSelectedAccountGroup(_moduleProperties.AccountGroupId);
            else
                _clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account);

            // The selector is set first. After that the font, highlight duration and fade are
            // pushed into the grid view. Callers pass false from the settings dialog so the grid's
            // current column layout is kept.
            _tradeBlotterView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
            _tradeBlotterView.HighlightDuration = _moduleProperties.HighlightDuration;
            _tradeBlotterView.HighlightFade = _moduleProperties.HighlightFade;
            // Header visibility is applied only after the selector has been initialized; until
            // then the panel keeps its current visibility.
            if (_clientAccountSelector.IsInitialized)
                _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;

            if (initializeGridState)
            {
                // Applies the persisted grid state; this happens at module start and when
                // station-wide settings change.
                _tradeBlotterView.SetGridState(_moduleProperties.GridViewState);
            }

            // The date selector is set last, from the stored range and custom dates.
            _datePeriodSelectorSimple.SetSelectedDateRange(_moduleProperties.SelectedDatesRange, _moduleProperties.FromCustomDate, _moduleProperties.ToCustomDate);
        }

        /// <summary>
        /// On an instance's first call, and until some call succeeds, it looks for a stored
        /// default-settings page. It builds a persistable from that page and imports it into the
        /// shared defaults only when it holds values.
        /// </summary>
        private void ReadDefaultModuleSettings()
        {
            if (!s_defaultModulePropertiesInitialized)
            {
                ModuleSettingsPersistable persistedDataSetter = null;

                // Try to get from local default settings
                if (!string.IsNullOrEmpty(ShellGetDefaultSettingsPageId(typeof(TradeBlotterSettings), /*hasMultipleInstances*/ true)))
                {
                    var settings = ShellGetDefaultSettings(typeof(TradeBlotterSettings), /*hasMultipleInstances*/ true);
                    if (settings != null)
                    {
                        persistedDataSetter = new ModuleSettingsPersistable();
                        persistedDataSetter.SetModuleSettings(settings);
                    }
                }

                // If we successfully read some local settings, then use them
                if (persistedDataSetter != null && persistedDataSetter.HasValues())
                {
                    // The flag is set only on this success path, so a missing or empty page is
                    // looked for again next time.
                    s_defaultModulePropertiesInitialized = true;
                    s_defaultModuleProperties.ImportModuleState(persistedDataSetter);
                }
            }

            // Runs on every call, whatever the read outcome. When nothing was read, the shared
            // object still holds earlier values, such as those set by "apply settings to all".
            _moduleProperties.ImportProperties(s_defaultModuleProperties);
        }

        //-----------//
        // Accounts  //
        //-----------//
        private void InitializeClientData()
        {
            // Runs its body once. The client type is captured only when ClientInfo exists;
            // otherwise it keeps its default.
            if (_clientDataInitialized)
                return;
            if (_clientInformation != null && _clientInformation.ClientInfo != null)
                _clientTypeId = _clientInformation.ClientInfo.ClientType;
            _clientDataInitialized = true;
            Subscribe();
            InitializeClientInfoData();
        }
        /// <summary>
        /// Runs once, like InitializeClientData. Subscribe and InitializeClientInfoData both return
        /// early unless the clients flag is also set.
        /// </summary>
        private void InitializeAccountData()
        {
            if (_accountDataInitialized)
                return;
            _accountDataInitialized = true;
            Subscribe();
            InitializeClientInfoData();
        }
        /// <summary>
        /// The multi-account view is chosen for IB or ISB clients or when there is more than one
        /// account. Example: a non-IB, non-ISB client with one account gets the single-account
        /// view.
        /// </summary>
        private void InitializeClientInfoData()
        {
            if (!_accountDataInitialized || !_clientDataInitialized)
                return;

            if (_clientInformation.ClientInfo.ClientType == ClientTypes.IB || _clientInformation.ClientInfo.ClientType == ClientTypes.ISB || (_clientInformation.Accounts.Count > 1))
            {
                SetMultipleAccountView();
                return;
            }
            SetSingleAccountView();
        }

        /// <summary>
        /// The header panel and grid are enabled together and only while connected.
        /// </summary>
        private void UpdateUIParts()
        {
            _pnlHeader.Enabled = _tradeBlotterView.Enabled = _isConnected;
        }

        /// <summary>
        /// Ignores calls after disposal. Otherwise it clears the grid and re-adds every stored
        /// trade that passes the current account filter.
        /// </summary>
        private void RefreshView()
        {
            if (IsDisposed)
            {
                ClientStation.Log.Debug("TradeBlotter.RefreshView() - disposed, ignoring request");
                return;
            }

            // We need to do this before the call to UpdateView, or else we'll update the count wrong
            if (_clientAccountSelector.IsInitialized)
                _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            _tradeBlotterView.RemoveAllTrades();
            UpdateView(_tradeDictionary.Values);
        }

        /// <summary>
        /// Ignores calls after disposal. Trades are filtered by account, converted to grid items
        /// and merged in, and then the header and caption are refreshed so they show the new
        /// counts.
        /// </summary>
        private void UpdateView(IEnumerable<TradeInfo> trades)
        {
            if (IsDisposed)
            {
                ClientStation.Log.Debug("TradeBlotter.UpdateView() - disposed, ignoring request");
                return;
            }

            var accountFilteredTrades = FilterTradesForCurrentAccount(trades);
            _tradeBlotterView.AddOrUpdateTrades(ConvertServerData(accountFilteredTrades));

            SetHeaderPanelText();
            UpdateCaption();
        }

        /// <summary>
        /// The filter is a deferred query. It is evaluated when ConvertServerData calls ToList,
        /// against the selection as it is at that moment.
        /// </summary>
        private IEnumerable<TradeInfo> FilterTradesForCurrentAccount(IEnumerable<TradeInfo> trades)
        {
            return trades.Where(ti => _clientAccountSelector.AccountIncludedInSelection(ti.AccountId));
        }

        /// <summary>
        /// Needs both init flags. It hides the columns that do not apply and then sends the first
        /// trade list request.
        /// </summary>
        private void Subscribe()
        {
            if (!_accountDataInitialized || !_clientDataInitialized)
                return;
            // Suppression covers both the column hiding and the request, and is cleared only at
            // the end.
            _suppressControlStateChanged = true;
            if (!_isMultiAccount)
                _tradeBlotterView.HideColumn(TradeBlotterGridColumn.Account);

            // Client id and client name columns are shown only for IB clients.
            if (_clientTypeId != ClientTypes.IB)
            {
                _tradeBlotterView.HideColumn(TradeBlotterGridColumn.ClientId);
                _tradeBlotterView.HideColumn(TradeBlotterGridColumn.ClientName);
            }

            //Remove columns if all instrument in the same market
            string instMarket = Convert.ToString((int)base.ServerConnection.ClientLegalInstruments & ~(int)InstrumentTypes.SpotFXTrade, 2);
            // The legal instrument mask, with the SpotFXTrade bit cleared, is written in binary.
            // Equal first and last positions of '1' mean at most one bit is set: "100" gives 0 and
            // 0, so the Market column is hidden, while "1010" gives 0 and 2, so it stays. A zero
            // mask gives "0", both positions are -1, and the column is hidden too.
            if (instMarket.IndexOf("1") == instMarket.LastIndexOf("1"))
            {
                _tradeBlotterView.HideColumn(TradeBlotterGridColumn.Market);
            }

            DoRefreshTradeInfoList();
            _suppressControlStateChanged = false;
        }

        /// <summary>
        /// Builds the request window from the stored range and custom dates and needs both init
        /// flags. When times are shown in the local zone, the local offset is subtracted. Example:
        /// at +2h, a local midnight start goes out as 22:00 on the previous day, and UpdateCaption
        /// adds the offset back for display.
        /// </summary>
        private void DoRefreshTradeInfoList()
        {
            if (!_accountDataInitialized || !_clientDataInitialized)
                return;

            DateTime fromDate = DatePeriodSelectorSimple.GetFromDateTimeByDatesRange(_moduleProperties.SelectedDatesRange, _moduleProperties.FromCustomDate);
            DateTime toDate = DatePeriodSelectorSimple.GetToDateTimeByDatesRange(_moduleProperties.SelectedDatesRange, _moduleProperties.ToCustomDate);

            if (((IShell)Shell).Settings.DisplayDateTimeInLocalZone)
            {
                var localOffset = TimeZoneHelper.GetTimeZoneOffset(TimeZoneInfo.Local, DateTime.Now);
                fromDate = fromDate.Add(-localOffset);
                toDate = toDate.Add(-localOffset);
            }

            // TradeInfo_TradeInfoUpdated is both the callback and the subscription identity;
            // ChangeDaysTimeback unsubscribes this same delegate before calling here again.
            _tradeInfoSupport.RefreshTradeInfoList(TradeInfoTypes.Trades, fromDate, toDate, MaxRowCount, TradeInfo_TradeInfoUpdated);
        }

        /// <summary>
        /// Combined instrument types are never cached and always yield NoInstrument. Other keys get
        /// a null placeholder first and are then resolved through the shell's instrument list. A
        /// null result stays null in the cache, so the lookup is tried again on the next call.
        /// </summary>
        private InstrumentData GetInstrument(int key, Instrument instrument)
        {
            if (Instrument.IsCombinedInstrumentTypes(instrument.Type))
                return InstrumentData.NoInstrument;

            // check the cache
            if (!_elementInstruments.ContainsKey(key))
                _elementInstruments.Add(key, null);

            var id = _elementInstruments[key];
            if (id == null)
            {
                id = ((IShell)Shell).Instruments.GetInstrument(instrument);
                _elementInstruments[key] = id;
            }
            return id;
        }

        /// <summary>
        /// Each item carries the same key as the dictionary, plus the resolved instrument and
        /// account, so AddOrUpdateTrades can match rows to stored trades.
        /// </summary>
        private List<TradeBlotterModelItem> ConvertServerData(IEnumerable<TradeInfo> trades)
        {
            return trades.Select(trade => new TradeBlotterModelItem(trade, GetInstrument(trade.Id, trade.Instrument), GetAccount(trade.AccountId), MakeDictionaryKey(trade))).ToList();
        }

        /// <summary>
        /// Starts the clients and accounts requests whose callbacks drive the rest of
        /// initialization. It turns on group selection options and attaches the selection handler.
        /// RefreshView then redraws from whatever trades are stored.
        /// </summary>
        protected internal void SetupAccounts()
        {
            _clientInformation.RefreshClients(ClientInformationClientsUpdated);
            _clientInformation.RefreshAccounts(ClientInformationAccountsUpdated);

            _clientAccountSelector.EnableGroupSelection = true;
            _clientAccountSelector.EnableTrialGroupSelection = true;
            _clientAccountSelector.EnableIndividuallyMarginedGroupSelection = true;
            _clientAccountSelector.AccountSelected += ClientAccountSelector_AccountSelected;

            RefreshView();
        }

        // We have to set this every time we refresh the view and every time we change the account on the account header
        private void SetHeaderPanelText()
        {
            // An empty account shows the all-accounts label. When the grid has an active filter
            // matcher, the filter control's text is appended after a dash.
            var sb = new StringBuilder(string.Format(Strings.AccountSummary, string.IsNullOrEmpty(_moduleProperties.Account) ? ClientStation.Strings.AllAccountsSelection : _moduleProperties.Account));
            if (_tradeBlotterView.ViewModel.FilterMatcher != null)
            {
                sb.Append(" - ");
                sb.Append(String.Format(ClientStation.Strings.FilteredBy1, _filterHighlightControl.Text));
            }

            _pnlHeader.Text = sb.ToString();
        }

        /// <summary>
        /// Starts from the display name. Example: with 120 total rows and 30 shown after filtering,
        /// the two-count format gets 30 and 120; with equal counts the single-count format is used.
        /// Account, period and IB client parts are appended after that.
        /// </summary>
        private void UpdateCaption()
        {
            var sb = new StringBuilder(ModuleDisplayName);
            if (!ModuleIsSuspended)
            {
                // Row total and filtering information
                var totalCount = _tradeBlotterView.DisplayRowTotal;
                var filterCount = _tradeBlotterView.DisplayRowCount;
                if (totalCount == filterCount)
                    sb.AppendFormat(Strings.CountFilterCaption1, totalCount);
                else
                    sb.AppendFormat(Strings.CountFilterCaption2, filterCount, totalCount);
            }

            // The selected account is added only when the selector reports multiple accounts.
            if (_clientAccountSelector.IsMultipleAccounts)
                sb.AppendFormat(Strings.AccountFilterCaption1, StringHelper.GetString(_clientAccountSelector.SelectedAccount));

            // Data period.
            DateTime fromPeriod;
            // The period part needs the module to be unsuspended and the trade info support to
            // return values for this callback's subscription.
            DateTime toPeriod;
            bool periodIsCustom;
            if (!ModuleIsSuspended && _tradeInfoSupport.GetTradeInfoRelatedValues(TradeInfo_TradeInfoUpdated, out fromPeriod, out toPeriod, out periodIsCustom))
            {
                sb.Append(" - " + Strings.DataPeriodFromPart + " ");

                var from = fromPeriod;
                var to = toPeriod;

                // Adding the local offset here reverses the subtraction made in
                // DoRefreshTradeInfoList, so the caption shows the dates as the user picked them.
                if (((IShell)Shell).Settings.DisplayDateTimeInLocalZone)
                {
                    var localOffset = TimeZoneHelper.GetTimeZoneOffset(TimeZoneInfo.Local, DateTime.Now);
                    from = from.Add(localOffset);
                    to = to.Add(localOffset);
                }

                // A to-date whose year is below DateTime.MaxValue's year (9999) counts as an
                // explicit end; otherwise the period is open-ended and only "from" is shown.
                var customPeriod = toPeriod.Date.Year < DateTime.MaxValue.Date.Year;
                // Times are shown only when a bound is not at midnight in display time. The
                // formatted values below use the display-time from and to values.
                var showCustomTimes = from.Date != from || (customPeriod && to.Date != to);

                // Times are shown when the displayed from value is not at midnight, or when an
                // explicit end is not at midnight. Example: from 00:00 with an open end shows only
                // the date; from 09:30 shows the date and time without seconds.
                sb.Append(showCustomTimes ? Formatting.FormatDateTimeWithoutSeconds(from) : Formatting.FormatDate(from));
                if (customPeriod)
                    sb.Append(" " + Strings.DataPeriodToPart + " " + Formatting.FormatDateTimeWithoutSeconds(to));
            }

            // IB client part
            if (_clientInformation != null && _clientInformation.ClientInfo != null)
            {
                // For IB clients, when the module is not suspended and a specific client is
                // selected, the client id and name are appended.
                if (_clientInformation.ClientInfo.ClientType == ClientTypes.IB && !ModuleIsSuspended)
                {
                    int clientId = _clientAccountSelector.SelectedClientId;
                    if (clientId != ClientAccountSelector.AllClientsId)
                        sb.AppendFormat(Strings.ClientFilterCaption2, clientId, _clientInformation.GetClient(clientId).Name);
                }
            }

            ShellSetCaption(sb.ToString());
        }

        /// <summary>
        /// Initializes the selector from the stored account and client id with no group, and
        /// records the single-account mode.
        /// </summary>
        protected virtual void SetSingleAccountView()
        {
            _clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.Unknown, _moduleProperties.Account, _moduleProperties.ClientId, ClientAccountSelector.NoGroup);
            _isMultiAccount = false;
        }

        /// <summary>
        /// Makes the same selector initialization as the single-account view; only the recorded
        /// mode differs, which makes Subscribe keep the Account column.
        /// </summary>
        protected virtual void SetMultipleAccountView()
        {
            _clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.Unknown, _moduleProperties.Account, _moduleProperties.ClientId, ClientAccountSelector.NoGroup);
            _isMultiAccount = true;
        }

        /// <summary>
        /// Joins type, event type, id and transaction id with dashes. Example: id 42 and
        /// transaction id 7 give a key ending in "-42-7", so two events for the same trade id stay
        /// separate entries.
        /// </summary>
        private string MakeDictionaryKey(TradeInfo ti)
        {
            return String.Format("{0}-{1}-{2}-{3}", ti.Type, ti.EventType, ti.Id, ti.TransactionId);
        }

        /// <summary>
        /// Resolves the account through the client information service, which Dispose nulls.
        /// </summary>
        private Account GetAccount(string accountId)
        {
            return _clientInformation.GetAccount(accountId);
        }

        /// <summary>
        /// Builds a three-tab dialog for visible columns, grouping and module defaults. The tab to
        /// open comes from the request, and saves are routed to SettingsSaveChanges, which tells
        /// tabs apart by caption.
        /// </summary>
        private DialogResult ShowTradeBlotterOptionsDialog(EditSettingsEventArgs ea)
        {
            var dialogSetup = new ModuleOptionsFormSetup<IModuleSettingControl<Control>>
            {
                FormHeaderText = Strings.TradeBlotterSettingsFormHeader,
                TheTabToMakeActive = ea.SettingsStartPage,
                Owner = this,
                SaveChangesCallback = SettingsSaveChanges
            };

            var visibleColumns = new ColumnSettingsControl(ea.ColumnSettings)
            {
                Data = _tradeBlotterView,
                TabCaption = ClientStation.Strings.SettingsTabVisibleColumns
            };
            var columnGroups = new ColumnGroupSettingsControl
            {
                Data = _tradeBlotterView,
                TabCaption = ClientStation.Strings.SettingsTabGrouping
            };
            var defaultSettings = new TradeBlotterSettings
            {
                Data = _moduleProperties,
                TabCaption = ClientStation.Strings.SettingsTabDefaultModuleSettings
            };
            return ModuleOptionsForm.ShowOptionsDailog(dialogSetup, visibleColumns, columnGroups, defaultSettings);
        }

        // ========================================
        // Event handlers for controls
        // ========================================
        private void DatePeriodSelectorSimple_DatesChanged(object sender, EventArgs e)
        {
            // The selector's values are copied into the properties before ChangeDaysTimeback,
            // which reads them to build the new request window.
            _moduleProperties.FromCustomDate = _datePeriodSelectorSimple.CustomFromDate;
            _moduleProperties.ToCustomDate = _datePeriodSelectorSimple.CustomToDate;
            _moduleProperties.SelectedDatesRange = _datePeriodSelectorSimple.SelectedDatesRange;
            ChangeDaysTimeback();
            // Focus moves to the grid only when the change came from the drop-down, and the flag
            // is cleared so it happens once.
            if (_stealDatePeriodSelectorFocus)
            {
                _tradeBlotterView.Focus();
                _stealDatePeriodSelectorFocus = false;
            }
        }

        /// <summary>
        /// Opening the drop-down arms the focus move that DatesChanged carries out.
        /// </summary>
        private void DatePeriodSelectorSimple_DropDown(object sender, EventArgs e)
        {
            _stealDatePeriodSelectorFocus = true;
        }

        /// <summary>
        /// Stores the dialog result on the event args for the grid view that raised the request.
        /// </summary>
        private void TradeBlotterView_EditSettingsRequested(object sender, EditSettingsEventArgs e)
        {
            e.EditorDialogResult = ShowTradeBlotterOptionsDialog(e);
        }

        /// <summary>
        /// Only the defaults tab needs work here: it reapplies the properties to the UI without
        /// touching the grid layout, then requests trades again for a possibly new date range.
        /// </summary>
        private void SettingsSaveChanges(IModuleSettingControl<Control> control)
        {
            if (control.TabCaption == ClientStation.Strings.SettingsTabVisibleColumns)
            {
            }
            else if (control.TabCaption == ClientStation.Strings.SettingsTabGrouping)
            {
                // Do nothing, handled by underlying grid
            }
            else if (control.TabCaption == ClientStation.Strings.SettingsTabDefaultModuleSettings)
            {
                InitializeUIFromModuleProperties(false);
                ChangeDaysTimeback();
            }
        }

        /// <summary>
        /// Builds the module's menu items and then lets the base add its post-build items.
        /// </summary>
        private void ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }
        /// <summary>
        /// A null font is ignored; otherwise the grid's font is saved into the properties.
        /// </summary>
        private void CurrentFontChanged(object sender, EventArgs e)
        {
            if (_tradeBlotterView.CurrentFont != null)
            {
                // save the new settings
                _moduleProperties.FontConfiguration = FontConfiguration.FromFont(_tradeBlotterView.CurrentFont, true);
            }
        }

        /// <summary>
        /// The sender is checked because the handler is shared by the module menu items.
        /// Instruments, grouping parameters, account and client id are collected from the selected
        /// rows, with the module's own account and client id passed as the fallbacks, and then the
        /// module is launched next to this one.
        /// </summary>
        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            // Get some values before we queue the operation
            var menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                var selectedItemsList = _tradeBlotterView.GetSelectedItems();
                var instrumentDataList = selectedItemsList.ConvertAll(o => o.InstrumentData);
                string account = Util.GetCommonValueOrDefault(selectedItemsList, o => o.Account, _moduleProperties.Account);
                int clientId = Util.GetCommonValueOrDefault(selectedItemsList, o => o.ClientId, _moduleProperties.ClientId);
                var grouped = selectedItemsList.ConvertAll(o => o.ContractParameters);

                // Queue up the operation to be performed.
                UIHelper.LaunchModule(menuItem, instrumentDataList, grouped, null, account, 0, ModuleStatistics, ModuleLaunchHelper.LocationOf(this), AmountInputFormat.AmountInBaseCurrency, double.NaN, clientId);
            }
        }

        /// <summary>
        /// Copies the grid's selected rows to the clipboard.
        /// </summary>
        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            _tradeBlotterView.CopySelectedItemsToClipboard();
        }

        /// <summary>
        /// Selects every row in the grid.
        /// </summary>
        private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e)
        {
            _tradeBlotterView.SelectAll();
        }
        /// <summary>
        /// Exports only the selected rows through the CSV export dialog.
        /// </summary>
        private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e)
        {
            ExportUtils.ShowCSVExportDialog(ModuleDisplayName,
                                            _tradeBlotterView.GetGridExportViewForCSV(),
                                            _tradeBlotterView.ViewModel.SelectedRowItems);
        }

        /// <summary>
        /// Exports the grid's display list. The header export button is wired to this handler too.
        /// </summary>
        private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e)
        {
            ExportUtils.ShowCSVExportDialog(ModuleDisplayName,
                                            _tradeBlotterView.GetGridExportViewForCSV(),
                                            _tradeBlotterView.ViewModel.DisplayList);
        }

        /// <summary>
        /// Opens the settings dialog on the module defaults page; the header settings button uses
        /// this handler too.
        /// </summary>
        private void ContextMenuDefaultSettings_OnClick(object sender, EventArgs e)
        {
            _tradeBlotterView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabDefaultModuleSettings);
        }

        /// <summary>
        /// Accounts callback; runs the one-time account initialization.
        /// </summary>
        private void ClientInformationAccountsUpdated(object sender, EventArgs e)
        {
            InitializeAccountData();
        }
        /// <summary>
        /// Clients callback; runs the one-time client initialization.
        /// </summary>
        private void ClientInformationClientsUpdated(object sender, EventArgs e)
        {
            InitializeClientData();
        }

        /// <summary>
        /// Copies the grid's state into the persisted properties unless Subscribe is hiding columns
        /// at that moment.
        /// </summary>
        private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
        {
            if (_suppressControlStateChanged)
                return;
            _moduleProperties.GridViewState = _tradeBlotterView.GetGridState();
        }

        /// <summary>
        /// The properties are updated and linked modules notified when the selection differs in
        /// client id, account id or group id, or when all accounts is selected while an account or
        /// group is still stored. Example: choosing all accounts while Account is "X" stores the
        /// selector's account id with AllAccountsId as the group. The view is refreshed in every
        /// case.
        /// </summary>
        private void ClientAccountSelector_AccountSelected(object sender, EventArgs e)
        {
            ShellHideMessage(false);

            if (_moduleProperties.ClientId != _clientAccountSelector.SelectedClientId ||
                _moduleProperties.Account != _clientAccountSelector.SelectedAccountId ||
                (_clientAccountSelector.SelectedAccount.IsGroup && _moduleProperties.AccountGroupId != _clientAccountSelector.SelectedAccount.AccountGroup.GroupId) ||
                (_clientAccountSelector.AllAccountsSelected && (!string.IsNullOrEmpty(_moduleProperties.Account) || _moduleProperties.AccountGroupId != ClientAccountSelector.AllAccountsId)))
            {
                _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
                _moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
                _moduleProperties.AccountGroupId = _clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : ClientAccountSelector.AllAccountsId;
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.LinkingAnchorChanged));
            }

            // Refresh the list
            RefreshView();
            SetHeaderPanelText();
            UpdateCaption();
        }

        /// <summary>
        /// With no trade info support it does nothing. Otherwise it unsubscribes the current
        /// callback so no more batches arrive for the old window, refreshes the header and caption,
        /// sends a new request and notifies linked modules.
        /// </summary>
        private void ChangeDaysTimeback()
        {
            if (_tradeInfoSupport != null)
            {
                // Clear the server data in the bottomtab.
                _tradeInfoSupport.Unsubscribe(TradeInfo_TradeInfoUpdated);
                // Refresh the header panel
                SetHeaderPanelText();
                UpdateCaption();
                // Initiate a new subscription, this request the trade info list.
                DoRefreshTradeInfoList();
                // Notify the linked modules
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.LinkingAnchorChanged));
            }
        }

        /// <summary>
        /// Copies this instance into the shared defaults and blanks the account so it is never
        /// applied to other instances. The result is then saved as the shell's default settings
        /// page.
        /// </summary>
        private void ContextMenuApplySettingsToAll_OnClick(object sender, EventArgs e)
        {
            var settingsPersistable = new ModuleSettingsPersistable();
            s_defaultModuleProperties.ImportProperties(_moduleProperties);
            s_defaultModuleProperties.Account = "";
            s_defaultModuleProperties.ExportModuleState(settingsPersistable);
            ShellSetDefaultSettings(typeof(TradeBlotterSettings), settingsPersistable.GetModuleSettings(), /*hasMultipleInstances*/ true);
        }

        /// <summary>
        /// Keeps the caption's row counts in step with grid changes such as filtering.
        /// </summary>
        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            UpdateCaption();
        }

        // ==============================
        // Module controls (what you see as the "View")
        // ==============================

        #region Module controls (what you see as the "View")

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlList;
        /// <summary>
        /// The header selector for client, account and group; its selection drives account
        /// filtering and the caption text.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector _clientAccountSelector;
        private Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl _filterHighlightControl;
        /// <summary>
        /// The trades grid; it does its own instrument lookups through the handler passed in
        /// ModuleInitialize.
        /// </summary>
        private Dalneza.FrontEnd.ClientStation.Modules.Components.TradeBlotterGridView _tradeBlotterView;
        private System.Windows.Forms.FlowLayoutPanel _pnlHeader;
        private Dalneza.FrontEnd.ClientStation.Controls.DatePeriodSelectorSimple _datePeriodSelectorSimple;
        private System.Windows.Forms.FlowLayoutPanel _pnlDateRangeSelector;
        private System.Windows.Forms.Button _btnExportAllToExcel;
        private System.Windows.Forms.Button _btnSettings;

        /// <summary>
        /// Designer layout: it creates the controls, applies localized resources and wires the date
        /// selector events and the export and settings buttons to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeBlotter));
            this._filterHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
            this._clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this.pnlList = new System.Windows.Forms.Panel();
            this._tradeBlotterView = new Dalneza.FrontEnd.ClientStation.Modules.Components.TradeBlotterGridView();
            this._pnlHeader = new System.Windows.Forms.FlowLayoutPanel();
            this._pnlDateRangeSelector = new System.Windows.Forms.FlowLayoutPanel();
            this._datePeriodSelectorSimple = new Dalneza.FrontEnd.ClientStation.Controls.DatePeriodSelectorSimple();
            this._btnExportAllToExcel = new System.Windows.Forms.Button();
            this._btnSettings = new System.Windows.Forms.Button();
            this.pnlList.SuspendLayout();
            this._pnlHeader.SuspendLayout();
            this._pnlDateRangeSelector.SuspendLayout();
            this.SuspendLayout();
            // 
            // _filterHighlightControl
            // 
            this._filterHighlightControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this._filterHighlightControl, "_filterHighlightControl");
            this._filterHighlightControl.Name = "_filterHighlightControl";
            this._filterHighlightControl.ToolTipProvider = this.ModuleToolTip;
            // 
            // _clientAccountSelector
            // 
            resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
            this._clientAccountSelector.AllowDrop = true;
            this._clientAccountSelector.EnableAllAccountsSelection = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForTopIB = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubClients = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubIBs = true;
            this._clientAccountSelector.EnableAllClientsSelection = true;
            this._clientAccountSelector.EnableGroupSelection = true;
            this._clientAccountSelector.EnableIBGroupSelection = true;
            this._clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.Name = "_clientAccountSelector";
            // 
            // pnlList
            // 
            this.pnlList.Controls.Add(this._tradeBlotterView);
            resources.ApplyResources(this.pnlList, "pnlList");
            this.pnlList.Name = "pnlList";
            // 
            // _tradeBlotterView
            // 
            this._tradeBlotterView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this._tradeBlotterView, "_tradeBlotterView");
            this._tradeBlotterView.HighlightDuration = Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.ItemHighlightDuration.Medium;
            this._tradeBlotterView.HighlightFade = true;
            this._tradeBlotterView.Name = "_tradeBlotterView";
            // 
            // _pnlHeader
            // 
            this._pnlHeader.Controls.Add(this._clientAccountSelector);
            this._pnlHeader.Controls.Add(this._pnlDateRangeSelector);
            this._pnlHeader.Controls.Add(this._btnExportAllToExcel);
            this._pnlHeader.Controls.Add(this._btnSettings);
            this._pnlHeader.Controls.Add(this._filterHighlightControl);
            resources.ApplyResources(this._pnlHeader, "_pnlHeader");
            this._pnlHeader.Name = "_pnlHeader";
            // 
            // _pnlDateRangeSelector
            // 
            this._pnlDateRangeSelector.Controls.Add(this._datePeriodSelectorSimple);
            resources.ApplyResources(this._pnlDateRangeSelector, "_pnlDateRangeSelector");
            this._pnlDateRangeSelector.Name = "_pnlDateRangeSelector";
            // 
            // _datePeriodSelectorSimple
            // 
            this._datePeriodSelectorSimple.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._datePeriodSelectorSimple, "_datePeriodSelectorSimple");
            this._datePeriodSelectorSimple.Name = "_datePeriodSelectorSimple";
            this._datePeriodSelectorSimple.DatesChanged += new System.EventHandler(this.DatePeriodSelectorSimple_DatesChanged);
            this._datePeriodSelectorSimple.DropDown += new System.EventHandler(this.DatePeriodSelectorSimple_DropDown);
            // 
            // _btnExportAllToExcel
            // 
            resources.ApplyResources(this._btnExportAllToExcel, "_btnExportAllToExcel");
            this._btnExportAllToExcel.Name = "_btnExportAllToExcel";
            this._btnExportAllToExcel.UseVisualStyleBackColor = true;
            this._btnExportAllToExcel.Click += new System.EventHandler(this.ContextMenuExportAllToCSV_OnClick);
            // 
            // _btnSettings
            // 
            resources.ApplyResources(this._btnSettings, "_btnSettings");
            this._btnSettings.Name = "_btnSettings";
            this._btnSettings.UseVisualStyleBackColor = true;
            this._btnSettings.Click += new System.EventHandler(this.ContextMenuDefaultSettings_OnClick);
            // 
            // TradeBlotter
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlList);
            this.Controls.Add(this._pnlHeader);
            this.Name = "TradeBlotter";
            this.pnlList.ResumeLayout(false);
            this._pnlHeader.ResumeLayout(false);
            this._pnlHeader.PerformLayout();
            this._pnlDateRangeSelector.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the per-instance settings. They are written and read through named keys, and
        /// missing keys fall back to the defaults in DoImportModuleState.
        /// </summary>
        public class ModuleProperties : ModulePropertiesBase
        {
            private const string ClientIdPersistKey = "ClientId";
            private const string AccountPersistKey = "CurrentAccount";
            private const string AccountGroupIdPersistKey = "CurrentAccountGroupId";
            /// <summary>
            /// Days-back key, written beside the range and read only as the fallback when the range
            /// key is missing.
            /// </summary>
            private const string DayBeforeValuePersistKey = "DaysBeforeValue";
            private const string HeaderPanelVisiblePersistKey = "HeaderPanelVisible";
            private const string HighlightDurationPersistKey = "HighlightDuration";
            private const string HighlightFadePersistKey = "HighlightFade";
            private const string FromCustomDatePersistKey = "FromDate";
            private const string ToCustomDatePersistKey = "ToDate";
            private const string SelectedDatesRangePersistKey = "SelectedDatesRange";
            /// <summary>
            /// Highlight duration used when none is stored and on reset.
            /// </summary>
            private const Controls.Grid.View.Formatter.ItemHighlightDuration DefaultHighlightDuration = Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter.ItemHighlightDuration.Medium;
            //------------------------------- PERSISTED VALUES (and Defaults)////////////////////////////
            private int _clientId;
            /// <summary>
            /// An empty account means all accounts in the header text.
            /// </summary>
            private string _account;
            private int _accountGroupId;
            private FontConfiguration _fontConfiguration;

            private GridViewState _gridViewState;
            private bool _headerPanelVisible;
            private bool _highlightFade;
            private Controls.Grid.View.Formatter.ItemHighlightDuration _highlightDuration;
            private DateTime _fromCustomDate;
            private DateTime _toCustomDate;
            private DatePeriodSelectorSimple.DateRanges _selectedDatesRange;

            /// <summary>
            /// The shared default instance passes a null module here.
            /// </summary>
            public ModuleProperties(ModulePlugIn module) : base(module)
            {
            }

            /// <summary>
            /// This setter and the ones below store the value and call NotifyChange only when it
            /// differs, so assigning an equal value raises nothing.
            /// </summary>
            public int ClientId
            {
                get
                {
                    return _clientId;
                }
                set
                {
                    if (_clientId != value)
                    {
                        _clientId = value;
                        NotifyChange();
                    }
                }
            }

            public string Account
            {
                get
                {
                    return _account;
                }
                set
                {
                    if (_account != value)
                    {
                        _account = value;
                        NotifyChange();
                    }
                }
            }

            public int AccountGroupId
            {
                get
                {
                    return _accountGroupId;
                }
                set
                {
                    if (_accountGroupId != value)
                    {
                        _accountGroupId = value;
                        NotifyChange();
                    }
                }
            }

            public DateTime FromCustomDate
            {
                get
                {
                    return _fromCustomDate;
                }
                set
                {
                    if (_fromCustomDate != value)
                    {
                        _fromCustomDate = value;
                        NotifyChange();
                    }
                }
            }

            public DateTime ToCustomDate
            {
                get
                {
                    return _toCustomDate;
                }
                set
                {
                    if (_toCustomDate != value)
                    {
                        _toCustomDate = value;
                        NotifyChange();
                    }
                }
            }

            public DatePeriodSelectorSimple.DateRanges SelectedDatesRange
            {
                get
                {
                    return _selectedDatesRange;
                }
                set
                {
                    if (_selectedDatesRange != value)
                    {
                        _selectedDatesRange = value;
                        NotifyChange();
                    }
                }
            }

            public FontConfiguration FontConfiguration
            {
                get
                {
                    return _fontConfiguration;
                }
                set
                {
                    if (_fontConfiguration != value)
                    {
                        _fontConfiguration = value;
                        NotifyChange();
                    }
                }
            }
            public GridViewState GridViewState
            {
                get
                {
                    return _gridViewState;
                }
                set
                {
                    if (_gridViewState != value)
                    {
                        _gridViewState = value;
                        NotifyChange();
                    }
                }
            }

            public bool HeaderPanelVisible
            {
                get
                {
                    return _headerPanelVisible;
                }
                set
                {
                    if (_headerPanelVisible != value)
                    {
                        _headerPanelVisible = value;
                        NotifyChange();
                    }
                }
            }

            public Controls.Grid.View.Formatter.ItemHighlightDuration HighlightDuration
            {
                get
                {
                    return _highlightDuration;
                }
                set
                {
                    if (_highlightDuration != value)
                    {
                        _highlightDuration = value;
                        NotifyChange();
                    }
                }
            }

            public bool HighlightFade
            {
                get
                {
                    return _highlightFade;
                }
                set
                {
                    if (_highlightFade != value)
                    {
                        _highlightFade = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Returns false for every comparison.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                return false;
            }
            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                data.SetValue(AccountPersistKey, Account);
                data.SetValue(AccountGroupIdPersistKey, AccountGroupId);
                data.SetValue(ClientIdPersistKey, _clientId);
                data.SetValue(HeaderPanelVisiblePersistKey, HeaderPanelVisible);
                data.SetEnumValue(HighlightDurationPersistKey, HighlightDuration);
                data.SetValue(HighlightFadePersistKey, HighlightFade);
                data.SetValue(FromCustomDatePersistKey, FromCustomDate);
                data.SetValue(ToCustomDatePersistKey, ToCustomDate);
                data.SetEnumValue(SelectedDatesRangePersistKey, SelectedDatesRange);
                // Days back is derived from the current range so that an import with no range key
                // can rebuild the range from it.
                data.SetValue(DayBeforeValuePersistKey, DatePeriodSelectorSimple.GetDaysBackFromDateRanges(SelectedDatesRange));

                // Font and grid state add their own keys to the same data; a null value writes
                // nothing.
                if (FontConfiguration != null)
                    FontConfiguration.Save(data);

                try
                {
                    if (GridViewState != null)
                        GridViewState.Save(data);
                }
                catch (Exception ex)
                {
                    // Critical exceptions are rethrown; anything else is logged and the rest of
                    // the export has already been written.
                    if (Util.IsCriticalException(ex))
                        throw;

                    // Don't worry about failures.  It can still work even if it fails
                    ClientStation.Log.Error("TradeBlotter: Error persisting grid state to the workspace.", ex);
                }
            }

            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                // Missing keys default to an empty account, the all-accounts group, client 0, days
                // back 1, a from date of MinValue and a to date of MaxValue.
                _account = data.GetValue(AccountPersistKey, string.Empty);
                _accountGroupId = data.GetValue(AccountGroupIdPersistKey, ClientAccountSelector.AllAccountsId);
                _clientId = data.GetValue(ClientIdPersistKey, 0);
                int daysBack = data.GetValue(DayBeforeValuePersistKey, 1);
                _fromCustomDate = data.GetValue(FromCustomDatePersistKey, DateTime.MinValue.Date);
                _toCustomDate = data.GetValue(ToCustomDatePersistKey, DateTime.MaxValue.Date);
                // With no stored range, the range is derived from days back, which is itself 1
                // when missing.
                _selectedDatesRange = data.GetEnumValue(SelectedDatesRangePersistKey, DatePeriodSelectorSimple.GetDateRangesFromDaysBack(daysBack));

                // Clamping applies only when a real custom start was stored, meaning its year is
                // not MinValue's year.
                if (_fromCustomDate.Date.Year != DateTime.MinValue.Date.Year)
                {
                    const int maxDaysBack = 13;
                    // Example: if today in UTC is day D, the earliest start is D-13. A stored
                    // start of D-20 at 09:30 becomes D-13 at 09:30.
                    DateTime maximumStartDate = DateTime.UtcNow.Date.AddDays(-maxDaysBack);

                    if (_fromCustomDate.Date < maximumStartDate)
                    {
                        _fromCustomDate = maximumStartDate.Add(_fromCustomDate.TimeOfDay);
                    }

                    // When even the end lies before that limit, the custom range is dropped: the
                    // range falls back to Yesterday and both dates become MinValue.
                    if (_toCustomDate.Date < maximumStartDate)
                    {
                        _selectedDatesRange = DatePeriodSelectorSimple.DateRanges.Yesterday;
                        _fromCustomDate = DateTime.MinValue;
                        _toCustomDate = DateTime.MinValue;
                    }
                }

                // A fresh font configuration is always created and then filled from the same data.
                _fontConfiguration = new FontConfiguration();
                _fontConfiguration.Load(data);

                _headerPanelVisible = data.GetValue(HeaderPanelVisiblePersistKey, true);
                _highlightDuration = data.GetEnumValue(HighlightDurationPersistKey, DefaultHighlightDuration);
                _highlightFade = data.GetValue(HighlightFadePersistKey, true);

                // Grid state is rebuilt from the data. Critical exceptions are rethrown; others
                // are logged so the import still completes.
                try
                {
                    _gridViewState = new GridViewState();
                    _gridViewState.Load(data);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                        throw;

                    // Don't worry about failures, they can be safely ignored and replaced with defaults.
                    ClientStation.Log.Error("TradeBlotter: Error retrieving the grid state from the workspace, using default settings.", ex);
                }
            }

            /// <summary>
            /// Launch parameters override the account and group only when the account is marked
            /// valid, and the client id only when it is marked valid.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (parameters.IsAccountValid)
                {
                    _account = parameters.Account;
                    _accountGroupId = parameters.AccountGroupId;
                }
                if (parameters.IsClientIdValid)
                    _clientId = parameters.ClientId;
            }

            /// <summary>
            /// Resets to all accounts and all clients, no custom dates, the Yesterday range,
            /// default font and highlight settings, a visible header and no grid state.
            /// </summary>
            protected override void DoResetParameters()
            {
                _account = string.Empty;
                _accountGroupId = ClientAccountSelector.AllAccountsId;
                _clientId = ClientAccountSelector.AllClientsId;
                _fromCustomDate = DateTime.MinValue;
                _toCustomDate = DateTime.MinValue;
                _selectedDatesRange = DatePeriodSelectorSimple.DateRanges.Yesterday;
                _fontConfiguration = new FontConfiguration();
                _headerPanelVisible = true;
                _highlightDuration = DefaultHighlightDuration;
                _highlightFade = true;
                _gridViewState = null;
            }

            /// <summary>
            /// Copies by exporting the source and importing the result. Only persisted fields are
            /// copied, and the import's defaults and date clamping apply to the copied values too.
            /// </summary>
            public void ImportProperties(ModuleProperties src)
            {
                var settingsPersistable = new ModuleSettingsPersistable();
                src.ExportModuleState(settingsPersistable);
                ImportModuleState(settingsPersistable);
            }
        }

        #endregion
    }
}
