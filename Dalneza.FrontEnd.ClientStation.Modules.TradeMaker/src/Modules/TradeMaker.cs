/*
 * Implements a trade idea module: a grid of trade ideas above a collapsible strategy panel, whose
 * bottom area shows either an order panel (Forex or CFD) or a status line, next to a browser page
 * with the analysis of the selected idea. ModuleInitialize picks one of three modes from the
 * launch parameters (one idea by id, ideas for one instrument, or all ideas), subscribes to the
 * trade idea service and asks for a refresh. Updates flow through ProcessTradeMakerCacheUpdate or
 * ProcessReceivedRecommendation into _tradeIdeas, the grid and SelectFirstTradeIdea, which ends in
 * SetDisplayedTradeIdea. Layout and font settings live in ModuleProperties and are saved with the
 * workspace, while account and instrument choices are broadcast to linked modules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Netting;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using EventArgs = System.EventArgs;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class TradeMaker : ModulePlugIn
	{
        #region Inner types

        /// <summary>
        /// Reason an idea was closed; the integer ClosedType of a TradeIdea is cast to this enum,
        /// and only some values get their own text in GetRecommendationClosedTypeString.
        /// </summary>
        internal enum RecommendationClosedType
        {
            None = 0,
            AdminClose = 1,
            Expired = 2,
            Replaced = 3,
            Invalid = 4,
            Ignore = 5,
            EntryTooCloseToMarket = 6,
            ExitWrongSideOfMarket = 7,
            PriceHitsCloseLimit = 8,
            PriceHitsCloseStop = 9
        }

        /// <summary>
        /// Chosen by UpdateSplitter: NoSplitter hides the grid half of the split container so only
        /// the strategy area is shown, WithSplitter shows both halves.
        /// </summary>
        private enum SplitterModes
        {
            NoSplitter,
            WithSplitter
        }


        /// <summary>
        /// Settings of one module instance that are saved to and read from the workspace or launch
        /// parameters; each public setter raises NotifyChange only when the value really changes.
        /// </summary>
        internal class ModuleProperties : ModulePropertiesBase
        {
            /// <summary>
            /// Key under which HeaderPanelVisible is saved and read, so export and import must use
            /// the same constant.
            /// </summary>
            private const string ShowHeaderPanelPersistKey = "ShowHeaderPanel";

            private int _clientId;
            private string _account;
            private bool _panelStrategyCollapsed;
            private int _splitterSize;
            private bool _headerPanelVisible;
            private FontConfiguration _fontConfiguration;
            private GridViewState _gridViewState;

            /// <summary>
            /// Set only from launch parameters and used only by DoAreEqual to tell whether two
            /// instances show the same instrument.
            /// </summary>
            private InstrumentData Instrument { get; set; }

            /// <summary>
            /// Set from launch parameters when a single idea was requested; zero means no idea id,
            /// and any non-zero value on either side decides DoAreEqual on its own.
            /// </summary>
            private int TradeMakerId { get; set; }

            public ModuleProperties(ModulePlugIn modulePlugin)
                : base(modulePlugin)
            {
            }

            public int ClientId
            {
                get
                {
                    return _clientId;
                }

                set
                {
                    // Only a real change marks the settings as changed, so setting the same client
                    // id again does not raise NotifyChange.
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
                    // Plain string comparison; switching between null and an empty string still
                    // counts as a change.
                    if (_account != value)
                    {
                        _account = value;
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
                    // Compared by reference, so a new FontConfiguration object with the same font
                    // still counts as a change and raises NotifyChange.
                    if (!ReferenceEquals(_fontConfiguration, value))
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
                    // Reference comparison as well: StatefulControl_PersistenceStateChanged hands
                    // in a freshly read state each time, so every grid change raises NotifyChange.
                    if (!ReferenceEquals(_gridViewState, value))
                    {
                        _gridViewState = value;
                        NotifyChange();
                    }
                }
            }


            public int SplitterSize
            {
                get
                {
                    return _splitterSize;
                }
                set
                {
                    // Holds the splitter distance of the expanded strategy panel; CollapseSplitter
                    // restores it when the panel is opened again.
                    if (_splitterSize != value)
                    {
                        _splitterSize = value;
                        NotifyChange();
                    }
                }
            }

            public bool PanelStrategyCollapsed
            {
                get
                {
                    return _panelStrategyCollapsed;
                }
                set
                {
                    // Mirrors panelStrategy.Collapsed; CollapseSplitter writes it and
                    // SetPanelState reads it to hide the whole bottom panel.
                    if (_panelStrategyCollapsed != value)
                    {
                        _panelStrategyCollapsed = value;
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
                    // Written by ContextMenuHeaderPanel_OnClick and read once by ModuleInitialize
                    // to show or hide the header panel.
                    if (_headerPanelVisible != value)
                    {
                        _headerPanelVisible = value;
                        NotifyChange();
                    }
                }
            }


            /// <summary>
            /// Decides whether an existing instance already shows what a launch asks for. Example:
            /// ids 42 and 42 give true, 42 and 0 give false. With both ids zero the instruments
            /// must be equal by ==, and the account is compared only when the other side has one,
            /// so an empty requested account matches any account.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                var otherProps = properties as ModuleProperties;

                if (otherProps != null)
                {
                    // first check the obvious
                    if (otherProps.TradeMakerId != 0 || TradeMakerId != 0)
                    {
                        return otherProps.TradeMakerId == TradeMakerId;
                    }
                }
                // A null or foreign properties object is never equal.
                var areEqual = otherProps != null && otherProps.Instrument == Instrument;

                if (areEqual && !string.IsNullOrEmpty(otherProps.Account))
                {
                    areEqual = StringHelper.AreEqual(otherProps.Account, Account);
                }
                return areEqual;
            }

            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                // A null account is written as an empty string and ClientId as text, matching the
                // defaults read back in DoImportModuleState.
                data.SetValue("Account", Account ?? "");
                data.SetValue("ClientId", ClientId.ToString());
                data.SetValue("PanelStrategyCollapsed", PanelStrategyCollapsed);
                data.SetValue("SplitterSize", SplitterSize);
                data.SetValue(ShowHeaderPanelPersistKey, HeaderPanelVisible);
                if (FontConfiguration != null)
                {
                    // FontConfiguration writes its own keys into the same data set, so font
                    // settings live next to the keys above.
                    FontConfiguration.Save(data);
                }
                // A failure while saving the grid layout must not stop the rest of the workspace
                // from being saved; only critical exceptions are rethrown, others are logged.
                try
                {
                    if (GridViewState != null)
                    {
                        GridViewState.Save(data);
                    }
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    ClientStation.Log.Error("TradeMaker: Error persisting grid state to the workspace.", e);
                }
            }

            /// <summary>
            /// Fields are written directly rather than through the setters, so reading saved state
            /// raises no change notification.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                _account = data.GetValue("Account", string.Empty);
                // Defaults used when a key is missing: empty account, client id -1, expanded
                // strategy panel, the default splitter size and a visible header panel.
                _clientId = data.GetValue("ClientId", -1);
                _panelStrategyCollapsed = data.GetValue("PanelStrategyCollapsed", false);
                _splitterSize = data.GetValue("SplitterSize", PrivateConsts.DefaultSplitterSize);
                _headerPanelVisible = data.GetValue(ShowHeaderPanelPersistKey, true);

                // A new FontConfiguration is always created, so FontConfiguration is never null
                // after import; ModuleInitialize relies on this when it calls ToFont.
                _fontConfiguration = new FontConfiguration();
                _fontConfiguration.Load(data);

                // If the saved grid layout cannot be read, the error is logged and the newly
                // created state object is kept as far as it was filled, instead of failing the
                // whole import.
                try
                {
                    _gridViewState = new GridViewState();
                    _gridViewState.Load(data);
                }
                catch (Exception e)
                {
                    if (Util.IsCriticalException(e))
                    {
                        throw;
                    }
                    ClientStation.Log.Error("TradeMaker: Error retrieving the grid state from the workspace, using default settings.", e);
                }
            }


            /// <summary>
            /// Launch parameters only overwrite a field when the parameter reports itself valid, so
            /// values already imported from the workspace survive otherwise.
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
                InstrumentDataList tempInstruments;
                // Instrument is set only when the helper succeeds; it then takes the first entry
                // of the returned list.
                if (UIHelper.GetInstrumentsFromModuleParameters(parameters, Dalneza.Mits2.Communication.InstrumentTypes.All, InstrumentOptions.IncludeSingles, 1, out tempInstruments))
                {
                    Instrument = tempInstruments[0];
                }
                if (parameters.IsTradeMakerIdValid)
                {
                    TradeMakerId = parameters.TradeMakerId;
                }
            }

            /// <summary>
            /// Puts every setting back to its starting value; the splitter size of 135 matches
            /// PrivateConsts.DefaultSplitterSize and the grid state is cleared to null.
            /// </summary>
            protected override void DoResetParameters()
            {
                _account = "";
                _clientId = -1;
                _panelStrategyCollapsed = false;
                _splitterSize = 135;
                _fontConfiguration = new FontConfiguration();
                _headerPanelVisible = true;
                _gridViewState = null;
                Instrument = null;
                TradeMakerId = 0;
            }
        }
        
        /// <summary>
        /// An account picked in either order panel is broadcast to linked modules through
        /// ModuleLinkingNotify.
        /// </summary>
        private void OnOrderPanelAccountChanged(object sender, System.EventArgs<Account> e)
        {
            ModuleLinkingNotify(e.Value);
        }

        /// <summary>
        /// Carries the point reported by the browser for a context menu request.
        /// </summary>
        private class ContextMenuEventArgs : EventArgs
        {
            public Point Location { get; private set; }

            public ContextMenuEventArgs(Point p)
            {
                Location = p;
            }
        }

        /// <summary>
        /// Hooks into the embedded browser document so its own right click menu is replaced by the
        /// module's context menu.
        /// </summary>
        private class ExtDocHostUIHandler : DocHostUIHandler
        {
            public event EventHandler<ContextMenuEventArgs> RequestContextMenu;

            public ExtDocHostUIHandler(object browserDocument)
                : base(browserDocument)
            {
            }

            /// <summary>
            /// Raises RequestContextMenu with the reported point and returns S_OK, which tells the
            /// browser the host has handled the menu so it shows none of its own.
            /// </summary>
            public override int ShowContextMenu(uint dwID, ref Interop.POINT ppt, [MarshalAs(UnmanagedType.IDispatch)] Object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] Object pdispReserved)
            {
                RequestContextMenu.SafeInvoke(this, new ContextMenuEventArgs(new Point(ppt.x, ppt.y)));
                return S_OK;
            }
        }

        #endregion

        #region Private Constants

        /// <summary>
        /// Constants of this module; the two caption formats take a description and a status, the
        /// second also an extra note.
        /// </summary>
        static class PrivateConsts
        {
            public const int DefaultSplitterSize = 135;
            public const string IdeaWithStatus = "{0} - [{1}]";
            public const string IdeaWithStatusWithInstrument = "{0} - [{1}], [{2}]";
            public const string AboutBlank = "about:blank";
            public const string ClosedTypeCaption = "{0} - {1}";
            /// <summary>
            /// Delay handed to the delayed instrument notifier created in the constructor.
            /// </summary>
            public const int DelayTimeout = 300;
        }

        #endregion

        #region Instance Variables

        /// <summary>
        /// Typed view of the base Properties object, read once in the constructor and used for all
        /// settings.
        /// </summary>
        private readonly ModuleProperties _moduleProperties;

        /// <summary>
        /// Trade idea service taken from the service provider in ModuleInitialize; Dispose
        /// unsubscribes and clears it.
        /// </summary>
        private ITradeMakerSupport _tradeMakerSupport;
        private readonly IInstrumentHandler _instrumentHandler;

        /// <summary>
        /// DialogMode for a launch by idea id or by instrument, DialogModeRequested once a
        /// requested idea arrived, ModuleMode for the plain list; it changes layout, read marking
        /// and which ideas GetTradeIdea returns.
        /// </summary>
        private ModuleState _moduleState;
        /// <summary>
        /// Open or Closed for the shown idea; SetPanelState reads it and the order panels ask for
        /// it through an event.
        /// </summary>
        private SelectionStates _selectionState;

        /// <summary>
        /// Instrument the list is limited to when the module was launched for one instrument; null
        /// means all ideas are shown.
        /// </summary>
        private Dalneza.Mits2.Communication.Clients.Instrument _filterInstrument;

        /// <summary>
        /// Null when the browser had no document right after the first navigation; then no browser
        /// context menu is hooked.
        /// </summary>
        private ExtDocHostUIHandler _hostUIHandler;

        /// <summary>
        /// True when the module was launched for one idea id; it hides the grid, removes the header
        /// panel menu item and limits updates to that one idea.
        /// </summary>
        private bool _singleIdeaIsRequired;
        /// <summary>
        /// Splitter distance to apply after a drag that went past the allowed maximum; set by
        /// ProcessSplitterMoving and always cleared by ProcessSplitterMoved.
        /// </summary>
        private int? _lastSplitterDistance;

        private INetOrdersAlerter _netOrdersAlerter;
        /// <summary>
        /// Ideas currently shown, after filtering by instrument support and, in single idea mode,
        /// by id.
        /// </summary>
        private readonly TradeIdeaList _tradeIdeas = new TradeIdeaList();
        /// <summary>
        /// Starts true; ConnectionLost and ConnectionRestored switch it and EnableControls applies
        /// it to the panels and grid.
        /// </summary>
        private bool _isConnected = true;
        /// <summary>
        /// Guard against running UpdatePanelUIState again while it is already running.
        /// </summary>
        private bool _updateingPanelUIState;

        #region module linking

        private IModuleLinkingNotificationHelper<Account> _accountNotifier;
        private IModuleLinkingNotificationHelper<InstrumentContract> _instrumentNotifier;

        /// <summary>
        /// Idea whose read marking was postponed by a selection with DelayMarkAsRead; marked read
        /// on the next selection without delay.
        /// </summary>
        private TradeIdea _delayMarkAsReadIdea = null;
        
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor that takes the instrument handler from the shell.
        /// </summary>
        public TradeMaker()
            : this(ClientStation.Shell.Instruments)
        {
        }

        public TradeMaker(IInstrumentHandler instrumentHandler)
        {
            _instrumentHandler = instrumentHandler;
            _moduleProperties = Properties as ModuleProperties;

            // Stays hidden until UpdatePanelUIState has set up the layout and makes it visible.
            Visible = false;
            // Designer setup must run before the browser and order panels are used below; the grid
            // view receives _instrumentHandler there, so that field is assigned first.
            InitializeComponent();
            // Loads an empty page so the browser gets a document that the host UI handler can
            // attach to.
            webBrowser.Navigate(PrivateConsts.AboutBlank);

            // The handler is created only if a document exists at this point; both checks guard
            // against a browser that has not yet built one.
            if (webBrowser != null && webBrowser.Document != null)
            {
                _hostUIHandler = new ExtDocHostUIHandler(webBrowser.Document.DomDocument);
            }
            if (_hostUIHandler != null)
            {
                _hostUIHandler.RequestContextMenu += hostUIHandler_RequestContextMenu;
            }

            _singleIdeaIsRequired = false;
            _lastSplitterDistance = null;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            // Account notifications are handled at once, while instrument notifications go through
            // a helper that waits PrivateConsts.DelayTimeout before acting.
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(HandleNotify);
            _instrumentNotifier = new DelayedModuleLinkingNotificationHelper<InstrumentContract>(HandleInstrumentContractNotification, this, PrivateConsts.DelayTimeout);

            // Both order panels get the same handlers, so messages, close requests and state
            // questions from either panel reach this module in the same way.
            fopForex.ExceptionHandler = HandleException;
            fopForex.Dock = DockStyle.Fill;
            fopForex.OnShellShowMesage += fopForex_OnShellShowMesage;
            fopForex.OnRequestShellKillMe += fopForex_OnRequestShellKillMe;
            fopForex.OnRequestServiceProvider += fopForex_OnRequestServiceProvider;
            fopForex.OnRequestModuleState += fopForex_OnRequestModuleState;
            fopForex.OnRequestSelectionState += fopForex_OnRequestSelectionState;
            fopForex.AccountChanged += OnOrderPanelAccountChanged;

            copCFD.ExceptionHandler = HandleException;
            copCFD.Dock = DockStyle.Fill;
            copCFD.OnShellShowMesage += fopForex_OnShellShowMesage;
            copCFD.OnRequestShellKillMe += fopForex_OnRequestShellKillMe;
            copCFD.OnRequestServiceProvider += fopForex_OnRequestServiceProvider;
            copCFD.OnRequestModuleState += fopForex_OnRequestModuleState;
            copCFD.OnRequestSelectionState += fopForex_OnRequestSelectionState;
            copCFD.AccountChanged += OnOrderPanelAccountChanged;
        }




        #endregion

        /// <summary>
        /// Wraps the live list without copying it, so callers see later changes but cannot change
        /// the list themselves.
        /// </summary>
        internal ReadOnlyCollection<TradeIdea> TradeIdeas
        {
            get
            {
                return new ReadOnlyCollection<TradeIdea>(_tradeIdeas);
            }
        }


        #region Destructor
        /// <summary>
        /// Unhooks every event this module subscribed to and disposes the helpers it created;
        /// fields are set to null so later calls such as ModuleLinkingNotify return early.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            {
                if (disposing && tradeMakerGridView != null)
                {
                    tradeMakerGridView.ContextMenuNeeded -= TradeMakerGridView_ContextMenuNeeded;
                }
                if (disposing && (components != null))
                {
                    components.Dispose();
                }

                if (disposing && ParentForm != null)
                {
                    ParentForm.KeyDown -= parent_KeyDown;
                }

                if (disposing && _tradeMakerSupport != null)
                {
                    _tradeMakerSupport.TradeIdeaListUpdated -= TradeMakerSupport_TradeIdeaListUpdated;
                    // Also drops any subscriptions this module holds with the trade idea service,
                    // such as pending requests for single ideas.
                    _tradeMakerSupport.UnsubscribeAll(this);
                    _tradeMakerSupport = null;
                }
                if (disposing && _hostUIHandler != null)
                {
                    _hostUIHandler.RequestContextMenu -= hostUIHandler_RequestContextMenu;
                    _hostUIHandler = null;
                }

                if (disposing && _netOrdersAlerter != null)
                {
                    _netOrdersAlerter.Dispose();
                    _netOrdersAlerter = null;
                }

                if (disposing && _instrumentNotifier != null)
                {
                    _instrumentNotifier.Dispose();
                    _instrumentNotifier = null;
                }


                if (disposing && _accountNotifier != null)
                {
                    _accountNotifier.Dispose();
                    _accountNotifier = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Persistence
        /// <summary>
        /// Reads saved settings into ModuleProperties; they are applied to the controls later, in
        /// ModuleInitialize.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            _moduleProperties.ImportModuleState(data);
        }

        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            _moduleProperties.ExportModuleState(data);
        }

        #endregion

        #region ModulePlugIn Overrides

        /// <summary>
        /// Sets up the module after state and parameters are known. Change notification is off
        /// while settings are filled, the service and order panels are wired, the grid gets font
        /// and layout, and then one of three modes is chosen from the parameters. Layout is
        /// finished later on the message loop through UpdatePanelUIState.
        /// </summary>
        protected override void ModuleInitialize()
        {
            _moduleProperties.EnableNotify = false;
            _netOrdersAlerter = new NetOrdersAlerter(ServiceProvider, true);

            // Guards against a second subscription if ModuleInitialize runs again for the same
            // instance.
            if (_tradeMakerSupport != null)
            {
                _tradeMakerSupport.TradeIdeaListUpdated -= TradeMakerSupport_TradeIdeaListUpdated;
            }

            _tradeMakerSupport = ServiceProvider.GetService<ITradeMakerSupport>();
            _tradeMakerSupport.TradeIdeaListUpdated += TradeMakerSupport_TradeIdeaListUpdated;

            _moduleProperties.ImportParameters(Parameters);

            // Both panels receive the shell, alerter, service and settings; the service must be in
            // place before this call.
            fopForex.ControlInitialize(Shell, _netOrdersAlerter, _tradeMakerSupport, _moduleProperties);
            copCFD.ControlInitialize(Shell, _netOrdersAlerter, _tradeMakerSupport, _moduleProperties);

            // The grid takes its font and layout from the imported settings before it shows any
            // ideas.
            tradeMakerGridView.ContextMenuNeeded += TradeMakerGridView_ContextMenuNeeded;
            tradeMakerGridView.Initialize();
            tradeMakerGridView.SetupFilterHighlightControl(_filterHighlightControl);
            tradeMakerGridView.CurrentFont = _moduleProperties.FontConfiguration.ToFont();
            tradeMakerGridView.CurrentFontChanged += CurrentFontChanged;
            tradeMakerGridView.PersistenceStateChanged += StatefulControl_PersistenceStateChanged;
            tradeMakerGridView.SetGridState(_moduleProperties.GridViewState);

            // Launched for one idea: the grid is hidden later by UpdateSplitter and the idea
            // arrives through TradeMakerSupport_RecommendationReceived.
            if (Parameters.IsTradeMakerIdValid)
            {
                _singleIdeaIsRequired = true;
                SetDialogMode();
                _tradeMakerSupport.RequestTradeIdea(Parameters.TradeMakerId, TradeMakerSupport_RecommendationReceived);
            }
            else if (Parameters.IsInstrumentPersistDataValid || Parameters.AreInstrumentsValid)
            {
                SetDialogMode();
                Dalneza.Mits2.Communication.Clients.Instrument lInstrument = Parameters.Instruments[0];
                if (lInstrument != null)
                {
                    ShellSetCaption(lInstrument.Symbol + " - " + ModuleItem.DisplayName);
                }
                _filterInstrument = lInstrument;
                // Registers the list callback and then asks for a refresh; the same two calls are
                // used in module mode below.
                _tradeMakerSupport.RefreshTradeIdeaList(TradeMakerSupport_TradeIdeaListUpdated);
                _tradeMakerSupport.RefreshTradeIdeaList(true);
            }
            else
            {
                _moduleState = ModuleState.ModuleMode;
                _filterInstrument = null;
                _tradeMakerSupport.RefreshTradeIdeaList(TradeMakerSupport_TradeIdeaListUpdated);
                _tradeMakerSupport.RefreshTradeIdeaList(true);
            }
            // A saved or passed account is pushed into every order panel without the flag set that
            // HandleNotify uses.
            if (!string.IsNullOrEmpty(_moduleProperties.Account))
            {
                //another place where we may set the account
                foreach (Control ctrl in panelOrder.Controls)
                {
                    var orderPanel = ctrl as OrderPanelBase;

                    if (orderPanel != null)
                    {
                        orderPanel.SetSelectedAccountId(_moduleProperties.Account, false);
                    }
                }
            }

            _pnlHeader.Visible = _moduleProperties.HeaderPanelVisible;
            _moduleProperties.EnableNotify = true;
            DalnezaTMCommunication.UpdateUserInfo(ClientStation.Shell);

            // In dialog mode the parent form sees key presses first, so parent_KeyDown can close
            // the module on Escape.
            if (ParentForm != null && _moduleState == ModuleState.DialogMode)
            {
                ParentForm.KeyPreview = true;
                ParentForm.KeyDown += parent_KeyDown;
            }

            // Deferred so the layout is set up after the current initialization has finished and
            // the control is ready.
            BeginInvoke(new MethodInvoker(UpdatePanelUIState));
            _moduleProperties.EnableNotify = true;
        }

        /// <summary>
        /// Connection events switch the controls on or off, a change of the local time zone display
        /// setting repaints the grid, and account changes go through the account notifier; every
        /// event is then passed on to both order panels.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.ConnectionLost:
                    _isConnected = false;
                    EnableControls();
                    break;

                case ClientStationEvent.ConnectionRestored:
                    // The shell message is hidden only when the connection was really lost before,
                    // not on a repeated restore event.
                    if (!_isConnected)
                    {
                        ShellHideMessage(false);
                        _isConnected = true;
                    }
                    EnableControls();
                    break;
                case ClientStationEvent.ConfigurationChanged:
                    if (e.Data.ToString() == "DisplayDateTimeInLocalZone") tradeMakerGridView.GridView.Refresh();
                    break;
                case ClientStationEvent.AccountChange:
                    if (_accountNotifier != null) _accountNotifier.HandleNotification(e.Data as Account);
                    break;
            }
            fopForex.ParentModuleOnNotify(e);
            copCFD.ParentModuleOnNotify(e);
        }

        /// <summary>
        /// A null account clears the selection in both order panels by passing an empty account id.
        /// </summary>
        private void HandleNotify(Account data)
        {
            string accountId = data != null ? data.AccountId : string.Empty;

            copCFD.SetSelectedAccountId(accountId, true);
            fopForex.SetSelectedAccountId(accountId, true);
        }

        private void HandleInstrumentContractNotification(InstrumentContract instrumentContract)
        {
        }

        /// <summary>
        /// Broadcasts the instrument of the selection to linked modules; nothing is sent before
        /// initialization, after Dispose cleared the notifier, or while the notifier reports itself
        /// active.
        /// </summary>
        private void ModuleLinkingNotify(InstrumentContract data)
        {
            if (!IsInitialized)
            {
                return;
            }
            if (_instrumentNotifier == null)
            {
                return;
            }
            if (_instrumentNotifier.IsActive)
            {
                return;
            }

            _instrumentNotifier.Notify(data, ClientStationEvent.InstrumentFocus, Host, this);
        }

        /// <summary>
        /// Same rules as the instrument version, for account changes coming from the order panels.
        /// </summary>
        private void ModuleLinkingNotify(Account data)
        {
            if (!IsInitialized)
            {
                return;
            }
            if (_accountNotifier == null)
            {
                return;
            }
            if (_accountNotifier.IsActive)
            {
                return;
            }
            _accountNotifier.Notify(data, ClientStationEvent.AccountChange, Host, this);
        }

        /// <summary>
        /// Builds the grid and browser context menu. Item entries (open, read state, other modules,
        /// copy) appear only with a selected idea; the settings submenu appears only outside dialog
        /// mode, preceded by a separator only when items already exist.
        /// </summary>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            var item = tradeMakerGridView.SelectedItem;

            if (item != null)
            {
                ToolStripMenuItem mnuOpen =
                    new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuOpen, null, ContextMenuOpen_OnClick);
                menu.Items.Add(mnuOpen);
                menu.Items.Add(new ToolStripSeparator());

                // The caption flips with the read state of the selected item, and
                // ContextMenuMarkAsReadUnread_OnClick flips it the same way.
                ToolStripMenuItem mnuMarkReadUnread =
                    new ToolStripMenuItem_WithClickCleanup(item.Read ? Strings.ContextMarkAsUnread : Strings.ContextMarkAsRead, null, ContextMenuMarkAsReadUnread_OnClick);
                menu.Items.Add(mnuMarkReadUnread);
                menu.Items.Add(new ToolStripSeparator());

                InstrumentData lInstrumentData = item.InstrumentData;
                // The module list for the selected instrument puts an entry for this same module
                // at the top.
                ContextMenuHelper.AddModulesMenuSection(menu.Items, menu.ImageList, new List<InstrumentData> { lInstrumentData }, ContextMenuModule_OnClick, ModuleItem, o => o.FileName == ModuleItem.FileName ? ModulePlacementInMenu.OnTop : ModulePlacementInMenu.Normal, false);
                menu.Items.Add(new ToolStripSeparator());

                ToolStripMenuItem mnuCopy = ContextMenuHelper.MakeModuleMenuCopyItem(ContextMenuEditCopy_OnClick);
                menu.Items.Add(mnuCopy);
            }

            if (_moduleState != ModuleState.DialogMode)
            {
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new ToolStripSeparator());
                }
                ToolStripMenuItem mnuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);

                ToolStripMenuItem chooseColumns = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ColumnAndGroupSelectorTitle + "...", null, ContextMenuChooseColumns_OnClick);
                ToolStripMenuItem font = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuFont, null, ContextMenuFont_OnClick) { ImageIndex = ClientStation.Resources.GetIconIndex(OtherIcon.FontEditor) };
                mnuSettings.DropDown.ImageList = menu.ImageList;
                mnuSettings.DropDownItems.AddRange(new ToolStripItem[] { chooseColumns, font });

                // The alert settings entry is offered only when the partner has email
                // notifications enabled.
                if (Shell.Connection.PartnerInfo.EmailNotificationsEnabled)
                {
                    ToolStripMenuItem alertMsgsSettings = new ToolStripMenuItem_WithClickCleanup(Strings.CaptionTradeMakerSettings, null, Settings_OnClick);
                    mnuSettings.DropDownItems.Add(alertMsgsSettings);
                }

                // In single idea mode the header panel sits in the hidden grid half, so its toggle
                // is left out.
                if (!_singleIdeaIsRequired)
                {
                    ToolStripMenuItem showHeaderPanel = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuShowHeaderPanel, null, ContextMenuHeaderPanel_OnClick) { Checked = _pnlHeader.Visible };
                    mnuSettings.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), showHeaderPanel });
                }

                menu.Items.Add(mnuSettings);
            }
        }

        protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
        }

        public override int SupportedModuleLinkingVersion
        {
            get { return 1; }
        }

        /// <summary>
        /// Always reports the instrument focus, which is null when nothing is selected; the account
        /// is added only when a visible order panel has one.
        /// </summary>
        public override IEnumerable<NotifyEventArgs> ModuleLinkingCurrentState
        {
            get
            {
                List<NotifyEventArgs> lRetValue = new List<NotifyEventArgs> { new NotifyEventArgs(ClientStationEvent.InstrumentFocus, GetCurrentSelectedInstrumentContract()) };
                Account lAccount = GetCurrentSelectedAccount();
                if (lAccount != null)
                {
                    lRetValue.Add(new NotifyEventArgs(ClientStationEvent.AccountChange, lAccount));
                }

                return lRetValue.ToArray();
            }
        }

        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            return new ModuleProperties(this);
        }

        /// <summary>
        /// Passes the exception to the common handler and shows a general error in the module's
        /// info bar.
        /// </summary>
        private void HandleException(Exception exc)
        {
            ExceptionHandling.HandleException(exc);
            UIMessageUtils.Error(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorCommonInternal, exc);
        }

        /// <summary>
        /// Chained assignment: all four controls get the same enabled state from _isConnected.
        /// </summary>
        private void EnableControls()
        {
            panelStrategy.Enabled = panelBottom.Enabled = panelOrder.Enabled = tradeMakerGridView.Enabled = _isConnected;
        }

        #endregion

        /// <summary>
        /// Applies layout from the settings: button setup, and in module mode or after a requested
        /// idea arrived, the collapsed state and splitter size. The flag stops nested calls and is
        /// reset in finally even when a step throws.
        /// </summary>
        private void UpdatePanelUIState()
        {
            if (_updateingPanelUIState)
            {
                return;
            }

            try
            {
                _updateingPanelUIState = true;
                SuspendLayout();
                SetupButtons();

                if (_moduleState == ModuleState.ModuleMode || _moduleState == ModuleState.DialogModeRequested)
                {
                    panelStrategy.Collapsed = _moduleProperties.PanelStrategyCollapsed;
                    splitContainer.SplitterDistance = _moduleProperties.SplitterSize;
                    SetSplitterPosition();
                }
                // First moment the module is shown, since the constructor hid it.
                Visible = true;
                ResumeLayout(true);
            }
            finally
            {
                _updateingPanelUIState = false;
            }
        }

        /// <summary>
        /// NoSplitter hides the strategy header and collapses the grid half with a fixed splitter.
        /// WithSplitter shows both halves with a grid minimum of 25 and moves a zero splitter to
        /// 135, so the grid does not stay squeezed.
        /// </summary>
        private void SetSplitterMode(SplitterModes splitterMode)
        {
            if (splitterMode == SplitterModes.NoSplitter)
            {
                panelStrategy.Visible = false;
                splitContainer.Panel1MinSize = 0;
                splitContainer.Panel1Collapsed = true;
                splitContainer.IsSplitterFixed = true;
                splitContainer.SplitterDistance = 0;
            }
            else if (splitterMode == SplitterModes.WithSplitter)
            {
                panelStrategy.Visible = true;
                splitContainer.Panel1MinSize = 25;
                splitContainer.Panel1Collapsed = false;
                splitContainer.IsSplitterFixed = false;
                if (splitContainer.SplitterDistance == 0)
                {
                    splitContainer.SplitterDistance = 135;
                }
            }
        }

        /// <summary>
        /// Order of checks matters: module mode always shows the grid, single idea mode never does,
        /// and an instrument launch shows it only with more than one idea. Example: an instrument
        /// launch that finds one idea hides the grid, one with three ideas shows it.
        /// </summary>
        private void UpdateSplitter()
        {
            if (_moduleState == ModuleState.ModuleMode)
            {
                SetSplitterMode(SplitterModes.WithSplitter);
                return;
            }
            if (_singleIdeaIsRequired)
            {
                SetSplitterMode(SplitterModes.NoSplitter);
                return;
            }
            if (_tradeIdeas.Count > 1)
            {
                SetSplitterMode(SplitterModes.WithSplitter);
                return;
            }
            SetSplitterMode(SplitterModes.NoSplitter);
        }

        private void SetDialogMode()
        {
            _moduleState = ModuleState.DialogMode;
        }

        private void SetupButtons()
        {
            fopForex.SetupButtons(_moduleProperties.PanelStrategyCollapsed);
            copCFD.SetupButtons(_moduleProperties.PanelStrategyCollapsed);
        }

        /// <summary>
        /// Shows one idea everywhere: selection state first, because SetPanelState reads it, then
        /// read marking, the order panels, the status line, the strategy caption and the analysis
        /// page.
        /// </summary>
        private void SetDisplayedTradeIdea(TradeMakerModelItem item)
        {
            _selectionState = item.State == TradeIdeaState.Closed ? SelectionStates.Closed : SelectionStates.Open;

            // The idea is marked read at once in dialog mode, and after a requested idea arrived
            // only while the strategy panel is expanded; in module mode
            // ProcessListViewItemSelection decides instead.
            if (_moduleState == ModuleState.DialogMode ||
                (_moduleState == ModuleState.DialogModeRequested && !panelStrategy.Collapsed))
            {
                MarkTradeIdeaAsRead(item.Idea);
            }
            fopForex.SetSelectedTradeIdea(item.Idea);
            copCFD.SetSelectedTradeIdea(item.Idea);
            ShellHideMessage(false);
            SetPanelState(item.Id);
            SetSelectedPanel(item.Id);
            NavigateToStrategy(item.Id);
        }

        /// <summary>
        /// Only unread ideas are changed; the read flag added depends on whether the idea is open
        /// or closed, and the new state is sent to the service rather than set locally.
        /// </summary>
        private void MarkTradeIdeaAsRead(TradeIdea tradeIdea)
        {
            if (tradeIdea != null && (tradeIdea.UserState & TradeIdeaUserState.Read) == 0)
            {
                TradeIdeaUserState newState = tradeIdea.UserState | (tradeIdea.State == TradeIdeaState.Open ? TradeIdeaUserState.OpenRead : TradeIdeaUserState.ClosedRead);
                _tradeMakerSupport.UpdateTradeIdeaUserState(tradeIdea.Id, newState);
            }
        }

        /// <summary>
        /// Removes the read flag; if the resulting value is negative as an integer, a plain new
        /// state matching open or closed is used instead.
        /// </summary>
        private void MarkTradeIdeaAsUnread(TradeIdea tradeIdea)
        {
            if (tradeIdea != null && (tradeIdea.UserState & TradeIdeaUserState.Read) != 0)
            {
                TradeIdeaUserState newState = tradeIdea.UserState & ~TradeIdeaUserState.Read;

                if ((int)newState < 0)
                {
                    newState = (tradeIdea.State == TradeIdeaState.Open ? 
                        TradeIdeaUserState.OpenNew : 
                        TradeIdeaUserState.ClosedNew);
                }

                _tradeMakerSupport.UpdateTradeIdeaUserState(tradeIdea.Id, newState);
            }
        }

        /// <summary>
        /// Fills the status line shown when no order panel is visible. An open idea on a tradable
        /// instrument gives the description with the open status; a non-tradable one gets the extra
        /// note; a closed idea shows its close reason.
        /// </summary>
        private void SetPanelNoOrder(TradeIdea idea)
        {
            if (idea.State == TradeIdeaState.Open)
            {
                // The instrument is used without a null check, so the shell must know the idea's
                // instrument.
                var instrument = Shell.Instruments.GetInstrument(idea.Instrument);
                lblStatus.Text = instrument.IsTradable ?
                    string.Format(PrivateConsts.IdeaWithStatus, idea.Description, Strings.StrategyOpen) :
                    string.Format(PrivateConsts.IdeaWithStatusWithInstrument, idea.Description, Strings.StrategyOpen, Strings.NontradableInstrument);
            }
            else
            {
                lblStatus.Text = string.Format(PrivateConsts.IdeaWithStatus, idea.Description, GetClosedTypeString((RecommendationClosedType)idea.ClosedType));
            }
        }

        /// <summary>
        /// Nothing changes when no idea is found for the id, so status line and caption keep their
        /// last text.
        /// </summary>
        private void SetSelectedPanel(int recommendationId)
        {
            TradeIdea idea = GetTradeIdea(recommendationId);

            if (idea != null)
            {
                SetPanelNoOrder(idea);
                panelStrategy.Text = idea.State == TradeIdeaState.Open ?
                        string.Format(Strings.StrategyHeadlineOpen2, idea.Instrument.Symbol, idea.TypeName) :
                        string.Format(Strings.StrategyHeadlineClosed2, GetClosedTypeString((RecommendationClosedType)idea.ClosedType), idea.Instrument.Symbol, idea.TypeName);
            }
        }

        /// <summary>
        /// Builds the analysis address of an idea and opens it in the browser. A relative address
        /// is joined to the secure base address with exactly one slash between them, then shell
        /// defaults, client and owner ids, the idea id and the module item id are added as
        /// parameters.
        /// </summary>
        private void NavigateToStrategy(int id)
        {
            TradeIdea recommendation = GetTradeIdea(id);
            if (recommendation != null)
            {
                string url = recommendation.AnalysisUrl;
                Uri result;
                // Only addresses that are not absolute get the base address in front; absolute
                // ones are kept as they are.
                if (!Uri.TryCreate(url, UriKind.Absolute, out result))
                {
                    string analysisUrl = url;
                    url = Shell.SessionInfo.BaseUrlSecure;

                    if (!url.EndsWith("/", StringComparison.Ordinal) && !analysisUrl.StartsWith("/", StringComparison.Ordinal))
                    {
                        url += "/";
                    }
                    url += analysisUrl;
                }

                ModuleParameterHelper.AddDefaultUrlParameters(Shell, ref url);
                Util.AddUrlParameter(ref url, "client_id", Shell.SessionInfo.ClientId);
                Util.AddUrlParameter(ref url, "owner_id", Shell.SessionInfo.PartnerId);
                // The session id is added only to relative addresses or to those starting with one
                // of the shell's base addresses, compared case-insensitively, so other hosts never
                // receive it.
                if (url.IndexOf("://", StringComparison.Ordinal) < 0 ||
                    url.StartsWith(ClientStation.Shell.SessionInfo.BaseUrlSecure, StringComparison.InvariantCultureIgnoreCase)
                    || url.StartsWith(ClientStation.Shell.SessionInfo.BaseUrl, StringComparison.InvariantCultureIgnoreCase))
                {
                    Util.AddUrlParameter(ref url, "session_id", Shell.SessionInfo.SessionId);
                }
                Util.AddUrlParameter(ref url, "RecommendationId", id);
                Util.AddUrlParameter(ref url, "module_id", ModuleItem.ModuleItemId);

                webBrowser.Navigate(url);
            }
        }
        /// <summary>
        /// After a requested idea arrived, the one stored idea is returned whatever id is asked
        /// for, and null when the list does not hold exactly one idea; in all other states the
        /// service is asked by id.
        /// </summary>
        private TradeIdea GetTradeIdea(int id)
        {
            if (_moduleState == ModuleState.DialogModeRequested)
            {
                if (_tradeIdeas != null && _tradeIdeas.Count == 1)
                {
                    //at this point there should be a single stored idea as the one requested
                    return _tradeIdeas[0];
                }
            }
            else
            {
                return _tradeMakerSupport.GetTradeIdea(id);
            }

            return null;
        }

        /// <summary>
        /// With nothing selected the first grid item is shown and selected; otherwise the current
        /// selection is shown again so a refreshed idea updates the panels. An empty grid leaves
        /// everything unchanged.
        /// </summary>
        private void SelectFirstTradeIdea()
        {
            if (tradeMakerGridView.SelectedItem == null && tradeMakerGridView.FirstItem != null)
            {
                SetDisplayedTradeIdea(tradeMakerGridView.FirstItem);
                tradeMakerGridView.SelectFirstItem();
            }
            else
            {
                if (tradeMakerGridView.SelectedItem != null)
                {
                    SetDisplayedTradeIdea(tradeMakerGridView.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Fixes the splitter for a collapsed panel before the grid refills, and suspends the
        /// grid's layout while it loads the list.
        /// </summary>
        private void PopulateTradeIdeaListView()
        {
            SetSplitterPosition();
            tradeMakerGridView.SuspendLayout();
            tradeMakerGridView.ShowIdeas(_tradeIdeas);
            tradeMakerGridView.ResumeLayout();
        }

        /// <summary>
        /// Builds the closed caption. Example: Expired gives the closed text, a dash and the
        /// expired text through ClosedTypeCaption; a reason without its own text, such as
        /// AdminClose or Invalid, gives the closed text alone.
        /// </summary>
        internal static string GetClosedTypeString(RecommendationClosedType closedType)
        {
            string status = GetRecommendationClosedTypeString(closedType);
            if (!string.IsNullOrEmpty(status))
            {
                status = string.Format(PrivateConsts.ClosedTypeCaption, Strings.StrategyClosed, status);
            }
            else
            {
                status = Strings.StrategyClosed;
            }
            return status;
        }

        /// <summary>
        /// Maps only five close reasons to texts; every other value, including None, returns an
        /// empty string.
        /// </summary>
        private static string GetRecommendationClosedTypeString(RecommendationClosedType closedType)
        {
            string status = string.Empty;

            switch (closedType)
            {
                case RecommendationClosedType.Expired:
                    status = Strings.StrategyStatusExpired;
                    break;
                case RecommendationClosedType.Replaced:
                    status = Strings.StrategyStatusNewUpdate;
                    break;
                case RecommendationClosedType.EntryTooCloseToMarket:
                    status = Strings.StrategyStatusEntryHit;
                    break;
                case RecommendationClosedType.PriceHitsCloseLimit:
                    status = Strings.StrategyStatusTargetHit;
                    break;
                case RecommendationClosedType.PriceHitsCloseStop:
                    status = Strings.StrategyStatusStopTriggered;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Chooses what the bottom panel shows. A collapsed strategy panel hides all of it;
        /// otherwise the order panel is shown for an open idea whose instrument is tradable, or for
        /// an open selection with id zero, and hidden for closed ideas and unknown ids. The
        /// description line is shown exactly when the order panel is not.
        /// </summary>
        protected internal void SetPanelState(int recommendationid)
        {
            if (_moduleProperties.PanelStrategyCollapsed)
            {
                panelBottom.Visible = false;
            }
            else
            {
                panelBottom.Visible = true;
                if (_selectionState == SelectionStates.Open)
                {

                    // An id of zero means no particular idea, as passed by CollapseSplitter, and
                    // leaves the order panel visible for an open selection.
                    if (recommendationid > 0)
                    {
                        Dalneza.Mits2.Communication.Clients.TradeIdea tradeIdea = GetTradeIdea(recommendationid);

                        if (tradeIdea != null)
                        {
                            Dalneza.Mits2.Communication.Clients.InstrumentData instrument = Shell.Instruments.GetInstrument(tradeIdea.Instrument);
                            if ((instrument != null) && (instrument.IsTradable))
                            {
                                panelOrder.Visible = true;
                            }
                            else
                            {
                                panelOrder.Visible = false;
                            }
                        }
                        else
                        {
                            panelOrder.Visible = false;
                        }
                    }
                    else
                    {
                        panelOrder.Visible = true;
                    }
                }
                else
                {
                    panelOrder.Visible = false;
                }

                // None gets a refreshing text while a single requested idea has not arrived yet
                // and the no ideas text otherwise; Deleted gets its own text; Open and Closed
                // leave the browser page alone.
                if (_selectionState == SelectionStates.None)
                {
                    if (recommendationid == 0 && _singleIdeaIsRequired)
                    {
                        SetWebBrowserDocumentText(Strings.StrategyStatusRefreshing);
                    }
                    else
                    {
                        SetWebBrowserDocumentText(Strings.StrategyStatusNoTradeIdeas);
                    }
                }
                else if (_selectionState == SelectionStates.Deleted)
                {
                    SetWebBrowserDocumentText(Strings.StrategyStatusCurrentDeleted);
                }

                panelDescription.Visible = !panelOrder.Visible;
            }
        }

        /// <summary>
        /// Replaces the page content in the existing document when there is one; otherwise the
        /// browser is given the text as a new document.
        /// </summary>
        private void SetWebBrowserDocumentText(string webBrowserMessage)
        {
            if (webBrowser.Document != null)
            {
                webBrowser.Document.OpenNew(true);
                webBrowser.Document.Write(webBrowserMessage);
            }
            else
            {
                webBrowser.DocumentText = webBrowserMessage;
            }
        }

        /// <summary>
        /// Reacts to the strategy panel being opened or closed. Collapsed moves the splitter so
        /// only the strategy header stays below the grid and locks it; expanded brings back the
        /// saved splitter size and unlocks it. The bottom panel is then refreshed with id zero.
        /// </summary>
        private void CollapseSplitter()
        {
            // The setting is taken from the panel first, because SetupButtons and SetPanelState
            // both read the setting, not the panel.
            _moduleProperties.PanelStrategyCollapsed = panelStrategy.Collapsed;
            SetupButtons();

            if (_moduleProperties.PanelStrategyCollapsed)
            {
                // Example: a module 500 high with a 25 high strategy header puts the splitter at
                // 475.
                splitContainer.SplitterDistance = Height - panelStrategy.Height;
                splitContainer.IsSplitterFixed = true;
            }
            else
            {
                splitContainer.SplitterDistance = _moduleProperties.SplitterSize;
                splitContainer.IsSplitterFixed = false;
            }

            SetPanelState(0);
        }

        /// <summary>
        /// Only a collapsed panel needs this; an expanded one keeps the splitter where the user
        /// left it.
        /// </summary>
        private void SetSplitterPosition()
        {
            if (panelStrategy.Collapsed)
            {
                splitContainer.SplitterDistance = Height - panelStrategy.Height;
            }

        }

        /// <summary>
        /// Returns null with no selection or when the selected item has no instrument data.
        /// </summary>
        private InstrumentContract GetCurrentSelectedInstrumentContract()
        {
            if (tradeMakerGridView.SelectedItem != null && tradeMakerGridView.SelectedItem.InstrumentData != null)
            {
                return new InstrumentContract(tradeMakerGridView.SelectedItem.InstrumentData, null);
            }

            return null;
        }

        private string GetCurrentSelectedAccountId()
        {
            Account account = GetCurrentSelectedAccount();
            if (account != null)
                return account.AccountId;
            return string.Empty;
        }

        private int GetCurrentSelectedClientId()
        {
            Client client = GetCurrentSelectedClient();
            if (client != null)
                return client.ClientId;
            return -1;
        }

        /// <summary>
        /// Takes the first order panel that is visible; since Visible is false for a child of a
        /// hidden panelOrder, a hidden order area gives Client.None.
        /// </summary>
        private Client GetCurrentSelectedClient()
        {
            foreach (Control ctrl in panelOrder.Controls)
            {
                if (ctrl is OrderPanelBase && ctrl.Visible)
                {
                    return ((OrderPanelBase)ctrl).SelectedClient;
                }
            }
            return Client.None;
        }

        /// <summary>
        /// Same search as for the client; null when no order panel is visible.
        /// </summary>
        private Account GetCurrentSelectedAccount()
        {
            foreach (Control ctrl in panelOrder.Controls)
            {
                if ((ctrl is OrderPanelBase) && ctrl.Visible)
                {
                    return ((OrderPanelBase)ctrl).SelectedAccount;
                }
            }
            return null;
        }

        /// <summary>
        /// NaN when no order panel is visible, so callers get no amount rather than zero.
        /// </summary>
        private double GetCurrentSelectedAmount()
        {
            double amount = Double.NaN;
            foreach (Control ctrl in panelOrder.Controls)
            {
                if ((ctrl is OrderPanelBase) && ctrl.Visible)
                {
                    amount = ((OrderPanelBase)ctrl).Amount;
                    break;
                }
            }
            return amount;
        }

        /// <summary>
        /// Settings changes are broadcast to the shell only when the dialog is closed with OK.
        /// </summary>
        private void LaunchSettingsDialog()
        {
            DalnezaTMCommunication dalnezaMaCommunication = DalnezaTMCommunication.GetDalnezaTMCommunication(Shell);
            using (TMSettingsDialog tmSettingsDialog = new TMSettingsDialog(HandleException, dalnezaMaCommunication.ManagementService))
            {
                if (tmSettingsDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ClientStation.Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.SettingsChanged, null));
                }
            }
        }

        /// <summary>
        /// Rebuilds _tradeIdeas from a service list. Nothing happens while either order panel is
        /// cancelling. Ideas whose instrument the helper rejects are dropped, and in single idea
        /// mode only the stored idea's id is kept. Example: stored idea 42 and a list of 3 ideas
        /// including 42 leave only idea 42.
        /// </summary>
        protected internal void ProcessTradeMakerCacheUpdate(TradeIdeaList list)
        {
            if (!fopForex.CancelInProgress && !copCFD.CancelInProgress)
            {
                bool canChangeTradeIdeas = false;

                // The stored idea is taken before the list is cleared, since clearing would lose
                // it.
                var storedTradeIdea = _singleIdeaIsRequired && _tradeIdeas.Count > 0 ? _tradeIdeas[0] : null;

                _tradeIdeas.Clear();
                if (list != null)
                {
                    foreach (TradeIdea idea in list)
                    {
                        if (TradeMakerHelper.IsInstrumentOkForTm(_instrumentHandler.GetInstrument(idea.Instrument)))
                        {
                            if (storedTradeIdea == null || idea.Id == storedTradeIdea.Id)
                            {
                                _tradeIdeas.Add(idea);
                            }
                        }
                    }

                    // Layout, grid and selection are refreshed only when the service list has
                    // entries; an empty or null list leaves the grid as it was.
                    if (list.Count > 0)
                    {
                        canChangeTradeIdeas = true;
                        UpdateSplitter();
                        PopulateTradeIdeaListView();
                        SelectFirstTradeIdea();
                    }
                }
                // When nothing could be shown and the module was launched for an idea id, that
                // idea is asked for again directly.
                if (!canChangeTradeIdeas && Parameters.IsTradeMakerIdValid)
                {
                    _tradeMakerSupport.RequestTradeIdea(Parameters.TradeMakerId, TradeMakerSupport_RecommendationReceived);
                }
            }
        }

        /// <summary>
        /// Handles the answer to a single idea request: the state moves to DialogModeRequested even
        /// if the idea's instrument is rejected, and the idea is added without clearing the list
        /// first.
        /// </summary>
        private void ProcessReceivedRecommendation(TradeIdeaReceivedEventArgs e)
        {
            if (e.Recommendation != null)
            {
                _moduleState = ModuleState.DialogModeRequested;
                if (TradeMakerHelper.IsInstrumentOkForTm(ClientStation.Shell.Instruments.GetInstrument(e.Recommendation.Instrument)))
                {
                    _tradeIdeas.Add(e.Recommendation);
                }
                UpdateSplitter();
                PopulateTradeIdeaListView();
                SelectFirstTradeIdea();
            }
        }

        /// <summary>
        /// Shows the newly selected idea and deals with read marking, then always broadcasts the
        /// selected instrument, even when nothing is selected. Items with id zero are not shown.
        /// </summary>
        private void ProcessListViewItemSelection(bool delayMarkAsRead)
        {
            TradeMakerModelItem modelItem = tradeMakerGridView.SelectedItem;

            if (modelItem != null && modelItem.Id != 0)
            {
                SetDisplayedTradeIdea(modelItem);
                // Read marking happens only with the strategy panel expanded. A delayed selection
                // only remembers the idea; the next normal selection marks both it and the
                // remembered one.
                if (!panelStrategy.Collapsed)
                {
                    if (delayMarkAsRead)
                    {
                        _delayMarkAsReadIdea = modelItem.Idea;
                    }
                    else
                    {
                        MarkTradeIdeaAsRead(modelItem.Idea);
                        if (_delayMarkAsReadIdea != null)
                        {
                            MarkTradeIdeaAsRead(_delayMarkAsReadIdea);
                            _delayMarkAsReadIdea = null;
                        }
                    }
                }
            }

            ModuleLinkingNotify(GetCurrentSelectedInstrumentContract());
        }

        /// <summary>
        /// Runs after a drag. If ProcessSplitterMoving saved a clamped distance that lies strictly
        /// between the grid minimum and the height left after the splitter and the lower minimum,
        /// it replaces the dragged position; the result is then saved as SplitterSize.
        /// </summary>
        private void ProcessSplitterMoved(SplitterEventArgs e)
        {
            if (!panelStrategy.Collapsed)
            {
                if (_lastSplitterDistance.HasValue)
                {
                    if (_lastSplitterDistance > splitContainer.Panel1MinSize &&
                        _lastSplitterDistance < (splitContainer.Height - splitContainer.SplitterWidth -
                                                 splitContainer.Panel2MinSize))
                    {
                        splitContainer.SplitterDistance = _lastSplitterDistance.Value;
                    }
                }
                // Saved only while expanded, so the collapsed position never overwrites the size
                // restored by CollapseSplitter.
                _moduleProperties.SplitterSize = splitContainer.SplitterDistance;
            }
            _lastSplitterDistance = null;
        }

        /// <summary>
        /// When the container shrinks so far that the lower half falls below its minimum height,
        /// the splitter is pulled up to the largest allowed distance, as long as that stays above
        /// the grid minimum, the container is taller than 1.3 times the lower minimum, and the
        /// panel is expanded.
        /// </summary>
        private void ProcessSplitContainerResize()
        {
            _lastSplitterDistance = null;
            if (CalculatedMaxSplitterDistance > splitContainer.Panel1MinSize &&
                splitContainer.Panel2.Height < SplitPanel2MinHeight &&
                splitContainer.Height - 1.3*SplitPanel2MinHeight > 0 && !panelStrategy.Collapsed)
            {
                splitContainer.SplitterDistance = CalculatedMaxSplitterDistance;
            }
        }

        /// <summary>
        /// Height the lower half needs: splitter, strategy header and the minimum heights of
        /// browser and order panel. Example: 4 + 25 + 50 + 247 gives 326.
        /// </summary>
        private int SplitPanel2MinHeight
        {
            get
            {
                return splitContainer.SplitterWidth + panelStrategy.Height + webBrowser.MinimumSize.Height +
                       panelOrder.MinimumSize.Height;
            }
        }

        /// <summary>
        /// Largest splitter distance that still leaves the lower half its minimum height; for a 600
        /// high container and 326 needed this is 274.
        /// </summary>
        private int CalculatedMaxSplitterDistance
        {
            get { return splitContainer.Height - SplitPanel2MinHeight; }
        }

        /// <summary>
        /// During a drag, remembers the largest allowed distance when the user goes past it, so
        /// ProcessSplitterMoved can put the splitter back; any other position clears the saved
        /// value.
        /// </summary>
        private void ProcessSplitterMoving(SplitterCancelEventArgs e)
        {
            if (panelStrategy.Collapsed)
            {
                _lastSplitterDistance = null;
            }
            else if (CalculatedMaxSplitterDistance < e.SplitY)
            {
                _lastSplitterDistance = CalculatedMaxSplitterDistance;
            }
            else
            {
                _lastSplitterDistance = null;
            }
        }

        /// <summary>
        /// Opens another module for the selected idea's instrument with the account, amount and
        /// client of the visible order panel; the menu that calls this exists only with a selected
        /// item.
        /// </summary>
        private void ProcessContextMenuItemClick(ToolStripMenuItem mnuModule)
        {
            InstrumentData instrument = tradeMakerGridView.SelectedItem.InstrumentData;
            UIHelper.LaunchModule(mnuModule, instrument, null, GetCurrentSelectedAccountId(), GetCurrentSelectedAmount(), ModuleStatistics, ModuleLaunchHelper.LocationOf(this), GetCurrentSelectedClientId());
        }

        /// <summary>
        /// Shows the module's context menu at the point the browser reported.
        /// </summary>
        private void ProcessRequestContextMenu(object sender, ContextMenuEventArgs e)
        {
            if (sender != null)
            {
                ModuleContextMenuStrip.Show(e.Location);
            }
        }

        /// <summary>
        /// Sets up the bottom panel on load for the current selection, or with id zero when nothing
        /// is selected.
        /// </summary>
        private void ProcessModuleLoad()
        {
            TradeMakerModelItem modelItem = tradeMakerGridView.SelectedItem;
            SetPanelState(modelItem != null ? modelItem.Id : 0);
        }
        #region Control Event Handlers

        private void Settings_OnClick(object sender, EventArgs e)
        {
            try
            {
                LaunchSettingsDialog();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Each change of the grid layout is copied into the settings so it is saved with the
        /// workspace.
        /// </summary>
        private void StatefulControl_PersistenceStateChanged(object sender, EventArgs e)
        {
            _moduleProperties.GridViewState = tradeMakerGridView.GetGridState();
        }

        /// <summary>
        /// A null font is ignored so the saved font is not cleared.
        /// </summary>
        private void CurrentFontChanged(object sender, EventArgs e)
        {
            if (this.tradeMakerGridView.CurrentFont != null)
            {
                this._moduleProperties.FontConfiguration = FontConfiguration.FromFont(tradeMakerGridView.CurrentFont,
                    true);
            }
        }

        /// <summary>
        /// Called by the service whenever its list changes; a disposed module ignores it. With an
        /// instrument filter only that instrument's ideas are taken.
        /// </summary>
        private void TradeMakerSupport_TradeIdeaListUpdated(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            try
            {
                if (_filterInstrument != null)
                {
                    ProcessTradeMakerCacheUpdate(_tradeMakerSupport.GetTradeIdeaList(_filterInstrument));
                }
                else
                {
                    ProcessTradeMakerCacheUpdate(_tradeMakerSupport.TradeIdeaList);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Callback for RequestTradeIdea; a disposed module ignores late answers.
        /// </summary>
        private void TradeMakerSupport_RecommendationReceived(object sender, TradeIdeaReceivedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                ProcessReceivedRecommendation(e);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void TradeMakerGridView_SelectedIndexChanged(object sender, TradeIdeaSelectedEventArgs e)
        {
            try
            {
                ProcessListViewItemSelection(e.DelayMarkAsRead);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Builds the menu with this module's items first and then lets the base class add its own.
        /// </summary>
        private void TradeMakerGridView_ContextMenuNeeded(object sender, Dalneza.FrontEnd.ClientStation.Controls.Grid.View.ContextMenuEventArgs e)
        {
            ModuleBuildContextMenu(sender, e.ContextMenuStrip);
            ModulePostBuildContextMenu(sender, e.ContextMenuStrip);
        }

        private void panelStrategy_CollapsedChanged(object sender, EventArgs e)
        {
            try
            {
                CollapseSplitter();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        #endregion

        #region TradeMaker event handlers
        /// <summary>
        /// Opens the selected trade idea in its own dialog when an item of the grid is double clicked.
        /// </summary>
        private void TradeMakerGridView_DoubleClick(object sender, TradeMakerEventArgs e)
        {
            try
            {
                TradeMakerModelItem recommendation = e.ModelItem;
                if (recommendation != null)
                {
                    // Only the idea id is passed; a TradeMaker started with a valid TradeMakerId
                    // enters single idea mode in ModuleInitialize.
                    ModuleParameters blotterParams = new ModuleParameters { TradeMakerId = recommendation.Id };
                    Shell.LaunchModule("Trade.All.TradeMakerDialog", blotterParams, LaunchState.New, ModuleStatistics, null);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void TradeMaker_Resize(object sender, EventArgs e)
        {
            try
            {
                SetSplitterPosition();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// These layout handlers route errors to HandleException so a failed splitter change does
        /// not escape the event.
        /// </summary>
        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            try
            {
                ProcessSplitterMoved(e);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void splitContainer_SplitterMoving(object sender, SplitterCancelEventArgs e)
        {
            try
            {
                ProcessSplitterMoving(e);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void splitContainer_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                ProcessSplitContainerResize();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            try
            {
                ProcessContextMenuItemClick(sender as ToolStripMenuItem);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void ContextMenuEditCopy_OnClick(object sender, EventArgs e)
        {
            tradeMakerGridView.CopySelectedToClipboard();
        }

        /// <summary>
        /// Toggles the read state the same way as the menu caption built in ModuleBuildContextMenu.
        /// </summary>
        private void ContextMenuMarkAsReadUnread_OnClick(object sender, EventArgs e)
        {
            var item = tradeMakerGridView.SelectedItem;

            if (item != null)
            {
                if (item.Read)
                {
                    MarkTradeIdeaAsUnread(item.Idea);
                }
                else
                {
                    MarkTradeIdeaAsRead(item.Idea);
                }
            }
        }

        private void ContextMenuChooseColumns_OnClick(object sender, EventArgs e)
        {
            tradeMakerGridView.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
        }

        /// <summary>
        /// The panel and the saved setting are flipped together so the next workspace load restores
        /// the same visibility.
        /// </summary>
        private void ContextMenuHeaderPanel_OnClick(object sender, EventArgs e)
        {
            _pnlHeader.Visible = !_pnlHeader.Visible;
            _moduleProperties.HeaderPanelVisible = _pnlHeader.Visible;
        }

        /// <summary>
        /// The dialog starts with the saved font; on OK the settings and the grid font are both
        /// updated.
        /// </summary>
        private void ContextMenuFont_OnClick(object sender, EventArgs e)
        {
            using (SelectFont dlg = new SelectFont())
            {
                dlg.FontSelection.SelectedFont = _moduleProperties.FontConfiguration.ToFont();
                dlg.FontSelection.UseSpecificFont = _moduleProperties.FontConfiguration.UseSpecificFont;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    FontConfiguration config = FontConfiguration.FromFont(dlg.FontSelection.SelectedFont, dlg.FontSelection.UseSpecificFont);
                    _moduleProperties.FontConfiguration = config;
                    tradeMakerGridView.CurrentFont = dlg.FontSelection.SelectedFont;
                }
            }
        }

        private void ContextMenuOpen_OnClick(object sender, EventArgs e)
        {
            try
            {
                TradeMakerModelItem modelItem = tradeMakerGridView.SelectedItem;
                if (modelItem != null)
                {
                    // Same launch as the double click, but without module statistics.
                    ModuleParameters blotterParams = new ModuleParameters { TradeMakerId = modelItem.Id };
                    Shell.LaunchModule("Trade.All.TradeMakerDialog", blotterParams, LaunchState.New, null, null);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion

        #region HostUI event handlers
        private void hostUIHandler_RequestContextMenu(object sender, ContextMenuEventArgs e)
        {
            try
            {
                ProcessRequestContextMenu(sender, e);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion

        private void TradeMaker_Load(object sender, EventArgs e)
        {
            try
            {
                ProcessModuleLoad();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The handlers below serve both order panels: they pass on messages and close requests and
        /// answer questions about the service provider, module state and selection state.
        /// </summary>
        private void fopForex_OnShellShowMesage(object sender, ShellShowMessageEventArgs e)
        {
            try
            {
                ShellShowMessage(e.Message, e.IconId);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void fopForex_OnRequestShellKillMe(object sender, EventArgs e)
        {
            try
            {
                ShellKillMe();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void fopForex_OnRequestServiceProvider(object sender, RequestServiceProviderEventArgs e)
        {
            try
            {
                e.ServiceProvider = ServiceProvider;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void fopForex_OnRequestModuleState(object sender, RequestModuleStateEventArgs e)
        {
            try
            {
                e.ModuleState = _moduleState;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void fopForex_OnRequestSelectionState(object sender, RequestSelectionStateEventArgs e)
        {
            try
            {
                e.SelectionState = _selectionState;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Attached only in dialog mode, where ModuleInitialize turned on KeyPreview; Escape closes
        /// the module.
        /// </summary>
        private void parent_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Escape)
                {
                    ShellKillMe();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
    }
}
