/*
 * Hosts a WPF chart-and-toolbar control inside a WinForms client-station module and connects it to
 * the shell. Instruments arrive from module parameters, drag-and-drop, the clipboard and
 * module-linking notifications; they are resolved against SupportedTypes and fed to the chart.
 * Title and default-instrument changes flow back out as captions and linking notifications. The UI
 * is built once, guarded by _initializedUI, after the client list refresh calls back. Suspend
 * disposes the element host and pauses the feed, and resume wraps the same chart in a new host.
 * The nested ModuleProperties carries chart state to and from the workspace as XML, so its import
 * must run before InitializeModuleUI restores from it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using DravaRia.Common;
using DravaRia.Control;
using DravaRia.Control.Persisting;
using DravaRia.Control.Persisting.StateContainers;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel;
using DravaRia.JsonDataFeed;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Components;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class Chart2Module : ModulePlugIn, IMessagingProvider, IChartDefaultSettingsProvider
    {
        
        /// <summary>
        /// Bit flags tested against ModuleItem.ConfigMode. A ConfigMode of 3 enables both features,
        /// 2 enables only batched requests, and 0 enables neither.
        /// </summary>
        [Flags]
        public enum ConfigModes
        {
            /// <summary>
            /// Indicates that the module supports Order Management
            /// </summary>
            IsOrderManagementConfigured = 1 << 0,

            /// <summary>
            /// Indicates that the module uses batched requests to fetch feed data from the server instead of individual requests for each type of data requested
            /// </summary>
            IsBatchedDataFeedRequestsConfigured = 1 << 1
        }

        // Chart service base Url setting
        private const string ChartServerBaseUrl = "ChartServerBaseUrl";

        // Whether the chart module should use a single RequestFeed call for fetching bars, last price and depth of market price (DoM) instead of three separate calls for the three types
        private const string UseBatchedDataFeedRequests = "UseBatchedDataFeedRequests";

        /// <summary>
        /// Mask of instrument kinds the chart accepts. It is passed to every instrument lookup, and
        /// SelectInstrument ANDs it with an instrument's Type, so a result of zero means the
        /// instrument is rejected.
        /// </summary>
        internal static readonly InstrumentTypes SupportedTypes = InstrumentTypes.FutureByProduct | InstrumentTypes.FutureProduct |
                                                                  InstrumentTypes.StockOption | InstrumentTypes.StockOptionByProduct |
                                                                  InstrumentTypes.SingleStock | InstrumentTypes.SingleStockByProduct |
                                                                  InstrumentTypes.FutureSpread;

        /// <summary>
        /// Holds the state imported from the workspace and exported back to it. The chart also
        /// receives this object at construction.
        /// </summary>
        private readonly ModuleProperties _moduleProperties;

        /// <summary>
        /// Created lazily by InitializeChart, so it stays null until the client refresh has
        /// triggered UI initialization. Handlers that run earlier must check it.
        /// </summary>
        private ChartWithToolbar _chartWithToolbar;

        /// <summary>
        /// Application-wide WinForms filter that is added in InitializeModuleUI. It must be removed
        /// on dispose, or the application keeps calling into this module.
        /// </summary>
        private ChartModuleKeyMessageFilter _messageFilter;

        private CSMouseWheelMessageFilter _mouseWheelMessageFilter;

        private CSPositionsAndOrdersProvider _positionsAndOrderProvider;

        private CSTimeZoneProvider _timeZoneProvider;

        private CSPricesProvider _pricesProvider;

        private IClientInformation _clientInformation;

        /// <summary>
        /// Set before the chart is built, so re-entrant calls to InitializeModuleUI return at once.
        /// Also gates persisting chart state and handling UI events.
        /// </summary>
        private bool _initializedUI;

        /// <summary>
        /// Drop effect decided once in DragEnter and replayed on every DragOver, so instruments are
        /// not re-resolved on each mouse move. It is cleared by leave and drop.
        /// </summary>
        private System.Windows.DragDropEffects? _dragState;

        /// <summary>
        /// One pending delayed shell message at most. A new delay replaces the reference, and
        /// KillMessageTimer disposes and nulls it.
        /// </summary>
        private Timer _messageTimer;
        /// <summary>
        /// Created and destroyed with the module's visibility, while the chart it wraps lives on.
        /// </summary>
        private ChartElementHost _elementHost;

        private TradeMakerAlerter _tradeMakerAlerter;

        private readonly IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Client types allowed to use order management. The feature also needs the
        /// IsOrderManagementConfigured bit in ConfigMode.
        /// </summary>
        private static readonly ClientTypes[] SupportedClientTypesForOrderManagement = new[]
                                                                                           {
                                                                                               ClientTypes.Professional,
                                                                                               ClientTypes.Retail,
                                                                                               ClientTypes.DalnezaUser,
                                                                                               ClientTypes.DalnezaMasterUser,
                                                                                               ClientTypes.DalnezaAdministrator,
                                                                                               ClientTypes.DalnezaDeveloper,
                                                                                               ClientTypes.MakoUser,
                                                                                           };

        /// <summary>
        /// Parameterless path used by the plug-in host. It pulls IClientInformation from the client
        /// station service container and delegates to the other constructor.
        /// </summary>
        public Chart2Module() : this(((IServiceProviderExt)ClientStation.Services).GetService<IClientInformation>()) 
        {
        }

        /// <summary>
        /// The notifier routes incoming linked-instrument contracts to
        /// HandleInstrumentContractNotification. Disposed is hooked here so chart resources are
        /// released with the control.
        /// </summary>
        public Chart2Module(IClientInformation clientInformation)
        {
            _clientInformation = clientInformation;
            InitializeComponent();
            _moduleProperties = new ModuleProperties(this);
            Disposed += Chart2Module_Disposed;
            _instrumentNotifier = new ModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification);
        }

        /// <summary>
        /// Notification is disabled while parameters are imported so that the import does not mark
        /// the module changed. InitializeModuleUI turns it back on after the state is restored. The
        /// UI itself waits for the ClientInformation_ClientsUpdated callback.
        /// </summary>
        protected override void ModuleInitialize()
        {
            _moduleProperties.EnableNotify = false;
            _moduleProperties.ImportParameters(Parameters);
            _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
            CreateTradeMakerAlerter();
        }

        /// <summary>
        /// The alerter is created here too because state import can be the first entry point.
        /// CreateTradeMakerAlerter only creates one the first time.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            CreateTradeMakerAlerter();
            _moduleProperties.ImportModuleState(data);
        }

        /// <summary>
        /// The chart state is captured only if the UI exists. Otherwise the previously imported
        /// state stays in _moduleProperties and is written back unchanged.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            if (_initializedUI)
            {
                _moduleProperties.ChartPersistableState = _chartWithToolbar.PersistPersistableState(new CSInstrumentPersisting(Shell));
                _moduleProperties.ChartPositionalState = _chartWithToolbar.PersistPositionalState();
            }

            _moduleProperties.ExportModuleState(data);
        }

        /// <summary>
        /// Reusing a module builds the UI if needed, then replaces the displayed instruments with
        /// those in the new parameters. Null parameters leave instruments null, which
        /// AddInstruments ignores.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            CreateTradeMakerAlerter();
            InitializeModuleUI();
            InstrumentDataList instruments = null;
            if (parameters != null)
            {
                UIHelper.GetInstrumentsFromModuleParameters(parameters, SupportedTypes, InstrumentOptions.DissolveFutureSpreads, -1, out instruments);
            }
            AddInstruments(instruments, true);
            return true;
        }

        /// <summary>
        /// The first charted instrument becomes the single trade-maker subscription shown in the
        /// menu. A separator follows the modules section only if that section added items. Copy is
        /// enabled only when the chart has instruments, and Paste only when the clipboard holds
        /// instrument persist objects.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            IList<InstrumentData> menuInstruments = _chartWithToolbar.GetInstruments();
            var hasInstruments = menuInstruments.Count > 0;
            if (hasInstruments)
            {
                _tradeMakerAlerter.SetSingleSubscription(menuInstruments[0]);
                var moduleMenuItemsCount = ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, menuInstruments, ContextMenuModule_OnClick, this.ModuleItem, _tradeMakerAlerter);
                if (moduleMenuItemsCount > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
            }
            var editCopyItem = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
            editCopyItem.Enabled = hasInstruments;
            var editPasteItem = ContextMenuHelper.MakeModuleMenuPasteItem(ContextMenuEditPaste_OnClick);
            var canPaste = new DragAssist().ArePersistObjectsPresent(System.Windows.Forms.Clipboard.GetDataObject());
            editPasteItem.Enabled = canPaste;
            menu.Items.AddRange(new ToolStripItem[] { editCopyItem, editPasteItem, new ToolStripSeparator() });
            var settingsMenuItem = ChartContextMenu.CreateSettingsMenu(this, _chartWithToolbar.ViewModel, menu.ImageList);
            settingsMenuItem.DropDown.ImageList = menu.ImageList;
            menu.Items.AddRange(new ToolStripItem[] { settingsMenuItem });
        }

        /// <summary>
        /// UI events are ignored until the chart exists. The module-linking switch below runs
        /// regardless, because SelectInstrument tolerates a missing chart.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            if (_initializedUI)
            {
                switch (e.EventType)
                {
                    case ClientStationEvent.Disconnected:
                        ClientStation.Log.Debug("Chart2Module.ModuleOnNotify(Disconnected) - pausing chart feed");
                        Enabled = false;
                        _chartWithToolbar.Suspend();
                        break;
                    case ClientStationEvent.Reconnected:
                        Enabled = true;
                        // On reconnect the control is re-enabled, but a suspended module keeps its
                        // feed paused until ModuleResume.
                        if (this.ModuleIsSuspended)
                        {
                            ClientStation.Log.Debug("Chart2Module.ModuleOnNotify(Reconnected) - module is suspended, the chart feed will be paused");
                        }
                        else
                        {
                            ClientStation.Log.Debug("Chart2Module.ModuleOnNotify(Reconnected) - resuming chart feed");
                            _chartWithToolbar.Resume();
                        }
                        break;
                    case ClientStationEvent.DashBoardDataUpdated:
                        _positionsAndOrderProvider.RefreshAll();
                        break;
                    case ClientStationEvent.InstrumentDisplayModeChanged:
                        if (Shell == null) break;
                        _chartWithToolbar.InstrumentDisplayMode = Shell.InstrumentDisplayMode;
                        break;
                    case ClientStationEvent.OptionsChanged:
                        // Only a change to the local-time display option refreshes formatting.
                        // Other option names are ignored.
                        if (e.Data.ToString() != "DisplayDateTimeInLocalZone") break;
                        DravaRia.Control.FormattingProvider.OnFormattingChanged();
                        break;
                    case ClientStationEvent.RefreshRecentlyTradedInstruments:
                        _chartWithToolbar.RefreshRecentlyTradedInstruments();
                        break;
                    case ClientStationEvent.RecentSyncOnActivate:
                        // Re-reads the linking group only when the selector host holds an
                        // InstrumentSelectorSingle.
                        if (!(_chartWithToolbar.InstrumentSelectorHost.Child is InstrumentSelectorSingle instrumentSelector)) break;
                        instrumentSelector.ModuleLinkingGroup = Shell.ModuleLinkingGroups.GetGroup(this);
                        break;
                }
            }
            switch (e.EventType)
            {
                case ClientStationEvent.ModuleLinkingNotify:
                    _instrumentNotifier.HandleNotification(e.Data as InstrumentContract);
                    break;                
            }
        }

        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            DravaRia.Control.FormattingProvider.OnFormattingChanged();
        }

        protected override void ModuleSuspend()
        {
            // Suspend pauses polling, hides the chart and disposes the element host. Resume
            // reverses each step.
            HideViewAndSuspendPolling();            
        }

        protected override void ModuleResume()
        {
            ShowViewAndResumePolling();
        }

        private void HideViewAndSuspendPolling()
        {
            ClientStation.Log.Debug("Chart2Module.ModuleSuspend() - pausing chart feed");
            if (_chartWithToolbar != null)
            {
                _chartWithToolbar.Suspend();
                _chartWithToolbar.Hidden = true;
            }
            DestroyElementHost();
        }

        private void ShowViewAndResumePolling()
        {
            // May be the first time the UI is built if the module started out suspended.
            InitializeModuleUI();
            ClientStation.Log.Debug("Chart2Module.ModuleResume() - resuming chart feed");
            CreateElementHost();
            if (_chartWithToolbar != null)
            {
                _chartWithToolbar.Hidden = false;
                _chartWithToolbar.Resume();
            }
        }

        public override void ModulePrint()
        {
            // The command decides itself whether printing is possible, so this is a no-op when
            // CanExecute is false.
            if (_chartWithToolbar.ViewModel.PrintChartCommand.CanExecute(null))
            {
                _chartWithToolbar.ViewModel.PrintChartCommand.Execute(null);
            }
        }

        public override void ModulePrintPreview()
        {
            if (_chartWithToolbar.ViewModel.PrintPreviewChartCommand.CanExecute(null))
            {
                _chartWithToolbar.ViewModel.PrintPreviewChartCommand.Execute(null);
            }
        }

        public override int SupportedModuleLinkingVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Yields at most one notification, for the chart's default instrument. The list is empty
        /// before the chart exists or when that instrument is missing or invalid.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                var notifyArgsList = new List<NotifyEventArgs>();
                if (_chartWithToolbar != null)
                {
                    var instrument = _chartWithToolbar.GetDefaultInstrument();
                    if (instrument != null && instrument.IsValid)
                    {
                        notifyArgsList.Add(new NotifyEventArgs(ClientStationEvent.ModuleLinkingNotify, new InstrumentContract(instrument)));
                    }
                }
                return notifyArgsList;
            }
        }

        /// <summary>
        /// Two kinds of payload are accepted. Instrument lists are allowed if at least one entry
        /// resolves to a supported type, and an account is allowed if it is among the chart's valid
        /// accounts. Anything else gets DragDropEffects.None.
        /// </summary>
        private void Chart_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            bool allowDrag = false;

            IList<InstrumentPersistData> instruments;

            if (TryGetInstrumentsListFromDataObject(e.Data, out instruments))
            {
                InstrumentDataList init = Shell.Instruments.GetInstruments(instruments, Shell.ClientTradePreferences.TradeRegion,
                    SupportedTypes, InstrumentOptions.DissolveFutureSpreads);

                allowDrag = init != null && init.Count > 0;
            }
            else
            {
                Dalneza.Mits2.Communication.Clients.Account draggedAccount;
                if (TryGetAccountFromDataObject(e.Data, out draggedAccount))
                {
                    allowDrag = ValidAccount(draggedAccount);
                }
            }

            _dragState = allowDrag ? System.Windows.DragDropEffects.Copy : System.Windows.DragDropEffects.None;

            e.Effects = _dragState.Value;
        }

        private void Chart_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = _dragState.Value;
        }

        private void Chart_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            _dragState = null;
        }

        /// <summary>
        /// A plain drop replaces the charted instruments, and holding Shift or Ctrl adds to them
        /// instead. An account drop switches the chart's selected account.
        /// </summary>
        private void Chart_Drop(object sender, System.Windows.DragEventArgs e)
        {
            Dalneza.Mits2.Communication.Clients.Account draggedAccount;
            IList<InstrumentPersistData> instruments;

            if (TryGetInstrumentsListFromDataObject(e.Data, out instruments))
            {
                InstrumentDataList init = Shell.Instruments.GetInstruments(instruments, Shell.ClientTradePreferences.TradeRegion,
                    SupportedTypes, InstrumentOptions.DissolveFutureSpreads);

                if (init != null && init.Count > 0)
                {
                    bool retainCurrentlyDisplayedInstruments = ((e.KeyStates & DragDropKeyStates.ShiftKey) != 0) ||
                                                    ((e.KeyStates & DragDropKeyStates.ControlKey) != 0);

                    AddInstruments(init, !retainCurrentlyDisplayedInstruments);
                }
            }
            else if (TryGetAccountFromDataObject(e.Data, out draggedAccount))
            {
                AccountsViewModel allAccounts = _chartWithToolbar.ViewModel.Accounts;
                if (ValidAccount(draggedAccount))
                {
                    // ValidAccount has already confirmed a matching id among the valid accounts,
                    // and this lookup searches the full Accounts list by the same id.
                    allAccounts.SelectedAccount = allAccounts.Accounts.First(acc => acc.AccountId == draggedAccount.AccountId);
                }
            }
            _dragState = null;
        }

        private bool ValidAccount(Dalneza.Mits2.Communication.Clients.Account draggedAccount)
        {
            return _chartWithToolbar.ViewModel.Accounts.ValidAccounts.Any(acc => acc.AccountId == draggedAccount.AccountId);
        }

        /// <summary>
        /// Ctrl+V pastes from the clipboard. The key is marked handled only when the clipboard held
        /// instrument data.
        /// </summary>
        private void Chart_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) > 0 && e.Key == Key.V)
            {
                if (PasteInstrumentsFromClipboard())
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// A title change updates the shell caption, and a new primary series on the default panel
        /// is broadcast to linked modules. The broadcast is skipped while the module is not
        /// initialized, while the notifier reports itself active, or when there is no default
        /// instrument.
        /// </summary>
        private void ChartViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ChartViewModel.TitleProperty)
            {
                SetCaption(_chartWithToolbar.ViewModel.Title);
            }
            else if (e.PropertyName == ChartViewModel.PrimarySeriesOnDefaultPanelProperty)
            {
                var defaultInstrument = _chartWithToolbar.GetDefaultInstrument();
                if (this.IsInitialized && !_instrumentNotifier.IsActive && defaultInstrument != null)
                {
                    _instrumentNotifier.Notify(new InstrumentContract(_chartWithToolbar.GetDefaultInstrument()),
                                               ClientStationEvent.ModuleLinkingNotify, Host, this);
                }
            }
        }
        
        /// <summary>
        /// The flag is raised only for the clone call so that DoExportModuleState also writes the
        /// positional state. Ordinary workspace saves omit it.
        /// </summary>
        private void ChartViewModel_CloneChart(object sender, System.EventArgs e)
        {
            _moduleProperties.ExportingForClone = true;
            Shell.CloneModule(this);
            _moduleProperties.ExportingForClone = false;
        }
        
        private void Chart_ErrorOccurred(object sender, ChartErrorEventArgs e)
        {
            ShowMessage(e.Message, 305);
        }

        /// <summary>
        /// Releases the chart, providers, client subscriptions, global message filters, alerter and
        /// any pending message timer. _clientInformation and _tradeMakerAlerter are nulled after
        /// release.
        /// </summary>
        void Chart2Module_Disposed(object sender, System.EventArgs e)
        {
            if (_chartWithToolbar != null)
            {
                _chartWithToolbar.Dispose();
            }
            if (_positionsAndOrderProvider != null)
            {
                _positionsAndOrderProvider.Dispose();
            }
            if (_pricesProvider != null)
            {
                _pricesProvider.Dispose();
            }
            if (_clientInformation != null)
            {
                _clientInformation.UnsubscribeAll(this);
                _clientInformation.Dispose();
                _clientInformation = null;
            }

            if (_messageFilter != null)
            {
                System.Windows.Forms.Application.RemoveMessageFilter(_messageFilter);
            }

            if (_mouseWheelMessageFilter != null)
            {
                System.Windows.Forms.Application.RemoveMessageFilter(_mouseWheelMessageFilter);
            }

            if (_tradeMakerAlerter != null)
            {
                _tradeMakerAlerter.Dispose();
                _tradeMakerAlerter = null;
            }

            KillMessageTimer();
        }

        /// <summary>
        /// Creates the host only if none exists. This lets resume rebuild the host around the
        /// existing chart.
        /// </summary>
        private void CreateElementHost()
        {
            if (_elementHost == null)
            {
                _elementHost = new ChartElementHost { Dock = DockStyle.Fill, Child = _chartWithToolbar };
                this.Controls.Add(_elementHost);
            }
        }

        /// <summary>
        /// Disposes the host while keeping the chart alive for a later CreateElementHost.
        /// </summary>
        private void DestroyElementHost()
        {
            if (_elementHost != null)
            {
                if (_elementHost.Child is FrameworkElement extentElement)
                {
                    // ElementHost subscribes a private handler to its child's SizeChanged. A
                    // delegate bound by name to this host instance lets that subscription be
                    // removed, so the surviving chart does not keep calling into a disposed host.
                    SizeChangedEventHandler sizeChangedHandler = System.Delegate.CreateDelegate(typeof(SizeChangedEventHandler), _elementHost, "childFrameworkElement_SizeChanged") as SizeChangedEventHandler;
                    extentElement.SizeChanged -= sizeChangedHandler;
                }
                _elementHost.Dock = DockStyle.None;
                _elementHost.Child = null;
                this.Controls.Remove(_elementHost);
                _elementHost.Dispose();
                _elementHost = null;
            }
        }

        /// <summary>
        /// Copies persist data for every charted instrument to the clipboard. Nothing is written
        /// when the chart is empty.
        /// </summary>
        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            List<InstrumentData> instruments = _chartWithToolbar.GetInstruments();
            DragAssist clipObj = new DragAssist();
            if (instruments.Count > 0)
            {
                foreach (InstrumentData data in instruments)
                {
                    clipObj.Add(data.GetPersistData());
                }
                clipObj.DoClipboard();
            }
        }

        private void ContextMenuEditPaste_OnClick(object sender, EventArgs e)
        {
            PasteInstrumentsFromClipboard();
        }

        /// <summary>
        /// The clicked menu item names the module to launch, which opens with all of the chart's
        /// instruments and is positioned relative to this module.
        /// </summary>
        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem senderAsMenu)
            {
                List<InstrumentData> menuInstruments = _chartWithToolbar.GetInstruments();
                UIHelper.LaunchModule(senderAsMenu, menuInstruments, null, ModuleStatistics, Dalneza.FrontEnd.ClientStation.Helpers.ModuleLaunchHelper.LocationOf(this), -1);
            }
        }

        /// <summary>
        /// Callback from the client refresh started in ModuleInitialize. A suspended module only
        /// restores its caption from the saved chart state, while an active one builds its UI.
        /// </summary>
        void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            if (this.ModuleIsSuspended && _moduleProperties.ChartPersistableState != null)
            {
                SetCaption(_moduleProperties.ChartPersistableState.RestoreTitle(new CSInstrumentPersisting(Shell)));
            }
            else if (!ModuleIsSuspended)
            {
                InitializeModuleUI();
            }
        }

        /// <summary>
        /// Order matters here. The chart is created, then parameter instruments are added, then
        /// saved persistable and positional state is applied on top. Only after that are
        /// StateChanged and notifications enabled, so restoring does not mark the module changed.
        /// </summary>
        private void InitializeModuleUI()
        {
            if (_initializedUI)
            {
                return;
            }
            _initializedUI = true;
            InitializeChart();
            _chartWithToolbar.InstrumentDisplayMode = Shell.InstrumentDisplayMode;
            InstrumentDataList parmInstruments = null;
            if (Parameters != null)
            {
                UIHelper.GetInstrumentsFromModuleParameters(Parameters, SupportedTypes, InstrumentOptions.DissolveFutureSpreads, -1,
                                                            out parmInstruments);
            }
            AddInstruments(parmInstruments, replaceExisting: false);
            if (_moduleProperties.ChartPersistableState != null)
            {
                _chartWithToolbar.RestorePersistableState(_moduleProperties.ChartPersistableState, new CSInstrumentPersisting(Shell));
            }
            if (_moduleProperties.ChartPositionalState != null)
            {
                _chartWithToolbar.RestorePositionalState(_moduleProperties.ChartPositionalState);
            }
            _chartWithToolbar.ViewModel.StateChanged += _moduleProperties.ViewModel_StateChanged;
            _moduleProperties.EnableNotify = true;

            _messageFilter = new ChartModuleKeyMessageFilter(this);
            System.Windows.Forms.Application.AddMessageFilter(_messageFilter);

            // Raised once at startup when the restored state was produced by migrating an old
            // chart's settings.
            if (_moduleProperties.ChartPersistableState != null && _moduleProperties.ChartPersistableState.IsMigratingFromOldChart)
            {
                Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ChartMigrated, null));
            }
        }

        /// <summary>
        /// Builds the chart and its providers and wires the event handlers. The connection is
        /// initialized after the providers are set, and the chart is placed in the element host
        /// created here.
        /// </summary>
        private void InitializeChart()
        {
            CreateElementHost();
            DravaRia.Common.Log.SetLogger(new ChartLogger());
            _positionsAndOrderProvider = new CSPositionsAndOrdersProvider(ServiceProvider.GetService<IPositionsAndOrdersCache>(),
                                                                             _clientInformation, ServerConnection.ClientId, Shell, Shell.MainWindow);
            // A hide request cancels a pending delayed message when one exists. With none pending,
            // it clears the message already shown.
            _positionsAndOrderProvider.ShellHideMessage += (s, e) =>
                {
                    if (_messageTimer == null)
                    {
                        ClearMessage();
                    }
                    else
                    {
                        KillMessageTimer();
                    }
                };
            // A show request drops any pending delayed message before showing or scheduling the
            // new one.
            _positionsAndOrderProvider.ShellShowMessage += (s, e) =>
                {
                    KillMessageTimer();
                    ShowMessage(e);
                };
            var profileSettingsProvider = ServiceProvider.GetService<IProfileSettingsProvider>();

            var instrumentsDataFeedFactory = ServiceProvider.GetService<IInstrumentDataFeedFactory>();

            _pricesProvider = new CSPricesProvider(Shell);
            _timeZoneProvider = new CSTimeZoneProvider();

            var enableOrderManagement = CanEnableOrderManagement();

            _chartWithToolbar = new ChartWithToolbar(new LocalizationProvider(), new PriceFormattingProvider(), 
                new DateTimeFormattingProvider(), new CSIconsProvider(), _timeZoneProvider, 
                this.Font, _moduleProperties, this.Shell, enableOrderManagement);

            _chartWithToolbar.SetChartDefaultSettingsProvider(this);
            _chartWithToolbar.SetChartProfileSettingsProvider(profileSettingsProvider);
            _chartWithToolbar.SetPricesProvider(_pricesProvider);
            _chartWithToolbar.SetMessagingProvider(this);
            _chartWithToolbar.SetCurrencyProvider(new CSCurrencyProvider(Shell));
            _chartWithToolbar.ViewModel.ErrorOccurred += Chart_ErrorOccurred;
            _chartWithToolbar.ViewModel.PropertyChanged += ChartViewModel_PropertyChanged;
            _chartWithToolbar.ViewModel.CloneChart += ChartViewModel_CloneChart;
            _chartWithToolbar.DragEnter += Chart_DragEnter;
            _chartWithToolbar.DragOver += Chart_DragOver;
            _chartWithToolbar.DragLeave += Chart_DragLeave;
            _chartWithToolbar.Drop += Chart_Drop;
            _chartWithToolbar.KeyDown += Chart_KeyDown;

            var useBatchedDataFeedRequests = CanUseBatchedDataFeedRequests();

            var connectionInfo = CreateConnectionInfo();
            _chartWithToolbar.InitializeConnection(connectionInfo, instrumentsDataFeedFactory, useBatchedDataFeedRequests);

            _chartWithToolbar.SetPositionsAndOrderProvider(_positionsAndOrderProvider);
            _chartWithToolbar.Loaded += ChartWithToolbar_Loaded;
            
            // The host was created with a null child at the top of this method, so the chart is
            // attached here.
            _elementHost.Child = _chartWithToolbar;

            ((_chartWithToolbar.InstrumentSelectorHost.Child as InstrumentSelectorSingle)).ToolTipProvider = this.ModuleToolTip;

            ChartContextMenu.CacheChartIcons();

            // The mouse-wheel filter is global like the key filter and is removed in
            // Chart2Module_Disposed.
            _mouseWheelMessageFilter = new CSMouseWheelMessageFilter(_chartWithToolbar);
            System.Windows.Forms.Application.AddMessageFilter(_mouseWheelMessageFilter);
        }

        /// <summary>
        /// After a re-parent the tooltip provider is re-read, since ModuleToolTip may now differ.
        /// This is skipped when the chart has not been built.
        /// </summary>
        protected override void ModuleParentHierarchyChanged()
        {
            base.ModuleParentHierarchyChanged();
            if (_chartWithToolbar == null) return;
            ((_chartWithToolbar.InstrumentSelectorHost.Child as InstrumentSelectorSingle)).ToolTipProvider = this.ModuleToolTip;
        }

        /// <summary>
        /// Switches the WPF window hosting the chart to software rendering once the chart is
        /// loaded.
        /// </summary>
        private void ChartWithToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            ((PresentationSource.FromVisual(_chartWithToolbar) as HwndSource).CompositionTarget).RenderMode = RenderMode.SoftwareOnly;
        }

        /// <summary>
        /// Builds the connection from the app setting ChartServerBaseUrl, or from the session's
        /// chart URL when that setting is empty. Returns null without a shell.
        /// </summary>
        private ConnectionInfo CreateConnectionInfo()
        {
            var shell = Shell;
            if (shell == null)
                return null;

            var sessionInfo = shell.SessionInfo;
            var baseUrl = ConfigurationManager.AppSettings[ChartServerBaseUrl];
            if(string.IsNullOrEmpty(baseUrl))
                baseUrl = sessionInfo.ChartServerUrl;
            var uri = new Uri(baseUrl);
            var query = uri.Query;
            // Strips the query, including its leading '?', from the base. For a URL ending in
            // "?site=S1", Query is "?site=S1" with nine characters, and those nine are cut off the
            // end.
            baseUrl = baseUrl.Substring(0, baseUrl.Length - query.Length);
            // For a query of "?site=S1", splitting on '=' gives "?site" and "S1". SkipWhile drops
            // nothing because "?site" is not equal to "site", Skip(1) leaves "S1", and
            // SingleOrDefault returns it. With no query the split gives one empty token and the
            // result is null.
            string siteId = query.Split('=').SkipWhile(token => token == "site").Skip(1).SingleOrDefault();

            return new ConnectionInfo
                {
                    BaseUri = baseUrl,
                    AppIdType = AppIdType.MITS,
                    AppIdDetail = ServerConnection.ServerType == ServerType.Live ? "Live" : "Sim",
                    Site = siteId,
                    Url = siteId,
                    User = sessionInfo.UserId.ToString(),
                    RGId = sessionInfo.DcAccessGroupId,
                    Proxy = HttpHelper.CreateProxy(shell.Settings)
                };
        }

        /// <summary>
        /// Reads the array stored under the full name of the InstrumentPersistData[] type and
        /// copies it into a list. Returns false for null data or when that format is absent.
        /// </summary>
        private bool TryGetInstrumentsListFromDataObject(System.Windows.IDataObject data, out IList<InstrumentPersistData> instruments)
        {
            instruments = null;
            if (data != null)
            {
                InstrumentPersistData[] arr = null;
                if (data.GetDataPresent(typeof(InstrumentPersistData[]).FullName))
                {
                    arr = (InstrumentPersistData[])data.GetData(typeof(InstrumentPersistData[]).FullName);
                }
                if (arr != null)
                {
                    instruments = new List<InstrumentPersistData>(arr);
                }
            }
            return instruments != null;
        }

        private bool TryGetAccountFromDataObject(System.Windows.IDataObject data, out Dalneza.Mits2.Communication.Clients.Account account)
        {
            account = null;

            if (data.GetDataPresent(typeof(Dalneza.Mits2.Communication.Clients.Account)))
            {
                account = (Dalneza.Mits2.Communication.Clients.Account)data.GetData(typeof(Dalneza.Mits2.Communication.Clients.Account));
                return account != null;
            }

            return false;
        }

        /// <summary>
        /// Null or empty lists are ignored. Replacing only happens if the caller asks for it and
        /// the chart is not set to add instruments on selection. Exceeding the chart's instrument
        /// limit shows a message instead of throwing.
        /// </summary>
        private void AddInstruments(InstrumentDataList instruments, bool replaceExisting)
        {
            if (instruments != null && instruments.Count > 0)
            {
                try
                {
                    if (replaceExisting && !_chartWithToolbar.AddInstrumentOnSelection)
                    {
                        _chartWithToolbar.ReplaceInstruments(instruments);
                    }
                    else
                    {
                        _chartWithToolbar.AddInstruments(instruments);
                    }
                }
                catch (InstrumentLimitExceededException)
                {
                    string msg = String.Format(CultureInfo.InvariantCulture, Strings.InstrumentLimitExceeded_Description, ChartViewModel.InstrumentLimit);
                    ShowMessage(msg, 305);
                }
            }
        }

        /// <summary>
        /// Pasted instruments replace the current ones. The result reports only whether the
        /// clipboard held instrument data, not whether any instrument resolved.
        /// </summary>
        private bool PasteInstrumentsFromClipboard()
        {
            bool result = false;
            DragAssist clipObj = new DragAssist();
            if (clipObj.PopulateFromDataObject(System.Windows.Forms.Clipboard.GetDataObject()))
            {
                InstrumentDataList init = Shell.Instruments.GetInstruments(clipObj.DragList,
                    Shell.ClientTradePreferences.TradeRegion,
                    SupportedTypes,
                    InstrumentOptions.DissolveFutureSpreads);

                AddInstruments(init, true);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Idempotent, because initialization, state import and reuse each call it.
        /// </summary>
        private void CreateTradeMakerAlerter()
        {
            if (_tradeMakerAlerter == null)
            {
                _tradeMakerAlerter = new TradeMakerAlerter(Shell, ServiceProvider) { NotifyOnUpdateToo = true };
            }
        }
        
        /// <summary>
        /// An empty or null title falls back to the module's display name.
        /// </summary>
        private void SetCaption(string caption)
        {
            if (string.IsNullOrEmpty(caption))
            {
                ShellSetCaption(ModuleDisplayName);
            }
            else
            {
                ShellSetCaption(caption);
            }
        }

        /// <summary>
        /// Requires both the order-management bit in ConfigMode and a known client whose type is in
        /// SupportedClientTypesForOrderManagement. Without a module item or client info the result
        /// is false.
        /// </summary>
        internal bool CanEnableOrderManagement()
        {
            bool isConfigModeEnabled = false;
            bool isClientTypeSupported = false;

            if (ModuleItem != null)
            {
                isConfigModeEnabled = (ModuleItem.ConfigMode & (int)ConfigModes.IsOrderManagementConfigured) > 0;
                if (isConfigModeEnabled && _clientInformation.ClientInfo != null)
                {
                    isClientTypeSupported = SupportedClientTypesForOrderManagement.Contains(_clientInformation.ClientInfo.ClientType);
                }
            }

            return isConfigModeEnabled && isClientTypeSupported;
        }

        /// <summary>
        /// An explicit app setting of "true" or "false" overrides the module configuration. A
        /// missing or unparsable setting falls back to the batched-requests bit of ConfigMode, and
        /// to false without a module item.
        /// </summary>
        internal bool CanUseBatchedDataFeedRequests()
        {
            bool enabled = false;

            if (!Boolean.TryParse(ConfigurationManager.AppSettings[UseBatchedDataFeedRequests], out enabled))
            {
                if (ModuleItem != null)
                {
                    enabled = (ModuleItem.ConfigMode & (int)ConfigModes.IsBatchedDataFeedRequestsConfigured) > 0;
                }
            }

            return enabled;
        }

        #region IMessagingProvider Members

        public void ClearMessage()
        {
            ShellHideMessage(false);
        }

        /// <summary>
        /// Interface entry used by the chart. It shows the message with the module's fixed icon id,
        /// whatever the severity.
        /// </summary>
        public void ShowMessage(string message, MessageSeverity severity)
        {
            ShowMessage(message, 305);
        }

        /// <summary>
        /// A zero delay shows the message at once. Otherwise a one-shot timer carries the message
        /// in its Tag and shows it on the first tick.
        /// </summary>
        private void ShowMessage(ShellShowMessageEventArgs message)
        {
            if (message.Delay == 0)
            {
                ShowMessage(message.Message, message.IconId);
            }
            else
            {
                _messageTimer = new Timer();
                _messageTimer.Interval = message.Delay;
                _messageTimer.Tag = message;
                _messageTimer.Tick += MessageTimer_Tick;
                _messageTimer.Enabled = true;
            }
        }

        private void MessageTimer_Tick(object sender, System.EventArgs e)
        {
            // The timer is disposed after its first tick, so each delayed message appears once.
            var message = _messageTimer.Tag as ShellShowMessageEventArgs;
            if (message != null)
            {
                ShowMessage(message.Message, message.IconId);
            }
            KillMessageTimer();
        }

        private void KillMessageTimer()
        {
            if (_messageTimer != null)
            {
                _messageTimer.Dispose();
                _messageTimer = null;
            }
        }

        /// <summary>
        /// The previous message is cleared first, so only one shell message is visible at a time.
        /// </summary>
        private void ShowMessage(string message, int iconId)
        {
            ClearMessage();
            ShellShowMessage(message, iconId);
        }

        #endregion

        #region IChartDefaultSettingsProvider Members

        /// <summary>
        /// Returns null when the shell has no default settings. Otherwise it starts from the
        /// chart's built-in defaults and lets each option read its value from the shell settings.
        /// </summary>
        public DravaRia.Control.ViewModel.Configuration.ChartConfigurationOptionsState GetDefaults()
        {
            DravaRia.Control.ViewModel.Configuration.ChartConfigurationOptionsState res = null;

            var settings = ShellGetDefaultSettings();
            if (settings != null)
            {
                var tempConfState = new AdaptedModuleSettings(settings);
                res = DravaRia.Control.ViewModel.Configuration.ChartConfigurationOptionsState.CreateDefaultState();
                foreach (var key in res.OptionKeys)
                {
                    var opt = res[key];
                    opt.ReadFromCS2Settings(key, tempConfState);
                }
            }

            return res;
        }

        /// <summary>
        /// A null argument is ignored. Otherwise each option writes into a fresh settings object,
        /// which then becomes the shell's default.
        /// </summary>
        public void UpdateDefaults(DravaRia.Control.ViewModel.Configuration.ChartConfigurationOptionsState defaults)
        {
            if (defaults != null)
            {
                var storageAgent = new ModuleSettings();
                var workspaceDefaults = new AdaptedModuleSettings(storageAgent);

                foreach (var key in defaults.OptionKeys)
                {
                    var opt = defaults[key];
                    opt.WriteToCS2Settings(key, workspaceDefaults);
                }
                ShellSetDefaultSettings(storageAgent);
            }
        }
        #endregion

        #region Notifications Handling

        /// <summary>
        /// Null contracts and NoInstrument are ignored. A suspended module is resumed just long
        /// enough to apply the instrument and is suspended again afterwards, so the chart keeps the
        /// selection for its next resume.
        /// </summary>
        private void HandleInstrumentContractNotification(InstrumentContract contract)
        {
            if (contract == null || contract.Instrument == InstrumentData.NoInstrument) return;

            if (ModuleIsSuspended)
            {
                ShowViewAndResumePolling();
            }

            // getting the default instrument from the contract 
            var defaultInstrument = Shell.Instruments.DissolveInstrument(contract.Instrument);

            SelectInstrument(defaultInstrument);

            if (ModuleIsSuspended)
            {
                HideViewAndSuspendPolling();
            }
        }

        /// <summary>
        /// Re-resolves the instrument against SupportedTypes. A null, invalid or unsupported result
        /// clears the chart to NoInstrument instead of keeping the previous instrument.
        /// </summary>
        private void SelectInstrument(InstrumentData instrument)
        {
            if (_chartWithToolbar == null) return;

            if (instrument != null)
            {
                instrument = Shell.Instruments.GetInstrument(instrument, SupportedTypes, InstrumentOptions.None);
            }

            if (instrument == null || !instrument.IsValid || (instrument.Type & SupportedTypes) == 0)
            {
                _chartWithToolbar.SetDefaultInstrument(InstrumentData.NoInstrument);
            }
            else
            {
                _chartWithToolbar.SetDefaultInstrument(instrument);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are released here. Chart resources are released by the
            // Disposed handler.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Chart2Module));
			this.SuspendLayout();
			// 
			// Chart2Module
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Chart2Module";
			this.ResumeLayout(false);

        }
        #endregion


        #region ModuleProperties

        /// <summary>
        /// Bridges the workspace and the chart. Chart state is stored as XML strings under fixed
        /// keys, while font and toolbar settings are separate values. Setters call NotifyChange so
        /// the host knows the module needs saving.
        /// </summary>
        internal class ModuleProperties : ModulePropertiesBase
        {
            #region Private Members

            /// <summary>
            /// Persistable chart state, such as instruments and settings. It is written on every
            /// export.
            /// </summary>
            private const string ChartPersistableKey = "Chart2PersistableState";
            /// <summary>
            /// Positional chart state. It is exported only while cloning.
            /// </summary>
            private const string ChartPositionalKey = "Chart2PositionalState";
            private const string ShowToolbarKey = "ShowToolbar";

            private FontConfiguration _fontConfiguration = new FontConfiguration();
            
            private bool _showToolbar = true;

            #endregion

            #region Ctor

            public ModuleProperties(ModulePlugIn module) : base(module)
            {
            }

            #endregion

            #region Public properties

            public ChartViewModelPersistableState ChartPersistableState { get; set; }

            public ChartViewModelPositionalState ChartPositionalState { get; set; }

            /// <summary>
            /// Replacing the configuration marks the module changed, but changing fields of the
            /// existing object does not.
            /// </summary>
            internal FontConfiguration FontConfiguration
            {
                get { return _fontConfiguration; }
                set
                {
                    _fontConfiguration = value;
                    NotifyChange();
                }
            }

            internal bool ShowToolbar
            {
                get { return _showToolbar; }
                set
                {
                    _showToolbar = value;
                    NotifyChange();
                }
            }

            internal bool ExportingForClone { get; set; }

            #endregion

            #region Public methods

            /// <summary>
            /// Hooked to the chart's StateChanged in InitializeModuleUI. Only persistable changes
            /// mark the module changed.
            /// </summary>
            internal void ViewModel_StateChanged(object sender, ChartStateEventArgs e)
            {
                if (e.IsPersistable)
                {
                    NotifyChange();
                }
                else if (e.IsPositional)
                {
                    // If we want to persist any positional states
                    // change this and add code to the ExportModuleState method
                    // to check for a positional state on the ExportingForClone field
                }
            }
            #endregion

            #region ModulePropertiesBase overrides

            /// <summary>
            /// "EMPTY" is the default returned for a missing key and means nothing was stored. Any
            /// other string is parsed as UTF-8 XML into the matching state type.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                try
                {
                    var persistableState = data.GetValue(ChartPersistableKey, "EMPTY");
                    if (persistableState != "EMPTY")
                    {
                        using (var ms = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(persistableState)))
                        {
                            ChartPersistableState = new XmlSerializer<ChartViewModelPersistableState>(CSInstrumentPersisting.PersistTypes).ReadObject(ms);
                        }
                    }

                    var positionalState = data.GetValue(ChartPositionalKey, "EMPTY");
                    if (positionalState != "EMPTY")
                    {
                        using (var ms = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(positionalState)))
                        {
                            ChartPositionalState = new XmlSerializer<ChartViewModelPositionalState>(CSInstrumentPersisting.PersistTypes).ReadObject(ms);
                        }
                    }
                    else if (ChartPersistableState == null)
                    {
                        Func<string, InstrumentTypes, object> getPersistDataForInstrument = (symbol, type) =>
                            ModulePlugIn.Shell.Instruments.GetInstrument(symbol, (type & SupportedTypes)).GetPersistData();
                        ChartPersistableState = StateMigration.GetState(data, getPersistDataForInstrument);
                    }

                    FontConfiguration = new FontConfiguration();
                    FontConfiguration.Load(data);
                    
                    // The toolbar flag is set through its field, so no change notification is
                    // raised during import.
                    _showToolbar = data.GetValue(ShowToolbarKey, true);
                }

                catch (Exception ex)
                {
                    // Critical exceptions propagate, and any other failure is logged so the module
                    // starts with the state gathered so far or with defaults.
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }

                    ClientStation.Log.Error("Chart2Module: Error retrieving the chart state from the workspace, using default settings.", ex);
                }
            }

            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                try
                {
                    // An empty string is written when there is no persistable state, and import
                    // then treats it as real XML instead of the "EMPTY" marker.
                    string persistStateXml = string.Empty;
                    if (ChartPersistableState != null)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            new XmlSerializer<ChartViewModelPersistableState>(CSInstrumentPersisting.PersistTypes).WriteObject(ms, ChartPersistableState);
                            ms.Position = 0;

                            using (StreamReader rdr = new StreamReader(ms))
                            {
                                persistStateXml = rdr.ReadToEnd();
                            }
                        }
                    }
                    data.SetValue(ChartPersistableKey, persistStateXml);
                    
                    // Positional state goes out only while ExportingForClone is true. Plain saves
                    // leave the positional key untouched.
                    if (ExportingForClone && (ChartPositionalState != null))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            new XmlSerializer<ChartViewModelPositionalState>(CSInstrumentPersisting.PersistTypes).WriteObject(ms, ChartPositionalState);
                            ms.Position = 0;

                            using (StreamReader rdr = new StreamReader(ms))
                            {
                                persistStateXml = rdr.ReadToEnd();
                            }
                        }
                        data.SetValue(ChartPositionalKey, persistStateXml);
                    }

                    if (FontConfiguration != null)
                    {
                        FontConfiguration.Save(data);
                    }

                    data.SetValue(ShowToolbarKey, _showToolbar);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }

                    ClientStation.Log.Error("Chart2Module: Error saving the chart state to the workspace.", ex);
                }
            }
            
            protected override void DoImportParameters(ModuleParameters parameters)
            {
            }
            
            /// <summary>
            /// Resets font and toolbar settings only. The chart states are left as they are.
            /// </summary>
            protected override void DoResetParameters()
            {
                _fontConfiguration = new FontConfiguration();
                _showToolbar = true;
            }

            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                return false;
            }
            #endregion
        }
        
        #endregion

        /// <summary>
        /// Global WinForms filter that watches key messages without consuming them, because
        /// PreFilterMessage returns false.
        /// </summary>
        private class ChartModuleKeyMessageFilter : IMessageFilter
        {
            public ChartModuleKeyMessageFilter(Chart2Module module)
            {
                _module = module;
            }

            private readonly Chart2Module _module;

            /// <summary>
            /// Standard Windows key-down and key-up message ids.
            /// </summary>
            const int KeyDown = 0x100;
            const int KeyUp = 0x101;

            /// <summary>
            /// Tab key-downs trigger focus traversal out of the instrument selector. Every key-down
            /// or key-up is forwarded to the chart view while focus is inside this module.
            /// </summary>
            bool IMessageFilter.PreFilterMessage(ref Message m)
            {
                if (m.Msg == KeyDown)
                {
                    if (m.WParam.ToInt64() == 9) // Tab key
                    {
                        ForceTabNavigation();
                    }
                }

                if (m.Msg == KeyDown || m.Msg == KeyUp)
                {
                    if (_module.ContainsFocus)
                    {
                        _module._chartWithToolbar.chartView.HandleKeyEvent();
                    }
                }

                return false;
            }

            /// <summary>
            /// Shift+Tab moves focus backwards and plain Tab moves it forwards. Traversal is forced
            /// only when the selector's text box has focus, since otherwise focus stays where WPF
            /// and WinForms put it.
            /// </summary>
            private void ForceTabNavigation()
            {
                FocusNavigationDirection direction = System.Windows.Forms.Control.ModifierKeys.HasFlag(Keys.Shift) ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next;

                var chart = _module._chartWithToolbar;

                if (chart.InstrumentSelectorHost.Child is InstrumentSelectorSingle instrumentSelector)
                {
                    bool isChildTextBoxActive = instrumentSelector.ActiveControl is System.Windows.Forms.TextBox;

                    if (chart.InstrumentSelectorHost.Child.ContainsFocus && isChildTextBoxActive)
                    {
                        chart.InstrumentSelectorHost.MoveFocus(new TraversalRequest(direction));
                    }
                }
            }
        }

        /// <summary>
        /// Host that passes command keys it does not handle on to its parent window.
        /// </summary>
        internal class ChartElementHost : ElementHost
        {
            [DllImport("user32.dll")]
            public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam,
                                                     IntPtr lParam);
            protected override bool ProcessCmdKey(ref System.Windows.Forms.Message m, Keys keyData)
            {
                // If the base does not handle the key, the raw message goes to the parent window
                // so that its shortcuts still fire. The base result is returned either way.
                var handled = base.ProcessCmdKey(ref m, keyData);
                if(!handled)
                    SendMessage(Parent.Handle, m.Msg, m.WParam, m.LParam);

                return handled;
            }
        }
    }
}
