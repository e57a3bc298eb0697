/*
 * Shows the closed positions (netting details) of the client or account picked in a selector as a
 * grid module, with context-menu actions, CSV export, printing and persisted user groups.
 * ModuleInitialize gets the cache services, loads the saved properties and starts the account
 * selector, then asks the client-information service for clients and accounts. Those callbacks set
 * the readiness flags that let Subscribe request positions and netting details from the
 * positions-and-orders cache. Each cache callback ORs a bit into a shared status, and once both
 * bits are set a debounce timer runs RefreshView, which filters, converts and pushes rows into the
 * list. Subscription failures start an error timer that calls RefreshAll again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Modules.OpenPositionDetailsComponents;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Provides a list of closed Positions in a grid format.
	/// </summary>
	public class ClosedPositions : ModulePlugIn
	{
		/// <summary>
		/// Shortcut to the shared resource handler, used only for icon lookups while building the
		/// context menu.
		/// </summary>
		private static ResourceHandler Resources => ClientStation.Resources;
		#region Fields

        /// <summary>
        /// Debounce delay RefreshViewSafe uses for refreshes caused by cache callbacks, so updates
        /// that arrive close together lead to one grid rebuild. It overwrites the designer's 2000
        /// ms interval before every start.
        /// </summary>
        private const int GridRefreshWaitingPeriod      = 1000;     // wait for adjacent events for this period
        /// <summary>
        /// Shorter delay RefreshViewSafe uses when the refresh is forced, as after a new account
        /// selection, so the user sees the new data almost at once.
        /// </summary>
        private const int GridRefreshShortWaitingPeriod = 50;       // wait for adjacent events for this period (when refreshing initiated by user)

		private IClientInformation                            _clientInformation;
		private IPositionsAndOrdersCache                      _positionsAndOrdersCache;

        private readonly PrintHelper                          _printHelper;

		/// <summary>
		/// Set by InitializeAccountsAndClientFilter and never cleared. Together with
		/// _clientTypeInitialized and the selector's IsInitialized it gates Subscribe, and
		/// AccountSelected events are ignored until it is true.
		/// </summary>
		private bool                                          _accountsAndClientFilterInitialialized  = false;
        /// <summary>
        /// Set once by InitializeClientType after the client list first arrives; the second
        /// readiness condition for Subscribe.
        /// </summary>
        private bool                                          _clientTypeInitialized                  = false;
		/// <summary>
		/// Client id of the active cache subscription, or -1 when none is active. Subscribe
		/// compares it with the newly chosen client to decide whether the old subscription must be
		/// dropped first, and Unsubscribe resets it to -1.
		/// </summary>
		private int                                           _lastSubscribedClientId                 = -1;

        /// <summary>
        /// Maps a netting detail's ItemId to its resolved InstrumentData, so each key is looked up
        /// in Shell.Instruments only once across repeated refreshes.
        /// </summary>
        private readonly Dictionary<string, InstrumentData>   _closedPositionInstrumentDataCache      = new Dictionary<string, InstrumentData>();

        private readonly ClosedPositions.ModuleProperties     _moduleProperties;
        private readonly ClosedPositionsList                  _positionsList;

        /// <summary>
        /// Bit set of the cache callbacks received since the last Subscribe. Subscribe resets it to
        /// None and the two cache callbacks OR in their flags; ReadyForGridRefresh compares it with
        /// EverythingUpdated.
        /// </summary>
        private OrdersPositionsCacheUpdateEventTypes          _ordersPositionsCacheUpdateStatus;        
        /// <summary>
        /// The one open details popup, or null. ShowPositionDetails refuses to open a second one,
        /// and PositionDetailsForm_FormClosed clears the field.
        /// </summary>
        private PositionDetailsForm                           _positionDetailsForm;

        /// <summary>
        /// Turns an incoming Account notification into a selection of that account id in the
        /// selector, which then raises AccountSelected and resubscribes.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<Account>   _accountNotifier;

		#endregion

        public ClosedPositions()
        {
            // Must run first, because the grid view, selector, panels and timers used below are
            // all created here.
            InitializeComponent();

            _printHelper = new PrintHelper();
            _moduleProperties = new ModuleProperties(this);
            _positionsList = new ClosedPositionsList();
            // The grid reads its rows from this list, so later _positionsList.Update calls are
            // what refresh the display.
            _positionsGridView.NettingDetailsList = _positionsList;
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(account => _clientAccountSelector.SetSelectedAccountId(account.AccountId));
        }


        #region Controls

        private System.ComponentModel.IContainer components;

        private Panel                                         _pnlBottom;
        private TableLayoutPanel tableLayoutPanel;
        private FilterAndHighlightControl _filterHighlightControl;
        private Button                                        _btnExportAllToExcel;
        private ClientAccountSelector                         _clientAccountSelector;
        private ClosedPositionsGridView                     _positionsGridView;
        private Timer                                         _gridRefreshTimer;
        private Button                                        _btnRefresh;
        private Timer                                         _errorRefreshTimer;
        private FlowLayoutPanel                               _pnlHeader;

        #endregion
		

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // Teardown runs only when disposing and when the designer container exists. It
            // detaches the event handlers attached in ModuleInitialize and SetupAccounts, then
            // removes this module's registrations from both services before disposing them.
            if (disposing && (components != null))
            {
                components.Dispose();

                if (_positionsGridView != null)
                {
                    _positionsGridView.PersistenceStateChanged -= StatefulControl_PersistenceStateChanged;
                }

                if (_clientAccountSelector != null)
                {
                    _clientAccountSelector.AccountSelected -= ClientAccountSelector_AccountSelected;
                }

                if (_clientInformation != null)
                {
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    // Clearing the fields lets the null checks in RefreshView, UpdateCaption and
                    // Unsubscribe skip the disposed services.
                    _clientInformation = null;
                }
                if (_positionsAndOrdersCache != null)
                {
                    _positionsAndOrdersCache.UnsubscribeAll(this);
                    _positionsAndOrdersCache.Dispose();
                    _positionsAndOrdersCache = null;
                }
            }

            base.Dispose(disposing);
        } 
        #endregion
        

        protected override void ModuleInitialize()
        {
			// Both services must be fetched before SetupAccounts, which passes _clientInformation
			// to the selector and calls its refresh methods.
			_positionsAndOrdersCache = this.ServiceProvider.GetService<IPositionsAndOrdersCache> ();
			_clientInformation       = this.ServiceProvider.GetService<IClientInformation> ();
			
            // After each list update the handler stamps every item with the current all-accounts
            // mode.
            _positionsList.ListChanged += PositionsList_ListChanged;

            // Notifications stay off while the saved parameters are imported and applied, and are
            // switched back on only after all setup steps.
            _moduleProperties.EnableNotify = false;
            _moduleProperties.ImportParameters(Parameters);

            // The instrument handler is given to the grid before Initialize, so the grid has it
            // when it sets itself up.
            _positionsGridView.ProvideInstrumentHandler(Shell.Instruments);
            _positionsGridView.Initialize();

            InitializeFromModuleProperties();
			
            SetupAccounts();

            // Grid event handlers are attached only after InitializeFromModuleProperties has
            // applied the saved grid state. Anything the grid raises while that state is restored
            // therefore does not reach these handlers or write back into _moduleProperties.
            _positionsGridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            _positionsGridView.ContextMenuNeeded += ContextMenuNeeded;
            _positionsGridView.ItemButtonClicked += PositionsGridView_ItemButtonClicked;
            _positionsGridView.GridView.ViewModel.ViewModelChanged += ViewModel_ViewModelChanged;

            _moduleProperties.EnableNotify = true;

			UpdateCaption();
        }

        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            // The properties are reset before the new parameters are imported, so values not set
            // in the new parameters do not carry over from the module's earlier use.
            _moduleProperties.ResetParameters();
            _moduleProperties.ImportParameters(parameters);

            InitializeFromModuleProperties();

            // The selector is already initialized at this point, so SetupAccounts takes one of its
            // reselect branches. InitializeAccountsAndClientFilter then runs at once with its flag
            // already true, which resubscribes and schedules a refresh.
            SetupAccounts();
            InitializeAccountsAndClientFilter();

			return true;
        }
        
        /// <summary>
        /// Builds the menu in sections: refresh, show details, module launchers, user grouping,
        /// copy/select/export, and finally settings. Separators are added only between sections
        /// that actually placed items. The grid-specific sections appear only when the menu was
        /// requested by the grid view itself.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            bool thisOrPositionsGrid = sender == _positionsGridView;

            ToolStripMenuItem mnuExport = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);
            ToolStripMenuItem mnuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
            ToolStripMenuItem mnuChooseColumns = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumns_OnClick);
            ToolStripMenuItem mnuFont = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont, null, ContextMenuFont_OnClick);
		    mnuFont.ImageIndex = Resources.GetIconIndex(OtherIcon.Font);
            // The helper gets the current duration and fade state, so the section opens with the
            // grid's present settings.
            ToolStripMenuItem mnuHighlightDuration = ContextMenuHelper.GetHighlightDurationMenuSection(_positionsGridView.HighlightDuration, ContextMenuHighlightDuration_OnClick, _positionsGridView.HighlightFade);
            ToolStripMenuItem mnuShowHeaderPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowHeaderPanel, null, ContextMenuHeaderPanel_OnClick);
            mnuShowHeaderPanel.Checked = _moduleProperties.HeaderPanelVisible;

            ToolStripMenuItem mnuShowButtonPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowButtonPanel, null, ContextMenuButtonPanel_OnClick);
            mnuShowButtonPanel.Checked = _moduleProperties.ButtonPanelVisible;

		    mnuSettings.DropDown.ImageList = menu.ImageList;
            mnuSettings.DropDownItems.AddRange(new ToolStripItem[]
            {
                mnuChooseColumns,
                mnuFont,
                mnuHighlightDuration,
                new System.Windows.Forms.ToolStripSeparator(),
                mnuShowHeaderPanel,
                mnuShowButtonPanel
            });

            // The rows the row-dependent sections act on: the details item, the module launchers
            // and the user grouping section.
            List<ClosedPositionModelItem> highlighted = _positionsGridView.SelectedItemsHighlightedOnly;

            /**********************************************************************************************/

            if (_btnRefresh.Enabled)
            {
                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(_btnRefresh.Text, null, MnuRefresh_Click));
            }

            // Details are offered only for exactly one highlighted row that the grid reports as
            // having details. With two highlighted rows the item is left out.
            if (HasSelection && highlighted.Count == 1 && thisOrPositionsGrid && ClosedPositionsGridView.IsPositionDetailsAvailable(highlighted[0]))
            {
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }

                menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowDetails, Resources.Icons.Images[Resources.GetIconIndex(234)], ContextMenuShowDetails_OnClick));
            }

            /**********************************************************************************************/

            if (menu.Items.Count > 0)
            {
                menu.Items.Add(new ToolStripSeparator());
            }

            /**********************************************************************************************/

            if (thisOrPositionsGrid && highlighted.Count > 0)
            {
                List<InstrumentData> allInstruments = highlighted.ConvertAll(i => i.InstrumentData);

                // Returns how many launcher items were added, so a separator follows only when the
                // section is not empty. The lambda places every instrument's entries after the
                // instrument-specific modules.
                int modulesMenuItems = ContextMenuHelper.AddModulesMenuSection(
                    menu.Items, 
                    menu.ImageList, 
                    allInstruments,
                    ContextMenuModule_OnClick,
                    ModuleItem,
                    (i => ModulePlacementInMenu.AfterInstrumentSpecificModules),
                    false);

                if (modulesMenuItems > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
            }

            /**********************************************************************************************/

            if (_btnRefresh.Enabled && thisOrPositionsGrid)
            {
                // Prevents two separators in a row when the previous section already ended with
                // one.
                if (menu.Items.Count > 0 && !(menu.Items[menu.Items.Count - 1] is ToolStripSeparator))
                {
                    menu.Items.Add(new ToolStripSeparator());
                }

                menu.Items.Add(ContextMenuHelper.GetUserGroupingMenuSection(
                    _positionsGridView.GridView.ViewModel,
                    _positionsGridView.SelectedItemsHighlightedOnly,
                    ContextMenuUserGrouping_OnClick));

                // The new separator goes in only when the grouping section is not the sole item,
                // so a menu never opens with a bare grouping section followed by a separator.
                if (menu.Items.Count > 1)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
            }

            /**********************************************************************************************/

            if (thisOrPositionsGrid)
            {
                mnuExport.DropDown.ImageList = menu.ImageList; 

                ToolStripMenuItem mnuModuleSelectAll = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);
                // Select All is disabled while the list has no items, and Copy and Export Selected
                // are disabled while nothing is selected.
                mnuModuleSelectAll.Enabled = _positionsList.AllItems.Any();

                ToolStripMenuItem mnuModuleCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
                mnuModuleCopy.Enabled = HasSelection;

                ToolStripMenuItem mnuModuleExportSelectedToCSV = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV, null, ContextMenuExportToCSV_OnClick);
                mnuModuleExportSelectedToCSV.Enabled = HasSelection;

                ToolStripMenuItem mnuModuleExportAllToCSV = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV, Resources.GetIcon(84).ToBitmap(), ContextMenuExportAllToCSV_OnClick);

                menu.Items.AddRange(new ToolStripItem[]
                {
                    mnuModuleCopy, new System.Windows.Forms.ToolStripSeparator(),
                    mnuModuleSelectAll, new System.Windows.Forms.ToolStripSeparator(),
                });

                mnuExport.DropDownItems.AddRange(new ToolStripItem[]
                {
                    mnuModuleExportSelectedToCSV,                    
                    mnuModuleExportAllToCSV
                });

                menu.Items.AddRange(new ToolStripItem[]
                {
                    mnuExport, new System.Windows.Forms.ToolStripSeparator()
                });
            }


            // Settings are always appended last, whatever control raised the menu.
            menu.Items.Add(mnuSettings);
        }       
        
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Properties are restored before the group map, and ModulePersistState writes in the
            // reverse order; both use the same data object.
            _moduleProperties.ImportModuleState(data);

            SetUserGroupToRelatedItemIdMap(LoadGroupsMap(data));
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            SaveGroupsMap(GetUserGroupToRelatedItemIdMap(), data);

            _moduleProperties.ExportModuleState(data);
        }

        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // WorkspaceOpeningComplete and LoadUserDefinedSettings both call Subscribe. Subscribe
            // returns early until the selector, the account filter and the client type are
            // initialized, so calling it early is harmless.
            switch (e.EventType)
            {
            case ClientStationEvent.WorkspaceClosing:
                Enabled = false;
                break;
            case ClientStationEvent.WorkspaceOpeningComplete:
                Enabled = true;
                Subscribe();
                break;
            case ClientStationEvent.LoadUserDefinedSettings:
                Subscribe();
                break;
            case ClientStationEvent.ColorsChanged:
                _positionsGridView.GridView.Invalidate();
                break;
            case ClientStationEvent.RefreshSyntheticInstruments:
                // Asks the client-information service to reload allocation data when synthetic
                // instruments are refreshed.
                if (_clientInformation != null)
                {
                    _clientInformation.RefreshAllocationData();
                }
                break;
            case ClientStationEvent.OrderLinkOut:
                // The notification data is handed on only after an as-cast to Account.
                if (_accountNotifier != null)
                {
                    _accountNotifier.HandleNotification(e.Data as Account);
                }
                break;
            }
        }

        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            _positionsGridView.GridView.Invalidate();
        }

        protected override void ModuleSuspend()
        {
            // Dropping the subscriptions also stops both timers. UpdateCaption then leaves out the
            // row counts, because it checks ModuleIsSuspended.
            Unsubscribe();
            UpdateCaption();
        }

        protected override void ModuleResume()
        {
            Subscribe();
            UpdateCaption();
        }

        public override void ModulePrint()
        {
            // Print and preview both use the grid's HTML export view, so they show what the grid
            // currently displays.
            _printHelper.Print(Shell, ModuleDisplayName, _positionsGridView.GetGridExportViewForHTML());
        }

        public override void ModulePrintPreview()
        {
            _printHelper.PrintPreview(Shell, ModuleDisplayName, _positionsGridView.GetGridExportViewForHTML());
        }

		#region Non-Event Methods
        /// <summary>
        /// True only after all three initialization steps have completed; until then Subscribe does
        /// nothing.
        /// </summary>
        private bool ReadyForSubscription
        {
            get
            {
                return _clientAccountSelector.IsInitialized
                    && _accountsAndClientFilterInitialialized
                    && _clientTypeInitialized;
            }
        }

        /// <summary>
        /// The status is only ever ORed with PositionsUpdated (4) and NettingDetailsUpdated (16),
        /// so it equals EverythingUpdated (20) only once both callbacks have arrived since the last
        /// Subscribe. Example: positions arrive first, status 4, not ready; netting details follow,
        /// status 20, ready.
        /// </summary>
        private bool ReadyForGridRefresh
        {
            get { return (_ordersPositionsCacheUpdateStatus == OrdersPositionsCacheUpdateEventTypes.EverythingUpdated); }
        }

        private void OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes eventType)
        {
            // OR keeps the earlier bits, so a repeated callback of one kind never completes the
            // set alone.
            _ordersPositionsCacheUpdateStatus |= eventType;
        }

        /// <summary>
        /// Requests position and netting-detail data for the current selection, with the callbacks
        /// that drive grid refreshes. It returns early until ready, after disposal or while
        /// suspended.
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

            int clientId;

            // Picks the client to subscribe for: the explicitly selected client, else the client
            // of the selected account, else the logged-in connection's client.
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

            // When the client changes, the old subscriptions are dropped first. Unsubscribe sets
            // _lastSubscribedClientId to -1, and it is then set to the new id on the next line.
            if ((_lastSubscribedClientId != -1) && (clientId != _lastSubscribedClientId))
            {
                Unsubscribe();
            }

            _lastSubscribedClientId = clientId;

            // Cleared so the grid waits for both callbacks from this new subscription before it
            // refreshes.
            _ordersPositionsCacheUpdateStatus = OrdersPositionsCacheUpdateEventTypes.None;

            // --- Position Data ---
            CacheResult positionsRetrievalResult = _positionsAndOrdersCache.RefreshPositionsList(
                _clientAccountSelector.SelectedAccount,
                PositionsAndOrdersCache_PositionsCacheUpdated,
                null,
                false,
                _lastSubscribedClientId);

            // handle the results
            switch (positionsRetrievalResult)
            {
                // Only error-type results are handled; every other result falls through with no
                // action. The error path shows a warning, logs, and starts the error timer, whose
                // tick calls RefreshAll after its 30000 ms interval.
                case CacheResult.Error:
                case CacheResult.AccessDenied:
                case CacheResult.InvalidParameters:
                    ShellShowMessage(Strings.ErrorRetrievingPositionData, (int)IconId.Warning);
                    Log.Warn("ClosedPositions.Subscribe(): Unable to refresh position list. Cache result = " + positionsRetrievalResult);

                    _errorRefreshTimer.Start();
                    break;
            }

            CacheResult nettingDetailsResult = _positionsAndOrdersCache.RefreshNettingDetailsList(
                _clientAccountSelector.SelectedAccount,
                PositionsAndOrdersCache_NettingDetailsCacheUpdated,
                _lastSubscribedClientId);

            // Success and cached results need no action here, because the view is rebuilt from the
            // callbacks.
            switch (nettingDetailsResult)
            {
                case CacheResult.Success:
                case CacheResult.CachedData:
                    break;
                case CacheResult.AwaitingData:
                    // Success: Noted by server client cache
                    break;
                case CacheResult.Error:
                case CacheResult.AccessDenied:
                case CacheResult.InvalidParameters:
                    ShellShowMessage(Strings.ErrorRetrievingPositionData, (int)IconId.Warning);
                    Log.Warn("ClosedPositions.Subscribe(): Unable to retrieve NettingDetails list. Cache result = " + nettingDetailsResult);
                    _errorRefreshTimer.Start();
                    break;
            }
        }

        /// <summary>
        /// Stopping both timers means no pending grid refresh or error retry fires after the
        /// subscription is gone.
        /// </summary>
        private void Unsubscribe()
        {
            if (_positionsAndOrdersCache != null)
            {
                _positionsAndOrdersCache.UnsubscribeAll(this);
            }
            
            _errorRefreshTimer.Stop();
            _gridRefreshTimer.Stop();
            _lastSubscribedClientId = -1;
        }

        /// <summary>
        /// Unsubscribing first resets _lastSubscribedClientId, so Subscribe re-requests the data
        /// even when the client is the same.
        /// </summary>
        private void RefreshAll()
        {
            Unsubscribe();
            Subscribe();
        }

        /// <summary>
        /// Rebuilds the rows from the cached netting details for the current selection. It returns
        /// false when client information, accounts or client info are not yet available;
        /// GridRefreshTimer_Tick then keeps its timer running and tries again on the next tick.
        /// </summary>
        private bool RefreshView(bool highlightNewItems)
        {
			if (_clientAccountSelector.IsInitialized)
			{
			    // The header panel's visibility is applied here once the selector is initialized,
			    // because InitializeFromModuleProperties skips it when the selector is not ready
			    // yet.
			    _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
			}

			if (_clientInformation != null &&
				_clientInformation.Accounts != null &&
				_clientInformation.ClientInfo != null)
			{
                ShellHideMessage(false);

				// -- NETTING DETAILS --
				int errorCode;
				NettingDetailsList nettingDetails = _positionsAndOrdersCache.GetNettingDetailsList(_clientAccountSelector.SelectedAccount, out errorCode, _lastSubscribedClientId);
                List<ClosedPositionModelItem> items = null;

				// A nonzero error code is logged and replaced by an empty list, so the grid is
				// cleared instead of showing rows from another selection.
				if (errorCode != 0)
				{
                    string message = UIHelper.GetServerErrorCodeText(errorCode);
                    Log.Error(message);

                    items = new List<ClosedPositionModelItem>();
				}
				else if (nettingDetails != null)
				{
				    // The filter is lazy; it runs while ConvertNettingDetailsIntoViewItems
				    // enumerates it.
				    IEnumerable<NettingDetails> validNettingDetails = FilterNettingDetailsForClientAndAccount(nettingDetails);
                    items = ConvertNettingDetailsIntoViewItems(validNettingDetails);
                }

                _positionsList.Update(items, highlightNewItems);

                // The base currency is recomputed on every refresh, because the selection may have
                // switched between all-accounts mode and a single account.
                _positionsGridView.BaseCurrency = GetCurrentBaseCurrency();

			    return true;
			}
            
            return false;
        }

        /// <summary>
        /// Debounces refresh requests with _gridRefreshTimer. While a refresh is pending, unforced
        /// calls are ignored and the pending tick keeps its stored Tag. Example: two cache
        /// callbacks 200 ms apart give a single refresh 1000 ms after the first. A forced call
        /// restarts the timer with 50 ms and replaces the Tag.
        /// </summary>
        private void RefreshViewSafe(bool highlightNewItems, bool forceGridRefresh = false)
        {
            if (forceGridRefresh || !_gridRefreshTimer.Enabled)
            {
                _gridRefreshTimer.Stop();
                _gridRefreshTimer.Interval = forceGridRefresh ? ClosedPositions.GridRefreshShortWaitingPeriod : ClosedPositions.GridRefreshWaitingPeriod;
                // The highlight flag travels in the timer's Tag, and GridRefreshTimer_Tick casts
                // it back to bool.
                _gridRefreshTimer.Tag = highlightNewItems;
                _gridRefreshTimer.Start();
            }
        }

        /// <summary>
        /// Builds one grid model item per netting detail. A null input yields an empty list.
        /// </summary>
        private List<ClosedPositionModelItem> ConvertNettingDetailsIntoViewItems(IEnumerable<NettingDetails> nettingDetailsItems)
        {
            var items = new List<ClosedPositionModelItem>();

            if (nettingDetailsItems == null)
            {
                return items;
            }

            foreach (NettingDetails nettingDetailsItem in nettingDetailsItems)
            {
                // The instrument comes from the per-ItemId cache. The account and client records
                // are taken from _clientInformation using the detail's AccountId.
                InstrumentData instrumentData = GetInstrumentData(nettingDetailsItem.ItemId, nettingDetailsItem.Instrument);
                Account accountData = _clientInformation.GetAccount(nettingDetailsItem.AccountId);
                Client accountClientData = _clientInformation.GetClient(nettingDetailsItem.AccountId);

                int errorCode;
                // The opening and closing position records are fetched from the cache by their ids
                // for that client, so each row can show both sides of the closed trade.
                PositionInfo openingPb = _positionsAndOrdersCache.GetPositionInfo(nettingDetailsItem.OpeningPositionId, accountClientData.ClientId, out errorCode, true);
                PositionInfo closingPb = _positionsAndOrdersCache.GetPositionInfo(nettingDetailsItem.ClosingPositionId, accountClientData.ClientId, out errorCode, true);

                ClosedPositionModelItem item = new ClosedPositionModelItem(nettingDetailsItem, instrumentData, accountData, accountClientData, openingPb, closingPb);

                items.Add(item);
            }

            return items;
        }

		#endregion
		

		#region Helper Methods
		private bool HasSelection
		{
		    get { return _positionsGridView.SelectedItems.Count > 0; }
		}
		
        /// <summary>
        /// True when All Accounts is chosen or no account id is selected. It decides the base
        /// currency and the flag stamped onto every item.
        /// </summary>
        private bool IsInAllAccountsMode
        {
            get { return _clientAccountSelector.AllAccountsSelected || string.IsNullOrEmpty(_clientAccountSelector.SelectedAccountId); }
        }

		#endregion		


		#region Event Handlers
        private void ContextMenuNeeded(object sender, ContextMenuEventArgs e)
        {
            // The base menu is built first, then the same menu is passed to
            // ModulePostBuildContextMenu for further changes.
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);

            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
        {
            _positionsGridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
        }

        private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
        {
            // The toggle is stored in the properties so it is persisted, and is then applied to
            // the panel right away.
            _moduleProperties.HeaderPanelVisible = !_moduleProperties.HeaderPanelVisible;
            _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
        }

        private void ContextMenuButtonPanel_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.ButtonPanelVisible = !_moduleProperties.ButtonPanelVisible;
            _pnlBottom.Visible = _moduleProperties.ButtonPanelVisible;
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            _positionsGridView.CopySelectedItemsToClipboard();
        }

        private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e)
        {
            // Exports the selected rows through DisplayItemSelectorPredicate;
            // ContextMenuExportAllToCSV_OnClick applies the same predicate to the whole display
            // list.
            ExportUtils.ShowCSVExportDialog(this.ModuleDisplayName,
                _positionsGridView.GetGridExportViewForCSV(), _positionsGridView.GridView.ViewModel.GetDisplayListForSelectedRowItems(DisplayItemSelectorPredicate));
        }

        private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e)
        {
            ExportUtils.ShowCSVExportDialog(this.ModuleDisplayName, 
                _positionsGridView.GetGridExportViewForCSV(), _positionsGridView.GridView.ViewModel.DisplayList.Where(DisplayItemSelectorPredicate));
        }

        /// <summary>
        /// Decides which display rows are exported to CSV. A row that is not a group is always
        /// exported. A group row is exported only when at least one child is a model item that
        /// passes the instrument-type test, so an empty group gives false. Fut and Syn need all of
        /// their bits, while CFDAndSynCFD, Fx, CashCrypto and CashImmediate need any bit. Because
        /// &amp;&amp; binds tighter than ||, the InstrumentData validity check applies only to the
        /// SynNonWeighted case.
        /// </summary>
        private bool DisplayItemSelectorPredicate(IGridItem item)
        {
            IGridGroupItem groupItem = item as IGridGroupItem;

            if (groupItem != null)
            {
                foreach (IGridItem gridItem in groupItem.ChildItems)
                {
                    ClosedPositionModelItem modelItem = gridItem.WrappedObject as ClosedPositionModelItem;
                        
                    if (modelItem != null && (
                            (modelItem.InstrumentType & InstrumentTypes.Fut) == InstrumentTypes.Fut ||
                            (modelItem.InstrumentType & InstrumentTypes.CFDAndSynCFD)  != 0 ||
                            (modelItem.InstrumentType & InstrumentTypes.Fx) != 0 ||
                            (modelItem.InstrumentType & InstrumentTypes.CashCrypto) != 0 ||
                            (modelItem.InstrumentType & InstrumentTypes.CashImmediate) != 0 ||
                            (modelItem.InstrumentType & InstrumentTypes.Syn) == InstrumentTypes.Syn ||
                            (modelItem.InstrumentType & InstrumentTypes.SynNonWeighted) == InstrumentTypes.SynNonWeighted && (modelItem.InstrumentData != null && modelItem.InstrumentData.IsValid)))
                    {
                        return true;
                    }
                }
                
                return false;
            }

            return true;
        }

        private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e)
        {
            _positionsGridView.SelectAll();
        }

        /// <summary>
        /// Launches the chosen module with the highlighted rows as input. Contract parameters are
        /// copied with ContractId set to 0. The amount is passed only for exactly one row,
        /// otherwise it is NaN. The account and client ids go through Util.GetCommonValueOrDefault,
        /// with the selector's current values as the default argument.
        /// </summary>
        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

            if (menuItem != null)
            {
                List<ClosedPositionModelItem> highlighted = _positionsGridView.SelectedItemsHighlightedOnly;
                List<InstrumentData> instruments       = highlighted.ConvertAll(i => i.InstrumentData);
                List<ContractParameters> contractParams = highlighted.ConvertAll(i => new ContractParameters(i.ContractParameters) { ContractId = 0 });
                
                double amount = (highlighted.Count == 1) ? highlighted[0].Amount : double.NaN;

                string accountId = Util.GetCommonValueOrDefault(highlighted,
                    i => i.Account.AccountId, _clientAccountSelector.SelectedAccountId);
                
                int clientId = Util.GetCommonValueOrDefault(highlighted,
                    i => i.ClientId, _clientAccountSelector.SelectedClientId);
                
                UIHelper.LaunchModule(menuItem, instruments, contractParams, null, accountId,
                    amount, ModuleStatistics, ModuleLaunchHelper.LocationOf(this), AmountInputFormat.Normal, double.NaN, clientId);
            }
        }

        private void ContextMenuHighlightDuration_OnClick(object sender, HighlightDurationEventArgs e)
        {
            // A value in EnableFade means the fade toggle was clicked; otherwise a duration was
            // chosen. Either way the new setting is mirrored into the properties so it is
            // persisted.
            if (e.EnableFade.HasValue)
            {
                _positionsGridView.HighlightFade = e.EnableFade.Value;
                _moduleProperties.HighlightFade = _positionsGridView.HighlightFade;
            }
            else
            {
                _positionsGridView.HighlightDuration = e.SelectedDuration;
                _moduleProperties.HighlightDuration = e.SelectedDuration;
            }
	    }

        private void ContextMenuFont_OnClick(object sender, EventArgs e)
        {
            // The dialog opens with the stored font settings. Only on OK are the new settings
            // stored and applied to the grid, and the using block disposes the dialog either way.
            using (var selectFont = new SelectFont())
            {
                // Set the current font/type selection
                selectFont.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
                // Set the current font/type selection
                selectFont.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;

                if (selectFont.ShowDialog(this) == DialogResult.OK)
                {
                    FontConfiguration newConfig = FontConfiguration.FromFont(selectFont.FontSelection.SelectedFont, selectFont.FontSelection.UseSpecificFont);
                    _moduleProperties.FontConfiguration = newConfig;
                    _positionsGridView.CurrentFont = selectFont.FontSelection.SelectedFont;
                }
            }
        }

        private void ContextMenuUserGrouping_OnClick(object sender, UserGroupingEventArgs e)
        {
            // The callback flags the workspace state for persistence after the grid changes the
            // groups.
            _positionsGridView.ProcessUserGroupAdditionOrRemoval(_positionsGridView.SelectedItemsHighlightedOnly,
                 e.GroupName, e.Remove, GroupProcessingNotificationCallback);
	    }

        private void ContextMenuShowDetails_OnClick(object sender, EventArgs e)
        {
            // Acts only when exactly one row is highlighted. ShowPositionDetails also ignores the
            // request while a details form is already open.
            if (_positionsGridView.SelectedItemsHighlightedOnly.Count == 1)
            {
                ClosedPositionModelItem result = _positionsGridView.SelectedItems[0];
                if (result != null)
                {
                    this.ShowPositionDetails(result);
                }
            }
        }

        private void MnuRefresh_Click(object sender, EventArgs e)
        {
            RefreshAll();
        }

        private void PositionsAndOrdersCache_PositionsCacheUpdated(object sender, CacheUpdatedEventArgs e)
        {
            // On a failed update the method warns and returns without setting its status bit, so
            // this round does not refresh the grid.
            if (e.ErrorCode != (int)ErrorCodes.All_Succesfull)
            {
                ShellShowMessage(Strings.ErrorRetrievingPositionData, (int)IconId.Warning);
                Log.Warn("ClosedPositions.Cache_PositionsCacheUpdated(): Unable to handle netting position list update notification. Error code=" + e.ErrorCode);
                return;
            }
            
            // After both bits are set, they stay set until the next Subscribe. Every later update
            // from either callback therefore schedules a refresh directly, with new rows
            // highlighted.
            OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes.PositionsUpdated);

            if (ReadyForGridRefresh)
            {
                RefreshViewSafe(true);
            }
        }

        private void PositionsAndOrdersCache_NettingDetailsCacheUpdated(object sender, CacheUpdatedEventArgs e)
        {
            if (e.ErrorCode != (int)ErrorCodes.All_Succesfull)
            {
                ShellShowMessage(Strings.ErrorRetrievingPositionData, (int)IconId.Warning);
                Log.Warn("ClosedPositions.Cache_NettingDetailsCacheUpdated(): Unable to handle netting details list update notification. Error code=" + e.ErrorCode);
                return;
            }

            OrdersPositionsCacheUpdateReceived(OrdersPositionsCacheUpdateEventTypes.NettingDetailsUpdated);

            if (ReadyForGridRefresh)
            {
                RefreshViewSafe(true);
            }
        }

        private void PositionsList_ListChanged(object sender, ClosedPositionsListChangedEventArgs e)
        {
            foreach (ClosedPositionModelItem item in _positionsList.AllItems)
            {
                // Runs after each _positionsList.Update, so the items always carry the mode of the
                // selection they were built for.
                item.IsInAllAccountsMode = IsInAllAccountsMode;
            }
        }

        private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
        {
            UpdateCaption();
        }

        
        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
           // Called when the account list arrives or changes. The first call only marks the filter
           // ready and subscribes; later calls also schedule a refresh.
           InitializeAccountsAndClientFilter();
        }
        
        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
           InitializeClientType();
        }

        /// <summary>
        /// Only records the client in the properties; no subscription or refresh is started from
        /// this handler.
        /// </summary>
        private void ClientAccountSelector_ClientSelected(object sender, EventArgs e)
        {
            _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
        }

        private void ClientAccountSelector_AccountSelected(object sender, EventArgs e)
        {
            // Ignored until the account filter has been initialized, so selections made while the
            // selector is still being set up do not trigger a resubscribe.
            if (_accountsAndClientFilterInitialialized)
            {
                ShellHideMessage(false);

                RefreshAll();

                _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
                _moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
                // -3 marks "no account group selected", the same value SetupAccounts checks before
                // restoring a group.
                _moduleProperties.AccountGroupId = _clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : -3;

                UpdateAccountColumnState();
                _positionsGridView.CollapseAll();
                // Forced, so the refresh runs after 50 ms, and with highlighting off, so rows from
                // the new selection are not marked as new.
                RefreshViewSafe(false, true);
            }
        }

        private void BtnRefresh_Click(object sender, EventArgs e)
		{
			RefreshAll();
		}

        private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
        {
            // Every grid state change is copied into the properties, so the latest column and
            // group layout is what gets persisted.
            _moduleProperties.GridViewState = _positionsGridView.GetGridState();
        }

        private void PositionsGridView_ItemButtonClicked(object sender, ClosedPositionsGridView.GridButtonClickedEventArgs e)
        {
            string column = e.Column;
            
            // Only the details column's button reacts; clicks in any other button column are
            // ignored.
            if (column == "ClosedPositionDetails")
            {
                ShowPositionDetails(e.ModelItem);
            }
        }

        /// <summary>
        /// Fires after the debounce delay. Until both cache callbacks have arrived, or while
        /// RefreshView still returns false, the timer stays running and tries again each interval.
        /// Example: with a 1000 ms interval and client information not yet loaded, it retries every
        /// second.
        /// </summary>
        private void GridRefreshTimer_Tick(object sender, EventArgs e)
        {
            if (!ReadyForGridRefresh)
            {
                return;
            }
            
            bool everythingRefreshed = RefreshView((bool)_gridRefreshTimer.Tag);

            if (everythingRefreshed)
            {
                _gridRefreshTimer.Stop();
            }
        }

        private void PositionDetailsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _positionDetailsForm = null;
        }

		private void ErrorRefreshTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first, so each failure causes one retry. RefreshAll's Subscribe
			// starts it again if the retry fails too.
			_errorRefreshTimer.Stop();

		    RefreshAll();
		}
		#endregion


        #region Other UI Methods
        private void UpdateAccountColumnState()
        {
            // The account column is enabled only when the user has several accounts and the view
            // spans more than one of them, through All Accounts or a selected account group.
            bool shouldEnable = 
                _clientAccountSelector.IsMultipleAccounts
                &&
                (
                    _clientAccountSelector.AllAccountsSelected
                    ||
                    ( _clientAccountSelector.SelectedAccount != null && _clientAccountSelector.SelectedAccount.IsGroup )
                );

            _positionsGridView.AccountColumnEnabled = shouldEnable;
        }

        /// <summary>
        /// Builds the caption from the module name, the row counts, the account filter and, for IB
        /// clients, the selected client. Example: 12 positions of which the grid filter shows 5 use
        /// CountFilterCaption2 with 5 and 12; if both counts are 12, CountFilterCaption1 is used
        /// instead.
        /// </summary>
        private void UpdateCaption()
        {
            string caption = "";

            caption += Strings.ModuleNamePositionsClosed;

            if (!ModuleIsSuspended)
            {
                int positionsCount = _positionsList.AllItems.Count();
                int displayCount = _positionsGridView.DisplayRowCount;

                if (positionsCount == displayCount)
                {
                    caption += string.Format(Strings.CountFilterCaption1, positionsCount);
                }
                else
                {
                    caption += string.Format(Strings.CountFilterCaption2, displayCount, positionsCount);
                }
            }

            if (_clientAccountSelector.IsMultipleAccounts)
            {
                caption += string.Format(Strings.AccountFilterCaption1, StringHelper.GetString(_clientAccountSelector.SelectedAccount));
            }
            
            // The client part is added only for IB client types, while not suspended, and when a
            // specific client is selected (id not -1).
            if (_clientInformation != null && _clientInformation.ClientInfo != null && _clientInformation.ClientInfo.ClientType == Dalneza.Mits2.Communication.ClientTypes.IB && !ModuleIsSuspended)
            {
                int selectedClientId = _clientAccountSelector.SelectedClientId;
                if (selectedClientId != -1)
                {
                    caption += string.Format(Strings.ClientFilterCaption2, selectedClientId, _clientInformation.GetClient(selectedClientId).Name);
                }
            }

            ShellSetCaption(caption);
        }


        #endregion


        #region Initializations
        private void InitializeFromModuleProperties()
        {
            // The header visibility is applied only once the selector is initialized; otherwise
            // RefreshView applies it later.
            if (_clientAccountSelector.IsInitialized)
            {
                _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            }

            _pnlBottom.Visible = _moduleProperties.ButtonPanelVisible;

            _positionsGridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
            
            // A saved grid state is applied only when one exists, so a new module keeps the grid's
            // default layout.
            if (_moduleProperties.GridViewState != null)
            {
                _positionsGridView.SetGridState(_moduleProperties.GridViewState);
            }

            _positionsGridView.HighlightDuration = _moduleProperties.HighlightDuration;
            _positionsGridView.HighlightFade = _moduleProperties.HighlightFade;
        }

        /// <summary>
        /// On first use it hooks the selector events and initializes the selector with the saved
        /// account, client and group. On reuse it reselects the most specific saved value: the
        /// account, else the group (-3 means none), else the client (-1 means none). In both cases
        /// it then asks the server for clients and accounts, whose callbacks drive
        /// InitializeClientType and InitializeAccountsAndClientFilter.
        /// </summary>
        private void SetupAccounts()
        {
            if (!_clientAccountSelector.IsInitialized)
            {
                _clientAccountSelector.HideAllTrialAccountsOnNormalClient = true;
                _clientAccountSelector.AccountSelected += ClientAccountSelector_AccountSelected;
                _clientAccountSelector.ClientSelected +=ClientAccountSelector_ClientSelected;
                _clientAccountSelector.Initialize(
                    _clientInformation,
                    InstrumentTypes.None,
                    _moduleProperties.Account,
                    _moduleProperties.ClientId,
                    _moduleProperties.AccountGroupId);
			}
            else if (!string.IsNullOrEmpty(_moduleProperties.Account))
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

            _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
            _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
        }

        private void InitializeAccountsAndClientFilter()
        {
            // The selector's actual selection is written back into the properties, so the
            // persisted values match what the selector ended up choosing.
            if (_clientAccountSelector.IsInitialized) 
            {
                _moduleProperties.ClientId = _clientAccountSelector.SelectedClientId;
                _moduleProperties.Account = _clientAccountSelector.SelectedAccountId;
                _moduleProperties.AccountGroupId = (_clientAccountSelector.SelectedAccount.IsGroup ? _clientAccountSelector.SelectedAccount.AccountGroup.GroupId : -3);
			}

            UpdateAccountColumnState();

            // The flag is read before it is set, so the first call only subscribes, while later
            // calls such as account updates or reuse also schedule a grid refresh.
            bool doRefresh = _accountsAndClientFilterInitialialized;
            _accountsAndClientFilterInitialialized = true;

            Subscribe();

            if (doRefresh)
            {
                RefreshViewSafe(false);
            }
        }

        private void InitializeClientType()
        {
            // Runs its body only once. Later client updates leave the base currency to
            // RefreshView.
            if (!_clientTypeInitialized)
            {
                if (_clientInformation != null && _clientInformation.ClientInfo != null)
                {
                    _positionsGridView.BaseCurrency = GetCurrentBaseCurrency();
                }
                
                _clientTypeInitialized = true;
                Subscribe();
            }
        }

        #endregion


        #region Converters

        /// <summary>
        /// Resolves a netting detail's instrument once per key and caches the result, including the
        /// NoInstrument replacement below.
        /// </summary>
        private InstrumentData GetInstrumentData(string key, Instrument instrument)
        {
            InstrumentData instrumentData;
            _closedPositionInstrumentDataCache.TryGetValue(key, out instrumentData);

            if (instrumentData == null)
            {
                instrumentData = Shell.Instruments.GetInstrument(instrument);
				
				// NFM-1072
				if (instrument.Type == Dalneza.Mits2.Communication.InstrumentTypes.FutOnCfd &&
				    instrumentData.Type == Dalneza.Mits2.Communication.InstrumentTypes.CFD )
				{
				    instrumentData = InstrumentData.NoInstrument;
				}
				
                _closedPositionInstrumentDataCache.Add(key, instrumentData);
            }

            return instrumentData;
        }

        /// <summary>
        /// Select netting details from the all netting details which should be displayed in linked grid.
        /// Netting details is displayed if the netting account matches currently selected client-account filter.
        /// </summary>
        /// <param name="nettingDetails">Netting details for <see cref="ClientStation.Modules.ClosedPositions"/> module</param>
        /// <returns>List of the netting details which should be displayed in grid.</returns>
        private IEnumerable<NettingDetails> FilterNettingDetailsForClientAndAccount(IEnumerable<NettingDetails> nettingDetails)
        {
            if (nettingDetails == null)
            {
                yield break;
            }

            foreach (NettingDetails detail in nettingDetails)
            {
                // Keeps only details whose account falls inside the selector's current
                // client/account/group selection.
                if (_clientAccountSelector.AccountIncludedInSelection(detail.AccountId))
                {
                    yield return detail;
                }
            }
        }

        [Conditional("DEBUG")]
        private static void DebugPrint(string message)
        {
        }
		#endregion

        #region Utility

        private string GetCurrentBaseCurrency()
        {
            // In all-accounts mode there is no single account to take a currency from, so the
            // client's default base currency is used.
            if (IsInAllAccountsMode)
            {
                return GetClientBaseCurrency();
            }

            return _clientAccountSelector.SelectedAccount.BaseCurrency;
        }

        private string GetClientBaseCurrency()
        {
            // A property ClientId of -1 means no client was chosen, so the logged-in connection's
            // client supplies the currency.
            return _clientInformation.GetClient(
                _moduleProperties.ClientId == -1
                    ? ServerConnection.ClientId
                    : _moduleProperties.ClientId).DefaultBaseCurrency;
        }

        private void ShowPositionDetails(ClosedPositionModelItem mi)
        {
            // Only one details popup can be open; a second request is ignored until FormClosed
            // clears the field.
            if (_positionDetailsForm != null)
            {
                return;
            }

            _positionDetailsForm = new PositionDetailsForm();
            _positionDetailsForm.FormClosed += PositionDetailsForm_FormClosed;
            // The popup is given the client base currency and account netting mode, and is
            // anchored at the clicked row's rectangle in the grid.
            _positionDetailsForm.SetPositionModelItem(mi, GetClientBaseCurrency(), PositionNettingMode.Account);
            _positionDetailsForm.ShowDropDown(this, _positionsGridView.GetPositionDetailsRectangle(mi), _positionDetailsForm.Size);
        }


        void GroupProcessingNotificationCallback()
        {
            // - #8385
            // NOTE: This as notification to the Core so the SystemRestore service can persist the grouping info.
            // Any module that performs some persistible actions should signal it this way.
            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.FlagPersistenceState, null));
        }

        /// <summary>
        /// Gets the mapping from group names to related IDs of the grouped items
        /// </summary>
        private Dictionary<string, List<string>> GetUserGroupToRelatedItemIdMap()
        {
            // Group names are compared case-insensitively. Each grouped item is cast to
            // ClosedPositionModelItem and stored by ItemId, so the map can be saved as text and
            // reapplied after the rows are rebuilt.
            Dictionary<string, List<string>> rv = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);

            List<string> groups = _positionsGridView.GridView.ViewModel.GetAllUserGroupNames();
            foreach (string groupName in groups)
            {
                List<object> items = _positionsGridView.GridView.ViewModel.GetAllItemsInGroup(groupName);

                List<string> itemIds = items.Select(item => ((ClosedPositionModelItem) item).ItemId).ToList();

                rv.Add(groupName, itemIds);
            }

            return rv;
        }

        private void SetUserGroupToRelatedItemIdMap(Dictionary<string, List<string>> map)
        {
            // Reapplies each saved group by item id through the view model.
            foreach (KeyValuePair<string, List<string>> pair in map)
            {
                _positionsGridView.GridView.ViewModel.AddItemIdsToUserGroup(pair.Value, pair.Key);
            }
        }

        #endregion


        #region Persistence

        /// <summary>
        /// Reads the user-group map written by SaveGroupsMap. A read failure is logged and treated
        /// as having no saved groups. Each token is split into a name and an id list; tokens
        /// without a name or without ids are dropped, and names are trimmed. Example: group G with
        /// ids A and B is read back from G, NameValuesSeparator, A, ValuesSeparator, B,
        /// TokensSeparator as G → [A, B].
        /// </summary>
        private static Dictionary<string, List<string>> LoadGroupsMap(IPersistedDataGetter data)
        {
            Dictionary<string, List<string>> rv = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);

            string groupsMapString = string.Empty;
            try
            {
                groupsMapString = data.GetValue(ClosedPositions.PrivateConsts.GroupsMapKey);
            }
            catch (Exception e)
            {
                Log.WarnFormat("Failed to read groups mapping data for the ClosedPositions module from workspace. Exception occured: {0}.", e.Message);
            }

            if (!string.IsNullOrEmpty(groupsMapString))
            {
                string[] tokens = groupsMapString.Split(new[] { ClosedPositions.PrivateConsts.TokensSeparator }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string token in tokens)
                {
                    List<string> itemIds = null;
                    string groupName = null;

                    string[] nameValue = token.Split(new[] { ClosedPositions.PrivateConsts.NameValuesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    if (nameValue.Length > 1)
                    {
                        string[] values = nameValue[1].Split(new[] { ClosedPositions.PrivateConsts.ValuesSeparator }, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length > 0)
                        {
                            groupName = nameValue[0].Trim();
                            itemIds = new List<string>(values);
                        }
                    }

                    if (itemIds != null && !string.IsNullOrEmpty(groupName))
                    {
                        rv.Add(groupName, itemIds);
                    }
                }
            }

            return rv;
        }

        private static void SaveGroupsMap(Dictionary<string, List<string>> groupsMap, IPersistedDataSetter data)
        {
            // Each group becomes name, NameValuesSeparator, the joined ids and a closing
            // TokensSeparator, concatenated in dictionary order. An empty map is written as an
            // empty string, which LoadGroupsMap reads back as no groups.
            string groupsMapString = string.Empty;
            foreach (KeyValuePair<string, List<string>> pair in groupsMap)
            {
                string[] itemIdsArray = new string[pair.Value.Count];
                // The list is copied into an array only to pass it to String.Join.
                pair.Value.CopyTo(itemIdsArray, 0);
                var itemIdsString = String.Join(ClosedPositions.PrivateConsts.ValuesSeparator, itemIdsArray);

                groupsMapString += string.Format("{0}{1}{2}{3}", pair.Key, ClosedPositions.PrivateConsts.NameValuesSeparator, itemIdsString, ClosedPositions.PrivateConsts.TokensSeparator);
            }

            data.SetValue(ClosedPositions.PrivateConsts.GroupsMapKey, groupsMapString);
        }

        /// <summary>
        /// A private class encapsulating consts
        /// </summary>
        private static class PrivateConsts
        {
            /// <summary>
            /// Key under which the map string is stored. The three separators below must stay
            /// identical for LoadGroupsMap and SaveGroupsMap, or maps saved earlier cannot be read
            /// back.
            /// </summary>
            public const string GroupsMapKey = "GroupsMap";

            public const string TokensSeparator = "\0x1";
            public const string NameValuesSeparator = "\0x2";
            public const string ValuesSeparator = "\0x3";
        }

        #endregion

        /// <summary>
        /// Module-specific settings on top of the orders-module base. Resetting the parameters also
        /// raises a change notification.
        /// </summary>
        private class ModuleProperties : OrdersModulePropertiesBase
        {
            public ModuleProperties(ClosedPositions module)
                : base(module)
            {
            }

            protected override void DoResetParameters()
            {
                base.DoResetParameters();

                // Reached through ResetParameters in DoModuleInitializeForReuse, so listeners
                // learn that the values were reset before new parameters are imported.
                NotifyChange();
            }
        }

        /// <summary>
        /// Bit flags combined by OrdersPositionsCacheUpdateReceived. The two update values use
        /// separate bits, so ORing them never collides.
        /// </summary>
        [Flags]
        private enum OrdersPositionsCacheUpdateEventTypes
        {
            None = 0,
            PositionsUpdated = 4,
            NettingDetailsUpdated = 16,
            /// <summary>
            /// 4 | 16 = 20, the only value at which ReadyForGridRefresh is true.
            /// </summary>
            EverythingUpdated = PositionsUpdated | NettingDetailsUpdated,
        }


        #region Windows Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClosedPositions));
            this._pnlBottom = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._btnRefresh = new System.Windows.Forms.Button();
            this._clientAccountSelector = new Dalneza.FrontEnd.ClientStation.Controls.ClientAccountSelector();
            this._filterHighlightControl = new Dalneza.FrontEnd.ClientStation.Controls.Grid.View.FilterAndHighlightControl();
            this._btnExportAllToExcel = new System.Windows.Forms.Button();
            this._positionsGridView = new Dalneza.FrontEnd.ClientStation.Modules.Components.ClosedPositionsGridView();
            this._gridRefreshTimer = new System.Windows.Forms.Timer(this.components);
            this._errorRefreshTimer = new System.Windows.Forms.Timer(this.components);
            this._pnlHeader = new System.Windows.Forms.FlowLayoutPanel();
            this._pnlBottom.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this._pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlBottom
            // 
            resources.ApplyResources(this._pnlBottom, "_pnlBottom");
            this._pnlBottom.Controls.Add(this.tableLayoutPanel);
            this._pnlBottom.Name = "_pnlBottom";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this._btnRefresh, 2, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // _btnRefresh
            // 
            resources.ApplyResources(this._btnRefresh, "_btnRefresh");
            this._btnRefresh.Name = "_btnRefresh";
            this._btnRefresh.UseVisualStyleBackColor = true;
            this._btnRefresh.Click += new System.EventHandler(this.BtnRefresh_Click);
            // 
            // _clientAccountSelector
            // 
            resources.ApplyResources(this._clientAccountSelector, "_clientAccountSelector");
            this._clientAccountSelector.AllowDrop = true;
            this._clientAccountSelector.EnableAllAccountsSelection = false;
            this._clientAccountSelector.EnableAllAccountsSelectionForTopIB = false;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubClients = true;
            this._clientAccountSelector.EnableAllAccountsSelectionForSubIBs = false;
            this._clientAccountSelector.EnableAllClientsSelection = true;
            this._clientAccountSelector.EnableIBGroupSelection = false;
            this._clientAccountSelector.EnableGroupSelection = true;
            this._clientAccountSelector.AccountSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.ClientSelectorToolTipProvider = this.ModuleToolTip;
            this._clientAccountSelector.Name = "_clientAccountSelector";
            // 
            // _filterHighlightControl
            // 
            resources.ApplyResources(this._filterHighlightControl, "_filterHighlightControl");
            this._filterHighlightControl.BackColor = System.Drawing.SystemColors.Control;
            this._filterHighlightControl.Name = "_filterHighlightControl";
            this._filterHighlightControl.ToolTipProvider = this.ModuleToolTip;
            // 
            // _btnExportAllToExcel
            // 
            resources.ApplyResources(this._btnExportAllToExcel, "_btnExportAllToExcel");
            this._btnExportAllToExcel.Name = "_btnExportAllToExcel";
            this._btnExportAllToExcel.UseVisualStyleBackColor = true;
            this._btnExportAllToExcel.Click += new System.EventHandler(this.ContextMenuExportAllToCSV_OnClick);
            // 
            // _positionsGridView
            // 
            this._positionsGridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this._positionsGridView, "_positionsGridView");
            this._positionsGridView.HighlightFade = true;
            this._positionsGridView.Name = "_positionsGridView";
            // 
            // _gridRefreshTimer
            // 
            this._gridRefreshTimer.Interval = 2000;
            this._gridRefreshTimer.Tick += new System.EventHandler(this.GridRefreshTimer_Tick);
            // 
            // _errorRefreshTimer
            // 
            this._errorRefreshTimer.Interval = 30000;
            this._errorRefreshTimer.Tick += new System.EventHandler(this.ErrorRefreshTimer_Tick);
            // 
            // _pnlHeader
            // 
            resources.ApplyResources(this._pnlHeader, "_pnlHeader");
            this._pnlHeader.Controls.Add(this._clientAccountSelector);
            this._pnlHeader.Controls.Add(this._btnExportAllToExcel);
            this._pnlHeader.Controls.Add(this._filterHighlightControl);
            this._pnlHeader.Name = "_pnlHeader";
            // 
            // ClosedPositions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._positionsGridView);
            this.Controls.Add(this._pnlHeader);
            this.Controls.Add(this._pnlBottom);
            this.Name = "ClosedPositions";
            this._pnlBottom.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this._pnlHeader.ResumeLayout(false);
            this._pnlHeader.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
