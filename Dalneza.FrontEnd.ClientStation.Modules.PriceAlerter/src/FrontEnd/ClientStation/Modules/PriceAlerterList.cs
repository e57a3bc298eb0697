/*
 * Hosts the alert list module: a grid of price alert definitions fetched from the alert management
 * service, with buttons and menu items to create, edit, enable, make recurring, copy, paste,
 * export and delete alerts. ModuleInitialize wires the grid, the PriceManager, the
 * _tradeMakerAlerter and the service events, then requests the user's definitions. Service
 * callbacks turn each AlertDefinition into a PriceAlerterModelItem through CreateModelItem and
 * push it into _priceAlerterList, which the grid shows. Toggling Active or Repeat sends a request
 * and flips the row locally; a failed reply flips it back, and a successful one fetches the
 * definition again. Panel visibility, font and grid layout live in the nested ModuleProperties and
 * are saved to and loaded from the workspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser;
using Dalneza.Mits2.Communication.Clients.Internal;
using Strings = Dalneza.FrontEnd.ClientStation.Modules.Common.Strings;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules {
    public class PriceAlerterList : ModulePlugIn {
        /// <summary>
        /// Wait in milliseconds after the last alert-deleted notification before the list is
        /// requested again; because each notification restarts the wait, a burst of deletions
        /// within one second leads to a single GetUserAlertDefinitions call.
        /// </summary>
        private const int AlertListQueryDelay = 1000;

        /// <summary>
        /// Service holder obtained from the shell in ModuleInitialize; its ManagementService is
        /// what _priceAlerterCommunication points to.
        /// </summary>
        private Services.PriceAlerterCommunication _priceAlerterCommunicationService;
        /// <summary>
        /// Both the request sink and the event source for alert definitions;
        /// InitPriceAlerterCommunication subscribes its events and Dispose removes them.
        /// </summary>
        private ManagementServiceWrapper _priceAlerterCommunication;
        /// <summary>
        /// Typed view of the base Properties, cast once in the constructor; ModuleCreateProperties
        /// returns the nested ModuleProperties, which this cast relies on.
        /// </summary>
        private readonly ModuleProperties _moduleProperties;
        /// <summary>
        /// Row collection shared with the grid and the PriceManager; it is indexed by alert
        /// definition ID (the handlers treat a null result as not found) and enumerated through
        /// AllItems.
        /// </summary>
        private PriceAlertsList _priceAlerterList;
        /// <summary>
        /// Feeds prices to the rows of _priceAlerterList; it is suspended and resumed with the
        /// module and disposed with it.
        /// </summary>
        private PriceManager<PriceAlerterModelItem> _priceManager;
        /// <summary>
        /// Tracks trade ideas per instrument; a subscription is kept for each instrument that still
        /// has an alert row, and its SomethingChanged event updates the matching rows.
        /// </summary>
        private TradeMakerAlerter _tradeMakerAlerter;
        private readonly PrintHelper _printHelper;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel _pnlHeader;
        private FilterAndHighlightControl _filterHighlightControl;
        private PriceAlerterGridView gridView;
        private Panel pnlButtons;
        private Button btnDeleteAlert;
        private Button btnEditAlert;
        private Button btnNewAlert;
        /// <summary>
        /// One-shot delay timer: alert-deleted notifications start or restart it, and its Tick
        /// handler stops it before refreshing the list.
        /// </summary>
        private Timer _alertListQueryTimer;

        /// <summary>
        /// Instrument types this module accepts for drop and paste; recomputed from ModuleItem on
        /// every read.
        /// </summary>
        private InstrumentTypes AllowedInstrumentTypes => PriceAlerterUtils.GetAllowedInstrumentTypes(ModuleItem);

        /// <summary>
        /// Builds the controls first so that _alertListQueryTimer exists before its interval and
        /// handler are set; the service and grid wiring happens later in ModuleInitialize.
        /// </summary>
        public PriceAlerterList() {
            InitializeComponent();

            _moduleProperties = (ModuleProperties)Properties;
            _printHelper = new PrintHelper();
            _alertListQueryTimer.Interval = AlertListQueryDelay;
            _alertListQueryTimer.Tick += _alertListQueryTimer_Tick;
        }

        /// <summary>
        /// Removes the handlers this module attached to the grid, the shell, the alerter, the
        /// service and the timer, so their events no longer reach a disposed module. The IsDisposed
        /// check keeps a second call from running the cleanup again.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && !IsDisposed) {
                if (gridView != null) {
                    gridView.SelectionChanged -= GridView_SelectionChanged;
                    gridView.CellValuePushed -= GridView_CellValuePushed;
                    gridView.ContextMenuNeeded -= GridView_ContextMenuNeeded;
                    gridView.TradeMakerIconClicked -= GridView_TradeMakerAlertClicked;
                    gridView.AlertDoubleClicked -= GridView_AlertDoubleClicked;
                    gridView.DragDropGrid -= GridView_DragDrop;
                    gridView.DragEnterGrid -= GridView_DragEnter;
                    gridView.PersistenceStateChanged -= StatefulControl_PersistenceStateChanged;
                }

                // TimerFlash is hooked only in Blink mode, so this removal may find nothing to
                // remove.
                if (Shell != null) {
                    Shell.TimerFlash -= Shell_TimerFlash;
                }
                
                // Disposing the PriceManager ends price delivery to the rows; the field is nulled
                // so this block runs once.
                if (_priceManager != null) {
                    _priceManager.Dispose();
                    _priceManager = null;
                }

                if(_tradeMakerAlerter != null) {
                    _tradeMakerAlerter.SomethingChanged -= TradeMakerAlerter_SomethingChanged;
                    _tradeMakerAlerter.Dispose();
                }

                if (_priceAlerterCommunication != null) {
                    _priceAlerterCommunication.AlertAdded -= PriceAlerterCommunication_AlertAdded;
                    _priceAlerterCommunication.AlertUpdated -= PriceAlerterCommunication_AlertUpdated;
                    _priceAlerterCommunication.AlertEnabled -= PriceAlerterCommunication_AlertEnabled;
                    _priceAlerterCommunication.AlertsListUpdated -= PriceAlerterCommunication_AlertsListUpdated;
                    _priceAlerterCommunication.AlertDeletedBulk -= PriceAlerterCommunication_AlertDeletedBulk;
                    _priceAlerterCommunication.AlertGetCompleted -= PriceAlerterCommunication_AlertGetCompleted;
                    _priceAlerterCommunication.AlertIsRecurringSet -= PriceAlerterCommunication_AlertIsRecurringSet;
                }

                if (_tradeMakerAlerter != null) {
                    _tradeMakerAlerter.Dispose();
                    _tradeMakerAlerter = null;
                }

                // The Tick handler is removed and the timer disposed, then the field is nulled so
                // this block runs once.
                if (_alertListQueryTimer != null) {
                    _alertListQueryTimer.Tick -= _alertListQueryTimer_Tick;
                    _alertListQueryTimer.Dispose();
                    _alertListQueryTimer = null;
                }

                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The order of steps matters. Saved settings are applied while notifications are off, the
        /// grid gets its state and list before Initialize, the font is set before
        /// CurrentFontChanged is hooked, and the service events are subscribed before the first
        /// list request is sent.
        /// </summary>
        protected override void ModuleInitialize() {

            _priceAlerterCommunicationService = Services.PriceAlerterCommunication.GetPriceAlerterCommunication(Shell);
            _priceAlerterList = new PriceAlertsList();

            // Turned off while the saved panel, font and grid settings are applied, so that
            // restoring them raises no change notifications; it is turned back on below.
            _moduleProperties.EnableNotify = false;
            _moduleProperties.ImportParameters(Parameters);

            _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            pnlButtons.Visible = _moduleProperties.ButtonPanelVisible;

            // A null state, which DoResetParameters leaves, keeps the grid's default layout.
            if (_moduleProperties.GridViewState != null)
                gridView.GridView.SetState(_moduleProperties.GridViewState);

            gridView.PriceAlerterList = _priceAlerterList;

            gridView.Initialize();
            // This assignment comes before CurrentFontChanged is hooked, so it does not write the
            // font back into FontConfiguration.
            gridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
            gridView.CurrentFontChanged += CurrentFontChanged;

            gridView.SelectionChanged += GridView_SelectionChanged;
            gridView.CellValuePushed += GridView_CellValuePushed;
            gridView.ContextMenuNeeded += GridView_ContextMenuNeeded;
            gridView.TradeMakerIconClicked += GridView_TradeMakerAlertClicked;
            gridView.AlertDoubleClicked += GridView_AlertDoubleClicked;
            gridView.DragDropGrid += GridView_DragDrop;
            gridView.DragEnterGrid += GridView_DragEnter;

            gridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            gridView.SetupFilterHighlightControl(_filterHighlightControl);
            // Built over the same _priceAlerterList the grid shows, so price updates land in the
            // visible rows.
            _priceManager = new PriceManager<PriceAlerterModelItem>(_priceAlerterList, ServiceProvider, true);

            _tradeMakerAlerter = new TradeMakerAlerter(Shell, ServiceProvider)
            {
                NotifyOnUpdateToo = true,
                SendUpdateWhenAdding = true
            };
            // Hooked here, before any list reply can add a subscription.
            _tradeMakerAlerter.SomethingChanged += TradeMakerAlerter_SomethingChanged;

            // The flash handler is hooked only in Blink mode; ModuleOnNotify hooks or unhooks it
            // when that setting changes later.
            if (Shell.Settings.TradeMakerAdvertisingAnimation == TradeMakerAdvertisingAnimation.Blink)
                StartFlashTimer();

            _moduleProperties.EnableNotify = true;

            // Init PriceAlerter communication.
            InitPriceAlerterCommunication();
            // The reply arrives in PriceAlerterCommunication_AlertsListUpdated, which fills the
            // grid and subscribes each instrument.
            _priceAlerterCommunication.GetUserAlertDefinitions();
        }

        public override void ModuleInitializeState(IPersistedDataGetter data) {
            // The nested ModuleProperties reads the panel flags, font and grid layout from data.
            _moduleProperties.ImportModuleState(data);
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing) {
            // Writes the panel flags, plus the font and grid layout when they are set, through the
            // nested ModuleProperties.
            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Points the module at the service's current ManagementService. Handlers on a previous
        /// instance are removed first, so no event is handled twice or by an old instance.
        /// </summary>
        private void InitPriceAlerterCommunication() {
            if (_priceAlerterCommunication != null) {
                _priceAlerterCommunication.AlertAdded -= PriceAlerterCommunication_AlertAdded;
                _priceAlerterCommunication.AlertUpdated -= PriceAlerterCommunication_AlertUpdated;
                _priceAlerterCommunication.AlertEnabled -= PriceAlerterCommunication_AlertEnabled;
                _priceAlerterCommunication.AlertsListUpdated -= PriceAlerterCommunication_AlertsListUpdated;
                _priceAlerterCommunication.AlertDeletedBulk -= PriceAlerterCommunication_AlertDeletedBulk;
                _priceAlerterCommunication.AlertGetCompleted -= PriceAlerterCommunication_AlertGetCompleted;
                _priceAlerterCommunication.AlertIsRecurringSet -= PriceAlerterCommunication_AlertIsRecurringSet;
            }

            _priceAlerterCommunication = _priceAlerterCommunicationService.ManagementService;
            _priceAlerterCommunication.AlertAdded += PriceAlerterCommunication_AlertAdded;
            _priceAlerterCommunication.AlertUpdated += PriceAlerterCommunication_AlertUpdated;
            _priceAlerterCommunication.AlertEnabled += PriceAlerterCommunication_AlertEnabled;
            _priceAlerterCommunication.AlertsListUpdated += PriceAlerterCommunication_AlertsListUpdated;
            _priceAlerterCommunication.AlertDeletedBulk += PriceAlerterCommunication_AlertDeletedBulk;
            _priceAlerterCommunication.AlertGetCompleted += PriceAlerterCommunication_AlertGetCompleted;
            _priceAlerterCommunication.AlertIsRecurringSet += PriceAlerterCommunication_AlertIsRecurringSet;
        }

        /// <summary>
        /// Only two notifications matter here. Alert deletions schedule a list refresh, and a local
        /// settings change whose data is TradeMakerAdvertisingAnimation switches flashing on or
        /// off. Every other notification is ignored.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e) {
            if (e.EventType == ClientStationEvent.AlertDeletedNotification) {
                // Delay to receive all notifications.
                _alertListQueryTimer.Stop();
                _alertListQueryTimer.Start();
                return;
            }

            // Handle change in TradeMaker Advertising Animation Mode.
            if (e.EventType != ClientStationEvent.SettingsLocalChanged || e.Data.ToString() != "TradeMakerAdvertisingAnimation")
                return;

            // Switching to Blink marks each row with unseen ideas as Flashing and then hooks the
            // timer. Any other mode unhooks the timer, and StopFlashTimer settles each row's Flash
            // value.
            if (Shell.Settings.TradeMakerAdvertisingAnimation == TradeMakerAdvertisingAnimation.Blink) {
                foreach (var modelItem in _priceAlerterList.AllItems) {
                    if (modelItem.TradeMakerRecommendationInAlert)
                        modelItem.Flashing = true;
                }

                StartFlashTimer();
            }
            else
                StopFlashTimer();
        }

        /// <summary>
        /// Printing and previewing both render the grid's HTML export view under the module's
        /// display name.
        /// </summary>
        public override void ModulePrint() {
            _printHelper.Print(Shell, ModuleDisplayName, gridView.GetGridExportViewForHTML());
        }

        public override void ModulePrintPreview() {
            _printHelper.PrintPreview(Shell, ModuleDisplayName, gridView.GetGridExportViewForHTML());
        }

        /// <summary>
        /// Builds the menu from top to bottom. Alert actions come first, but only while the button
        /// panel is enabled. Launch entries follow, only for a grid click with a selection. Then
        /// come copy, paste, delete, select all, export and settings. Edit and Delete follow the
        /// buttons' Enabled flags, which UpdateButtonEnabledStates sets from the selection.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu) {
            // Selection-specific entries are added only when the grid raised the request.
            bool wasSenderGrid = (sender == gridView);
            var instruments = GetSelectedInstruments();

            if (pnlButtons.Enabled) {
                if (wasSenderGrid) {
                    if (btnEditAlert.Enabled) {
                        menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(btnEditAlert.Text, null,
                            btnEditAlert_Click));
                    }

                    var currentAlert = gridView.CurrentAlert;
                    // The enable and recurring toggles act on CurrentAlert alone, so they are
                    // offered only when exactly one instrument is selected.
                    bool isSingleItemSelected = instruments.Count == 1;
                    if (currentAlert != null && isSingleItemSelected) {
                        string mnuText = currentAlert.Active ? Strings.CaptionDisableAlert : Strings.CaptionEnableAlert;
                        // A caption of zero length leaves that entry out.
                        if (mnuText.Length > 0)
                            menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(mnuText, null,
                                mnuEnableAlert_Click));

                        mnuText = currentAlert.Repeat ? Strings.CaptionResetIsRecurring : Strings.CaptionSetIsRecurring;
                        if (mnuText.Length > 0)
                            menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(mnuText, null,
                                mnuChangeAlertRepetition_Click));
                    }
                }
                
                if (btnNewAlert.Enabled) {
                    // The separator is added only when entries come before New, so New does not
                    // sit below a leading separator.
                    if (menu.Items.Count > 0) {
                        menu.Items.Add(new ToolStripSeparator());
                    }

                    menu.Items.Add(new ToolStripMenuItem_WithClickCleanup(btnNewAlert.Text, null, btnNewAlert_Click));
                }
            }

            bool canAddToClipboard = instruments.Count > 0;
            if (canAddToClipboard && wasSenderGrid) {
                // Adds entries that launch other modules on the selected instruments; their clicks
                // go to the module-launch handler further down.
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, instruments, Dalneza_ContextMenuModule_OnClick, ModuleItem, _tradeMakerAlerter);
                // Cannot launch itself.
                ToolStripItem menuForDeletion = null;
                // Finds the first entry whose Tag is the details module's ModuleItem, then removes
                // and disposes it; only that first match is removed.
                foreach (ToolStripItem item in menu.Items) {
                    ModuleItem moduleItem = item.Tag as ModuleItem;

                    if (moduleItem != null && moduleItem.ModuleName == "Alert.Price.Details") {
                        menuForDeletion = item;
                        break;
                    }
                }

                if (menuForDeletion != null) {
                    menu.Items.Remove(menuForDeletion);
                    menuForDeletion.Dispose();
                }
            }

            ToolStripMenuItem menuEditSelectAll = ContextMenuHelper.MakeModuleMenuSelectAllItem(ContextMenuEditSelectAll_OnClick);

            // Enable only if items are loaded.
            bool enableEditSelectAll = false;
            // The first item found in AllItems sets the flag, and the loop stops there.
            foreach (var modelItem in _priceAlerterList.AllItems) {
                enableEditSelectAll = true;
                break;
            }

            // Export
            ToolStripMenuItem menuExport = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSubMenu);
            menuExport.DropDown.ImageList = menu.ImageList;

            menuEditSelectAll.Enabled = enableEditSelectAll;

            // Export Selected shares the non-empty-list condition, while Export All stays enabled
            // even with no rows.
            var menuExportSelected = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportSelectedToCSV,
                null, ContextMenuExportToCSV_OnClick) { Enabled = enableEditSelectAll };

            var menuExportAll = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuExportAllToCSV,
                ClientStation.Resources.GetIcon(84).ToBitmap(), ContextMenuExportAllToCSV_OnClick);

            var menuEditCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            // Copy is enabled only when at least one selected alert exists.
            menuEditCopy.Enabled = canAddToClipboard;

            var menuEditPaste = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
            // Paste is enabled only when DragAssist recognises objects on the clipboard;
            // ContextMenuEditPaste_OnClick reads the clipboard again when clicked.
            bool isAlertDefinitionPresent = new DragAssist().ArePersistObjectsPresent(Clipboard.GetDataObject());
            menuEditPaste.Enabled = isAlertDefinitionPresent;

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(menuEditCopy);
            menu.Items.Add(menuEditPaste);

            // Delete needs both a selection (shown by the button's state) and an enabled button
            // panel, while Copy needs only the selection.
            if (btnDeleteAlert.Enabled && pnlButtons.Enabled) {
                var mnuDelete = ContextMenuHelper.MakeModuleMenuDeleteItem(ContextMenuEditDelete_OnClick);
                menu.Items.Add(mnuDelete);
            }

            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(menuEditSelectAll);
            menu.Items.Add(new ToolStripSeparator());

            menuExport.DropDownItems.AddRange(new ToolStripItem[] { menuExportSelected, menuExportAll });
            menu.Items.AddRange(new ToolStripItem[] { menuExport, new ToolStripSeparator() });

            // Settings
            ToolStripMenuItem menuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

            var menuColumns = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...",
                null, mnuChooseColumns_OnClick);

            var menuHeaderPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowHeaderPanel,
                null, ContextMenuHeaderPanel_OnClick)
            {
                Checked = _pnlHeader.Visible
            };

            var menuButtonPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowButtonPanel,
                null, ContextMenuButtonPanel_OnClick)
            {
                Checked = pnlButtons.Visible
            };

            var mnuFont = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont,
                null, ContextMenuFont_OnClick)
            {
                ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.ChartFormatFont)
            };

            var contextMenuPriceAlerterSettings = new ToolStripMenuItem_WithClickCleanup(
                Strings.CaptionPriceAlerterSettings, null, mnuSettings_Click);

            // The settings submenu shares the menu's ImageList so that mnuFont's ImageIndex
            // resolves.
            menuSettings.DropDown.ImageList = menu.ImageList;
            menuSettings.DropDownItems.AddRange(new ToolStripItem[]
            {
                menuColumns,
                contextMenuPriceAlerterSettings,
                new ToolStripSeparator(),
                menuHeaderPanel,
                menuButtonPanel,
                mnuFont
            });

            menu.Items.Add(menuSettings);
        }

        /// <summary>
        /// Maps the selected rows to their instruments and keeps duplicates. Two alerts on one
        /// instrument therefore give a count of two, which hides the single-item toggles in the
        /// context menu.
        /// </summary>
        private List<InstrumentData> GetSelectedInstruments() {
            var instruments = gridView.SelectedAlerts;
            return instruments.Select(item => item.InstrumentData).ToList();
        }

        protected override ModulePropertiesBase ModuleCreateProperties() {
            return new ModuleProperties(this);
        }

        /// <summary>
        /// Price updates are paused before the base suspends, and ModuleResume restarts them only
        /// after the base resumes, the reverse order.
        /// </summary>
        protected override void ModuleSuspend() {
            _priceManager.Suspend();
            base.ModuleSuspend();
        }

        protected override void ModuleResume() {
            base.ModuleResume();
            _priceManager.Resume();
        }

        #region PriceAlerter service handlers

        /// <summary>
        /// Looks up each deleted ID and skips IDs not in the list. It removes the found rows in one
        /// call, then drops an instrument's subscription only when no remaining row uses it.
        /// Example: rows 1 and 2 are on instrument A and row 3 is on B. Deleting 1 and 3 keeps A's
        /// subscription, because row 2 remains, and removes B's.
        /// </summary>
        private void PriceAlerterCommunication_AlertDeletedBulk(int result, IEnumerable<int> alertDefinitionIDs,
            bool cancelled, Exception error) {
            if (!cancelled && error == null) {
                var modelItemsForRemoval = new List<PriceAlerterModelItem>();
                foreach (var id in alertDefinitionIDs) {
                    var modelItem = _priceAlerterList[id];
                    if (modelItem != null)
                        modelItemsForRemoval.Add(modelItem);
                }
                // The rows must be removed before the loop; otherwise GetModelItem would still
                // find them and no subscription would be dropped.
                _priceAlerterList.Remove(modelItemsForRemoval);

                foreach (var modelItem in modelItemsForRemoval) {
                    // Remove subscriptions to TradeMaker if there are no remaining alerts for that instrument.
                    if (GetModelItem(modelItem.InstrumentData) == null)
                        _tradeMakerAlerter.RemoveSubscription(modelItem.InstrumentData);
                }
            }
            else {
                // A cancelled call with no error also ends up here.
                HandleException(error, Strings.ErrorDeletingAlertDefinition);
            }
        }

        /// <summary>
        /// Passes the full list reply to _priceAlerterList.Update, then makes sure each row's
        /// instrument has a subscription.
        /// </summary>
        private void PriceAlerterCommunication_AlertsListUpdated(AlertDefinition[] alertDefinitions, bool cancelled,
            Exception error) {
            if (!cancelled && error == null) {
                // The model items are created once from the definitions.
                var modelItems = CreateModelItems(alertDefinitions).ToList();
                // The same item objects are used below, so a new alert's TradeMaker state goes to
                // the row that is in the list.
                _priceAlerterList.Update(modelItems);

                foreach (var modelItem in modelItems) {
                    EnsureTradeMakerSubscription(modelItem);
                }
            }
            else {
                HandleException(error, Strings.ErrorGettingAlertsList);
            }
        }

        /// <summary>
        /// On success the definition is fetched again, and AlertGetCompleted refreshes the row with
        /// the server's value. On failure the local flag is inverted back.
        /// </summary>
        private void PriceAlerterCommunication_AlertEnabled(int result, EnabledCompletedArgs enabledArgs, bool cancelled,
            Exception error) {
            if (!cancelled && error == null) {
                _priceAlerterCommunication.GetAlertDefinitionByID(enabledArgs.AlertDefinitionId);
            }
            else {
                //restore original flag
                var modelItem = _priceAlerterList[enabledArgs.AlertDefinitionId];

                if (modelItem != null) {
                    // enabledArgs.Enabled holds the value that was requested, so its negation is
                    // the state from before the click. For example, a failed request to enable
                    // sets Active to false.
                    modelItem.Active = !enabledArgs.Enabled;
                    _priceAlerterList.Update(modelItem);
                }

                HandleException(error, Strings.ErrorEnablingAlert);
            }
        }

        /// <summary>
        /// Same pattern as AlertEnabled, but for the recurring flag: a successful reply refetches
        /// the definition, and a failed one inverts Repeat back.
        /// </summary>
        private void PriceAlerterCommunication_AlertIsRecurringSet(int result,
            IsRecurringSetCompletedArgs isRecurringSetCompletedArgs, bool cancelled, Exception error) {
            if (!cancelled && error == null) {
                _priceAlerterCommunication.GetAlertDefinitionByID(isRecurringSetCompletedArgs.AlertDefinitionId);
            }
            else {
                //restore original flag
                var modelItem = _priceAlerterList[isRecurringSetCompletedArgs.AlertDefinitionId];

                if (modelItem != null) {
                    // IsReccuring holds the requested value; for example, a failed request to make
                    // an alert recurring sets Repeat back to false.
                    modelItem.Repeat = !isRecurringSetCompletedArgs.IsReccuring;
                    _priceAlerterList.Update(modelItem);
                }

                HandleException(error, Strings.ErrorSettingAlertIsRecurrent);
            }
        }

        /// <summary>
        /// A reply whose TriggerCondition is null or empty leads to a full list request rather than
        /// a row built from it; any other reply refreshes the single row.
        /// </summary>
        private void PriceAlerterCommunication_AlertGetCompleted(int result, AlertDefinition alertDefinition,
            bool cancelled,
            Exception error) {
            if (String.IsNullOrEmpty(alertDefinition.TriggerCondition)) {
                _priceAlerterCommunication.GetUserAlertDefinitions();
            }
            else {
                UpdateAlert(alertDefinition);
            }
        }

        private void PriceAlerterCommunication_AlertUpdated(int result, AlertDefinition alertDefinition, bool cancelled,
            Exception error) {
            if (!cancelled && error == null) {
                // Rebuilds the row from the returned definition through UpdateAlert.
                UpdateAlert(alertDefinition);
            }
            else {
                HandleException(error, Strings.ErrorEditingAlert);
            }
        }

        private void PriceAlerterCommunication_AlertAdded(int result, AlertDefinition alertDefinition, bool cancelled,
            Exception error) {
            if (!cancelled && error == null) {
                // Adds the new row and then subscribes its instrument through AddAlert.
                AddAlert(alertDefinition);
            }
            else {
                HandleException(error, Strings.ErrorAddingAlert);
            }
        }

        #endregion

        #region TradeMakerAlerter handlers

        /// <summary>
        /// Rewrites the trade-idea columns of each row on the event's instrument. Count and tooltip
        /// are cleared first and then filled from e.Data when present, so a null e.Data leaves the
        /// rows with zero ideas. Example: three ideas, one lacking the Read bit, with advertising
        /// enabled, give a count of 3 and InAlert set to true.
        /// </summary>
        protected void TradeMakerAlerter_SomethingChanged(object sender,
            InstrumentAlerterEventArgs<TradeMakerInfo, InstrumentData> e) {
            // Must take care to not reorder grid rows while iterating on rows.
            var occurrences = new List<PriceAlerterModelItem>(_priceAlerterList.AllItems);
            foreach (var modelItem in occurrences) {
                if (e.Instrument == modelItem.InstrumentData) {
                    modelItem.TradeMakerRecommendationCount = 0;
                    modelItem.TradeMakerToolTipText = String.Empty;

                    if (e.Data != null) {
                        modelItem.TradeMakerRecommendationCount = e.Data.TradeIdeaList.Count;
                        modelItem.TradeMakerToolTipText = UIHelper.GetInstrumentTypeTooltipText(e.Data, true);
                        // The unseen flag is reset here and is raised again only when advertising
                        // is enabled and at least one idea lacks the Read state.
                        modelItem.TradeMakerRecommendationInAlert = false;

                        if (Shell.Settings.IsTradeMakerAdvertisingEnabled) {
                            foreach (TradeIdea idea in e.Data.TradeIdeaList) {
                                // An idea counts as unseen when its UserState lacks the Read bit,
                                // and the first such idea settles the flag.
                                if ((idea.UserState & TradeIdeaUserState.Read) == 0) {
                                    modelItem.TradeMakerRecommendationInAlert = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // All rows, changed or not, go back into the list in one Update after the loop.
            _priceAlerterList.Update(occurrences);
        }

        #endregion

        #region TradeMaker Advertising Handling

        // Detaches the flash handler from the shell and settles the flash state of the items.
        private void StopFlashTimer() {
            // Unhooking first stops any later tick from changing Flash while the rows are settled.
            Shell.TimerFlash -= Shell_TimerFlash;

            // Rows that are both in alert and Flashing stay lit, and every other lit row is turned
            // off. Update runs only for rows whose Flash value actually changes.
            foreach (var modelItem in _priceAlerterList.AllItems) {
                if (modelItem.TradeMakerRecommendationInAlert && modelItem.Flashing) {
                    if (!modelItem.Flash) {
                        modelItem.Flash = true;
                        _priceAlerterList.Update(modelItem);
                    }
                }
                else if (modelItem.Flash) {
                    modelItem.Flash = false;
                    _priceAlerterList.Update(modelItem);
                }
            }
        }

        // Attaches the TradeMakerAdvertising handler (Shell_TimerFlash) to the shell's flash timer.
        private void StartFlashTimer() {
            // The mode is checked again here, so in any mode other than Blink this call hooks
            // nothing.
            if (Shell.Settings.TradeMakerAdvertisingAnimation == TradeMakerAdvertisingAnimation.Blink) {
                Shell.TimerFlash += Shell_TimerFlash;
            }
        }

        // PriceAlerterList. Handles TradeMaker Alert flash timer.
        private void Shell_TimerFlash(object sender, TimerFlashEventArgs e) {
            // Only rows in alert are touched. On each tick, DeciSec values below 5 set Flash to
            // true and the rest set it to false; for example, 3 lights a row and 7 darkens it.
            // Rows whose Flash already matches are left alone.
            foreach (var modelItem in _priceAlerterList.AllItems) {
                if (modelItem.TradeMakerRecommendationInAlert) {
                    // StartFlashing runs the first time a row is seen in alert, while Flashing is
                    // still false.
                    if (!modelItem.Flashing)
                        modelItem.StartFlashing();

                    bool alternativeFlash = e.DeciSec < 5;
                    if (alternativeFlash != modelItem.Flash) {
                        modelItem.Flash = alternativeFlash;
                        if (alternativeFlash == modelItem.Flash)
                            _priceAlerterList.Update(modelItem);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Wraps the single new row in a list for Add, then handles its subscription.
        /// </summary>
        private void AddAlert(AlertDefinition alertDefinition) {
            var modelItem = CreateModelItem(alertDefinition);
            _priceAlerterList.Add(new List<PriceAlerterModelItem>{modelItem});
            EnsureTradeMakerSubscription(modelItem);
        }

        /// <summary>
        /// Applies when the instrument is valid, AddSubscription returns false and advertising is
        /// enabled. In that case the row takes its flash and recommendation fields from the first
        /// row found on the same instrument, instead of waiting for a new SomethingChanged event.
        /// </summary>
        private void EnsureTradeMakerSubscription(PriceAlerterModelItem modelItem) {
            var instrumentData = modelItem.InstrumentData;

            if (instrumentData.IsValid && !_tradeMakerAlerter.AddSubscription(instrumentData) && Shell.Settings.IsTradeMakerAdvertisingEnabled) {
                // The subscription is already fetched. Copy from preexisting model item, if found.
                var stateSupplier = GetModelItem(instrumentData);
                if (stateSupplier != null)
                    CopyTradeMakerState(from: stateSupplier, to: modelItem);
            }
        }

        /// <summary>
        /// Copies only the five trade-idea display fields; alert fields such as Active and Repeat
        /// stay with the row itself.
        /// </summary>
        private static void CopyTradeMakerState(PriceAlerterModelItem from, PriceAlerterModelItem to) {
            to.Flash = from.Flash;
            to.Flashing = from.Flashing;
            to.TradeMakerRecommendationCount = from.TradeMakerRecommendationCount;
            to.TradeMakerRecommendationInAlert = from.TradeMakerRecommendationInAlert;
            to.TradeMakerToolTipText = from.TradeMakerToolTipText;
        }

        /// <summary>
        /// Linear scan that returns the first row on the instrument, or null. It decides both
        /// whether a subscription is still needed and which row supplies copied state.
        /// </summary>
        private PriceAlerterModelItem GetModelItem(InstrumentData data) {
            foreach (var item in _priceAlerterList.AllItems) {
                if (item.InstrumentData == data)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Builds a new row object from the definition and passes it to Update, whereas the toggles
        /// update the existing row object in place.
        /// </summary>
        private void UpdateAlert(AlertDefinition alertDefinition) {
            var modelItem = CreateModelItem(alertDefinition);
            _priceAlerterList.Update(modelItem);
        }

        /// <summary>
        /// Parses the trigger condition to find the instrument it uses, then resolves that
        /// instrument through the shell's instrument store. The row wraps both the definition and
        /// that instrument.
        /// </summary>
        private static PriceAlerterModelItem CreateModelItem(AlertDefinition alertDefinition) {
            Instrument liveInstrument = PriceAlerterUtils.GetUsedInstrument(Language.ParseExpression(alertDefinition.TriggerCondition));

            var instrument = ClientStation.Shell.Instruments.GetInstrument(liveInstrument);
            return new PriceAlerterModelItem(alertDefinition, instrument);
        }

        /// <summary>
        /// Lazy: each enumeration builds new row objects. The list handler therefore materialises
        /// it once with ToList.
        /// </summary>
        private static IEnumerable<PriceAlerterModelItem> CreateModelItems(IEnumerable<AlertDefinition> alertDefs) {
            foreach (AlertDefinition alertDefinition in alertDefs) {
                yield return CreateModelItem(alertDefinition);
            }
        }

        /// <summary>
        /// Copies the grid's current layout into the properties whenever the grid reports a change,
        /// so the next ModulePersistState writes it.
        /// </summary>
        private void StatefulControl_PersistenceStateChanged(Object sender, EventArgs e) {
            _moduleProperties.GridViewState = gridView.GridView.GetState();
        }

        /// <summary>
        /// A null font is ignored; otherwise the stored configuration takes the new font with
        /// UseSpecificFont set to true.
        /// </summary>
        private void CurrentFontChanged(Object sender, EventArgs e) {
            if (gridView.CurrentFont != null) {
                _moduleProperties.FontConfiguration = FontConfiguration.FromFont(gridView.CurrentFont, true);
            }
        }

        /// <summary>
        /// Displays an error message and logs the exception.
        /// </summary>
        /// <param name="exc"><see cref="Exception"/> object occurred.</param>
        /// <param name="message">Optional message to be displayed to use.</param>
        private void HandleException(Exception exc, String message) {
            ExceptionHandling.HandleException(exc);
            UIMessageUtils.Error(this, UIMessageUtils.DisplayMethod.InfoBar, message, exc);
        }

        /// <summary>
        /// Opens the PriceAlerterSettings dialog over the current service connection. Only OK
        /// broadcasts SettingsChanged to the shell, and the dialog is disposed either way.
        /// </summary>
        private void SelectColumns() {
            using (PriceAlerterSettings settings = new PriceAlerterSettings(this, _priceAlerterCommunication)) {
                if (settings.ShowDialog(this) == DialogResult.OK)
                    Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SettingsChanged, null));
            }
        }

        /// <summary>
        /// The handler for when the user chooses to launch another module from a context menu item that is not generated by this module itself.
        /// </summary>
        private void Dalneza_ContextMenuModule_OnClick(Object sender, EventArgs e) {
            // The instruments come from the whole selection, but the account comes from
            // CurrentAlert alone; with no current alert the account is null.
            var instruments = GetSelectedInstruments();
            var selectedAlerts = gridView.CurrentAlert;
            string accountId = selectedAlerts?.AccountID;

            UIHelper.LaunchModule(sender as ToolStripMenuItem, instruments, accountId, ModuleStatistics, ModuleLaunchHelper.LocationOf(this));
        }


        /// <summary>
        /// The row shows the requested value at once. The service reply then either confirms it
        /// through a refetch or has AlertEnabled invert it back.
        /// </summary>
        private void mnuEnableAlert_Click(object sender, EventArgs e) {
            var selectedAlert = gridView.CurrentAlert;

            if (selectedAlert != null) {
                PriceAlertActiveChange(selectedAlert);
                _priceAlerterList.Update(selectedAlert);
            }
        }

        /// <summary>
        /// Mirrors the Active toggle for the recurring flag, with AlertIsRecurringSet confirming or
        /// undoing it.
        /// </summary>
        private void mnuChangeAlertRepetition_Click(object sender, EventArgs e) {
            var selectedAlert = gridView.CurrentAlert;

            if (selectedAlert != null) {
                PriceAlertRepeatChange(selectedAlert);
                _priceAlerterList.Update(selectedAlert);
            }
        }

        private void ContextMenuEditSelectAll_OnClick(object sender, EventArgs e) {
            gridView.SelectAll();
        }

        /// <summary>
        /// The two export handlers share the CSV column view and differ only in which rows they
        /// pass: the selected rows or the grid's display list.
        /// </summary>
        private void ContextMenuExportToCSV_OnClick(object sender, EventArgs e) {
            ExportUtils.ShowCSVExportDialog(ModuleDisplayName, gridView.GetGridExportViewForCSV(), gridView.GridView.ViewModel.SelectedRowItems);
        }

        private void ContextMenuExportAllToCSV_OnClick(object sender, EventArgs e) {
            ExportUtils.ShowCSVExportDialog(ModuleDisplayName, gridView.GetGridExportViewForCSV(), gridView.GridView.ViewModel.DisplayList);
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e) {
            gridView.GridView.CopySelectedItemsToClipboard();
        }

        private void mnuChooseColumns_OnClick(object sender, EventArgs e) {
            gridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
        }

        private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e) {
            //change visibility
            _pnlHeader.Visible = !_pnlHeader.Visible;
            // Stored in the properties so ModulePersistState saves it and ModuleInitialize
            // restores it; the button panel below works the same way.
            _moduleProperties.HeaderPanelVisible = _pnlHeader.Visible;
        }

        private void ContextMenuButtonPanel_OnClick(object sender, EventArgs e) {
            pnlButtons.Visible = !pnlButtons.Visible;
            _moduleProperties.ButtonPanelVisible = pnlButtons.Visible;
        }

        /// <summary>
        /// Presets the dialog from the stored configuration. OK changes both the stored
        /// configuration and the grid font, and Cancel leaves both unchanged.
        /// </summary>
        private void ContextMenuFont_OnClick(object sender, EventArgs e) {
            using (SelectFont fontDialog = new SelectFont()) {
                fontDialog.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
                fontDialog.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;
                if (fontDialog.ShowDialog(this) == DialogResult.OK) {
                    var newFontConfiguration = FontConfiguration.FromFont(fontDialog.FontSelection.SelectedFont,
                        fontDialog.FontSelection.UseSpecificFont);
                    _moduleProperties.FontConfiguration = newFontConfiguration;
                    gridView.CurrentFont = fontDialog.FontSelection.SelectedFont;
                }
            }
        }

        /// <summary>
        /// Builds details-module parameters from the clipboard. An AlertDefinition supplies
        /// comment, condition, active flag, expiry and recurrence as strings, and dragged
        /// instruments supply the first instrument. With neither present, the details module opens
        /// with empty parameters.
        /// </summary>
        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e) {
            var clipBoardData = Clipboard.GetDataObject();

            if (clipBoardData != null) {
                var parameters = new ModuleParameters();

                // Pasting alert condition
                if (clipBoardData.GetDataPresent(typeof(AlertDefinition).FullName)) {
                    var alertDefinition = (AlertDefinition)clipBoardData.GetData(typeof(AlertDefinition).FullName);

                    parameters["PA_SelectedAlertComment"] = alertDefinition.Description;
                    parameters["PA_SelectedAlertCondition"] = alertDefinition.TriggerCondition;
                    parameters["PA_SelectedAlertIsActive"] = alertDefinition.Enabled.ToString();
                    parameters["PA_SelectedAlertExpiryDate"] = alertDefinition.ExpiryDate.ToString();
                    parameters["PA_SelectedAlertIsReccuring"] = alertDefinition.IsRecurring.ToString();
                }

                DragAssist drag = new DragAssist(clipBoardData);
                if (drag.DragList != null) {
                    var instruments = Shell.Instruments.GetInstruments(drag.DragList);

                    // Only the first instrument is checked: if its Type shares no bit with
                    // AllowedInstrumentTypes the AND is zero, a warning appears, and nothing
                    // launches.
                    if (instruments.Count > 0 && (instruments[0].Type & AllowedInstrumentTypes) == 0) {
                        UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar,
                            Strings.ErrorUnsupportedInstrumentType);
                        return;
                    }

                    if (instruments.Count > 0) {
                        parameters.InstrumentPersistDataList.Add(instruments[0].GetPersistData());
                    }
                }

                LaunchDetailsModule(parameters);
            }
        }

        private void mnuSettings_Click(object sender, EventArgs e) {
            SelectColumns();
        }

        /// <summary>
        /// The allowed types are filtered inside the helper. Unlike paste, the drop also adds the
        /// service user's account to the parameters.
        /// </summary>
        private void GridView_DragDrop(object sender, DragEventArgs e) {
            InstrumentDataList instruments;
            if (UIHelper.GetInstrumentsFromDataObject(e.Data, AllowedInstrumentTypes, InstrumentOptions.None,
                    out instruments) && instruments.Count > 0) {
                var parameters = new ModuleParameters();
                parameters.InstrumentPersistDataList.Add(instruments[0].GetPersistData());
                parameters.Account = _priceAlerterCommunication.UserInfo.AccountId;

                LaunchDetailsModule(parameters);
            }
        }

        /// <summary>
        /// The effect starts at None and becomes Copy only when the data holds an allowed
        /// instrument, which is what lets a drop reach GridView_DragDrop.
        /// </summary>
        private void GridView_DragEnter(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.None;
            if (UIHelper.HasInstruments(e.Data, AllowedInstrumentTypes, InstrumentOptions.None, ForexOptionStrategyTypes.None)) {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void GridView_ContextMenuNeeded(object sender,
            Controls.Grid.View.ContextMenuEventArgs e) {
            // The grid's own menu request runs the same build and post-build steps as any other
            // module menu.
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        /// <summary>
        /// Launches only for a row whose instrument the alerter reports a state for; the returned
        /// state and comment are not used here.
        /// </summary>
        private void GridView_TradeMakerAlertClicked(object sender, AlertClickedEventArgs args) {
            var modelItem = args.ModelItem;
            int instrumentState;
            string instrumentComment;
            if (modelItem != null && _tradeMakerAlerter.GetInstrumentState(modelItem.InstrumentData, out instrumentState, out instrumentComment)) {
                _tradeMakerAlerter.LaunchTradeMaker(modelItem.InstrumentData);
            }
        }

        /// <summary>
        /// Opens the details module for the double-clicked alert, or focuses it if it is already
        /// open.
        /// </summary>
        private void GridView_AlertDoubleClicked(object sender, AlertClickedEventArgs args) {
            ShowDetailsDialog(args.ModelItem.AlertDefinitionID);
        }

        /// <summary>
        /// Edits to Active and Repeat never write the pushed value; they send a toggle request
        /// instead. A Comment edit is sent as a full definition update only when IsCommentModified
        /// reports a change. Handled is set for these three columns only.
        /// </summary>
        private void GridView_CellValuePushed(object sender,
            Controls.Grid.View.CellValuePushedEventArgs e) {
            if (e.GridItem is IGridRowItem) {
                PriceAlerterModelItem modelItem = ((IGridRowItem)e.GridItem).WrappedObject as PriceAlerterModelItem;

                if (modelItem != null) {
                    if (e.ColumnName == PriceAlerterGridColumn.Active.ToString()) {
                        PriceAlertActiveChange(modelItem);
                        e.Handled = true;
                    }
                    else if (e.ColumnName == PriceAlerterGridColumn.Repeat.ToString()) {
                        PriceAlertRepeatChange(modelItem);
                        e.Handled = true;
                    }
                    else if (e.ColumnName == PriceAlerterGridColumn.Comment.ToString()) {
                        modelItem.Comment = (string)e.Value;
                        if (modelItem.IsCommentModified) {
                            _priceAlerterCommunication.UpdateAlertDefinition(modelItem.AlertDefinition);
                        }

                        e.Handled = true;
                    }
                }
            }
        }

        private void GridView_SelectionChanged(object sender, EventArgs e) {
            UpdateButtonEnabledStates();
        }

        /// <summary>
        /// Counts the selected rows up to two. Zero leaves both flags false, one sets both true,
        /// and a second clears only-one. Example: two selected rows enable Delete and disable Edit.
        /// </summary>
        private void UpdateButtonEnabledStates() {
            btnNewAlert.Enabled = true; // always available
            var lstSelectedItems = gridView.SelectedAlerts;
            var atLeastOneSelected = false;
            var onlyOneSelected = false;
            foreach (var itemData in lstSelectedItems) {
                if (!atLeastOneSelected) {
                    atLeastOneSelected = true;
                    onlyOneSelected = true;
                }
                else {
                    onlyOneSelected = false;
                    break;
                }
            }

            btnEditAlert.Enabled = onlyOneSelected; // enable the edit button only when exactly 1 item is selected
            btnDeleteAlert.Enabled = atLeastOneSelected;
        }

        private void ContextMenuEditDelete_OnClick(Object sender, EventArgs e) {
            // Any answer other than Yes cancels the deletion.
            if (UserMessage.AskQuestion(Strings.DeleteAllAlertsConfirmaton, true, false, this) != DialogResult.Yes)
                return;

            DeleteAlertDefinition(gridView.SelectedAlerts, true);
        }

        private void btnEditAlert_Click(object sender, EventArgs e) {
            if (gridView != null && gridView.CurrentAlert != null)
                ShowDetailsDialog(gridView.CurrentAlert.AlertDefinitionID);
        }

        private void btnNewAlert_Click(object sender, EventArgs e) {
            ShowDetailsDialog(0);
        }

        /// <summary>
        /// An ID of 0 means a new alert, and the details module opens with null parameters. A
        /// positive ID already in OpenedAlertDetailsCache focuses that open module instead of
        /// launching another. Critical exceptions are logged and rethrown, and others are logged
        /// and shown in the info bar.
        /// </summary>
        private void ShowDetailsDialog(int id) {
            try {
                if (id > 0 && OpenedAlertDetailsCache.Instance.ContainsKey(id)) {
                    var module = OpenedAlertDetailsCache.Instance[id];

                    if (module != null)
                        module.Focus();
                }
                else {
                    ModuleParameters parameters = null;

                    if (id > 0) {
                        parameters = new ModuleParameters();
                        parameters["AlertDefinitionId"] = id.ToString();
                    }

                    LaunchDetailsModule(parameters);
                }
            }
            catch (Exception ex) {
                ClientStation.Log.Error(string.Format("PriceAlerterList: Error showing details dialog for alert {0}", id), ex);
                if (Util.IsCriticalException(ex))
                    throw;

                UIMessageUtils.Error(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorShowingAlertDetailsDialog, ex);
            }
        }

        private void LaunchDetailsModule(ModuleParameters parameters) {
            // Every details launch goes through here, under the same module name that
            // ModuleBuildContextMenu removes from its launch entries.
            Shell.LaunchModule("Alert.Price.Details", parameters, LaunchState.Normal, ModuleStatistics,
                ModuleLaunchHelper.LocationOf(this));
        }

        private void _alertListQueryTimer_Tick(object sender, EventArgs e) {
            // Stopping inside Tick is what makes the timer fire once per burst of notifications.
            _alertListQueryTimer.Stop();
            _priceAlerterCommunication.GetUserAlertDefinitions();
        }

        private void PriceAlertRepeatChange(PriceAlerterModelItem modelItem) {
            // The request carries the inverted value, and the row is flipped to match.
            // AlertIsRecurringSet inverts it again if the request fails.
            _priceAlerterCommunication.SetAlertDefinitionIsRecurring(modelItem.AlertDefinitionID, !modelItem.Repeat);
            modelItem.Repeat = !modelItem.Repeat; // revert it back. Will be reset when response from service arrives.
        }

        private void PriceAlertActiveChange(PriceAlerterModelItem modelItem) {
            // Same pattern for Active: the row shows the requested value until the reply confirms
            // or undoes it.
            _priceAlerterCommunication.EnableAlertDefinition(modelItem.AlertDefinitionID, !modelItem.Active);
            modelItem.Active = !modelItem.Active; // revert it back. Will be reset when response from service arrives.
        }

        /// <summary>
        /// Announces each alert to the shell with its ID as deleted from the list side. The
        /// collected IDs then go out in one bulk request when deleteFromDB is true. An empty
        /// selection sends nothing and leaves the buttons unchanged.
        /// </summary>
        private void DeleteAlertDefinition(IEnumerable<PriceAlerterModelItem> alerts, bool deleteFromDB) {
            var ids = new List<int>();
            foreach (var item in alerts) {
                Shell.Notify(this,
                    new NotifyEventArgs(ClientStationEvent.AlertDeletedNotification,
                        new AlertDeletedNotificationInfo(item.AlertDefinitionID,
                            AlertDeletedNotificationInfo.NotificationWay.FromListToDetails)));

                ids.Add(item.AlertDefinitionID);
            }

            if (ids.Count > 0) {
                if (deleteFromDB)
                    _priceAlerterCommunication.DeleteAlertDefinitionBulk(ids);

                UpdateButtonEnabledStates();
            }
        }

        /// <summary>
        /// Creates and lays out the controls. The timer is added to components, so
        /// components.Dispose also releases it. Button clicks are wired here, while grid events are
        /// wired in ModuleInitialize.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PriceAlerterList));
            _alertListQueryTimer = new Timer(components);
            gridView = new PriceAlerterGridView();
            _filterHighlightControl = new FilterAndHighlightControl();
            _pnlHeader = new FlowLayoutPanel();
            pnlButtons = new Panel();
            btnDeleteAlert = new Button();
            btnEditAlert = new Button();
            btnNewAlert = new Button();
            _pnlHeader.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // gridView
            // 
            gridView.CurrentFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(gridView, "gridView");
            gridView.Name = "gridView";
            // 
            // _filterHighlightControl
            // 
            _filterHighlightControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(_filterHighlightControl, "_filterHighlightControl");
            _filterHighlightControl.Name = "_filterHighlightControl";
            _filterHighlightControl.ToolTipProvider = ModuleToolTip;
            // 
            // _pnlHeader
            // 
            resources.ApplyResources(_pnlHeader, "_pnlHeader");
            _pnlHeader.Controls.Add(_filterHighlightControl);
            _pnlHeader.Name = "_pnlHeader";
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnDeleteAlert);
            pnlButtons.Controls.Add(btnEditAlert);
            pnlButtons.Controls.Add(btnNewAlert);
            resources.ApplyResources(pnlButtons, "pnlButtons");
            pnlButtons.Name = "pnlButtons";
            // 
            // btnDeleteAlert
            // 
            resources.ApplyResources(btnDeleteAlert, "btnDeleteAlert");
            btnDeleteAlert.Name = "btnDeleteAlert";
            btnDeleteAlert.Tag = "";
            btnDeleteAlert.UseVisualStyleBackColor = true;
            btnDeleteAlert.Click += ContextMenuEditDelete_OnClick;
            // 
            // btnEditAlert
            // 
            resources.ApplyResources(btnEditAlert, "btnEditAlert");
            btnEditAlert.Name = "btnEditAlert";
            btnEditAlert.Tag = "";
            btnEditAlert.UseVisualStyleBackColor = true;
            btnEditAlert.Click += btnEditAlert_Click;
            // 
            // btnNewAlert
            // 
            resources.ApplyResources(btnNewAlert, "btnNewAlert");
            btnNewAlert.Name = "btnNewAlert";
            btnNewAlert.Tag = "";
            btnNewAlert.UseVisualStyleBackColor = true;
            btnNewAlert.Click += btnNewAlert_Click;
            // 
            // PriceAlerterList
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gridView);
            Controls.Add(_pnlHeader);
            Controls.Add(pnlButtons);
            Name = "PriceAlerterList";
            _pnlHeader.ResumeLayout(false);
            pnlButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Holds the settings this module persists. Each setter calls NotifyChange only when the
        /// value changes, compared by value for the flags and by reference for font and grid state.
        /// Assigning an equal but distinct object therefore still counts as a change.
        /// </summary>
        private class ModuleProperties : ModulePropertiesBase {
            private const string ButtonPanelVisiblePersistKey = "ButtonPanelVisible";
            private const string HeaderPanelVisiblePersistKey = "HeaderPanelVisible";

            private bool _buttonPanelVisible;
            private GridViewState _gridViewState;
            private bool _headerPanelVisible;
            private FontConfiguration _fontConfiguration;

            public ModuleProperties(ModulePlugIn module) : base(module) {
            }

            public bool ButtonPanelVisible {
                get { return _buttonPanelVisible; }
                set {
                    if (_buttonPanelVisible != value) {
                        _buttonPanelVisible = value;
                        NotifyChange();
                    }
                }
            }

            public FontConfiguration FontConfiguration {
                get { return _fontConfiguration; }
                set {
                    if (!ReferenceEquals(_fontConfiguration, value)) {
                        _fontConfiguration = value;
                        NotifyChange();
                    }
                }
            }

            public GridViewState GridViewState {
                get { return _gridViewState; }
                set {
                    if (!ReferenceEquals(_gridViewState, value)) {
                        _gridViewState = value;
                        NotifyChange();
                    }
                }
            }

            public bool HeaderPanelVisible {
                get { return _headerPanelVisible; }
                set {
                    if (_headerPanelVisible != value) {
                        _headerPanelVisible = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Reports any two property sets as different.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties) {
                return false;
            }

            /// <summary>
            /// The panel flags are always written, and the font and grid state only when not null.
            /// A grid-state save error is logged unless critical, so the rest of the state is still
            /// written.
            /// </summary>
            protected override void DoExportModuleState(IPersistedDataSetter data) {
                data.SetValue(ButtonPanelVisiblePersistKey, ButtonPanelVisible);
                data.SetValue(HeaderPanelVisiblePersistKey, HeaderPanelVisible);

                if (FontConfiguration != null)
                    FontConfiguration.Save(data);

                try {
                    if (GridViewState != null)
                        GridViewState.Save(data);
                }
                catch (Exception ex) {
                    if (Util.IsCriticalException(ex))
                        throw;

                    ClientStation.Log.Error("PriceAlerterList: Error persisting grid state to the workspace.", ex);
                }
            }

            /// <summary>
            /// Loading writes the backing fields directly, so no NotifyChange fires. Missing keys
            /// default both panels to visible. A failed grid-state load is logged, and the
            /// GridViewState created just before Load stays in the field.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data) {
                _buttonPanelVisible = data.GetValue(ButtonPanelVisiblePersistKey, true);
                _headerPanelVisible = data.GetValue(HeaderPanelVisiblePersistKey, true);

                _fontConfiguration = new FontConfiguration();
                _fontConfiguration.Load(data);

                try {
                    _gridViewState = new GridViewState();
                    _gridViewState.Load(data);
                }
                catch (Exception ex) {
                    if (Util.IsCriticalException(ex))
                        throw;

                    ClientStation.Log.Error("PriceAlerterList: Error retrieving the grid state from the workspace, using default settings.", ex);
                }
            }

            /// <summary>
            /// No module parameters feed these settings.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters) {
            }

            /// <summary>
            /// Resets to both panels visible, a new default FontConfiguration and no grid layout,
            /// which ModuleInitialize then treats as nothing to apply.
            /// </summary>
            protected override void DoResetParameters() {
                _buttonPanelVisible = true;
                _fontConfiguration = new FontConfiguration();
                _gridViewState = null;
                _headerPanelVisible = true;
            }
        }
    }
}
