/*
 * Shows a grid of a client's open orders, filtered by the client/account selector and, when bit 1
 * of the module's ConfigMode is set, by one instrument, with netting and related-order grouping.
 * Initialization wires up the selector, the client and account refreshes and the
 * positions-and-orders cache. Once the selector, the accounts and the client type are all ready,
 * Subscribe asks the cache for the selected client's orders, and each cache callback rebuilds the
 * grid through RefreshView. RefreshView filters the raw orders, wraps them as model items, adds
 * one link item per multi-leg group and pushes the result into the OpenOrdersList shared with the
 * grid and price manager. Buttons, drag and drop and context-menu items launch other modules with
 * order ids, accounts and instruments taken from the selection, and a nested properties class
 * persists the layout and instrument filter while user groups are saved under their own key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Collections;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class OpenOrders : ModulePlugIn
    {
        /// <summary>
        /// Shorthand for the shared ClientStation resources, used here for menu icons.
        /// </summary>
        private static ResourceHandler Resources => ClientStation.Resources;
        #region Private Members

        /// <summary>
        /// Client, account and allocation-key source obtained in ModuleInitialize; Dispose
        /// unsubscribes it, disposes it and sets it to null, which is why UpdateCaption and
        /// ModuleOnNotify check it for null.
        /// </summary>
        private IClientInformation _clientInformation;
        /// <summary>
        /// Source of orders and net positions. Subscribe registers
        /// PositionsAndOrdersCache_OrdersCacheUpdated with it for one client id at a time, and
        /// Unsubscribe and Dispose drop this module's subscriptions.
        /// </summary>
        private IPositionsAndOrdersCache _positionsAndOrdersCache;
        /// <summary>
        /// Price feed bound to the same OpenOrdersList the grid shows; it is suspended and resumed
        /// together with the module.
        /// </summary>
        private PriceManager<OpenOrdersModelItem> _priceManager;
        private readonly PrintHelper _printHelper = new PrintHelper();
        /// <summary>
        /// Nets orders and positions from the cache; used only on the related-orders layout paths
        /// (RefreshView netting, RefreshNetPositions and CreateOrder's default amount).
        /// </summary>
        private PositionsAndOrdersNetter _netter;
        /// <summary>
        /// Instrument lookups keyed by order id, not by instrument, so each order resolves its
        /// instrument once for the life of the module.
        /// </summary>
        private readonly ConcurrentDictionary<int, InstrumentData> _instrumentDataCache = new ConcurrentDictionary<int, InstrumentData>();
        /// <summary>
        /// Largest selection that AreOrdersRelated accepts as one related set.
        /// </summary>
        private const int MaxRelatedItems = 3;
        private readonly ModuleProperties _moduleProperties;
        /// <summary>
        /// Model list shared with the grid (assigned in the constructor) and with the price
        /// manager; every refresh replaces its contents through Update.
        /// </summary>
        private readonly OpenOrdersList _openOrdersList;
        /// <summary>
        /// Set when the first account refresh calls back; it gates both Subscribe (via
        /// ReadyForSubscription) and ClientAccountSelector_AccountSelected.
        /// </summary>
        private bool _accountsAndClientsInitialialized;
        /// <summary>
        /// Set by the first client refresh in InitializeClientType; the third condition of
        /// ReadyForSubscription.
        /// </summary>
        private bool _clientTypeInitialized;
        /// <summary>
        /// Client id of the active order subscription, or -1 when none is active; RefreshView and
        /// CancelAllOrders read orders for this id.
        /// </summary>
        private int _lastSubscribedClientId;
        /// <summary>
        /// Selects in the selector the account carried by an AccountSubscribed notification.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;

        #endregion

        /// <summary>
        /// InitializeComponent has to run first, because the grid, selector and Cancel All button
        /// used in the following steps are created there.
        /// </summary>
        public OpenOrders()
        {
            InitializeComponent();

            // Typed view of the base Properties object, which ModuleCreateProperties below creates
            // as a ModuleProperties.
            _moduleProperties = (ModuleProperties)Properties;
            _openOrdersList = new OpenOrdersList();
            _orderGridView.OpenOrdersList = _openOrdersList;
            _lastSubscribedClientId = -1;
            // Captured while the button still shows its designer text, so the countdown and
            // StopEnableCancelAllCountdown can rebuild or restore the caption from it.
            _enableCancelAllBaseText = _btnCancelAll.Text;
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(account => _clientAccountSelector.SetSelectedAccountId(account.AccountId));
        }

        #region ModuleProperties

        /// <summary>
        /// Module settings that add an optional instrument and forward-date filter to the common
        /// order-module properties, and import the grid layout either from the current state format
        /// or from older per-column keys.
        /// </summary>
        internal class ModuleProperties : OrdersModulePropertiesBase
        {
            #region Static Members

            // Columns will be considered in this order.
            private static readonly List<OpenOrdersGridColumn> s_legacyColumnMapping = new List<OpenOrdersGridColumn>
                {
                    OpenOrdersGridColumn.Instrument,
                    OpenOrdersGridColumn.Market,
                    OpenOrdersGridColumn.Account,
                    OpenOrdersGridColumn.OrderTypeIcon,
                    OpenOrdersGridColumn.Order,
                    OpenOrdersGridColumn.BuySell,
                    OpenOrdersGridColumn.Amount,
                    OpenOrdersGridColumn.Price,
                    OpenOrdersGridColumn.SharePrice,
                    OpenOrdersGridColumn.StopLimitPrice,
                    OpenOrdersGridColumn.OrderType,
                    OpenOrdersGridColumn.Duration,
                    OpenOrdersGridColumn.Filled,
                    OpenOrdersGridColumn.Relation,
                    OpenOrdersGridColumn.RelatedPosition,
                    OpenOrdersGridColumn.OrderTime,
                    OpenOrdersGridColumn.TrailingDistanceToMarket,
                    OpenOrdersGridColumn.TrailingStep,
                    OpenOrdersGridColumn.ClientId,
                    OpenOrdersGridColumn.Remaining,
                    OpenOrdersGridColumn.OrderStatus,
                    OpenOrdersGridColumn.TradeMakerId,
                    OpenOrdersGridColumn.ClientName,
                };

            #endregion

            #region Construction

            public ModuleProperties(OpenOrders module)
                : base(module)
            {
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Stored forward date; the getter returns MinValue instead whenever the instrument
            /// filter is off.
            /// </summary>
            private DateTime _forwardDate = DateTime.MinValue;
            private InstrumentData _instrument;

            /// <summary>
            /// Filter instrument; reads as InstrumentData.NoInstrument when the module is not in
            /// related-orders layout or none is set, so callers read Type, Symbol and IsValid
            /// without a null check.
            /// </summary>
            public InstrumentData Instrument
            {
                get
                {
                    if (!((OpenOrders)ModulePlugIn).UseInstrumentFilter || _instrument == null)
                    {
                        return InstrumentData.NoInstrument;
                    }

                    return _instrument;
                }
                set
                {
                    // Notifies only on an actual change, so assigning the same instance again
                    // raises nothing.
                    if (_instrument != value)
                    {
                        _instrument = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Value date used with forward instruments; FilterOrdersForClientAndAccount compares
            /// it to the date part of each forward order's contract date.
            /// </summary>
            public DateTime ForwardDate
            {
                get
                {
                    if (!((OpenOrders)ModulePlugIn).UseInstrumentFilter)
                    {
                        return DateTime.MinValue;
                    }

                    return _forwardDate;
                }
                set
                {
                    if (_forwardDate != value)
                    {
                        _forwardDate = value;
                        NotifyChange();
                    }
                }
            }
            #endregion

            #region Base Members

            /// <summary>
            /// Loads the grid layout from the workspace: the current GridViewState format first,
            /// and when that finds nothing, a layout rebuilt from the legacy per-column keys.
            /// Non-critical failures are logged and leave whatever GridViewState had been assigned
            /// before the failure.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                base.DoImportModuleState(data);
                try
                {
                    // Passed to GridViewState with the TradeMakerId column name as key and the
                    // TradeIdea column name as value.
                    var defaultColumnSettings = new Dictionary<string, string>
                    {
                        { OpenOrdersGridColumn.TradeMakerId.ToString(), OpenOrdersGridColumn.TradeIdea.ToString() }
                    };
                    
                    GridViewState = new GridViewState(defaultColumnSettings);
                    var loaded = GridViewState.Load(data);

                    // Legacy path. Each key Col_N_Content, N from 1 to 23 (the mapping's length),
                    // holds an index into s_legacyColumnMapping; missing keys read as -1 and are
                    // skipped. Kept columns get display indices counting up from 2 in key order.
                    // Example: Col_1_Content = 4 and Col_2_Content = 6 give Order at display index
                    // 2 and Amount at 3. An index outside the mapping throws and lands in the
                    // catch below.
                    if (!loaded)
                    {
                        var columnDefinitions = new List<GridViewColumnDefinition>();

                        // Legacy layout
                        int displayIndex = 2;
                        for (int column = 1; column <= s_legacyColumnMapping.Count; ++column)
                        {
                            // The following value is zero-based and can be directly used as an index into the array.
                            int columnContent = data.GetValue("Col_" + column + "_Content", -1);
                            if (columnContent < 0) continue;

                            var columnDef = new GridViewColumnDefinition();
                            OpenOrdersGridColumn legacyColumnContent = s_legacyColumnMapping[columnContent];
                            string columnName = legacyColumnContent.ToString();
                            columnDef.Name = columnName;
                            columnDef.DisplayIndex = displayIndex++;
                            columnDef.IsAutoSized = true;
                            columnDef.Visible = true;
                            columnDefinitions.Add(columnDef);
                        }

                        // Legacy sorting
                        int sortColumn = data.GetValue("activeSortingColumnIndex", 1) - 2;
                        // The stored sort index is offset by 2 from the mapping; the default 1
                        // gives -1, clamped to 0 (Instrument). Example: a stored 8 selects mapping
                        // entry 6, Amount.
                        if (sortColumn < 0) sortColumn = 0;
                        var legacySortColumn = s_legacyColumnMapping[sortColumn];
                        string sortColumnName = legacySortColumn.ToString();
                        bool sortAscending = data.GetValue("activeSortingAscending", true);

                        // Replaces the empty state created above with one built from the legacy
                        // columns and sort order.
                        GridViewState = GridViewState.FromLegacyFields(sortColumnName, sortAscending ? SortOrder.Ascending : SortOrder.Descending, columnDefinitions);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("OpenOrders: Error retrieving the grid state from the workspace, using default settings", ex);
                    // Critical exceptions propagate; any other failure falls back to default grid
                    // settings.
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }
                }
            }

            /// <summary>
            /// Copies the instrument and forward date from launch parameters straight into the
            /// fields, bypassing the setters so no change notification is raised. A null parameters
            /// object leaves everything, including the base state, untouched.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (parameters != null)
                {
                    base.DoImportParameters(parameters);

                    InstrumentDataList instruments;

                    // Only the first returned instrument is kept; if the call fails the previous
                    // _instrument stays.
                    if (UIHelper.GetInstrumentsFromModuleParameters(parameters, InstrumentTypes.All,
                        InstrumentOptions.None, 1, out instruments))
                    {
                        _instrument = instruments[0];
                    }

                    if (parameters.IsValueDateValid)
                    {
                        // Only the date part of the first contract's forward date is stored,
                        // matching the .Date comparisons in the order filter.
                        _forwardDate = parameters.ContractParameters[0].ForwardDate.Date;
                    }
                }
            }

            /// <summary>
            /// Two property sets are equal when the base says so and, if the module accepts all
            /// compatible parameters, they share the filter instrument and, for forwards, the
            /// forward date. A properties object of any other type is never equal.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                if (!base.DoAreEqual(properties))
                {
                    return false;
                }
                var moduleProperties = properties as ModuleProperties;
                if (moduleProperties == null)
                {
                    return false;
                }

                if (IsCompatibleParameter(CompatibleParameters.All))
                {
                    if (moduleProperties.Instrument != Instrument)
                    {
                        return false;
                    }
                    if (Instrument.Type == InstrumentTypes.Forward &&
                        moduleProperties.ForwardDate != ForwardDate)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Notifies after the base reset so listeners see the cleared parameters.
            /// </summary>
            protected override void DoResetParameters()
            {
                base.DoResetParameters();
                NotifyChange();
            }

            #endregion
        }

        #endregion

        #region Withdraw Dispose support

        /// <summary>
        /// Ticks left in the Cancel All arming countdown; decremented by CancelAllTimer_Tick and
        /// zeroed by StopEnableCancelAllCountdown.
        /// </summary>
        private int _enableCancelAllCountdown;
        /// <summary>
        /// Designer caption of the Cancel All button, restored when the countdown stops.
        /// </summary>
        private readonly string _enableCancelAllBaseText;

        /// <summary>
        /// Detaches every grid handler ModuleInitialize attached and the selector's AccountSelected
        /// handler, then drops the cache and client subscriptions and disposes the services and
        /// price manager, setting each to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_orderGridView != null)
                {
                    _orderGridView.GridView.ViewModel.ViewModelChanged -= ViewModel_ViewModelChanged;
                    _orderGridView.SelectionChanged -= OrderGridView_SelectionChanged;
                    _orderGridView.PersistenceStateChanged -= StatefulControl_PersistenceStateChanged;
                    _orderGridView.CurrentFontChanged -= CurrentFontChanged;
                    _orderGridView.DragDropGrid -= OpenOrders_DragDrop;
                    _orderGridView.DragEnterGrid -= OpenOrders_DragEnter;
                    _orderGridView.ContextMenuNeeded -= ContextMenuNeeded;
                    _orderGridView.ColumnHeaderContextMenuNeeded -= ColumnHeaderContextMenuNeeded;
                    _orderGridView.ItemDoubleClicked -= OpenOrders_ItemDoubleClicked;
                }
                if (_clientAccountSelector != null)
                {
                    _clientAccountSelector.AccountSelected -= ClientAccountSelector_AccountSelected;
                }
                if (_clientInformation != null)
                {
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }
                if (_positionsAndOrdersCache != null)
                {
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache.Dispose();
                    _positionsAndOrdersCache = null;
                }
                if (_priceManager != null)
                {
                    _priceManager.Dispose();
                    _priceManager = null;
                }
                _filterHighlightControl = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Module Overrides

        /// <summary>
        /// One-time setup. Notification on the properties is switched off while parameters are
        /// imported and the grid is configured, so setters called here raise no change events, and
        /// switched back on once every handler is attached. In related-orders layout, grouping by
        /// account is applied before the grid's Initialize and the icon group header after it.
        /// </summary>
        protected override void ModuleInitialize()
        {
            Parameters.CompatibleParametersFilter = ModuleItem.CompatibleParameters;
            Parameters.CompatibleInstrumentsFilter = ModuleItem.CompatibleInstruments;

            // The services must exist before the price manager, netter and SetupAccounts use them.
            _positionsAndOrdersCache = ServiceProvider.GetService<IPositionsAndOrdersCache>();
            _clientInformation = ServiceProvider.GetService<IClientInformation>();
            _priceManager = new PriceManager<OpenOrdersModelItem>(
                _openOrdersList,
                ServiceProvider,
                true);

            _netter = new PositionsAndOrdersNetter(_positionsAndOrdersCache, new DefaultNetInstrumentLookUp());

            _moduleProperties.EnableNotify = false;
            _moduleProperties.ImportParameters(Parameters);
            if (UseRelatedOrdersLayout)
            {
                _orderGridView.GridView.ViewModel.ApplyGroups(new GridGroupDescriptions
                {
                    new GridGroupDescription(OpenOrdersGridColumn.Account.ToString(), SortOrder.Ascending)
                });
            }

            _orderGridView.ProvideInstrumentHandler(Shell.Instruments);
            _orderGridView.Initialize();

            if (UseRelatedOrdersLayout)
            {
                _orderGridView.GridView.GroupHeaderStyles[0].HeaderType = GroupHeaderType.Icon;
                _orderGridView.GridView.GroupHeaderStyles[0].HeaderRowRenderer =
                    new OpenOrdersGridGroupingRowRenderer();
            }

            // Order matters: properties are applied to the grid, then the selector and the client
            // and account refreshes start, then Subscribe, which returns at once until all three
            // readiness flags are set and is retried from InitializeClientType.
            InitializeFromModuleProperties();
            SetupAccounts();
            Subscribe();

            // Handlers are attached only after the initial state is restored, so any events raised
            // while restoring font and layout reach no handler here.
            _orderGridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            _orderGridView.ContextMenuNeeded += ContextMenuNeeded;
            _orderGridView.ColumnHeaderContextMenuNeeded += ColumnHeaderContextMenuNeeded;
            _orderGridView.SelectionChanged += OrderGridView_SelectionChanged;
            _orderGridView.CurrentFontChanged += CurrentFontChanged;
            _orderGridView.DragDropGrid += OpenOrders_DragDrop;
            _orderGridView.DragEnterGrid += OpenOrders_DragEnter;
            _orderGridView.ItemDoubleClicked += OpenOrders_ItemDoubleClicked;
            _orderGridView.GridView.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;
            _moduleProperties.EnableNotify = true;
            UpdateCaption();
        }

        /// <summary>
        /// Reuses the open window for new parameters: clears and reimports the properties,
        /// reapplies them to the grid, restores the selection in the already-initialized selector
        /// and updates the account column. Returning true reports the reuse as accepted.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(parameters);
            InitializeFromModuleProperties();
            SetupAccounts();
            UpdateAccountColumnState();
            return true;
        }

        /// <summary>
        /// Builds the context menu from the current button states, so an action item appears only
        /// when its button is enabled. Items that act on selected orders appear only when the menu
        /// comes from the grid. In related-orders layout the menu ends after the modules section;
        /// otherwise grouping, copy, select-all, export and settings follow. A separator is added
        /// only when the last item is not already one, so separators never double up.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // The same builder serves the grid and other senders; selection-based items need the
            // grid as sender.
            var isOrderGridViewSender = sender == _orderGridView;

            var exportSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);
            var settingsSubMenu = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

            var chooseMenuItem = new ToolStripMenuItem_WithClickCleanup(
                ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumns_OnClick);

            var editFontMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont, null, ContextMenuFont_OnClick);
            editFontMenuItem.ImageIndex = Resources.GetIconIndex(OtherIcon.Search_Small);

            var hlDurationMenu = ContextMenuHelper.GetHighlightDurationMenuSection(_orderGridView.HighlightDuration,
                ContextMenuHighlightDuration_OnClick, _orderGridView.HighlightFade);

            var headerPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowHeaderPanel, null,
                ContextMenuHeaderPanel_OnClick);
            headerPanelMenuItem.Checked = _moduleProperties.HeaderPanelVisible;

            var buttonPanelMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowButtonPanel, null,
                ContextMenuButtonPanel_OnClick);
            buttonPanelMenuItem.Checked = _moduleProperties.ButtonPanelVisible;

            if (isOrderGridViewSender && _btnChange.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnChange.Text, null, Change_Click));
            }
            if (isOrderGridViewSender && _btnCancelOrder.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnCancelOrder.Text, null, Cancel_Click));
            }
            if (_btnCreate.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnCreate.Text, null, Create_Click));
            }
            if (_btnCreateOco.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnCreateOco.Text, null, CreateOco_Click));
            }
            if (_btnDuplicateOrder.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnDuplicateOrder.Text, null, DuplicateOrder_Click));
            }
            if (isOrderGridViewSender && _btnChangeToMarketOrder.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnChangeToMarketOrder.Text, null, ChangeToMarketOrder_Click));
            }
            if (_btnRefresh.Enabled)
            {
                // A separator only when earlier action items exist.
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnRefresh.Text, null, Refresh_Click));
            }

            if (isOrderGridViewSender)
            {
                // Launch items for other modules use the instruments of the highlighted selection.
                var selectedOrders = _orderGridView.SelectedItemsHighlightedOnly;

                if (selectedOrders.Count > 0)
                {
                    if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                    {
                        menu.Items.Add(new ToolStripSeparator());
                    }

                    var instruments = selectedOrders.ConvertAll(i => i.InstrumentData);
                    ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, instruments, ContextMenuModule_OnClick, ModuleItem, mItem => ModulePlacementInMenu.MainMenuStrip, false);
                }
            }

            if (UseRelatedOrdersLayout == false)
            {
                if (isOrderGridViewSender)
                {
                    // User grouping is offered only when Refresh is enabled and no selected order
                    // is OCO, a strategy, or a stop attached to a position (see
                    // IsSelectionCustomGroupable).
                    if (_btnRefresh.Enabled && IsSelectionCustomGroupable(_orderGridView.SelectedItemsHighlightedOnly))
                    {
                        if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                        {
                            menu.Items.Add(new ToolStripSeparator());
                        }
                        menu.Items.Add(ContextMenuHelper.GetUserGroupingMenuSection(_orderGridView.GridView.ViewModel,
                            _orderGridView.SelectedItemsHighlightedOnly, ContextMenuUserGrouping_OnClick));
                    }

                    if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                    {
                        menu.Items.Add(new ToolStripSeparator());
                    }

                    exportSubMenu.DropDown.ImageList = menu.ImageList;

                    var selectAllMenuItem = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);
                    // Select All needs at least one listed item; Copy and Export Selected need a
                    // selection.
                    selectAllMenuItem.Enabled = _openOrdersList.AllItems.Any();

                    var copyMenuItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
                    copyMenuItem.Enabled = HasSelection;

                    var exportSelectedMenuItem =
                        new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV, null, ContextMenuExportToCSV_OnClick);
                    exportSelectedMenuItem.Enabled = HasSelection;
                    var exportAllMenuItem = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV,
                        Resources.GetIcon(84).ToBitmap(), ContextMenuExportAllToCSV_OnClick);

                    // Export menu
                    menu.Items.AddRange(new ToolStripItem[] {
                    copyMenuItem,
                    new ToolStripSeparator(),
                    selectAllMenuItem,
                    new ToolStripSeparator()});
                    exportSubMenu.DropDownItems.AddRange(new ToolStripItem[] { exportSelectedMenuItem, exportAllMenuItem });
                    menu.Items.AddRange(new ToolStripItem[] {
                    exportSubMenu,
                    new ToolStripSeparator()});

                    
                }

                if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                {
                    menu.Items.Add(new ToolStripSeparator());
                }

                // Settings
                settingsSubMenu.DropDown.ImageList = menu.ImageList;
                settingsSubMenu.DropDownItems.AddRange(new ToolStripItem[] {
            chooseMenuItem,
            editFontMenuItem,
            hlDurationMenu,
            new ToolStripSeparator(),
            headerPanelMenuItem,
            buttonPanelMenuItem,
        });

                menu.Items.Add(settingsSubMenu);
            }
        }

        /// <summary>
        /// Properties, including the grid layout, are imported first; then saved user groups are
        /// re-added to the grid by order id.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            _moduleProperties.ImportModuleState(data);
            SetUserGroupToRelatedItemIdMap(LoadGroupsMap(data));
        }

        /// <summary>
        /// Saves the user groups under GroupsMapKey next to the properties; ModuleInitializeState
        /// reads both back.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            SaveGroupsMap(GetUserGroupToRelatedItemIdMap(), data);
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Logout only disables the control; logon re-enables it, resubscribes and recomputes the
        /// buttons. A server reconnect resubscribes, an instruments change reloads allocation data,
        /// and switching local-time display regroups and re-sorts the grid.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.UserLogout:
                    Enabled = false;
                    break;

                case ClientStationEvent.UserLogon:
                    Enabled = true;
                    Subscribe();
                    UpdateButtonEnabledState();
                    break;

                case ClientStationEvent.ServerConnectionChanged:
                    Subscribe();
                    break;

                case ClientStationEvent.TradingStatusChanged:
                    UpdateButtonEnabledState();
                    break;

                case ClientStationEvent.InstrumentsChanged:
                    if (_clientInformation != null)
                    {
                        _clientInformation.RefreshAllocationData();
                    }
                    break;

                case ClientStationEvent.UserOptionsChange:
                    // Only the DisplayDateTimeInLocalZone option affects this module; other option
                    // names fall through.
                    switch ((string)e.Data)
                    {
                        case "DisplayDateTimeInLocalZone":
                            _orderGridView.GridView.ViewModel.RegroupAndResort();
                            break;
                    }
                    break;

                case ClientStationEvent.AccountSubscribed:
                    // A payload that is not an Account becomes null through the as cast.
                    _accountNotifier?.HandleNotification(e.Data as Account);
                    break;
            }
        }

        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            _orderGridView.LocaleChanged();
        }

        /// <summary>
        /// Suspension drops the order subscription and pauses prices; ModuleResume reverses both,
        /// with Subscribe choosing the client again from the selector.
        /// </summary>
        protected override void ModuleSuspend()
        {
            Unsubscribe();
            _priceManager.Suspend();
            UpdateCaption();
        }

        protected override void ModuleResume()
        {
            Subscribe();
            _priceManager.Resume();
            UpdateCaption();
        }

        /// <summary>
        /// Prints the grid's HTML export view under the module's display name.
        /// </summary>
        public override void ModulePrint()
        {
            _printHelper.Print(Shell, ModuleDisplayName, _orderGridView.GetGridExportViewForHTML());
        }

        public override void ModulePrintPreview()
        {
            _printHelper.PrintPreview(Shell, ModuleDisplayName, _orderGridView.GetGridExportViewForHTML());
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// All three must hold before any order subscription: the selector is initialized and the
        /// first account and client refreshes have both called back.
        /// </summary>
        bool ReadyForSubscription
        {
            get
            {
                return _clientAccountSelector.IsInitialized && _accountsAndClientsInitialialized && _clientTypeInitialized;
            }
        }

        /// <summary>
        /// Requests one client's orders from the cache with
        /// PositionsAndOrdersCache_OrdersCacheUpdated as callback, which is what actually refills
        /// the grid. Returns without effect while not ready, disposed or suspended.
        /// </summary>
        private void Subscribe()
        {
            if (!ReadyForSubscription)
            {
                return;
            }

            if (IsDisposed)
            {
                return;
            }

            if (ModuleIsSuspended)
            {
                return;
            }

            // Client choice: an explicit client in the selector, else the owner of the selected
            // account, else the logged-in client. Example: with no client selected and an account
            // of client 42 selected, 42 is used.
            int clientId;
            if (_clientAccountSelector.SelectedClientId != -1)
            {
                clientId = _clientAccountSelector.SelectedClientId;
            }
            else if (!string.IsNullOrEmpty(_clientAccountSelector.SelectedAccountId))
            {
                clientId = _clientAccountSelector.SelectedAccount.ClientId;
            }
            else
            {
                clientId = ServerConnection.ClientId;
            }

            // Switching to another client drops the old subscription first; resubscribing the same
            // client, as Refresh does, keeps it and requests the list again.
            if (_lastSubscribedClientId != -1 && clientId != _lastSubscribedClientId)
            {
                Unsubscribe();
            }

            if (_clientInformation != null)
            {
                _clientInformation.RefreshAllocationData();
            }

            // Paired with TrackStopDuration in the orders callback, timing the request up to the
            // cache's reply.
            ModuleStatistics.TrackStartDuration("RefreshOrdersList");
            // Set before the request so RefreshView, called from the callback, reads orders for
            // this client.
            _lastSubscribedClientId = clientId;
            _positionsAndOrdersCache.RefreshOrdersList(clientId, PositionsAndOrdersCache_OrdersCacheUpdated);
        }

        /// <summary>
        /// Drops this module's cache subscriptions and marks no client as subscribed, so the next
        /// Subscribe does not unsubscribe again.
        /// </summary>
        private void Unsubscribe()
        {
            _positionsAndOrdersCache.UnsubscribeAll(this);
            _lastSubscribedClientId = -1;
        }

        /// <summary>
        /// Rebuilds the grid from the cache: filters the subscribed client's orders by selector and
        /// instrument, nets them in related-orders layout, converts them to model items, adds one
        /// link item per multi-leg group and replaces the list contents. highlightNewItems is true
        /// for order and allocation-key updates and false for user-driven reloads.
        /// </summary>
        private void RefreshView(bool highlightNewItems)
        {
            if (_clientAccountSelector.IsInitialized)
            {
                _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            }

            OrderInfoList rawOrderInfoList = _positionsAndOrdersCache.GetOrderInfoList(_lastSubscribedClientId, true, null, InstrumentTypes.None);
            IList<OrderInfo> orderInfoList = FilterOrdersForClientAndAccount(rawOrderInfoList);

            IList<NetOrdersDetails> netOrders = null;
            if (UseRelatedOrdersLayout)
            {
                // Netting runs only for the related-orders layout; otherwise netOrders stays null
                // and items carry no net orders.
                netOrders = _netter.NetOrders(orderInfoList, true, -1);
            }

            var viewModels = ConvertOrdersIntoViewItems(orderInfoList, netOrders);
            var topLevelStrategies = new List<IOpenOrdersModelItem>();
            var processedGroups = new HashSet<int>();

            // The Where is evaluated lazily during the loop, so once a LinkId enters
            // processedGroups, later legs with that id are skipped; each multi-leg group yields
            // exactly one link item.
            foreach (var orderItem in viewModels.Where(orderItem => orderItem.LinkId != 0 &&
                orderItem.LinkType == LinkType.LinkGuid && !processedGroups.Contains(orderItem.LinkId)))
            {
                IList<IOpenOrdersModelItem> legModels = null;

                //if there is a mapping in common set, then the one supplied from the cache message, otherwise the assembled orders has preference as these are the latest ones
                MultiLegOrderInfo multilegOrderInfoInCache = _positionsAndOrdersCache.GetMultiLegOrderInfo(orderItem.LinkId, orderItem.ClientId);                
                // With no cached multi-leg record one is assembled from the legs in view. Its
                // instrument comes from the first leg whose InstrumentData is invalid, or from leg
                // 0 when every leg is valid.
                if(multilegOrderInfoInCache == null)
                {
                    legModels = viewModels.Where(o => o.LinkId == orderItem.LinkId).ToList<IOpenOrdersModelItem>();

                    int instrumentDataIndex = 0;
                    for (int i = 0; i < legModels.Count; i++)
                    {
                        if(!legModels[i].InstrumentData.IsValid)
                        {
                            instrumentDataIndex = i;
                            break;
                        }
                    }

                    multilegOrderInfoInCache = new MultiLegOrderInfo(
                        orderItem.LinkId, 
                        legModels[instrumentDataIndex].InstrumentData,
                        legModels.Select(o => o.OrderInfo).ToList());
                }

                if (legModels == null)
                {
                    legModels = viewModels.Where(o => o.LinkId == orderItem.LinkId).ToList<IOpenOrdersModelItem>();
                }

                // The group symbol is built from InstrumentData when every leg resolved, otherwise
                // from each leg's raw Instrument.
                if (legModels.All(o => o.InstrumentData.IsValid))
                {
                    var list = new List<InstrumentData>(legModels.Select(o => o.InstrumentData));
                    topLevelStrategies.Add(new OpenOrdersLinkModelItem(multilegOrderInfoInCache,
                        _clientInformation.GetAccount(orderItem.AccountID),
                        orderItem.AllocationKey,
                        Formatting.FormatMultilegInstrumentSymbol(list), legModels));
                    processedGroups.Add(orderItem.LinkId);
                }
                else
                {   
                    var list = new List<Instrument>(legModels.Select(o => o.Instrument));
                    topLevelStrategies.Add(new OpenOrdersLinkModelItem(multilegOrderInfoInCache,
                        _clientInformation.GetAccount(orderItem.AccountID),
                        orderItem.AllocationKey,
                        Formatting.FormatMultilegInstrumentSymbol(list), legModels));
                    processedGroups.Add(orderItem.LinkId);
                }
            }
            // Link items come first, followed by every single order item, legs included.
            _openOrdersList.Update(topLevelStrategies.Concat(viewModels), highlightNewItems);

            // Net-position callbacks are rebound on each refresh: the old callback is removed and
            // one request is made per distinct account among the filtered orders.
            if (UseRelatedOrdersLayout)
            {
                _positionsAndOrdersCache.UnsubscribeNetPositionsListUpdated(PositionsAndOrdersCache_NetPositionsCacheUpdated);
                foreach (string account in orderInfoList.Select(order => order.Account).Distinct())
                {
                    _positionsAndOrdersCache.RefreshNetPositionsList(account, PositionsAndOrdersCache_NetPositionsCacheUpdated);
                }
            }
        }

        /// <summary>
        /// Keeps orders that pass the selector's client and account selection and, in
        /// related-orders layout with a valid filter instrument, match that instrument and, for
        /// forwards, the forward date by day. Returns an empty list on null input or before the
        /// selector is initialized.
        /// </summary>
        private IList<OrderInfo> FilterOrdersForClientAndAccount(IEnumerable<OrderInfo> orders)
        {
            var list = new List<OrderInfo>();

            if (orders == null || !_clientAccountSelector.IsInitialized)
            {
                return list;
            }

            foreach (var orderInfo in orders)
            {
                if (_clientAccountSelector.SelectedClientId != -1)
                {
                    if (_clientAccountSelector.SelectedClientId != orderInfo.ClientId)
                    {
                        continue;
                    }
                }

                if (!_clientAccountSelector.AccountIncludedInSelection(orderInfo.Account))
                {
                    continue;
                }

                // The instrument part of the filter applies only in related-orders layout.
                if (UseInstrumentFilter && _moduleProperties.Instrument != null && _moduleProperties.Instrument.IsValid)
                {
                    if (orderInfo.Instrument != (Instrument)_moduleProperties.Instrument)
                    {
                        continue;
                    }
                    if (orderInfo.Instrument.Type == InstrumentTypes.Forward)
                    {
                        if (orderInfo.Contract.ForwardDate.Date != _moduleProperties.ForwardDate)
                        {
                            continue;
                        }
                    }
                }

                list.Add(orderInfo);
            }

            return list;
        }

        /// <summary>
        /// Wraps each order with its instrument, account, allocation key and matching net orders.
        /// With the instrument filter on, the net-orders match is looked up once per account and
        /// cached; without it the lookup runs for every order.
        /// </summary>
        private IEnumerable<OpenOrdersModelItem> ConvertOrdersIntoViewItems(
            IList<OrderInfo> orders,
            IList<NetOrdersDetails> netOrderList)
        {
            var newControlItems = new List<OpenOrdersModelItem>();
            if (orders == null)
            {
                return newControlItems;
            }

            NetOrders netOrders = null;
            var netOrderCache = new Dictionary<string, NetOrders>();
            foreach (OrderInfo orderInfo in orders)
            {
                InstrumentData instrumentData = GetInstrumentDataForOrder(orderInfo);
                var account = _clientInformation.GetAccount(orderInfo.Account);
                var allocationKey = _clientInformation.GetAllocationKey(orderInfo.AllocationKeyId);
                // An allocation key id that the client information does not know still gets an
                // inactive placeholder; id 0 or below gets no key.
                if (allocationKey == null && orderInfo.AllocationKeyId > 0)
                {
                    allocationKey = AllocationKeyInfo.CreateInactive(orderInfo.AllocationKeyId);
                }

                if (netOrderList != null)
                {
                    if (UseInstrumentFilter)
                    {
                        netOrderCache.TryGetValue(orderInfo.Account, out netOrders);
                    }
                    // A cached null also triggers a fresh lookup.
                    if (netOrders == null || !UseInstrumentFilter)
                    {
                        NetOrdersDetails netDetails = netOrderList.FirstOrDefault(
                                no => NetOrdersAlerter.NetOrdersMatches(no, instrumentData, orderInfo.Contract, orderInfo.Account));
                        // An order with no matching net-orders entry gets null.
                        netOrders = netDetails?.NetOrders;
                        if (UseInstrumentFilter)
                        {
                            netOrderCache[orderInfo.Account] = netOrders;
                        }
                    }
                }
                var openOrdersModelItem = new OpenOrdersModelItem(orderInfo, instrumentData, account, allocationKey, netOrders);
                newControlItems.Add(openOrdersModelItem);

            }
            return newControlItems;
        }

        /// <summary>
        /// Reloads one account's net positions into the list; with the instrument filter the netter
        /// is limited to the filter symbol and type, and forward positions are further limited to
        /// the filter's forward date.
        /// </summary>
        private void RefreshNetPositions(string account)
        {
            int errCode;
            IList<NetPositionDetails> netPositions;
            if (UseInstrumentFilter)
            {
                netPositions = _netter.GetNetPositions(account, out errCode, _moduleProperties.Instrument.Symbol,
                    _moduleProperties.Instrument.Type);
            }
            else
            {
                netPositions = _netter.GetNetPositions(account, out errCode);
            }
            
            // A netter error code or an empty result skips date filtering and passes the result
            // unchanged.
            if (errCode == 0 && netPositions.Count > 0 && _moduleProperties.Instrument.Type == InstrumentTypes.Forward)
            {
                var filteredPositions = new List<NetPositionDetails>();
                foreach (NetPositionDetails posDetail in netPositions)
                {
                    if (posDetail.Subscription.Contract.ForwardDate.Date == _moduleProperties.ForwardDate)
                    {
                        filteredPositions.Add(posDetail);
                    }
                }
                _openOrdersList.Update(filteredPositions, account);
            }
            else
            {
                _openOrdersList.Update(netPositions, account);
            }
        }

        /// <summary>
        /// Resolves and caches an order's instrument by order id. A failed lookup adds nothing to
        /// the cache, so it is retried on the next refresh; critical exceptions rethrow,
        /// ArgumentException is only logged, and other errors are also shown in the shell before
        /// falling back to NoInstrument.
        /// </summary>
        private InstrumentData GetInstrumentDataForOrder(OrderInfo orderInfo)
        {
            try
            {
                return _instrumentDataCache.GetOrAdd(orderInfo.OrderId, orderId => Shell.Instruments.GetInstrument(orderInfo.Instrument));
            }
            catch (Exception ex)
            {
                Log.Error("OpenOrders.GetInstrumentDataForOrder", ex);
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                if (ex as ArgumentException == null)
                {
                    ShellShowMessage(ex.Message, 304);
                }
                return InstrumentData.NoInstrument;
            }
        }

        #region Buttons

        /// <summary>
        /// True when the grid has any selected item.
        /// </summary>
        private bool HasSelection
        {
            get
            {
                return _orderGridView.SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// True when some selected order is modifiable and so is its parent item in the grid, or
        /// the order itself when it has no parent.
        /// </summary>
        private bool HasUserModifiableSelection
        {
            get
            {
                return HasSelection && _orderGridView.SelectedItems.Find(order => order.Modifiable &&
                    (_orderGridView.GetParentItem(order) ?? order).Modifiable) != null;
            }
        }

        /// <summary>
        /// True when at least one selected order can be cancelled.
        /// </summary>
        private bool HasUserCancelableSelection
        {
            get
            {
                return HasSelection && _orderGridView.SelectedItems.Find(order => order.Cancelable) != null;
            }
        }

        /// <summary>
        /// True when some selected order is a single, modifiable limit order whose instrument
        /// supports market orders for its trade subtype.
        /// </summary>
        private bool HasSelectionThatCanBeChangedToMarketOrder
        {
            get
            {
                // Only primary orders can be changed to a market order
                return HasSelection && _orderGridView.SelectedItems.Find(order =>
                    order.OrderRelation == OpenOrderRelation.Single &&
                    order.OrderType == OrderType.Limit &&
                    order.InstrumentData.SupportsOrderType(OrderType.Market, order.TradeSubType) &&
                    order.Modifiable) != null;
            }
        }
        #endregion

        #region Context Menu Event Handlers

        /// <summary>
        /// The grid's menu request runs the same builder the module framework uses, then its
        /// post-build step.
        /// </summary>
        private void ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        /// <summary>
        /// Only in related-orders layout does the column header get a sort menu; otherwise the
        /// event is left unhandled.
        /// </summary>
        private void ColumnHeaderContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            if (UseRelatedOrdersLayout == false)
            {
                return;
            }

            e.Handled = true;
            _orderGridView.GridView.BuildColumnHeaderContextMenuSortClause(e.HitTestInfo.Column, e.ContextMenuStrip);
        }

        private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
        {
            _orderGridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
        }

        /// <summary>
        /// Toggles the header panel and stores the choice in the properties.
        /// </summary>
        private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.HeaderPanelVisible = !_moduleProperties.HeaderPanelVisible;
            _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
        }

        /// <summary>
        /// Toggles the button panel and stores the choice in the properties.
        /// </summary>
        private void ContextMenuButtonPanel_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.ButtonPanelVisible = !_moduleProperties.ButtonPanelVisible;
            bottomPanel.Visible = _moduleProperties.ButtonPanelVisible;
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            _orderGridView.CopySelectedItemsToClipboard();
        }

        /// <summary>
        /// Exports the selected rows through the grid's CSV column view.
        /// </summary>
        private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e)
        {
            ExportUtils.ShowCSVExportDialog(
                ModuleDisplayName,
                _orderGridView.GetGridExportViewForCSV(),
                _orderGridView.GridView.ViewModel.SelectedRowItems);
        }

        private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e)
        {
            ExportUtils.ShowCSVExportDialog(
                ModuleDisplayName,
                _orderGridView.GetGridExportViewForCSV(),
                _orderGridView.GridView.ViewModel.DisplayList);
        }

        private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e)
        {
            _orderGridView.SelectAll();
        }

        /// <summary>
        /// Launches the clicked module for the highlighted orders. Account, client id and amount
        /// come from GetCommonValueOrDefault with the selector's account and client and 0 as
        /// defaults, and each copied contract parameter has its ContractId reset to 0.
        /// </summary>
        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            var selectedOrders = _orderGridView.SelectedItemsHighlightedOnly;
            var instruments = selectedOrders.ConvertAll(o => o.InstrumentData);
            var optionParameters = selectedOrders.ConvertAll(i =>
                new Mits2.Communication.Clients.ContractParameters(i.ContractParameters) { ContractId = 0 });
            var account = selectedOrders.GetCommonValueOrDefault(o => o.AccountID, _clientAccountSelector.SelectedAccountId);
            var clientId = selectedOrders.GetCommonValueOrDefault(o => o.ClientId, _clientAccountSelector.SelectedClientId);
            var amount = selectedOrders.GetCommonValueOrDefault(o => o.Amount, 0d);
            UIHelper.LaunchModule(sender as ToolStripMenuItem, instruments, optionParameters, null, account, amount,
                ModuleStatistics, ModuleLaunchHelper.LocationOf(this), AmountInputFormat.Default,
                double.NaN, clientId);
        }

        /// <summary>
        /// The fade toggle and a duration choice arrive through the same event; only one is applied
        /// per click, and each is mirrored into the properties.
        /// </summary>
        private void ContextMenuHighlightDuration_OnClick(object sender, HighlightDurationEventArgs e)
        {
            if (e.EnableFade.HasValue)
            {
                _orderGridView.HighlightFade = e.EnableFade.Value;
                _moduleProperties.HighlightFade = _orderGridView.HighlightFade;
                return;
            }

            _orderGridView.HighlightDuration = e.SelectedDuration;
            _moduleProperties.HighlightDuration = e.SelectedDuration;
        }

        /// <summary>
        /// Opens the font dialog preset from the saved configuration; only OK stores the new
        /// configuration and applies the font to the grid.
        /// </summary>
        private void ContextMenuFont_OnClick(object sender, EventArgs e)
        {
            using (var fontForm = new SelectFont())
            {
                fontForm.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
                fontForm.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;

                if (fontForm.ShowDialog(this) == DialogResult.OK)
                {
                    FontConfiguration fc = FontConfiguration.FromFont(fontForm.FontSelection.SelectedFont, fontForm.FontSelection.UseSpecificFont);
                    _moduleProperties.FontConfiguration = fc;
                    _orderGridView.CurrentFont = fontForm.FontSelection.SelectedFont;
                }
            }
        }

        /// <summary>
        /// Adds or removes the highlighted orders to or from the named user group; the callback
        /// raises a GroupProcessing notification in the shell.
        /// </summary>
        private void ContextMenuUserGrouping_OnClick(object sender, UserGroupingEventArgs e)
        {
            _orderGridView.ProcessUserGroupAdditionOrRemoval(
                _orderGridView.SelectedItemsHighlightedOnly,
                e.GroupName,
                e.Remove,
                GroupProcessingNotificationCallback);
        }
        #endregion

        #region Cache Notification Handlers

        /// <summary>
        /// Net positions arrive per account, answering one RefreshNetPositionsList request made in
        /// RefreshView.
        /// </summary>
        private void PositionsAndOrdersCache_NetPositionsCacheUpdated(object sender, CacheUpdatedEventArgs e)
        {
            RefreshNetPositions(e.Account.AccountId);
        }

        /// <summary>
        /// Orders callback: rebuilds with highlighting once the selector is ready, and closes the
        /// RefreshOrdersList timing started in Subscribe.
        /// </summary>
        private void PositionsAndOrdersCache_OrdersCacheUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (_clientAccountSelector.IsInitialized)
            {
                RefreshView(true);
            }

            ModuleStatistics.TrackStopDuration("RefreshOrdersList");
        }

        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            UpdateCaption();
        }

        /// <summary>
        /// The accounts reply sets the flag that unblocks account-selection handling and
        /// subscription.
        /// </summary>
        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
            UpdateAccountColumnState();
            _accountsAndClientsInitialialized = true;
        }

        /// <summary>
        /// A clients reply applies netting mode and client type; see InitializeClientType.
        /// </summary>
        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            InitializeClientType();
        }

        /// <summary>
        /// Each item resolves its allocation key during conversion, so a changed key list rebuilds
        /// the view.
        /// </summary>
        private void ClientInformation_AllocationKeyListUpdated(object sender, EventArgs e)
        {
            if (_clientAccountSelector.IsInitialized)
            {
                RefreshView(true);
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// A double-click goes through the same checks as the Change button, via ChangeOrder, for
        /// the clicked item only.
        /// </summary>
        private void OpenOrders_ItemDoubleClicked(object sender, OpenOrdersGridView.ItemClickedEventArgs e)
        {
            ChangeOrder(e.Item);
        }

        /// <summary>
        /// Opens an add-order module for the first tradable dropped instrument that has one, with
        /// the selector's account; instruments tradable as cash are passed in their cash-only form.
        /// Non-tradable instruments and those with no add-order module name are skipped.
        /// </summary>
        private void OpenOrders_DragDrop(object sender, DragEventArgs e)
        {
            var dragAssist = new DragAssist(e.Data);
            if (dragAssist.DragList == null)
            {
                return;
            }

            InstrumentDataList instruments = Shell.Instruments.GetInstruments(dragAssist.DragList);
            foreach (InstrumentData instrument in instruments)
            {
                if (instrument.IsTradable == false)
                {
                    continue;
                }

                var moduleParameters = new ModuleParameters();
                if (instrument.IsTradableAs(InstrumentTypes.Cash))
                {
                    moduleParameters.InstrumentPersistDataList.Add(Shell.Instruments.GetInstrument(
                        instrument.GetPersistData(), InstrumentTypes.Cash,
                        InstrumentOptions.CashOnly).GetPersistData());
                }
                else
                {
                    moduleParameters.InstrumentPersistDataList.Add(instrument.GetPersistData());
                }

                var editModuleName = ModuleNames.GetAddOrderModuleName(instrument.Type);
                if (editModuleName != string.Empty)
                {
                    moduleParameters.Account = _clientAccountSelector.SelectedAccountId;
                    ((IShell)Shell).LaunchModule(editModuleName, moduleParameters, LaunchState.NewInstance);
                    break;
                }
            }
        }

        /// <summary>
        /// Accepts the drop as Copy when any dragged instrument is tradable as one of the listed
        /// types; otherwise the effect stays None.
        /// </summary>
        private void OpenOrders_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            var dragAssist = new DragAssist(e.Data);
            if (dragAssist.DragList == null)
            {
                return;
            }

            InstrumentDataList instruments = Shell.Instruments.GetInstruments(dragAssist.DragList);
            foreach (InstrumentData instrument in instruments)
            {
                if (instrument.IsTradableAs(InstrumentTypes.Cash) ||
                    instrument.IsTradableAs(InstrumentTypes.Option) ||
                    instrument.IsTradableAs(InstrumentTypes.Warrant) ||
                    instrument.IsTradableAs(InstrumentTypes.Spreadover) ||
                    instrument.IsTradableAs(InstrumentTypes.ContractForCFD) ||
                    instrument.IsTradableAs(InstrumentTypes.MutuallyExclusive) ||
                    instrument.IsTradableAs(InstrumentTypes.Future) ||
                    instrument.IsTradableAs(InstrumentTypes.SportsBettingEvent))
                {
                    e.Effect = DragDropEffects.Copy;
                    break;
                }
            }
        }

        /// <summary>
        /// Convenience function allowing simple launching of another module with simple parameters selected from the open orders.
        /// </summary>
        private void LaunchModuleForSelected(string moduleName)
        {
            var moduleParameters = new ModuleParameters();

            // Collects selected order ids without duplicates; a selected leg of a linked strategy
            // brings in every listed order with the same LinkId, not just the visible selection.
            foreach (IOpenOrdersModelItem orderItem in _orderGridView.SelectedItems)
            {
                if (orderItem.OrderInfo.LinkType == LinkType.LinkGuid && orderItem.OrderInfo.LinkId != 0)
                {
                    AddLinkedStrategyOrderLegs(moduleParameters, orderItem.OrderInfo.LinkId);
                }
                if(!moduleParameters.OrderIds.Contains(orderItem.OrderId))
                {
                    moduleParameters.OrderIds.Add(orderItem.OrderId);
                }
            }

            moduleParameters.Account = _clientAccountSelector.SelectedAccountId;
            LaunchModule(moduleName, moduleParameters);
        }

        /// <summary>
        /// Adds every listed order with the given LinkId that is not yet included.
        /// </summary>
        private void AddLinkedStrategyOrderLegs(ModuleParameters mp, int linkId)
        {
            foreach(OpenOrdersModelItem orderItem in _openOrdersList.AllItems)
            {
                if(orderItem.LinkId == linkId && 
                    !mp.OrderIds.Contains(orderItem.OrderId))
                {
                    mp.OrderIds.Add(orderItem.OrderId);
                }
            }
        }

        /// <summary>
        /// Other modules are launched inactive and reported to this module's statistics.
        /// </summary>
        private void LaunchModule(string moduleName, ModuleParameters moduleParameters)
        {
            ((IShell)Shell).LaunchModule(moduleName, moduleParameters, LaunchState.StartInactive, ModuleStatistics);
        }

        private void Create_Click(object sender, EventArgs e)
        {
            CreateOrder(false);
        }

        private void CreateOco_Click(object sender, EventArgs e)
        {
            CreateOrder(true);
        }

        /// <summary>
        /// Launches an add-order module. The account is the selector's, or the selected client's
        /// default account when no real account is selected. In related-orders layout the filter
        /// instrument is used and amount and side are preset from net orders and net position;
        /// otherwise the user picks an instrument, and cancelling that dialog launches nothing.
        /// </summary>
        private void CreateOrder(bool forceOco)
        {
            InstrumentData instrumentData = null;
            string accountId = _clientAccountSelector.SelectedAccountId;

            if (string.IsNullOrEmpty(accountId) || _clientAccountSelector.SelectedAccount == Account.None)
            {
                if (_clientAccountSelector.SelectedClient != Client.None)
                {
                    accountId = _clientAccountSelector.SelectedClient.DefaultAccountId;
                }
            }
            var moduleParameters = new ModuleParameters { Account = accountId };
            if (UseRelatedOrdersLayout)
            {
                // Populate a default amount and BuySell
                double transactionForNetting = 0;
                // The value is -(net orders to cover) - (net position), each used only when the
                // netter returns exactly one entry. Example: no orders and a net position of +500
                // give -500, a Sell of 500; to-cover 100 with a position of -300 gives +200, a Buy
                // of 200.
                IList<NetOrdersDetails> netOrders = _netter.GetNetOrders(_moduleProperties.Account,
                    _moduleProperties.Instrument.Symbol, _moduleProperties.Instrument.Type);
                if (netOrders.Count == 1)
                {
                    transactionForNetting -= netOrders[0].NetOrders.ToCover;
                }
                int errCodeNotUsed;
                IList<NetPositionDetails> netPositions = _netter.GetNetPositions(_moduleProperties.Account,
                     out errCodeNotUsed, _moduleProperties.Instrument.Symbol, _moduleProperties.Instrument.Type);
                if (errCodeNotUsed == 0 && netPositions.Count == 1)
                {
                    transactionForNetting -= netPositions[0].NetPosition.Overall;
                }

                // A zero result leaves amount and side unset.
                if (transactionForNetting != 0)
                {
                    moduleParameters.Amount = Math.Abs(transactionForNetting);
                    moduleParameters.BuySell = transactionForNetting > 0 ? BuySellType.Buy : BuySellType.Sell;
                }

                instrumentData = _moduleProperties.Instrument;
            }
            else
            {
                using (var instrumentSelectionForm = new Dialogs.InstrumentSelectionForm())
                {
                    instrumentSelectionForm.InstrumentTypes =
                        InstrumentTypes.Cash | InstrumentTypes.Option | InstrumentTypes.Spreadover |
                        InstrumentTypes.Warrant | InstrumentTypes.ContractForCFD |
                        InstrumentTypes.MutuallyExclusive |
                        InstrumentTypes.Future | InstrumentTypes.Bond |
                        InstrumentTypes.SportsBettingEvent |
                        InstrumentTypes.VersusBettingEvent;
                    if (instrumentSelectionForm.ShowDialog(this) == DialogResult.OK)
                    {
                        instrumentData = instrumentSelectionForm.SelectedInstrumentData;
                    }
                }
            }

            if (instrumentData != null)
            {
                if (forceOco)
                {
                    moduleParameters["Mode"] = "OCO";
                }
                moduleParameters.InstrumentPersistDataList.Add(instrumentData.GetPersistData());
                var editModuleName = ModuleNames.GetAddOrderModuleName(instrumentData.Type);
                ((IShell)Shell).LaunchModule(editModuleName, moduleParameters,
                    LaunchState.NewInstance, ModuleStatistics);
            }
        }

        /// <summary>
        /// Duplicates only when exactly one order is selected.
        /// </summary>
        private void DuplicateOrder_Click(object sender, EventArgs e)
        {
            var selectedItems = _orderGridView.SelectedItems;
            if (selectedItems.Count == 1)
            {
                IOpenOrdersModelItem orderModelItem = selectedItems[0];
                CloneOrder(orderModelItem);
            }
        }

        /// <summary>
        /// Opens a prefilled add/edit module with the order's account, instrument, amount, side,
        /// duration and type. Price is copied only for non-market orders, stop-limit price only
        /// when the type has all StopLimit bits, expiry only for GoodTillDate, and trailing values
        /// only for trailing stops. Algorithmic orders are not cloned.
        /// </summary>
        private void CloneOrder(IOpenOrdersModelItem modelItem)
        {
            if (modelItem.OrderType.IsAlgorithmicOrder())
            {
                return;
            }
            var editModuleName = ModuleNames.GetAddEditOrderModuleName(modelItem.InstrumentType);
            var moduleParameters = new ModuleParameters();
            moduleParameters.Account = modelItem.AccountID;
            moduleParameters.Instruments.Add(modelItem.InstrumentData);
            moduleParameters.Amount = modelItem.Amount;
            moduleParameters.BuySell = modelItem.BuySell;
            moduleParameters.OrderDuration = modelItem.Duration;
            moduleParameters.OrderType = modelItem.OrderType;
            // Allocation data is copied only when the order has an allocation key.
            if (modelItem.AllocationKey != null)
            {
                moduleParameters.AllocationParameters.AllocationKeyId = modelItem.AllocationKey.Id;
                moduleParameters.AllocationParameters.PositionBuildUp = modelItem.PositionBuildUp;
            }

            if (modelItem.OptionOpenCloseType.HasValue)
            {
                moduleParameters.OpenClose = modelItem.OptionOpenCloseType.Value;
            }

            if (modelItem.Price != null && !Mits2.Communication.Clients.TradeHelper.IsMarketOrder(modelItem.OrderType))
            {
                moduleParameters.OrderPrice = modelItem.Price.Value;
            }

            if ((modelItem.OrderType & OrderType.StopLimit) == OrderType.StopLimit)
            {
                moduleParameters.StopLimitPrice = modelItem.StopLimitPrice;
            }

            if (modelItem.Duration == DurationType.GoodTillDate)
            {
                moduleParameters.OrderExpiryDate = modelItem.ExpiryDate;
            }

            if((modelItem.OrderType & Mits2.Communication.OrderType.TrailingStop) == Mits2.Communication.OrderType.TrailingStop)
            {
                moduleParameters.TrailingStopPriceDifference = modelItem.TrailingStopPriceDifference;
                moduleParameters.TrailingStopPriceChangeThreshold = modelItem.TrailingStep;
            }

            LaunchModule(editModuleName, moduleParameters);
        }

        /// <summary>
        /// Cancels the selected orders, plus all legs of any selected linked strategy, through the
        /// cancel module.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            LaunchModuleForSelected("Trade.All.CancelOrders");
        }

        /// <summary>
        /// Same selection handling as Cancel, sent to the change-to-market module.
        /// </summary>
        private void ChangeToMarketOrder_Click(object sender, EventArgs e)
        {
            LaunchModuleForSelected("Trade.All.ChangeToMarketOrders");
        }

        /// <summary>
        /// Editable selections are one order, a related set (AreOrdersRelated) or a linked group;
        /// in each case the first selected item is opened.
        /// </summary>
        private void Change_Click(object sender, EventArgs e)
        {
            System.Collections.Generic.List<IOpenOrdersModelItem> selectedItems = _orderGridView.SelectedItems;
            if (selectedItems.Count == 1 || AreOrdersRelated(selectedItems) || AreOrdersLinked(selectedItems))
            {
                IOpenOrdersModelItem orderModelItem = selectedItems[0];
                ChangeOrder(orderModelItem);
            }
        }

        /// <summary>
        /// Returns without launching for exit-correlated orders, grouped allocation keys,
        /// algorithmic and non-modifiable orders. A non-working order is edited through its
        /// RelatedOrderId, and the link id and type travel with the parameters.
        /// </summary>
        private void ChangeOrder(IOpenOrdersModelItem modelItem)
        {
            if ((modelItem.CorrelationType & CorrelationTypes.Exit) != 0)
            {
                return;
            }
            if ((modelItem.AllocationKey != null) && (modelItem.AllocationKey.Status == AllocationKeyStatus.Grouped))
            {
                return;
            }
            if (modelItem.OrderType.IsAlgorithmicOrder())
            {
                return;
            }
            if (!modelItem.Modifiable)
            {
                return;
            }
            int modifyId = modelItem.OrderId;
            if (modelItem.IsNonWorkingOrder)
            {
                modifyId = modelItem.RelatedOrderId;
            }
            var editModuleName = ModuleNames.GetEditOrderModuleName(modelItem.OrderInfo);
            var moduleParameters = new ModuleParameters();
            moduleParameters.LinkId = modelItem.LinkId;
            moduleParameters.LinkType = modelItem.LinkType;
            moduleParameters.OrderIds.Add(modifyId);
            moduleParameters.Account = modelItem.AccountID;
            moduleParameters.Instruments.Add(modelItem.InstrumentData);
            LaunchModule(editModuleName, moduleParameters);
        }

        /// <summary>
        /// Picking a client only records the client id in the properties.
        /// </summary>
        private void ClientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
        }

        /// <summary>
        /// Ignored until accounts are loaded. When the client changes the list is emptied first, so
        /// the old client's orders are not shown while the new subscription loads. The properties
        /// then record client, account and group (-3 when the selection is not a group, the value
        /// SetupAccounts treats as none), and the module resubscribes and rebuilds without
        /// highlighting.
        /// </summary>
        private void ClientAccountSelector_AccountSelected(object sender, EventArgs e)
        {
            if (_accountsAndClientsInitialialized == false)
            {
                return;
            }

            if (_moduleProperties.ClientId != _clientAccountSelector.SelectedClientId)
            {
                _openOrdersList.Update(null, false);
            }

            ShellHideMessage();
            _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
            _moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
            _moduleProperties.AccountGroupId = _clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : -3;
            UpdateAccountColumnState();
            Subscribe();
            RefreshView(false);
            UpdateCaption();
        }

        /// <summary>
        /// Fires every 1000 ms while armed. Starting from 6, the ticks show (5) down to (0); the
        /// next tick reaches -1 and disarms. While armed, Cancel All is enabled only if trading is
        /// enabled.
        /// </summary>
        private void CancelAllTimer_Tick(object sender, EventArgs e)
        {
            _enableCancelAllCountdown--;
            if (_enableCancelAllCountdown < 0)
            {
                // Shouldn't get called concurrently, but kill the timer just in case
                StopEnableCancelAllCountdown();
                return;
            }

            _btnCancelAll.Enabled = Shell.IsTradingEnabled;
            _btnCancelAll.Text = _enableCancelAllBaseText + " (" + _enableCancelAllCountdown + ")";
        }

        /// <summary>
        /// Arms Cancel All: disables the arming button, shows the wait text on dark red and starts
        /// the countdown; Cancel All itself becomes clickable only on the first tick.
        /// </summary>
        private void EnableCancelAll_Click(object sender, EventArgs e)
        {
            if (_btnEnableCancelAll.Enabled == false)
            {
                return;
            }

            _btnEnableCancelAll.Enabled = false;
            _enableCancelAllCountdown = 6; // Last 5 seconds
            _btnCancelAll.Text = Strings.Wait;
            _btnCancelAll.BackColor = Color.DarkRed;
            _btnCancelAll.ForeColor = Color.White;
            _btnCancelAll.FlatStyle = FlatStyle.Standard;
            _cancelAllTimer.Enabled = true;
        }

        /// <summary>
        /// Disarms before launching, so one arming allows only one Cancel All.
        /// </summary>
        private void CancelAll_Click(object sender, EventArgs e)
        {
            StopEnableCancelAllCountdown();
            CancelAllOrders();
        }

        private void Close_Click(object sender, EventArgs e)
        {
            ShellKillMe();
        }

        /// <summary>
        /// Resubscribes; for the same client it requests the list again without unsubscribing.
        /// </summary>
        private void Refresh_Click(object sender, EventArgs e)
        {
            Subscribe();
        }

        private void OrderGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtonEnabledState();
        }

        /// <summary>
        /// Mirrors every grid layout change into the properties for persistence.
        /// </summary>
        private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
        {
            _moduleProperties.GridViewState = _orderGridView.GetGridState();
        }

        /// <summary>
        /// A font change from the grid is stored as a specific font.
        /// </summary>
        private void CurrentFontChanged(object sender, EventArgs e)
        {
            if (_orderGridView.CurrentFont != null)
            {
                _moduleProperties.FontConfiguration = FontConfiguration.FromFont(_orderGridView.CurrentFont,
                    true);
            }
        }
        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// The instrument filter is tied to the related-orders layout; both come from bit 1 of
        /// ConfigMode.
        /// </summary>
        private bool UseInstrumentFilter
        {
            get
            {
                return UseRelatedOrdersLayout;
            }
        }

        /// <summary>
        /// Example: ConfigMode 3 turns the layout on, 2 leaves it off.
        /// </summary>
        private bool UseRelatedOrdersLayout
        {
            get
            {
                return (ModuleItem.ConfigMode & 1) == 1;
            }
        }

        /// <summary>
        /// Launches the cancel module with every open order of the subscribed client; only in
        /// related-orders layout are they first narrowed by the selector and instrument filter,
        /// otherwise no account filter is applied here.
        /// </summary>
        private void CancelAllOrders()
        {
            var moduleParameters = new ModuleParameters();
            IEnumerable<OrderInfo> orders = _positionsAndOrdersCache.GetOrderInfoList(_lastSubscribedClientId, true, null, InstrumentTypes.None);
            if (UseRelatedOrdersLayout)
            {
                orders = FilterOrdersForClientAndAccount(orders);
            }
            foreach (OrderInfo orderInfo in orders)
            {
                moduleParameters.OrderIds.Add(orderInfo.OrderId);
            }
            moduleParameters.Account = _clientAccountSelector.SelectedAccountId;
            LaunchModule("Trade.All.CancelOrders", moduleParameters);
        }

        /// <summary>
        /// Resets Cancel All to its idle look and disables it, then lets UpdateButtonEnabledState
        /// decide the buttons again. The timer is stopped before that call because the arming
        /// button stays disabled while the timer runs.
        /// </summary>
        private void StopEnableCancelAllCountdown()
        {
            _enableCancelAllCountdown = 0;
            _cancelAllTimer.Enabled = false;
            _btnCancelAll.Enabled = false;
            _btnCancelAll.BackColor = _btnEnableCancelAll.BackColor;
            _btnCancelAll.ForeColor = _btnEnableCancelAll.ForeColor;
            _btnCancelAll.Text = _enableCancelAllBaseText;
            _btnCancelAll.FlatStyle = FlatStyle.System;
            UpdateButtonEnabledState();
        }

        /// <summary>
        /// Two orders are related when each names the other as related or second-related order.
        /// Three are related when order 0 is referenced by orders 1 and 2 and order 1 by order 2,
        /// through either related field, so the result depends on selection order. Example: ids 10
        /// and 11, where 10's RelatedOrderId is 11 and 11's is 10, pass.
        /// </summary>
        private bool AreOrdersRelated(List<IOpenOrdersModelItem> orders)
        {
            if (orders.Count <= 1 || orders.Count > MaxRelatedItems)
            {
                return false;
            }

            switch (orders.Count)
            {
                case 2:
                    bool isOnePrimary = orders[0].OrderId == orders[1].RelatedOrderId &&
                                        orders[0].RelatedOrderId == orders[1].OrderId;
                    bool isSecondaryPrimary = orders[0].OrderId == orders[1].RelatedSecondOrderId &&
                                              orders[0].RelatedSecondOrderId == orders[1].OrderId;

                    return isOnePrimary || isSecondaryPrimary;

                case 3:
                    if (orders[0].OrderId == orders[1].RelatedOrderId ||
                        orders[0].OrderId == orders[1].RelatedSecondOrderId)
                    {
                        if (orders[1].OrderId == orders[2].RelatedOrderId ||
                            orders[1].OrderId == orders[2].RelatedSecondOrderId)
                        {
                            return orders[0].OrderId == orders[2].RelatedOrderId ||
                                   orders[0].OrderId == orders[2].RelatedSecondOrderId;
                        }
                    }
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True when all orders share one non-zero LinkId; null or empty gives false.
        /// </summary>
        private static bool AreOrdersLinked(List<IOpenOrdersModelItem> orders)
        {
            if (orders == null || orders.Count == 0)
            {
                return false;
            }

            var linkId = orders[0].LinkId;
            return linkId != 0 && orders.All(o => o.LinkId == linkId);
        }

        /// <summary>
        /// Recomputes every button from trading state, selection and layout; called on selection
        /// changes, logon, trading-status changes and after the countdown stops.
        /// </summary>
        private void UpdateButtonEnabledState()
        {
            _btnRefresh.Enabled = true;
            // Arming is blocked for multi-client views and while a countdown runs.
            _btnEnableCancelAll.Enabled = Shell.IsTradingEnabled &&
                _orderGridView.MultiClient == false && !_cancelAllTimer.Enabled;

            if (HasSelection)
            {
                var selectedItems = _orderGridView.SelectedItems;

                //order is 'edit-able' if it is the master in a related set or if it is a single order; and... 
                //1) it isn't the in the grid as a leg of a strategy order
                //2) it isn't an allocation key
                //3) it isn't a strategy order

                _btnChange.Enabled = HasUserModifiableSelection &&
                    !string.IsNullOrEmpty(ModuleNames.GetEditOrderModuleName(selectedItems[0].OrderInfo)) &&
                    (AreOrdersRelated(selectedItems) || selectedItems.Count == 1 || AreOrdersLinked(selectedItems));
                _btnChangeToMarketOrder.Enabled = HasSelectionThatCanBeChangedToMarketOrder;
                _btnCancelOrder.Enabled = HasUserCancelableSelection;
                _btnDuplicateOrder.Enabled = selectedItems.Count == 1 &&
                    !string.IsNullOrEmpty(ModuleNames.GetAddEditOrderModuleName(selectedItems[0].InstrumentType)) &&
                    selectedItems[0].OrderType.IsAlgorithmicOrder() == false;
            }
            else
            {
                _btnChange.Enabled = false;
                _btnChangeToMarketOrder.Enabled = false;
                _btnCancelOrder.Enabled = false;
                _btnDuplicateOrder.Enabled = false;
            }

            // In related-orders layout Create needs a valid non-forward filter instrument, OCO
            // needs an instrument that supports OCO relations, and Cancel All is enabled whenever
            // any item is listed, with the arming button hidden.
            if (UseRelatedOrdersLayout)
            {
                _btnCreate.Enabled = _moduleProperties.Instrument.IsValid &&
                    (_moduleProperties.Instrument.Type != InstrumentTypes.Forward);
                _btnCreateOco.Enabled = _moduleProperties.Instrument.IsValid &&
                    (_moduleProperties.Instrument.GetOrderRelationTypes() & OrderRelationTypes.OCO) == OrderRelationTypes.OCO;

                _btnEnableCancelAll.Visible = false;
                _btnCancelAll.Enabled = _openOrdersList.AllItems.Any();
                _btnClose.Enabled = true;
                _btnClose.Visible = true;
            }
            else
            {
                _btnCreate.Enabled = true;
                _btnCreateOco.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the account column when the user has several accounts and views all of them or a
        /// group. BlockTradingAccount is then set if any of the selector's accounts is an
        /// allocation account; otherwise it follows the single selected account.
        /// </summary>
        private void UpdateAccountColumnState()
        {
            var accountColumnVisible = _clientAccountSelector.IsMultipleAccounts && (_clientAccountSelector.AllAccountsSelected ||
                (_clientAccountSelector.SelectedAccount != null && _clientAccountSelector.SelectedAccount.IsGroup));
            _orderGridView.GridView.SetDynamicColumnVisibility(OpenOrdersGridColumn.Account.ToString(), accountColumnVisible);
            if (accountColumnVisible)
            {
                _orderGridView.BlockTradingAccount = _clientAccountSelector.Accounts.FirstOrDefault(a=>a.IsAllocationAccount) != null;
            }
            else
            {
                _orderGridView.BlockTradingAccount = _clientAccountSelector.SelectedAccount != null &&
                    _clientAccountSelector.SelectedAccount.IsAllocationAccount;
            }
        }

        /// <summary>
        /// Builds the window caption: an instrument prefix in filter mode (with the forward date
        /// for forwards), the module name, order counts unless suspended, the selected account when
        /// there are several, and for IB clients the selected client's id and name.
        /// </summary>
        private void UpdateCaption()
        {
            string caption = "";

            if (UseInstrumentFilter)
            {
                if (_moduleProperties.Instrument.Type == InstrumentTypes.Forward)
                {
                    caption += string.Format(Strings.InstrumentFilterCaption3,
                        UIHelper.GetInstrumentSmartDisplayText(_moduleProperties.Instrument),
                        StringHelper.GetString(_moduleProperties.Instrument.Type),
                        Formatting.FormatDate(_moduleProperties.ForwardDate, DateTimeFormatFlags.DateOnly));
                }
                else
                {
                    caption += string.Format(Strings.InstrumentFilterCaption2,
                        UIHelper.GetInstrumentSmartDisplayText(_moduleProperties.Instrument),
                        StringHelper.GetString(InstrumentData.GetInstrumentCategory(_moduleProperties.Instrument.Type)));
                }
            }

            caption += ModuleItem.DisplayName;
            if (!ModuleIsSuspended)
            {
                // Counts only plain order items, not link items, against the grid's displayed
                // rows; equal counts use the one-number format, otherwise both numbers are shown.
                var orderListCount = _openOrdersList.AllItems.OfType<OpenOrdersModelItem>().Count();
                var orderCount = _orderGridView.DisplayRowCount;
                
                if (orderListCount == orderCount)
                {
                    caption += string.Format(Strings.CountFilterCaption1, orderListCount);
                }
                else
                {
                    caption += string.Format(Strings.CountFilterCaption2, orderCount, orderListCount);
                }
            }

            if (_clientAccountSelector.IsMultipleAccounts)
            {
                caption += string.Format(Strings.AccountFilterCaption1,
                    StringHelper.GetString(_clientAccountSelector.SelectedAccount));
            }

            if (_clientInformation != null && _clientInformation.ClientInfo != null &&
                _clientInformation.ClientInfo.ClientType == ClientTypes.IB && !ModuleIsSuspended)
            {
                var clientId = _clientAccountSelector.SelectedClientId;
                if (clientId != -1)
                {
                    caption += string.Format(Strings.ClientFilterCaption2, clientId,
                        _clientInformation.GetClient(clientId).Name);
                }
            }

            ShellSetCaption(caption);
        }
        /// <summary>
        /// Applies panel visibility, font, layout and highlighting from the properties to the grid.
        /// The header panel is set only once the selector is initialized; RefreshView sets it later
        /// otherwise.
        /// </summary>
        private void InitializeFromModuleProperties()
        {
            if (_clientAccountSelector.IsInitialized)
            {
                _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            }
            bottomPanel.Visible = _moduleProperties.ButtonPanelVisible;
            _orderGridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
            if (_moduleProperties.GridViewState != null)
            {
                _orderGridView.SetGridState(_moduleProperties.GridViewState);
            }
            _orderGridView.HighlightDuration = _moduleProperties.HighlightDuration;
            _orderGridView.HighlightFade = _moduleProperties.HighlightFade;
        }

        /// <summary>
        /// On first use initializes the selector with the saved account, client and group; later
        /// calls restore the selection by precedence: account, then group (-3 meaning none), then
        /// client (-1 meaning none). Client and account refreshes are requested each time, and
        /// their callbacks set the readiness flags Subscribe waits for.
        /// </summary>
        private void SetupAccounts()
        {
            _clientInformation.AllocationKeysUpdated += ClientInformation_AllocationKeyListUpdated;

            if (_clientAccountSelector.IsInitialized == false)
            {
                _clientAccountSelector.EnableGroupSelection = true;
                _clientAccountSelector.EnableTrialGroupSelection = true;
                _clientAccountSelector.EnableIndividuallyMarginedGroupSelection = true;
                _clientAccountSelector.AccountSelected += ClientAccountSelector_AccountSelected;
                _clientAccountSelector.ClientSelected += ClientAccountSelector_ClientSelected;
                _clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.None,
                    _moduleProperties.Account, _moduleProperties.ClientId,
                    _moduleProperties.AccountGroupId);
            }
            else
            {
                if (!string.IsNullOrEmpty(_moduleProperties.Account))
                {
                    _clientAccountSelector.SetSelectedAccountId(_moduleProperties.Account, false);
                }
                else if (_moduleProperties.AccountGroupId != -3)
                {
                    _clientAccountSelector.SetSelectedAccountGroupId(_moduleProperties.AccountGroupId, _moduleProperties.ClientId);
                }
                else if (_moduleProperties.ClientId != -1)
                {
                    _clientAccountSelector.SetSelectedClientId(_moduleProperties.ClientId);
                }
            }

            _clientInformation.RefreshClients(ClientInformation_ClientsUpdated);
            _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
        }

        /// <summary>
        /// Applies the client's netting mode on every clients reply, rebuilding the view when it is
        /// not the first reply. The first reply also sets MultiClient for IB clients, sets the last
        /// readiness flag and then tries to subscribe.
        /// </summary>
        private void InitializeClientType()
        {
            if (_clientInformation != null && _clientInformation.ClientInfo != null)
            {
                _orderGridView.NettingMode = _clientInformation.ClientInfo.NettingMode;
                if (_clientTypeInitialized)
                {
                    RefreshView(false);
                }
            }

            if (_clientTypeInitialized == false)
            {
                if (_clientInformation != null && _clientInformation.ClientInfo != null)
                {
                    _orderGridView.MultiClient = (_clientInformation.ClientInfo.ClientType == ClientTypes.IB);
                }
                _clientTypeInitialized = true;
                Subscribe();
            }
        }

        /// <summary>
        /// Null, empty, or containing any OCO, strategy or position-attached stop order makes the
        /// selection ungroupable.
        /// </summary>
        private bool IsSelectionCustomGroupable(List<IOpenOrdersModelItem> list)
        {
            var selectionIsGroupable = list != null;
            if (selectionIsGroupable)
            {
                if (list.Count > 0)
                {
                    foreach (IOpenOrdersModelItem item in list)
                    {
                        if (item.OrderRelation == OpenOrderRelation.OCO ||
                            item.OrderRelation == OpenOrderRelation.Strategy ||
                            (item.OrderRelation == OpenOrderRelation.Position &&
                            Mits2.Communication.Clients.TradeHelper.IsStopOrder(item.OrderType)))
                        {
                            selectionIsGroupable = false;
                            break;
                        }
                    }
                }
                else 
                {
                    selectionIsGroupable = false;
                }
            }
            return selectionIsGroupable;
        }

        private void GroupProcessingNotificationCallback()
        {
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.GroupProcessing));
        }
        #endregion

        #region Persistence of related order groups
        /// <summary>
        /// Maps each user group name, compared without case, to the order ids of its items; the
        /// foreach casts every group item to OpenOrdersModelItem.
        /// </summary>
        private Dictionary<string, List<int>> GetUserGroupToRelatedItemIdMap()
        {
            var userGroupToRelatedItemIdMap = new Dictionary<string, List<int>>(StringComparer.InvariantCultureIgnoreCase);
            List<string> userGroups = _orderGridView.GridView.ViewModel.GetAllUserGroupNames();
            foreach (string userGroup in userGroups)
            {
                var relatedIdItems = new List<int>();
                List<object> relatedItems = _orderGridView.GridView.ViewModel.GetAllItemsInGroup(userGroup);
                foreach (OpenOrdersModelItem relatedItem in relatedItems)
                {
                    relatedIdItems.Add(relatedItem.OrderId);
                }
                userGroupToRelatedItemIdMap.Add(userGroup, relatedIdItems);
            }
            return userGroupToRelatedItemIdMap;
        }

        private void SetUserGroupToRelatedItemIdMap(Dictionary<string, List<string>> map)
        {
            foreach (KeyValuePair<string, List<string>> groupMap in map)
            {
                _orderGridView.GridView.ViewModel.AddItemIdsToUserGroup(groupMap.Value, groupMap.Key, false);
            }
        }

        /// <summary>
        /// Separators for the groups-map string written by SaveGroupsMap and parsed by
        /// LoadGroupsMap; changing any of them makes maps saved earlier parse differently.
        /// </summary>
        private static class PrivateConsts
        {
            // Key for persistence of groups map
            public const string GroupsMapKey = "GroupsMap";

            // Used for persistence of groups map
            public const string TokensSeparator = "\0x1";

            // Used for persistence of groups map
            public const string NameValuesSeparator = "\0x2";

            // Used for persistence of groups map
            public const string ValuesSeparator = "\0x3";
        }

        /// <summary>
        /// Parses the groups map: split by TokensSeparator into entries, each split by
        /// NameValuesSeparator into a name and an id list, ids split by ValuesSeparator. Entries
        /// without a name or without ids are dropped, and a read failure is logged and yields an
        /// empty map. Names are trimmed and compared ignoring case, so a repeated name makes Add
        /// throw.
        /// </summary>
        private static Dictionary<string, List<string>> LoadGroupsMap(IPersistedDataGetter data)
        {
            var groupToItemIdsMap = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            var savedGroupsMap = string.Empty;
            try
            {
                savedGroupsMap = data.GetValue(PrivateConsts.GroupsMapKey);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Failed to read groups mapping data for the OpenOrders module from workspace. Exception occured: {0}.", ex.Message);
            }

            if (!string.IsNullOrEmpty(savedGroupsMap))
            {
                string[] nameValuePairs = savedGroupsMap.Split(new string[] { PrivateConsts.TokensSeparator }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string nameValuePair in nameValuePairs)
                {
                    List<string> valuesList = null;
                    string name = null;

                    string[] nameValuePairTokens = nameValuePair.Split(new string[] { PrivateConsts.NameValuesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    if (nameValuePairTokens.Length > 1)
                    {
                        string[] valuesTokens = nameValuePairTokens[1].Split(new string[] { PrivateConsts.ValuesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                        if (valuesTokens.Length > 0)
                        {
                            name = nameValuePairTokens[0].Trim();
                            valuesList = new List<string>(valuesTokens);
                        }
                    }

                    if (valuesList != null && !string.IsNullOrEmpty(name))
                    {
                        groupToItemIdsMap.Add(name, valuesList);
                    }
                }
            }
            return groupToItemIdsMap;
        }

        /// <summary>
        /// Writes each group as name, NameValuesSeparator, ids joined by ValuesSeparator, then
        /// TokensSeparator. Example: group Hedge with ids 5 and 7 becomes Hedge,
        /// NameValuesSeparator, 5, ValuesSeparator, 7, TokensSeparator. A group with no ids is
        /// written but dropped by LoadGroupsMap.
        /// </summary>
        private static void SaveGroupsMap(Dictionary<string, List<int>> groupsMap, IPersistedDataSetter data)
        {
            var serializedGroupMap = string.Empty;
            foreach (KeyValuePair<string, List<int>> groupToItemIdsPair in groupsMap)
            {
                var valuesArray = new string[groupToItemIdsPair.Value.Count];
                groupToItemIdsPair.Value.ConvertAll(o => o.ToString()).CopyTo(valuesArray, 0);
                string serializedValues = string.Join(PrivateConsts.ValuesSeparator, valuesArray);
                serializedGroupMap += string.Format("{0}{1}{2}{3}", groupToItemIdsPair.Key, PrivateConsts.NameValuesSeparator, serializedValues, PrivateConsts.TokensSeparator);
            }

            data.SetValue(PrivateConsts.GroupsMapKey, serializedGroupMap);
        }
        #endregion
    }
}
