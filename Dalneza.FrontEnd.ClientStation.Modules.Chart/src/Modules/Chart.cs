/*
 * Runs a chart module inside the client shell: an instrument combo chooses the primary instrument,
 * a chart control draws it with any comparatives, and CS2ChartSettings holds both for persistence.
 * The shell calls ModuleDefaultDataReady or ModuleInitializeState first to fill the settings, then
 * ModuleInitialize builds the chart control and menus, and Dispose releases them. Chart control
 * events enter ChartEventHandler, which moves to the UI thread and turns them into shell messages,
 * order and position modules, clipboard work, or broadcasts to grouped charts; ModuleOnNotify
 * applies broadcasts from other charts while _notifygroup blocks echoes. Drops and pastes both end
 * in AcceptData.
 */
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Clients;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.FrontEnd.NETChart.ChartAnalysis.Interfaces;
using Dalneza.FrontEnd.NETChart.ChartDataFeed;
using Dalneza.FrontEnd.NETChart.ChartDrawingToolkit.Figures;
using Dalneza.FrontEnd.NETChart.ChartInterfaces;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.DataFeed;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.Menu;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;
using Dalneza.FrontEnd.NETChart.ChartControl;
using Dalneza.FrontEnd.NETChart.ChartControl.BlackBox;
using Dalneza.FrontEnd.NETChart.ChartControl.Exceptions;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Commands.Parameters;
using Dalneza.FrontEnd.NETChart.ChartControl.Menu.Menus;
using Dalneza.FrontEnd.NETChart.ChartControl.Pictures;
using Dalneza.FrontEnd.NETChart.ChartControl.Settings;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Summary description for Chart
    /// </summary>
	public class Chart : ModulePlugIn, IShow
	{
        #region data
        /// <summary>
        /// Created only in ModuleInitialize, after the settings check, and disposed in Dispose.
        /// InitOrdersAndTrades hands it the chart control, the primary and the client id, and
        /// ModuleResume resumes it. Dispose also uses its presence to decide whether to lower
        /// s_instanceCount.
        /// </summary>
        private Cs2CacheWrapper _cs2;
        /// <summary>
        /// Holds the chart settings, the primary instrument and the instrument list.
        /// LoadChartSettings or ModuleInitializeState create it, and ModuleInitialize throws and
        /// closes the module when it is still null. Most menu handlers and the save path read
        /// options.GeneralSettings through it.
        /// </summary>
        private CS2ChartSettings _cs2ChartSettings;

        private bool _doNotLoadSettings;
        /// <summary>
        /// Read in ModuleInitialize: when it is false and the options say IsDefaultInstrument, the
        /// combo is marked as showing a default instrument. ModuleInitialize clears it when
        /// instruments come from the launch parameters.
        /// </summary>
        private bool _fromWorkSpace;
        /// <summary>
        /// Gate for keyboard quick selection in the combo. Each Alt press flips it in ALTMenu, and
        /// QuickSelectionSetEnabled events set it directly.
        /// </summary>
        private  bool _quickSelectionEnabled = true;
        /// <summary>
        /// True when the chosen instrument is null or not valid. The setter, ReplaceInstrument and
        /// AddChartControl all copy it to the chart control's BlockedInstrument, so a control
        /// created later still receives it.
        /// </summary>
        private bool _nonAllowedInstrument;

        /// <summary>
        /// Counts Chart modules across the process. When Dispose finds it at zero or below, the
        /// static ChartModuleSettings.UserChangedSettings shared by all charts is reset to null.
        /// </summary>
        private static int s_instanceCount;

        internal const InstrumentTypes SupportedTypes = UIHelper.CS2ChartSupportedTypes;

        private System.ComponentModel.IContainer components;
        #endregion data

        #region Properties
        /// <summary>
        /// The chart control's batch object, or null while _chartControl has not been created.
        /// Every IShow member below calls through it without a null check, so those members need
        /// ModuleInitialize to have run first.
        /// </summary>
        private Dalneza.FrontEnd.NETChart.ChartControl.ChartControlBatch CCB
        {
            get
            {
                ChartControlBatch chartControlBatch = null;
                if (_chartControl != null)
                {
                    return _chartControl.CCB;
                }
                return chartControlBatch;
            }
        }
        #endregion Properties

        #region Instance private settable properties

        /// <summary>
        /// Starts true. OnDisconnect clears it and OnReconnect sets it again after Reconnect
        /// returns. While it is false, drags show no drop effect and dropped or pasted instruments
        /// are ignored.
        /// </summary>
        private bool _isConnected = true;

        /// <summary>
        /// Cached data for the primary instrument, used by the pip, price format, display text and
        /// special-futures callbacks. Those callbacks fill it from the shell when it is null, and
        /// the SelectedInstrument setter and ReplaceInstrument overwrite it.
        /// </summary>
        private Dalneza.Mits2.Communication.Clients.InstrumentData _instrumentData;
        /// <summary>
        /// Created once by CreateTradeMakerAlerter, from ModuleInitializeState or ModuleInitialize,
        /// whichever runs first. It is the combo's state provider, and its SomethingChanged event
        /// rebuilds the chart menu.
        /// </summary>
        private TradeMakerAlerter _tradeMakerAlerter;

        /// <summary>
        /// Set when InitOrdersAndTrades runs before the chart control exists. AddChartControl
        /// checks it right after the control is added, runs the deferred initialisation and clears
        /// it.
        /// </summary>
        private Boolean _delayedInit;
        /// <summary>
        /// Grouping state. SetGroup events flip _isgrouped, and only grouped charts send and apply
        /// NotifyModuleAll broadcasts.
        /// </summary>
        private Boolean _isgrouped;
        /// <summary>
        /// Starts true and is false only while ModuleOnNotify applies a broadcast. Every outgoing
        /// broadcast in ChartEventHandler requires it to be true.
        /// </summary>
        private Boolean _notifygroup = true;
        #endregion

        #region Instance settable properties

        private Dalneza.FrontEnd.NETChart.ChartControl.ChartControl _chartControl;
        /// <summary>
        /// Created by the constructor and passed to the chart control as its combo. Its
        /// SelectedInstrument is what the SelectedInstrument property returns.
        /// </summary>
        private InstrumentListViewComboExt _instrumentListView;

        private bool QuickSelectionEnabled
        {
            get { return _quickSelectionEnabled; }
            set { _quickSelectionEnabled = value; }
        }

        /// <summary>
        /// Comparative instruments only; the primary is kept in the combo, never here.
        /// ModulePersistState saves them as ids 1 and up. The pip, price and display text callbacks
        /// look a symbol up here when it is not the primary's.
        /// </summary>
        private List<InstrumentData> _instrumentDataList = new List<InstrumentData>();
        private List<InstrumentData> Instruments
        {
            get { return _instrumentDataList; }
            set { _instrumentDataList = value; }
        }

        private InstrumentData _previousInstrument;
        /// <summary>
        /// Reading returns the combo's instrument, which is null before any selection. Writing sets
        /// the blocked flag, the combo, the settings primary, the first _previousInstrument, the
        /// alerter subscription, the context menu and _instrumentData, in that order.
        /// </summary>
        private InstrumentData SelectedInstrument
        {
            get { return _instrumentListView.SelectedInstrument; }
            set
            {
                // An ArgumentException from any step ends the setter with no message, and the
                // steps after it are not run. A FileLoadException is reported through
                // ChartEventHandler as an error.
                try
                {
                    // A null or invalid instrument is still selected, but the chart is marked as
                    // blocked for it.
                    _nonAllowedInstrument = value == null || value.IsValid != true;
                    if (_chartControl != null)
                    {
                        _chartControl.BlockedInstrument = _nonAllowedInstrument;
                    }
                    _instrumentListView.SelectedInstrument = value;
                    _cs2ChartSettings.PrimaryInstrument = _instrumentListView.SelectedInstrument;
                    // _previousInstrument is set only the first time. After that it is updated by
                    // the callers that make an explicit replace.
                    if (_previousInstrument == null)
                    {
                        _previousInstrument = _instrumentListView.SelectedInstrument;
                    }
                    _tradeMakerAlerter.SetSingleSubscription(_instrumentListView.SelectedInstrument);
                    // BuildContextMenu returns without building anything while _chartControl is
                    // still null, as it is when the setter runs from ModuleInitializeState.
                    BuildContextMenu(_instrumentListView.SelectedInstrument);
                    _instrumentData = _instrumentListView.SelectedInstrument;
                }
                catch (System.ArgumentException) { /* ignore */ }
                catch (FileLoadException fe)
                {
                    ChartEventHandler(this, new ChartModuleEventArgs("FILE LOAD EXCEPTION" + fe, MessageIcon.Error));
                }
            }
        }

        /// <summary>
        /// The instrument types the combo accepts. ModuleInitialize sets them to
        /// UIHelper.CS2ChartSupportedTypes, and the tree popup dialog is given the same set.
        /// </summary>
        public InstrumentTypes InstrumentTypes
        {
            get { return _instrumentListView.InstrumentTypes; }
        }

        /// <summary>
        /// Root item of the module's custom menu inside the chart. BuildContextMenu replaces it on
        /// each rebuild, and CleanupChartMenu disposes it.
        /// </summary>
        private ToolStripMenuItem _contextMenu;
        #endregion

        #region Overridable methods

        /// <summary>
        /// Only the form, the combo and the shared storage subscription are set up here; the chart
        /// control is created later in ModuleInitialize. Any exception is written to the chart log
        /// and rethrown, so construction fails.
        /// </summary>
        public Chart()
        {
            try
            {
                // The instance count is raised in the constructor but lowered in Dispose only when
                // _cs2 was created, that is, after ModuleInitialize. When no instance is left, the
                // shared user-changed settings are cleared.
                s_instanceCount++;

                InitializeComponent();
                // The combo has to exist before ModuleInitializeState or ModuleInitialize run,
                // because both go through SelectedInstrument.
                CreateDalnezaCombobox();

                // From here on, exceptions placed in shared storage reach
                // ChartSharedStorageHandler. Dispose unsubscribes.
                SharedStorage.SubScribe(ChartSharedStorageHandler);
            }
            catch (Exception ex)
            {
                Cs2CacheWrapper.DumpToCS2Log(ex.ToString(), ex);
                throw;
            }
        }

        /// <summary>
        /// Teardown order: the combo is detached from OnInstrumentSelected and disposed first, so
        /// no late selection reaches the chart. Next the chart control's menu and toolbar are
        /// de-initialised and the custom menu disposed. Then come components, _cs2, the shared
        /// storage subscription, the shared user settings when no chart is left, and finally the
        /// alerter.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_instrumentListView != null)
                {
                    _instrumentListView.InstrumentSelected -= OnInstrumentSelected;
                    _instrumentListView.Dispose();
                    _instrumentListView = null;
                }

                if (_chartControl != null)
                {
                    // These are the counterparts of the delegates given to InitMenu and
                    // InitCustomToolbar in AddChartControl; they clear, tear down and dispose the
                    // strips.
                    ChartControlDelegates.DeInitMenuDelegate menuDelegate = DeInitializeMenu;
                    ChartControlDelegates.DeInitCustomToolbarDelegate customToolbarDelegate = DeInitializeCustomToolbar;
                    _chartControl.DeInitMenu(menuDelegate);
                    _chartControl.DeInitCustomToolbar(customToolbarDelegate);

                    // CleanupChartMenu dereferences _chartControl, so it runs only inside this
                    // check.
                    CleanupChartMenu();
                }
                if (components != null)
                {
                    components.Dispose();
                }
                if (_cs2 != null)
                {
                    _cs2.Dispose();
                    // The decrement is tied to _cs2 so that modules which never initialised still
                    // balance the count in the constructor and Dispose paths.
                    s_instanceCount--;
                }
                SharedStorage.UnSubScribe(ChartSharedStorageHandler);

                if (s_instanceCount <= 0)
                {
                    ChartModuleSettings.UserChangedSettings = null;
                }

                if (_tradeMakerAlerter != null)
                {
                    // The handler is removed before disposal, so a late change cannot call
                    // RebuildMenu during teardown.
                    _tradeMakerAlerter.SomethingChanged -= TradeMakerAlerter_SomethingChanged;
                    _tradeMakerAlerter.Dispose();
                    _tradeMakerAlerter = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the live chart once the settings exist: cache wrapper and alerter, combo setup,
        /// choice of primary, comparatives from the launch parameters, chart control, menu and
        /// initial point count. InitializationMode is set to false only after all of this succeeds.
        /// The primary is chosen in this order: the combo's existing instrument, the first
        /// parameter instrument, the settings primary, and last one created from the first pane.
        /// </summary>
        protected override void ModuleInitialize()
        {
            try
            {
                // The settings must already exist from ModuleDefaultDataReady or
                // ModuleInitializeState. Without them, initialisation fails and the module is
                // closed by the catch below.
                if (_cs2ChartSettings == null)
                {
                    ArgumentNullException argumentNullException = new ArgumentNullException("Module initialize can't work if cs2 setting is not initialized");
                    Cs2CacheWrapper.DumpToCS2Log("Module initialize can't work if cs2 setting is not initialized", argumentNullException);
                    throw argumentNullException;
                }

				_cs2 = new Cs2CacheWrapper(ServiceProvider);

				// Does nothing if ModuleInitializeState already created the alerter.
				CreateTradeMakerAlerter();

                // WebStation requirement: 
                // We need this so that it will not show the default instrument, and then
                // load the item in the work space.  Sometimes that causes two comparatives
                // to display parse error (testing a comparitive would display twice)
                SuspendLayout();

                // The combo receives its display mode, state provider and supported types before
                // any instrument is chosen below.
                InstrumentDisplayMode displayMode = Shell.InstrumentDisplayMode;
                _instrumentListView.DisplayMode = displayMode;
                _instrumentListView.InstrumentStateProvider = _tradeMakerAlerter;
                _instrumentListView.InstrumentTypes = UIHelper.CS2ChartSupportedTypes;

                InstrumentDataList resultingInstruments = null;

                if (Parameters != null)
                {
                    // Without parameters resultingInstruments stays null, and the checks below
                    // treat null like an empty list.
                    UIHelper.GetInstrumentsFromModuleParameters(Parameters, UIHelper.CS2ChartSupportedTypes, InstrumentOptions.AcceptFuturesOrderBooksOnly, -1, out resultingInstruments);
                }

                // --- Instrument selection ---
                InstrumentData instrument;
                // If the combo already holds an instrument, restored from the workspace, it wins
                // over the parameters and the saved settings.
                if (SelectedInstrument == null)
                {
                    // Instrument list from parameters is never 0, we created it specially
                    // for empty values, so when count is 0 it means chart was called not
                    // from context, but from menu. Chart uses instrument from CS2ChartSettings.
                    if (resultingInstruments != null && resultingInstruments.Count > 0)
                    {
                        // We have instruments from shortcut or popup menu. We should use them before
                        // instruments from setting cache.
                        _fromWorkSpace = false;

                        // Update chart settings
                        _cs2ChartSettings.ChangeInstrument(resultingInstruments, 0);

                        // The first parameter instrument becomes primary, matching the index 0
                        // given to ChangeInstrument.
                        instrument = resultingInstruments[0];
                    }
                    else
                    {
                        instrument = _cs2ChartSettings.PrimaryInstrument;
                        if (instrument == null)
                        {
                            // Previous user didn't load any instrument data.
                            // Create one from first instrument in setting
                            instrument = InstrumentsService.CreateInstrument(_cs2ChartSettings.ChartSettings.GetFirstPaneInstrument());
                            

                            // The instrument built from the first pane is passed to
                            // InstrumentsService.AdjustDefaultInstrument together with that same
                            // pane instrument.
                            instrument = AdjustDefaultInstrument(instrument);
                        }

                        if (_cs2ChartSettings.ChartSettings.options.GeneralSettings.IsDefaultInstrument && !_fromWorkSpace)
                        {
                            /* When we've created default instrument (depends on instrument type)
                            * then we should show that the combobox contains default instrument*/
                            MarkComboAsDefault(instrument);
                        }
                    }

                    // Assigning through the setter also updates the blocked flag, the settings
                    // primary, the subscription and the menu.
                    SelectedInstrument = instrument;
                }
                else
                {
                    instrument = SelectedInstrument;
                    MarkComboAsDefault(instrument);
                    // Written straight into the combo, bypassing the setter, so the settings
                    // primary and the menu are not touched in this branch.
                    _instrumentListView.SelectedInstrument = instrument;
                }
                // Runs for both branches, so the subscription follows the final primary even when
                // the setter was bypassed.
                _tradeMakerAlerter.SetSingleSubscription(instrument);


                InstrumentInfo currentPrimaryInstrument = _instrumentListView.SelectedInstrumentInfo;

                // The options are refreshed for the chosen primary before the chart control is
                // built from these settings below.
                _cs2ChartSettings.ChartSettings.RefreshOptions(currentPrimaryInstrument, true);

                // Always false here, so AddChartControl receives false for keepCurrentView.
                bool isComparativeView = false;

                ResumeLayout();

                // Publishes the data folder paths to shared storage; ModuleDefaultDataReady does
                // the same on its path.
                PublicatePathFromShell();

                if (resultingInstruments != null && resultingInstruments.Count > 0)
                {
                    // Builds InstrumentInfo for the whole parameter list with index 0 as primary,
                    // so the chart settings receive the primary together with its comparatives.
                    InstrumentInfo[] instruments = GetComparativeInstruments(0, resultingInstruments);
                    // The comparison point is the current UTC time shifted by the offset of the
                    // chart's configured time zone. With an offset of +2h, 10:00 UTC becomes
                    // 12:00.
                    DateTime dtNow = ((DateTime.Now.ToUniversalTime() + _cs2ChartSettings.ChartSettings.options.TimeZone.TimeZoneOffset));
                    DateTime comparativePointTime = dtNow;
                    _cs2ChartSettings.ChartSettings.AddInstruments(instruments, comparativePointTime);
                    // Instruments is refilled from Parameters.Instruments without index 0. If that
                    // yields nothing, the parsed list from index 1 on is used, skipping
                    // duplicates. Parameters A, B and C give Instruments B and C either way.
                    Instruments = GetComparativeInstrumentsData(0);
                    if (Instruments.Count == 0)
                    {
                        for (int i = 1; i < resultingInstruments.Count; i++)
                            if (!Instruments.Contains(resultingInstruments[i]))
                                Instruments.Add(resultingInstruments[i]);
                    }
                }

                // Until this call _chartControl is null, so the BuildContextMenu calls made by the
                // SelectedInstrument setter above returned without building a menu.
                AddChartControl(_instrumentListView, isComparativeView, _cs2ChartSettings.ChartSettings);

                _chartControl.RebuildMenu();

                // Reads the panel mode and the saved period from the settings, and needs the
                // control created above.
                SetInitialPointsNumber();

                _cs2ChartSettings.InitializationMode = false;
            }
            catch (Exception ex)
            {
                Cs2CacheWrapper.DumpToCS2Log(ex.ToString(), ex);
                // Any failure during initialisation closes the module instead of leaving a chart
                // that was only partly built.
                ShellKillMe();
            }
        }


        /// <summary>
        /// Delegates to InstrumentsService, with the first pane instrument of the current settings
        /// as the reference.
        /// </summary>
        private InstrumentData AdjustDefaultInstrument(InstrumentData instrument)
        {
            return InstrumentsService.AdjustDefaultInstrument(instrument, _cs2ChartSettings.ChartSettings.GetFirstPaneInstrument());
        }


        /// <summary>
        /// Rebuilds the chart menu when the alerter reports a change for an instrument. Events
        /// without an instrument, or events that arrive before the chart control exists, are
        /// ignored.
        /// </summary>
        private void TradeMakerAlerter_SomethingChanged(object sender, InstrumentAlerterEventArgs<TradeMakerInfo, Dalneza.Mits2.Communication.Clients.InstrumentData> e)
        {
            if (_chartControl != null && e.Instrument != null)
            {
                _chartControl.RebuildMenu();
            }
        }

        /// <summary>
        /// Restores a saved workspace before ModuleInitialize runs: the primary from
        /// InstrumentPersistID_0, the comparatives into Instruments, then the chart settings and
        /// _fromWorkSpace. Failures are reported through ChartEventHandler rather than thrown, so
        /// ModuleInitialize still runs and closes the module if the settings were never created.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Created before the try because the SelectedInstrument setter below uses the alerter.
            CreateTradeMakerAlerter();
            try
            {
                // InstrumentPersistID_0 is the primary. Ids 1 to InstrumentCount-1 are the
                // comparatives, matching what ModulePersistState writes.
                int nInstrumentCount = data.GetValue("InstrumentCount", 0);
                // An empty primary entry leaves the combo as it is, and ModuleInitialize then
                // chooses the primary from the parameters or the settings.
                InstrumentPersistData persistedData = data.GetValue("InstrumentPersistID_0", InstrumentPersistData.Empty);
                if (!persistedData.IsEmpty)
                {
                    InstrumentData instrumentData = Shell.Instruments.GetInstrument(persistedData);
                    // Invalid persisted instruments are replaced by the default from settings, and
                    // finally by EURUSD Forex.
                    if (!instrumentData.IsValid)
                    {
                        instrumentData = GetDefaultInstrument();
                    }
                    SelectedInstrument = instrumentData;
                }

                // Cleared first, so a repeated restore replaces the list instead of appending to
                // it.
                Instruments.Clear();
                // With an InstrumentCount of 3 this reads ids 1 and 2. An empty entry is skipped,
                // so the list can come out shorter than InstrumentCount minus one.
                for (int i = 1; i < nInstrumentCount; i++)
                {
                    InstrumentPersistData persistDataArray = data.GetValue("InstrumentPersistID_" + i, InstrumentPersistData.Empty);
                    if (!persistDataArray.IsEmpty)
                    {
                        InstrumentData instrumentDataArray = Shell.Instruments.GetInstrument(persistDataArray);
                        if (!instrumentDataArray.IsValid)
                        {
                            instrumentDataArray = GetDefaultInstrument();
                        }
                        Instruments.Add(instrumentDataArray);
                    }
                }

                // Settings are restored here unless _doNotLoadSettings is set, and the settings
                // object is created if LoadChartSettings has not made one.
                if (!_doNotLoadSettings)
                {
                    if (_cs2ChartSettings == null)
                    {
                        _cs2ChartSettings = new CS2ChartSettings(this);
                    }

                    SettingsService.RestoreChartSetting(data,_cs2ChartSettings );    

                    // Restoring may leave a ChartException in shared storage. It is shown as a
                    // warning and cleared, while other exception types are left in place.
                    Exception exception = (Exception)SharedStorage.GetData(SharedStorage.SharedStorageKey.InternalException);                    
                    ChartException chartException = exception as ChartException;                    
                    if (chartException != null)
                    {
                        ChartEventHandler (this, new ChartModuleEventArgs(exception.Message, MessageIcon.Warning));
                        SharedStorage.ClearData(SharedStorage.SharedStorageKey.InternalException);
                    }                  

                    // This reads true whenever data is non-null, so HasValues is never consulted.
                    // If data is null, HasValues is called on null and throws, and the catch below
                    // reports it.
                    _fromWorkSpace = (data != null) || (data.HasValues());
                }                
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Fallback for persisted instruments that are no longer valid. It looks up the instrument
        /// named in the chart options, under the type that matches their market type. An unknown
        /// market type, an invalid result or missing settings all give the hard-coded Forex
        /// instrument.
        /// </summary>
        private InstrumentData GetDefaultInstrument()
        {
            InstrumentData instrument;
            if (_cs2ChartSettings != null)
            {
                string instrumentName = _cs2ChartSettings.ChartSettings.options.Instrument;
                InstrumentMarketType instrumentMarketType = _cs2ChartSettings.ChartSettings.options.InstrumentMarketType;
                if (instrumentMarketType == InstrumentMarketType.Spot)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.Spot);
                }
                else if (instrumentMarketType == InstrumentMarketType.CFD)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.CFD);
                }
                else if (instrumentMarketType == InstrumentMarketType.Fund)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.Fund);
                }
                else if (instrumentMarketType == InstrumentMarketType.CdsSingleName)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.CdsSingleName);
                }
                else if (instrumentMarketType == InstrumentMarketType.CdsIndex)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.CdsIndex);
                }
                else if (instrumentMarketType == InstrumentMarketType.Futures)
                {
                    instrument = Shell.Instruments.GetInstrument(instrumentName, InstrumentTypes.Futures);
                }
                else
                {
                    instrument = Shell.Instruments.GetInstrument("EURUSD", InstrumentTypes.Forex);
                }

                if (!instrument.IsValid)
                {
                    instrument = Shell.Instruments.GetInstrument("EURUSD", InstrumentTypes.Forex);
                }
            }
            else
            {
                instrument = Shell.Instruments.GetInstrument("EURUSD", InstrumentTypes.Forex);
            }
            return instrument;
        }

        /// <summary>
        /// Counterpart of ModuleInitializeState. The chart control first copies its state into the
        /// settings, which are then persisted and marked unchanged. The primary and the
        /// comparatives are written as numbered persist ids. Any exception is reported rather than
        /// thrown, and the keys after the failing step are not written.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            try
            {
                //Version of chart settings (default is zero)
                _cs2ChartSettings.ChartSettings.FormatVersion = 1;

                _chartControl.SaveChartSettings(_cs2ChartSettings.ChartSettings);
                SettingsService.PersistChartSetting(data, _cs2ChartSettings);     
                // Cleared only after a successful persist; a throw above leaves HasChanged as it
                // was.
                _cs2ChartSettings.HasChanged = false;
                data.SetValue("InstrumentPersistID_0", SelectedInstrument.GetPersistData());

                // The count includes the primary. One primary with two comparatives writes ids 0
                // to 2 and an InstrumentCount of 3.
                int nInstrumentCount = 1;
                foreach (InstrumentData id in Instruments)
                {
                    data.SetValue("InstrumentPersistID_" + nInstrumentCount, id.GetPersistData());
                    nInstrumentCount++;
                }
                data.SetValue("InstrumentCount", nInstrumentCount);
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Makes sure the settings object exists. Only when the persisted data has values does it
        /// restore the settings and push the annotation line colour and weight to
        /// ChartItemSettingsFactory. The shared InternalException is cleared before the restore, so
        /// only an exception raised by the restore is reported as a warning.
        /// </summary>
        private void LoadChartSettings(IPersistedDataGetter data)
        {
            if (_cs2ChartSettings == null)
            {
                _cs2ChartSettings = new CS2ChartSettings(this);
            }

            if (data != null && data.HasValues())
            {
                SharedStorage.ClearData(SharedStorage.SharedStorageKey.InternalException);

                SettingsService.RestoreChartSetting(data, _cs2ChartSettings);

                ChartItemSettingsFactory.OnAnnotationColorUpade(_cs2ChartSettings.ChartSettings.options.GeneralSettings.ChartLineColor);
                ChartItemSettingsFactory.OnAnnotationWeightUpade(_cs2ChartSettings.ChartSettings.options.GeneralSettings.Weight);

                Exception exception = (Exception)SharedStorage.GetData(SharedStorage.SharedStorageKey.InternalException);
                ChartException chartException = exception as ChartException;
            
                if (chartException != null)
                {
                    ChartEventHandler (this, new ChartModuleEventArgs(exception.Message, MessageIcon.Warning));
                    SharedStorage.ClearData(SharedStorage.SharedStorageKey.InternalException);
                }               
            }
        }

        /// <summary>
        /// Path for a module opened without a workspace: publish the data paths, load settings from
        /// ChartModuleSettings.PersistedData, then store connection and proxy info. This leaves
        /// _cs2ChartSettings ready for ModuleInitialize even when the persisted data is empty.
        /// </summary>
        public override void ModuleDefaultDataReady()
        {
            try
            {
                PublicatePathFromShell();

                LoadChartSettings(ChartModuleSettings.PersistedData);

                InitChartConnect(Shell, ServerConnection);
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Printing is requested as a PrintNow event, so it runs through ChartEventHandler on the
        /// UI thread, where the print caption is built.
        /// </summary>
        public override void ModulePrint()
        {
            try
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ChartModuleEventType.PrintNow));
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        public override void ModulePrintPreview()
        {
            try
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ChartModuleEventType.PrintPreview));
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        private void ShellKillMe()
        {
            base.ShellKillMe();
        }

        private void Disconnect()
        {
            _chartControl.Disconnect();
        }

        private void Reconnect()
        {
            _chartControl.Reconnect();
        }

        /// <summary>
        /// Suspend and resume both skip the work while the chart control does not exist.
        /// </summary>
        protected override void ModuleSuspend()
        {
            try
            {
                if (_chartControl != null)
                {
                    _chartControl.Suspend();
                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// _cs2 is resumed only together with the chart control.
        /// </summary>
        protected override void ModuleResume()
        {
            try
            {
                if (_chartControl != null)
                {
                    _chartControl.Resume();
                    _cs2.Resume();
                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Opens the price alert details module for the primary instrument only, not for the
        /// comparatives.
        /// </summary>
        private void ShowPriceAlerterDetails()
        {
            ModuleParameters parameters = new ModuleParameters();
            parameters.Instruments.Add(SelectedInstrument);
            Shell.LaunchModule("Alert.Price.Details", parameters);
        }

        /// <summary>
        /// Handles shell notifications: data connection loss and return, a display mode change, a
        /// user settings change, and group broadcasts from other charts. Every exception is
        /// reported through ChartEventHandler instead of reaching the shell.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            try
            {
                switch (e.EventType)
                {
                    case ClientStationEvent.DataDisconnect:
                        OnDisconnect();
                        break;
                    case ClientStationEvent.DataReconnected:
                        // A reconnect is handled only after this module saw a disconnect. A
                        // settings change reconnects only while the module is connected.
                        if (!_isConnected)
                        {
                            OnReconnect();
                        }
                        break;
                    case ClientStationEvent.InstrumentDisplayModeChanged:
                        if (_instrumentListView != null)
                        {
                            InstrumentDisplayMode displayMode = Shell.InstrumentDisplayMode;
                            // Only the combo is updated; the chart control is not told about the
                            // new display mode.
                            _instrumentListView.DisplayMode = displayMode;
                        }
                        break;
                    case ClientStationEvent.UserChangedModuleSettings:
                        if (_isConnected)
                        {
                            OnReconnect();
                        }
                        if (_chartControl != null)
                        {
                            // After a settings change the chart control is told to act on it,
                            // whether or not a reconnect happened.
                            _chartControl.OnChartModuleAction();
                        }
                        break;
                    case ClientStationEvent.NotifyModuleAll:
                        // Only charts in the same view as the sender, and only those that are
                        // grouped, apply NotifyModuleAll broadcasts.
                        if (Shell.IsSameView(sender as ModulePlugIn, this) && _isgrouped)
                        {
                            // The cast expects NotifyModuleAll data to be a ChartModuleEventArgs,
                            // which is what ChartEventHandler sends. Any other payload throws into
                            // the catch below.
                            ChartModuleEventArgs chartModuleEvent = (ChartModuleEventArgs)e.Data;
                            switch (chartModuleEvent.ChartModuleEventType)
                            {
                                case ChartModuleEventType.ReplaceAll:
                                    // While a group broadcast is being applied, _notifygroup is
                                    // false. The ReplaceAll and TimeScaleChange events that this
                                    // chart raises along the way are then not sent back to the
                                    // group, so grouped charts do not keep notifying each other.
                                    // Each case sets the flag back to true afterwards.
                                    _notifygroup = false;
                                    ChartModuleParameters parameters = chartModuleEvent.Parameters;
                                    InstrumentDataList resultingInstruments = new InstrumentDataList();
                                    int i = 0;
                                    int currentInstrumentIndex = 0;
                                    foreach (InstrumentInfo instrumentinfo in parameters.InstrumentInfoCollection)
                                    {
                                        InstrumentData instrument = InstrumentsService.CreateInstrument(instrumentinfo);
                                        // The primary index is the position in
                                        // InstrumentInfoCollection of the instrument the sender
                                        // sent as primary. If no ID matches, the primary defaults
                                        // to 0.
                                        if (chartModuleEvent.InstrumentInfo.ID == instrumentinfo.ID)
                                        {

                                            currentInstrumentIndex = i;

                                        }
                                        resultingInstruments.Add(instrument);
                                        i++;
                                    }
                                    // A sender showing A, B and C with B as primary gives
                                    // currentInstrumentIndex 1, so B becomes primary here and A
                                    // and C become comparatives.
                                    ReplaceAllInstruments(resultingInstruments, currentInstrumentIndex, parameters.ComparativePointTime);
                                    _notifygroup = true;
                                    break;
                                case ChartModuleEventType.TimeScaleChange:
                                    {
                                        _notifygroup = false;
                                        // TimeScale arrives as the name of an enum member.
                                        // Enum.Parse throws on a name it does not know, and the
                                        // outer catch reports it.
                                        TimeScales timeScale = (TimeScales)(Enum.Parse(typeof(TimeScales),
                                            chartModuleEvent.TimeScale));
                                        int new_time_scale_id;
                                        if (timeScale == TimeScales.Custom)
                                        {
                                            new_time_scale_id = chartModuleEvent.CustomTimeScale;
                                        }
                                        else
                                        {
                                            new_time_scale_id = (int)timeScale;
                                        }
                                        // Custom time scales go through the menu manager's group
                                        // setter with the id taken from CustomTimeScale. Standard
                                        // scales use the enum value as the id and are applied both
                                        // to the chart and to its time scale menu.
                                        if (timeScale == TimeScales.Custom)
                                        {
                                            _chartControl.ChartShell.MenuManager.SetCustomTimescaleGroup(new_time_scale_id, -1, -1);
                                        }
                                        else
                                        {
                                            _chartControl.SetTimeScale(new_time_scale_id);
                                            _chartControl.ChartTimeScaleMenu.TimeScale = new_time_scale_id;
                                            _chartControl.ChartTimeScaleMenu.PerformClick(new_time_scale_id);
                                        }
                                        _notifygroup = true;
                                        break;
                                    }
                                case ChartModuleEventType.AddInstrumentAll:
                                    _notifygroup = false;
                                    // Instruments that another grouped chart added are added here
                                    // too, through the chart control and with the same infos.
                                    _chartControl.OnChartModuleAction(ChartModuleParameters.OnAdd(chartModuleEvent.InstrumentInfos));
                                    _notifygroup = true;
                                    break;
                                case ChartModuleEventType.ChangeChartTypeAll:
                                    _notifygroup = false;
                                    // Chart type changes from the group are applied directly to
                                    // the chart control.
                                    _chartControl.ChangeChartType(chartModuleEvent.ChartType);
                                    _notifygroup = true;
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// _isConnected is cleared before the chart disconnects, so drops are refused from this
        /// point on.
        /// </summary>
        private void OnDisconnect()
        {
            _isConnected = false;   
            Disconnect();
        }

        /// <summary>
        /// _isConnected is set only after Reconnect returns, so an exception in Reconnect leaves
        /// the module marked as disconnected.
        /// </summary>
        private void OnReconnect()
        {
            Reconnect();
            _isConnected = true;
        }

        /// <summary>
        /// Lets the shell reuse this open chart for new launch parameters. One supported instrument
        /// replaces the primary and keeps the view, while several open the comparative dialog.
        /// Returns true whenever instruments were found, otherwise the base result.
        /// </summary>
        protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
        {
            bool initializeForReuse = base.DoModuleInitializeForReuse(parameters);
            InstrumentDataList resultingInstruments = null;

            if (parameters != null)
            {
                UIHelper.GetInstrumentsFromModuleParameters(parameters, UIHelper.CS2ChartSupportedTypes, InstrumentOptions.AcceptFuturesOrderBooksOnly, -1, out resultingInstruments);
            }

            if (resultingInstruments != null && resultingInstruments.Count > 0)
            {
                // The comparison point is the current time as the chart control converts it.
                DateTime comparativePointTime = _chartControl.ConvertNowTime();

                if (resultingInstruments.Count == 1)
                {
                    _chartControl.KeepViewState = true;
                    ChangePrimaryInstrument(resultingInstruments[0]);
                    initializeForReuse = true;
                }
                else if (resultingInstruments.Count > 1)
                {
                    ShowComparativeDialog(resultingInstruments, comparativePointTime);
                    initializeForReuse = true;
                }
            }
            return initializeForReuse;
        }

        /// <summary>
        /// Logs whatever the shared InternalException slot holds: an exception, a StringBuilder
        /// trace or a plain string. Other types are ignored, and the slot is left as it is.
        /// </summary>
        private void ChartSharedStorageHandler(DALNEZAEventArgs args)
        {
            if (args.Type == SharedStorage.AvailableTypes.InternalException)
            {
                object certain = SharedStorage.GetData(SharedStorage.SharedStorageKey.InternalException);

                Exception exception = certain as Exception;
                StringBuilder failedRequestTrace = certain as StringBuilder;
                string message = certain as string;

                if (exception != null)
                {
                    Cs2CacheWrapper.DumpToCS2Log("Internal exception has occured", exception);
                }
                else if (failedRequestTrace != null)
                {
                    Cs2CacheWrapper.DumpToCS2Log("Log information about failed request\n", failedRequestTrace);
                }
                else if (message != null)
                {
                    Cs2CacheWrapper.DumpToCS2Log("Log information about failed request\n", new StringBuilder(message));
                }
            }
        }

        /// <summary>
        /// Central dispatcher for events from the chart control and from this module itself. It
        /// runs on the UI thread, handles each event type in one switch case, and reports its own
        /// failures back as error events. Event types without a case are ignored.
        /// </summary>
        private void ChartEventHandler(object sender, ChartModuleEventArgs ea)
        {
			try
			{
				// Chart events may arrive on worker threads. They are marshalled to the UI thread
				// before any control is touched.
				if (InvokeRequired)
				{
					// BeginInvoke queues the call and returns at once, so a caller on a worker
					// thread never waits for the UI.
					BeginInvoke(new NETChart.ChartInterfaces.IChartManager.ChartModuleEventHandler(ChartEventHandler), new object[] { sender, ea });
					return;
				}
				switch (ea.ChartModuleEventType)
				{
					case ChartModuleEventType.ShowPriceAlerterDetails:
					{
						ShowPriceAlerterDetails();
						break;
					}
					case ChartModuleEventType.Setting:
						// The settings page is looked up by the full type name of
						// ChartModuleSettings.
						Shell.LaunchModuleDefaultSettings(ShellGetDefaultSettingsPageId(Type.GetType("Dalneza.FrontEnd.ClientStation.Modules.ChartModuleSettings"), false));
						break;
					case ChartModuleEventType.SetCaption:
                        // ShellSetCaption builds a comma-separated caption, which PrintNow and
                        // PrintPreview split again.
                        ShellSetCaption(ea.InstrumentInfo.Name, ea.InstrumentInfo.instrumentMarketType, ea.TimeScale);
						break;
					case ChartModuleEventType.TreePopupAdd:
						OnInstrumentTreePopup(false);
						break;
					case ChartModuleEventType.TreePopup:
						OnInstrumentTreePopup(true);
						break;
					case ChartModuleEventType.InfoBar:
					{
						string message = ea.Message;
						// GetMessageId gives -1 for icons it does not know. On the info bar that
						// removes the current message instead of showing a new one.
						int messageIcon = GetMessageId(ea.MessageIcon);
						if (messageIcon < 0)
						{
							ShellRemoveMessage();
						}
						else
						{
							ShellShowMessage(message, messageIcon);
						}
						break;
					}
					case ChartModuleEventType.UserMessage:
					{
						int messageIconId = GetMessageId(ea.MessageIcon);
						// User messages without a known icon are shown as errors.
						if (messageIconId < 0)
						{
							messageIconId = ClientStation.Resources.IconError;
						}
						ShowUserMessage(ea.Message, messageIconId, ea.IsInfoBar);
						break;
					}
					case ChartModuleEventType.QuickSelectionApply:
						// The key and modifiers come from the chart control, and
						// QuickSelectionApply decides whether they start a selection.
						QuickSelectionApply(ea.Key, ea.Modifiers);
						break;
					case ChartModuleEventType.QuickSelectionSetEnabled:
						QuickSelectionEnabled = ea.EnablingQuickSelection;
						break;
					case ChartModuleEventType.SetMinimumSize:
						MinimumSize = ea.MinimumSize;
						break;
					// Only marks the settings as changed; ModulePersistState saves them later.
					case ChartModuleEventType.DataChanged:					
						if (_cs2ChartSettings != null)
						{
							_cs2ChartSettings.HasChanged = true;
						}					
						break;
					case ChartModuleEventType.ShowComparativeDialog:
					{
						// The dialog opens with the primary as the only instrument and the current
						// chart time as the comparison point.
						InstrumentData primaryInstrument = SelectedInstrument;
						InstrumentDataList instruments = new InstrumentDataList();
						instruments.Add(primaryInstrument);
						ShowComparativeDialog(instruments, _chartControl.ConvertNowTime());
						break;
					}
					case ChartModuleEventType.PrintNow:
						if (_chartControl != null)
						{
							string caption = ShellGetCaption();
							// The caption is built as "name, type, timescale". Printing uses the
							// second and third segments, for example "Spot, 1 Hour". It needs at
							// least three comma-separated segments, or the indexing throws.
							string[] caption_segments = caption.Split(',');
							caption = caption_segments[1] + "," + caption_segments[2];
							_chartControl.Print(caption);

						}
						break;
					case ChartModuleEventType.PrintPreview:
						if (_chartControl != null)
						{
							string caption = ShellGetCaption();
							string[] caption_segments = caption.Split(',');
							caption = caption_segments[1] + "," + caption_segments[2];
							_chartControl.PrintPreview(caption);
						}
						break;
					case ChartModuleEventType.CloneMe:
						{
							// The settings are saved first so the clone gets a unique persistent
							// id.
							_chartControl.SaveChartSettings(_cs2ChartSettings.ChartSettings); // added to give the clone a unique persistent id
							Shell.CloneModule(this);
                            _chartControl.ChartManager.DrawingFacade.OnCloned();                            
							break;
						}						
					// Outgoing broadcast. The current primary is attached as InstrumentInfo, so
					// receivers can find its index in the list, as ModuleOnNotify does. Nothing is
					// sent while this chart is applying a broadcast itself.
					case ChartModuleEventType.ReplaceAll:
						if (_isgrouped && _notifygroup)
						{
							InstrumentInfo instrumentInfo = InstrumentsService.CreateInstrumentInfo(SelectedInstrument);
							ea.InstrumentInfo = instrumentInfo;
							Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
						}
						break;
					case ChartModuleEventType.TimeScaleChange:
						if (_isgrouped && _notifygroup)
						{
							Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
						}

						break;
					case ChartModuleEventType.ShowHistory:
						break;
					case ChartModuleEventType.DisplayMessage:
					{
						// DisplayMessage events only go to the chart log and are never shown to
						// the user.
						Cs2CacheWrapper.DumpToCS2Log(ea.Message);
						break;
					}
					case ChartModuleEventType.CreateContextMenu:
					{
						// With an InstrumentInfo, the menu is built for the primary alone.
						// Otherwise the primary plus the received infos from index 1 on become
						// both the settings instrument list and the source of the menu. A null or
						// empty InstrumentInfos leaves both unchanged.
						if (ea.InstrumentInfo != null)
						{
							BuildContextMenu(_cs2ChartSettings.PrimaryInstrument);
						}
						else
						{
							InstrumentDataList instrumentData = new InstrumentDataList();
							instrumentData.Add(_cs2ChartSettings.PrimaryInstrument);
							if (ea.InstrumentInfos != null && ea.InstrumentInfos.Length > 0)
							{
								// Index 0 is the primary from the settings, so only the entries
								// from index 1 on are appended.
								for (int i = 1; i < ea.InstrumentInfos.Length; i++)
								{
									InstrumentData instrument = InstrumentsService.CreateInstrument(ea.InstrumentInfos[i]);
									instrumentData.Add(instrument);
								}
								_cs2ChartSettings.Instruments = instrumentData;
								BuildContextMenu(instrumentData);
							}
						}
						break;
					}
					case ChartModuleEventType.EnableDalnezaMenu:
					{
						InitOrdersAndTrades();
						break;
					}					
					case ChartModuleEventType.EditLimitOrderEvent:
					{
						OpenOrder openOrder	= ea.OpenOrder;                    
						// moduleType starts as AddEdit, and no branch below sets anything else.
						InstrumentsService.ModuleType moduleType = InstrumentsService.ModuleType.AddEdit;
						if (openOrder != null)
						{							
							int orderId = openOrder.OrderID;

							InstrumentInfo instrumentInfo = ea.InstrumentInfo;
							ModuleParameters moduleParameters = new ModuleParameters();
							// For a stop-loss or take-profit order, the edit opens the order it
							// belongs to, or else the position it belongs to. It falls back to its
							// own id when it has no relation.
							if (openOrder.IsLoss || openOrder.IsProfit)
							{
								// A take-profit whose RelatedOrderID is 42 opens the edit for
								// order 42 rather than for itself.
								if (openOrder.RelatedOrderID != 0)
								{
									orderId = openOrder.RelatedOrderID;
                                    moduleParameters.OrderId = orderId;
								}
								else if (openOrder.RelatedPositionID != 0)
								{
                                    moduleParameters.PositionId = openOrder.RelatedPositionID;
                                    moduleType = InstrumentsService.ModuleType.AddEdit;
								}
								else
								{
									moduleParameters.OrderId = orderId;
								}
							}
                            else
                            {
                                moduleParameters.OrderId = orderId;
                            }
                            
                            // Algorithmic orders cannot be edited, so only a message is displayed
                            if (Dalneza.Mits2.Communication.Clients.TradeHelper.IsAlgorithmicOrder((OrderType)openOrder.OrderTypeID))
                            {
                                // Shown through the base shell method, so the error prefix and
                                // logging of the private overload are skipped.
                                base.ShellShowMessage(ClientStation.Strings.ErrorCannotEditAlgorithmicOrder, ClientStation.Resources.IconError);
                            }
                            else
                            {
                                LaunchModule (instrumentInfo, moduleParameters, moduleType);
                            }

						}
						break;
					}
					case ChartModuleEventType.EditClosePositionEvent:
					{
						OpenPosition openPosition = ea.OpenPosition;
						if (openPosition != null)
						{
							// The position id is taken from the position's OrderID field.
							int accountId = openPosition.OrderID;

							InstrumentInfo instrumentInfo = ea.InstrumentInfo;
							ModuleParameters moduleParameters = new ModuleParameters();
							moduleParameters.PositionId = accountId;
							LaunchModule(instrumentInfo, moduleParameters, InstrumentsService.ModuleType.AddEdit);
						}
						break;
					}
					case ChartModuleEventType.CloseLimitOrderEvent:
					{
						OpenOrder openOrder	= ea.OpenOrder;
						if (openOrder != null)
						{
							// Close is launched for this single order id. Related orders are not
							// added here, unlike in the cancel case below.
							int orderId = openOrder.OrderID;

							InstrumentInfo instrumentInfo = ea.InstrumentInfo;
							ModuleParameters moduleParameters = new ModuleParameters();
							moduleParameters.OrderId = orderId;
							LaunchModule(instrumentInfo, moduleParameters, InstrumentsService.ModuleType.Close);
						}
						break;
					}
					case ChartModuleEventType.CancelOpenOrderAllEvent:
					{
						OpenOrder openOrder = ea.OpenOrder;
						if (openOrder != null)
						{
							// Example: an OCO order 10 with RelatedOrderID 11 and
							// SecondRelatedOrderID 12 sends the ids 10, 12 and 11. A linked order
							// whose relation is none of the listed types sends only its own id, in
							// OrderIds.
							int orderId = openOrder.OrderID;
							InstrumentInfo instrumentInfo = ea.InstrumentInfo;
							ModuleParameters moduleParameters = new ModuleParameters();
							// A standalone order is cancelled by its own id. A linked order is
							// cancelled together with its related orders, chosen by relation type:
							// OCO adds both related orders, IfDone and OnTrigger add the second
							// related order, and Peg adds the related order.
							if (openOrder.RelatedOrderID == 0)
							{
								moduleParameters.OrderId = orderId;
							}
							else
							{
							    OpenOrderRelation openOrderRelation = (OpenOrderRelation)openOrder.OpenOrderRelation;
								moduleParameters.OrderIds.Add(orderId);
								if (openOrderRelation == OpenOrderRelation.Oco)
								{
									moduleParameters.OrderIds.Add(openOrder.SecondRelatedOrderID);
									moduleParameters.OrderIds.Add(openOrder.RelatedOrderID);
								}
								else if (openOrderRelation == OpenOrderRelation.IfDone || 
									openOrderRelation == OpenOrderRelation.OnTrigger)
								{
									moduleParameters.OrderIds.Add(openOrder.SecondRelatedOrderID);
								}
							    else if (openOrderRelation == OpenOrderRelation.Peg)
                                {
                                    moduleParameters.OrderIds.Add(openOrder.RelatedOrderID);                                    
                                }
							}
							LaunchModule(instrumentInfo, moduleParameters, InstrumentsService.ModuleType.Cancel);
						}
						break;
					}
					case ChartModuleEventType.ClosePositionEvent:
					{
						OpenPosition openPosition = ea.OpenPosition;
						if (openPosition != null)
						{
							int accountId = openPosition.OrderID;

							InstrumentInfo instrumentInfo = ea.InstrumentInfo;
							ModuleParameters moduleParameters = new ModuleParameters();
							moduleParameters.PositionId = accountId;
							// Closing a position uses the same module lookup as closing an order,
							// with PositionId set instead of OrderId.
							LaunchModule(instrumentInfo, moduleParameters, InstrumentsService.ModuleType.Close);
						}
						break;
					}
					case ChartModuleEventType.AssociateOpenOrderEditIcon:
						if (ea != null)
						{
							if (ea.ToolStripMenuItem != null)
							{
								// The icon lookup is given the primary instrument.
								ResourceService.AssociateOpenOrderEditIcon(ea.ToolStripMenuItem, SelectedInstrument);
							}
						}
						break;
					case ChartModuleEventType.AssociateClosePositionIcon:
						if (ea != null)
						{
							if (ea.ToolStripMenuItem != null)
							{
								ResourceService.AssociateClosePositionIcon(ea.ToolStripMenuItem, SelectedInstrument);
							}
						}
						break;
                    case ChartModuleEventType.ShowForm:
                        if (ea != null)
                        {
                            if (ea.Form != null)
                            {
                                // Shown modally. When the shell is not a window, the cast yields
                                // null and the dialog gets no explicit owner.
                                ea.Form.ShowDialog(Shell as System.Windows.Forms.IWin32Window);
                            }
                        }
                        break;
					case ChartModuleEventType.CopyCommand:
						CopyCommand();
						break;
					case ChartModuleEventType.PasteCommand:
						PasteCommand();
						break;
                    case ChartModuleEventType.SetGroup:
                        // Each SetGroup event toggles grouping. It does not set a fixed state.
                        _isgrouped = !_isgrouped;
                        break;
                    case ChartModuleEventType.NewInstrumentBreak:
                        // Instrument breaks, chart type changes and the shortcut events below are
                        // only forwarded to grouped charts; this chart applies nothing for them
                        // here.
                        if (_isgrouped && _notifygroup)
                        {
                            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
                        }
                        break;
                     case ChartModuleEventType.RemoveInstrumentBreak:
                        if (_isgrouped && _notifygroup)
                        {
                            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
                        }
                        break;
                    case ChartModuleEventType.ChangeChartTypeBreak:
                        if (_isgrouped && _notifygroup)
                        {
                            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
                        }
                        break;
                    case ChartModuleEventType.TimeScaleShortcut:
                    case ChartModuleEventType.ChangeIntervalShortcut:
                    case ChartModuleEventType.HistoryUpShortcut:
                    case ChartModuleEventType.HistoryDownShortcut:
                    case ChartModuleEventType.DeleteAnnotationShortcut:                        
                        if (_isgrouped && _notifygroup)
                        {
                            Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NotifyModuleAll, ea));
                        }
                        break;
				}
            }
            catch (Exception ex)
            {
                // Errors are reported back through this same handler. If that report also throws,
                // the calls recurse.
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Maps the chart's icon enum to shell icon ids. Any other value gives -1, which the info
        /// bar case reads as remove and the user message case turns into the error icon.
        /// </summary>
        private int GetMessageId(MessageIcon messageIcon)
        {
            int result = -1;
            if (messageIcon == MessageIcon.Information)
            {
                result = ClientStation.Resources.IconInformation;
            }
            else if (messageIcon == MessageIcon.Error)
            {
                result = ClientStation.Resources.IconError;
            }
            else if (messageIcon == MessageIcon.Warning)
            {
                result = ClientStation.Resources.IconWarning;
            }
            return result;
        }

        #endregion Overridable methods

        #region Interface ChartInterfaces.IShow Members

        public IChartControl ChartControl
        {
            get { return _chartControl; }
        }

        /// <summary>
        /// From here on, the IShow members forward to CCB unchanged, so their threading and results
        /// are those of the chart control's batch object.
        /// </summary>
        public void ShowImages(Dalneza.FrontEnd.NETChart.ChartControl.Pictures.Mark[] markCollection)
        {
            CCB.ShowImages(markCollection);
        }

        public void ShowLiveData(InstrumentInfo instrument, int timeScale,
            OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
        {
			CCB.ShowLiveData(instrument, timeScale,openOrdersTable,openPositionTable, markCollection);
        }

        /// <summary>
        /// Not supported by this module; callers get NotSupportedException.
        /// </summary>
        public void ActivateHistoricalData(IInstrumentData instrumentData)
        {
            throw new NotSupportedException();
        }

        public void ShowTrades(OpenPositionTable openPositionTable)
        {
			CCB.ShowTrades(openPositionTable);
        }

        public void ShowOpenOrders(OpenOrdersTable openOrdersTable)
        {
			CCB.ShowOpenOrders(openOrdersTable);
        }

        public void ShowOpenOrders(DataTable openOrdersTable)
        {
			CCB.ShowOpenOrders (openOrdersTable); 
        }

		public System.Threading.Thread SetLeftEdge(DateTime dateTime, bool useNewThread, bool wait)
		{
			return CCB.SetLeftEdge (dateTime,useNewThread,wait);
		}	

		public void ReplaceInstrument(InstrumentInfo instrument, int timeScale, bool waitResult, bool insistOnReplace)
		{
			// insistOnReplace is not passed on, so this behaves the same as the three-argument
			// overload.
			CCB.ReplaceInstrument (instrument,timeScale,waitResult);
		}

		public void ReplaceInstrument(InstrumentInfo instrument, int timeScale, bool waitResult)
		{
			CCB.ReplaceInstrument (instrument,timeScale,waitResult);
		}

		public void ExecuteBatch (InstrumentInfo instrument, int timeScale, DateTime dateTime , OpenOrdersTable openOrdersTable, 
			OpenPositionTable openPositionTable , Mark[] markCollection, bool inNewThread)
		{
			CCB.ExecuteBatch (instrument, timeScale, dateTime,openOrdersTable,openPositionTable,markCollection, inNewThread);
		}

		public void BreakExecutedBatch()
		{
			CCB.BreakExecutedBatch();
		}

        /// <summary>
        /// Both accessors throw NotSupportedException.
        /// </summary>
        public bool InstrumentKeeperActive
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

		public bool BreakHistoricalDownload(bool waitResult)
		{
			return CCB.BreakHistoricalDownload(waitResult);
		}

		public void ShowHistoricalData(InstrumentInfo instrument,int timeScale, DateTime startDateTime , DateTime endDateTime, 
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			CCB.ShowHistoricalData (instrument , timeScale, startDateTime , endDateTime , openOrdersTable, openPositionTable,markCollection);
		}

		public IAsyncResult ShowHistoricalData (InstrumentInfo instrument,int timeScale, DateTime startDateTime , DateTime endDateTime, 
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection , bool inNewThtread)
		{
			return CCB.ShowHistoricalData (instrument , timeScale, startDateTime , endDateTime , openOrdersTable, openPositionTable,markCollection,inNewThtread);
		}

		public void ShowHistoricalData (InstrumentInfo instrument,int timeScale, DataRequest dataRequest, 
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection)
		{
			CCB.ShowHistoricalData (instrument,timeScale,dataRequest,openOrdersTable, openPositionTable,markCollection);
		}

		public IAsyncResult ShowHistoricalData (InstrumentInfo instrument,int timeScale, DataRequest dataRequest, 
			OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable, Mark[] markCollection, bool inNewThtread)
		{
			return CCB.ShowHistoricalData (instrument,timeScale,dataRequest,openOrdersTable, openPositionTable,markCollection,inNewThtread);
		}

		public void ShowHistoricalData( InstrumentInfo primaryInfo, int timeScale, DateTime endDate , 
			int valueCount, bool waitResult)
		{
			CCB.ShowHistoricalData (primaryInfo,timeScale,endDate,valueCount,waitResult);
		}

		#region Done
		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate , DateTime endDate , bool waitResult)
		{
			CCB.ShowHistoricalData(primaryInfo, timeScale, startDate , endDate , waitResult);
		}

		public void ShowHistoricalData(InstrumentInfo primaryInfo, int timeScale, DateTime startDate , DateTime endDate , int daysRange , bool waitResult)
		{
			CCB.ShowHistoricalData(primaryInfo, timeScale, startDate , endDate , daysRange , waitResult);
		}

		public void ShowHistoricalData( InstrumentInfo primaryInfo , int timeScale, DateTime endDate , int valueCount, int daysRange , bool waitResult)
		{
			CCB.ShowHistoricalData(primaryInfo, timeScale, endDate , valueCount , daysRange , waitResult);
		}

		public void ShowHistoricalData( InstrumentInfo primaryInfo, int timeScale, DataRequest dataRequest , bool waitResult)
		{
			CCB.ShowHistoricalData(primaryInfo, timeScale, dataRequest , waitResult);
		}

		#endregion	

		public Dalneza.FrontEnd.NETChart.ChartControl.BlackBox.ChartBatchStates CurrentBatchState
		{
			get
			{
				return CCB.CurrentBatchState;
			}
			set
			{
				CCB.CurrentBatchState = value;
			}
		}

        #endregion Interface ChartInterfaces.IShow Members

        #region Private methods

        /// <summary>
        /// Combined values are rejected as well: Keys.A | Keys.Shift has the name "A, Shift", whose
        /// length is not 1.
        /// </summary>
        private static bool IsQuickKey(Keys keys)
        {
            bool quickKey = false;
            string keyName = keys.ToString();
            // Only keys whose name is a single letter or digit start quick selection, for example
            // Keys.A whose name is "A". Digit keys are named "D1" and so on, so they are rejected
            // by the length check.
            if (keyName.Length == 1)
            {
                quickKey = Char.IsLetter(keyName[0]) || Char.IsDigit(keyName[0]);
            }
            return quickKey;
        }

        /// <summary>
        /// Info bar messages go straight to the base shell method and skip the error prefix,
        /// logging and info bar check of the private ShellShowMessage. Dialog messages are chosen
        /// by icon id, and an id that is not error, information or warning shows nothing.
        /// </summary>
        private void ShowUserMessage(string message, int iconId, bool isInfoBar)
        {
            if (isInfoBar)
            {
                base.ShellShowMessage(message, iconId);
            }
            else
            {
                switch (iconId)
                {
                    case int id when id == ClientStation.Resources.IconError:
                        UserMessage.Error(message);
                        break;
                    case int id when id == ClientStation.Resources.IconInformation:
                        UserMessage.Information(message);
                        break;
                    case int id when id == ClientStation.Resources.IconWarning:
                        UserMessage.Warning(message);
                        break;
                }
            }
        }

        /// <summary>
        /// Error messages get a localised prefix and are logged. A message is shown only when no
        /// info bar message is visible, so a message already on display is kept.
        /// </summary>
        private void ShellShowMessage(string message, int iconId)
        {
            string messageOut = message;
            if (iconId == ClientStation.Resources.IconError)
            {
                messageOut = NETChart.ChartInterfaces.Strings.GetString("ErrorMessage") + Environment.NewLine + messageOut;
                Cs2CacheWrapper.DumpToCS2Log(message, new Exception(message));
            }
            if (!IsInfoBarPresented())
            {
                base.ShellShowMessage(messageOut, iconId);
            }
        }

        /// <summary>
        /// Disposes the custom menu's items recursively, detaches the pane Opening handler and
        /// disposes _contextMenu. It reads _chartControl without a null check, so callers make sure
        /// the control exists.
        /// </summary>
        private void CleanupChartMenu()
        {
            if (_chartControl.DALNEZAMenu != null)
            {
                for (int i = 0; i < _chartControl.DALNEZAMenu.TSMI.Length; i++)
                {
                    ToolStripItem dalnezaMenuTsmi = _chartControl.DALNEZAMenu.TSMI[i];
                    if (dalnezaMenuTsmi is ToolStripDropDownItem)
                    {
                        ClearMenu((ToolStripDropDownItem)dalnezaMenuTsmi);
                    }
                    dalnezaMenuTsmi.Dispose();
                }           
            }

            _chartControl.PaneContextMenu.Opening -= PaneContextMenu_Opening;
            
            if (_contextMenu != null)
            {
                _contextMenu.Dispose();
                _contextMenu = null;
            }
        }
        
        private static void ClearMenu(ToolStripDropDownItem item)
        {
            // Items are disposed from the front until the collection is empty. This works whether
            // or not disposing an item removes it from its parent.
            while (item.DropDownItems.Count > 0)
            {
                ToolStripItem itemItem = item.DropDownItems[0];
                if (itemItem is ToolStripDropDownItem)
                {
                    ClearMenu((ToolStripDropDownItem)itemItem);
                }
                itemItem.Dispose();
            }
            // BuildContextMenu set the drop-down's ImageList to the shared Resources.Icons. It and
            // the renderer are detached before the caller disposes the item.
            item.DropDownItems.Clear();
            item.DropDown.ImageList = null;
            item.DropDown.Renderer = null;
        }

        /// <summary>
        /// Creates the alerter once, and later calls return without change. NotifyOnUpdateToo is
        /// set before the handler is attached.
        /// </summary>
        private void CreateTradeMakerAlerter()
        {
            if (_tradeMakerAlerter == null)
            {
                _tradeMakerAlerter = new TradeMakerAlerter (Shell, ServiceProvider);
                _tradeMakerAlerter.NotifyOnUpdateToo = true;
                _tradeMakerAlerter.SomethingChanged += TradeMakerAlerter_SomethingChanged;
            }
        }

        /// <summary>
        /// InstrumentsService picks the module name from the instrument and the action type, such
        /// as add or edit, close or cancel. The shell then launches that module with the ids in
        /// moduleParameters.
        /// </summary>
        private void LaunchModule(InstrumentInfo instrument
            , ModuleParameters moduleParameters, InstrumentsService.ModuleType type)
        {
			string moduleName = InstrumentsService.GetModuleName(instrument, type);
            Shell.LaunchModule(moduleName, moduleParameters);
        }

        /// <summary>
        /// Publishes the application data folder and an indicators path that ends in a separator. A
        /// folder C:\Data is stored as it is, and the indicators path becomes C:\Data\.
        /// </summary>
        private void PublicatePathFromShell()
        {
            string applicationDataFolder = Shell.Settings.GetApplicationDataFolder();

            // A bad application data folder is only logged, not rejected. A null value still fails
            // at EndsWith below.
            if (applicationDataFolder == "" || applicationDataFolder == null || applicationDataFolder == "C:" || applicationDataFolder == "C:\\")
            {
                string message = "Shell.Settings.GetApplicationDataFolder returns incorrect path: [" + ((applicationDataFolder == null) ? "NULL" : applicationDataFolder) + "]";
                ArgumentOutOfRangeException ex = new ArgumentOutOfRangeException(message);
                Cs2CacheWrapper.DumpToCS2Log(message, ex);
            }

            SharedStorage.SetData(SharedStorage.SharedStorageKey.ApplicationDataFolder, applicationDataFolder);

            // The indicators path always ends with a directory separator, while the plain folder
            // key is stored exactly as returned.
            if (!(applicationDataFolder.EndsWith(Path.DirectorySeparatorChar.ToString())))
            {
                applicationDataFolder += Path.DirectorySeparatorChar;
            }
            SharedStorage.SetData(SharedStorage.SharedStorageKey.IndicatorsPath, applicationDataFolder);
        }

        /// <summary>
        /// Opens the comparative selection dialog modally, with index 0 as the initial primary and
        /// the given comparison point. Errors are shown as a warning with only the exception
        /// message.
        /// </summary>
        private bool ShowComparativeDialog(InstrumentDataList instruments,DateTime comparativePoint)
        {
            bool result = false;
            try
            {
                int comparativeInstrumentIndex = 0;
                string dateTimeCustomFormat = Formatting.GetDateTimePickerCustomFormatWithSeconds();
                using (InstrumentSelection.InstrumentSelectionForm comparativeDlg = new InstrumentSelection.InstrumentSelectionForm(
                                   instruments,
                                  this,
                                   comparativeInstrumentIndex,
                                   dateTimeCustomFormat, comparativePoint))
                {
                    DialogResult dialogResult = comparativeDlg.ShowDialog(this);

                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.Message, MessageIcon.Warning));
            }
            return result;
        }

        /// <summary>
        /// Shared by drop and paste. An annotation is pasted and studies are added. Only otherwise,
        /// and only while connected, are instruments read from the data: none do nothing, one is
        /// handled by the key state, and several open the comparative dialog.
        /// </summary>
        private void AcceptData(IDataObject dataObject, int keyState)
        {
            try
            {
                DataFormats.Format fmt;
                // The clipboard format is named after the Annotation type.
                fmt = DataFormats.GetFormat( typeof(Annotation).Name );
                Annotation annotation = dataObject.GetData(fmt.Name)  as Annotation;
                if (annotation != null)
                {
                    _chartControl.ChartManager.DrawingFacade.PasteAnnotation(annotation);
                }
                else if (dataObject.GetData(typeof(Studies)) is Studies)
                {
                    Studies studies = (Studies)dataObject.GetData(typeof(Studies));

                    _chartControl.AddStudyToChart(studies);
                }
                else if (_isConnected)
                {
                    DateTime comparativePointTime = _chartControl.ConvertNowTime();    
                    InstrumentDataList instruments;                            
                    UIHelper.GetInstrumentsFromDataObject(dataObject, UIHelper.CS2ChartSupportedTypes, InstrumentOptions.AcceptFuturesOrderBooksOnly, -1, out instruments);
                    if (instruments.Count == 1)
                    {
                        _chartControl.KeepViewState = true;
                        // Key state 8 is the Ctrl bit and 4 is the Shift bit of the Windows drag
                        // key state. Ctrl adds the dropped instrument as a comparative, Shift
                        // opens the comparative dialog, and a plain drop replaces the primary.
                        // Paste passes 0, so a paste always replaces.
                        if ((keyState & 8) != 0)
                        {
                            // The comparative dialog is turned off while a secondary instrument is
                            // added, so the add goes through without a prompt. It is turned back
                            // on afterwards.
                            _chartControl.ShowCompDialogEnabled = false;
                            foreach (InstrumentData instrumentData in instruments)
                            {
                                // update outside storage
                                Instruments.Add(instrumentData);
                            }
                            // The dropped instruments are recorded in Instruments before the chart
                            // is told, so ModulePersistState saves them with the workspace.
                            AddSecondaryInstrument(instruments);
                            _chartControl.ShowCompDialogEnabled = true;                            
                        }
                        else if ((keyState & 4) != 0)
                        {
                            ShowComparativeDialog(instruments, comparativePointTime);
                        }
                        else
                        {
                            // KeepViewState was set above, before the key state is checked, so it
                            // is on for all three branches.
                            ChangePrimaryInstrument(instruments[0]);
                        }
                    }
                    else if (instruments.Count > 1)
                    {
						ShowComparativeDialog(instruments, comparativePointTime);
                    }

                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }
        /**
        Handles ALT quick selection, that temporarily disables quick selection.
        @param    keys  The key, that fires Quick selection. ALT key is only pressable and can
                    be used like: pressing it (without letters) twice enables\disables quick
                    selection.
        @return   True - if we are in the ALT lock state. 
        */
        private bool ALTMenu(Keys keys)
        {
            // Pressing Alt, which arrives as Keys.Menu or Keys.Alt, toggles quick selection and
            // turns off any selection in progress. The caller then stops.
            if (keys == Keys.Menu) // The ALT key is actually a menu opener
            {
                _chartControl.QuickSelection = false;
                _quickSelectionEnabled = !_quickSelectionEnabled;
                return true;
            }
            if (keys == Keys.Alt)
            {
                _chartControl.QuickSelection = false;
                _quickSelectionEnabled = !_quickSelectionEnabled;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Alt presses are handled first and end the call. After that, for example, B pressed with
        /// no modifiers while quick selection is enabled starts a quick selection with "B" in the
        /// combo, while Shift+B does nothing.
        /// </summary>
        private void QuickSelectionApply(Keys keys, Keys modifiers)
        {
            // Check for Alt, to lock the Quick Treeview.
            if (ALTMenu(keys))
                return;
            
            // Check for Letters or Alt.
            if (IsQuickKey(keys) && QuickSelectionEnabled && modifiers == Keys.None)
            {
                string keyName = keys.ToString();
                _chartControl.QuickSelection = true;
                _instrumentListView.StartQuickSelection(keyName);
            }
        }


        /// <summary>
        /// Counts every instrument on the chart, primary and comparatives.
        /// </summary>
        private bool IsTreePopupEnabled()
        {
            InstrumentInfo [] instrumentIndosArray = _chartControl.ChartManager.AllInstrumentsInfos;
            // Above 500 instruments on the chart, the tree popup is refused and a warning is shown
            // instead.
            if (instrumentIndosArray.Length > 500)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// With replace true, the choice swaps the primary and is recorded as _previousInstrument.
        /// With replace false, it is added as a comparative to Instruments and to the chart.
        /// Cancelling the dialog changes nothing.
        /// </summary>
        private void OnInstrumentTreePopup(bool replace)
        {
            if (IsTreePopupEnabled())
            {
                Cursor = Cursors.WaitCursor;
                using (FrontEnd.ClientStation.Dialogs.InstrumentSelectionForm instrumentSelectionDlg = new FrontEnd.ClientStation.Dialogs.InstrumentSelectionForm())
                {
                    instrumentSelectionDlg.InstrumentTypes = InstrumentTypes;
                    instrumentSelectionDlg.DisplayMode = Shell.InstrumentDisplayMode;
                    if (DialogResult.OK == instrumentSelectionDlg.ShowDialog(this))
                    {
                        InstrumentData chosenInstrument = instrumentSelectionDlg.SelectedInstrumentData;
                        InstrumentInfo instrumentInfo = InstrumentsService.CreateInstrumentInfo(chosenInstrument);
                        if (replace)
                        {
                            SelectedInstrument = chosenInstrument;
                            _previousInstrument = SelectedInstrument;
                            ChartModuleParameters parametersHide = ChartModuleParameters.OnHideIntegerData();
                            _chartControl.OnChartModuleAction(ChartModuleParameters.OnReplace(instrumentInfo));
                        }
                        else
                        {                            
                            ChartModuleParameters parametersShow = ChartModuleParameters.OnHideIntegerData();
                            Instruments.Add(chosenInstrument);
                            _chartControl.OnChartModuleAction(ChartModuleParameters.OnAdd(instrumentInfo));
                        }
                    }
                }
                Cursor = Cursors.Default;
            }
            else
            {
                ChartEventHandler(this, new ChartModuleEventArgs(NETChart.ChartInterfaces.Strings.GetString("Maximum_Message"), MessageIcon.Warning));
            }
        }

        /// <summary>
        /// Creates the chart control with callbacks into this module for events, price text,
        /// display text, pip size and icons, and docks it to fill the module. It then runs any
        /// deferred order initialisation and hooks up menu and toolbar set-up.
        /// </summary>
        private void AddChartControl(UserControl comboBox, bool keepCurrentView, ChartSettings chartSettings)
        {          
            ResourceService.LoadImagesToManager();

            IChartManager.ChartModuleEventHandler hand = ChartEventHandler;
            DrawingFacadeBase.GetPriceString priceStringGetter = FormatPrice;
            DrawingFacadeBase.GetInstrumentDisplayText instrumentDisplayTextGetter = GetInstrumentDisplayText;
            DrawingFacadeBase.GetInstrumentPip instrumentPipGetter = GetInstrumentPip;
            DrawingFacadeBase.GetInstrumentImage instrumentImageGetter = GetInstrumentImage;
            _chartControl = new Dalneza.FrontEnd.NETChart.ChartControl.ChartControl(chartSettings, comboBox, keepCurrentView,
                null, hand, priceStringGetter, instrumentDisplayTextGetter, instrumentPipGetter, instrumentImageGetter);
            _chartControl.IsUnderRenmebexTraider = true;
            _chartControl.Cursor = System.Windows.Forms.Cursors.Arrow;
            _chartControl.Dock = System.Windows.Forms.DockStyle.Fill;
            _chartControl.Location = new System.Drawing.Point(0, 0);
            _chartControl.Name = "chartControl";
            _chartControl.Size = new System.Drawing.Size(800, 598);
            _chartControl.TabIndex = 0;
            _chartControl.TabStop = false;

            // Copied here because the SelectedInstrument setter may have run before the control
            // existed.
            _chartControl.BlockedInstrument = _nonAllowedInstrument;

            Controls.Add(_chartControl);
			_chartControl.Focus();

            // The drawing layer asks this module whether the primary is a special future.
            _chartControl.ChartManager.DrawingFacade.IsSpecialFuturesDelegate = IsSpecialFutures;
            
            // Orders and trades requested before the chart control existed were deferred, and are
            // sent now that the control is there.
            if (_delayedInit)
            {
                InitOrdersAndTrades();
                _delayedInit = false;
            }

            ChartControlDelegates.InitializeMenuDelegate menuDelegate = InitializeMenu;
            ChartControlDelegates.InitializeCustomToolbarDelegate customToolbarDelegate = InitializeCustomToolbar;
            _chartControl.InitMenu(menuDelegate);
            _chartControl.InitCustomToolbar(customToolbarDelegate);
        }

        /// <summary>
        /// Applies the shell's styling by strip type: context menus, main menus and any other tool
        /// strip each go to a different helper. A null strip is ignored.
        /// </summary>
        private static void InitializeMenu(ToolStrip toolStrip)
        {
            if (toolStrip != null)
            {
                if (toolStrip is ContextMenuStrip)
                {
                    ContextMenuHelper.InitializeContextMenu(toolStrip as ContextMenuStrip);
                }
                else if (toolStrip is MenuStrip)
                {
                    UIHelper.InitializeMenu(toolStrip as MenuStrip);
                }
                else
                {
                    UIHelper.InitializeToolStrip(toolStrip);
                }
            }
        }

        private static void InitializeCustomToolbar(ToolStripPanel toolStripPanel)
        {
            if (toolStripPanel != null)
            {
                UIHelper.InitializeToolStripPanel(toolStripPanel);
            }
        }
        /// <summary>
        /// Items are cleared before tear-down and the strip is disposed, so it cannot be used
        /// again.
        /// </summary>
        private static void DeInitializeMenu(ToolStrip toolStrip)
        {
            if (toolStrip != null)
            {
                toolStrip.Items.Clear();
                UIHelper.TearDownToolStrip(toolStrip);
                toolStrip.Dispose();
            }
        }

        private static void DeInitializeCustomToolbar(ToolStripPanel toolStripPanel)
        {
            if (toolStripPanel != null)
            {
                UIHelper.TearDownToolStripPanel(toolStripPanel);
            }
        }

        /// <summary>
        /// Name X with type text T and time scale S gives the caption "X, T, S". The type text
        /// comes from InstrumentsService, using the market type and the primary's Type.
        /// </summary>
        private void ShellSetCaption(string instrumentName, InstrumentMarketType marketType, string timeScaleCaption)
        {
            string instrumentType = InstrumentsService.GetInstrumentType(marketType, SelectedInstrument.Type);
            string caption = String.Format("{0}, {1}, {2}", instrumentName, instrumentType, timeScaleCaption);
            ShellSetCaption(caption);
        }

        private bool IsInfoBarPresented()
        {
            return ShellIsShowingMessage();
        }

        private void ShellRemoveMessage()
        {
            if (IsInfoBarPresented())
            {
                ShellHideMessage(false);
            }
        }
        #endregion Private methods

        /// <summary>
        /// AllowDrop and the drag handlers make the whole module a drop target, and Enter passes
        /// focus on to the chart.
        /// </summary>
        private void InitializeComponent()
		{
            SuspendLayout();
            AllowDrop = true;
            Font = new System.Drawing.Font("Tahoma", 8.25F);
            MinimumSize = new System.Drawing.Size(300, 200);
            Name = "Chart";
            Size = new System.Drawing.Size(1126, 661);
            Enter += Chart_Enter;
            DragOver += Chart_DragOver;
            DragDrop += Chart_DragDrop;
            DragEnter += Chart_DragEnter;
            ResumeLayout(false);
		}

        #region Instrument lookup and selection

        /// <summary>
        /// Will return an array from the index supplied
        /// </summary>
        private InstrumentInfo[] GetComparativeInstruments(int primaryIndex, InstrumentDataList idl)
        {
            InstrumentInfo[] instruments = InstrumentsService.CreateInstrumentInfoArray(idl, primaryIndex);
            return instruments;
        }

        /// <summary>
        /// Example: primaryIndex 0 with parameter instruments A, B and C gives the data for B and
        /// C, looked up through the shell. It reads Parameters.Instruments directly and throws if
        /// Parameters is null.
        /// </summary>
        private List<InstrumentData> GetComparativeInstrumentsData(int primaryIndex)
        {
            List<InstrumentData> lstInstrumentsData = new List<InstrumentData>();
            int index = 0;
            foreach (Instrument instrument in Parameters.Instruments)
            {
                if (index != primaryIndex)
                {
                    InstrumentData instrumentData;
                    instrumentData = Shell.Instruments.GetInstrument(instrument);
                    lstInstrumentsData.Add(instrumentData);
                }
                ++index;
            }
            return lstInstrumentsData;
        }
        #endregion Instrument lookup and selection

        #region Chart control methods

        /// <summary>
        /// Either starts in full screen or hides the full-screen menu item, then sets how many
        /// points are shown.
        /// </summary>
        private void SetInitialPointsNumber()
        {
            GeneralSettings generalSettings = _cs2ChartSettings.ChartSettings.options.GeneralSettings;

            // The auto-hidden panel mode starts in full screen. In every other mode the
            // full-screen menu item is hidden.
            if ((generalSettings.PanelMode & PanelModes.AutoHidden) == PanelModes.AutoHidden)
            {
				// The full-screen command stored in the settings' command batch is executed on the
				// chart; if it is absent, nothing happens.
				ICommand dalnezaCommand = generalSettings.MenuCommandBatch.GetViewCommand(ViewMenuCommands.Fullscreen);
				if (dalnezaCommand != null)
				{
					dalnezaCommand.Execute(_chartControl);
				}
            }
            else
            {
                _chartControl.ChartViewMenu.FullScreen.Visible = false;
               
            }
            ViewCommandParameters viewCommandParameters = generalSettings.MenuCommandBatch[ViewMenuCommands.Period];

            // AutoSize, or no saved period command, lets the chart pick its own count. Otherwise
            // the saved period, for example 200, becomes the initial count.
            if ((generalSettings.AutoSize) || (viewCommandParameters == null))
            {
                _chartControl.SetInitialPointsNumber();
            }
            else
            {
                int period = viewCommandParameters.Period;
                _chartControl.SetInitialPointsNumber(period);
            }
        }
        #endregion Chart control methods

		#region Chart Connection Settings

		/// <summary>
		/// Stores connection settings for the chart's data feed in shared storage. They come from
		/// app.config when it is configured that way, otherwise from the session's chart server
		/// URL, user id and access group, plus a proxy if the shell settings produce one. With no
		/// config setting and no session, nothing is stored.
		/// </summary>
		private static void InitChartConnect(IShell shell, IConnection serverConnection)
		{
			string hardCodedConnection = ConfigurationManager.AppSettings.Get("ConnectionFromConfig");
			ISessionInfo _shellSessionInfo = shell.SessionInfo;
			// When the application config sets ConnectionFromConfig to "true", connection settings
			// come from app.config instead of from the session.
			if (hardCodedConnection != null && hardCodedConnection == "true")
			{
				SettingsFactory.CreateSettingsByAppConfig();
			}
			else if (_shellSessionInfo != null)
			{
				string userId = _shellSessionInfo.UserId.ToString();
				string site = "not found";
				int dcAccessGroupId = _shellSessionInfo.DcAccessGroupId;
				string connectionURL = _shellSessionInfo.ChartServerUrl;
				// For a URL with the query ?site=abc, site becomes abc and the stored URL keeps no
				// query at all.
				URIBuilder builder = new URIBuilder(connectionURL);
				// Any "site" query parameter is kept as the site name, and the whole query is
				// stripped from the URL before it is stored.
				if (builder.Uri.Query != String.Empty)
				{
					string parameter = builder.QueryNameValues.QueryParameter("site");
					if (parameter != "" && parameter != null)
						site = parameter;
					builder.QueryNameValues.RemoveParameters();
					connectionURL = builder.Uri.ToString();
				}

				// The check value is 101 when the connection URL contains "31" and 90 otherwise.
				// It is passed through to ConnectionInfo.
				int check = (connectionURL.IndexOf("31") == -1) ? 90 : 101;

				string whoIam = "ClientStation2 Sim";
				// The client label is the Sim one unless the server connection reports Live.
				if (serverConnection != null && serverConnection.ServerType == ServerType.Live)
				{
					whoIam = "ClientStation2 Live";
				}
				// The site name is also passed as the computer name.
				string computerName = site;
				// An empty URL stores no ConnectionInfo, so shared storage keeps any earlier
				// value.
				if (connectionURL != String.Empty)
				{
                    ConnectionInfo connectionInfo = new ConnectionInfo(connectionURL, userId, site, computerName, whoIam, check, dcAccessGroupId);
                      SharedStorage.SetData(SharedStorage.SharedStorageKey.ConnectionInfo, connectionInfo);
				}

				System.Net.IWebProxy proxy = HttpHelper.CreateProxy(shell.Settings);
				if (proxy != null)
				{
                    ProxyInfo proxyInfo = new ProxyInfo(proxy); 
					SharedStorage.SetData(SharedStorage.SharedStorageKey.ProxyInfo, proxyInfo);
				}
			}
		}
		#endregion

        #region Chart menu methods

        /// <summary>
        /// Creates the combo and wires its selection event to ReplaceInstrument.
        /// _previousInstrument starts from whatever the new combo reports.
        /// </summary>
        private void CreateDalnezaCombobox()
        {
            _instrumentListView = new InstrumentListViewComboExt();
            _instrumentListView.TabStop = false;        
            _instrumentListView.InstrumentSelected += OnInstrumentSelected;
            _instrumentListView.ToolTipProvider = ModuleToolTip;
            _previousInstrument = _instrumentListView.SelectedInstrument;
        }

        /// <summary>
        /// Loads orders and trades into the chart through _cs2. Returns false when the work is
        /// deferred, when a prerequisite is missing, or when _cs2.Init fails.
        /// </summary>
        private bool InitOrdersAndTrades()
        {
            bool result = false;
            try
            {
                // Requests are deferred until the chart control exists, or their results would
                // have no control to go to.
                if (_chartControl == null)
                {
                    // As we now delay the addition of the ChartControl - we must also delay doing requests to update the orders and trades
                    // otherwise they won't be handled by a ChartControl.
                    _delayedInit = true;
                    return result;
                }

                // _cs2 exists only after ModuleInitialize, and IsDisposed covers a module that was
                // closed in the meantime.
                if (_cs2 != null && ServerConnection != null && !IsDisposed)
                {
                    result = _cs2.Init(_chartControl, SelectedInstrument, ServerConnection.ClientId);
                    // The update is requested even when initialisation fails, after the failure
                    // has been logged.
                    if (!result)
                    {
                        // The failure is only written to the chart log through a DisplayMessage
                        // event.
                        ChartEventHandler(this, new ChartModuleEventArgs(ChartModuleEventType.DisplayMessage, "Initialization orders or positions was failed. Reason:"));
                    }
                    _cs2.UpdateOrdersAndTrades();
                }
            }
            catch (ObjectDisposedException e)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ChartModuleEventType.DisplayMessage, e.ToString()));
                //To avoid exceptions, happened in case of closing modul by re-login event.
            }
            return result;
        }

        /// <summary>
        /// Single-instrument overload: wraps the instrument in a list.
        /// </summary>
        private void BuildContextMenu(InstrumentData srcInstrument)
        {
            InstrumentDataList srcInstruments = new InstrumentDataList();
            srcInstruments.Add(srcInstrument);
            BuildContextMenu(srcInstruments);
        }

        /// <summary>
        /// Builds the module's custom menu and hands it to the chart control: module launch entries
        /// for the given instruments, copy and paste, and a Settings submenu for panel mode,
        /// toolbar mode, display options and default settings. Each option item's Tag holds the
        /// enum name that its click handler parses back. Does nothing until the chart control
        /// exists.
        /// </summary>
        private void BuildContextMenu(InstrumentDataList srcInstruments)
        {
            try 
            {
                if (_chartControl != null)
                {
					// The previous context menu is torn down before a new one is built. This also
					// detaches the Opening handler, so rebuilding never leaves the handler
					// attached twice.
					if (_contextMenu != null)
					{
						CleanupChartMenu();
					}

					ToolStripMenuItem menuSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuSettingsSubMenu);
                    // The Settings submenu uses the shared Icons list, which ClearMenu detaches
                    // again during cleanup.
                    menuSettings.DropDown.ImageList = ClientStation.Resources.Icons;
                    // The settings icon is taken only if the image list has more than six entries.
                    // The items below index ImagesForSettings directly and throw if it is shorter.
                    if (_chartControl.ImagesForEdit.Images.Count > 6)
                    {
                        menuSettings.Image = _chartControl.ImagesForEdit.Images[6];
                    }

                    #region Panel Mode
                    string panelModeMenuText = NETChart.ChartInterfaces.Strings.GetString("Panel_Mode");
                    ToolStripMenuItem menuPanelMode = new ToolStripMenuItem_WithClickCleanup (panelModeMenuText);
                    menuPanelMode.Tag = DALNEZAContextMenu.PanelMode.ToString();
                    if (_chartControl.ImagesForSettings.Images.Count > 0)
                    {
                        menuPanelMode.Image = _chartControl.ImagesForSettings.Images[0];
                    }

                    ToolStripMenuItem menuAutoHidden = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("PM_Auto_hidden"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    menuAutoHidden.Tag = PanelModes.AutoHidden.ToString();
                   
                    ToolStripMenuItem menuAlwaysVisible = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("PM_Always_visible"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    menuAlwaysVisible.Tag = PanelModes.AlwaysVisible.ToString();

                    ToolStripMenuItem menuAlwaysHidden = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("PM_Always_hidden"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    menuAlwaysHidden.Tag = PanelModes.AlwaysHidden.ToString();

                    // The panel mode items share one handler, and their Tags are PanelModes names.
                    menuPanelMode.DropDown.Items.AddRange(new ToolStripMenuItem[] { menuAutoHidden, menuAlwaysVisible, menuAlwaysHidden });
                    #endregion Panel Mode

                    #region Toolbar Mode
                    string toolbarModeMenuText = NETChart.ChartInterfaces.Strings.GetString("ToolBar_Mode");
                    ToolStripMenuItem menu_ToolbarMode = new ToolStripMenuItem_WithClickCleanup(toolbarModeMenuText);
                    menu_ToolbarMode.Tag = DALNEZAContextMenu.ToolbarMode.ToString();
                    menu_ToolbarMode.Image = _chartControl.ImagesForSettings.Images[1];

                    menuAlwaysVisible = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("TM_Show_menu"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    menuAlwaysVisible.Tag = PanelModes.ShowBarMenu.ToString();

                    menuAlwaysHidden = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("TM_Show_toolbar"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    menuAlwaysHidden.Tag = PanelModes.ShowBarToolbar.ToString();

                    menuAutoHidden = new ToolStripMenuItem_WithClickCleanup(NETChart.ChartInterfaces.Strings.GetString("TM_Show_both"), null, Dalneza_ContextMenu_PanelMode_OnClick);
                    // Show both is the combined flag. Enum.Parse in the click handler turns its
                    // Tag text back into the same combined value.
                    menuAutoHidden.Tag = (PanelModes.ShowBarMenu | PanelModes.ShowBarToolbar).ToString();
                   
                    menu_ToolbarMode.DropDown.Items.AddRange(new ToolStripMenuItem[] { menuAlwaysVisible, menuAlwaysHidden, menuAutoHidden });
                    #endregion Toolbar Mode

                    #region Linegraph
                    string displayInfoMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.DisplayInfo.ToString());
                    ToolStripMenuItem menu_DisplayInfo = new ToolStripMenuItem_WithClickCleanup(
                        displayInfoMenuText, _chartControl.ImagesForSettings.Images[2], Dalneza_ContextMenu_OnClick);
                    menu_DisplayInfo.Tag = DALNEZAContextMenu.DisplayInfo.ToString();

                    string cursorInformationMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.CursorInformation.ToString()) + NETChart.ChartInterfaces.Strings.Ellipsis;
                    ToolStripMenuItem menu_CursorInformation = new ToolStripMenuItem_WithClickCleanup(
                        cursorInformationMenuText, _chartControl.ImagesForSettings.Images[3], Dalneza_ContextMenu_OnClick);
                    menu_CursorInformation.Tag = DALNEZAContextMenu.CursorInformation.ToString();

                    string additionalLineMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.AdditionalLine.ToString()) + NETChart.ChartInterfaces.Strings.Ellipsis;
                    ToolStripMenuItem menu_AdditionalLine = new ToolStripMenuItem_WithClickCleanup(
                        additionalLineMenuText, _chartControl.ImagesForSettings.Images[4], Dalneza_ContextMenu_OnClick);
                    menu_AdditionalLine.Tag = DALNEZAContextMenu.AdditionalLine.ToString();

                    string backgroundMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.Background.ToString()) + NETChart.ChartInterfaces.Strings.Ellipsis;
                    ToolStripMenuItem menu_Background = new ToolStripMenuItem_WithClickCleanup(
                        backgroundMenuText, _chartControl.ImagesForSettings.Images[5], Dalneza_ContextMenu_OnClick);
                    menu_Background.Tag = DALNEZAContextMenu.Background.ToString();

                    string fontMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.Font.ToString()) + NETChart.ChartInterfaces.Strings.Ellipsis;
                    ToolStripMenuItem menu_Font = new ToolStripMenuItem_WithClickCleanup(
                        fontMenuText, _chartControl.ImagesForSettings.Images[6], Dalneza_ContextMenu_OnClick);
                    menu_Font.Tag = DALNEZAContextMenu.Font.ToString();

                    string lineMenuText = NETChart.ChartInterfaces.Strings.GetString(DALNEZAContextMenu.Line.ToString()) + NETChart.ChartInterfaces.Strings.Ellipsis;
                    ToolStripMenuItem menu_Line = new ToolStripMenuItem_WithClickCleanup(
                        lineMenuText, _chartControl.ImagesForSettings.Images[7], Dalneza_ContextMenu_OnClick);
                    menu_Line.Tag = DALNEZAContextMenu.Line.ToString();
                    #endregion

                    ToolStripMenuItem menu_DefaultSettings = new ToolStripMenuItem_WithClickCleanup(ClientStation.Strings.ContextMenuDefaultSettings,
                        null, Dalneza_ContextMenuDefaultSettings_OnClick);
                    menu_DefaultSettings.Image = _chartControl.ImagesForSettings.Images[8];
                    // Empty tag; this item has its own click handler and does not parse it.
                    menu_DefaultSettings.Tag = string.Empty;

                    menuSettings.DropDownItems.AddRange(new ToolStripItem[]
                    {
                        menuPanelMode, menu_ToolbarMode, 
                        menu_DisplayInfo, menu_CursorInformation, 
                        menu_AdditionalLine, menu_Background, 
                        menu_Font, menu_Line,
                        new ToolStripSeparator(), menu_DefaultSettings
                    });

                    _contextMenu = new ToolStripMenuItem_WithClickCleanup();
                    _contextMenu.DropDown.ImageList = ClientStation.Resources.Icons;
                    // The leading separator sits at index 0, and the module launch entries are
                    // added after it.
                    _contextMenu.DropDownItems.Insert(0, new ToolStripSeparator());

                    AddModulesMenus(_contextMenu, srcInstruments);

                    ToolStripMenuItem itemClipboardCopy = ContextMenuHelper.MakeModuleMenuCopyItem(Dalneza_ContextClipBoard_OnClick);
                    itemClipboardCopy.Tag = "Copy";
                    ToolStripMenuItem itemClipboardPaste = ContextMenuHelper.MakeModuleMenuPasteItem(Dalneza_ContextClipBoard_OnClick);
                    itemClipboardPaste.Tag = "Paste";

                    _contextMenu.DropDownItems.AddRange(new ToolStripItem[] 
                    {
                        new ToolStripSeparator(), 
                        itemClipboardCopy, 
                        itemClipboardPaste, 
                        new ToolStripSeparator(), 
                        menuSettings
                    });
                    // The chart control wraps the root item and synchronises it with the current
                    // settings. The same root is also added to the chart's file menu.
                    _chartControl.DALNEZAMenu = new DALNEZAMenu(_contextMenu);
                    _chartControl.DALNEZAMenu.SynchronizeDALNEZAMenu(_cs2ChartSettings.ChartSettings);

                    _chartControl.ChartFileMenu.AddDALNEZAMenu(_contextMenu);

                    itemClipboardPaste.Enabled = true;

                    // Paired with the removal in CleanupChartMenu, which runs above whenever an
                    // earlier menu exists.
                    _chartControl.PaneContextMenu.Opening += PaneContextMenu_Opening;
                }
            }
            catch (FileLoadException fe)
            {
                ChartEventHandler(this, new ChartModuleEventArgs("Context menu item has been switched off" + fe, MessageIcon.Error));
            }
            catch (System.Exception ex)
            {
                Cs2CacheWrapper.DumpToCS2Log("Context menu item has been switched off", ex);
                // If building the menu fails, both the context menu and the file menu are locked.
                // Without this, a menu that was only partly built could be used.
                if (_chartControl != null)
                {
                    _chartControl.DALNEZAMenu.LockDalneZaMenu = true;
                    _chartControl.ChartFileMenu.LockDalneZaMenu = true;
                }
            }            
        }

        /// <summary>
        /// Runs on every opening of the pane menu, so the full-screen entries are rebuilt each
        /// time.
        /// </summary>
        private void PaneContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RemoveContextMenuForFullScreen(_chartControl.PaneContextMenu);
            // Before the menu opens, its existing items are taken out so the full-screen entries
            // can be inserted first. The original items are then added back after them.
            ToolStripItem[] items = new ToolStripItem[_chartControl.PaneContextMenu.Items.Count];
            _chartControl.PaneContextMenu.Items.CopyTo(items, 0);
            _chartControl.PaneContextMenu.Items.Clear();
            BuildContextMenuForFullScreen(_chartControl.PaneContextMenu);
            _chartControl.PaneContextMenu.Items.AddRange(items);
        }
        
        /// <summary>
        /// Adds entries that launch other modules for the given instruments; a null or empty list
        /// adds nothing.
        /// </summary>
        private void AddModulesMenus(ToolStripMenuItem menu, InstrumentDataList selected)
        {
            if (selected != null && selected.Count > 0)
            {
                ContextMenuHelper.AddModulesMenuSection(menu.DropDownItems, menu.DropDown.ImageList, selected, Dalneza_ContextMenuModule_OnClick, ModuleItem, _tradeMakerAlerter);
            }
 
        }

        #endregion Chart menu methods

		#region Chart control event handlers

		private void FireChangeWorkSpace()
		{
			// The chart is flagged as changed so the workspace knows to save it.
			ChartEventHandler(this, new ChartModuleEventArgs(ChartModuleEventType.DataChanged, true, _cs2ChartSettings.HasChanged));
		}

        /// <summary>
        /// Example: settings holding a primary and one comparative put both persist records on the
        /// clipboard in one DragAssist. Copying an annotation clears the clipboard first, so
        /// instruments copied earlier do not remain.
        /// </summary>
        private void CopyCommand()
        {
            // With no annotation selected, the chart's instruments are copied. Otherwise only the
            // selected annotation is copied, after the clipboard is cleared.
            if (!_chartControl.ChartManager.DrawingFacade.IsSelected)
            {

                DragAssist dragAssist = new DragAssist();
                if (_cs2ChartSettings != null)
                {
                    foreach (InstrumentData instrumentData in _cs2ChartSettings.Instruments)
                    {
                        dragAssist.Add(instrumentData.GetPersistData());
                    }
                }
                else
                {
                    dragAssist.Add(SelectedInstrument.GetPersistData());
                }
                dragAssist.DoClipboard();
            }
            else
            {
                Clipboard.Clear();
                _chartControl.ChartManager.DrawingFacade.CopyAnnotation();
            }
        }

        private void PasteCommand()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject != null)
            {
                AcceptData(dataObject, 0);
            }
        }

        /// <summary>
        /// Dispatches on the Tag text set in BuildContextMenu, "Copy" or "Paste"; any other tag
        /// does nothing.
        /// </summary>
        private void Dalneza_ContextClipBoard_OnClick(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                string optionKey = item.Tag.ToString();
                switch (optionKey)
                {
                    case "Copy":
                        CopyCommand();
                        break;
                    case "Paste":
                        PasteCommand();
                        break;
                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Chart context menu handler
        /// </summary>
        /// <param name="sender">Context menu (ToolStripMenuItem)</param>
        /// <param name="e">Event arguments</param>
        private void Dalneza_ContextMenu_OnClick(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
				if (item == null || item.Tag == null)
				{
					return;
				}
                string optionKey = item.Tag.ToString();

                // We could not parse the option as a valid one from the context menu enum
                DALNEZAContextMenu options = (DALNEZAContextMenu)Enum.Parse(typeof(DALNEZAContextMenu), optionKey);

                switch (options)
                {
                    case DALNEZAContextMenu.DisplayInfo:
                        // DisplayInfo is a toggle: the new value goes to the settings and to the
                        // check mark, then the chart is told which option changed.
                        bool display = _cs2ChartSettings.ChartSettings.options.GeneralSettings.IsDisplayInfo;
                        display = !display;
                        item.Checked = display;
                        _cs2ChartSettings.ChartSettings.options.GeneralSettings.IsDisplayInfo = display;
                        _chartControl.OnSettingsUpdate(Option.IndicatorOptionsChanged);
                        FireChangeWorkSpace();
                        break;
                    case DALNEZAContextMenu.CursorInformation:
                        using (SettingsPages.Dialogs.DelayCursorDlg delayCursorDlg = new SettingsPages.Dialogs.DelayCursorDlg())
                        {
                            delayCursorDlg.CursorDelay = _cs2ChartSettings.ChartSettings.options.GeneralSettings.CursorInformationDelay;
                            if (delayCursorDlg.ShowDialog() == DialogResult.OK)
                            {
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.CursorInformationDelay = delayCursorDlg.CursorDelay;
                                _chartControl.OnSettingsUpdate(Option.CursorInformationChanged);
                                FireChangeWorkSpace();
                            }
                        }
                        break;
                    case DALNEZAContextMenu.AdditionalLine:
                        {
                            Color lineColor = _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.Color;
                            // The dialog is seeded with the last-price background as its back
                            // colour. Only the line colour, style and enabled state are read back
                            // afterwards.
                            Color backColor = _cs2ChartSettings.ChartSettings.options.GeneralSettings.LastPriceBg;
                            System.Drawing.Drawing2D.DashStyle dashStyle = _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.DashStyle;
                            bool isEnabled = _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.IsEnabled;

                            SettingsPages.Dialogs.AdditionalLineDlg additionalLineDlg = new SettingsPages.Dialogs.AdditionalLineDlg(
                                lineColor, backColor, dashStyle, isEnabled);
                            additionalLineDlg.ShowDialog();
                            if (additionalLineDlg.DialogResult == DialogResult.OK)
                            {
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.Color = additionalLineDlg.LineColor;
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.DashStyle = additionalLineDlg.LineStyle;
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.AdditionalLine.IsEnabled = additionalLineDlg.IsEnabled;
                                FireChangeWorkSpace();
                            }
                            break;
                        }
                    case DALNEZAContextMenu.Background:
                        using (ColorDialog background = new ColorDialog())
                        {
                            background.Color = _cs2ChartSettings.ChartSettings.options.GeneralSettings.BackColor;
                            background.ShowHelp = false;
                            background.AllowFullOpen = true;

                            DialogResult dlgRes = background.ShowDialog();
                            // The back colour refresh runs after both OK and Cancel. Only Abort
                            // skips it.
                            if (dlgRes == DialogResult.Abort)
                            {
                                return;
                            }
                            if (dlgRes == DialogResult.OK)
                            {
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.BackColor =
                                    background.Color;

                                FireChangeWorkSpace();
                            }
                        }                       
                        _chartControl.OnSettingsUpdate(Option.BackColorChanged);
                        break;
                    case DALNEZAContextMenu.Font:
                        using (FontDialog font = new FontDialog())
                        {
                            font.Color = _cs2ChartSettings.ChartSettings.options.GeneralSettings.TextColor;
                            // A null saved font leaves the dialog's own default font.
                            if (_cs2ChartSettings.ChartSettings.options.GeneralSettings.TextFont != null)
                            {
                                font.Font = _cs2ChartSettings.ChartSettings.options.GeneralSettings.TextFont;
                            }
                            font.AllowScriptChange = true;
                            font.AllowSimulations = true;
                            font.AllowVectorFonts = true;
                            font.AllowVerticalFonts = true;
                            font.ShowEffects = true;
                            font.ShowColor = true;
                            font.ShowHelp = false;

                            if (font.ShowDialog() == DialogResult.OK)
                            {
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.TextColor =
                                    font.Color;
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.TextFont =
                                    font.Font;
                                _chartControl.OnSettingsUpdate(Option.FontPropertyChanged);
                                FireChangeWorkSpace();
                            }
                        }
                        break;
                    case DALNEZAContextMenu.Line:
                        {
                            Color gridColor = _cs2ChartSettings.ChartSettings.options.GeneralSettings.GridColor;
                            System.Drawing.Drawing2D.DashStyle typeLine = _cs2ChartSettings.ChartSettings.options.GeneralSettings.TypeLine;
                            float gridWeight = _cs2ChartSettings.ChartSettings.options.GeneralSettings.GridWeight;

                            SettingsPages.Dialogs.GridSettingsDlg gridSettingsDlg = new SettingsPages.Dialogs.GridSettingsDlg(
                                gridColor, typeLine, (int)gridWeight);
                            gridSettingsDlg.ShowDialog();
                            if (gridSettingsDlg.DialogResult == DialogResult.OK)
                            {

                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.GridColor = gridSettingsDlg.GridColor;
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.GridWeight = gridSettingsDlg.Weight;
                                _cs2ChartSettings.ChartSettings.options.GeneralSettings.TypeLine = gridSettingsDlg.LineType;
                                _chartControl.OnSettingsUpdate(Option.GridChanged);
                                FireChangeWorkSpace();
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Handles both the panel mode and the toolbar mode items. The Tag text is parsed into
        /// PanelModes and merged by PanelFlags. The result is saved, applied to the chart panel,
        /// and the menu is synchronised again.
        /// </summary>
        private void Dalneza_ContextMenu_PanelMode_OnClick(object sender, EventArgs e)
        {
            try
            {
                ToolStripMenuItem item = sender as ToolStripMenuItem;
                string optionKey = item.Tag.ToString();

                // We could not parse the option as a valid one from the context menu enum
                PanelModes options = (PanelModes)Enum.Parse(typeof(PanelModes), optionKey);

                // PanelFlags merges the chosen mode with the current flags, so panel mode and
                // toolbar mode items each change only their own part.
                PanelFlags panel = new PanelFlags(_cs2ChartSettings.ChartSettings.options.GeneralSettings.PanelMode);
                panel.PanelModes = options;
                _cs2ChartSettings.ChartSettings.options.GeneralSettings.PanelMode = panel.PanelModes;
                // The panel is rebuilt from the merged flags before the menu is synchronised.
                _chartControl.InitializePanel(panel.PanelModes);
                _chartControl.DALNEZAMenu.SynchronizeDALNEZAMenu(_cs2ChartSettings.ChartSettings);
                FireChangeWorkSpace();
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Opens the default settings page for ChartModuleSettings in the shell.
        /// </summary>
        private void Dalneza_ContextMenuDefaultSettings_OnClick(object sender, EventArgs e)
        {
            try
            {
                string pageId = ShellGetDefaultSettingsPageId(typeof(ChartModuleSettings), false);
                Shell.LaunchModuleDefaultSettings(pageId);
            }
            catch (Exception ex)
            {
                ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
            }
        }

        /// <summary>
        /// Modules launched from the menu get all chart instruments from the settings, or only the
        /// primary when no settings exist.
        /// </summary>
        private void Dalneza_ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            InstrumentDataList idl;
            if (_cs2ChartSettings != null)
            {
                idl = _cs2ChartSettings.Instruments;
            }
            else
            {
                idl = new InstrumentDataList();
                idl.Add(SelectedInstrument);
            }
            UIHelper.LaunchModule(sender as ToolStripMenuItem, idl, null, ModuleStatistics,
                ModuleLaunchHelper.LocationOf(this));
        }
        #endregion Chart control event handlers

		#region Chart Control-Drag and Drop

		/// <summary>
		/// Accepts a drag only while connected, and only if the data holds supported instruments.
		/// </summary>
		private void Chart_DragEnter( object sender, DragEventArgs e )
		{
			try
			{
                if (_isConnected && UIHelper.HasInstruments(e.Data, UIHelper.CS2ChartSupportedTypes))
				{
                    // The Link effect shows the user that Ctrl or Shift will add or compare rather
                    // than replace. This matches the branches in AcceptData.
                    if ((e.KeyState & 8) != 0 ||
						(e.KeyState & 4) != 0 )
					{
						e.Effect = DragDropEffects.Link;
					}
					else
					{
						e.Effect = DragDropEffects.Copy;
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
				
			}
			catch (Exception ex)
			{
				ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
			}
		}

		private void Chart_DragOver(object sender, DragEventArgs e)
		{
			try
			{
                // Unlike in DragEnter, the effect is Copy whatever keys are held, and it is left
                // unchanged when the data is not accepted.
                if (_isConnected && UIHelper.HasInstruments(e.Data, UIHelper.CS2ChartSupportedTypes))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			catch (Exception ex)
			{
				ChartEventHandler(this, new ChartModuleEventArgs(ex.ToString(), MessageIcon.Error));
			}
		}

		/// <summary>
		/// The key state at the moment of the drop, not at DragEnter, chooses the action in
		/// AcceptData.
		/// </summary>
		private void Chart_DragDrop( object sender, DragEventArgs e )
		{
            AcceptData(e.Data, e.KeyState);
        }

		#endregion

		#region Events

		private void Chart_Enter( object sender, EventArgs e )
		{
			// Ensure chart always gets focus
			if (_chartControl != null)
			{
				_chartControl.SetFocus();
			}
		}
		#endregion

        #region Instrument selection

        /// <summary>
        /// Reached from combo selection. The steps run in this order: the points quantity is saved,
        /// the add-or-replace action is chosen, the blocked flag is set and the chart action runs.
        /// Only then are the subscription, the settings primary, the menu and the cached data
        /// updated.
        /// </summary>
        private void ReplaceInstrument(InstrumentData instrument)
        {
            InstrumentInfo instrumentInfo = InstrumentsService.CreateInstrumentInfo(instrument);

            // The current point count is saved only when the chart already shows points, so a
            // replace onto an empty chart keeps the saved quantity.
            if (_chartControl != null && _chartControl.GetPointsCount() != 0)
            {
                _cs2ChartSettings.SetPointsQuantity();
            }

            ChartModuleParameters parameters;

            // With Shift held in the combo, the chosen instrument is added as a comparative and
            // the combo goes back to the previous primary. Shift is cleared after one use.
            if (_instrumentListView.IsShiftPressed)
            {
                parameters = ChartModuleParameters.OnAdd(instrumentInfo);
                SelectedInstrument = _previousInstrument;
                _instrumentListView.IsShiftPressed = false;
            }
            else
            {
                parameters = ChartModuleParameters.OnReplace(instrumentInfo);
                _previousInstrument = SelectedInstrument;
            }

            // Resolved again through the shell; the result is used for the blocked flag and for
            // the cache.
            InstrumentData chosenInstrument = Shell.Instruments.GetInstrument(instrument);
            // Instruments that cannot be resolved or are invalid are still shown, but the chart is
            // told they are blocked.
            _nonAllowedInstrument = chosenInstrument == null || (chosenInstrument.IsValid != true);

            if (_chartControl != null)
            {
                _chartControl.BlockedInstrument = _nonAllowedInstrument;
            }
            ChartModuleParameters parametersHide = ChartModuleParameters.OnHideIntegerData();
            _chartControl.OnChartModuleAction(parameters);
            // The subscription follows the instrument just chosen, also when it was added as a
            // comparative.
            _tradeMakerAlerter.SetSingleSubscription(instrument);

            _cs2ChartSettings.PrimaryInstrument = instrument;

            // The menu is built for SelectedInstrument, which after a Shift add is the previous
            // primary again.
            BuildContextMenu(SelectedInstrument);

            _instrumentData = chosenInstrument;
        }

        /// <summary>
        /// Replaces the primary instrument.
        /// </summary>
        private void ChangePrimaryInstrument(InstrumentData instrument)
        {
            if (instrument != null && _cs2ChartSettings != null)
            {
                // Unlike ReplaceInstrument, this saves the points quantity without checking the
                // chart's point count. Nothing at all happens when the instrument or the settings
                // are null.
                _cs2ChartSettings.SetPointsQuantity();
                SelectedInstrument = instrument;
                _previousInstrument = SelectedInstrument;
                InstrumentInfo instrumentInfo = InstrumentsService.CreateInstrumentInfo(instrument);
                // Integer data is hidden before the replace, as in ChangeSettings.
                _chartControl.OnChartModuleAction(ChartModuleParameters.OnHideIntegerData());
                _chartControl.OnChartModuleAction(ChartModuleParameters.OnReplace(instrumentInfo));
            }
        }

        private void AddSecondaryInstrument(InstrumentDataList instrumentDataList)
        {
            // At most 500 instruments are converted, the same limit IsTreePopupEnabled uses for
            // the tree popup.
            InstrumentInfo[] instruments = InstrumentsService.CreateInstrumentInfoArray(instrumentDataList, 0, 500);
            // Element 0 would otherwise be marked primary, and the dropped instrument must join as
            // a comparative, not replace the primary.
            instruments[0].IsPrimary = false; // Add as comparative
            _chartControl.OnChartModuleAction(ChartModuleParameters.OnAdd(instruments));
        }

        /// <summary>
        /// Both overloads hide integer data and then replace the chart's whole instrument set; this
        /// one also passes the comparative point time.
        /// </summary>
        private void ChangeSettings(InstrumentInfo[] instruments, DateTime comparativePointTime)
        {
            ChartModuleParameters parametersHide = ChartModuleParameters.OnHideIntegerData();
            _chartControl.OnChartModuleAction(parametersHide);
            _chartControl.OnChartModuleAction(ChartModuleParameters.OnReplace(instruments, comparativePointTime));
        }

        private void ChangeSettings(InstrumentInfo[] instruments)
        {
            ChartModuleParameters parametersHide = ChartModuleParameters.OnHideIntegerData();
            _chartControl.OnChartModuleAction(parametersHide);
            _chartControl.OnChartModuleAction(ChartModuleParameters.OnReplace(instruments));
        }

        /// <summary>
        /// This function takes a selected instrument from the combo as its primary and sorts the list there after.
        /// </summary>
        public void ReplaceAllInstruments(InstrumentDataList resultingInstruments, int primaryIndex, DateTime comparativePointTime)
        {
            InstrumentInfo[] instruments = InstrumentsService.CreateInstrumentInfoArray(resultingInstruments, primaryIndex);
            InstrumentData newPrimary = resultingInstruments[primaryIndex];
            SelectedInstrument = newPrimary;

            // A primary index out of range throws before anything is changed, because the indexer
            // runs first.
            Instruments.Clear(); // Need to clear the old instruments otherwise they will be replaced on save workspace
            // Example: A, B and C with primaryIndex 2 make C the primary and leave A and B in
            // Instruments.
            for (int i = 0; i < resultingInstruments.Count; i++)
            {
                if (i != primaryIndex)
                {
                    this.Instruments.Add(resultingInstruments[i]);
                }
            }
            ChangeSettings(instruments, comparativePointTime);
        }

        /// <summary>
        /// Same as the overload above, without a comparative point time.
        /// </summary>
        public void ReplaceAllInstruments(InstrumentDataList resultingInstruments, int primaryIndex)
        {
            InstrumentInfo[] instruments = InstrumentsService.CreateInstrumentInfoArray(resultingInstruments, primaryIndex);
            InstrumentData newPrimary = resultingInstruments[primaryIndex];
            SelectedInstrument = newPrimary;

            Instruments.Clear(); // Need to clear the old instruments otherwise they will be replaced on save workspace
            for (int i = 0; i < resultingInstruments.Count; i++)
            {
                if (i != primaryIndex)
                {
                    this.Instruments.Add(resultingInstruments[i]);
                }
            }
            ChangeSettings(instruments);
        }


        /// <summary>
        /// Replaces or adds, using the combo's current selection.
        /// </summary>
        private void OnInstrumentSelected(object sender, System.ComponentModel.CancelEventArgs arg)
        {
            ReplaceInstrument(SelectedInstrument);
        }

        private void MarkComboAsDefault(InstrumentData defaultInstrument)
        {
            // Only instruments that are not tradable mark the combo as showing a default.
            bool isTradable = defaultInstrument.IsTradable;
            if (!isTradable)
            {
                _instrumentListView.IsDefault = true;
            }
        }

        #endregion Instrument selection

        #region Cs2 calling

        private System.Drawing.Image GetInstrumentImage(InstrumentInfo instrumentInfo)
        {
            Instrument instr = InstrumentsService.CreateInstrument(instrumentInfo);
            int index = UIHelper.GetInstrumentIconIndex(instr);
            // The icon index comes from the instrument type. An index outside Icons throws.
            System.Drawing.Image img = ClientStation.Resources.Icons.Images[index];
            return img;
        }

        /// <summary>
        /// Chart callback. The cached primary data is checked first, then the comparatives by
        /// symbol; an unknown name is returned unchanged.
        /// </summary>
        private string GetInstrumentDisplayText(string instrumentName)
        {
            string result = instrumentName;
            if (_instrumentData != null && _instrumentData.Symbol == instrumentName)
            {
                result = UIHelper.GetInstrumentDisplayText(_instrumentData);
            }
            else if (Instruments != null && Instruments.Count > 0)
            {
                foreach (InstrumentData data in Instruments)
                {
                    if (data.Symbol == instrumentName)
                    {
                        result = UIHelper.GetInstrumentDisplayText(data);
                        break;
                    }
                }
            }
            return result;
        }

        private float GetInstrumentPip(string instrumentSymbol, double currentPrice)
        {
            float result = 0;

            // The primary's data is resolved lazily from the shell. Symbols matching neither the
            // primary nor a comparative get a pip of 0.
            if (_instrumentData == null)
            {
                _instrumentData = ClientStation.Shell.Instruments.GetInstrument(SelectedInstrument);
            }
            
            if (SelectedInstrument.Symbol == instrumentSymbol)
            {
                // FX spot uses the best-price granularity tick and every other category the normal
                // tick. The float cast may round the value.
                if (_instrumentData.InstrumentCategory == InstrumentCategory.FxSpot)
                {
                    result = (float)_instrumentData.GetTickSize(currentPrice, TickSizeType.BestPriceGranularity);
                }
                else
                {
                    result = (float)_instrumentData.GetTickSize(currentPrice, TickSizeType.Normal);
                }
            }
            else if (_instrumentDataList != null)
            {
                foreach (InstrumentData data in _instrumentDataList)
                {
                    if (data != null)
                    {
                        if (data.Symbol == instrumentSymbol)
                        {
                            if (data.InstrumentCategory == InstrumentCategory.FxSpot)
                            {
                                result = (float)data.GetTickSize(currentPrice, TickSizeType.BestPriceGranularity);
                            }
                            else
                            {
                                result = (float)data.GetTickSize(currentPrice, TickSizeType.Normal);
                            }
                            break;
                        }                        
                    }   
                }
            }
            return result;            
        }

        /// <summary>
        /// Chart callback that formats a price for a symbol: the primary uses the cached data, and
        /// comparatives are found by symbol.
        /// </summary>
        private string FormatPrice(string instrument, float price)
        {
            InstrumentData instrumentData = null;
            if (SelectedInstrument.Symbol == instrument)
            {
                if (_instrumentData == null)
                {
                    _instrumentData = ClientStation.Shell.Instruments.GetInstrument(SelectedInstrument);
                }
                instrumentData = _instrumentData;
            }
            else
            {
                foreach (InstrumentData data in _instrumentDataList)
                {
                    if (data != null && data.Symbol == instrument)
                    {
                        instrumentData = data;
                        break;
                    }
                }
                
            }
            // Unknown symbols are formatted with the primary instrument's settings.
            if (instrumentData == null)
            {
                if (_instrumentData == null)
                {
                    _instrumentData = ClientStation.Shell.Instruments.GetInstrument(SelectedInstrument);
                }
                instrumentData = _instrumentData;
            }
            // Going through decimal before double avoids float-to-double noise, for example 1.1f
            // becomes 1.1, not 1.10000002384.
            decimal tmp = (decimal)price;
            double tmp1 = (double) tmp;
            string result = Formatting.FormatMarketPrice(tmp1, instrumentData, false);
            return result;
        }

        private bool IsSpecialFutures()
        {
            if (_instrumentData == null)
            {
                _instrumentData = ClientStation.Shell.Instruments.GetInstrument(SelectedInstrument);
            }
            PriceFormatFlags fmtFlags = PriceAid.GetFormatFlagsFromInstrumentData(_instrumentData);
            // Special futures are those whose price format has the Custom2 flag.
            if ((fmtFlags & PriceFormatFlags.Custom2) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion Cs2 calling
    }
}
