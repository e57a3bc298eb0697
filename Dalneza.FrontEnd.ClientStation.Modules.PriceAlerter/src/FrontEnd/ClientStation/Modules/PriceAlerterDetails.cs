/*
 * Edits one price alert, or creates a new one, from account, instrument, price type, condition
 * operator, threshold, description, active and repeat flags and expiry day. On OK the values are
 * turned into a trigger expression with Language.ConstructExpression and sent as an add or update
 * request to the price alerter management service; the module closes itself when the matching
 * completion event reports success. If the module parameters carry an alert id, the definition is
 * requested from the server. The reply is applied only after the account selector has made its
 * first selection, so it may be deferred through a ManualResetEvent and a thread pool wait. Live
 * prices reach UpdateControlsOnDataFeedEvent through _alertDetailsList.PriceChanged and prefill
 * the threshold once per selection unless the user has typed one. BeginModelUpdate and
 * EndModelUpdate bracket changes so the model item is handed to the subscription list once, at the
 * end of a batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Menu;
using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.Components;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.FrontEnd.ClientStation.Services.PriceAlerter;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions;

using AlertDefinition = Dalneza.FrontEnd.ClientStation.Services.PriceAlerter.AlertDefinition;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Summary description for PriceAlerterDetails.
    /// </summary>
    public class PriceAlerterDetails : ModulePlugIn
    {
        #region Fields
        public const double InstrumentSubscriptionAmount = 0d;

        /// <summary>
        /// Lock object shared by SaveAlertDefinition and ProcessShellNotification, which both take
        /// it when they touch _isSuspended.
        /// </summary>
        private readonly object _synchronizationObject;

        /// <summary>
        /// Per-shell communication wrapper fetched in ModuleInitialize. The LastSelectedAccount
        /// property reaches its shared variables through the same static accessor.
        /// </summary>
        private Services.PriceAlerterCommunication _priceAlerterCommunicationService;
        /// <summary>
        /// Management interface from the wrapper. Alerts are fetched, added and updated through it,
        /// and its completion events are attached just before each request and detached when the
        /// matching reply arrives.
        /// </summary>
        private IPriceAlerterCommunication _priceAlerterCommunication;
        private IClientInformation _clientInformation;

        /// <summary>
        /// Id of the alert being edited, parsed from the "AlertDefinitionId" parameter. Zero means
        /// a new alert. A positive value makes SaveAlertDefinition send an update instead of an
        /// add, registers this module in OpenedAlertDetailsCache, and makes the get and update
        /// replies match on it.
        /// </summary>
        private int _alertDefinitionId;

        /// <summary>
        /// Instrument last taken from the selector by AddInstrument. Price updates for any other
        /// instrument object are dropped, and price-type changes are ignored while it is null.
        /// </summary>
        private InstrumentData _currentInstrument;
        /// <summary>
        /// Definition most recently sent by SaveAlertDefinition. The AlertAdded handler compares
        /// the reply's trigger condition with it, because a new alert has no id to match on.
        /// </summary>
        private AlertDefinition _alertDefinition;

        /// <summary>
        /// Set in the finally block of ProcessAlertGetCompletedCore. While it is false and an alert
        /// id is set, a reconnect posts a new request for the definition.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Signaled the first time the module asks the shell to close it. ShellKillMe tests it
        /// without blocking, so Cancel, Escape, save completion and deletion notices reach
        /// base.ShellKillMe only once between them.
        /// </summary>
        private ManualResetEvent _moduleKilledSyncronizer;
        /// <summary>
        /// True when the loaded alert was in the suspended state or a suspend notification said so.
        /// It is read under the lock when saving, to decide whether to keep the suspended state.
        /// </summary>
        private bool _isSuspended;
        /// <summary>
        /// Clone of the definition exactly as the server returned it. Later edits to the controls
        /// don't touch it. SaveAlertDefinition compares against it, and deletion notices read its
        /// IsRecurring.
        /// </summary>
        private AlertDefinition _initialAlertDefinition;
        /// <summary>
        /// Built once, from the first non-empty account list. Its IsInitialized flag enables the
        /// instrument selector and is one of the conditions for the OK button.
        /// </summary>
        private readonly PAAccountList _pAAccountList;
        /// <summary>
        /// Client chosen in the selector. It is seeded from the ClientId parameter when valid and
        /// refreshed on every account selection.
        /// </summary>
        private int _lastClientId;
        /// <summary>
        /// Account chosen in the selector, seeded from the Account parameter or the shared last
        /// account. Incoming price updates whose AccountID differs from it are ignored.
        /// </summary>
        private string _lastSelectedAccountLocal;
        /// <summary> Needed to be able to run update code in the UI thread after account was selected the first time. </summary>
        private ManualResetEvent _accountFirstTimeSelectedSyncronizer;
        /// <summary>
        /// Guards the one-time width adjustment of the account selector in
        /// clientAccountSelector_ManualSizingRequired.
        /// </summary>
        private bool _accountSelectorInitialized;
        /// <summary>
        /// List the price manager is built on. EndModelUpdate places the current model item into
        /// it, and its PriceChanged event delivers the price updates this editor uses to prefill
        /// the value fields.
        /// </summary>
        private AlertDetailsList _alertDetailsList;
        /// <summary>
        /// Model item for the current account and instrument, replaced on every
        /// UpdateModelAlertState call. Its rejection event is re-wired each time it is replaced.
        /// </summary>
        private AlertDetailsModelItem _alertDetailsModelItem;
        private PriceManager<InstrumentPriceSubscriptionModelItem> _priceManager;
        /// <summary>
        /// When true, the next matching price update may write into the price or percent field. It
        /// is cleared after the first successful write, so later ticks leave the field alone.
        /// </summary>
        private bool _shouldUpdateValueControl;
        /// <summary>
        /// True between BeginModelUpdate and EndModelUpdate. While it is set, UpdateModelAlertState
        /// skips its own EndModelUpdate, so a batch hands the model item to the list only once,
        /// from the finally block.
        /// </summary>
        private bool _isUpdatingProperties;
        /// <summary>
        /// Set by the price control's change handler, except while ResetPriceField is writing. It
        /// stops feed updates from overwriting a user-entered price and keeps UpdateModelAlertState
        /// from pushing the model item.
        /// </summary>
        private bool _userChangedPriceManually;
        /// <summary>
        /// Set by the percent control's change handler, except while code writes the value under
        /// _updatingPercentField. It stops feed updates from replacing a user-entered percentage.
        /// </summary>
        private bool _userChangedPercentManually;
        /// <summary>
        /// Raised only during ResetPriceField, so the programmatic zeroing of the price field is
        /// not counted as a manual edit.
        /// </summary>
        private bool _resettingPriceField;
        /// <summary>
        /// Raised around each programmatic write to the percent control, so
        /// percentChangeUpDown_ValueChanged doesn't mark those writes as user input.
        /// </summary>
        private bool _updatingPercentField;
        #endregion Fields

        #region Designer Fields
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label _lbInstrument;
        private System.Windows.Forms.Label _lbType;
        private System.Windows.Forms.Label _lbCondition;
        private System.Windows.Forms.Label _lbPrice;
        private System.Windows.Forms.Label _lbComment;
        private System.Windows.Forms.ComboBox cbxPriceType;
        private System.Windows.Forms.ComboBox cbxConditionType;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.CheckBox chkIsRecurring;
        private System.Windows.Forms.Label _lbExpiryDate;
        private System.Windows.Forms.DateTimePicker dtpExpiryDate;
        private InstrumentSelectorSingle islInstrument;
        /// <summary>
        /// ProcessLocaleChanged can replace this control with a new instance, so code must always
        /// read the field rather than keep an older reference.
        /// </summary>
        private PriceUpDown pudPrice;
        private System.Windows.Forms.ErrorProvider eprMain;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel pnlAccount;
        private ClientAccountSelector clientAccountSelector;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// The designer limits this control to the range -10000 to 10000, with two decimal places
        /// and a step of 0.01.
        /// </summary>
        private System.Windows.Forms.NumericUpDown percentChangeUpDown;
        private ColorProvider colorProvider;
        #endregion Designer Fields

        #region Constructors
        /// <summary> Constructor. </summary>
        public PriceAlerterDetails()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            // Sizing is computed after InitializeComponent, because the preferred height is the
            // sum of the account, main and button panel heights that the designer has just laid
            // out.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ModulePreferredSize = new ModuleSize(Width, pnlAccount.Height + panelMain.Height + pnlButtons.Height);
            _synchronizationObject = new object();
            // Starts unsignaled. Once ShellKillMe sets it, later close requests are ignored.
            _moduleKilledSyncronizer = new ManualResetEvent(false);
            ModuleResizable = false;

            _alertDefinitionId = 0;
            _isSuspended = false;

            // Created empty. It stays uninitialized until InitializeUI sees both clients and
            // accounts loaded.
            _pAAccountList = new PAAccountList();

            _lastSelectedAccountLocal = string.Empty;
            _lastClientId = 0;

            // Starts unsignaled. ProcessAccountSelection sets it on every account selection, and
            // Dispose sets it too, so a deferred alert load waiting on it is released either way.
            _accountFirstTimeSelectedSyncronizer = new ManualResetEvent(false);
            _shouldUpdateValueControl = false;
            _isUpdatingProperties = false;
            _userChangedPriceManually = false;
            _userChangedPercentManually = false;
            _resettingPriceField = false;
            _updatingPercentField = false;
            _alertDetailsModelItem = null;

            eprMain.Icon = UIHelper.GetResourceIcon((int)ClientIconId.dalneza_icon_money);

            // The account panel can change height when the selector switches to two rows, so the
            // module's preferred size is recomputed on every resize.
            pnlAccount.SizeChanged += PnlAccountOnSizeChanged;

            // Sets the default expiry and fills the condition combo before ModuleInitialize runs.
            // Parameter loading then overrides these defaults.
            InitPriceAlerterDetails();

            PriceAlerterUtils.ApplyTextboxCtrlAFunction(Controls);
        }

        /// <summary>
        /// Dispose of the object.
        /// </summary>
        /// <param name="disposing">False if disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are detached before anything is disposed, so events raised during
                // teardown no longer reach this module.
                UnsubscribeAll();

                // Only a saved alert is registered in the cache, so only a positive id needs to be
                // removed.
                if (_alertDefinitionId > 0)
                {
                    OpenedAlertDetailsCache.Instance.Remove(_alertDefinitionId);
                }

                // cleanup first account selected syncronizer (also sends a signal if someone is waiting)
                if (_accountFirstTimeSelectedSyncronizer != null)
                {
                    // Setting the event before closing it wakes a thread pool callback in
                    // ProcessAlertGetCompletedCoreInvoke that may still be waiting. Nulling the
                    // field marks it as gone.
                    _accountFirstTimeSelectedSyncronizer.Set();
                    _accountFirstTimeSelectedSyncronizer.Close();
                    _accountFirstTimeSelectedSyncronizer = null;
                }

                // cleanup module killed syncronizer (also sends a signal if someone is waiting)
                if (_moduleKilledSyncronizer != null)
                {
                    // Only signaled here, not closed. If ShellKillMe already ran, the field is
                    // null and this is skipped.
                    _moduleKilledSyncronizer.Set();
                }

                // cleanup used objects
                if (_clientInformation != null)
                {
                    // Handlers registered with the client information service for this module are
                    // removed before the service object is disposed and dropped.
                    _clientInformation.UnsubscribeAll(this);
                    _clientInformation.Dispose();
                    _clientInformation = null;
                }

                // cleanup the form
                if (components != null)
                {
                    components.Dispose();
                }

                // cleanup price manager (also unsubscribes from price events)
                if (_priceManager != null)
                {
                    // Disposing the price manager also ends its price subscriptions, as the
                    // comment above says. The field is nulled so a repeated Dispose skips it.
                    _priceManager.Dispose();
                    _priceManager = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaches every handler this module adds to the model item, the subscription list, the
        /// management service and the shell. It runs from Dispose, and also when the requested
        /// alert turns out to have no trigger condition.
        /// </summary>
        private void UnsubscribeAll()
        {
            if (_alertDetailsModelItem != null)
            {
                _alertDetailsModelItem.SubscriptionRejectionsSent -= AlertDetailsModelItem_SubscriptionRejectionsSent;
            }

            if (_alertDetailsList != null)
            {
                _alertDetailsList.PriceChanged -= AlertDetailsList_PriceChanged;
            }

            if (_priceAlerterCommunication != null)
            {
                _priceAlerterCommunication.AlertAdded -= PriceAlerterCommunication_AlertAdded;
                _priceAlerterCommunication.AlertUpdated -= PriceAlerterCommunication_AlertUpdated;
                _priceAlerterCommunication.AlertGetCompleted -= PriceAlerterCommunication_AlertGetCompleted;
                _priceAlerterCommunication.ConnectionStatusChanged -= PriceAlerterCommunication_ConnectionStatusChanged;
            }

            if (Shell != null)
            {
                Shell.LocaleChanged -= Shell_LocaleChanged;
                Shell.Notification -= Shell_Notification;
            }
        }

        #endregion Constructors

        #region Properties
        /// <summary> The selected instrument property type. </summary>
        private InstrumentPropertyType SelectedInstrumentPropertyType
        {
            get
            {
                // Falls back to Bid when the combo has no selection or the selected item carries
                // no value, for example before any instrument has been chosen.
                var instrumentPropertyType = InstrumentPropertyType.Bid;

                if (cbxPriceType.SelectedItem is ListItem selectedItem && selectedItem.Value != null)
                {
                    instrumentPropertyType = (InstrumentPropertyType)selectedItem.Value;
                }
                return instrumentPropertyType;
            }
        }

        /// <summary>
        /// Gets or sets the last account used by the module. Account is shared by all other PriceAlerter modules.
        /// </summary>
        private string LastSelectedAccount
        {
            get
            {
                // Read and written through the communication wrapper's system-wide variables, so
                // every price alert module in the shell sees the same value. This module writes it
                // only after a successful add.
                return Services.PriceAlerterCommunication.GetPriceAlerterCommunication(Shell).PASystemWideVariables.LastSelectedAccount;
            }
            set
            {
                Services.PriceAlerterCommunication.GetPriceAlerterCommunication(Shell).PASystemWideVariables.LastSelectedAccount = value;
            }
        }

        /// <summary> Allowed instrument types </summary>
        private InstrumentTypes AllowedInstrumentTypes
        {
            get
            {
                // Computed from ModuleItem on every read. The result is used for parameter
                // instruments, drag and drop, and the selector setup.
                return PriceAlerterUtils.GetAllowedInstrumentTypes(ModuleItem);
            }
        }
        #endregion Properties

        #region Override Methods
        /// <summary> Initialize the module. </summary>
        protected override void ModuleInitialize()
        {
            // The list must exist before InitializePriceManager, which builds the price manager
            // over it and attaches the PriceChanged handler.
            _alertDetailsList = new AlertDetailsList();

            _clientInformation = ServiceProvider.GetService<IClientInformation>();

            if (_clientInformation != null)
            {
                // Both refresh callbacks end in InitializeUI. It returns early until both accounts
                // and clients are non-empty, so whichever arrives second finishes the setup.
                _clientInformation.RefreshAccounts(ClientInformation_AccountsUpdated);
                _clientInformation.RefreshClients(ClientInformation_ClientsUpdated, false);
            }

            // A valid Account parameter takes precedence over the account shared by other price
            // alert modules.
            if (Parameters != null && Parameters.IsAccountValid)
            {
                _lastSelectedAccountLocal = Parameters.Account;
            }
            else
            {
                _lastSelectedAccountLocal = LastSelectedAccount;
            }

            if (Parameters != null && Parameters.IsClientIdValid)
            {
                _lastClientId = Parameters.ClientId;
            }

            // Seeds the selector with the preferred account and client before any instrument is
            // known.
            clientAccountSelector.Initialize(ServiceProvider.GetService<IClientInformation>(), InstrumentTypes.None, _lastSelectedAccountLocal, _lastClientId, -3);
            clientAccountSelector.AccountSelectorFont = Font;

            // OK stays disabled until EnableControls sees a selected instrument, an online
            // connection, an initialized account list and a selected account.
            btnOk.Enabled = false;
            // Formats the empty price field for the control's current decimals before any
            // instrument precision is applied.
            ResetPriceField();

            _priceAlerterCommunicationService = Services.PriceAlerterCommunication.GetPriceAlerterCommunication(Shell);

            // When the management service is missing, the connection handler is not attached, but
            // EnableControls and SaveAlertDefinition still dereference it later.
            _priceAlerterCommunication = _priceAlerterCommunicationService.ManagementService;

            if (_priceAlerterCommunication != null)
            {
                _priceAlerterCommunication.ConnectionStatusChanged += PriceAlerterCommunication_ConnectionStatusChanged;
            }

            Shell.LocaleChanged += Shell_LocaleChanged;
            Shell.Notification += Shell_Notification;

            // The instrument selector is limited to AllowedInstrumentTypes and follows the shell's
            // display mode. ModuleOnNotify updates that mode later.
            islInstrument.Initialize(Shell, null, Shell.Instruments, AllowedInstrumentTypes, ForexOptionStrategyTypes.None, Shell.InstrumentDisplayMode);

            // Create new price manager after all data is initialized.
            InitializePriceManager();

            if (Parameters != null && !String.IsNullOrEmpty(Parameters["AlertDefinitionId"]))
            {
                // A value that fails to parse resets the id to zero, so the module behaves as a
                // new-alert editor.
                if (int.TryParse(Parameters["AlertDefinitionId"], out _alertDefinitionId))
                {
                    try
                    {
                        // Only sends the request and disables the module. The editor is filled
                        // later, when the AlertGetCompleted reply arrives.
                        LoadAlertDefinition(_alertDefinitionId);
                    }
                    catch (LanguageParserException exception)
                    {
                        ClientStation.Log.Debug($"Error loading alert definition with id={_alertDefinitionId}.", exception);
                    }
                }
                else
                {
                    _alertDefinitionId = 0;
                }
            }

            // Registers the editor for this alert id. If the cache already holds an entry for the
            // id, that entry is left unchanged.
            if (_alertDefinitionId > 0 && !OpenedAlertDetailsCache.Instance.ContainsKey(_alertDefinitionId))
            {
                OpenedAlertDetailsCache.Instance.Add(_alertDefinitionId, this);
            }

            // New-alert path: preselect an instrument from the parameters, optionally prefill a
            // condition from them, and reflect an offline connection.
            if (_alertDefinitionId <= 0)
            {
                // Two-step lookup. First the parameter instruments are filtered by the allowed
                // types. If nothing passes but the parameters do hold valid instruments, the
                // lookup is repeated with the first instrument's own type, so an instrument is
                // still returned and the check below can warn about it.
                if( !UIHelper.GetInstrumentsFromModuleParameters(Parameters, AllowedInstrumentTypes,
                    InstrumentOptions.All, -1, out var instruments )
                    && Parameters != null && Parameters.AreInstrumentsValid)
                {
                    var type = Parameters.Instruments[0].Type;
                    // It's a valid alert but not supported by PriceAlerter.
                    // UIHelper.GetInstrumentsFromModuleParameters() will take care of reporting to the user
                    UIHelper.GetInstrumentsFromModuleParameters(Parameters, type,
                        InstrumentOptions.All, -1, out instruments);
                }

                if (instruments != null && instruments.Count > 0)
                {
                    var instrument = instruments[0];
                    // An instrument outside the allowed types is not selected and only triggers
                    // the unsupported-type warning. An invalid allowed instrument clears the
                    // selector.
                    if( ( instrument.Type & AllowedInstrumentTypes ) != InstrumentTypes.None )
                    {
                        if (instrument.IsValid)
                        {
                            islInstrument.SetSelectedInstrumentData(instrument);
                            FillInstrumentPropertyCombo(instrument.Type);
                            // Arms the feed prefill, so the first price update for this instrument
                            // fills the threshold field.
                            _shouldUpdateValueControl = true;
                            ProcessInstrumentSelection(true, clientAccountSelector.SelectedAccountId);
                        }
                        else
                        {
                            islInstrument.SetSelectedInstrumentData(null);
                        }
                    }
                    else
                    {
                        UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorUnsupportedInstrumentType);
                    }
                }

                // A non-empty condition string in the parameters means an existing alert is passed
                // by value. The other condition parameters are read as raw strings and parsed in
                // the overload below.
                if ( Parameters["PA_SelectedAlertCondition"]!=null && Parameters["PA_SelectedAlertCondition"].ToString(CultureInfo.InvariantCulture).Length > 0 )
                {
                    var desc = Parameters["PA_SelectedAlertComment"];
                    var triggerCondition = Parameters["PA_SelectedAlertCondition"];
                    var isEnabled = Parameters["PA_SelectedAlertIsActive"];
                    var expiryDate = Parameters["PA_SelectedAlertExpiryDate"];
                    var isReccuring = Parameters["PA_SelectedAlertIsReccuring"];

                    LoadAlertDefinition(desc, triggerCondition, isEnabled, expiryDate, isReccuring);
                }

                // The status event fires only on a change, so an already offline service is
                // reported by calling the handler directly. That disables the main panel and the
                // OK button.
                if (_priceAlerterCommunication != null && _priceAlerterCommunication.ConnectionStatus == ConnectionStatus.Offline)
                {
                    PriceAlerterCommunication_ConnectionStatusChanged(ConnectionStatus.Offline, string.Empty);
                }

                btnOk.Select();
                btnOk.Focus();
            }
            var form = ParentForm;
            if (form != null)
            {
                // KeyPreview routes key presses in any child control to parent_KeyDown first, so
                // Escape closes the editor wherever the focus is.
                form.KeyPreview = true;
                form.KeyDown += parent_KeyDown;
                form.Activate();
                form.Focus();
            }

            // The expiry caption says whether the picker shows local time or UTC. It is refreshed
            // again on a language change.
            _lbExpiryDate.Text = GetExpiryCaption();
        }

        /// <summary>
        /// Fills the editor from string parameters without a server request. The parsed expression
        /// supplies instrument, property and operator. Expiry is parsed, marked as UTC and moved to
        /// the last second of its day. Any failure, whether in parsing the expression, bool.Parse
        /// or DateTime.Parse, is logged and shown as a parsing warning.
        /// </summary>
        private void LoadAlertDefinition(string desc, string triggerCondition, string isEnabled, string expiryDate, string isReccuring)
        {
            try
            {
                var baseCondition = Language.ParseExpression(triggerCondition);

                // Cleared before the price is written, so a feed update can't replace the
                // threshold taken from the expression.
                _shouldUpdateValueControl = false;
                pudPrice.Price = baseCondition.Value;

                var instrumentData = PriceAlerterUtils.GetUsedInstrument(baseCondition);
                var instrumentCondition = Utility.GetConditionValueType(baseCondition);

                try
                {
                    BeginModelUpdate();

                    // Selecting the instrument in code does not go through
                    // islInstrument_InstrumentSelected, so the combo must be filled explicitly
                    // before its item can be selected by value.
                    islInstrument.SetSelectedInstrumentData(instrumentData);

                    FillInstrumentPropertyCombo(instrumentData.Type);
                    UIMessageUtils.SelectComboItemByValue(cbxPriceType, instrumentCondition);
                    UIMessageUtils.SelectComboItemByValue(cbxConditionType, baseCondition.ConditionOperator);

                    // Built only to carry the parsed values into the controls. The -1 id is never
                    // sent; saving builds a fresh definition from the controls.
                    var alertDefinition = new AlertDefinition
                    {
                        AlertDefinitionID = -1,
                        AccountId = clientAccountSelector.SelectedAccountId,
                        ClientId = ServerConnection.ClientId,
                        UserID = ServerConnection.UserId,
                        ExpiryDate = MakeToDate(DateTime.SpecifyKind(DateTime.Parse(expiryDate), DateTimeKind.Utc)),
                        IsRecurring = bool.Parse(isReccuring),
                        State = bool.Parse(isEnabled) ? AlertState.Enabled : AlertState.Disabled,
                        TriggerCondition = triggerCondition,
                        Description = desc
                    };

                    // Inside the batch, UpdateModelAlertState skips its own EndModelUpdate, so the
                    // model item is pushed once, by the finally block below.
                    UpdateModelAlertState(alertDefinition.AccountId, instrumentData);

                    txtDescription.Text = alertDefinition.Description;
                    chkEnabled.Checked = alertDefinition.State == AlertState.Enabled;
                    chkIsRecurring.Checked = alertDefinition.IsRecurring;
                    dtpExpiryDate.Value = alertDefinition.ExpiryDate;

                    // Called after the price is set, so the threshold is rounded to the
                    // instrument's precision and the price or percent control is shown as needed.
                    SetPricePrecision(instrumentCondition, instrumentData);
                }
                finally
                {
                    EndModelUpdate();
                }

                // Re-enables the module, which may have been disabled by an earlier request.
                Enabled = true;
            }
            catch( Exception exception )
            {
                ExceptionHandling.HandleException(exception);

                UIMessageUtils.Warning(this,
                    UIMessageUtils.DisplayMethod.InfoBar,
                    Strings.ConditionParsingFailed1,
                    ContactPointTypes.DalnezaSupportTeam | ContactPointTypes.PriceAlertTeam );
            }
        }

        /// <summary>
        /// Closes the module once. The zero-timeout WaitOne tests the event without blocking. The
        /// event is then set, closed and nulled before base.ShellKillMe, so any later call finds it
        /// null and does nothing.
        /// </summary>
        private void ShellKillMe()
        {
            if (_moduleKilledSyncronizer != null && !_moduleKilledSyncronizer.WaitOne(0, true))
            {
                _moduleKilledSyncronizer.Set();
                _moduleKilledSyncronizer.Close();
                _moduleKilledSyncronizer = null;
                base.ShellKillMe();
            }
        }

        /// <summary>
        /// Handles notifications. Receives notifications from other modules.
        /// </summary>
        /// <param name="sender">The sender of the notification.</param>
        /// <param name="e">The actual notification event data.</param>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            switch (e.EventType)
            {
                case ClientStationEvent.LanguageChange:
                    // The caption is rebuilt on a language change, because its text depends on the
                    // current language resources.
                    _lbExpiryDate.Text = GetExpiryCaption();
                    break;
                case ClientStationEvent.DisplayModeChange:
                    islInstrument.SetDisplayMode( Shell.InstrumentDisplayMode );
                    break;
            }
        }

        /// <summary>
        /// Called just before the context menu appear.
        /// </summary>
        /// <param name="sender">The sener object.</param>
        /// <param name="menu">The context menu to be shown.</param>
        protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
        {
            // Module launch entries are offered only when an instrument is selected, because the
            // launched module receives that instrument.
            if (islInstrument.SelectedInstrumentData != null)
            {
                ContextMenuHelper.AddModulesMenuSection(
                    menu.Items,
                    menu.ImageList,
                    islInstrument.SelectedInstrumentData,
                    ContextMenuModule_OnClick,
                    ModuleItem);
            }
        }

        /// <summary>
        /// Called when module goes inactive (when another module became active).
        /// </summary>
        protected override void ModuleSuspend()
        {
            // The price manager is suspended before the base call and resumed after the base call
            // in ModuleResume, so the two paths run in reverse order.
            _priceManager.Suspend();
            base.ModuleSuspend();
        }

        /// <summary>
        /// Called when module becames active (after it was inactive).
        /// </summary>
        protected override void ModuleResume()
        {
            base.ModuleResume();
            _priceManager.Resume();
        }

        #endregion Override Methods

        #region Event Handlers

        private void AlertDetailsModelItem_SubscriptionRejectionsSent(object sender, PriceFeedRejectionEventArgs e)
        {
            // Converts the rejection reason from the price feed into text through the shell
            // connection and shows it to the user.
            ShellShowMessage(Shell.Connection.GetRejectReasonText(e.Reason));
        }

        private void AlertDetailsList_PriceChanged(object sender, ItemUpdatedEventArgs<InstrumentPriceSubscriptionModelItem> e)
        {
            UpdateControlsOnDataFeedEvent(e);
        }

        /// <summary> Process locale changed </summary>
        private void Shell_LocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            try
            {
                ProcessLocaleChanged();
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        /// <summary> Handles price alerter connection status change </summary>
        private void PriceAlerterCommunication_ConnectionStatusChanged(ConnectionStatus connectionStatus, string serviceMethodName)
        {
            try
            {
                // This event can come from a non-UI thread, so control changes are posted to the
                // UI thread with BeginInvoke.
                if (InvokeRequired)
                {
                    BeginInvoke(new ConnectionStatusChangedUIActionsDelegate(ConnectionStatusChangedUIActions), connectionStatus, serviceMethodName);
                }
                else
                {
                    ConnectionStatusChangedUIActions(connectionStatus, serviceMethodName);
                }
                // When the service goes offline, the add and update handlers are dropped.
                // SaveAlertDefinition attaches them again before its next request.
                if (connectionStatus == ConnectionStatus.Offline)
                {
                    _priceAlerterCommunication.AlertUpdated -= PriceAlerterCommunication_AlertUpdated;
                    _priceAlerterCommunication.AlertAdded -= PriceAlerterCommunication_AlertAdded;
                }
                else if (_alertDefinitionId > 0 && !_loaded)
                {
                    // On reconnect, an editor for a saved alert that hasn't loaded yet asks for
                    // the definition again, posted to the UI thread. Once _loaded is true this is
                    // skipped.
                    BeginInvoke(new LoadAlertDefinitionDelegate(LoadAlertDefinition), _alertDefinitionId);
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Handle the click on the OK button.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Validation, request building and sending all happen in SaveAlertDefinition. An
                // exception is shown in the info bar and the module stays open.
                SaveAlertDefinition();
            }
            catch (Exception exc)
            {
                HandleException(exc, Strings.ErrorEditingAlert);
            }
        }

        /// <summary>
        /// Handle the click on the Cancel button.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes through the one-shot ShellKillMe, so a close already started by another
                // path is not repeated.
                ShellKillMe();
            }
            catch (Exception exc)
            {
                HandleException(exc, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Handle the price type selected.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void cbxPriceType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ProcessPriceTypeChange();
            }
            catch (Exception exc)
            {
                HandleException(exc, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Handles the <see cref="InstrumentSelectorSingle.InstrumentSelected"></see> event.
        /// </summary>
        /// <param name="sender">The <see cref="InstrumentSelectorSingle"></see> that raised the event.</param>
        /// <param name="e">Contains the parameters as arguments for the event handler.</param>
        private void islInstrument_InstrumentSelected(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // A user choice of instrument clears both manual-edit flags, so the feed can
                // prefill the threshold for the new instrument.
                _userChangedPriceManually = false;
                _userChangedPercentManually = false;
                BeginModelUpdate();
                ProcessInstrumentSelected();
            }
            finally
            {
                EndModelUpdate();
            }
        }

        /// <summary> AlertDefinition asyncronous complete event hander. Recieves added alert informaion. </summary>
        private void PriceAlerterCommunication_AlertAdded(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
        {
            try
            {
                // The add event is shared with other editors, so only the reply whose trigger
                // condition equals the one this module sent is handled. All other replies are
                // ignored.
                if (_alertDefinition != null && _alertDefinition.TriggerCondition == alertDefinition.TriggerCondition)
                {
                    // Detached as soon as the matching reply arrives. The module is re-enabled
                    // whether the add succeeded or not, so the user can retry.
                    _priceAlerterCommunication.AlertAdded -= PriceAlerterCommunication_AlertAdded;
                    Enabled = true;

                    if (!cancelled && error == null)
                    {
                        // The account is stored for other price alert modules only after a
                        // successful add, just before the module closes.
                        LastSelectedAccount = clientAccountSelector.SelectedAccountId;
                        ShellKillMe();
                    }
                    else
                    {
                        HandleException(error, Strings.ErrorAddingAlert);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorAddingAlert);
            }
        }

        /// <summary> AlertDefinition asyncronous complete event hander. Recieves updated alert informaion. </summary>
        private void PriceAlerterCommunication_AlertUpdated(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
        {
            try
            {
                // Update replies are matched by alert id. The handler detaches itself, re-enables
                // the module, and then either closes it or reports the error.
                if (_alertDefinitionId == alertDefinition.AlertDefinitionID)
                {
                    _priceAlerterCommunication.AlertUpdated -= PriceAlerterCommunication_AlertUpdated;
                    Enabled = true;

                    if (!cancelled && error == null)
                    {
                        ShellKillMe();
                    }
                    else
                    {
                        HandleException(error, Strings.ErrorEditingAlert);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorEditingAlert);
            }
        }

        /// <summary> Alert Get Completed event handler. </summary>
        private void PriceAlerterCommunication_AlertGetCompleted(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
        {
            try
            {
                // Replies that don't match this editor's alert id are ignored inside the core
                // method.
                ProcessAlertGetCompleted(result, alertDefinition, cancelled, error);
            }
            catch (Exception exception)
            {
                ExceptionHandling.HandleException(exception);

                UIMessageUtils.Error(this,
                    UIMessageUtils.DisplayMethod.InfoBar,
                    Strings.GetAlertDefinitionOperation,
                    exception);
            }
        }

        /// <summary>
        /// Handler for shell notify event.
        /// </summary>
        private void Shell_Notification(object sender, NotifyEventArgs e)
        {
            try
            {
                ProcessShellNotification(e);
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Catch the Escape key for canceling the Alert.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Parameters of the key press event.</param>
        private void parent_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape cancels the edit in the same way as the Cancel button.
                if (e.KeyCode == Keys.Escape)
                {
                    ShellKillMe();
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void dtpExpiryDate_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Only clears the error. When the date is in the past, ValidateExpiryDate itself
                // sets the error and moves focus to the picker.
                if (ValidateExpiryDate())
                {
                    eprMain.SetError((Control)sender, string.Empty);
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void pudPrice_PriceSelected(object sender, EventArgs e)
        {
            try
            {
                // ValidatePrice resets a negative price for non-percent types, and then the error
                // marker is left in place.
                if (ValidatePrice())
                {
                    eprMain.SetError((Control)sender, string.Empty);
                }
                // A change made by ResetPriceField is not counted as user input. Any other price
                // change blocks later feed prefills.
                if (!_resettingPriceField)
                {
                    _userChangedPriceManually = true;
                }
            }
            catch( Exception exception )
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void percentChangeUpDown_ValueChanged(object sender, EventArgs e)
        {
            // Only changes made while no programmatic write is in progress count as user edits.
            if (!_updatingPercentField)
            {
                _userChangedPercentManually = true;
            }
        }

        private void txtDescription_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Ctrl+A selects the whole description text.
                if (e.Control && e.KeyCode == Keys.A)
                {
                    var textbox = sender as TextBox;
                    textbox?.SelectAll();
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            try
            {
                // The handler only funnels into OnClientsUpdated, which detaches it and runs the
                // shared UI setup.
                OnClientsUpdated();
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
            try
            {
                // Same as the clients handler, but for the accounts callback. Either one can be
                // the one that completes InitializeUI.
                OnAccountsUpdate();
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Called when an account is selected.
        /// </summary>
        /// <param name="sender">The event's source.</param>
        /// <param name="e">The event's data.</param>
        private void clientAccountSelector_AccountSelected(object sender, EventArgs e)
        {
            try
            {
                // Every account selection, including the first automatic one, goes through
                // ProcessAccountSelection and signals the deferred alert load.
                ProcessAccountSelection();
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private void PnlAccountOnSizeChanged(object sender, EventArgs eventArgs)
        {
            // Recomputes the minimum and preferred sizes from the current panel heights after the
            // account panel resizes.
            ModuleMinimumSize = SizeMatters.FromSize(MinimumSize);
            ModulePreferredSize = new ModuleSize(Width, pnlAccount.Height + panelMain.Height + pnlButtons.Height);
        }

        /// <summary>
        /// Handle clicks on the context menu items
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void ContextMenuModule_OnClick(object sender, EventArgs e)
        {
            try
            {
                // The launched module receives the selected instrument, account and client, with
                // an amount of 0.0 and this module's location.
                UIHelper.LaunchModule(sender as ToolStripMenuItem,
                    islInstrument.SelectedInstrumentData,
                    null,
                    clientAccountSelector.SelectedAccountId,
                    0.0,
                    ModuleStatistics,
                    ModuleLaunchHelper.LocationOf(this),
                    clientAccountSelector.SelectedClientId);
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        /// <summary>
        /// Handle drag enter to this control.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void PriceAlerterDetails_DragEnter(object sender, DragEventArgs e)
        {
            // Drops are refused by default and allowed as a copy only when the dragged data holds
            // an instrument of an allowed type.
            e.Effect = DragDropEffects.None;

            if (UIHelper.HasInstruments(e.Data, AllowedInstrumentTypes, InstrumentOptions.None, ForexOptionStrategyTypes.None))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Handle drag and drop to this control.
        /// </summary>
        /// <param name="sender">The sender's object.</param>
        /// <param name="e">The event data.</param>
        private void PriceAlerterDetails_DragDrop(object sender, DragEventArgs e)
        {
            // At most one instrument is taken from the data. Unlike a selection in the selector, a
            // drop doesn't clear the manual-edit flags before processing.
            if (UIHelper.GetInstrumentsFromDataObject(e.Data, AllowedInstrumentTypes, InstrumentOptions.None, 1, out var instruments) &&
                instruments.Count > 0)
            {
                islInstrument.SetSelectedInstrumentData(instruments[0]);
                try
                {
                    BeginModelUpdate();
                    ProcessInstrumentSelected();
                }
                finally
                {
                    EndModelUpdate();
                }
            }
        }

        #endregion Event Handlers

        #region Methods
        /// <summary> Initialize price manager. </summary>
        private void InitializePriceManager()
        {
            // The list must already exist. Price updates then reach AlertDetailsList_PriceChanged
            // on the list's event, and Dispose disposes the manager.
            _priceManager = new PriceManager<InstrumentPriceSubscriptionModelItem>(_alertDetailsList, ServiceProvider, true, false);
            _alertDetailsList.PriceChanged += AlertDetailsList_PriceChanged;
        }

        /// <summary> Initialize the model item. </summary>
        /// <param name="account"> The account. </param>
        /// <param name="instrument"> The instrument. </param>
        private void InitModelItem(string account, InstrumentData instrument)
        {
            // The old item's rejection handler is removed before the item is replaced, so
            // rejections for a discarded subscription no longer reach the user.
            if (_alertDetailsModelItem != null)
            {
                _alertDetailsModelItem.SubscriptionRejectionsSent -= AlertDetailsModelItem_SubscriptionRejectionsSent;
            }

            _alertDetailsModelItem = new AlertDetailsModelItem(account, 0, instrument);
            _alertDetailsModelItem.SubscriptionRejectionsSent += AlertDetailsModelItem_SubscriptionRejectionsSent;
        }

        /// <summary> The the model alert state. </summary>
        /// <param name="account"> The account. </param>
        /// <param name="instrument"> The instrument. </param>
        private void UpdateModelAlertState(string account, InstrumentData instrument)
        {
            // Recreates the model item for the given account and instrument. It is handed to the
            // list at once unless a batch is open or the user typed a price. For example, a
            // price-type change outside a batch pushes it immediately, while an instrument
            // selection defers it to the batch's EndModelUpdate.
            InitModelItem(account, instrument);

            if (!_userChangedPriceManually && !_isUpdatingProperties)
            {
                EndModelUpdate();
            }

            EnableControls();
        }

        /// <summary> Begin model update. </summary>
        private void BeginModelUpdate()
        {
            // Must be paired with EndModelUpdate in a finally block, so the flag is cleared and
            // the item pushed even when the batch throws.
            _isUpdatingProperties = true;
        }

        /// <summary> End model update. </summary>
        private void EndModelUpdate()
        {
            // Expects a model item already created by InitModelItem. An item whose instrument is
            // invalid is not handed to the list, so the list keeps its previous item.
            _isUpdatingProperties = false;

            if(_alertDetailsModelItem.InstrumentData.IsValid)
            {
                _alertDetailsList.TheInstrument = _alertDetailsModelItem;
            }
        }

        /// <summary> Handles the exceptions. </summary>
        /// <param name="exc"> The exception. </param>
        /// <param name="message"> The message. </param>
        private void HandleException(Exception exc, string message)
        {
            // Logs through the shared exception handler and shows the message together with the
            // exception in the info bar.
            ExceptionHandling.HandleException(exc);
            UIMessageUtils.Error(this, UIMessageUtils.DisplayMethod.InfoBar, message, exc);
        }

        /// <summary> Handles the AlertGetCompleted event. </summary>
        private void ProcessAlertGetCompleted(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
        {
            // If this is the first alert callback from the server there is a definite chance the UI is already there and
            // the account selector has already done its job. If its not, we need to wait for it.
            if (_accountFirstTimeSelectedSyncronizer.WaitOne(0, true))
            {
                // The clients array is no longer empty. There is a definite chance the UI has already been built as well.
                ProcessAlertGetCompletedCore(result, alertDefinition, cancelled, error);
            }
            else
            {
                // The UI has not been build yet so wait for it and do the rest from another thread to not slow down the price alerter till it is ready.
                var alertGetCompletedCoreInfo = new AlertGetCompletedCoreInfo(result, alertDefinition, cancelled, error);
                // The callback arguments travel to the pool thread inside one struct, because the
                // wait callback accepts a single state object.
                ThreadPool.QueueUserWorkItem(ProcessAlertGetCompletedCoreInvoke, alertGetCompletedCoreInfo);
            }
        }

        /// <summary> Waits for the UI to build - then calls ProcessAlertGetCompletedCore on the main thread. </summary>
        /// <param name="state">Wait callback's state.</param>
        private void ProcessAlertGetCompletedCoreInvoke(object state)
        {
            try
            {
                // Waits up to ten seconds for the first account selection. The result is not
                // checked, so after a timeout the load continues anyway.
                _accountFirstTimeSelectedSyncronizer.WaitOne(10000, true);

                var alertGetCompletedCoreInfo = (AlertGetCompletedCoreInfo)state;

                // Invoke blocks the pool thread until the core method has finished on the UI
                // thread. The core method catches its own exceptions.
                Invoke(new AlertUpdateCompletedCallback(ProcessAlertGetCompletedCore),
                       alertGetCompletedCoreInfo.Result,
                       alertGetCompletedCoreInfo.AlertDefinition,
                       alertGetCompletedCoreInfo.Cancelled,
                       alertGetCompletedCoreInfo.Error);
            }
            catch( Exception exception )
            {
                HandleException(exception, Strings.ErrorEditingAlert);
            }
        }

        /// <summary>
        /// Called on the main thread and does all the actual work on the Alert Get Completed event
        /// </summary>
        /// <param name="result">Callback result</param>
        /// <param name="alertDefinition">Alert definition</param>
        /// <param name="cancelled">Flag whether the call was cancelled</param>
        /// <param name="error">Exception caused the callback to fail (if any)</param>
        private void ProcessAlertGetCompletedCore(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
        {
            try
            {
                // The get event is shared, so replies for other alert ids are ignored. _loaded is
                // still set by the finally block.
                if (alertDefinition.AlertDefinitionID == _alertDefinitionId)
                {
                    if (!cancelled && error == null)
                    {
                        // A successful reply with an empty trigger condition means the alert no
                        // longer exists, and the else branch handles it as deleted.
                        if (!string.IsNullOrEmpty(alertDefinition.TriggerCondition))
                        {
                            // The clone is taken before any control changes, so it keeps the
                            // server's values for the suspended-state comparison and the recurring
                            // check.
                            _initialAlertDefinition = alertDefinition.Clone();

                            _isSuspended = alertDefinition.State == AlertState.Suspended;

                            if (_priceAlerterCommunication != null)
                            {
                                // Detached after the first usable reply, so later get replies
                                // can't refill the editor.
                                _priceAlerterCommunication.AlertGetCompleted -= PriceAlerterCommunication_AlertGetCompleted;
                            }

                            BaseCondition baseCondition;
                            InstrumentData instrumentData;
                            InstrumentPropertyType instrumentCondition;

                            try
                            {
                                BeginModelUpdate();

                                // can be called only after client info is loaded (which means that the client and subaccount lists are not empty)
                                clientAccountSelector.SetSelectedAccountId(alertDefinition.AccountId, false);

                                // If the stored account can't be selected, the user is warned and
                                // the selector falls back to its default or first account.
                                if (clientAccountSelector.SelectedAccountId != alertDefinition.AccountId)
                                {
                                    UIMessageUtils.Warning(this,
                                        UIMessageUtils.DisplayMethod.InfoBar,
                                        Strings.ErrorOriginalAccountReplaced);

                                    clientAccountSelector.SelectDefaultOrFirstAccount();
                                }

                                baseCondition = Language.ParseExpression(alertDefinition.TriggerCondition);
                                instrumentData = PriceAlerterUtils.GetUsedInstrument(baseCondition);
                                instrumentCondition = Utility.GetConditionValueType(baseCondition);

                                // Marks the loaded threshold as user-set, so the feed can't
                                // replace it. Price types protect the price field, and percent
                                // change protects the percent field.
                                switch (instrumentCondition)
                                {
                                    case InstrumentPropertyType.Bid:
                                    case InstrumentPropertyType.Ask:
                                    case InstrumentPropertyType.Traded:
                                        _userChangedPriceManually = true;
                                        _userChangedPercentManually = false;
                                        break;
                                    case InstrumentPropertyType.PercentChange:
                                        _userChangedPriceManually = false;
                                        _userChangedPercentManually = true;
                                        break;
                                }

                                islInstrument.SetSelectedInstrumentData(instrumentData);

                                FillInstrumentPropertyCombo(instrumentData.Type);
                                UIMessageUtils.SelectComboItemByValue(cbxPriceType, instrumentCondition);
                                UIMessageUtils.SelectComboItemByValue(cbxConditionType, baseCondition.ConditionOperator);

                                // This is to prevent the non-differentiation in ProcessInstrumentSelection() between a new instrument selection
                                //  and the programmatic instrument selection above which will clear the editable price field of the editor.
                                ProcessInstrumentSelection(true, clientAccountSelector.SelectedAccountId);
                            }
                            finally
                            {
                                EndModelUpdate();
                            }

                            // Cleared after the batch, so no feed update overwrites the threshold
                            // written just below.
                            _shouldUpdateValueControl = false;

                            // The loaded value goes into whichever control the property type uses,
                            // under the write guard for the percent control.
                            if (instrumentCondition == InstrumentPropertyType.PercentChange)
                            {
                                try
                                {
                                    _updatingPercentField = true;
                                    percentChangeUpDown.Value = (decimal)baseCondition.Value;
                                }
                                finally
                                {
                                    _updatingPercentField = false;
                                }
                            }
                            else
                            {
                                pudPrice.Price = baseCondition.Value;
                            }

                            // The stored description uses bare "\n" line breaks. They are expanded
                            // for the text box, and SaveAlertDefinition converts them back.
                            txtDescription.Text = alertDefinition.Description.Replace("\n", Environment.NewLine);
                            chkEnabled.Checked = alertDefinition.Enabled;
                            chkIsRecurring.Checked = alertDefinition.IsRecurring;
                            // The stored expiry is snapped to the last second of its day, in the
                            // zone the picker displays.
                            dtpExpiryDate.Value = MakeToDate(alertDefinition.ExpiryDate);

                            // Runs after the value is written, so the price is rounded to the
                            // instrument precision and the correct control is visible.
                            SetPricePrecision(instrumentCondition, instrumentData);

                            Enabled = true;
                            btnOk.Select();
                            btnOk.Focus();
                        }
                        else
                        {
                            // Handlers are detached first, so no further events reach an editor
                            // for a deleted alert.
                            UnsubscribeAll();

                            UIMessageUtils.Warning(this,
                                UIMessageUtils.DisplayMethod.InfoBar,
                                Strings.UnableToEditDeletedAlert);

                            Shell.Notify(this,
                                         new NotifyEventArgs(ClientStationEvent.AlertDeleted,
                                                             new AlertDeletedNotificationInfo(int.MinValue,
                                                                                              AlertDeletedNotificationInfo.NotificationWay.FromDetailsToList)));
                        }
                    }
                    else
                    {
                        // A cancelled call or a server error for this alert is reported with the
                        // editing-error message.
                        HandleException(error, Strings.ErrorEditingAlert);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorEditingAlert);
            }
            finally
            {
                // Set even after an error or a reply for another id, so a later reconnect no
                // longer requests the definition again.
                _loaded = true;
            }
        }

        /// <summary> Handles the ClientsUpdated event </summary>
        private void OnClientsUpdated()
        {
            // After disposal the client information is null, so late callbacks do nothing.
            if (_clientInformation == null)
            {
                return;
            }
            // Detached so that later client refreshes don't rerun InitializeUI through this path.
            _clientInformation.ClientsUpdated -= ClientInformation_ClientsUpdated;

            InitializeUI();
        }

        /// <summary> Handles the AccountsUpdated event </summary>
        private void OnAccountsUpdate()
        {
            if (_clientInformation == null)
            {
                return;
            }
            // Detached so that later account refreshes don't rerun InitializeUI through this path.
            _clientInformation.AccountsUpdated -= ClientInformation_AccountsUpdated;

            InitializeUI();
        }

        /// <summary> Fill the user interface elements. </summary>
        private void InitializeUI()
        {
            //% complete guard against failures in the Accounting event model,
            //% make sure that we have clients and accounts loaded
            if (_clientInformation.Accounts != null && _clientInformation.Accounts.Count == 0)
            {
                return;
            }

            if (_clientInformation.Clients != null && _clientInformation.Clients.Count == 0)
            {
                return;
            }

            // Only the first non-empty call builds the account list. Later calls leave it
            // unchanged.
            _pAAccountList.Initialize(_clientInformation.Accounts);
            clientAccountSelector.ManualSizingRequired += clientAccountSelector_ManualSizingRequired;

            // Rechecked now that the account list may be initialized, because that is one of the
            // conditions for the OK button.
            EnableControls();

            //%BZ-14001
            if (islInstrument.SelectedInstrumentData != null &&
                !clientAccountSelector.SelectedAccount.CanTrade(islInstrument.SelectedInstrumentData.Type))
            {
                // If the selected account can't trade the chosen instrument, the first account in
                // list order that supports its type is selected instead. If no account qualifies,
                // the selection stays as it was.
                foreach (var account in _clientInformation.Accounts)
                {
                    if (IsInstrumentSupported(account, islInstrument.SelectedInstrumentData.Type))
                    {
                        clientAccountSelector.SetSelectedAccount(account);
                        return;
                    }
                }
            }
        }

        /// <summary> Process the account selection. </summary>
        private void ProcessAccountSelection()
        {
            // The selector's client and account become the module's current ones. Incoming price
            // updates are filtered on the account.
            _lastClientId = clientAccountSelector.SelectedClientId;
            _lastSelectedAccountLocal = clientAccountSelector.SelectedAccountId;
            _shouldUpdateValueControl = true;
            // Re-creates the model item for the new account and keeps the chosen price type, with
            // the feed prefill armed.
            AddInstrument(true, _lastSelectedAccountLocal);
            // Signaled on every selection after the model has been updated. That releases an alert
            // reply waiting in ProcessAlertGetCompletedCoreInvoke.
            _accountFirstTimeSelectedSyncronizer.Set();
            EnableControls();
            // Marks the account control with an error when the new account can't trade the current
            // instrument, and clears the mark otherwise.
            ValidateSelectedAccountAgainstInstrument();
        }

        private void clientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // One-shot handler. It detaches itself first, and the flag below also stops a second
            // run.
            clientAccountSelector.ManualSizingRequired -= clientAccountSelector_ManualSizingRequired;

            if (_clientInformation == null)
            {
                return;
            }

            if (_accountSelectorInitialized)
            {
                return;
            }
            _accountSelectorInitialized = true;

            // The selector label is aligned with the instrument label plus four pixels. The
            // selector takes the rest of its maximum width to the right of that label.
            clientAccountSelector.SetLabelWidth(_lbInstrument.Width + 4);
            clientAccountSelector.SetSelectorWidth(clientAccountSelector.MaximumSize.Width - _lbInstrument.Bounds.Right);

            ModulePreferredSize = new ModuleSize(Width, pnlAccount.Height + panelMain.Height + pnlButtons.Height);
        }

        /// <summary> Process instrument selection. </summary>
        /// <param name="preservePriceType"> true = preserve price type. </param>
        /// <param name="newAccountId"> The account id. </param>
        private void ProcessInstrumentSelection(bool preservePriceType, string newAccountId)
        {
            // The old threshold is cleared before the precision is applied, so an earlier
            // instrument's price is not rounded into the new one.
            ResetPriceField();
            SetPricePrecision();

            // When preservePriceType is false, the price-type combo is refilled for the new
            // instrument's type.
            AddInstrument(preservePriceType, newAccountId);

            ValidateSelectedAccountAgainstInstrument();
        }

        /// <summary> Process SelectedIndex change on the instrument list box </summary>
        private void ProcessInstrumentSelected()
        {
            // OK is disabled until EnableControls reevaluates. Passing false refills the
            // price-type combo for the new instrument.
            btnOk.Enabled = false;
            _shouldUpdateValueControl = true;

            ProcessInstrumentSelection(false, clientAccountSelector.SelectedAccountId);
        }

        /// <summary> Process instrument price type changed. </summary>
        private void ProcessPriceTypeChange()
        {
            // Nothing happens before an instrument is selected. Combo changes made during filling
            // arrive here too.
            if (_currentInstrument == null)
            {
                return;
            }
            _shouldUpdateValueControl = true;

            // A new model item for the same instrument and account follows the price-type change.
            // With _shouldUpdateValueControl set, the next tick can prefill the new price type's
            // value.
            UpdateModelAlertState(clientAccountSelector.SelectedAccountId, _currentInstrument);

            SetPricePrecision();
        }

        #region Lightstreamer Events

        /// <summary> Lightstreamer complete event hander. Recieves price update. </summary>
        private void UpdateControlsOnDataFeedEvent(ItemUpdatedEventArgs<InstrumentPriceSubscriptionModelItem> e)
        {
            // Updates are accepted only for the current instrument object and the selected
            // account. Updates for earlier selections that are still arriving are ignored.
            if (e == null ||
                e.UpdatedItem == null ||
                ((PriceSubscriptionModelItem)e.UpdatedItem).InstrumentData != _currentInstrument ||
                ((PriceSubscriptionModelItem)e.UpdatedItem).AccountID != _lastSelectedAccountLocal)
            {
                return;
            }

            // Any accepted tick reevaluates the OK button, which also depends on the connection
            // status.
            EnableControls();

            if (_shouldUpdateValueControl)
            {
                var characteristicValue = GetInstrumentPropertyValue(e);

                switch (SelectedInstrumentPropertyType)
                {
                    case InstrumentPropertyType.Bid:
                    case InstrumentPropertyType.Ask:
                    case InstrumentPropertyType.Traded:

                        // A price tick fills the field only when it is a positive number and the
                        // user hasn't typed a price. A NaN or zero tick leaves the flag set, so
                        // the next tick tries again.
                        if (!double.IsNaN(characteristicValue) &&
                            characteristicValue > 0 &&
                            !_userChangedPriceManually)
                        {
                            pudPrice.Price = characteristicValue;
                            _shouldUpdateValueControl = false;
                        }
                        break;

                    case InstrumentPropertyType.PercentChange:

                        // A percent change may be zero or negative, so only NaN and a user edit
                        // block the prefill.
                        if (!double.IsNaN(characteristicValue) &&
                            !_userChangedPercentManually)
                        {
                            // Casting a double outside the decimal range throws OverflowException,
                            // so the range is checked first.
                            if (Convert.ToDouble(decimal.MinValue) <= characteristicValue &&
                                characteristicValue <= Convert.ToDouble(decimal.MaxValue))
                            {
                                try
                                {
                                    _updatingPercentField = true;
                                    percentChangeUpDown.Value = (decimal)characteristicValue;
                                }
                                finally
                                {
                                    _updatingPercentField = false;
                                }
                                _shouldUpdateValueControl = false;
                            }
                            else
                            {
                                ClientStation.Log.Debug(
                                    $"The double number obtained for percent change value is out of bounds for the decimal number type. Value: {characteristicValue}.");

                                // An out-of-range value writes zero but leaves the prefill flag
                                // set, so a later valid tick can still fill in the real value.
                                try
                                {
                                    _updatingPercentField = true;
                                    percentChangeUpDown.Value = 0.0M;
                                }
                                finally
                                {
                                    _updatingPercentField = false;
                                }
                            }
                        }
                        break;
                }
            }
        }
        #endregion Lightstreamer Events

        /// <summary> Enable controls. </summary>
        private void EnableControls()
        {
            // The instrument selector stays disabled until the account list has been initialized.
            islInstrument.Enabled = _pAAccountList.IsInitialized;

            // All four conditions must hold: an instrument is selected, the management service is
            // online, the account list is initialized, and an account is selected.
            btnOk.Enabled = islInstrument.SelectedInstrumentData != null &&
                            _priceAlerterCommunication.ConnectionStatus == ConnectionStatus.Online &&
                             _pAAccountList.IsInitialized &&
                             clientAccountSelector.SelectedAccountId != null;
        }

        /// <summary> Gets the instrument characteristic value. </summary>
        /// <param name="e"> The event args. </param>
        /// <returns>
        /// <para>The instrument characteristic value or NaN if not found.</para>
        /// </returns>
        private double GetInstrumentPropertyValue(ItemUpdatedEventArgs<InstrumentPriceSubscriptionModelItem> e)
        {
            // Returns NaN when the update has no price or the chosen field is not valid. The
            // caller treats NaN as "don't prefill".
            var result = double.NaN;

            var updatedItem = (AlertDetailsModelItem)e.UpdatedItem;

            if (updatedItem != null &&
                updatedItem.CurrentInstrumentPrice != null)
            {
                switch (SelectedInstrumentPropertyType)
                {
                    case InstrumentPropertyType.Ask:

                        if (updatedItem.CurrentInstrumentPrice.Ask.IsValidValue)
                        {
                            result = updatedItem.CurrentInstrumentPrice.Ask.Value;
                        }
                        break;

                    case InstrumentPropertyType.Bid:

                        if (updatedItem.CurrentInstrumentPrice.Bid.IsValidValue)
                        {
                            result = updatedItem.CurrentInstrumentPrice.Bid.Value;
                        }
                        break;

                    // Traded uses the last traded price for instruments outside
                    // AllMTS2Instruments, and the bid for instruments inside that group.
                    case InstrumentPropertyType.Traded:

                        // Pick up Bid as Traded for SPOT instruments.
                        if ((updatedItem.InstrumentData.Type & InstrumentTypes.AllMTS2Instruments) == InstrumentTypes.None)
                        {
                            if (updatedItem.CurrentInstrumentPrice.LastTraded.IsValidValue)
                            {
                                result = updatedItem.CurrentInstrumentPrice.LastTraded.Value;
                            }
                        }
                        else
                        {
                            if (updatedItem.CurrentInstrumentPrice.Bid.IsValidValue)
                            {
                                result = updatedItem.CurrentInstrumentPrice.Bid.Value;
                            }
                        }
                        break;

                    case InstrumentPropertyType.PercentChange:

                        // The percent change is taken as delivered, with no validity check. The
                        // caller filters NaN and out-of-range values.
                        result = updatedItem.CurrentInstrumentPrice.PercentChanged;
                        break;
                }
            }
            return result;
        }

        /// <summary> Add the instruments for the selected instrument list item. </summary>
        /// <param name="preservePriceType"> true = preserve the current price type. </param>
        private void AddInstrument(bool preservePriceType, string newAccountId)
        {
            // Does nothing when the selector is empty, so the current instrument and model item
            // stay as they were.
            if (islInstrument.SelectedInstrumentData != null)
            {
                _currentInstrument = islInstrument.SelectedInstrumentData;

                // The model item is updated before the type check, so an instrument that fails the
                // check below still becomes the current instrument.
                UpdateModelAlertState(newAccountId, _currentInstrument);

                // For an unsupported type, the warning is shown and the price-type combo and
                // precision are left unchanged.
                if ((_currentInstrument.Type & AllowedInstrumentTypes) == InstrumentTypes.None)
                {
                    UIMessageUtils.Warning(this, UIMessageUtils.DisplayMethod.InfoBar, Strings.ErrorUnsupportedInstrumentType);
                    return;
                }

                // Clears any earlier warning, such as an unsupported-type message, once a
                // supported instrument is in place.
                UIMessageUtils.ResetMessage(this, UIMessageUtils.DisplayMethod.InfoBar);

                if (!preservePriceType)
                {
                    FillInstrumentPropertyCombo(islInstrument.SelectedInstrumentData.Type);
                }
                if (cbxPriceType.SelectedItem != null)
                {
                    // Applies the instrument precision for the price type that is now selected,
                    // whether it was kept or newly defaulted.
                    SetPricePrecision((InstrumentPropertyType)((ListItem)cbxPriceType.SelectedItem).Value, islInstrument.SelectedInstrumentData);
                }
            }
        }

        /// <summary> Fill condition type combo box. </summary>
        private void FillConditionTypeCombo()
        {
            // Only two operators are offered, and greater-or-equal is the default.
            cbxConditionType.Items.Clear();
            cbxConditionType.Items.Add(new ListItem(Strings.EnumOperatorGreaterOrEqual, Language.Operator.GreaterOrEqual));
            cbxConditionType.Items.Add(new ListItem(Strings.EnumOperatorLessOrEqual, Language.Operator.LessOrEqual));
            // SaveAlertDefinition casts the selected item's value to Language.Operator, so this
            // combo must always have a selection.
            cbxConditionType.SelectedIndex = 0;
        }

        /// <summary> Fill instrument property combo box. </summary>
        private void FillInstrumentPropertyCombo(InstrumentTypes instrumentTypes)
        {
            // The combo is rebuilt from what the instrument type supports, in a fixed order: Bid,
            // Ask, Traded, then percent change.
            var instrumentType = PriceAlerterUtils.GetInstrumentType(instrumentTypes);
            cbxPriceType.Items.Clear();

            if (PriceAlerterUtils.IsBidAskSupported(instrumentType))
            {
                cbxPriceType.Items.Add(new ListItem(Strings.EnumPriceTypeBid, InstrumentPropertyType.Bid));
                cbxPriceType.Items.Add(new ListItem(Strings.EnumPriceTypeAsk, InstrumentPropertyType.Ask));
            }

            if (PriceAlerterUtils.IsTradedSupported(instrumentType))
            {
                cbxPriceType.Items.Add(new ListItem(Strings.EnumPriceTypeTraded, InstrumentPropertyType.Traded));
            }

            if (PriceAlerterUtils.IsPercentChangeSupported(instrumentType))
            {
                cbxPriceType.Items.Add(new ListItem(Strings.EnumPriceTypePercentChange, InstrumentPropertyType.PercentChange));
            }

            // The first supported entry becomes the default. If nothing is supported the combo
            // stays empty, and ValidatePriceType then blocks saving.
            if (cbxPriceType.Items.Count > 0)
            {
                cbxPriceType.SelectedIndex = 0;
            }
        }

        /// <summary> Processes the locale changed. </summary>
        private void ProcessLocaleChanged()
        {
            // The field is reassigned to the control returned by RecreateNumericUpDown, so later
            // code works on that instance.
            pudPrice = UIMessageUtils.RecreateNumericUpDown(pudPrice);
        }

        private bool ValidateExpiryDate()
        {
            var res = true;
            bool isDateInPast;
            // The picker value is compared in the zone it is shown in. For example, in UTC display
            // mode a value of 23:59:59 today is valid at 10:00 UTC and past at the next midnight.
            if (ClientStation.Shell.Settings.DisplayDateTimeInLocalZone)
            {
                isDateInPast = DateTime.Now > DateTime.SpecifyKind(dtpExpiryDate.Value, DateTimeKind.Local);
            }
            else
            {
                isDateInPast = DateTime.UtcNow > DateTime.SpecifyKind(dtpExpiryDate.Value, DateTimeKind.Utc);
            }
            if (isDateInPast)
            {
                // Besides returning false, the check marks the picker and moves focus to it.
                eprMain.SetError(dtpExpiryDate, Strings.ExpireDateIsLessThenCurrent);
                dtpExpiryDate.Focus();
                res = false;
            }

            return res;
        }

        /// <summary> Validate the instrument price. </summary>
        private bool ValidatePrice()
        {
            var res = true;
            // A negative price fails only for price-based types; percent change may be negative.
            // On failure the field is cleared and the feed prefill is armed again, so a valid
            // market price can refill it.
            if (pudPrice.Price < 0 && cbxPriceType.Items.Count > 0 && SelectedInstrumentPropertyType != InstrumentPropertyType.PercentChange)
            {
                ResetPriceField();
                _shouldUpdateValueControl = true;
                UpdateModelAlertState(clientAccountSelector.SelectedAccountId, _currentInstrument);
                res = false;
            }
            return res;
        }

        /// <summary> Validate the instrument type. </summary>
        private bool ValidatePriceType()
        {
            var res = true;
            // An empty price-type combo means the instrument is missing or supports no price type,
            // so the error is shown on the instrument selector.
            if (cbxPriceType.Items.Count <= 0)
            {
                eprMain.SetError(islInstrument, Strings.InstrumentIsInvalidOrNotSelected);
                islInstrument.Focus();
                res = false;
            }
            return res;
        }

        /// <summary> Validate the selected account against the selected instrument. </summary>
        private bool ValidateSelectedAccountAgainstInstrument()
        {
            var res = true;
            // The check passes when no instrument has been chosen yet. On success the account
            // error mark is cleared.
            if (_currentInstrument != null && !IsInstrumentSupported(clientAccountSelector.SelectedAccount, _currentInstrument.Type))
            {
                clientAccountSelector.SetErrorOnAccountControl(eprMain, Strings.ErrorInstrumentIsNotSupportedByAccount,
                                                               ErrorIconAlignment.MiddleLeft, 0);
                clientAccountSelector.Focus();
                res = false;
            }
            else
            {
                clientAccountSelector.SetErrorOnAccountControl(eprMain, string.Empty, ErrorIconAlignment.MiddleLeft, 0);
            }
            return res;
        }

        /// <summary> Determines whether the instrument type is supported by the account. </summary>
        /// <param name="account">The account.</param>
        /// <param name="instrumentTypes">The instrument types.</param>
        /// <returns>
        ///         <c>true</c> if the instrument type is supported by the account; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsInstrumentSupported(Account account, InstrumentTypes instrumentTypes)
        {
            // If the instrument type is not supported by the account, we are done.
            var intersect = instrumentTypes & account.LegalInstrumentTypes;

            // Only the overlapping types are checked. For example, an instrument with flags A|B on
            // an account allowing only B is accepted when the account can trade B. With no overlap
            // the result is false.
            return intersect != InstrumentTypes.None && account.CanTrade(intersect);
        }

        /// <summary> Validate the entire data of the add or edit dialog. </summary>
        private bool ValidateEditor()
        {
            var res = true;

            // The checks stop at the first failure, so at most one new error is marked per save
            // attempt. The order is expiry, price, price type, then account.
            if( !ValidateExpiryDate() )
            {
                res = false;
            }
            else if( !ValidatePrice() )
            {
                res = false;
            }
            else if( !ValidatePriceType() )
            {
                res = false;
            }
            else if (!ValidateSelectedAccountAgainstInstrument())
            {
                res = false;
            }

            return res;
        }

        /// <summary> Initializes the price alerter details. </summary>
        private void InitPriceAlerterDetails()
        {
            // The default expiry is seven days ahead, moved to the last second of that day in the
            // zone the picker uses.
            dtpExpiryDate.Value = MakeToDate(DateTime.UtcNow.AddDays(7));
            dtpExpiryDate.Format = DateTimePickerFormat.Custom;
            dtpExpiryDate.CustomFormat = Formatting.GetDateTimePickerCustomFormat();

            FillConditionTypeCombo();
        }

        /// <summary> Start the definition request. </summary>
        /// <param name="alertDefinitionId"> The alert definition id. </param>
        private void LoadAlertDefinition(int alertDefinitionId)
        {
            try
            {
                // The module stays disabled until the reply arrives. The handler is attached
                // before the request, so a fast reply is not missed.
                Enabled = false;
                _priceAlerterCommunication.AlertGetCompleted += PriceAlerterCommunication_AlertGetCompleted;
                _priceAlerterCommunication.GetAlertDefinitionByID(alertDefinitionId);
            }
            catch (Exception exception)
            {
                HandleException(exception, Strings.ErrorEditingAlert);
            }
        }

        /// <summary> Save alert definition. </summary>
        private void SaveAlertDefinition()
        {
            if (ValidateEditor() && islInstrument.SelectedInstrumentData != null)
            {
                // Both combos hold ListItems whose Value is the enum value, so the casts depend on
                // the combos being filled as above.
                var conditionOperator = (Language.Operator)((ListItem)cbxConditionType.SelectedItem).Value;
                var priceType = (InstrumentPropertyType)((ListItem)cbxPriceType.SelectedItem).Value;

                // The price field supplies the threshold for Bid, Ask and Traded. For percent
                // change it is replaced by the percent control's value.
                var conditionValue = pudPrice.Price;
                var priceTypeEnum = GetInstrumentPriceTypeByPropertyType(priceType);
                // Bid and Ask map to the tick function with their own price type. Traded and
                // percent change map to their own functions.
                var instrumentFunction = GetInstrumentFunctionByPropertyType(priceType);

                if (priceType == InstrumentPropertyType.PercentChange)
                {
                    conditionValue = decimal.ToDouble(percentChangeUpDown.Value);
                }

                // The expression combines the instrument's identifier, its reduced instrument
                // type, the price type, the function, the operator and the threshold.
                var triggerCondition = Language.ConstructExpression(islInstrument.SelectedInstrumentData.Uic,
                                                                 (int)PriceAlerterUtils.GetInstrumentType(islInstrument.SelectedInstrumentData.Type),
                                                                 priceTypeEnum, instrumentFunction, conditionOperator, conditionValue);

                // For an update, the id comes from _alertDefinitionId. For a new alert, that is
                // zero.
                _alertDefinition = new AlertDefinition
                {
                    AlertDefinitionID = _alertDefinitionId,
                    AccountId = clientAccountSelector.SelectedAccountId,
                    TriggerCondition = triggerCondition,
                    UserID = ServerConnection.UserId,
                    ClientId = ServerConnection.ClientId,
                    Description = txtDescription.Text.Trim().Replace(Environment.NewLine, "\n"),
                    State = chkEnabled.Checked ? AlertState.Enabled : AlertState.Disabled,
                    IsRecurring = chkIsRecurring.Checked,
                    ExpiryDate = GetExpiryDate()
                };

                // If the alert was suspended and the user left it enabled without changing any
                // important field, the state sent is Suspended instead of Enabled. For a new alert
                // _isSuspended is false, so the comparison is never reached.
                lock( _synchronizationObject )
                {
                    if( _isSuspended &&
                        _initialAlertDefinition.AreImportantFieldsEqual( _alertDefinition ) &&
                        _alertDefinition.State == AlertState.Enabled )
                    {
                        _alertDefinition.State = AlertState.Suspended;
                    }
                }

                // The module stays disabled until the add or update reply. The matching handler
                // re-enables it or closes the module.
                Enabled = false;

                // The reply handler is attached before the request is sent, so a fast completion
                // is not missed.
                if (_alertDefinitionId > 0)
                {
                    _priceAlerterCommunication.AlertUpdated += PriceAlerterCommunication_AlertUpdated;
                    _priceAlerterCommunication.UpdateAlertDefinition(_alertDefinition);
                }
                else
                {
                    _priceAlerterCommunication.AlertAdded += PriceAlerterCommunication_AlertAdded;
                    _priceAlerterCommunication.AddAlertDefinition(_alertDefinition);
                }
            }
        }

        /// <summary> Sets the price precision on the numeric up down controller. </summary>
        private void SetPricePrecision(InstrumentPropertyType price, InstrumentData instrumentData)
        {
            // Defaults to a step of 1 when the instrument gives no usable precision.
            var increment = 1.0;

            if (instrumentData != null)
            {
                // For percent change only the percent control is shown and enabled. Every other
                // price type shows the price control instead.
                if (price == InstrumentPropertyType.PercentChange)
                {
                    pudPrice.Visible = false;
                    pudPrice.Enabled = false;
                    percentChangeUpDown.Visible = true;
                    percentChangeUpDown.Enabled = true;
                }
                else
                {
                    pudPrice.Visible = true;
                    pudPrice.Enabled = true;
                    percentChangeUpDown.Visible = false;
                    percentChangeUpDown.Enabled = false;

                    var instrumentPrecision = UIMessageUtils.GetInstrumentPrecision(instrumentData);

                    // A non-negative precision sets the decimals and step directly. For example,
                    // precision 4 gives a step of 0.0001 and rounds 1.234567 to 1.2346.
                    if (instrumentPrecision >= 0)
                    {
                        increment = Math.Pow(10, -instrumentPrecision);
                    }

                    if (instrumentPrecision >= 0)
                    {
                        pudPrice.Decimals = instrumentPrecision;
                        pudPrice.Increment = increment;
                        pudPrice.Price = Math.Round(pudPrice.Price, instrumentPrecision);
                    }
                    else
                    {
                        // A negative precision leaves the price control setup to
                        // SetupPriceUpDownData.
                        UIHelper.SetupPriceUpDownData(pudPrice, instrumentData, false);
                    }

                    // A NaN or negative price left after rounding or setup is reset to a formatted
                    // zero.
                    if (double.IsNaN(pudPrice.Price) || pudPrice.Price < 0)
                    {
                        ResetPriceField();
                    }
                }
            }
        }

        /// <summary> Sets the price precision on the numeric up down controller. </summary>
        private void SetPricePrecision()
        {
            // Does nothing until both an instrument and a price type are selected.
            var listItem = (ListItem)cbxPriceType.SelectedItem;

            if (islInstrument.SelectedInstrumentData != null && listItem != null)
            {
                var price = (InstrumentPropertyType)listItem.Value;
                SetPricePrecision(price, islInstrument.SelectedInstrumentData);
            }
        }

        /// <summary> Handles the Alert deleted event </summary>
        private void ProcessShellNotification(NotifyEventArgs e)
        {
            if (e.EventType == ClientStationEvent.AlertDeleted)
            {
                var alertDeleted = e.Data as AlertDeletedNotificationInfo;

                // Only notices for this editor's alert id are handled. A new alert with id zero
                // ignores them unless a notice carries zero.
                if (alertDeleted != null && alertDeleted.AlertDefinitionID == _alertDefinitionId)
                {
                    switch (alertDeleted.Direction)
                    {
                        case AlertDeletedNotificationInfo.NotificationWay.FromListToDetails:
                        case AlertDeletedNotificationInfo.NotificationWay.FromServerToAllTriggered:
                            // A triggered or list-deleted alert closes the editor only when it was
                            // not recurring. A recurring alert stays open for editing.
                            if (!_initialAlertDefinition.IsRecurring)
                            {
                                // Shell events are detached before closing, so the module gets no
                                // further notices while it shuts down.
                                Shell.LocaleChanged -= Shell_LocaleChanged;
                                Shell.Notification -= Shell_Notification;
                                ShellKillMe();
                            }
                            break;
                        case AlertDeletedNotificationInfo.NotificationWay.FromServerToAllExpired:
                        case AlertDeletedNotificationInfo.NotificationWay.FromServerToAllDeleted:
                            Shell.LocaleChanged -= Shell_LocaleChanged;
                            Shell.Notification -= Shell_Notification;
                            ShellKillMe();
                            break;
                        case AlertDeletedNotificationInfo.NotificationWay.FromServerToAllDisableDueToError:
                            // When the server disables the alert after an error, the Active box is
                            // unchecked and the user is warned. The editor stays open.
                            chkEnabled.Checked = false;
                            UIMessageUtils.Warning(this,
                                UIMessageUtils.DisplayMethod.InfoBar,
                                Strings.AlertWasDisabled1,
                                ContactPointTypes.DalnezaSupportTeam | ContactPointTypes.PriceAlertTeam );
                            break;
                    }
                }

                // Suspend notices are examined only inside this AlertDeleted branch. When the id
                // matches, the flag is updated under the lock shared with SaveAlertDefinition.
                var alertSuspended = e.Data as AlertSuspendedNotificationInfo;
                if (alertSuspended != null && _alertDefinitionId == alertSuspended.AlertDefinitionID)
                {
                    lock( _synchronizationObject )
                    {
                        _isSuspended = alertSuspended.IsSuspended;
                    }
                }
            }
        }

        /// <summary> Resets the price field. </summary>
        private void ResetPriceField()
        {
            // The zero text follows the control's decimals. For example, 3 decimals gives "0.000",
            // 0 gives "0", and a negative count uses the special literal below.
            var price = string.Empty;
            if (pudPrice.Decimals < 0)
            {
                price = "0\'00";
            }
            else if (pudPrice.Decimals == 0)
            {
                //% complete BZ#3138 visutal error due to wrong default value format
                price = "0";
            }
            else
            {
                price = 0.0.ToString("0." + new String('0', pudPrice.Decimals));
            }

            try
            {
                // Both the text and the numeric value are set while the flag is raised, so
                // pudPrice_PriceSelected doesn't mark the reset as a manual edit.
                _resettingPriceField = true;
                pudPrice.Text = price;
                pudPrice.Price = 0;
            }
            finally
            {
                _resettingPriceField = false;
            }
        }

        /// <summary> UI actions needed after the login status changed. </summary>
        private void ConnectionStatusChangedUIActions(ConnectionStatus connectionStatus, string serviceMethodName)
        {
            try
            {
                // Shows the availability message for the service method in the info bar before the
                // controls are enabled or disabled.
                UIMessageUtils.ReportServerAvailability(this, connectionStatus, serviceMethodName);

                // The module as a whole is enabled again. Offline, only the main panel and OK are
                // disabled, and Cancel stays usable.
                Enabled = true;
                panelMain.Enabled = (connectionStatus == ConnectionStatus.Online);
                btnOk.Enabled = panelMain.Enabled;
                btnCancel.Enabled = true;
            }
            catch( Exception exception )
            {
                HandleException(exception, Strings.ErrorCommonInternal);
            }
        }

        private DateTime GetExpiryDate()
        {
            // Converts the picker value to UTC for the server. For example, in local mode at
            // UTC+2, 23:59:59 becomes 21:59:59 UTC; in UTC mode the value is just marked as UTC.
            var expiryDate = dtpExpiryDate.Value;
            if (Shell.Settings.DisplayDateTimeInLocalZone)
            {
                expiryDate = DateTime.SpecifyKind(expiryDate, DateTimeKind.Local).ToUniversalTime();
            }
            else
            {
                expiryDate = DateTime.SpecifyKind(expiryDate, DateTimeKind.Utc);
            }
            return expiryDate;
        }

        private string GetExpiryCaption()
        {
            // The caption follows the same setting that ValidateExpiryDate, GetExpiryDate and
            // MakeToDate use.
            if (!Shell.Settings.DisplayDateTimeInLocalZone)
            {
                return Strings.CaptionExpiryUTC;
            }
            return Strings.CaptionExpiryLocal;
        }

        private static DateTime MakeToDate(DateTime dateTime)
        {
            // Requires a UTC input. The result is the last second of that day, in local or UTC
            // terms depending on the display setting.
            DateTimeHelper.AssertionCheck.IsUtcKind(dateTime);
            DateTime maxDateTime;
            if (ClientStation.Shell.Settings.DisplayDateTimeInLocalZone)
            {
                // In local mode the instant is converted first and then truncated. For example,
                // 22:30 UTC at UTC+2 falls on the next local day, so the result is 23:59:59 local
                // on that day.
                var localDateTime = dateTime.ToLocalTime();
                localDateTime = localDateTime.Date;
                // To get the last second of the day selected
                localDateTime += TimeSpan.FromDays(1); // to get the first second of the next day
                maxDateTime = DateTime.SpecifyKind( localDateTime - TimeSpan.FromSeconds(1), DateTimeKind.Local );
            }
            else
            {
                // In UTC mode the day is taken as is. For example, 14:30 UTC becomes 23:59:59 UTC
                // on the same day.
                var utcDateTime = dateTime.Date;
                // To get the last second of the day selected
                utcDateTime += TimeSpan.FromDays(1); // to get the first second of the next day
                maxDateTime = DateTime.SpecifyKind( utcDateTime - TimeSpan.FromSeconds(1), DateTimeKind.Utc );
            }
            return maxDateTime;
        }

        private static Language.InstrumentFunction GetInstrumentFunctionByPropertyType(InstrumentPropertyType instrumentPropertyType)
        {
            // Bid and Ask, and any other value, fall through to the tick function.
            var instrumentFunction = Language.InstrumentFunction.Tick;
            switch (instrumentPropertyType)
            {
                case InstrumentPropertyType.Traded:
                    instrumentFunction = Language.InstrumentFunction.Traded;
                    break;
                case InstrumentPropertyType.PercentChange:
                    instrumentFunction = Language.InstrumentFunction.PercentChange;
                    break;
            }

            return instrumentFunction;
        }

        private static Language.PriceType GetInstrumentPriceTypeByPropertyType(InstrumentPropertyType instrumentPropertyType)
        {
            // Ask is the fallback, so Traded and percent change are also sent with the Ask price
            // type.
            var priceTypeEnum = Language.PriceType.Ask;
            switch (instrumentPropertyType)
            {
                case InstrumentPropertyType.Bid:
                    priceTypeEnum = Language.PriceType.Bid;
                    break;
                case InstrumentPropertyType.Ask:
                    priceTypeEnum = Language.PriceType.Ask;
                    break;
            }

            return priceTypeEnum;
        }

        #endregion Methods

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriceAlerterDetails));
            _lbInstrument = new System.Windows.Forms.Label();
            _lbType = new System.Windows.Forms.Label();
            _lbCondition = new System.Windows.Forms.Label();
            _lbPrice = new System.Windows.Forms.Label();
            _lbComment = new System.Windows.Forms.Label();
            cbxPriceType = new System.Windows.Forms.ComboBox();
            cbxConditionType = new System.Windows.Forms.ComboBox();
            txtDescription = new System.Windows.Forms.TextBox();
            chkEnabled = new System.Windows.Forms.CheckBox();
            chkIsRecurring = new System.Windows.Forms.CheckBox();
            _lbExpiryDate = new System.Windows.Forms.Label();
            dtpExpiryDate = new System.Windows.Forms.DateTimePicker();
            islInstrument = new InstrumentSelectorSingle();
            pudPrice = new PriceUpDown();
            eprMain = new System.Windows.Forms.ErrorProvider(components);
            percentChangeUpDown = new System.Windows.Forms.NumericUpDown();
            clientAccountSelector = new ClientAccountSelector();
            colorProvider = new ColorProvider(components);
            panelMain = new System.Windows.Forms.Panel();
            pnlAccount = new System.Windows.Forms.Panel();
            pnlButtons = new System.Windows.Forms.Panel();
            btnCancel = new System.Windows.Forms.Button();
            btnOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(eprMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(percentChangeUpDown)).BeginInit();
            panelMain.SuspendLayout();
            pnlAccount.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // _lbInstrument
            // 
            resources.ApplyResources(_lbInstrument, "_lbInstrument");
            _lbInstrument.Name = "_lbInstrument";
            _lbInstrument.Tag = "Instrument";
            // 
            // _lbType
            // 
            resources.ApplyResources(_lbType, "_lbType");
            _lbType.Name = "_lbType";
            _lbType.Tag = "PriceType";
            // 
            // _lbCondition
            // 
            resources.ApplyResources(_lbCondition, "_lbCondition");
            _lbCondition.Name = "_lbCondition";
            _lbCondition.Tag = "Condition";
            // 
            // _lbPrice
            // 
            resources.ApplyResources(_lbPrice, "_lbPrice");
            _lbPrice.Name = "_lbPrice";
            _lbPrice.Tag = "AlertPrice";
            // 
            // _lbComment
            // 
            resources.ApplyResources(_lbComment, "_lbComment");
            _lbComment.Name = "_lbComment";
            _lbComment.Tag = "Comment";
            // 
            // cbxPriceType
            // 
            cbxPriceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbxPriceType.FormattingEnabled = true;
            eprMain.SetIconAlignment(cbxPriceType, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbxPriceType.IconAlignment"))));
            resources.ApplyResources(cbxPriceType, "cbxPriceType");
            cbxPriceType.Name = "cbxPriceType";
            cbxPriceType.SelectedIndexChanged += new System.EventHandler(cbxPriceType_SelectedIndexChanged);
            // 
            // cbxConditionType
            // 
            cbxConditionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cbxConditionType.FormattingEnabled = true;
            eprMain.SetIconAlignment(cbxConditionType, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbxConditionType.IconAlignment"))));
            resources.ApplyResources(cbxConditionType, "cbxConditionType");
            cbxConditionType.Name = "cbxConditionType";
            // 
            // txtDescription
            // 
            txtDescription.AcceptsReturn = true;
            eprMain.SetIconAlignment(txtDescription, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("txtDescription.IconAlignment"))));
            resources.ApplyResources(txtDescription, "txtDescription");
            txtDescription.Name = "txtDescription";
            txtDescription.KeyDown += new System.Windows.Forms.KeyEventHandler(txtDescription_KeyDown);
            // 
            // chkEnabled
            // 
            chkEnabled.Checked = true;
            chkEnabled.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(chkEnabled, "chkEnabled");
            chkEnabled.Name = "chkEnabled";
            chkEnabled.Tag = "Active";
            chkEnabled.UseVisualStyleBackColor = true;
            // 
            // chkIsRecurring
            // 
            resources.ApplyResources(chkIsRecurring, "chkIsRecurring");
            chkIsRecurring.Name = "chkIsRecurring";
            chkIsRecurring.Tag = "Repeat";
            chkIsRecurring.UseVisualStyleBackColor = true;
            // 
            // _lbExpiryDate
            // 
            resources.ApplyResources(_lbExpiryDate, "_lbExpiryDate");
            _lbExpiryDate.Name = "_lbExpiryDate";
            _lbExpiryDate.Tag = "ExpiryDate";
            // 
            // dtpExpiryDate
            // 
            dtpExpiryDate.CausesValidation = false;
            eprMain.SetIconAlignment(dtpExpiryDate, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("dtpExpiryDate.IconAlignment"))));
            resources.ApplyResources(dtpExpiryDate, "dtpExpiryDate");
            dtpExpiryDate.Name = "dtpExpiryDate";
            dtpExpiryDate.ValueChanged += new System.EventHandler(dtpExpiryDate_ValueChanged);
            // 
            // islInstrument
            // 
            islInstrument.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(islInstrument, "islInstrument");
            eprMain.SetIconAlignment(islInstrument, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("islInstrument.IconAlignment"))));
            islInstrument.Name = "islInstrument";
            islInstrument.SelectorFont = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            islInstrument.ShowItemDescription = true;
            islInstrument.ToolTipProvider = ModuleToolTip;
            islInstrument.InstrumentSelected += new System.ComponentModel.CancelEventHandler(islInstrument_InstrumentSelected);
            // 
            // pudPrice
            // 
            eprMain.SetIconAlignment(pudPrice, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("pudPrice.IconAlignment"))));
            resources.ApplyResources(pudPrice, "pudPrice");
            pudPrice.Name = "pudPrice";
            pudPrice.PriceSelected += new System.EventHandler(pudPrice_PriceSelected);
            // 
            // eprMain
            // 
            eprMain.ContainerControl = this;
            // 
            // percentChangeUpDown
            // 
            percentChangeUpDown.BackColor = System.Drawing.SystemColors.Window;
            percentChangeUpDown.DecimalPlaces = 2;
            resources.ApplyResources(percentChangeUpDown, "percentChangeUpDown");
            eprMain.SetIconAlignment(percentChangeUpDown, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("percentChangeUpDown.IconAlignment"))));
            percentChangeUpDown.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            percentChangeUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            percentChangeUpDown.Minimum = new decimal(new int[] { 10000, 0, 0, -2147483648 });
            percentChangeUpDown.Name = "percentChangeUpDown";
            percentChangeUpDown.ValueChanged += new System.EventHandler(percentChangeUpDown_ValueChanged);
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(clientAccountSelector, "clientAccountSelector");
            clientAccountSelector.AutoSwitchToDoubleRows = true;
            clientAccountSelector.BackColor = System.Drawing.Color.Transparent;
            clientAccountSelector.EnableAllClientsSelection = true;
            clientAccountSelector.AccountSelectorToolTipProvider = ModuleToolTip;
            clientAccountSelector.ClientSelectorToolTipProvider = ModuleToolTip;
            clientAccountSelector.Name = "clientAccountSelector";
            clientAccountSelector.AccountSelected += new System.EventHandler(clientAccountSelector_AccountSelected);
            // 
            // panelMain
            // 
            panelMain.Controls.Add(percentChangeUpDown);
            panelMain.Controls.Add(pudPrice);
            panelMain.Controls.Add(islInstrument);
            panelMain.Controls.Add(dtpExpiryDate);
            panelMain.Controls.Add(_lbExpiryDate);
            panelMain.Controls.Add(chkIsRecurring);
            panelMain.Controls.Add(chkEnabled);
            panelMain.Controls.Add(txtDescription);
            panelMain.Controls.Add(cbxConditionType);
            panelMain.Controls.Add(cbxPriceType);
            panelMain.Controls.Add(_lbComment);
            panelMain.Controls.Add(_lbPrice);
            panelMain.Controls.Add(_lbCondition);
            panelMain.Controls.Add(_lbType);
            panelMain.Controls.Add(_lbInstrument);
            resources.ApplyResources(panelMain, "panelMain");
            panelMain.Name = "panelMain";
            // 
            // pnlAccount
            // 
            resources.ApplyResources(pnlAccount, "pnlAccount");
            pnlAccount.Controls.Add(clientAccountSelector);
            pnlAccount.Name = "pnlAccount";
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOk);
            resources.ApplyResources(pnlButtons, "pnlButtons");
            pnlButtons.Name = "pnlButtons";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // btnOk
            // 
            btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new System.EventHandler(btnOk_Click);
            // 
            // PriceAlerterDetails
            // 
            AllowDrop = true;
            colorProvider.SetBackColorType(this, ColorType.Background);
            resources.ApplyResources(this, "$this");
            Controls.Add(pnlButtons);
            Controls.Add(panelMain);
            Controls.Add(pnlAccount);
            Name = "PriceAlerterDetails";
            DragDrop += new System.Windows.Forms.DragEventHandler(PriceAlerterDetails_DragDrop);
            DragEnter += new System.Windows.Forms.DragEventHandler(PriceAlerterDetails_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(eprMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(percentChangeUpDown)).EndInit();
            panelMain.ResumeLayout(false);
            panelMain.PerformLayout();
            pnlAccount.ResumeLayout(false);
            pnlAccount.PerformLayout();
            pnlButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Component Designer generated code

        #region PAAccountList
        /// <summary>
        /// Alert Accounts list to verify possible accounts in use before or now.
        /// </summary>
        private class PAAccountList
        {
            /// <summary>
            /// Becomes true on the first non-empty Initialize call and never goes back to false.
            /// </summary>
            private bool _isInitialized;
            /// <summary>
            /// Account id to account, filled only with accounts that have at least one legal
            /// instrument type.
            /// </summary>
            private Dictionary<String, Account> _accounts;

            public bool IsInitialized
            {
                get
                {
                    return _isInitialized;
                }
            }

            public void Initialize(AccountList accounts)
            {
                // Only the first call with at least one account does any work. Later calls, and
                // calls with an empty list, change nothing.
                if (accounts.Count > 0 && !_isInitialized)
                {
                    _isInitialized = true;
                    _accounts = new Dictionary<string, Account>();
                    for (int i = 0; i < accounts.Count; i++)
                    {
                        if (accounts[i].LegalInstrumentTypes != InstrumentTypes.None)
                        {
                            // Dictionary.Add throws ArgumentException if two accounts share an
                            // AccountId.
                            _accounts.Add(accounts[i].AccountId, accounts[i]);
                        }
                    }
                }
            }
        }
        #endregion PAAccountList

        #region Local Data Types
        /// <summary>
        /// Carries the four completion arguments to the pool thread in one object, because
        /// QueueUserWorkItem passes a single state value.
        /// </summary>
        private struct AlertGetCompletedCoreInfo
        {
            public readonly int Result;
            public readonly AlertDefinition AlertDefinition;
            public readonly bool Cancelled;
            public readonly Exception Error;

            public AlertGetCompletedCoreInfo(int result, AlertDefinition alertDefinition, bool cancelled, Exception error)
            {
                Result = result;
                AlertDefinition = alertDefinition;
                Cancelled = cancelled;
                Error = error;
            }
        }

        /// <summary> A loader delegate. </summary>
        /// <param name="alertDefinitionId"> Identifier for the alert definition. </param>
        private delegate void LoadAlertDefinitionDelegate(int alertDefinitionId);

        /// <summary> A delegate for the UI actions after a connection status change. </summary>
        /// <param name="connectionStatus"> The connection status. </param>
        /// <param name="serviceMethodName"> The service method name. </param>
        private delegate void ConnectionStatusChangedUIActionsDelegate(ConnectionStatus connectionStatus, string serviceMethodName);

        #endregion Local Data Types
    }
}
