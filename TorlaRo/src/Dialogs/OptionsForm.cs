/*
 * Shows a tabbed options dialog. It copies values from a Settings object and the server connection
 * into private fields and controls, lets the user edit them, and writes them back on OK or Apply.
 * Each control handler updates its field and calls SignalChange, which recomputes _hasChanged by
 * comparing every field with the stored settings and then enables or disables Apply; _isLoading
 * stops this from happening while LoadSettings fills the controls. Module plug-ins add extra
 * SettingsControl tabs that LoadModuleSettings creates by reflection. Sound choices go into a
 * memento that is applied to its parent store only on save. Netting mode is read from and written
 * to cloud settings asynchronously, and event handlers keep the radio buttons in step with the
 * server.
 */
namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Reflection;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.FrontEnd.ClientStation.Resources;

    using Dalneza.FrontEnd.ClientStation.Resources.Shell;
    using Strings = Dalneza.FrontEnd.ClientStation.Resources.Shell.Strings;
    using Dalneza.FrontEnd.ClientStation.Types;
    using Syncfusion.Windows.Forms.Tools;
    using Dalneza.FrontEnd.ClientStation.Modules.Common.Controls;
    using Dalneza.FrontEnd.ClientStation.SettingsStore;
    using System.ComponentModel;

    /// <summary>
    /// Options dialog built on ShellDialogBase. The parameterless constructor only builds the
    /// designer layout. Callers use the three-argument constructor, which also subscribes to
    /// connection and cloud-setting events that Dispose later removes.
    /// </summary>
    internal class OptionsForm : ShellDialogBase
    {
        #region Fields

        /// <summary>
        /// Lowest accepted port; TryParsePort treats both bounds as inclusive.
        /// </summary>
        internal const int MinPortNumber = 1;
        /// <summary>
        /// Highest accepted port, the top of the 16-bit TCP/UDP port range.
        /// </summary>
        internal const int MaxPortNumber = 65535;
        /// <summary>
        /// Composite OpenFileDialog filter: {0} is the localized description and {1} is the
        /// pattern, used twice. With SoundFileType it yields "description (*.Wav)|*.Wav".
        /// </summary>
        private const string SoundsOpenFileDialogFilter = "{0} ({1})|{1}";
        private const string SoundFileType = "*.Wav";
        /// <summary>
        /// Combined with the parent of the system directory to form the browse dialog's start
        /// folder in BtnBrowse_Click.
        /// </summary>
        private const string MediaFolderName = "Media";

        private bool _enableSoundAlerts;
        private readonly INotificationSettingsProvider _notificationSettingsStore;
        /// <summary>
        /// Working copy of the notification settings. All sound edits go here, ApplyToParent in
        /// SaveSettings commits them, and BtnUseDefaults_Click replaces the copy with an empty
        /// memento.
        /// </summary>
        private ISoundSettingsMemento _notificationSettingsStoreMemento;
        /// <summary>
        /// Index in cboSounds where custom sound files start. Entries below it are the built-in or
        /// system sounds that LoadSoundsSettings creates; there are eleven, so the value is 11.
        /// </summary>
        private int _firstCustomSoundIndex;
        private readonly ICloudSettings _cloudSettings;
        /// <summary>
        /// True only while CloudSettings_CloudSettingsUpdated sets the netting radios from server
        /// data. This stops radioRealTimeNetting_CheckedChanged from treating that change as a user
        /// edit.
        /// </summary>
        private bool _isCloudSettingsUpdate;
        private IShell _shell;
        private readonly Settings _settings;
        private IConnectionControl _serverConnection;
        private ArrayList _languages;
        private ArrayList _cultures;
        private ArrayList _connectionTypes;
        /// <summary>
        /// Result of the last SignalChange. It enables Apply and gates SaveSettings.
        /// FillEnvironmentCombo may also set it when it fills in a missing host.
        /// </summary>
        private bool _hasChanged;
        /// <summary>
        /// Set while Use Defaults reloads the sound lists, so CboSounds_SelectedIndexChanged does
        /// not write the reset selection back into the memento.
        /// </summary>
        private bool _isSettingSoundDefaults;
        /// <summary>
        /// Set by SignalChange when host, port, connection type or proxy differ from the stored
        /// settings. SaveSettings uses it to decide ShowReloginDialog.
        /// </summary>
        private bool _communicationHasChanged;
        private bool _displayDateTimeInLocalZone;
        private string _languageCode;
        private string _languageDescription;
        private CultureInfo _locale;
        private bool _workspaceSaveOnExit;
        private bool _workspacePromptUser;
        private bool _autoEnableTrading;
        private bool _advertisingEnabled;
        private bool _autoLogoutEnabled;
        private int _autologoutClientDefinedMinutes;
        private bool _broadcastEnabled;
        private bool _alwaysInstallUpdates;
        private int _textSize;
        private bool _amountUseClassic;
        private bool _showForexSpread;
        private bool _storePassword;
        private string _host;
        private int _port;
        private ConnectionType _connectionType;
        private ProxyDetectionMethod _httpProxyDetectionMethod;
        private string _authenticationServiceUrl;
        private bool _communicationLogEnabled;
        private bool _extendedLogging;
        private TradingSafetyFlags _tradingSafetySettings;
        /// <summary>
        /// Host as it was when settings were loaded. SaveSettings compares it with _host to set
        /// MitsEnvironmentHasBeenSwitched. BtnApply_Click clears it after reloading.
        /// </summary>
        private string _initialHostName;
        private bool _useSecondAlternativePriceColors;
        /// <summary>
        /// True when the user picked a netting mode different from _nettingMode. ApplyChanges
        /// consumes and clears it.
        /// </summary>
        private bool _nettingModeHasChanged;
        /// <summary>
        /// Set by the save-ended handler when the reply mentions the netting key. WaitOnFlag polls
        /// it by reference.
        /// </summary>
        private bool _nettingModeSaved;
        /// <summary>
        /// Starts true so that control events raised during construction and the first LoadSettings
        /// are ignored until Options_Load finishes.
        /// </summary>
        private bool _isLoading = true;
        private ProxyInfo _httpProxy = new ProxyInfo();
        /// <summary>
        /// SettingsControl instances from plug-ins. HasModulesChanged and SaveModuleSettings read
        /// this list.
        /// </summary>
        private readonly List<SettingsControl> _moduleSettingsPages = new List<SettingsControl>();
        private TradeMakerAdvertisingAnimation _tradeMakerAnimation = TradeMakerAdvertisingAnimation.Flashing;
        /// <summary>
        /// Maps each animation value to its display string. Handlers find the value by comparing
        /// combo text, so display strings must be distinct.
        /// </summary>
        private readonly Dictionary<TradeMakerAdvertisingAnimation, string> _animationComboItems = new Dictionary<TradeMakerAdvertisingAnimation, string>();
        /// <summary>
        /// Quick-trade safety choices. Each key is the flag value that the choice ORs into
        /// _tradingSafetySettings.
        /// </summary>
        private readonly Dictionary<TradingSafetyFlags, string> _tradingSafetyQuickTradeComboItems = new Dictionary<TradingSafetyFlags, string>();
        /// <summary>
        /// Order safety choices, which are mutually exclusive.
        /// CboOrderSaftySetting_SelectedIndexChanged clears both order bits before ORing in the
        /// chosen key.
        /// </summary>
        private readonly Dictionary<TradingSafetyFlags, string> _tradingSafetyOrderComboItems = new Dictionary<TradingSafetyFlags, string>();
        /// <summary>
        /// Turned off while code changes the environment combo itself, so CbxEnvironment_Validating
        /// does not cancel focus changes on a temporary empty or partial host.
        /// </summary>
        private bool _validateHostName = true;
        /// <summary>
        /// Unknown until the cloud read returns. While it is Unknown, SetupNettingModeControls
        /// leaves both radios unchecked and disabled.
        /// </summary>
        private PositionNettingMode _nettingMode = PositionNettingMode.Unknown;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TabControl tabContainer;
        private System.Windows.Forms.TabPage tabKeyManagement;
        private System.Windows.Forms.TabPage tabSecurity;
        private System.Windows.Forms.TabPage tabConnectionSettings;
        private System.Windows.Forms.TabPage tabPreferences;
        private System.Windows.Forms.Label lblHostText;
        private System.Windows.Forms.Label lblEnvironment;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.CheckBox chkSaveWorkspace;
        private System.Windows.Forms.CheckBox chkPromptUser;
        private System.Windows.Forms.Button btnLoadKey;
        private System.Windows.Forms.Button btnBackKey;
        private System.Windows.Forms.Button btnDelKey;
        private System.Windows.Forms.Button btnGenKey;
        private System.Windows.Forms.CheckBox chkBroadcast;
        private System.Windows.Forms.CheckBox chkLog;
        private System.Windows.Forms.Label lblProxyText;
        private System.Windows.Forms.Label lblPasswordText;
        private System.Windows.Forms.CheckBox chkRememberPassword;
        private System.Windows.Forms.Label lblRememberPasswordText;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.TabPage tabLanguage;
        private System.Windows.Forms.Label lblSample4;
        private System.Windows.Forms.Label lblSample3;
        private System.Windows.Forms.TextBox txtTime;
        private System.Windows.Forms.TextBox txtPrice;
        private System.Windows.Forms.Label lblSample2;
        private System.Windows.Forms.Label lblSample1;
        private System.Windows.Forms.TextBox txtDate;
        private System.Windows.Forms.TextBox txtAmount;
        private System.Windows.Forms.Label labelLocale;
        private System.Windows.Forms.ComboBox cboLocale;
        private System.Windows.Forms.Label lblLanguage2;
        private System.Windows.Forms.Label lblLanguage1;
        private HeaderLabel lblSelectLanguage;
        private System.Windows.Forms.ComboBox cboLanguage;
        private System.Windows.Forms.Label labelSamples;
        private System.Windows.Forms.CheckBox chkAlwaysInstall;
        private System.Windows.Forms.Label lblTextSize;
        private System.Windows.Forms.ComboBox cboTextSize;
        private System.Windows.Forms.LinkLabel linkLabelShowLogfile;
        private System.Windows.Forms.CheckBox chkExtendedAppLog;
        private System.Windows.Forms.Label labelLoadBackupKey;
        private System.Windows.Forms.Label labelBackupKey;
        private System.Windows.Forms.Label labelDeleteKeyNote;
        private System.Windows.Forms.Label labelDeleteKey;
        private System.Windows.Forms.Label labelGenerateNewKey;
        private System.Windows.Forms.Button buttonChangePassword;
        private System.Windows.Forms.CheckBox checkBoxAutoLogoutEnabled;
        private System.Windows.Forms.NumericUpDown numericUpDownTimeOut;
        private System.Windows.Forms.Label labelLogOutAfterMinutes;
        private System.Windows.Forms.Label labelLogOutAfter;
        private System.Windows.Forms.TabPage tabTradingSettings;
        private System.Windows.Forms.CheckBox chkAutoEnableTrading;
        private System.Windows.Forms.CheckBox chkAdvertising;
        private System.Windows.Forms.ComboBox cboAnimation;
        private System.Windows.Forms.Label lblAnimation;
        private System.Windows.Forms.Panel pnlTradeMaker;
        private System.Windows.Forms.CheckBox chkShowFXSpread;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Panel panelSpreads;
        private System.Windows.Forms.CheckBox chkDisplayDateTimeInLocalZone;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TabPage tabSounds;
        private System.Windows.Forms.OpenFileDialog soundsOpenFileDialog;
        private System.Windows.Forms.ComboBox cbxEnvironment;
        private System.Windows.Forms.Label labelTimeZoneWarning;
        private System.Windows.Forms.CheckBox chkEnableSoundAlerts;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboSounds;
        private System.Windows.Forms.ListBox lbEvents;
        private System.Windows.Forms.Label label4;
        private PlayButton btnPlay;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnUseDefaults;
        private HeaderLabel lblWorkspace;
        private HeaderLabel lblBroadcast;
        private HeaderLabel lblTroubleshooting;
        private HeaderLabel lblFontSettings;
        private HeaderLabel lblApplicationUpdates;
        private HeaderLabel lblAutoLogout;
        private HeaderLabel lblPassword;
        private HeaderLabel lblRememberPassword;
        private HeaderLabel lblKeyManagement;
        private HeaderLabel lblHost;
        private HeaderLabel lblProxy;
        private HeaderLabel lblSoundsForEvents;
        private System.Windows.Forms.Label lblLocaleHeading;
        private HeaderLabel lblLocale;
        private HeaderLabel lblTrading;
        private HeaderLabel lblTradingSafety;
        private HeaderLabel lblTradeMaker;
        private HeaderLabel lblSpread;
        private System.Windows.Forms.ComboBox cboConnectionType;
        private System.Windows.Forms.Label lblProtocol;
        private System.Windows.Forms.Button btnConfigureProxy;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView lvProtocols;
        private System.Windows.Forms.ColumnHeader columnProtocol;
        private System.Windows.Forms.ColumnHeader columnProxy;
        private System.Windows.Forms.Panel panelLogout;
        private System.Windows.Forms.Panel panelRememberPassword;
        private System.Windows.Forms.Panel panelChangePassword;
        private System.Windows.Forms.Button btnEditCustomServers;
        private System.Windows.Forms.LinkLabel linkLabelCreateProblemReport;
        private System.Windows.Forms.TabPage tabOrders;
        private OrderSettingsControl orderSettingsControl;
        private ConfirmationsControl confirmationsControl;
        private System.Windows.Forms.TabPage tabConfirmations;
        private System.Windows.Forms.TabPage tabColors;
        private System.Windows.Forms.RadioButton rbSecondAlternativeColors;
        private System.Windows.Forms.RadioButton rbAlternativeColors;
        private HeaderLabel headerLabel1;
        private PriceControl priceAskSecondAlternative;
        private PriceControl priceBidSecondAlternative;
        private PriceControl priceAskAlternative;
        private PriceControl priceBidAlternative;
        private System.Windows.Forms.Panel pnlAmountSettings;
        private System.Windows.Forms.Button btnResetAmounts;
        private System.Windows.Forms.Label lblResetAmounts;
        private System.Windows.Forms.CheckBox chkResetAfterTrade;
        private System.Windows.Forms.CheckBox chkAmountUseClassic;
        private HeaderLabel lblAmountHeader;
        private System.Windows.Forms.Panel pnlNettingMode;
        private System.Windows.Forms.RadioButton radioRealTimeNettingDisabled;
        private System.Windows.Forms.RadioButton radioRealTimeNettingEnabled;
        private HeaderLabel lblRealTimeNetting;
        private System.Windows.Forms.Label lblOrderSaftySetting;
        private System.Windows.Forms.Label lblQuickTradeSaftySetting;
        private System.Windows.Forms.ComboBox cboOrderSaftySetting;
        private System.Windows.Forms.ComboBox cboQuickTradeSaftySetting;

        #endregion

        /// <summary>
        /// Identifier of a plug-in settings page. GetTabFocus records it for the selected plug-in
        /// tab, and GetTab(OptionTab.Module) and LoadModuleSettings use it to select that page
        /// again.
        /// </summary>
        public string ModuleDefaultSettingPageId { get; set; } = "";

        #region Start/End code

        /// <summary>
        /// Builds the designer layout only. Font-based autoscaling is set after InitializeComponent
        /// so it applies to the finished control tree.
        /// </summary>
        private OptionsForm()
        {
            InitializeComponent();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Wires the form to the shell, settings and connection, and removes tabs that the current
        /// login cannot use. It also fills the lookup-driven combos and starts the netting-mode
        /// cloud read. Most values are loaded later in Options_Load.
        /// </summary>
        public OptionsForm(IShell shell, Settings settings, IConnectionControl connectionControl) : this()
        {
            _shell = shell;
            _settings = settings;
            _serverConnection = connectionControl;
            // Subscribed for the form's lifetime and removed in Dispose; the handler re-reads
            // netting mode and refreshes button states.
            _serverConnection.ConnectionStateChanged += ServerConnection_ConnectionStateChanged;

            // The combo shows only the display strings. CboAnimation_SelectedIndexChanged and
            // LoadSettings map between them and the enum through this dictionary.
            _animationComboItems.Add(TradeMakerAdvertisingAnimation.None, Strings.OptionsAnimationNone);
            _animationComboItems.Add(TradeMakerAdvertisingAnimation.Flashing, Strings.OptionsAnimationFlashing);
            foreach (string animation in _animationComboItems.Values)
            {
                cboAnimation.Items.Add(animation);
            }

            // The Orders tab is dropped when no instrument types are visible or the login is not
            // standard. tabOrders is then null, so GetTab(Orders) returns null and SetTabEnable
            // and SetTabFocus ignore it.
            if (_serverConnection.ClientVisibleInstruments == InstrumentTypes.None || !_serverConnection.IsLoggedInStandard)
            {
                tabContainer.Controls.Remove(tabOrders);
                tabOrders.Dispose();
                tabOrders = null;
            }
            else
            {
                // The order control gets the visible instrument types and shares this form's error
                // provider. Its ConfigurationChanged event feeds SignalChange.
                orderSettingsControl.ClientVisibleInstruments = _serverConnection.ClientVisibleInstruments;
                orderSettingsControl.TextBoxErrorProvider = errorProvider;
                orderSettingsControl.ConfigurationChanged += OrderSettingsControl_ConfigurationChanged;
            }

            // Confirmations need a standard login. Otherwise the tab is removed and nulled just
            // like the Orders tab.
            if (!_serverConnection.IsLoggedInStandard)
            {
                tabContainer.Controls.Remove(tabConfirmations);
                tabConfirmations.Dispose();
                tabConfirmations = null;
            }
            else
            {
                this.confirmationsControl.TradeConfirmationChanged += this.ConfirmationsControl_TradeConfirmationChanged;
            }

            // The TradeMaker panel is shown only when the shell reports that feature as enabled.
            this.pnlTradeMaker.Visible = _shell.IsFeatureEnabled(ClientStationFeature.TradeMaker);
            this._notificationSettingsStore = _shell.Services.GetService<INotificationSettingsProvider>();
            // A memento snapshot is taken so sound edits stay local until SaveSettings calls
            // ApplyToParent.
            this._notificationSettingsStoreMemento = this._notificationSettingsStore.GetMemento();

            // Four preview buttons: the first pair uses the normal bid/ask colours, the second
            // pair the second-alternative colours.
            SetupPriceControl(this.priceBidAlternative, BuySellType.Bid, false);
            SetupPriceControl(this.priceAskAlternative, BuySellType.Ask, false);
            SetupPriceControl(this.priceBidSecondAlternative, BuySellType.Bid, true);
            SetupPriceControl(this.priceAskSecondAlternative, BuySellType.Ask, true);

            // The service lookup is null-conditional. Handlers are attached only when a cloud
            // settings service exists, and Dispose removes the same two.
            _cloudSettings = _shell.Services?.GetService<ICloudSettings>();
            if (_cloudSettings != null)
            {
                _cloudSettings.CloudSettingsUpdated += CloudSettings_CloudSettingsUpdated;
                _cloudSettings.RequestSaveCloudSettingEnded += CloudSettings_RequestSaveCloudSettingEnded;
            }
            // The netting-mode read is started here, so its reply may arrive before or after
            // Options_Load has filled the other controls.
            RequestCloudSettings();

            UIHelper.SetToolTip(toolTip, radioRealTimeNettingEnabled, Strings.RealTimeNettingEnabled);
            UIHelper.SetToolTip(toolTip, radioRealTimeNettingDisabled, Strings.RealTimeNettingDisabled);


            // Two quick-trade choices: None or EnableQuickTrade. Each handler clears only the
            // EnableQuickTrade bit before ORing the chosen key back in.
            _tradingSafetyQuickTradeComboItems.Add(TradingSafetyFlags.None, Strings.OptionsSafetyQuickTradeNone);
            _tradingSafetyQuickTradeComboItems.Add(TradingSafetyFlags.EnableQuickTrade, Strings.OptionsSafetyQuickTradeEnable);
            foreach (string val in _tradingSafetyQuickTradeComboItems.Values)
                cboQuickTradeSaftySetting.Items.Add(val);

            // Three order-safety choices. When both flags are set, LoadSettings shows EnableOrders
            // in preference to Approve.
            _tradingSafetyOrderComboItems.Add(TradingSafetyFlags.None, Strings.OptionsSafetyOrdersNone);
            _tradingSafetyOrderComboItems.Add(TradingSafetyFlags.ApproveLimitOrdersAboveMinSize, Strings.OptionsSafetyOrdersApprove);
            _tradingSafetyOrderComboItems.Add(TradingSafetyFlags.EnableOrders, Strings.OptionsSafetyOrdersEnable);
            foreach (string val in _tradingSafetyOrderComboItems.Values)
                cboOrderSaftySetting.Items.Add(val);
        }

        /// <summary>
        /// Turns a PriceControl into a static sample button for the Colors tab. It uses a fixed
        /// price (1.23456 for bid, 1.23654 for ask) with four decimals and no movement arrow, and
        /// colours it with either the trigger-level colours (second alternative) or the standard
        /// bid/ask button colours.
        /// </summary>
        private static void SetupPriceControl(PriceControl priceControl, BuySellType buySell, bool useSecondAlternativePriceColors)
        {
            // The market side comes from the buy/sell side with a market-on-best-price order and
            // no instrument type, so only the side affects the result.
            UIHelper.SetupPriceControl(priceControl, InstrumentTypes.Cash, PriceHelper.GetMarketSide(buySell, OrderType.MarketOnBestPrice, InstrumentTypes.None));
            priceControl.LinkLabelVisible = false;
            UIHelper.UpdatePriceControlTexts(priceControl, true, buySell, true, false, false, 0.0, InstrumentData.NoInstrument, true, true, false, false, false);
            priceControl.Validity = PriceValidity.OK;
            priceControl.PriceButtonVisible = true;
            priceControl.PriceFormat = PriceFormatFlags.ReducedPartRightAlign;
            priceControl.Decimals = 4;
            priceControl.DisplayDecimals = 4;
            priceControl.PriceMovement = PriceMovement.None;
            // Bid and ask differ only in the last digits, so the two sample buttons show slightly
            // different prices.
            priceControl.Price = (buySell == BuySellType.Bid ? 1.23456D : 1.23654D);
            priceControl.PriceNoAccess = false;

            // Second-alternative previews use the trigger-level colours for background and text,
            // so both sides look the same. The standard previews instead pick the bid or ask
            // button colour.
            if (useSecondAlternativePriceColors)
            {
                priceControl.PriceBackColor = ClientStation.Resources.GetColor(ColorType.TriggerLevelBuy);
                priceControl.PriceTextColor = ClientStation.Resources.GetColor(ColorType.TriggerLevelSell);
                priceControl.LinkLabelTextColor = ClientStation.Resources.GetColor(ColorType.TriggerLabelDescription);
                priceControl.ForeColor = ClientStation.Resources.GetColor(ColorType.TriggerLevelSell);
            }
            else
            {
                if (buySell == BuySellType.Bid)
                {
                    priceControl.PriceBackColor = ClientStation.Resources.GetColor(ColorType.PriceButtonBid);
                }
                else
                {
                    priceControl.PriceBackColor = ClientStation.Resources.GetColor(ColorType.PriceButtonAsk);
                }
                priceControl.PriceTextColor = ClientStation.Resources.GetColor(ColorType.PriceActiveText);
                priceControl.LinkLabelTextColor = ClientStation.Resources.GetColor(ColorType.LinkLabelEnabledText);
                priceControl.ForeColor = ClientStation.Resources.GetColor(ColorType.PriceActiveText);
            }
        }

        // Clean up any resources being used
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing is true. It releases designer components
            // and detaches every event subscription made by the constructor or Options_Load.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (_serverConnection != null)
                {
                    // Removing the handler means the connection no longer holds a reference to
                    // this form through the delegate. The field is then nulled.
                    _serverConnection.ConnectionStateChanged -= ServerConnection_ConnectionStateChanged;
                    _serverConnection = null;
                }
                if (_cloudSettings != null)
                {
                    _cloudSettings.CloudSettingsUpdated -= CloudSettings_CloudSettingsUpdated;
                    _cloudSettings.RequestSaveCloudSettingEnded -= CloudSettings_RequestSaveCloudSettingEnded;
                }
                if (_shell != null)
                {
                    // LanguageChanged may still be subscribed if Options_Load deferred module
                    // loading and the form closed before the language event fired.
                    _shell.LanguageChanged -= Shell_LanguageChanged;
                    _shell = null;
                }
            }

            if (_shell != null)
            {
                _shell.RemoveHelpRequested(this);
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set by SaveSettings when communication settings changed while logged in; the caller
        /// reads it after the dialog closes.
        /// </summary>
        public bool ShowReloginDialog { get; private set; }

        /// <summary>
        /// Sets the enabled property for a single tab
        /// </summary>
        public void SetTabEnable(OptionTab tab, bool enabled)
        {
            // GetTab returns null for tabs the constructor removed, and for those the call does
            // nothing.
            TabPage tp = this.GetTab(tab);
            if (tp != null)
            {
                tp.Enabled = enabled;
            }
        }

        /// <summary>
        /// Maps the selected tab page back to an OptionTab value. For a plug-in page it also stores
        /// that page's identifier in ModuleDefaultSettingPageId, so SetTabFocus(OptionTab.Module)
        /// can return to the same page later.
        /// </summary>
        public OptionTab GetTabFocus()
        {
            // The identifier is cleared first, so selecting a built-in tab leaves no stale plug-in
            // identifier behind.
            ModuleDefaultSettingPageId = "";
            if (tabContainer.SelectedTab == tabSecurity)
            {
                return OptionTab.Security;
            }
            else if (tabContainer.SelectedTab == tabConnectionSettings)
            {
                return OptionTab.Connection;
            }
            else if (tabContainer.SelectedTab == tabKeyManagement)
            {
                return OptionTab.KeyManagement;
            }
            else if (tabContainer.SelectedTab == tabPreferences)
            {
                return OptionTab.Preferences;
            }
            else if (tabContainer.SelectedTab == tabLanguage)
            {
                return OptionTab.Language;
            }
            else if (tabContainer.SelectedTab == tabTradingSettings)
            {
                return OptionTab.Trading;
            }
            else if (tabContainer.SelectedTab == tabSounds)
            {
                return OptionTab.Sounds;
            }
            else if (tabContainer.SelectedTab == tabOrders)
            {
                return OptionTab.Orders;
            }
            else if (tabContainer.SelectedTab == tabConfirmations)
            {
                return OptionTab.Confirmations;
            }
            else if (tabContainer.SelectedTab == tabColors)
            {
                return OptionTab.Colors;
            }
            // Only pages that are not one of the built-in tabs reach this point. The first control
            // whose direct base type is SettingsControl supplies the identifier.
            foreach (Control ctrl in tabContainer.SelectedTab.Controls)
            {
                // BaseType is compared exactly. A control that derives from a subclass of
                // SettingsControl does not match here or in GetTab.
                if (ctrl.GetType().BaseType == typeof(SettingsControl))
                {
                    this.ModuleDefaultSettingPageId = ((SettingsControl)ctrl).Identifier;
                    break;
                }
            }
            // Module is returned even when no settings control was found. In that case the
            // identifier stays empty and GetTab(Module) falls back to the Preferences tab.
            return OptionTab.Module;
        }

        /// <summary>
        /// Sets the focus to the tab specified
        /// </summary>
        public void SetTabFocus(OptionTab tab)
        {
            TabPage tp = this.GetTab(tab);
            if (tp != null)
            {
                // Selecting the page raises the tab control's normal selection events; unknown or
                // removed tabs are ignored.
                tabContainer.SelectedTab = tp;
            }
        }

        /// <summary>
        /// Point.IsEmpty is true only for (0,0), so that value means centre on the parent. Any
        /// other point places the dialog there manually.
        /// </summary>
        public void SetDialogLocation(Point point)
        {
            if (!point.IsEmpty)
            {
                this.Location = point;
                this.StartPosition = FormStartPosition.Manual;
            }
            else
            {
                this.StartPosition = FormStartPosition.CenterParent;
            }
        }

        /// <summary>
        /// Applies only the pending netting-mode change, and only when the radios differ from the
        /// last known server mode. SaveSettings calls this first. It returns true on every path.
        /// </summary>
        public bool ApplyChanges()
        {
            if (_nettingModeHasChanged)
            {
                // Example: _nettingMode is EndOfDay and the enabled radio is checked. RealTime
                // differs from EndOfDay, so the new mode is sent to the cloud service.
                if (_nettingMode != (radioRealTimeNettingEnabled.Checked ? PositionNettingMode.RealTime : PositionNettingMode.EndOfDay))
                {
                    SaveCloudSettingsSetting();
                }
                // The flag is cleared whether or not the save was sent or succeeded.
                _nettingModeHasChanged = false;
            }
            return true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Load order matters. Fields and controls are filled while _isLoading is true, then the
        /// dialog is sized, button states are set and plug-in pages are added. Handlers respond to
        /// the user only after _isLoading goes false.
        /// </summary>
        private void Options_Load(object sender, EventArgs e)
        {
            // The window icon is taken from the shared icon list at the options icon's index.
            this.Icon = ClientStation.Resources.GetIconAtIndex(ClientStation.Resources.GetIconIndex(SystemIcon.ShellOptions));
            this._isLoading = true;
            this.LoadSettings();
            this.SetDialogSize();
            this.UpdateUIState();
            // If a language change is still being dispatched, plug-in pages are built afterwards
            // in Shell_LanguageChanged. That handler unsubscribes itself after one call.
            if (!_shell.LanguageDispatchPending)
            {
                LoadModuleSettings();
            }
            else
            {
                _shell.LanguageChanged += Shell_LanguageChanged;
            }
            this._isLoading = false;
            // BeginInvoke posts the focus call to the message queue, so it runs after Load returns
            // and the dialog is shown.
            BeginInvoke(new MethodInvoker(this.SetFirstControlFocus));
        }

        private void SetFirstControlFocus()
        {
            TabPage tp = tabContainer.SelectedTab;
            // SelectNextControl with the page as start, forward, tab-stop only and nested, without
            // wrap, focuses the first tab-stop control on the page. The null check covers a form
            // with no selected tab.
            tp?.SelectNextControl(tp, true, true, true, false);
        }

        private void Options_Closing(object sender, CancelEventArgs e)
        {
            // The shell's LanguageChanged subscription is removed on close so a deferred plug-in
            // load cannot run after the dialog is gone.
            if (this._shell != null)
            {
                this._shell.LanguageChanged -= Shell_LanguageChanged;
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is OK, so the form closes after this handler returns;
            // saving therefore happens before the close.
            this.SaveSettings();
        }

        /// <summary>
        /// Saves, then reloads every field and control from the just-written settings so that the
        /// comparisons in SignalChange start from the new baseline.
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            // After SaveSettings the fields equal the settings, so SignalChange resets
            // _communicationHasChanged. The earlier value is kept here and restored below so that
            // a later save still reports ShowReloginDialog.
            bool previousCommunicationHasChanged = this._communicationHasChanged;
            string previousLanguageCode = this._settings.LanguageCode;
            this.SaveSettings();
            try
            {
                this._isLoading = true;
                // LoadSettings sets many controls. _isLoading keeps their change handlers from
                // calling SignalChange, and the finally block clears it even if loading throws.
                this.LoadSettings();
            }
            finally
            {
                this._isLoading = false;
            }
            // With the initial host cleared, any later save in this session sets
            // MitsEnvironmentHasBeenSwitched whenever _host is not empty.
            this._initialHostName = string.Empty;
            if (this._settings.LanguageCode != previousLanguageCode)
            {
                // A new language makes the result Yes. Setting DialogResult on a modal form closes
                // it and tells the caller to act on the language change.
                base.DialogResult = DialogResult.Yes;
            }
            // Everything was just saved, so Apply stays disabled until the next edit.
            this.btnApply.Enabled = false;
            if (previousCommunicationHasChanged)
            {
                this._communicationHasChanged = true;
            }
        }

        private void SettingPage_SettingChanged(object sender, EventArgs e)
        {
            // Plug-in page edits are ignored during loading; otherwise SignalChange polls every
            // page's HasChanged.
            if (!_isLoading)
            {
                SignalChange();
            }
        }

        private void OrderSettingsControl_ConfigurationChanged(object sender, EventArgs e)
        {
            // Order-settings changes are tracked through the control's ConfigurationHasChanges,
            // which SignalChange reads.
            if (!_isLoading)
            {
                SignalChange();
            }
        }

        private void ConfirmationsControl_TradeConfirmationChanged(object sender, EventArgs e)
        {
            // Confirmation changes are tracked through TradeConfirmationHasChanges, which
            // SignalChange reads.
            if (!_isLoading)
            {
                SignalChange();
            }
        }

        private void ServerConnection_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // The connection can raise this after the form is disposed but before Dispose detaches
            // the handler. The guard avoids touching dead controls.
            if (this.IsDisposed)
            {
                return;
            }
            // A state change may mean a new or lost standard login, so the netting mode is
            // requested again and the button states are recomputed.
            RequestCloudSettings();
            UpdateUIState();
        }

        /// <summary>
        /// Handles the reply to a cloud-settings save. It marks the netting save as done, then
        /// tells the user about any non-success code. A netting conflict gets a plain warning;
        /// other errors show an information message that lists the affected setting names.
        /// </summary>
        private void CloudSettings_RequestSaveCloudSettingEnded(object sender, RequestSaveCloudSettingFailedEventArgs e)
        {
            if (e != null)
            {
                CloudSettingErrorCode errorCode;
                // The reply's code is mapped onto CloudSettingErrorCode through its string form.
                // Anything TryParse cannot convert becomes Unknown and later shows the generic
                // unknown-error text.
                if (!Enum.TryParse(e.ErrorCode.ToString(), out errorCode))
                {
                    errorCode = CloudSettingErrorCode.Unknown;
                }
                if (e.CloudSettings.Count > 0)
                {
                    // The flag is set whenever the reply names the PositionNettingMode client key,
                    // even on failure. This ends the WaitOnFlag loop in SaveCloudSettingsSetting.
                    if (e.CloudSettings.Any(s => s.SettingType == CloudSettingType.Client && s.Key == "PositionNettingMode"))
                    {
                        _nettingModeSaved = true;
                    }
                }
                string message;
                switch (errorCode)
                {
                    // Success returns here, after the netting flag has already been set, so no
                    // message is shown.
                    case CloudSettingErrorCode.Success:
                        return;
                    case CloudSettingErrorCode.UnspecifiedError:
                        message = ClientStation.Strings.CloudSettingUnspecifiedError;
                        break;
                    case CloudSettingErrorCode.KeyDoesNotExist:
                        message = ClientStation.Strings.CloudSettingKeyDoesNotExist;
                        break;
                    case CloudSettingErrorCode.SameValueAlreadyPersists:
                        message = ClientStation.Strings.CloudSettingSameValueAlreadyPersists;
                        break;
                    case CloudSettingErrorCode.NettingModeRemoveOrdersFirst:
                        message = ClientStation.Strings.CloudSettingNettingModeRemoveOrdersFirst;
                        break;
                    default:
                        message = ClientStation.Strings.CloudSettingUnknownError;
                        break;
                }
                // Messages are shown only when the reply lists the settings involved. Without
                // settings a failure is silently ignored.
                if (e.CloudSettings.Count > 0)
                {
                    // The netting conflict error has its own user-facing text, so it is shown
                    // alone without the list of setting names.
                    if (errorCode == CloudSettingErrorCode.NettingModeRemoveOrdersFirst)
                    {
                        UserMessage.Warning(message);
                        return;
                    }
                    // Each setting is turned into text with CloudSettingInfo.ToString and the
                    // results are joined with commas for the message.
                    string settingNames = string.Join<CloudSettingInfo>(",", e.CloudSettings.ToList());
                    UserMessage.Information(string.Format(ClientStation.Strings.SaveProblemReportForCloudSettings2, settingNames, message));
                }
            }
        }

        /// <summary>
        /// Handles the reply to the netting-mode read. Only a successful, non-empty reply with an
        /// integer PositionNettingMode value is used. The radios are set from that value, and the
        /// shell is notified when the client information holds a different netting mode.
        /// </summary>
        private void CloudSettings_CloudSettingsUpdated(object sender, CloudSettingsEventArgs e)
        {
            // An ErrorCode of 0 is required, so failed reads leave the radios and _nettingMode
            // untouched.
            if (e.CloudSettings != null && e.CloudSettings.Count > 0 && e.ErrorCode == 0)
            {
                CloudSettingInfo nettingModeSetting = e.CloudSettings.Find(s => s.SettingType == CloudSettingType.Client && s.Key == "PositionNettingMode");
                if (nettingModeSetting != null && nettingModeSetting.DataType == CloudSettingDataType.Integer)
                {
                    // The radios are changed in code here, so the flag stops
                    // radioRealTimeNetting_CheckedChanged from setting _nettingModeHasChanged.
                    _isCloudSettingsUpdate = true;
                    SetNettingModeCheckBoxState((PositionNettingMode)nettingModeSetting.IntValue);
                    if (_shell != null)
                    {
                        IClientInformation clientInformation = _shell.Services?.GetService<IClientInformation>();
                        // The notification is sent only when the cached client information
                        // disagrees with the server value, for example after the mode was changed
                        // elsewhere.
                        if (clientInformation != null && (int)clientInformation.ClientInfo.NettingMode != nettingModeSetting.IntValue)
                        {
                            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NettingModeChanged, null));
                        }
                    }
                    _isCloudSettingsUpdate = false;
                }
            }
        }

        /// <summary>
        /// One-shot handler. It builds the plug-in pages once the language dispatch has finished,
        /// then detaches itself so a later language change does not add the pages twice.
        /// </summary>
        private void Shell_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            LoadModuleSettings();
            _shell.LanguageChanged -= Shell_LanguageChanged;
        }

        #endregion

        #region GUI Value Changed Event Handlers

        private void CboLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!this._isLoading)
            {
                // Both code and display text are kept, because SaveSettings passes both to
                // SetLanguage.
                _languageCode = ((SimpleComboItem)this.cboLanguage.SelectedItem).StringData;
                _languageDescription = ((SimpleComboItem)this.cboLanguage.SelectedItem).Display;
                this.SignalChange();
            }
        }

        private void ChkDisplayDateTimeInLocalZone_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (!this._isLoading)
            {
                // The sample date and time depend on this flag through FormatSamples, so they are
                // re-rendered straight away.
                this._displayDateTimeInLocalZone = this.chkDisplayDateTimeInLocalZone.Checked;
                this.SignalChange();
                this.FormatSamples(this._locale);
            }
        }

        /// <summary>
        /// Handles typing in the environment combo. Only when there is no selection, or the
        /// selected item is the empty "add custom" entry, does the trimmed text become the host,
        /// and then the authentication URL is cleared. Apply is re-evaluated only for a text that
        /// passes the host-name check.
        /// </summary>
        private void CbxEnvironment_TextChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // Text is trimmed, and null or empty text becomes an empty host, which
                // ValidateEnvironmentCombo then reports as invalid.
                string host = string.IsNullOrEmpty(cbxEnvironment.Text) ? string.Empty : cbxEnvironment.Text.Trim();
                if (cbxEnvironment.SelectedItem == null || (cbxEnvironment.SelectedItem is SimpleComboItem && string.IsNullOrEmpty(((SimpleComboItem)cbxEnvironment.SelectedItem).StringData)))
                {
                    _host = host;
                    _authenticationServiceUrl = string.Empty;
                }
                if (ValidateEnvironmentCombo(host))
                {
                    SignalChange();
                }
            }
        }

        /// <summary>
        /// Cancels the focus change when the host is not a valid name. With a selected item its key
        /// is checked; otherwise the typed text. The selected "add custom" item has an empty key,
        /// and Uri.CheckHostName reports that as Unknown, so it fails.
        /// </summary>
        private void CbxEnvironment_Validating(object sender, CancelEventArgs e)
        {
            if (_validateHostName)
            {
                string host;
                if (cbxEnvironment.SelectedItem == null)
                {
                    host = cbxEnvironment.Text.Trim();
                }
                else
                {
                    host = ((SimpleComboItem)cbxEnvironment.SelectedItem).StringData;
                }
                e.Cancel = !ValidateEnvironmentCombo(host);
            }
        }

        private void CbxEnvironment_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The switch updates _host, the authentication URL, the port and the combo style
            // first. Validation then runs on the resulting host so the error icon matches.
            this.ProcessEnvironmentSwitch();
            this.ValidateEnvironmentCombo(_host);
        }

        private void CboConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // SelectedValue is the IntData of the bound item, which is an int, so the cast to
                // the enum works directly.
                _connectionType = (ConnectionType)cboConnectionType.SelectedValue;
                this.UpdatePort();
                this.UpdateUIState();
                SignalChange();
            }
        }

        /// <summary>
        /// Adjusts the port for a new connection type. JsonRPC and DirectRPC turn 443 into 1001,
        /// and HttpProxy always uses 443. Writing txtPort.Text raises TxtPort_TextChanged, which
        /// parses the value into _port. Example: _port 443 and a switch to DirectRPC puts 1001 in
        /// the box; a port of 2000 is left unchanged.
        /// </summary>
        private void UpdatePort()
        {
            int port = _port;
            switch (_connectionType)
            {
                case ConnectionType.JsonRPC:
                case ConnectionType.DirectRPC:
                    if (_port == 443)
                    {
                        port = 1001;
                    }
                    break;
                case ConnectionType.HttpProxy:
                    port = 443;
                    break;
            }
            // The textbox is written only when the port really changes, so no TextChanged is
            // raised otherwise.
            if (port != _port)
            {
                txtPort.Text = port.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Rewrites the proxy description in the second column of the selected protocol row from
        /// the detection method and proxy details.
        /// </summary>
        private void UpdateSelectedProxy(ProxyDetectionMethod method, ProxyInfo proxyInfo)
        {
            if (lvProtocols.SelectedItems.Count == 1 && lvProtocols.SelectedItems[0].SubItems.Count > 0)
            {
                lvProtocols.SelectedItems[0].SubItems[1].Text = StringHelper.GetString(method, proxyInfo);
            }
        }

        /// <summary>
        /// Save-on-exit also controls whether the prompt checkbox is enabled, which UpdateUIState
        /// (called from SignalChange) applies.
        /// </summary>
        private void ChkSaveWorkspace_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._workspaceSaveOnExit = this.chkSaveWorkspace.Checked;
                SignalChange();
            }
        }
        private void ChkAutoEnableTrading_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._autoEnableTrading = this.chkAutoEnableTrading.Checked;
                SignalChange();
            }
        }

        private void ChkAdvertising_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // The chained assignment stores the new value and enables the animation combo only
                // while advertising is on.
                cboAnimation.Enabled = this._advertisingEnabled = this.chkAdvertising.Checked;
                SignalChange();
            }
        }

        private void ChkPromptUser_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._workspacePromptUser = this.chkPromptUser.Checked;
                SignalChange();
            }
        }

        private void ChkBroadcast_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._broadcastEnabled = this.chkBroadcast.Checked;
                SignalChange();
            }
        }

        private void ChkAlwaysInstall_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._alwaysInstallUpdates = this.chkAlwaysInstall.Checked;
                SignalChange();
            }
        }

        private void ChkLog_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                _communicationLogEnabled = this.chkLog.Checked;
                SignalChange();
            }
        }

        private void CboAnimation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // The selected text is looked up among the display strings to recover the enum
                // key. If no text matches, the previous animation is kept.
                foreach (KeyValuePair<TradeMakerAdvertisingAnimation, string> val in _animationComboItems)
                {
                    if (val.Value.Equals(cboAnimation.Text))
                    {
                        _tradeMakerAnimation = val.Key;
                    }
                }
                SignalChange();
            }
        }

        private void ButtonChangePassword_Click(object sender, EventArgs e)
        {
            // The password dialog belongs to the shell; this form only launches it and tracks no
            // state for it.
            _shell.ShowChangePasswordDialog(false);
        }

        private void ChkRememberPassword_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                this._storePassword = chkRememberPassword.Checked;
                SignalChange();
            }
        }

        /// <summary>
        /// Converts the chosen culture name into a CultureInfo and re-renders the samples. A
        /// non-Gregorian calendar is replaced by Gregorian when the culture accepts it.
        /// Non-critical failures are logged and leave _locale unchanged. SignalChange runs in every
        /// case.
        /// </summary>
        private void CboLocale_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                string newLocale = cboLocale.SelectedValue as string;
                if (!string.IsNullOrEmpty(newLocale))
                {
                    try
                    {
                        CultureInfoConverter ciConverter = new CultureInfoConverter();
                        _locale = (CultureInfo)ciConverter.ConvertFromString(newLocale);
                        // If the culture refuses the Gregorian calendar, the error is logged and
                        // the culture keeps its own calendar for the samples.
                        if (!(_locale.DateTimeFormat.Calendar is GregorianCalendar))
                        {
                            try
                            {
                                _locale.DateTimeFormat.Calendar = new GregorianCalendar();
                            }
                            catch (Exception ex)
                            {
                                if (Util.IsCriticalException(ex))
                                {
                                    throw ex;
                                }
                                ClientStation.Log.Error("Unable to change CultureInfo into using a Gregorian calendar.", ex);
                            }
                        }
                        this.FormatSamples(_locale);
                    }
                    catch (Exception ex)
                    {
                        if (Util.IsCriticalException(ex))
                        {
                            throw;
                        }
                        ClientStation.Log.Error("Options - failed to create CultureInfo for '" + newLocale + "'", ex);
                    }
                }
                SignalChange();
            }
        }

        private void CboTextSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // SelectedValue is the item's IntData, from 0 (smallest) to 4 (largest), as bound
                // in LoadSettings.
                int newTextSize = Convert.ToInt16(cboTextSize.SelectedValue);

                this._textSize = newTextSize;

                SignalChange();
            }
        }

        private void ChkExtendedAppLog_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                _extendedLogging = this.chkExtendedAppLog.Checked;
                this.SignalChange();
            }
        }

        /// <summary>
        /// Bound to Click rather than CheckedChanged, so only user clicks reach it. The _isLoading
        /// check is a second guard.
        /// </summary>
        private void ChkAmountUseClassic_Click(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                _amountUseClassic = this.chkAmountUseClassic.Checked;
                this.SignalChange();
            }
        }

        private void ChkShowFXSpread_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                _showForexSpread = this.chkShowFXSpread.Checked;
                this.SignalChange();
            }
        }

        /// <summary>
        /// Stores the auto-logout choice. When the server allows auto-logout, the minutes box
        /// follows the checkbox and the value handler runs again so the current minutes are
        /// re-checked against the server range. Otherwise the box stays disabled.
        /// </summary>
        private void CheckBoxAutoLogoutEnabled_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                _autoLogoutEnabled = this.checkBoxAutoLogoutEnabled.Checked;

                if (!_serverConnection.UserAccessInformation.AutoLogoutDisabledOnServer)
                {
                    this.numericUpDownTimeOut.Enabled = _autoLogoutEnabled;
                    this.NumericUpDownTimeOut_ValueChanged(this, null);
                }
                else
                {
                    this.numericUpDownTimeOut.Enabled = false;
                }
                this.SignalChange();
            }
        }

        /// <summary>
        /// Takes the minutes only when they are within the server's inclusive range; a value of 0
        /// instead takes the server default. Example: range 5–60 with a value of 30 stores 30,
        /// while a value of 0 stores AutoLogoutDefaultMinutes. Values outside the range are
        /// ignored.
        /// </summary>
        private void NumericUpDownTimeOut_ValueChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                int newValue = (int)this.numericUpDownTimeOut.Value;
                if (_serverConnection.UserAccessInformation.AutoLogoutMinMinutes <= newValue && newValue <= _serverConnection.UserAccessInformation.AutoLogoutMaxMinutes)
                {
                    _autologoutClientDefinedMinutes = newValue;

                    this.SignalChange();
                }
                if (newValue == 0)
                {
                    _autologoutClientDefinedMinutes = _serverConnection.UserAccessInformation.AutoLogoutDefaultMinutes;
                    this.SignalChange();
                }
            }
        }

        private void CboOrderSaftySetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // Both order bits are cleared before the chosen key is ORed back in, so switching
                // choices never leaves two set. Example: EnableOrders|EnableQuickTrade plus a
                // choice of Approve gives ApproveLimitOrdersAboveMinSize|EnableQuickTrade.
                _tradingSafetySettings &= ~(TradingSafetyFlags.ApproveLimitOrdersAboveMinSize | TradingSafetyFlags.EnableOrders);
                foreach (KeyValuePair<TradingSafetyFlags, string> val in _tradingSafetyOrderComboItems)
                {
                    if (val.Value.Equals(cboOrderSaftySetting.Text))
                    {
                        _tradingSafetySettings |= val.Key;
                    }
                }
                SignalChange();
            }
        }

        private void CboQuickTradeSaftySetting_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                // Only the quick-trade bit is cleared, so the order-safety and clear-amount flags
                // survive this change.
                _tradingSafetySettings &= ~TradingSafetyFlags.EnableQuickTrade;
                foreach (KeyValuePair<TradingSafetyFlags, string> val in _tradingSafetyQuickTradeComboItems)
                {
                    if (val.Value.Equals(cboQuickTradeSaftySetting.Text))
                    {
                        _tradingSafetySettings |= val.Key;
                    }
                }
                SignalChange();
            }
        }

        /// <summary>
        /// One checkbox drives three clear-amount flags together. LoadSettings checks the box when
        /// any of the three is set, so a partial set becomes all three or none after the next
        /// click.
        /// </summary>
        private void ChkResetAfterReset_CheckedChanged(object sender, EventArgs e)
        {
            if (!_isLoading)
            {
                if (chkResetAfterTrade.Checked)
                {
                    _tradingSafetySettings |= TradingSafetyFlags.ClearAmountAfterTradeMarket | TradingSafetyFlags.ClearAmountAfterTradePending | TradingSafetyFlags.ClearAmountAfterTradeStopOrLimit;
                }
                else
                {
                    _tradingSafetySettings &= ~(TradingSafetyFlags.ClearAmountAfterTradeMarket | TradingSafetyFlags.ClearAmountAfterTradePending | TradingSafetyFlags.ClearAmountAfterTradeStopOrLimit);
                }
                SignalChange();
            }
        }

        private void CboSounds_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handler also fires during loading and while defaults are re-applied. Both cases
            // must not write the programmatic selection into the memento.
            if (_isLoading || _isSettingSoundDefaults)
            {
                return;
            }
            AssociateSelectedSoundWithSelectedEvent();
            SignalChange();
        }

        /// <summary>
        /// Shows the sound assigned to the newly selected event. The index is applied only if the
        /// combo holds that many items, and GetSoundIndex returns 0 (None) when nothing matches.
        /// </summary>
        private void LbEvents_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            var selectedSoundEvent = lbEvents.SelectedItem as SimpleComboItem;
            if (selectedSoundEvent == null)
            {
                return;
            }
            int soundIndex = GetSoundIndex(this._notificationSettingsStoreMemento, selectedSoundEvent.StringData);
            if (cboSounds.Items.Count > soundIndex)
            {
                cboSounds.SelectedIndex = soundIndex;
            }
        }

        private void ChkEnableSoundAlerts_CheckedChanged(object sender, EventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            // The memento and the field are updated together, so the value is saved with the other
            // sound settings and the controls can be enabled or disabled right away.
            _notificationSettingsStoreMemento.EnableSoundAlerts = _enableSoundAlerts = chkEnableSoundAlerts.Checked;
            EnableDisableSoundControls(_enableSoundAlerts);
            SignalChange();
        }

        /// <summary>
        /// Both colour radios share this handler, and it fires for the one being unchecked as well.
        /// Only the checked sender updates the field, while SignalChange runs for both events.
        /// </summary>
        private void rbColors_CheckedChanged(object sender, EventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            if (((RadioButton)sender).Checked)
            {
                _useSecondAlternativePriceColors = sender == rbSecondAlternativeColors;
            }
            SignalChange();
        }

        /// <summary>
        /// Only the "disabled" radio is wired to this handler, and the "enabled" radio is forced to
        /// its opposite. A change counts only when it differs from the server's mode and does not
        /// come from a cloud update.
        /// </summary>
        private void radioRealTimeNetting_CheckedChanged(object sender, EventArgs e)
        {
            if (_isLoading)
            {
                return;
            }
            radioRealTimeNettingEnabled.Checked = !radioRealTimeNettingDisabled.Checked;
            // Example: _nettingMode is RealTime and the user selects disabled. EndOfDay differs
            // from RealTime, so the flag becomes true and ApplyChanges will save it.
            _nettingModeHasChanged = _nettingMode != (radioRealTimeNettingEnabled.Checked ? PositionNettingMode.RealTime : PositionNettingMode.EndOfDay) && !_isCloudSettingsUpdate;
            SignalChange();
        }

        #endregion

        #region Other Button Event Handlers

        /// <summary>
        /// Creates a new key pair, but only in integrated or recovery login. Pending settings are
        /// offered for saving first: Abort ends everything and Cancel skips the key step.
        /// Integrated login generates without asking. Success sets DialogResult to Retry, which
        /// closes the modal dialog and reports Retry to the caller.
        /// </summary>
        private void BtnGenKey_Click(object sender, EventArgs e)
        {
            DialogResult res;
            if (_serverConnection.LoggedInMode == LoginMode.IntegratedLogin
                || _serverConnection.LoggedInMode == LoginMode.RecoveryLogin)
            {
                // Check if any settings have been changed and give a warning to save these before generating key.
                res = CheckIfSettingsAreSaved();
                if (res != DialogResult.Abort)
                {
                    if (res != DialogResult.Cancel)
                    {
                        ContactPointInfo info = ClientStation.Resources.GetContactPointInfo(ContactPointTypes.Validation);

                        // An integrated login is treated as already confirmed. A recovery login
                        // asks the user, using contact-point text for the validation contact.
                        if (_serverConnection.LoggedInMode == LoginMode.IntegratedLogin)
                            // if no key-file registered for the user connected, generate key without asking
                            res = DialogResult.Yes;
                        else
                            res = UserMessage.AskQuestion(
                            ContactPointHelper.DisplayText(Strings.OptionsKeyGenAsk1, info), true, false,
                            null);

                        if (res == DialogResult.Yes)
                        {
                            if (_serverConnection.GenerateNewKeyPair())
                            {
                                // The success message includes the contact text, a link text and a
                                // link address taken from the same contact-point info.
                                UserMessage.Information(ContactPointHelper.ContactText(Strings.OptionsKeyGenerated1, info), ContactPointHelper.LinkText(info),
                                    ContactPointHelper.LinkUrl(info));
                                if (res != DialogResult.Abort)
                                    base.DialogResult = DialogResult.Retry;
                            }
                            else
                            {
                                ClientStation.Log.Error("KeyManagement: Could not generate new key pair");
                                res = UserMessage.Error(Strings.OptionsKeyGenerateError);
                            }
                        }
                    }
                }
            }
            else
            {
                ClientStation.Log.Error("KeyManagement: Generate key called in wrong login mode.");
                res = UserMessage.Error(Strings.LoginKeyManagementError);
            }
            // Abort from any prompt skips the refresh. Otherwise the key buttons are re-evaluated,
            // because the key container may have changed.
            if (res != DialogResult.Abort)
            {
                this.SetEncryptionButtonState();
            }
        }

        /// <summary>
        /// Deletes the key pair after offering to save pending settings and asking the user to
        /// confirm. Success sets DialogResult to Retry unless the information message returned
        /// Abort.
        /// </summary>
        private void BtnDelKey_Click(object sender, EventArgs e)
        {
            DialogResult res;
            // Check if any settings have been changed and give a warning to save these before deleting key.
            res = CheckIfSettingsAreSaved();
            if (res != DialogResult.Abort)
            {
                if (res != DialogResult.Cancel)
                {
                    res = UserMessage.AskQuestion(Strings.OptionsKeyDelAsk, true, false, null);
                    if (res == DialogResult.Yes)
                    {
                        if (_serverConnection.DeleteKeyPair())
                        {
                            res = UserMessage.Information(Strings.OptionsKeyDeleted);
                            if (res != DialogResult.Abort)
                                base.DialogResult = DialogResult.Retry;
                        }
                        else
                        {
                            ClientStation.Log.Error("KeyManagement: Could not delete key pair");
                            res = UserMessage.Error(Strings.OptionsKeyDeleteError);
                        }
                    }
                }
            }
            // The buttons are refreshed after any outcome except Abort, so Delete and Backup
            // become disabled once the key container is empty.
            if (res != DialogResult.Abort)
                this.SetEncryptionButtonState();
        }

        /// <summary>
        /// Backs up the key pair. The user picks a directory, then enters a PIN, and both go to
        /// SaveKeyPair. There is no save-settings check here, because a backup does not change the
        /// login.
        /// </summary>
        private void BtnBackKey_Click(object sender, EventArgs e)
        {
            DialogResult res;
            using (LoadSaveKeyForm saveForm = new LoadSaveKeyForm(true))
            {
                res = saveForm.ShowDialog(this);
                if (res == DialogResult.OK)
                {
                    using (PinCodeKeyForm pinform = new PinCodeKeyForm())
                    {
                        res = pinform.ShowDialog(this);
                        if (res == DialogResult.OK)
                        {
                            if (_serverConnection.SaveKeyPair(pinform.Pin, saveForm.Directory))
                            {
                                res = UserMessage.Information(Strings.OptionsKeySaved);
                            }
                            else
                            {
                                ClientStation.Log.Error("KeyManagement: Could not save key pair.");
                                res = UserMessage.Error(Strings.OptionsKeySaveError);
                            }
                        }
                    }
                }
            }
            if (res != DialogResult.Abort)
                SetEncryptionButtonState();
        }

        /// <summary>
        /// Restores a key pair from a backup directory with a PIN; only a recovery login allows
        /// this. Pending settings are offered for saving first. Success sets DialogResult to Retry.
        /// Failures, whether reported through the return value or thrown as a ConnectionException,
        /// are turned into one of three warnings by error code.
        /// </summary>
        private void BtnLoadKey_Click(object sender, EventArgs e)
        {
            DialogResult res;
            // Check if any settings have been changed and give a warning to save these before loading key.
            res = CheckIfSettingsAreSaved();
            if (res != DialogResult.Abort)
            {
                if (res != DialogResult.Cancel)
                {
                    if (_serverConnection.LoggedInMode == LoginMode.RecoveryLogin)
                    {
                        using (LoadSaveKeyForm loadForm = new LoadSaveKeyForm(false))
                        {
                            res = loadForm.ShowDialog(this);
                            if (res == DialogResult.OK)
                            {
                                // Confirmation is switched off, so the PIN form asks for the PIN
                                // once rather than twice.
                                using (PinCodeKeyForm pinform = new PinCodeKeyForm() { EnableConfirm = false })
                                {
                                    res = pinform.ShowDialog(this);
                                    if (res == DialogResult.OK)
                                    {
                                        string directory = loadForm.Directory.Trim();
                                        // The directory always ends with the separator before it
                                        // is passed on. Example: "C:\keys" becomes "C:\keys\";
                                        // "C:\keys\" stays as it is.
                                        if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                        {
                                            directory = directory + Path.DirectorySeparatorChar;
                                        }
                                        try
                                        {
                                            if (_serverConnection.RestoreKeyPair(pinform.Pin, directory))
                                            {
                                                res = UserMessage.Information(Strings.OptionsKeyRestored);
                                                if (res != DialogResult.Abort)
                                                    base.DialogResult = DialogResult.Retry;
                                            }
                                            else
                                            {
                                                ClientStation.Log.Warn("KeyManagement: Failed to restore security key. " + _serverConnection.ErrorText + " (" + _serverConnection.ErrorCode + ")");
                                                // Two specific connection error codes choose the
                                                // weak-key and wrong-password warnings. Any other
                                                // code gets the check-file warning.
                                                switch (_serverConnection.ErrorCode)
                                                {
                                                    case -2146893819:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorWeakKey);
                                                        break;
                                                    case 86:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorPassword);
                                                        break;
                                                    default:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorCheckFile);
                                                        break;
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            if (Util.IsCriticalException(ex))
                                            {
                                                throw;
                                            }
                                            ClientStation.Log.Error("KeyManagement: Failed to restore security key.", ex);
                                            // Only ConnectionException carries an error code. Any
                                            // other non-critical exception is logged and gets no
                                            // user message.
                                            ConnectionException connectionException = ex as ConnectionException;
                                            if (connectionException != null)
                                            {
                                                switch (connectionException.ErrorCode)
                                                {
                                                    case -2146893819:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorWeakKey, ex);
                                                        break;
                                                    case 86:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorPassword, ex);
                                                        break;
                                                    default:
                                                        res = UserMessage.Warning(Strings.OptionsKeyRestoreErrorCheckFile, ex);
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (res != DialogResult.Abort)
                SetEncryptionButtonState();
        }

        private void BtnEditCustomServers_Click(object sender, EventArgs e)
        {
            // The custom-environment editor is reached from this button or from F2 in the
            // environment combo.
            this.ProcessEnvironmentModification();
        }

        private void CbxEnvironment_KeyUp(object sender, KeyEventArgs e)
        {
            // F2 in the environment combo opens the same editor as the edit button.
            if (e.KeyCode == Keys.F2)
            {
                this.ProcessEnvironmentModification();
            }
        }

        private void BtnResetAmounts_Click(object sender, EventArgs e)
        {
            // Deleting stored amount data cannot be undone, so the user must answer Yes. Only
            // ClientStationException is caught and shown.
            if (DialogResult.Yes == UserMessage.AskQuestion(Strings.AmountDataDeleteAll, false, false, null))
            {
                try
                {
                    _shell.Instruments.DeleteAllAmountData();
                    UserMessage.Information(Strings.AmountDataDeleteAllSuccess);
                }
                catch (ClientStationException ex)
                {
                    UserMessage.Error(ex);
                }
            }
        }

        private void LinkLabelShowLogfile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The log file lives in the shell's local application data folder. UseShellExecute
                // opens it with whatever program Windows associates with the file type.
                string fileName = Path.Combine(_shell.GetLocalGenericApplicationDataFolder(), "TorlaRo.log");
                ProcessStartInfo info = new ProcessStartInfo(fileName) { UseShellExecute = true };
                Process.Start(info);
            }
            catch (Exception ex)
            {
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
                // Non-critical failures, such as a missing file or no associated program, are
                // logged and shown using the same localized text.
                ClientStation.Log.Error(Strings.ShellFailedToOpenLogFile, ex);
                UserMessage.Error(new ClientStationException(Strings.ShellFailedToOpenLogFile, ex));
            }
        }

        private void LinkLabelCreateProblemReport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The problem report gets the client id, user id and current workspace name from the
            // settings.
            using (ProblemReportForm form = new ProblemReportForm(_settings.ClientId, _settings.UserId, _settings.CurrentWorkspace))
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        /// Resets every event to its default sound by replacing the memento with an empty one and
        /// reloading the lists. Whether Apply turns on then depends on the new memento's
        /// HasChanges.
        /// </summary>
        private void BtnUseDefaults_Click(object sender, EventArgs e)
        {
            // The flag keeps CboSounds_SelectedIndexChanged from writing the reloaded selection
            // back into the fresh memento.
            _isSettingSoundDefaults = true;
            _notificationSettingsStoreMemento = _notificationSettingsStore.GetEmptyMemento();
            LoadSoundsSettings();
            _isSettingSoundDefaults = false;
            SignalChange();
        }

        private void BtnPlay_Click(object sender, EventArgs e)
        {
            SimpleComboItem soundItem = cboSounds.SelectedItem as SimpleComboItem;
            if (soundItem == null)
            {
                return;
            }
            // The built-in id comes from the selected combo item, while the file path comes from
            // the event's stored setting. Util.PlaySound receives both.
            BuiltInOrSystemSound sound = (BuiltInOrSystemSound)soundItem.IntData;
            SimpleComboItem eventItem = lbEvents.SelectedItem as SimpleComboItem;
            if (eventItem == null)
            {
                return;
            }
            string eventName = eventItem.StringData;
            NotificationSetting setting = _notificationSettingsStoreMemento.GetEventSetting(eventName);
            Util.PlaySound(setting.SoundPath, sound);
        }

        /// <summary>
        /// Lets the user pick a .wav file, adds it to the sound list (or finds it if already
        /// listed), selects it and assigns it to the selected event. Non-fatal exceptions are
        /// logged and swallowed.
        /// </summary>
        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                soundsOpenFileDialog.CheckFileExists = true;
                soundsOpenFileDialog.CheckPathExists = true;
                soundsOpenFileDialog.Filter = string.Format(SoundsOpenFileDialogFilter, Strings.FileTypeDescriptionWav, SoundFileType);
                soundsOpenFileDialog.Multiselect = false;
                soundsOpenFileDialog.Title = Strings.SoundOpenFileDialogTitle;
                // The start folder is the Media folder beside the system directory. For example,
                // with C:\Windows\System32 as system directory it starts in C:\Windows\Media.
                soundsOpenFileDialog.InitialDirectory = Path.Combine(Directory.GetParent(Environment.SystemDirectory).FullName, MediaFolderName);
                if (soundsOpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = soundsOpenFileDialog.FileName;
                    // Selecting the index raises CboSounds_SelectedIndexChanged, which already
                    // assigns the sound; the explicit call below assigns it again with the same
                    // result.
                    cboSounds.SelectedIndex = AddNewCustomSoundToSoundsComboBox(fileName);
                    AssociateSelectedSoundWithSelectedEvent();
                    SignalChange();
                }
            }
            catch (Exception ex)
            {
                if (Util.IsFatalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("Options - failed to browse for sound files", ex);
            }
        }

        private void LvProtocols_DoubleClick(object sender, EventArgs e)
        {
            ShowProxySettingsForm();
        }

        private void BtnConfigureProxy_Click(object sender, EventArgs e)
        {
            ShowProxySettingsForm();
        }

        #endregion

        #region Validating Event Handlers

        /// <summary>
        /// Each keystroke is parsed into _port, and the error icon is set or cleared. Apply is
        /// re-evaluated only for a valid port. Example: "70000" is out of range, so _port becomes 0
        /// and an error is shown.
        /// </summary>
        private void TxtPort_TextChanged(object sender, EventArgs e)
        {
            if (
                !this._isLoading
                && this.ParseAndValidatePort(this.txtPort, ref this._port,
                    MinPortNumber, MaxPortNumber)
                )
            {
                this.SignalChange();
            }
        }

        private void TxtPort_Validating(object sender, CancelEventArgs e)
        {
            // A valid port clears the error and re-runs SignalChange. An invalid one cancels
            // validation, which keeps focus in the box. The Cancel button has CausesValidation
            // off, so the dialog can still be dismissed.
            if (ParseAndValidatePort(this.txtPort, ref this._port,
                    MinPortNumber, MaxPortNumber))
            {
                // This ensures any changes that were discarded due to the above error are enabled again
                this.SignalChange();
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Trims the text and parses it as an int; succeeds only when the result lies in [min,
        /// max]. Out-of-range values are reset to 0, and parse failures also leave 0. Examples with
        /// 1–65535: " 443 " gives true and 443; "0" gives false and 0; "abc" gives false and 0.
        /// </summary>
        internal static bool TryParsePort(string text, out int port,
            int min, int max)
        {
            if (int.TryParse(text.Trim(), out port))
            {
                if (port >= min && port <= max)
                {
                    return true;
                }
                else
                {
                    port = 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps TryParsePort and sets the error provider on the textbox; an empty string clears
        /// the error.
        /// </summary>
        private bool ParseAndValidatePort(TextBox txt, ref int port,
            int min, int max)
        {
            bool isInvalid = !TryParsePort(txt.Text, out port, min, max);
            this.errorProvider.SetError(txt, isInvalid ? ClientStation.Strings.ErrorInputValidPortNumber : "");
            return !isInvalid;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns an OptionTab into its page. Removed tabs give null. Module searches every page for
        /// a SettingsControl with ModuleDefaultSettingPageId, and the last match wins because the
        /// loop does not stop. If no page matches, Preferences is used.
        /// </summary>
        private TabPage GetTab(OptionTab tab)
        {
            TabPage tp = null;
            switch (tab)
            {
                case OptionTab.Security:
                    tp = tabSecurity;
                    break;
                case OptionTab.Connection:
                    tp = tabConnectionSettings;
                    break;
                case OptionTab.KeyManagement:
                    tp = tabKeyManagement;
                    break;
                case OptionTab.Preferences:
                    tp = tabPreferences;
                    break;
                case OptionTab.Language:
                    tp = tabLanguage;
                    break;
                case OptionTab.Trading:
                    tp = tabTradingSettings;
                    break;
                case OptionTab.Sounds:
                    tp = tabSounds;
                    break;
                case OptionTab.Orders:
                    tp = tabOrders;
                    break;
                case OptionTab.Confirmations:
                    tp = tabConfirmations;
                    break;
                case OptionTab.Colors:
                    tp = tabColors;
                    break;
                case OptionTab.Module:
                    foreach (TabPage page in tabContainer.TabPages)
                    {
                        foreach (Control ctrl in page.Controls)
                        {
                            if (ctrl.GetType().BaseType == typeof(SettingsControl) && ((SettingsControl)ctrl).Identifier == ModuleDefaultSettingPageId)
                            {
                                tp = page;
                            }
                        }
                    }
                    if (tp == null)
                    {
                        tp = tabPreferences;
                    }
                    break;
            }
            return tp;
        }

        /// <summary>
        /// Fills every field and control from the stored settings and the connection. It runs with
        /// _isLoading true (from Options_Load and Apply), so control handlers do not react. It ends
        /// by posting the authentication-URL check.
        /// </summary>
        private void LoadSettings()
        {
            bool currentLanguageFound = false;
            bool englishFound = false;
            string selectedLanguageCode = _settings.LanguageCode;
            _languages = new ArrayList();
            // The combo lists the server's languages. The stored language is added if the server
            // lacks it, English is added if missing, and the list is sorted by display text.
            if (_serverConnection.LanguageInfoList != null && _serverConnection.LanguageInfoList.Count > 0)
            {
                foreach (LanguageInfo languageInfo in _serverConnection.LanguageInfoList)
                {
                    string description = languageInfo.Description;
                    string code = languageInfo.LanguageCode;
                    // The match ignores case, and the server's spelling is kept for selection.
                    // Example: stored "EN" matches server "en", and SelectedValue becomes "en".
                    if (string.Compare(code, _settings.LanguageCode, true, CultureInfo.InvariantCulture) == 0)
                    {
                        currentLanguageFound = true;
                        selectedLanguageCode = code;
                    }
                    _languages.Add(new SimpleComboItem(description, code, SimpleComboItem.SortType.ByDisplay));
                }
            }
            if (!currentLanguageFound && _settings.LanguageDescription.Length > 0 && _settings.LanguageCode.Length > 0)
            {
                _languages.Add(new SimpleComboItem(_settings.LanguageDescription, _settings.LanguageCode, SimpleComboItem.SortType.ByDisplay));
            }
            foreach (SimpleComboItem language in _languages)
            {
                if (string.Compare(language.StringData, "en", true, CultureInfo.InvariantCulture) == 0)
                {
                    englishFound = true;
                }
            }
            if (!englishFound)
            {
                _languages.Add(new SimpleComboItem("English", "en", SimpleComboItem.SortType.ByDisplay));
            }
            _languages.Sort();
            if (_languages.Count > 0)
            {
                cboLanguage.DataSource = _languages;
                cboLanguage.DisplayMember = "Display";
                cboLanguage.ValueMember = "StringData";
                cboLanguage.SelectedValue = selectedLanguageCode;
            }
            else
            {
                lblSelectLanguage.Enabled = false;
                lblLanguage1.Enabled = false;
                lblLanguage2.Enabled = false;
                cboLanguage.Enabled = false;
            }

            _displayDateTimeInLocalZone = _settings.DisplayDateTimeInLocalZone;
            chkDisplayDateTimeInLocalZone.Checked = _displayDateTimeInLocalZone;
            TimeZoneId timeZoneId;
            // A missing time-zone id disables the local-time option and shows the warning label
            // instead.
            bool hasTimeZone = TimeZoneHelper.GetTimeZoneId(out timeZoneId);
            chkDisplayDateTimeInLocalZone.Enabled = hasTimeZone;
            labelTimeZoneWarning.Visible = !hasTimeZone;
            _languageCode = _settings.LanguageCode;
            _languageDescription = _settings.LanguageDescription;

            CultureInfo[] cultures;
            try
            {
                // Every specific culture is listed. If enumeration fails non-fatally, the list
                // falls back to the current culture alone.
                cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            }
            catch (Exception ex)
            {
                if (Util.IsFatalException(ex))
                {
                    throw;
                }
                ClientStation.Log.Error("Options - failed to get culture list for locale selection", ex);
                cultures = new CultureInfo[] { CultureInfo.CurrentCulture };
            }
            _cultures = new ArrayList();
            foreach (CultureInfo culture in cultures)
            {
                _cultures.Add(new SimpleComboItem(culture.DisplayName, culture.Name, SimpleComboItem.SortType.ByDisplay));
            }
            _cultures.Sort();
            if (_cultures.Count > 0)
            {
                cboLocale.DataSource = _cultures;
                cboLocale.DisplayMember = "Display";
                cboLocale.ValueMember = "StringData";
                // The combo shows the current culture, and _locale starts as that culture, so
                // SignalChange reports no locale change until the user picks another one.
                cboLocale.SelectedValue = CultureInfo.CurrentCulture.Name;
            }
            else
            {
                cboLocale.Enabled = false;
            }
            _locale = CultureInfo.CurrentCulture;
            FormatSamples(_locale);

            // The chained assignments set the field and the checkbox together. Their
            // CheckedChanged handlers return early because _isLoading is true.
            _workspaceSaveOnExit = chkSaveWorkspace.Checked = _settings.WorkspaceSaveOnExit;
            _workspacePromptUser = chkPromptUser.Checked = _settings.WorkspacePromptUser;
            _autoEnableTrading = chkAutoEnableTrading.Checked = _settings.AutoEnableTrading;
            _autoLogoutEnabled = _settings.AutoLogoutEnabled;
            _amountUseClassic = chkAmountUseClassic.Checked = _settings.AmountUseClassic;
            // The spread option matters only for cash instruments, so its panel is hidden when
            // Cash is not among the visible instrument types.
            panelSpreads.Visible = (_serverConnection.ClientVisibleInstruments & InstrumentTypes.Cash) != 0;
            _showForexSpread = chkShowFXSpread.Checked = _settings.ShowForexSpread;
            cboAnimation.Enabled = _advertisingEnabled = chkAdvertising.Checked = _settings.IsTradeMakerAdvertisingEnabled;
            _tradeMakerAnimation = _settings.TradeMakerAdvertisingAnimation;
            // The combo is selected by the display string mapped from the stored animation.
            cboAnimation.SelectedItem = _animationComboItems[_tradeMakerAnimation];

            _tradingSafetySettings = _settings.TradingSafetySettings;
            // With the Lite theme, quick trade is forced off in both the field and the stored
            // settings, so SignalChange sees no difference. The combo is also disabled.
            if (ClientStation.Resources.ThemeStyle == ThemeStyle.Lite)
            {
                _tradingSafetySettings &= ~TradingSafetyFlags.EnableQuickTrade;
                _settings.TradingSafetySettings = _tradingSafetySettings;
                cboQuickTradeSaftySetting.Enabled = false;
            }
            // Flags are mapped to combo choices. For orders, EnableOrders wins over Approve, and
            // None is used when neither is set.
            if ((_tradingSafetySettings & TradingSafetyFlags.EnableQuickTrade) != 0)
            {
                cboQuickTradeSaftySetting.SelectedItem = _tradingSafetyQuickTradeComboItems[TradingSafetyFlags.EnableQuickTrade];
            }
            else
            {
                cboQuickTradeSaftySetting.SelectedItem = _tradingSafetyQuickTradeComboItems[TradingSafetyFlags.None];
            }
            if ((_tradingSafetySettings & TradingSafetyFlags.EnableOrders) != 0)
            {
                cboOrderSaftySetting.SelectedItem = _tradingSafetyOrderComboItems[TradingSafetyFlags.EnableOrders];
            }
            else if ((_tradingSafetySettings & TradingSafetyFlags.ApproveLimitOrdersAboveMinSize) != 0)
            {
                cboOrderSaftySetting.SelectedItem = _tradingSafetyOrderComboItems[TradingSafetyFlags.ApproveLimitOrdersAboveMinSize];
            }
            else
            {
                cboOrderSaftySetting.SelectedItem = _tradingSafetyOrderComboItems[TradingSafetyFlags.None];
            }
            if ((_tradingSafetySettings & (TradingSafetyFlags.ClearAmountAfterTradeMarket | TradingSafetyFlags.ClearAmountAfterTradePending | TradingSafetyFlags.ClearAmountAfterTradeStopOrLimit)) != 0)
            {
                chkResetAfterTrade.Checked = true;
            }
            else
            {
                chkResetAfterTrade.Checked = false;
            }

            // Three cases: server-disabled (everything off and greyed), user-switchable (checkbox
            // and minutes follow the setting), and mandatory (checkbox locked to the stored value,
            // minutes always editable).
            if (_serverConnection.UserAccessInformation.AutoLogoutDisabledOnServer)
            {
                checkBoxAutoLogoutEnabled.Enabled = false;
                checkBoxAutoLogoutEnabled.Checked = false;
                numericUpDownTimeOut.Enabled = false;
            }
            else if (_serverConnection.UserAccessInformation.AutoLogoutCanBeOff)
            {
                checkBoxAutoLogoutEnabled.Enabled = true;
                checkBoxAutoLogoutEnabled.Checked = _autoLogoutEnabled;
                numericUpDownTimeOut.Enabled = _autoLogoutEnabled;
            }
            else
            {
                checkBoxAutoLogoutEnabled.Enabled = false;
                checkBoxAutoLogoutEnabled.Checked = _autoLogoutEnabled;
                numericUpDownTimeOut.Enabled = true;
            }
            // The logout panel disappears when the server disables auto-logout. The password
            // panels are hidden for federated logins.
            panelLogout.Visible = !_serverConnection.UserAccessInformation.AutoLogoutDisabledOnServer;
            panelRememberPassword.Visible = !_settings.IsFederated;
            panelChangePassword.Visible = !_settings.IsFederated;
            // A stored timeout of 0 means "use the server default". In both cases the shown value
            // is clamped to the server range. Example: range 5–60 with stored 90 shows 60; stored
            // 0 with default 30 shows 30.
            _autologoutClientDefinedMinutes = _settings.AutoLogoutTimeout;
            if (_autologoutClientDefinedMinutes == 0)
            {
                numericUpDownTimeOut.Value = SetNumericUpDownTimeOut(_serverConnection.UserAccessInformation.AutoLogoutDefaultMinutes);
            }
            else
            {
                numericUpDownTimeOut.Value = SetNumericUpDownTimeOut(_autologoutClientDefinedMinutes);
            }

            _broadcastEnabled = chkBroadcast.Checked = _settings.BroadcastEnabled;
            _alwaysInstallUpdates = chkAlwaysInstall.Checked = _settings.AlwaysInstallUpdates;
            _extendedLogging = chkExtendedAppLog.Checked = _settings.ExtendedLogging;
            _textSize = _settings.TextSize;
            _storePassword = chkRememberPassword.Checked = _settings.StorePassword;
            chkRememberPassword.Enabled = _settings.AllowStoredPassword;

            // Host, port and authentication URL are copied before FillEnvironmentCombo, which
            // reads _settings.Host and may overwrite _host.
            _host = _initialHostName = _settings.Host;
            _port = _settings.PortNumber;
            _authenticationServiceUrl = _settings.AuthenticationServiceUrl;
            FillEnvironmentCombo();

            _connectionTypes = new ArrayList();
            // With JsonRPC stored and an active login, the port box shows the port actually in
            // use. The tooltip names the stored type, the detected type, the port label and that
            // port.
            if (_settings.ConnectionType == ConnectionType.JsonRPC && _serverConnection.IsLoggedIn)
            {
                _port = _serverConnection.ConnectionSettings.Port;
                UIHelper.SetToolTip(toolTip, cboConnectionType, string.Format(CultureInfo.CurrentCulture, Strings.OptionsFormCurrentAutoDetectTooltip4,
                    StringHelper.GetString(ConnectionType.JsonRPC),
                    StringHelper.GetString(_serverConnection.ConnectionSettings.ConnectionType),
                    UIHelper.StripAcceleratorKeys(lblPort.Text),
                    _serverConnection.ConnectionSettings.Port));
            }
            txtPort.Text = _port.ToString(CultureInfo.CurrentCulture);
            _connectionTypes.Add(new SimpleComboItem(StringHelper.GetString(ConnectionType.JsonRPC), (int)ConnectionType.JsonRPC));
            _connectionTypes.Add(new SimpleComboItem(StringHelper.GetString(ConnectionType.DirectRPC), (int)ConnectionType.DirectRPC));
            _connectionTypes.Add(new SimpleComboItem(StringHelper.GetString(ConnectionType.HttpProxy), (int)ConnectionType.HttpProxy));
            cboConnectionType.DataSource = _connectionTypes;
            cboConnectionType.DisplayMember = "Display";
            cboConnectionType.ValueMember = "IntData";
            // _connectionType takes the stored value. If that value is not in the list, the combo
            // falls back to showing JsonRPC.
            cboConnectionType.SelectedValue = (int)(_connectionType = _settings.ConnectionType);
            if (cboConnectionType.SelectedValue == null)
            {
                cboConnectionType.SelectedValue = (int)ConnectionType.JsonRPC;
            }
            FillProtocolProxyList();
            _httpProxyDetectionMethod = _settings.HttpProxyDetectionMethod;
            _httpProxy = new ProxyInfo(_settings.HttpProxy);
            _communicationLogEnabled = chkLog.Checked = _settings.CommunicationLogEnabled;

            // Text sizes are listed from largest (4) to smallest (0). The IntData value is what
            // CboTextSize_SelectedIndexChanged stores.
            ArrayList textSizes = new ArrayList();
            textSizes.Add(new SimpleComboItem(Strings.OptionsTextSizeLargest, 4));
            textSizes.Add(new SimpleComboItem(Strings.OptionsTextSizeLarger, 3));
            textSizes.Add(new SimpleComboItem(Strings.OptionsTextSizeMedium, 2));
            textSizes.Add(new SimpleComboItem(Strings.OptionsTextSizeSmaller, 1));
            textSizes.Add(new SimpleComboItem(Strings.OptionsTextSizeSmallest, 0));
            cboTextSize.DataSource = textSizes;
            cboTextSize.DisplayMember = "Display";
            cboTextSize.ValueMember = "IntData";
            cboTextSize.SelectedValue = _settings.TextSize;

            // Sounds are loaded from the memento, so an Apply reload shows the memento's current
            // state rather than a fresh copy.
            LoadSoundsSettings();

            _useSecondAlternativePriceColors = _settings.UseSecondAlternativePriceColors;
            rbAlternativeColors.Checked = !_useSecondAlternativePriceColors;
            rbSecondAlternativeColors.Checked = _useSecondAlternativePriceColors;
            // The radios are set from the last known _nettingMode, which starts as Unknown until
            // the cloud read answers.
            SetupNettingModeControls();

            // Posted so the optional authentication dialog opens after loading finishes and the
            // options form is on screen.
            BeginInvoke(new MethodInvoker(this.ShowAuthenticationServiceUrlDialog));
        }

        /// <summary>
        /// When settings require an authentication service URL, asks for it together with the trade
        /// server. The prompt starts from the stored URL or a built-in default. OK stores the URL
        /// and marks a change. Any other result is copied to this form's DialogResult, which closes
        /// the options dialog.
        /// </summary>
        private void ShowAuthenticationServiceUrlDialog()
        {
            if (!_settings.AuthenticationServiceUrlRequired)
            {
                return;
            }
            using (EditCustomEnvironmentForm form = new EditCustomEnvironmentForm())
            {
                if (string.IsNullOrEmpty(_settings.AuthenticationServiceUrl))
                {
                    form.AuthenticationServiceUrl = "https://idp.sso.sys.dom";
                }
                else
                {
                    form.AuthenticationServiceUrl = _settings.AuthenticationServiceUrl;
                }
                form.TradeServer = _settings.Host;
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _authenticationServiceUrl = form.AuthenticationServiceUrl;
                    SignalChange();
                    return;
                }
                base.DialogResult = result;
            }
        }

        /// <summary>
        /// Shows one HTTPS row describing the current proxy method and details. The row is tagged
        /// as HttpProxy and selected, so the configure button and double-click have a target.
        /// </summary>
        private void FillProtocolProxyList()
        {
            try
            {
                lvProtocols.Items.Clear();
                lvProtocols.Items.Add(new ListViewItem(new string[] { "HTTPS", StringHelper.GetString(_settings.HttpProxyDetectionMethod, _settings.HttpProxy) }));
                lvProtocols.Items[0].Tag = ConnectionType.HttpProxy;
                lvProtocols.Focus();
                lvProtocols.Items[0].Selected = true;
            }
            finally
            {
                lvProtocols.EndUpdate();
            }
        }

        /// <summary>
        /// Fills the environment combo. The live and simulation entries get localized names, and
        /// placement tries to put live first and simulation second. Simulation is the default
        /// selection, replaced by the entry whose key equals the stored host. A final "add custom"
        /// entry with an empty key follows. Example: keys in order custom A, simulation, live give
        /// [live, A, simulation, add].
        /// </summary>
        private void FillEnvironmentCombo()
        {
            cbxEnvironment.Items.Clear();
            SimpleComboItem selectedItem = null;
            // The TradeServer text of the two fixed entries is overwritten in the settings
            // themselves, so the display follows the current language.
            _settings.MitsEnvironments[Settings.Constants.LiveServer].TradeServer = ClientStation.Strings.StatusLiveServer;
            _settings.MitsEnvironments[Settings.Constants.SimulationServer].TradeServer = ClientStation.Strings.StatusSimulationServer;
            foreach (KeyValuePair<string, EnvironmentInfo> environment in _settings.MitsEnvironments)
            {
                SimpleComboItem item = new SimpleComboItem(environment.Value.TradeServer, environment.Key);
                if (string.Compare(environment.Key, Settings.Constants.LiveServer, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (cbxEnvironment.Items.Count > 0)
                    {
                        cbxEnvironment.Items.Insert(0, item);
                    }
                    else
                    {
                        cbxEnvironment.Items.Add(item);
                    }
                }
                else if (string.Compare(environment.Key, Settings.Constants.SimulationServer, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (cbxEnvironment.Items.Count > 1)
                    {
                        cbxEnvironment.Items.Insert(1, item);
                    }
                    else
                    {
                        cbxEnvironment.Items.Add(item);
                    }
                    if (selectedItem == null)
                    {
                        selectedItem = item;
                    }
                }
                else
                {
                    cbxEnvironment.Items.Add(item);
                }
                // The key is compared with the stored host ignoring case. A match replaces the
                // simulation default.
                if (string.Compare(_settings.Host, environment.Key, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectedItem = item;
                }
            }
            // The empty key marks this item, and ProcessEnvironmentSwitch switches the combo to
            // free text when it is chosen.
            cbxEnvironment.Items.Add(new SimpleComboItem(Strings.AddCustomEnvironment, string.Empty));
            if (selectedItem != null)
            {
                cbxEnvironment.SelectedItem = selectedItem;
                // With no stored host, simulation is chosen and _hasChanged is forced true, so the
                // next save writes a host even though no control changed.
                if (string.IsNullOrEmpty(_settings.Host))
                {
                    _host = Settings.Constants.SimulationServer;
                    _hasChanged = true;
                }
            }
        }

        /// <summary>
        /// Applies a new environment selection. The "add custom" item makes the combo editable and,
        /// via the thread pool and Invoke, clears the text and shows a hint. A real item locks the
        /// combo to list mode and takes its key as host and its stored authentication URL. Host
        /// validation is off while this runs.
        /// </summary>
        private void ProcessEnvironmentSwitch()
        {
            _validateHostName = false;
            SimpleComboItem item = (SimpleComboItem)cbxEnvironment.SelectedItem;
            if (item != null)
            {
                if (string.IsNullOrEmpty(item.StringData))
                {
                    cbxEnvironment.DropDownStyle = ComboBoxStyle.DropDown;
                    // The pool thread calls back through Invoke, so the clearing runs on the UI
                    // thread once the current selection event has returned.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SetComboAddNewEnviroment));
                }
                else
                {
                    cbxEnvironment.DropDownStyle = ComboBoxStyle.DropDownList;
                    _host = item.StringData;
                    EnvironmentInfo environmentInfo;
                    if (_settings.MitsEnvironments.TryGetValue(_host, out environmentInfo))
                    {
                        _authenticationServiceUrl = environmentInfo.AuthenticationServiceUrl;
                    }
                }
                // The port rules depend only on the connection type, so they are re-applied after
                // any real selection.
                UpdatePort();
            }
            if (!_isLoading)
            {
                SignalChange();
            }
            _validateHostName = true;
        }

        /// <summary>
        /// Does nothing unless _hasChanged is set. Otherwise it commits netting mode, the order and
        /// confirmation controls, every field, the plug-in pages, the stored settings and the sound
        /// memento, in that order. It ends with SignalChange, which should find no remaining
        /// differences.
        /// </summary>
        private void SaveSettings()
        {
            if (_hasChanged)
            {
                try
                {
                    ApplyChanges();
                    orderSettingsControl.ApplyChanges();
                    confirmationsControl.ApplyChanges();
                    _settings.DisplayDateTimeInLocalZone = _displayDateTimeInLocalZone;
                    _settings.SetLanguage(_languageCode, _languageDescription);
                    // The locale is stored only if Util.SetLocale accepts the name; otherwise the
                    // old LocaleCode stays.
                    if (Util.SetLocale(_locale.Name))
                    {
                        _settings.LocaleCode = _locale.Name;
                    }
                    _settings.WorkspaceSaveOnExit = _workspaceSaveOnExit;
                    _settings.WorkspacePromptUser = _workspacePromptUser;
                    // Switching auto-enable from on to off sets ShowTradingDisabledWarning; the
                    // other direction leaves it untouched.
                    if (_settings.AutoEnableTrading && !_autoEnableTrading)
                    {
                        _settings.ShowTradingDisabledWarning = true;
                    }
                    _settings.AutoEnableTrading = _autoEnableTrading;
                    // AutoLogoutUserChanged is set only when the enabled state really flips in
                    // this save.
                    if (_settings.AutoLogoutEnabled != _autoLogoutEnabled)
                    {
                        _settings.AutoLogoutUserChanged = true;
                    }
                    _settings.AutoLogoutEnabled = _autoLogoutEnabled;
                    _settings.AutoLogoutTimeout = _autologoutClientDefinedMinutes;
                    _settings.BroadcastEnabled = _broadcastEnabled;
                    _settings.AlwaysInstallUpdates = _alwaysInstallUpdates;
                    _settings.TextSize = _textSize;
                    _settings.ExtendedLogging = _extendedLogging;
                    _settings.StorePassword = _storePassword;
                    _settings.PortNumber = _port;
                    _settings.ConnectionType = _connectionType;
                    _settings.HttpProxyDetectionMethod = _httpProxyDetectionMethod;
                    _settings.HttpProxy = new ProxyInfo(_httpProxy);
                    _settings.CommunicationLogEnabled = _communicationLogEnabled;
                    _settings.TradingSafetySettings = _tradingSafetySettings;
                    _settings.AmountUseClassic = _amountUseClassic;
                    _settings.ShowForexSpread = _showForexSpread;
                    _settings.IsTradeMakerAdvertisingEnabled = _advertisingEnabled;
                    _settings.TradeMakerAdvertisingAnimation = _tradeMakerAnimation;
                    _settings.Host = _host;
                    // The environment record for the current host is written with the current
                    // authentication URL, which keeps URLs from custom entries.
                    _settings.ModifyMitsEnvironment(new EnvironmentInfo(_host, _authenticationServiceUrl));
                    _settings.MitsEnvironmentHasBeenSwitched = _host != _initialHostName;
                    _settings.UseSecondAlternativePriceColors = _useSecondAlternativePriceColors;
                    SaveModuleSettings();
                    // SetAllSettings runs after all properties and module data are set. The
                    // memento is applied after it.
                    _settings.SetAllSettings();
                    _notificationSettingsStoreMemento.ApplyToParent();
                    // The relogin flag reflects only this save: communication fields changed and a
                    // session is active.
                    ShowReloginDialog = _communicationHasChanged && _serverConnection.IsLoggedIn;
                    SignalChange();
                }
                catch (ClientStationException ex)
                {
                    ClientStation.Log.Error("Options.SaveSettings() - Failed.", ex);
                    UserMessage.Error(ex);
                }
                catch (Exception ex)
                {
                    if (Util.IsCriticalException(ex))
                    {
                        throw;
                    }
                    UserMessage.Error(ClientStation.Strings.ErrorFailedToSaveSettings, ex);
                }
            }
        }

        /// <summary>
        /// Adds one tab per plug-in settings control, but only for standard, federated, read-only
        /// and demo logins. Modules are deduplicated by file name. Security, Key Management and
        /// Connection are taken out first and added back after the plug-in pages, so plug-in pages
        /// sit before them. Each page gets the stored ModuleSettings for its identifier.
        /// </summary>
        private void LoadModuleSettings()
        {
            IModuleHandler moduleHandler = _shell.Modules;
            ArrayList settingsModules = new ArrayList();
            this.Cursor = Cursors.WaitCursor;
            _moduleSettingsPages.Clear();
            // For any other login mode no plug-in pages are added and the help registration is
            // skipped.
            if (_serverConnection.LoggedInMode == LoginMode.StandardLogin
                || _serverConnection.LoggedInMode == LoginMode.FederatedLogin
                || _serverConnection.LoggedInMode == LoginMode.ReadOnlyLogin
                || _serverConnection.LoggedInMode == LoginMode.DemoLogin)
            {
                foreach (ModuleItem module in moduleHandler.Modules)
                {
                    if (module.ModuleTypeId == ClientModuleType.Plugin || module.ModuleTypeId == ClientModuleType.SettingsPlugin)
                    {
                        bool alreadyAdded = false;
                        foreach (ModuleItem addedModule in settingsModules)
                        {
                            if (addedModule.FileName == module.FileName)
                            {
                                alreadyAdded = true;
                                break;
                            }
                        }
                        if (!alreadyAdded)
                        {
                            settingsModules.Add(module);
                        }
                    }
                }

                TabPage selectedTab = tabContainer.SelectedTab;
                // Removing these three and re-adding them below moves them after every plug-in
                // page.
                tabContainer.TabPages.Remove(tabConnectionSettings);
                tabContainer.TabPages.Remove(tabKeyManagement);
                tabContainer.TabPages.Remove(tabSecurity);
                foreach (ModuleItem module in settingsModules)
                {
                    List<UserControl> settingsControls = null;
                    try
                    {
                        settingsControls = GetModuleSettingControls(module);
                        foreach (SettingsControl settingsControl in settingsControls)
                        {
                            _moduleSettingsPages.Add(settingsControl);
                        }
                    }
                    catch (ClientStationException ex)
                    {
                        ClientStation.Log.Error(ex.Message, ex);
                        // A load error is reported per module. Abort stops processing further
                        // modules; any other answer moves on to the next module.
                        DialogResult res = UserMessage.Error(Strings.OptionsDefaultSettingsPageLoadError, ex);
                        if (res == DialogResult.Abort)
                        {
                            return;
                        }
                    }
                    if (settingsControls != null)
                    {
                        foreach (SettingsControl settingsControl in settingsControls)
                        {
                            TabPage page = new TabPage()
                            {
                                AutoScroll = false,
                                Text = settingsControl.TabCaption,
                                UseVisualStyleBackColor = true,
                                Name = module.FileName.Replace(".", "")
                            };
                            // An empty caption from the control is replaced by the module's
                            // display name.
                            if (page.Text.Length == 0)
                            {
                                page.Text = module.DisplayName;
                            }
                            settingsControl.Location = new Point(0, 0);
                            settingsControl.Dock = DockStyle.Fill;
                            page.Controls.Add(settingsControl);
                            tabContainer.TabPages.Add(page);
                            // Edits on the page go through SettingPage_SettingChanged, which is
                            // ignored while _isLoading is true.
                            settingsControl.SettingChanged += SettingPage_SettingChanged;
                            if (ModuleDefaultSettingPageId == settingsControl.Identifier)
                            {
                                selectedTab = page;
                            }
                            ModuleSettingsPersistable persistable = new ModuleSettingsPersistable();
                            // Stored settings are looked up under the control's identifier
                            // ("file,type"). When nothing is stored, the control starts from an
                            // empty persistable.
                            ModuleSettings moduleSettings = _shell.GetData(settingsControl.Identifier) as ModuleSettings;
                            if (moduleSettings != null)
                            {
                                persistable.SetModuleSettings(moduleSettings);
                            }
                            settingsControl.InitializeState(persistable);
                        }
                    }
                }
                // Security is hidden only when the login is federated and the server also disables
                // auto-logout, since both its panels are hidden then. Example: federated with
                // auto-logout allowed still shows the tab.
                if (!_settings.IsFederated || !_serverConnection.UserAccessInformation.AutoLogoutDisabledOnServer)
                {
                    tabContainer.TabPages.Add(tabSecurity);
                }
                tabContainer.TabPages.Add(tabKeyManagement);
                tabContainer.TabPages.Add(tabConnectionSettings);
                // The tab that was selected before, or the plug-in page named by
                // ModuleDefaultSettingPageId, is selected again.
                tabContainer.SelectedTab = selectedTab;
                if (_shell != null)
                {
                    _shell.SetHelpRequested(this);
                }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// True as soon as any plug-in page reports a change. SignalChange uses this in its overall
        /// comparison.
        /// </summary>
        private bool HasModulesChanged()
        {
            foreach (SettingsControl settingsControl in _moduleSettingsPages)
            {
                if (settingsControl.HasChanged())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Persists only changed plug-in pages. Each one writes its state into a shared
        /// persistable, the resulting ModuleSettings is stored through the shell under the page
        /// identifier, and a ModuleSettingsChanged notification carries the control's type.
        /// </summary>
        private void SaveModuleSettings()
        {
            ModuleSettingsPersistable persistable = new ModuleSettingsPersistable();
            foreach (SettingsControl settingsControl in _moduleSettingsPages)
            {
                if (settingsControl.HasChanged())
                {
                    settingsControl.PersistState(persistable);
                    ModuleSettings moduleSettings = persistable.GetModuleSettings();
                    _shell.SetData(settingsControl.Identifier, moduleSettings);
                    _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ModuleSettingsChanged, settingsControl.GetType()));
                }
            }
        }

        /// <summary>
        /// Recomputes both change flags from scratch by comparing every field with the stored
        /// settings and asking the memento, plug-in pages, order and confirmation controls and the
        /// netting flag. It then refreshes the buttons. Reverting an edit therefore disables Apply
        /// again.
        /// </summary>
        private void SignalChange()
        {
            _hasChanged = false;
            _communicationHasChanged = false;
            if (_notificationSettingsStoreMemento.HasChanges)
            {
                _hasChanged = true;
            }
            if (_displayDateTimeInLocalZone != _settings.DisplayDateTimeInLocalZone)
            {
                _hasChanged = true;
            }
            if (_languageCode != _settings.LanguageCode)
            {
                _hasChanged = true;
            }
            // The locale is compared with the running culture, not the stored LocaleCode, because
            // LoadSettings starts _locale from CultureInfo.CurrentCulture.
            if (_locale.Name != CultureInfo.CurrentCulture.Name)
            {
                _hasChanged = true;
            }
            if (_workspaceSaveOnExit != _settings.WorkspaceSaveOnExit)
            {
                _hasChanged = true;
            }
            if (_workspacePromptUser != _settings.WorkspacePromptUser)
            {
                _hasChanged = true;
            }
            if (_broadcastEnabled != _settings.BroadcastEnabled)
            {
                _hasChanged = true;
            }
            if (_alwaysInstallUpdates != _settings.AlwaysInstallUpdates)
            {
                _hasChanged = true;
            }
            if (_textSize != _settings.TextSize)
            {
                _hasChanged = true;
            }
            if (_extendedLogging != _settings.ExtendedLogging)
            {
                _hasChanged = true;
            }
            if (_autoEnableTrading != _settings.AutoEnableTrading)
            {
                _hasChanged = true;
            }
            if (_autoLogoutEnabled != _settings.AutoLogoutEnabled)
            {
                _hasChanged = true;
            }
            if (_showForexSpread != _settings.ShowForexSpread)
            {
                _hasChanged = true;
            }
            if (_autologoutClientDefinedMinutes != _settings.AutoLogoutTimeout)
            {
                _hasChanged = true;
            }
            if (_amountUseClassic != _settings.AmountUseClassic)
            {
                _hasChanged = true;
            }
            if (_advertisingEnabled != _settings.IsTradeMakerAdvertisingEnabled)
            {
                _hasChanged = true;
            }
            if (_tradeMakerAnimation != _settings.TradeMakerAdvertisingAnimation)
            {
                _hasChanged = true;
            }
            if (_tradingSafetySettings != _settings.TradingSafetySettings)
            {
                _hasChanged = true;
            }
            if (_storePassword != _settings.StorePassword)
            {
                _hasChanged = true;
            }
            if (_authenticationServiceUrl != _settings.AuthenticationServiceUrl)
            {
                _hasChanged = true;
            }
            if (_useSecondAlternativePriceColors != _settings.UseSecondAlternativePriceColors)
            {
                _hasChanged = true;
            }
            // Any difference in host, port, connection type or proxy details also marks a
            // communication change, which can require a relogin after saving.
            if (_host != _settings.Host
                || _port != _settings.PortNumber
                || _connectionType != _settings.ConnectionType
                || _httpProxy != _settings.HttpProxy
                || _httpProxyDetectionMethod != _settings.HttpProxyDetectionMethod)
            {
                _communicationHasChanged = true;
                _hasChanged = true;
            }
            if (_communicationLogEnabled != _settings.CommunicationLogEnabled)
            {
                _hasChanged = true;
            }
            if (HasModulesChanged())
            {
                _hasChanged = true;
            }
            if (_notificationSettingsStoreMemento.HasChanges)
            {
                _hasChanged = true;
            }
            if (orderSettingsControl.ConfigurationHasChanges)
            {
                _hasChanged = true;
            }
            if (confirmationsControl.TradeConfirmationHasChanges)
            {
                _hasChanged = true;
            }
            if (_nettingModeHasChanged)
            {
                _hasChanged = true;
            }
            UpdateUIState();
        }

        /// <summary>
        /// Enables Apply only with pending changes. The prompt checkbox needs save-on-exit;
        /// password change and amount reset need a standard login; the port is editable except for
        /// JsonRPC. The edit-servers button appears only when the environment combo holds more than
        /// live, simulation and "add custom", that is, at least one custom entry.
        /// </summary>
        private void UpdateUIState()
        {
            btnApply.Enabled = _hasChanged;
            chkPromptUser.Enabled = chkSaveWorkspace.Checked;
            if (!_serverConnection.IsLoggedInStandard)
            {
                buttonChangePassword.Enabled = false;
            }
            else
            {
                buttonChangePassword.Enabled = true;
            }
            btnResetAmounts.Enabled = _serverConnection.IsLoggedInStandard;
            txtPort.Enabled = _connectionType != ConnectionType.JsonRPC;
            btnEditCustomServers.Visible = cbxEnvironment.Items.Count > 3;
            SetEncryptionButtonState();
        }

        /// <summary>
        /// Resizes the form by the gap between the default page size and the Preferences page size.
        /// Example: default width 500 and page width 480 make the form 20 pixels wider.
        /// </summary>
        private void SetDialogSize()
        {
            TabPage page = tabPreferences;
            int heightDifference = DefaultSettingsPageHeight - page.Size.Height;
            int widthDifference = DefaultSettingsPageWidth - page.Size.Width;
            this.Size = new Size(this.Size.Width + widthDifference, this.Size.Height + heightDifference);
        }

        /// <summary>
        /// Generate needs integrated or recovery login; Load needs recovery login. Delete and
        /// Backup need a non-empty key container with standard or secondary login, and Delete is
        /// also allowed on a key mismatch.
        /// </summary>
        private void SetEncryptionButtonState()
        {
            btnGenKey.Enabled = _serverConnection.LoggedInMode == LoginMode.IntegratedLogin
                || _serverConnection.LoggedInMode == LoginMode.RecoveryLogin;
            btnDelKey.Enabled = !_serverConnection.IsKeyContainerNullOrEmpty
                && (_serverConnection.LoggedInMode == LoginMode.StandardLogin
                    || _serverConnection.LoggedInMode == LoginMode.SecondaryLogin
                    || _serverConnection.KeyMismatch);
            btnBackKey.Enabled = !_serverConnection.IsKeyContainerNullOrEmpty
                && (_serverConnection.LoggedInMode == LoginMode.StandardLogin
                    || _serverConnection.LoggedInMode == LoginMode.SecondaryLogin);
            btnLoadKey.Enabled = _serverConnection.LoggedInMode == LoginMode.RecoveryLogin;
        }

        /// <summary>
        /// Returns Yes when nothing is pending. Otherwise it asks Yes/No/Cancel and saves on Yes.
        /// Callers stop on Abort, skip their action on Cancel, and go ahead on Yes or No.
        /// </summary>
        private DialogResult CheckIfSettingsAreSaved()
        {
            DialogResult res = DialogResult.Yes;
            if (_hasChanged)
            {
                res = UserMessage.AskQuestion(Strings.OptionsAskSave, true, true, null);
                if (res == DialogResult.Yes)
                {
                    SaveSettings();
                }
            }
            return res;
        }

        /// <summary>
        /// Renders sample values in the given culture: ten million as an amount, 12.3456 as a price
        /// with four decimals, and the current time and date. The time and date use local-time
        /// formatting when the local-zone option is set, and check-time formatting otherwise.
        /// </summary>
        private void FormatSamples(CultureInfo culture)
        {
            this.txtAmount.Text = Formatting.FormatAmount(10000000D, false, culture);
            this.txtPrice.Text = Formatting.FormatPrice(12.3456D, 4, 0, PriceFormatFlags.None, null, culture, PriceValidity.OK);
            DateTimeFormatFlags flags = this._displayDateTimeInLocalZone ? DateTimeFormatFlags.LocalTime : DateTimeFormatFlags.UseCheckTime;
            DateTime nowLocal = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);
            this.txtTime.Text = Dalneza.FrontEnd.ClientStation.Formatting.FormatTime(culture, nowLocal, flags);
            UIHelper.SetToolTip(this.toolTip, this.txtTime, UIHelper.FormatDateTimeToolTip(culture, nowLocal, DateTimeFormatType.Time, DateTimeToolTipType.TimeNoServerTime));
            this.txtDate.Text = Dalneza.FrontEnd.ClientStation.Formatting.FormatDate(culture, nowLocal, flags);
            UIHelper.SetToolTip(this.toolTip, this.txtDate, UIHelper.FormatDateTimeToolTip(culture, nowLocal, DateTimeFormatType.Date, DateTimeToolTipType.DateNoServerTime));
        }

        /// <summary>
        /// Opens the editor for custom environments, leaving out live and simulation; it returns if
        /// there are none. The current host's entry carries the stored authentication URL.
        /// Deletions and edits from the editor are applied for both OK and Cancel, and deleted
        /// entries also leave the combo.
        /// </summary>
        private void ProcessEnvironmentModification()
        {
            using (EditCustomEnvironmentsForm form = new EditCustomEnvironmentsForm())
            {
                foreach (KeyValuePair<string, EnvironmentInfo> environment in _settings.MitsEnvironments)
                {
                    if (string.Compare(environment.Key, Settings.Constants.LiveServer, StringComparison.OrdinalIgnoreCase) != 0
                        && string.Compare(environment.Key, Settings.Constants.SimulationServer, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        EnvironmentInfo item;
                        if (string.Compare(environment.Key, _settings.Host, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // For the current host, the editor gets a copy with the authentication
                            // URL from the settings rather than the URL kept in the environment
                            // table.
                            item = new EnvironmentInfo() { TradeServer = environment.Value.TradeServer, AuthenticationServiceUrl = _settings.AuthenticationServiceUrl };
                        }
                        else
                        {
                            item = environment.Value;
                        }
                        form.Items.Add(item);
                        if (string.Compare(environment.Key, _settings.Host, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            form.CurrentEnvironment = item.TradeServer;
                        }
                    }
                }
                if (form.Items.Count == 0)
                {
                    return;
                }
                form.ShowDialog(this);
                if (form.DialogResult == DialogResult.OK || form.DialogResult == DialogResult.Cancel)
                {
                    foreach (EnvironmentInfo item in form.DeletedItems)
                    {
                        _settings.DeleteMitsEnvironment(item);
                        foreach (SimpleComboItem smi in cbxEnvironment.Items)
                        {
                            // Combo items are matched to deleted entries by comparing the item key
                            // with TradeServer ordinally. Only the first match is removed.
                            if (string.CompareOrdinal(smi.StringData, item.TradeServer) == 0)
                            {
                                cbxEnvironment.Items.Remove(smi);
                                break;
                            }
                        }
                    }
                    foreach (EnvironmentInfo item in form.EditedItems)
                    {
                        _settings.ModifyMitsEnvironment(item);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Accepts anything Uri.CheckHostName recognizes as a DNS name, IPv4 or IPv6 address. Empty
        /// text or a name with a space gives Unknown and an error icon.
        /// </summary>
        private bool ValidateEnvironmentCombo(string host)
        {
            bool isValid = Uri.CheckHostName(host) != UriHostNameType.Unknown;
            if (isValid)
            {
                this.errorProvider.SetError(this.cbxEnvironment, "");
            }
            else
            {
                this.errorProvider.SetError(this.cbxEnvironment, ClientStation.Strings.ErrorInputValidHostnameOrIpAddress);
            }
            return isValid;
        }

        /// <summary>
        /// This is a code for handling thread-safe calls from SetComboAddNewEnviroment
        /// </summary>
        /// <param name="state"></param>
        private void SetComboAddNewEnviroment(object state)
        {
            // Invoke blocks this pool thread until the core method has run on the UI thread.
            this.Invoke(new ThreadStart(SetComboAddNewEnviromentCore));
        }

        /// <summary>
        /// This is an actual core code which called from SetComboAddNewEnviroment to bring a tooltip message and 
        /// opening a dropdown list of environment combobox
        /// </summary>
        private void SetComboAddNewEnviromentCore()
        {
            try
            {
                // Host validation is off while the text is cleared, so CbxEnvironment_Validating
                // does not reject the temporarily empty host. The finally block turns it back on.
                this._validateHostName = false;
                this._host = this.cbxEnvironment.Text = string.Empty;
            }
            finally
            {
                this._validateHostName = true;
            }

            // The hint appears just below the combo on the connection tab for 5000 ms.
            this.toolTip.Show(string.Format(Strings.HostNameHint1, Environment.NewLine), this.tabConnectionSettings,
                this.cbxEnvironment.Left, cbxEnvironment.Top + cbxEnvironment.Height, 5000);
        }

        /// <summary>
        /// When the server allows auto-logout, sets the minutes box range to the server limits
        /// inside BeginInit/EndInit. It returns the value clamped to the box's range. Example:
        /// range 5–60 turns 3 into 5 and 90 into 60.
        /// </summary>
        private int SetNumericUpDownTimeOut(int value)
        {
            if (_serverConnection.UserAccessInformation != null && !_serverConnection.UserAccessInformation.AutoLogoutDisabledOnServer)
            {
                numericUpDownTimeOut.BeginInit();
                numericUpDownTimeOut.Maximum = _serverConnection.UserAccessInformation.AutoLogoutMaxMinutes;
                numericUpDownTimeOut.Minimum = _serverConnection.UserAccessInformation.AutoLogoutMinMinutes;
                numericUpDownTimeOut.EndInit();
            }
            return MathHelper.Clamp(value, (int)this.numericUpDownTimeOut.Minimum, (int)this.numericUpDownTimeOut.Maximum);
        }

        /// <summary>
        /// Stores the combo choice for the selected event. An index below _firstCustomSoundIndex
        /// becomes a built-in sound with an empty path; a higher index becomes a custom file with
        /// sound None. Example: index 3 gives ChatReceived, index 11 gives the first custom file.
        /// </summary>
        private void AssociateSelectedSoundWithSelectedEvent()
        {
            SimpleComboItem eventItem = lbEvents.SelectedItem as SimpleComboItem;
            if (eventItem == null)
            {
                return;
            }
            int soundIndex = cboSounds.SelectedIndex;
            string eventName = eventItem.StringData;
            bool isBuiltInSound = soundIndex < _firstCustomSoundIndex;
            SimpleComboItem soundItem = cboSounds.SelectedItem as SimpleComboItem;
            NotificationSetting setting = new NotificationSetting(
                isBuiltInSound ? (BuiltInOrSystemSound)soundItem.IntData : BuiltInOrSystemSound.None,
                isBuiltInSound ? string.Empty : soundItem.StringData);
            _notificationSettingsStoreMemento.UpdateEventSetting(eventName, setting);
        }

        /// <summary>
        /// The sound controls follow the enable-alerts checkbox. The checkbox itself stays enabled
        /// so alerts can be turned back on.
        /// </summary>
        private void EnableDisableSoundControls(bool enable)
        {
            btnUseDefaults.Enabled = enable;
            lbEvents.Enabled = enable;
            cboSounds.Enabled = enable;
            btnPlay.Enabled = enable;
            btnBrowse.Enabled = enable;
        }

        /// <summary>
        /// Copies the current list, adds the file if it is new, and binds the new list. Binding a
        /// different list makes the combo rebuild its items. It returns the index of the new or
        /// existing entry.
        /// </summary>
        private int AddNewCustomSoundToSoundsComboBox(string pathToFile)
        {
            SimpleComboItem customSound = CreateCustomSoundComboItem(pathToFile);
            ArrayList sounds = new ArrayList();
            sounds.AddRange((ICollection)cboSounds.DataSource);
            int index = AddNewCustomSoundToArrayList(sounds, customSound);
            cboSounds.DataSource = sounds;
            return index;
        }

        /// <summary>
        /// Looks for an entry with the same path, ignoring case, among items that carry string
        /// data; built-in entries are skipped. If none is found, the item is appended and
        /// ArrayList.Add returns its index.
        /// </summary>
        private static int AddNewCustomSoundToArrayList(ArrayList arrayList, SimpleComboItem customSound)
        {
            int index = -1;
            for (int i = 0; i < arrayList.Count; i++)
            {
                SimpleComboItem item = (SimpleComboItem)arrayList[i];
                if (item.IsStringData && string.Compare(item.StringData, customSound.StringData, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    index = i;
                    break;
                }
            }
            if (-1 == index)
            {
                index = arrayList.Add(customSound);
            }
            return index;
        }

        private static SimpleComboItem CreateCustomSoundComboItem(string pathToFile)
        {
            // The combo shows just the file name. The stored value is the full path with invalid
            // path characters removed, and that is what later matching uses.
            return new SimpleComboItem(Path.GetFileName(pathToFile), FileHelper.RemoveInvalidPathChars(pathToFile), SimpleComboItem.SortType.Unsorted);
        }

        private static SimpleComboItem CreateBuiltInOrSystemSoundComboItem(string displayName, BuiltInOrSystemSound builtInOrSystemSound)
        {
            return new SimpleComboItem(displayName, (int)builtInOrSystemSound, SimpleComboItem.SortType.Unsorted);
        }

        /// <summary>
        /// Rebuilds the sound and event lists from the current memento. The eleven built-in entries
        /// come first, then each distinct custom file in the memento. Events are the four
        /// built-ins, plus the price alert when its module is present. The event selection is kept,
        /// and the matching sound is selected.
        /// </summary>
        private void LoadSoundsSettings()
        {
            chkEnableSoundAlerts.Checked = _enableSoundAlerts = _notificationSettingsStoreMemento.EnableSoundAlerts;
            EnableDisableSoundControls(_enableSoundAlerts);

            ArrayList sounds = new ArrayList()
            {
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundNone, BuiltInOrSystemSound.None),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundMarginCall, BuiltInOrSystemSound.MarginCall),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundTradeConfirmation, BuiltInOrSystemSound.TradeConfirmation),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundChatReceived, BuiltInOrSystemSound.ChatReceived),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundBroadcastMessage, BuiltInOrSystemSound.BroadcastMessage),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundPriceAlert, BuiltInOrSystemSound.PriceAlert),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundAsterisk, BuiltInOrSystemSound.Asterisk),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundBeep, BuiltInOrSystemSound.Beep),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundExclamation, BuiltInOrSystemSound.Exclamation),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundCriticalStop, BuiltInOrSystemSound.CriticalStop),
                CreateBuiltInOrSystemSoundComboItem(Strings.SoundQuestion, BuiltInOrSystemSound.Question)
            };
            // Everything added after this point is treated as a custom file by
            // AssociateSelectedSoundWithSelectedEvent and GetSoundIndex.
            _firstCustomSoundIndex = sounds.Count;
            foreach (NotificationSetting setting in _notificationSettingsStoreMemento.EventSettings)
            {
                if (!setting.IsBuiltInOrSystemSound())
                {
                    AddNewCustomSoundToArrayList(sounds, CreateCustomSoundComboItem(setting.CustomSoundPath));
                }
            }
            cboSounds.DataSource = sounds;
            cboSounds.DisplayMember = "Display";
            cboSounds.ValueMember = "IntData";

            ArrayList events = new ArrayList()
            {
                new SimpleComboItem(Strings.EventMarginCall, ClientStationConstants.BuiltInNotifications[ClientStationEvent.MarginCallReceived]),
                new SimpleComboItem(Strings.EventTradeConfirmation, ClientStationConstants.BuiltInNotifications[ClientStationEvent.TradeConfirmationsReceived]),
                new SimpleComboItem(Strings.EventChatReceived, ClientStationConstants.BuiltInNotifications[ClientStationEvent.ChatReceived]),
                new SimpleComboItem(Strings.EventBroadcastMessage, ClientStationConstants.BuiltInNotifications[ClientStationEvent.BroadcastReceived])
            };
            if (_shell.IsModulePresent("Alert.Price.Details", true))
            {
                events.Add(new SimpleComboItem(Strings.EventPriceAlert, "CustomPriceAlert"));
            }
            // On first load nothing is selected yet (-1), so the first event is used. After Use
            // Defaults the previous event stays selected.
            int selectedEventIndex = -1 != lbEvents.SelectedIndex ? lbEvents.SelectedIndex : 0;
            lbEvents.DataSource = events;
            lbEvents.DisplayMember = "Display";
            lbEvents.ValueMember = "StringData";
            lbEvents.SelectedIndex = selectedEventIndex;
            // The sound is set explicitly because LbEvents_SelectedIndexChanged returns early
            // while _isLoading is true.
            cboSounds.SelectedIndex = GetSoundIndex(_notificationSettingsStoreMemento, ((SimpleComboItem)events[selectedEventIndex]).StringData);
        }

        /// <summary>
        /// Finds the combo index of an event's sound. Built-in sounds are matched by id in the
        /// built-in range, custom files by exact path in the custom range. Index 0, the None entry,
        /// is returned when nothing matches.
        /// </summary>
        private int GetSoundIndex(ISoundSettingsMemento soundSettingsStore, string eventAsString)
        {
            NotificationSetting setting = soundSettingsStore.GetEventSetting(eventAsString);
            if (setting.IsBuiltInOrSystemSound())
            {
                for (int i = 0; i < _firstCustomSoundIndex; i++)
                {
                    if (((SimpleComboItem)cboSounds.Items[i]).IntData == (int)setting.BuiltInOrSystemSound)
                    {
                        return i;
                    }
                }
            }
            else
            {
                string customSoundPath = setting.CustomSoundPath;
                for (int i = _firstCustomSoundIndex; i < cboSounds.Items.Count; i++)
                {
                    if (customSoundPath.Equals(((SimpleComboItem)cboSounds.Items[i]).StringData))
                    {
                        return i;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Edits the HTTP proxy of the selected row in a separate dialog. The dialog works on a
        /// copy of the proxy info, and the fields and row text change only on OK, followed by
        /// SignalChange.
        /// </summary>
        private void ShowProxySettingsForm()
        {
            if (lvProtocols.SelectedItems.Count == 1)
            {
                using (ProtocolSettingsForm form = new ProtocolSettingsForm())
                {
                    form.ConnectionType = (ConnectionType)lvProtocols.SelectedItems[0].Tag;
                    if (form.ConnectionType == ConnectionType.HttpProxy)
                    {
                        form.ProxyDetectionMethod = _httpProxyDetectionMethod;
                        form.ProxyInfo = new ProxyInfo(_httpProxy);
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            _httpProxy = new ProxyInfo(form.ProxyInfo);
                            _httpProxyDetectionMethod = form.ProxyDetectionMethod;
                            UpdateSelectedProxy(_httpProxyDetectionMethod, form.ProxyInfo);
                            SignalChange();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the plug-in assembly and creates each exported SettingsControl subclass. A type
        /// with OwnerModule attributes naming types is kept only when at least one of those modules
        /// is loaded. Each control gets the identifier "file,type". Load and creation failures are
        /// logged and rethrown as ClientStationException with the module name.
        /// </summary>
        private List<UserControl> GetModuleSettingControls(ModuleItem moduleItem)
        {
            List<UserControl> settingsControls = new List<UserControl>();
            try
            {
                if (moduleItem.ModuleTypeId == ClientModuleType.Plugin || moduleItem.ModuleTypeId == ClientModuleType.SettingsPlugin)
                {
                    Assembly assembly = Util.LoadPluginAssembly(moduleItem.FileName, true);
                    foreach (Type type in assembly.GetExportedTypes())
                    {
                        if (type.IsSubclassOf(typeof(SettingsControl)))
                        {
                            bool include = true;
                            bool ownerModuleFound = false;
                            bool hasOwnerModule = false;
                            foreach (object attribute in type.GetCustomAttributes(true))
                            {
                                if (attribute is OwnerModuleAttribute)
                                {
                                    OwnerModuleAttribute ownerModule = (OwnerModuleAttribute)attribute;
                                    if (ownerModule.ModuleType != null)
                                    {
                                        hasOwnerModule = true;
                                        if (HasModuleOfType(ownerModule.ModuleType))
                                        {
                                            ownerModuleFound = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Example: a type whose only owner is an absent module is skipped,
                            // while a type with no owner attribute is always included.
                            if (hasOwnerModule && !ownerModuleFound)
                            {
                                include = false;
                            }
                            if (include)
                            {
                                SettingsControl settingsControl = (SettingsControl)assembly.CreateInstance(type.FullName);
                                if (settingsControl != null)
                                {
                                    // The identifier joins the module file name and the full type
                                    // name with a comma. It is the key for stored ModuleSettings
                                    // and for ModuleDefaultSettingPageId.
                                    settingsControl.Identifier = moduleItem.FileName + "," + settingsControl.GetType().FullName;
                                    settingsControls.Add(settingsControl);
                                }
                            }
                        }
                    }
                }
            }
            catch (ClientStationException ex)
            {
                ClientStation.Log.Error("OptionsForm.GetModuleSettingControls() - Failed to get settings for module: '" + moduleItem.TypeName + ", " + moduleItem.FileName + "'", ex);
                throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
            }
            catch (FileLoadException ex)
            {
                ClientStation.Log.Error("OptionsForm.GetModuleSettingControls() - Failed to get settings for module: '" + moduleItem.TypeName + ", " + moduleItem.FileName + "'", ex);
                throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
            }
            catch (MissingMethodException ex)
            {
                ClientStation.Log.Error("OptionsForm.GetModuleSettingControls() - Failed to instatiate object: '" + moduleItem.TypeName + ", " + moduleItem.FileName + "'", ex);
                throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
            }
            catch (TargetInvocationException ex)
            {
                ClientStation.Log.Error("OptionsForm.LoadModulePlugIn() - Exception during module instantiation: '" + moduleItem.TypeName + ", " + moduleItem.FileName + "'", ex);
                throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
            }
            catch (TypeLoadException ex)
            {
                ClientStation.Log.Error("OptionsForm.LoadModulePlugIn() - Exception during module instantiation: '" + moduleItem.TypeName + ", " + moduleItem.FileName + "'", ex);
                throw new ClientStationException(string.Format(CultureInfo.CurrentCulture, ClientStation.Strings.ErrorLoadingModule1, moduleItem.DisplayName), ex);
            }
            return settingsControls;
        }

        /// <summary>
        /// True when a window or plug-in module with that full type name is loaded. Other module
        /// kinds are not considered.
        /// </summary>
        private bool HasModuleOfType(Type moduleType)
        {
            if (moduleType == null)
            {
                throw new ArgumentNullException("moduleType");
            }
            IModuleHandler moduleHandler = _shell.Modules;
            foreach (ModuleItem module in moduleHandler.Modules)
            {
                ClientModuleType moduleTypeId = module.ModuleTypeId;
                if (moduleTypeId == ClientModuleType.Window || moduleTypeId == ClientModuleType.Plugin)
                {
                    if (module.TypeName == moduleType.FullName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Requests the integer PositionNettingMode client setting, but only with a standard login.
        /// The answer arrives later through CloudSettings_CloudSettingsUpdated.
        /// </summary>
        private void RequestCloudSettings()
        {
            if (!_serverConnection.IsLoggedInStandard)
            {
                return;
            }
            _cloudSettings.RequestReadCloudSettings(new CloudSettingInfo[]
            {
                new CloudSettingInfo()
                {
                    SettingType = CloudSettingType.Client,
                    Key = "PositionNettingMode",
                    DataType = CloudSettingDataType.Integer
                }
            });
        }

        /// <summary>
        /// Sends the chosen netting mode (1 for real time, 0 for end-of-day). If the service
        /// accepts the request, it waits up to 300 ms for the save-ended reply, then records the
        /// new mode and notifies the shell whether or not the reply came. If the request is
        /// refused, the radios are reset to the last known mode.
        /// </summary>
        private void SaveCloudSettingsSetting()
        {
            CloudSettingInfo nettingModeSetting = new CloudSettingInfo()
            {
                SettingType = CloudSettingType.Client,
                Key = "PositionNettingMode",
                DataType = CloudSettingDataType.Integer,
                IntValue = radioRealTimeNettingEnabled.Checked ? 1 : 0
            };
            // The flag is reset before sending, so a reply left over from an earlier save cannot
            // end the wait early.
            _nettingModeSaved = false;
            if (_cloudSettings.RequestSaveCloudSettings(new List<CloudSettingInfo>() { nettingModeSetting }))
            {
                WaitOnFlag(ref _nettingModeSaved, 300);
                _nettingMode = radioRealTimeNettingEnabled.Checked ? PositionNettingMode.RealTime : PositionNettingMode.EndOfDay;
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.NettingModeChanged, null));
                return;
            }
            SetNettingModeCheckBoxState(_nettingMode);
        }

        /// <summary>
        /// Pumps messages until the flag is true or the timeout in milliseconds passes. Because the
        /// flag is a reference to a field, the save-ended handler running during DoEvents can set
        /// it. Example: the reply arrives after 40 ms, so the loop ends early and returns true. One
        /// extra Wait runs after the loop.
        /// </summary>
        private static bool WaitOnFlag(ref bool flag, int timeout)
        {
            int start = Environment.TickCount;
            int elapsed = 0;
            while (!flag && elapsed < timeout)
            {
                Wait();
                // Subtracting TickCount values gives the right elapsed time even when the counter
                // wraps past its int range.
                elapsed = Environment.TickCount - start;
            }
            Wait();
            return flag;
        }

        /// <summary>
        /// Processes pending window messages, then sleeps one millisecond; the finally block makes
        /// the sleep happen even if a handler throws.
        /// </summary>
        private static void Wait()
        {
            try
            {
                Application.DoEvents();
            }
            finally
            {
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Records the mode and updates the radios; used after a cloud read and when a save request
        /// is refused.
        /// </summary>
        private void SetNettingModeCheckBoxState(PositionNettingMode nettingMode)
        {
            _nettingMode = nettingMode;
            SetupNettingModeControls();
        }

        /// <summary>
        /// Mirrors _nettingMode in the radios. Unknown leaves both unchecked and, with Unknown or
        /// without partner permission, both disabled. The whole panel is shown only when the
        /// partner allows switching. Setting Checked raises radioRealTimeNetting_CheckedChanged.
        /// </summary>
        private void SetupNettingModeControls()
        {
            radioRealTimeNettingEnabled.Checked = _nettingMode == PositionNettingMode.RealTime;
            radioRealTimeNettingDisabled.Checked = _nettingMode == PositionNettingMode.EndOfDay;
            radioRealTimeNettingEnabled.Enabled = _serverConnection.PartnerInfo.AllowNettingModeSwitching && _nettingMode != PositionNettingMode.Unknown;
            radioRealTimeNettingDisabled.Enabled = _serverConnection.PartnerInfo.AllowNettingModeSwitching && _nettingMode != PositionNettingMode.Unknown;
            pnlNettingMode.Visible = _serverConnection.PartnerInfo.AllowNettingModeSwitching;
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-built layout. It creates every control, applies localized resources and wires
        /// all handlers used above. Orders and Confirmations start in the tab container and the
        /// constructor may remove them. Only the "disabled" netting radio has a CheckedChanged
        /// handler; the "enabled" radio starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabContainer = new System.Windows.Forms.TabControl();
            this.tabPreferences = new System.Windows.Forms.TabPage();
            this.linkLabelCreateProblemReport = new System.Windows.Forms.LinkLabel();
            this.lblWorkspace = new HeaderLabel();
            this.lblBroadcast = new HeaderLabel();
            this.lblApplicationUpdates = new HeaderLabel();
            this.lblTroubleshooting = new HeaderLabel();
            this.lblFontSettings = new HeaderLabel();
            this.chkExtendedAppLog = new System.Windows.Forms.CheckBox();
            this.linkLabelShowLogfile = new System.Windows.Forms.LinkLabel();
            this.cboTextSize = new System.Windows.Forms.ComboBox();
            this.lblTextSize = new System.Windows.Forms.Label();
            this.chkAlwaysInstall = new System.Windows.Forms.CheckBox();
            this.chkBroadcast = new System.Windows.Forms.CheckBox();
            this.chkPromptUser = new System.Windows.Forms.CheckBox();
            this.chkSaveWorkspace = new System.Windows.Forms.CheckBox();
            this.chkLog = new System.Windows.Forms.CheckBox();
            this.tabSecurity = new System.Windows.Forms.TabPage();
            this.panelLogout = new System.Windows.Forms.Panel();
            this.lblAutoLogout = new HeaderLabel();
            this.labelLogOutAfter = new System.Windows.Forms.Label();
            this.labelLogOutAfterMinutes = new System.Windows.Forms.Label();
            this.checkBoxAutoLogoutEnabled = new System.Windows.Forms.CheckBox();
            this.numericUpDownTimeOut = new System.Windows.Forms.NumericUpDown();
            this.panelRememberPassword = new System.Windows.Forms.Panel();
            this.lblRememberPassword = new HeaderLabel();
            this.chkRememberPassword = new System.Windows.Forms.CheckBox();
            this.lblRememberPasswordText = new System.Windows.Forms.Label();
            this.panelChangePassword = new System.Windows.Forms.Panel();
            this.lblPassword = new HeaderLabel();
            this.lblPasswordText = new System.Windows.Forms.Label();
            this.buttonChangePassword = new System.Windows.Forms.Button();
            this.tabKeyManagement = new System.Windows.Forms.TabPage();
            this.lblKeyManagement = new HeaderLabel();
            this.labelLoadBackupKey = new System.Windows.Forms.Label();
            this.labelBackupKey = new System.Windows.Forms.Label();
            this.labelDeleteKeyNote = new System.Windows.Forms.Label();
            this.labelDeleteKey = new System.Windows.Forms.Label();
            this.labelGenerateNewKey = new System.Windows.Forms.Label();
            this.btnLoadKey = new System.Windows.Forms.Button();
            this.btnBackKey = new System.Windows.Forms.Button();
            this.btnDelKey = new System.Windows.Forms.Button();
            this.btnGenKey = new System.Windows.Forms.Button();
            this.tabLanguage = new System.Windows.Forms.TabPage();
            this.labelTimeZoneWarning = new System.Windows.Forms.Label();
            this.chkDisplayDateTimeInLocalZone = new System.Windows.Forms.CheckBox();
            this.labelSamples = new System.Windows.Forms.Label();
            this.lblLocale = new HeaderLabel();
            this.lblSample4 = new System.Windows.Forms.Label();
            this.lblSample3 = new System.Windows.Forms.Label();
            this.txtTime = new System.Windows.Forms.TextBox();
            this.txtPrice = new System.Windows.Forms.TextBox();
            this.lblSample2 = new System.Windows.Forms.Label();
            this.lblSample1 = new System.Windows.Forms.Label();
            this.txtDate = new System.Windows.Forms.TextBox();
            this.txtAmount = new System.Windows.Forms.TextBox();
            this.labelLocale = new System.Windows.Forms.Label();
            this.cboLocale = new System.Windows.Forms.ComboBox();
            this.lblLocaleHeading = new System.Windows.Forms.Label();
            this.lblLanguage2 = new System.Windows.Forms.Label();
            this.lblLanguage1 = new System.Windows.Forms.Label();
            this.lblSelectLanguage = new HeaderLabel();
            this.cboLanguage = new System.Windows.Forms.ComboBox();
            this.tabConnectionSettings = new System.Windows.Forms.TabPage();
            this.btnEditCustomServers = new System.Windows.Forms.Button();
            this.cboConnectionType = new System.Windows.Forms.ComboBox();
            this.lblProtocol = new System.Windows.Forms.Label();
            this.btnConfigureProxy = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lvProtocols = new System.Windows.Forms.ListView();
            this.columnProtocol = new System.Windows.Forms.ColumnHeader();
            this.columnProxy = new System.Windows.Forms.ColumnHeader();
            this.lblHost = new HeaderLabel();
            this.cbxEnvironment = new System.Windows.Forms.ComboBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblProxy = new HeaderLabel();
            this.lblProxyText = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblEnvironment = new System.Windows.Forms.Label();
            this.lblHostText = new System.Windows.Forms.Label();
            this.tabTradingSettings = new System.Windows.Forms.TabPage();
            this.lblOrderSaftySetting = new System.Windows.Forms.Label();
            this.lblQuickTradeSaftySetting = new System.Windows.Forms.Label();
            this.cboOrderSaftySetting = new System.Windows.Forms.ComboBox();
            this.cboQuickTradeSaftySetting = new System.Windows.Forms.ComboBox();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.pnlTradeMaker = new System.Windows.Forms.Panel();
            this.lblTradeMaker = new HeaderLabel();
            this.chkAdvertising = new System.Windows.Forms.CheckBox();
            this.cboAnimation = new System.Windows.Forms.ComboBox();
            this.lblAnimation = new System.Windows.Forms.Label();
            this.panelSpreads = new System.Windows.Forms.Panel();
            this.lblSpread = new HeaderLabel();
            this.chkShowFXSpread = new System.Windows.Forms.CheckBox();
            this.pnlAmountSettings = new System.Windows.Forms.Panel();
            this.btnResetAmounts = new System.Windows.Forms.Button();
            this.lblResetAmounts = new System.Windows.Forms.Label();
            this.chkResetAfterTrade = new System.Windows.Forms.CheckBox();
            this.chkAmountUseClassic = new System.Windows.Forms.CheckBox();
            this.lblAmountHeader = new HeaderLabel();
            this.pnlNettingMode = new System.Windows.Forms.Panel();
            this.radioRealTimeNettingDisabled = new System.Windows.Forms.RadioButton();
            this.radioRealTimeNettingEnabled = new System.Windows.Forms.RadioButton();
            this.lblRealTimeNetting = new HeaderLabel();
            this.lblTradingSafety = new HeaderLabel();
            this.chkAutoEnableTrading = new System.Windows.Forms.CheckBox();
            this.lblTrading = new HeaderLabel();
            this.tabOrders = new System.Windows.Forms.TabPage();
            this.orderSettingsControl = new OrderSettingsControl();
            this.tabConfirmations = new System.Windows.Forms.TabPage();
            this.confirmationsControl = new ConfirmationsControl();
            this.tabColors = new System.Windows.Forms.TabPage();
            this.priceAskSecondAlternative = new PriceControl();
            this.priceBidSecondAlternative = new PriceControl();
            this.rbSecondAlternativeColors = new System.Windows.Forms.RadioButton();
            this.priceAskAlternative = new PriceControl();
            this.priceBidAlternative = new PriceControl();
            this.rbAlternativeColors = new System.Windows.Forms.RadioButton();
            this.headerLabel1 = new HeaderLabel();
            this.tabSounds = new System.Windows.Forms.TabPage();
            this.lblSoundsForEvents = new HeaderLabel();
            this.btnUseDefaults = new System.Windows.Forms.Button();
            this.chkEnableSoundAlerts = new System.Windows.Forms.CheckBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.cboSounds = new System.Windows.Forms.ComboBox();
            this.lbEvents = new System.Windows.Forms.ListBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.soundsOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnPlay = new PlayButton();
            this.tabContainer.SuspendLayout();
            this.tabPreferences.SuspendLayout();
            this.tabSecurity.SuspendLayout();
            this.panelLogout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeOut)).BeginInit();
            this.panelRememberPassword.SuspendLayout();
            this.panelChangePassword.SuspendLayout();
            this.tabKeyManagement.SuspendLayout();
            this.tabLanguage.SuspendLayout();
            this.tabConnectionSettings.SuspendLayout();
            this.tabTradingSettings.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.pnlTradeMaker.SuspendLayout();
            this.panelSpreads.SuspendLayout();
            this.pnlAmountSettings.SuspendLayout();
            this.pnlNettingMode.SuspendLayout();
            this.tabOrders.SuspendLayout();
            this.tabConfirmations.SuspendLayout();
            this.tabColors.SuspendLayout();
            this.tabSounds.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // tabContainer
            // 
            resources.ApplyResources(this.tabContainer, "tabContainer");
            this.tabContainer.Controls.Add(this.tabPreferences);
            this.tabContainer.Controls.Add(this.tabSecurity);
            this.tabContainer.Controls.Add(this.tabKeyManagement);
            this.tabContainer.Controls.Add(this.tabLanguage);
            this.tabContainer.Controls.Add(this.tabConnectionSettings);
            this.tabContainer.Controls.Add(this.tabTradingSettings);
            this.tabContainer.Controls.Add(this.tabOrders);
            this.tabContainer.Controls.Add(this.tabConfirmations);
            this.tabContainer.Controls.Add(this.tabColors);
            this.tabContainer.Controls.Add(this.tabSounds);
            this.tabContainer.Multiline = true;
            this.tabContainer.Name = "tabContainer";
            this.tabContainer.SelectedIndex = 0;
            // 
            // tabPreferences
            // 
            this.tabPreferences.Controls.Add(this.linkLabelCreateProblemReport);
            this.tabPreferences.Controls.Add(this.lblWorkspace);
            this.tabPreferences.Controls.Add(this.lblBroadcast);
            this.tabPreferences.Controls.Add(this.lblApplicationUpdates);
            this.tabPreferences.Controls.Add(this.lblTroubleshooting);
            this.tabPreferences.Controls.Add(this.lblFontSettings);
            this.tabPreferences.Controls.Add(this.chkExtendedAppLog);
            this.tabPreferences.Controls.Add(this.linkLabelShowLogfile);
            this.tabPreferences.Controls.Add(this.cboTextSize);
            this.tabPreferences.Controls.Add(this.lblTextSize);
            this.tabPreferences.Controls.Add(this.chkAlwaysInstall);
            this.tabPreferences.Controls.Add(this.chkBroadcast);
            this.tabPreferences.Controls.Add(this.chkPromptUser);
            this.tabPreferences.Controls.Add(this.chkSaveWorkspace);
            this.tabPreferences.Controls.Add(this.chkLog);
            resources.ApplyResources(this.tabPreferences, "tabPreferences");
            this.tabPreferences.Name = "tabPreferences";
            this.tabPreferences.UseVisualStyleBackColor = true;
            // 
            // linkLabelCreateProblemReport
            // 
            resources.ApplyResources(this.linkLabelCreateProblemReport, "linkLabelCreateProblemReport");
            this.linkLabelCreateProblemReport.Name = "linkLabelCreateProblemReport";
            this.linkLabelCreateProblemReport.TabStop = true;
            this.linkLabelCreateProblemReport.UseCompatibleTextRendering = true;
            this.linkLabelCreateProblemReport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelCreateProblemReport_LinkClicked);
            // 
            // lblWorkspace
            // 
            resources.ApplyResources(this.lblWorkspace, "lblWorkspace");
            this.lblWorkspace.LineColor = System.Drawing.SystemColors.Control;
            this.lblWorkspace.Name = "lblWorkspace";
            this.lblWorkspace.TabStop = false;
            // 
            // lblBroadcast
            // 
            resources.ApplyResources(this.lblBroadcast, "lblBroadcast");
            this.lblBroadcast.LineColor = System.Drawing.SystemColors.Control;
            this.lblBroadcast.Name = "lblBroadcast";
            this.lblBroadcast.TabStop = false;
            // 
            // lblApplicationUpdates
            // 
            resources.ApplyResources(this.lblApplicationUpdates, "lblApplicationUpdates");
            this.lblApplicationUpdates.LineColor = System.Drawing.SystemColors.Control;
            this.lblApplicationUpdates.Name = "lblApplicationUpdates";
            this.lblApplicationUpdates.TabStop = false;
            // 
            // lblTroubleshooting
            // 
            resources.ApplyResources(this.lblTroubleshooting, "lblTroubleshooting");
            this.lblTroubleshooting.LineColor = System.Drawing.SystemColors.Control;
            this.lblTroubleshooting.Name = "lblTroubleshooting";
            this.lblTroubleshooting.TabStop = false;
            // 
            // lblFontSettings
            // 
            resources.ApplyResources(this.lblFontSettings, "lblFontSettings");
            this.lblFontSettings.LineColor = System.Drawing.SystemColors.Control;
            this.lblFontSettings.Name = "lblFontSettings";
            this.lblFontSettings.TabStop = false;
            // 
            // chkExtendedAppLog
            // 
            resources.ApplyResources(this.chkExtendedAppLog, "chkExtendedAppLog");
            this.chkExtendedAppLog.Name = "chkExtendedAppLog";
            this.chkExtendedAppLog.UseVisualStyleBackColor = true;
            this.chkExtendedAppLog.CheckedChanged += new System.EventHandler(this.ChkExtendedAppLog_CheckedChanged);
            // 
            // linkLabelShowLogfile
            // 
            resources.ApplyResources(this.linkLabelShowLogfile, "linkLabelShowLogfile");
            this.linkLabelShowLogfile.Name = "linkLabelShowLogfile";
            this.linkLabelShowLogfile.TabStop = true;
            this.linkLabelShowLogfile.UseCompatibleTextRendering = true;
            this.linkLabelShowLogfile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelShowLogfile_LinkClicked);
            // 
            // cboTextSize
            // 
            this.cboTextSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboTextSize, "cboTextSize");
            this.cboTextSize.Name = "cboTextSize";
            this.cboTextSize.SelectedIndexChanged += new System.EventHandler(this.CboTextSize_SelectedIndexChanged);
            // 
            // lblTextSize
            // 
            resources.ApplyResources(this.lblTextSize, "lblTextSize");
            this.lblTextSize.Name = "lblTextSize";
            // 
            // chkAlwaysInstall
            // 
            resources.ApplyResources(this.chkAlwaysInstall, "chkAlwaysInstall");
            this.chkAlwaysInstall.Name = "chkAlwaysInstall";
            this.chkAlwaysInstall.UseVisualStyleBackColor = true;
            this.chkAlwaysInstall.CheckedChanged += new System.EventHandler(this.ChkAlwaysInstall_CheckedChanged);
            // 
            // chkBroadcast
            // 
            resources.ApplyResources(this.chkBroadcast, "chkBroadcast");
            this.chkBroadcast.Name = "chkBroadcast";
            this.chkBroadcast.UseVisualStyleBackColor = true;
            this.chkBroadcast.CheckedChanged += new System.EventHandler(this.ChkBroadcast_CheckedChanged);
            // 
            // chkPromptUser
            // 
            resources.ApplyResources(this.chkPromptUser, "chkPromptUser");
            this.chkPromptUser.Name = "chkPromptUser";
            this.chkPromptUser.UseVisualStyleBackColor = true;
            this.chkPromptUser.CheckedChanged += new System.EventHandler(this.ChkPromptUser_CheckedChanged);
            // 
            // chkSaveWorkspace
            // 
            resources.ApplyResources(this.chkSaveWorkspace, "chkSaveWorkspace");
            this.chkSaveWorkspace.Name = "chkSaveWorkspace";
            this.chkSaveWorkspace.UseVisualStyleBackColor = true;
            this.chkSaveWorkspace.CheckedChanged += new System.EventHandler(this.ChkSaveWorkspace_CheckedChanged);
            // 
            // chkLog
            // 
            resources.ApplyResources(this.chkLog, "chkLog");
            this.chkLog.Name = "chkLog";
            this.chkLog.UseVisualStyleBackColor = false;
            this.chkLog.CheckedChanged += new System.EventHandler(this.ChkLog_CheckedChanged);
            // 
            // tabSecurity
            // 
            this.tabSecurity.Controls.Add(this.panelLogout);
            this.tabSecurity.Controls.Add(this.panelRememberPassword);
            this.tabSecurity.Controls.Add(this.panelChangePassword);
            resources.ApplyResources(this.tabSecurity, "tabSecurity");
            this.tabSecurity.Name = "tabSecurity";
            this.tabSecurity.UseVisualStyleBackColor = true;
            // 
            // panelLogout
            // 
            this.panelLogout.Controls.Add(this.lblAutoLogout);
            this.panelLogout.Controls.Add(this.labelLogOutAfter);
            this.panelLogout.Controls.Add(this.labelLogOutAfterMinutes);
            this.panelLogout.Controls.Add(this.checkBoxAutoLogoutEnabled);
            this.panelLogout.Controls.Add(this.numericUpDownTimeOut);
            resources.ApplyResources(this.panelLogout, "panelLogout");
            this.panelLogout.Name = "panelLogout";
            // 
            // lblAutoLogout
            // 
            resources.ApplyResources(this.lblAutoLogout, "lblAutoLogout");
            this.lblAutoLogout.LineColor = System.Drawing.SystemColors.Control;
            this.lblAutoLogout.Name = "lblAutoLogout";
            this.lblAutoLogout.TabStop = false;
            // 
            // labelLogOutAfter
            // 
            resources.ApplyResources(this.labelLogOutAfter, "labelLogOutAfter");
            this.labelLogOutAfter.Name = "labelLogOutAfter";
            // 
            // labelLogOutAfterMinutes
            // 
            resources.ApplyResources(this.labelLogOutAfterMinutes, "labelLogOutAfterMinutes");
            this.labelLogOutAfterMinutes.Name = "labelLogOutAfterMinutes";
            // 
            // checkBoxAutoLogoutEnabled
            // 
            resources.ApplyResources(this.checkBoxAutoLogoutEnabled, "checkBoxAutoLogoutEnabled");
            this.checkBoxAutoLogoutEnabled.Name = "checkBoxAutoLogoutEnabled";
            this.checkBoxAutoLogoutEnabled.UseVisualStyleBackColor = true;
            this.checkBoxAutoLogoutEnabled.CheckedChanged += new System.EventHandler(this.CheckBoxAutoLogoutEnabled_CheckedChanged);
            // 
            // numericUpDownTimeOut
            // 
            resources.ApplyResources(this.numericUpDownTimeOut, "numericUpDownTimeOut");
            this.numericUpDownTimeOut.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownTimeOut.Name = "numericUpDownTimeOut";
            this.numericUpDownTimeOut.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownTimeOut.ValueChanged += new System.EventHandler(this.NumericUpDownTimeOut_ValueChanged);
            // 
            // panelRememberPassword
            // 
            this.panelRememberPassword.Controls.Add(this.lblRememberPassword);
            this.panelRememberPassword.Controls.Add(this.chkRememberPassword);
            this.panelRememberPassword.Controls.Add(this.lblRememberPasswordText);
            resources.ApplyResources(this.panelRememberPassword, "panelRememberPassword");
            this.panelRememberPassword.Name = "panelRememberPassword";
            // 
            // lblRememberPassword
            // 
            resources.ApplyResources(this.lblRememberPassword, "lblRememberPassword");
            this.lblRememberPassword.LineColor = System.Drawing.SystemColors.Control;
            this.lblRememberPassword.Name = "lblRememberPassword";
            this.lblRememberPassword.TabStop = false;
            // 
            // chkRememberPassword
            // 
            resources.ApplyResources(this.chkRememberPassword, "chkRememberPassword");
            this.chkRememberPassword.Name = "chkRememberPassword";
            this.chkRememberPassword.UseVisualStyleBackColor = true;
            this.chkRememberPassword.CheckedChanged += new System.EventHandler(this.ChkRememberPassword_CheckedChanged);
            // 
            // lblRememberPasswordText
            // 
            resources.ApplyResources(this.lblRememberPasswordText, "lblRememberPasswordText");
            this.lblRememberPasswordText.Name = "lblRememberPasswordText";
            // 
            // panelChangePassword
            // 
            this.panelChangePassword.Controls.Add(this.lblPassword);
            this.panelChangePassword.Controls.Add(this.lblPasswordText);
            this.panelChangePassword.Controls.Add(this.buttonChangePassword);
            resources.ApplyResources(this.panelChangePassword, "panelChangePassword");
            this.panelChangePassword.Name = "panelChangePassword";
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.LineColor = System.Drawing.SystemColors.Control;
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.TabStop = false;
            // 
            // lblPasswordText
            // 
            resources.ApplyResources(this.lblPasswordText, "lblPasswordText");
            this.lblPasswordText.Name = "lblPasswordText";
            // 
            // buttonChangePassword
            // 
            resources.ApplyResources(this.buttonChangePassword, "buttonChangePassword");
            this.buttonChangePassword.Name = "buttonChangePassword";
            this.buttonChangePassword.Click += new System.EventHandler(this.ButtonChangePassword_Click);
            // 
            // tabKeyManagement
            // 
            this.tabKeyManagement.Controls.Add(this.lblKeyManagement);
            this.tabKeyManagement.Controls.Add(this.labelLoadBackupKey);
            this.tabKeyManagement.Controls.Add(this.labelBackupKey);
            this.tabKeyManagement.Controls.Add(this.labelDeleteKeyNote);
            this.tabKeyManagement.Controls.Add(this.labelDeleteKey);
            this.tabKeyManagement.Controls.Add(this.labelGenerateNewKey);
            this.tabKeyManagement.Controls.Add(this.btnLoadKey);
            this.tabKeyManagement.Controls.Add(this.btnBackKey);
            this.tabKeyManagement.Controls.Add(this.btnDelKey);
            this.tabKeyManagement.Controls.Add(this.btnGenKey);
            resources.ApplyResources(this.tabKeyManagement, "tabKeyManagement");
            this.tabKeyManagement.Name = "tabKeyManagement";
            this.tabKeyManagement.UseVisualStyleBackColor = true;
            // 
            // lblKeyManagement
            // 
            resources.ApplyResources(this.lblKeyManagement, "lblKeyManagement");
            this.lblKeyManagement.LineColor = System.Drawing.SystemColors.Control;
            this.lblKeyManagement.Name = "lblKeyManagement";
            this.lblKeyManagement.TabStop = false;
            // 
            // labelLoadBackupKey
            // 
            resources.ApplyResources(this.labelLoadBackupKey, "labelLoadBackupKey");
            this.labelLoadBackupKey.Name = "labelLoadBackupKey";
            // 
            // labelBackupKey
            // 
            resources.ApplyResources(this.labelBackupKey, "labelBackupKey");
            this.labelBackupKey.Name = "labelBackupKey";
            // 
            // labelDeleteKeyNote
            // 
            resources.ApplyResources(this.labelDeleteKeyNote, "labelDeleteKeyNote");
            this.labelDeleteKeyNote.Name = "labelDeleteKeyNote";
            // 
            // labelDeleteKey
            // 
            resources.ApplyResources(this.labelDeleteKey, "labelDeleteKey");
            this.labelDeleteKey.Name = "labelDeleteKey";
            // 
            // labelGenerateNewKey
            // 
            resources.ApplyResources(this.labelGenerateNewKey, "labelGenerateNewKey");
            this.labelGenerateNewKey.Name = "labelGenerateNewKey";
            // 
            // btnLoadKey
            // 
            resources.ApplyResources(this.btnLoadKey, "btnLoadKey");
            this.btnLoadKey.Name = "btnLoadKey";
            this.btnLoadKey.Click += new System.EventHandler(this.BtnLoadKey_Click);
            // 
            // btnBackKey
            // 
            resources.ApplyResources(this.btnBackKey, "btnBackKey");
            this.btnBackKey.Name = "btnBackKey";
            this.btnBackKey.Click += new System.EventHandler(this.BtnBackKey_Click);
            // 
            // btnDelKey
            // 
            resources.ApplyResources(this.btnDelKey, "btnDelKey");
            this.btnDelKey.Name = "btnDelKey";
            this.btnDelKey.Click += new System.EventHandler(this.BtnDelKey_Click);
            // 
            // btnGenKey
            // 
            resources.ApplyResources(this.btnGenKey, "btnGenKey");
            this.btnGenKey.Name = "btnGenKey";
            this.btnGenKey.Click += new System.EventHandler(this.BtnGenKey_Click);
            // 
            // tabLanguage
            // 
            this.tabLanguage.Controls.Add(this.labelTimeZoneWarning);
            this.tabLanguage.Controls.Add(this.chkDisplayDateTimeInLocalZone);
            this.tabLanguage.Controls.Add(this.labelSamples);
            this.tabLanguage.Controls.Add(this.lblLocale);
            this.tabLanguage.Controls.Add(this.lblSample4);
            this.tabLanguage.Controls.Add(this.lblSample3);
            this.tabLanguage.Controls.Add(this.txtTime);
            this.tabLanguage.Controls.Add(this.txtPrice);
            this.tabLanguage.Controls.Add(this.lblSample2);
            this.tabLanguage.Controls.Add(this.lblSample1);
            this.tabLanguage.Controls.Add(this.txtDate);
            this.tabLanguage.Controls.Add(this.txtAmount);
            this.tabLanguage.Controls.Add(this.labelLocale);
            this.tabLanguage.Controls.Add(this.cboLocale);
            this.tabLanguage.Controls.Add(this.lblLocaleHeading);
            this.tabLanguage.Controls.Add(this.lblLanguage2);
            this.tabLanguage.Controls.Add(this.lblLanguage1);
            this.tabLanguage.Controls.Add(this.lblSelectLanguage);
            this.tabLanguage.Controls.Add(this.cboLanguage);
            resources.ApplyResources(this.tabLanguage, "tabLanguage");
            this.tabLanguage.Name = "tabLanguage";
            this.tabLanguage.UseVisualStyleBackColor = true;
            // 
            // labelTimeZoneWarning
            // 
            resources.ApplyResources(this.labelTimeZoneWarning, "labelTimeZoneWarning");
            this.labelTimeZoneWarning.Name = "labelTimeZoneWarning";
            // 
            // chkDisplayDateTimeInLocalZone
            // 
            resources.ApplyResources(this.chkDisplayDateTimeInLocalZone, "chkDisplayDateTimeInLocalZone");
            this.chkDisplayDateTimeInLocalZone.Name = "chkDisplayDateTimeInLocalZone";
            this.chkDisplayDateTimeInLocalZone.CheckedChanged += new System.EventHandler(this.ChkDisplayDateTimeInLocalZone_CheckStateChanged);
            // 
            // labelSamples
            // 
            resources.ApplyResources(this.labelSamples, "labelSamples");
            this.labelSamples.Name = "labelSamples";
            // 
            // lblLocale
            // 
            resources.ApplyResources(this.lblLocale, "lblLocale");
            this.lblLocale.LineColor = System.Drawing.SystemColors.Control;
            this.lblLocale.Name = "lblLocale";
            this.lblLocale.TabStop = false;
            // 
            // lblSample4
            // 
            resources.ApplyResources(this.lblSample4, "lblSample4");
            this.lblSample4.Name = "lblSample4";
            // 
            // lblSample3
            // 
            resources.ApplyResources(this.lblSample3, "lblSample3");
            this.lblSample3.Name = "lblSample3";
            // 
            // txtTime
            // 
            this.txtTime.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtTime.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtTime, "txtTime");
            this.txtTime.Name = "txtTime";
            this.txtTime.ReadOnly = true;
            this.txtTime.TabStop = false;
            // 
            // txtPrice
            // 
            this.txtPrice.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtPrice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtPrice, "txtPrice");
            this.txtPrice.Name = "txtPrice";
            this.txtPrice.ReadOnly = true;
            this.txtPrice.TabStop = false;
            // 
            // lblSample2
            // 
            resources.ApplyResources(this.lblSample2, "lblSample2");
            this.lblSample2.Name = "lblSample2";
            // 
            // lblSample1
            // 
            resources.ApplyResources(this.lblSample1, "lblSample1");
            this.lblSample1.Name = "lblSample1";
            // 
            // txtDate
            // 
            this.txtDate.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtDate, "txtDate");
            this.txtDate.Name = "txtDate";
            this.txtDate.ReadOnly = true;
            this.txtDate.TabStop = false;
            // 
            // txtAmount
            // 
            this.txtAmount.BackColor = System.Drawing.Color.WhiteSmoke;
            this.txtAmount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.txtAmount, "txtAmount");
            this.txtAmount.Name = "txtAmount";
            this.txtAmount.ReadOnly = true;
            this.txtAmount.TabStop = false;
            // 
            // labelLocale
            // 
            resources.ApplyResources(this.labelLocale, "labelLocale");
            this.labelLocale.Name = "labelLocale";
            // 
            // cboLocale
            // 
            this.cboLocale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLocale, "cboLocale");
            this.cboLocale.Name = "cboLocale";
            this.cboLocale.SelectedIndexChanged += new System.EventHandler(this.CboLocale_SelectedIndexChanged);
            // 
            // lblLocaleHeading
            // 
            resources.ApplyResources(this.lblLocaleHeading, "lblLocaleHeading");
            this.lblLocaleHeading.Name = "lblLocaleHeading";
            // 
            // lblLanguage2
            // 
            resources.ApplyResources(this.lblLanguage2, "lblLanguage2");
            this.lblLanguage2.Name = "lblLanguage2";
            // 
            // lblLanguage1
            // 
            resources.ApplyResources(this.lblLanguage1, "lblLanguage1");
            this.lblLanguage1.Name = "lblLanguage1";
            // 
            // lblSelectLanguage
            // 
            resources.ApplyResources(this.lblSelectLanguage, "lblSelectLanguage");
            this.lblSelectLanguage.LineColor = System.Drawing.SystemColors.Control;
            this.lblSelectLanguage.Name = "lblSelectLanguage";
            this.lblSelectLanguage.TabStop = false;
            // 
            // cboLanguage
            // 
            this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLanguage, "cboLanguage");
            this.cboLanguage.Name = "cboLanguage";
            this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.CboLanguage_SelectedIndexChanged);
            // 
            // tabConnectionSettings
            // 
            this.tabConnectionSettings.Controls.Add(this.btnEditCustomServers);
            this.tabConnectionSettings.Controls.Add(this.cboConnectionType);
            this.tabConnectionSettings.Controls.Add(this.lblProtocol);
            this.tabConnectionSettings.Controls.Add(this.btnConfigureProxy);
            this.tabConnectionSettings.Controls.Add(this.label2);
            this.tabConnectionSettings.Controls.Add(this.lvProtocols);
            this.tabConnectionSettings.Controls.Add(this.lblHost);
            this.tabConnectionSettings.Controls.Add(this.cbxEnvironment);
            this.tabConnectionSettings.Controls.Add(this.lblPort);
            this.tabConnectionSettings.Controls.Add(this.lblProxy);
            this.tabConnectionSettings.Controls.Add(this.lblProxyText);
            this.tabConnectionSettings.Controls.Add(this.txtPort);
            this.tabConnectionSettings.Controls.Add(this.lblEnvironment);
            this.tabConnectionSettings.Controls.Add(this.lblHostText);
            resources.ApplyResources(this.tabConnectionSettings, "tabConnectionSettings");
            this.tabConnectionSettings.Name = "tabConnectionSettings";
            this.tabConnectionSettings.UseVisualStyleBackColor = true;
            // 
            // btnEditCustomServers
            // 
            resources.ApplyResources(this.btnEditCustomServers, "btnEditCustomServers");
            this.btnEditCustomServers.Name = "btnEditCustomServers";
            this.btnEditCustomServers.UseVisualStyleBackColor = false;
            this.btnEditCustomServers.Click += new System.EventHandler(this.BtnEditCustomServers_Click);
            // 
            // cboConnectionType
            // 
            this.cboConnectionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConnectionType.FormattingEnabled = true;
            resources.ApplyResources(this.cboConnectionType, "cboConnectionType");
            this.cboConnectionType.Name = "cboConnectionType";
            this.cboConnectionType.SelectedIndexChanged += new System.EventHandler(this.CboConnectionType_SelectedIndexChanged);
            // 
            // lblProtocol
            // 
            resources.ApplyResources(this.lblProtocol, "lblProtocol");
            this.lblProtocol.Name = "lblProtocol";
            // 
            // btnConfigureProxy
            // 
            resources.ApplyResources(this.btnConfigureProxy, "btnConfigureProxy");
            this.btnConfigureProxy.Name = "btnConfigureProxy";
            this.btnConfigureProxy.Click += new System.EventHandler(this.BtnConfigureProxy_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lvProtocols
            // 
            this.lvProtocols.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnProtocol,
            this.columnProxy});
            this.lvProtocols.FullRowSelect = true;
            this.lvProtocols.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvProtocols.HideSelection = false;
            resources.ApplyResources(this.lvProtocols, "lvProtocols");
            this.lvProtocols.MultiSelect = false;
            this.lvProtocols.Name = "lvProtocols";
            this.lvProtocols.UseCompatibleStateImageBehavior = false;
            this.lvProtocols.View = System.Windows.Forms.View.Details;
            this.lvProtocols.DoubleClick += new System.EventHandler(this.LvProtocols_DoubleClick);
            // 
            // columnProtocol
            // 
            resources.ApplyResources(this.columnProtocol, "columnProtocol");
            // 
            // columnProxy
            // 
            resources.ApplyResources(this.columnProxy, "columnProxy");
            // 
            // lblHost
            // 
            resources.ApplyResources(this.lblHost, "lblHost");
            this.lblHost.LineColor = System.Drawing.SystemColors.Control;
            this.lblHost.Name = "lblHost";
            this.lblHost.TabStop = false;
            // 
            // cbxEnvironment
            // 
            this.cbxEnvironment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxEnvironment.FormattingEnabled = true;
            resources.ApplyResources(this.cbxEnvironment, "cbxEnvironment");
            this.cbxEnvironment.Name = "cbxEnvironment";
            this.cbxEnvironment.SelectedIndexChanged += new System.EventHandler(this.CbxEnvironment_SelectedIndexChanged);
            this.cbxEnvironment.TextChanged += new System.EventHandler(this.CbxEnvironment_TextChanged);
            this.cbxEnvironment.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CbxEnvironment_KeyUp);
            this.cbxEnvironment.Validating += new System.ComponentModel.CancelEventHandler(this.CbxEnvironment_Validating);
            // 
            // lblPort
            // 
            resources.ApplyResources(this.lblPort, "lblPort");
            this.lblPort.Name = "lblPort";
            // 
            // lblProxy
            // 
            resources.ApplyResources(this.lblProxy, "lblProxy");
            this.lblProxy.LineColor = System.Drawing.SystemColors.Control;
            this.lblProxy.Name = "lblProxy";
            this.lblProxy.TabStop = false;
            // 
            // lblProxyText
            // 
            resources.ApplyResources(this.lblProxyText, "lblProxyText");
            this.lblProxyText.Name = "lblProxyText";
            // 
            // txtPort
            // 
            resources.ApplyResources(this.txtPort, "txtPort");
            this.txtPort.Name = "txtPort";
            this.txtPort.TextChanged += new System.EventHandler(this.TxtPort_TextChanged);
            this.txtPort.Validating += new System.ComponentModel.CancelEventHandler(this.TxtPort_Validating);
            // 
            // lblEnvironment
            // 
            resources.ApplyResources(this.lblEnvironment, "lblEnvironment");
            this.lblEnvironment.Name = "lblEnvironment";
            // 
            // lblHostText
            // 
            resources.ApplyResources(this.lblHostText, "lblHostText");
            this.lblHostText.Name = "lblHostText";
            // 
            // tabTradingSettings
            // 
            this.tabTradingSettings.Controls.Add(this.lblOrderSaftySetting);
            this.tabTradingSettings.Controls.Add(this.lblQuickTradeSaftySetting);
            this.tabTradingSettings.Controls.Add(this.cboOrderSaftySetting);
            this.tabTradingSettings.Controls.Add(this.cboQuickTradeSaftySetting);
            this.tabTradingSettings.Controls.Add(this.pnlBottom);
            this.tabTradingSettings.Controls.Add(this.lblTradingSafety);
            this.tabTradingSettings.Controls.Add(this.chkAutoEnableTrading);
            this.tabTradingSettings.Controls.Add(this.lblTrading);
            resources.ApplyResources(this.tabTradingSettings, "tabTradingSettings");
            this.tabTradingSettings.Name = "tabTradingSettings";
            this.tabTradingSettings.UseVisualStyleBackColor = true;
            // 
            // lblOrderSaftySetting
            // 
            resources.ApplyResources(this.lblOrderSaftySetting, "lblOrderSaftySetting");
            this.lblOrderSaftySetting.Name = "lblOrderSaftySetting";
            // 
            // lblQuickTradeSaftySetting
            // 
            resources.ApplyResources(this.lblQuickTradeSaftySetting, "lblQuickTradeSaftySetting");
            this.lblQuickTradeSaftySetting.Name = "lblQuickTradeSaftySetting";
            // 
            // cboOrderSaftySetting
            // 
            this.cboOrderSaftySetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboOrderSaftySetting.FormattingEnabled = true;
            resources.ApplyResources(this.cboOrderSaftySetting, "cboOrderSaftySetting");
            this.cboOrderSaftySetting.Name = "cboOrderSaftySetting";
            this.cboOrderSaftySetting.SelectedIndexChanged += new System.EventHandler(this.CboOrderSaftySetting_SelectedIndexChanged);
            // 
            // cboQuickTradeSaftySetting
            // 
            this.cboQuickTradeSaftySetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboQuickTradeSaftySetting.FormattingEnabled = true;
            resources.ApplyResources(this.cboQuickTradeSaftySetting, "cboQuickTradeSaftySetting");
            this.cboQuickTradeSaftySetting.Name = "cboQuickTradeSaftySetting";
            this.cboQuickTradeSaftySetting.SelectedIndexChanged += new System.EventHandler(this.CboQuickTradeSaftySetting_SelectedIndexChanged);
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.pnlTradeMaker);
            this.pnlBottom.Controls.Add(this.panelSpreads);
            this.pnlBottom.Controls.Add(this.pnlAmountSettings);
            this.pnlBottom.Controls.Add(this.pnlNettingMode);
            resources.ApplyResources(this.pnlBottom, "pnlBottom");
            this.pnlBottom.Name = "pnlBottom";
            // 
            // pnlTradeMaker
            // 
            this.pnlTradeMaker.Controls.Add(this.lblTradeMaker);
            this.pnlTradeMaker.Controls.Add(this.chkAdvertising);
            this.pnlTradeMaker.Controls.Add(this.cboAnimation);
            this.pnlTradeMaker.Controls.Add(this.lblAnimation);
            resources.ApplyResources(this.pnlTradeMaker, "pnlTradeMaker");
            this.pnlTradeMaker.Name = "pnlTradeMaker";
            // 
            // lblTradeMaker
            // 
            resources.ApplyResources(this.lblTradeMaker, "lblTradeMaker");
            this.lblTradeMaker.LineColor = System.Drawing.SystemColors.Control;
            this.lblTradeMaker.Name = "lblTradeMaker";
            this.lblTradeMaker.TabStop = false;
            // 
            // chkAdvertising
            // 
            resources.ApplyResources(this.chkAdvertising, "chkAdvertising");
            this.chkAdvertising.Name = "chkAdvertising";
            this.chkAdvertising.UseVisualStyleBackColor = true;
            this.chkAdvertising.CheckedChanged += new System.EventHandler(this.ChkAdvertising_CheckedChanged);
            // 
            // cboAnimation
            // 
            this.cboAnimation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboAnimation, "cboAnimation");
            this.cboAnimation.Name = "cboAnimation";
            this.cboAnimation.SelectedIndexChanged += new System.EventHandler(this.CboAnimation_SelectedIndexChanged);
            // 
            // lblAnimation
            // 
            resources.ApplyResources(this.lblAnimation, "lblAnimation");
            this.lblAnimation.Name = "lblAnimation";
            // 
            // panelSpreads
            // 
            this.panelSpreads.Controls.Add(this.lblSpread);
            this.panelSpreads.Controls.Add(this.chkShowFXSpread);
            resources.ApplyResources(this.panelSpreads, "panelSpreads");
            this.panelSpreads.Name = "panelSpreads";
            // 
            // lblSpread
            // 
            resources.ApplyResources(this.lblSpread, "lblSpread");
            this.lblSpread.LineColor = System.Drawing.SystemColors.Control;
            this.lblSpread.Name = "lblSpread";
            this.lblSpread.TabStop = false;
            // 
            // chkShowFXSpread
            // 
            resources.ApplyResources(this.chkShowFXSpread, "chkShowFXSpread");
            this.chkShowFXSpread.Name = "chkShowFXSpread";
            this.chkShowFXSpread.UseVisualStyleBackColor = true;
            this.chkShowFXSpread.CheckedChanged += new System.EventHandler(this.ChkShowFXSpread_CheckedChanged);
            // 
            // pnlAmountSettings
            // 
            this.pnlAmountSettings.Controls.Add(this.btnResetAmounts);
            this.pnlAmountSettings.Controls.Add(this.lblResetAmounts);
            this.pnlAmountSettings.Controls.Add(this.chkResetAfterTrade);
            this.pnlAmountSettings.Controls.Add(this.chkAmountUseClassic);
            this.pnlAmountSettings.Controls.Add(this.lblAmountHeader);
            resources.ApplyResources(this.pnlAmountSettings, "pnlAmountSettings");
            this.pnlAmountSettings.Name = "pnlAmountSettings";
            // 
            // btnResetAmounts
            // 
            resources.ApplyResources(this.btnResetAmounts, "btnResetAmounts");
            this.btnResetAmounts.Name = "btnResetAmounts";
            this.btnResetAmounts.UseVisualStyleBackColor = true;
            this.btnResetAmounts.Click += new System.EventHandler(this.BtnResetAmounts_Click);
            // 
            // lblResetAmounts
            // 
            resources.ApplyResources(this.lblResetAmounts, "lblResetAmounts");
            this.lblResetAmounts.Name = "lblResetAmounts";
            // 
            // chkResetAfterTrade
            // 
            resources.ApplyResources(this.chkResetAfterTrade, "chkResetAfterTrade");
            this.chkResetAfterTrade.Name = "chkResetAfterTrade";
            this.chkResetAfterTrade.UseVisualStyleBackColor = true;
            this.chkResetAfterTrade.CheckedChanged += new System.EventHandler(this.ChkResetAfterReset_CheckedChanged);
            // 
            // chkAmountUseClassic
            // 
            resources.ApplyResources(this.chkAmountUseClassic, "chkAmountUseClassic");
            this.chkAmountUseClassic.Name = "chkAmountUseClassic";
            this.chkAmountUseClassic.UseVisualStyleBackColor = true;
            this.chkAmountUseClassic.Click += new System.EventHandler(this.ChkAmountUseClassic_Click);
            // 
            // lblAmountHeader
            // 
            resources.ApplyResources(this.lblAmountHeader, "lblAmountHeader");
            this.lblAmountHeader.LineColor = System.Drawing.SystemColors.Control;
            this.lblAmountHeader.Name = "lblAmountHeader";
            this.lblAmountHeader.TabStop = false;
            // 
            // pnlNettingMode
            // 
            this.pnlNettingMode.Controls.Add(this.radioRealTimeNettingDisabled);
            this.pnlNettingMode.Controls.Add(this.radioRealTimeNettingEnabled);
            this.pnlNettingMode.Controls.Add(this.lblRealTimeNetting);
            resources.ApplyResources(this.pnlNettingMode, "pnlNettingMode");
            this.pnlNettingMode.Name = "pnlNettingMode";
            // 
            // radioRealTimeNettingDisabled
            // 
            resources.ApplyResources(this.radioRealTimeNettingDisabled, "radioRealTimeNettingDisabled");
            this.radioRealTimeNettingDisabled.Name = "radioRealTimeNettingDisabled";
            this.radioRealTimeNettingDisabled.UseVisualStyleBackColor = true;
            this.radioRealTimeNettingDisabled.CheckedChanged += new System.EventHandler(this.radioRealTimeNetting_CheckedChanged);
            // 
            // radioRealTimeNettingEnabled
            // 
            this.radioRealTimeNettingEnabled.Checked = true;
            resources.ApplyResources(this.radioRealTimeNettingEnabled, "radioRealTimeNettingEnabled");
            this.radioRealTimeNettingEnabled.Name = "radioRealTimeNettingEnabled";
            this.radioRealTimeNettingEnabled.TabStop = true;
            this.radioRealTimeNettingEnabled.UseVisualStyleBackColor = true;
            // 
            // lblRealTimeNetting
            // 
            resources.ApplyResources(this.lblRealTimeNetting, "lblRealTimeNetting");
            this.lblRealTimeNetting.LineColor = System.Drawing.SystemColors.Control;
            this.lblRealTimeNetting.Name = "lblRealTimeNetting";
            this.lblRealTimeNetting.TabStop = false;
            // 
            // lblTradingSafety
            // 
            resources.ApplyResources(this.lblTradingSafety, "lblTradingSafety");
            this.lblTradingSafety.LineColor = System.Drawing.SystemColors.Control;
            this.lblTradingSafety.Name = "lblTradingSafety";
            this.lblTradingSafety.TabStop = false;
            // 
            // chkAutoEnableTrading
            // 
            resources.ApplyResources(this.chkAutoEnableTrading, "chkAutoEnableTrading");
            this.chkAutoEnableTrading.Name = "chkAutoEnableTrading";
            this.chkAutoEnableTrading.UseVisualStyleBackColor = true;
            this.chkAutoEnableTrading.CheckedChanged += new System.EventHandler(this.ChkAutoEnableTrading_CheckedChanged);
            // 
            // lblTrading
            // 
            resources.ApplyResources(this.lblTrading, "lblTrading");
            this.lblTrading.LineColor = System.Drawing.SystemColors.Control;
            this.lblTrading.Name = "lblTrading";
            this.lblTrading.TabStop = false;
            // 
            // tabOrders
            // 
            this.tabOrders.Controls.Add(this.orderSettingsControl);
            resources.ApplyResources(this.tabOrders, "tabOrders");
            this.tabOrders.Name = "tabOrders";
            this.tabOrders.UseVisualStyleBackColor = true;
            // 
            // orderSettingsControl
            // 
            this.orderSettingsControl.ClientVisibleInstruments = InstrumentTypes.None;
            resources.ApplyResources(this.orderSettingsControl, "orderSettingsControl");
            this.orderSettingsControl.Name = "orderSettingsControl";
            this.orderSettingsControl.TextBoxErrorProvider = null;
            // 
            // tabConfirmations
            // 
            this.tabConfirmations.Controls.Add(this.confirmationsControl);
            resources.ApplyResources(this.tabConfirmations, "tabConfirmations");
            this.tabConfirmations.Name = "tabConfirmations";
            this.tabConfirmations.UseVisualStyleBackColor = true;
            // 
            // confirmationsControl
            // 
            this.confirmationsControl.FirstAndLastFillConfirmationEnabled = false;
            resources.ApplyResources(this.confirmationsControl, "confirmationsControl");
            this.confirmationsControl.Name = "confirmationsControl";
            // 
            // tabColors
            // 
            this.tabColors.Controls.Add(this.priceAskSecondAlternative);
            this.tabColors.Controls.Add(this.priceBidSecondAlternative);
            this.tabColors.Controls.Add(this.rbSecondAlternativeColors);
            this.tabColors.Controls.Add(this.priceAskAlternative);
            this.tabColors.Controls.Add(this.priceBidAlternative);
            this.tabColors.Controls.Add(this.rbAlternativeColors);
            this.tabColors.Controls.Add(this.headerLabel1);
            resources.ApplyResources(this.tabColors, "tabColors");
            this.tabColors.Name = "tabColors";
            this.tabColors.UseVisualStyleBackColor = true;
            // 
            // priceAskSecondAlternative
            // 
            this.priceAskSecondAlternative.AlignPriceToButtonBounds = true;
            this.priceAskSecondAlternative.BackColor = System.Drawing.SystemColors.Window;
            this.priceAskSecondAlternative.DisplayDecimals = 5;
            this.priceAskSecondAlternative.DisplayMode = PriceDisplayMode.PriceButton;
            resources.ApplyResources(this.priceAskSecondAlternative, "priceAskSecondAlternative");
            this.priceAskSecondAlternative.ImageIndexDown = 0;
            this.priceAskSecondAlternative.ImageIndexUp = 0;
            this.priceAskSecondAlternative.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceAskSecondAlternative.Name = "priceAskSecondAlternative";
            this.priceAskSecondAlternative.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceAskSecondAlternative.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAskSecondAlternative.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAskSecondAlternative.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceAskSecondAlternative.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAskSecondAlternative.ReserveLinkLabelSpace = false;
            this.priceAskSecondAlternative.ShowPriceMovementInButton = true;
            this.priceAskSecondAlternative.TabStop = false;
            // 
            // priceBidSecondAlternative
            // 
            this.priceBidSecondAlternative.AlignPriceToButtonBounds = true;
            this.priceBidSecondAlternative.BackColor = System.Drawing.SystemColors.Window;
            this.priceBidSecondAlternative.DisplayDecimals = 5;
            this.priceBidSecondAlternative.DisplayMode = PriceDisplayMode.PriceButton;
            resources.ApplyResources(this.priceBidSecondAlternative, "priceBidSecondAlternative");
            this.priceBidSecondAlternative.ImageIndexDown = 0;
            this.priceBidSecondAlternative.ImageIndexUp = 0;
            this.priceBidSecondAlternative.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceBidSecondAlternative.Name = "priceBidSecondAlternative";
            this.priceBidSecondAlternative.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBidSecondAlternative.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidSecondAlternative.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidSecondAlternative.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBidSecondAlternative.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBidSecondAlternative.ReserveLinkLabelSpace = false;
            this.priceBidSecondAlternative.ShowPriceMovementInButton = true;
            this.priceBidSecondAlternative.TabStop = false;
            // 
            // rbSecondAlternativeColors
            // 
            resources.ApplyResources(this.rbSecondAlternativeColors, "rbSecondAlternativeColors");
            this.rbSecondAlternativeColors.Name = "rbSecondAlternativeColors";
            this.rbSecondAlternativeColors.TabStop = true;
            this.rbSecondAlternativeColors.UseVisualStyleBackColor = true;
            this.rbSecondAlternativeColors.CheckedChanged += new System.EventHandler(this.rbColors_CheckedChanged);
            // 
            // priceAskAlternative
            // 
            this.priceAskAlternative.AlignPriceToButtonBounds = true;
            this.priceAskAlternative.BackColor = System.Drawing.SystemColors.Window;
            this.priceAskAlternative.DisplayDecimals = 5;
            this.priceAskAlternative.DisplayMode = PriceDisplayMode.PriceButton;
            resources.ApplyResources(this.priceAskAlternative, "priceAskAlternative");
            this.priceAskAlternative.ImageIndexDown = 0;
            this.priceAskAlternative.ImageIndexUp = 0;
            this.priceAskAlternative.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceAskAlternative.Name = "priceAskAlternative";
            this.priceAskAlternative.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceAskAlternative.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAskAlternative.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceAskAlternative.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceAskAlternative.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceAskAlternative.ReserveLinkLabelSpace = false;
            this.priceAskAlternative.ShowPriceMovementInButton = true;
            this.priceAskAlternative.TabStop = false;
            // 
            // priceBidAlternative
            // 
            this.priceBidAlternative.AlignPriceToButtonBounds = true;
            this.priceBidAlternative.BackColor = System.Drawing.SystemColors.Window;
            this.priceBidAlternative.DisplayDecimals = 5;
            this.priceBidAlternative.DisplayMode = PriceDisplayMode.PriceButton;
            resources.ApplyResources(this.priceBidAlternative, "priceBidAlternative");
            this.priceBidAlternative.ImageIndexDown = 0;
            this.priceBidAlternative.ImageIndexUp = 0;
            this.priceBidAlternative.InfoTextAlignment = System.Drawing.ContentAlignment.TopRight;
            this.priceBidAlternative.Name = "priceBidAlternative";
            this.priceBidAlternative.PipsFont = new System.Drawing.Font("Tahoma", 20.25F);
            this.priceBidAlternative.PriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAlternative.PriceButtonPriceAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.priceBidAlternative.PriceButtonTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.priceBidAlternative.PriceFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.priceBidAlternative.ReserveLinkLabelSpace = false;
            this.priceBidAlternative.ShowPriceMovementInButton = true;
            this.priceBidAlternative.TabStop = false;
            // 
            // rbAlternativeColors
            // 
            resources.ApplyResources(this.rbAlternativeColors, "rbAlternativeColors");
            this.rbAlternativeColors.Name = "rbAlternativeColors";
            this.rbAlternativeColors.TabStop = true;
            this.rbAlternativeColors.UseVisualStyleBackColor = true;
            this.rbAlternativeColors.CheckedChanged += new System.EventHandler(this.rbColors_CheckedChanged);
            // 
            // headerLabel1
            // 
            resources.ApplyResources(this.headerLabel1, "headerLabel1");
            this.headerLabel1.LineColor = System.Drawing.SystemColors.Control;
            this.headerLabel1.Name = "headerLabel1";
            this.headerLabel1.TabStop = false;
            // 
            // tabSounds
            // 
            this.tabSounds.Controls.Add(this.lblSoundsForEvents);
            this.tabSounds.Controls.Add(this.btnUseDefaults);
            this.tabSounds.Controls.Add(this.chkEnableSoundAlerts);
            this.tabSounds.Controls.Add(this.btnBrowse);
            this.tabSounds.Controls.Add(this.label1);
            this.tabSounds.Controls.Add(this.cboSounds);
            this.tabSounds.Controls.Add(this.lbEvents);
            this.tabSounds.Controls.Add(this.label4);
            this.tabSounds.Controls.Add(this.label3);
            this.tabSounds.Controls.Add(this.btnPlay);
            resources.ApplyResources(this.tabSounds, "tabSounds");
            this.tabSounds.Name = "tabSounds";
            this.tabSounds.UseVisualStyleBackColor = true;
            // 
            // lblSoundsForEvents
            // 
            resources.ApplyResources(this.lblSoundsForEvents, "lblSoundsForEvents");
            this.lblSoundsForEvents.LineColor = System.Drawing.SystemColors.Control;
            this.lblSoundsForEvents.Name = "lblSoundsForEvents";
            this.lblSoundsForEvents.TabStop = false;
            // 
            // btnUseDefaults
            // 
            resources.ApplyResources(this.btnUseDefaults, "btnUseDefaults");
            this.btnUseDefaults.Name = "btnUseDefaults";
            this.btnUseDefaults.UseVisualStyleBackColor = true;
            this.btnUseDefaults.Click += new System.EventHandler(this.BtnUseDefaults_Click);
            // 
            // chkEnableSoundAlerts
            // 
            resources.ApplyResources(this.chkEnableSoundAlerts, "chkEnableSoundAlerts");
            this.chkEnableSoundAlerts.Name = "chkEnableSoundAlerts";
            this.chkEnableSoundAlerts.UseVisualStyleBackColor = true;
            this.chkEnableSoundAlerts.CheckedChanged += new System.EventHandler(this.ChkEnableSoundAlerts_CheckedChanged);
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.BtnBrowse_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cboSounds
            // 
            this.cboSounds.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSounds.FormattingEnabled = true;
            resources.ApplyResources(this.cboSounds, "cboSounds");
            this.cboSounds.Name = "cboSounds";
            this.cboSounds.SelectedIndexChanged += new System.EventHandler(this.CboSounds_SelectedIndexChanged);
            // 
            // lbEvents
            // 
            this.lbEvents.FormattingEnabled = true;
            resources.ApplyResources(this.lbEvents, "lbEvents");
            this.lbEvents.Name = "lbEvents";
            this.lbEvents.SelectedIndexChanged += new System.EventHandler(this.LbEvents_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // btnPlay
            // 
            this.btnPlay.Color = System.Drawing.Color.Black;
            resources.ApplyResources(this.btnPlay, "btnPlay");
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.BtnPlay_Click);
            // 
            // OptionsForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabContainer);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Name = "OptionsForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Options_Closing);
            this.Load += new System.EventHandler(this.Options_Load);
            this.Controls.SetChildIndex(this.btnApply, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.tabContainer, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.tabContainer.ResumeLayout(false);
            this.tabPreferences.ResumeLayout(false);
            this.tabPreferences.PerformLayout();
            this.tabSecurity.ResumeLayout(false);
            this.panelLogout.ResumeLayout(false);
            this.panelLogout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeOut)).EndInit();
            this.panelRememberPassword.ResumeLayout(false);
            this.panelRememberPassword.PerformLayout();
            this.panelChangePassword.ResumeLayout(false);
            this.panelChangePassword.PerformLayout();
            this.tabKeyManagement.ResumeLayout(false);
            this.tabKeyManagement.PerformLayout();
            this.tabLanguage.ResumeLayout(false);
            this.tabLanguage.PerformLayout();
            this.tabConnectionSettings.ResumeLayout(false);
            this.tabConnectionSettings.PerformLayout();
            this.tabTradingSettings.ResumeLayout(false);
            this.tabTradingSettings.PerformLayout();
            this.pnlBottom.ResumeLayout(false);
            this.pnlTradeMaker.ResumeLayout(false);
            this.pnlTradeMaker.PerformLayout();
            this.panelSpreads.ResumeLayout(false);
            this.panelSpreads.PerformLayout();
            this.pnlAmountSettings.ResumeLayout(false);
            this.pnlAmountSettings.PerformLayout();
            this.pnlNettingMode.ResumeLayout(false);
            this.pnlNettingMode.PerformLayout();
            this.tabOrders.ResumeLayout(false);
            this.tabConfirmations.ResumeLayout(false);
            this.tabColors.ResumeLayout(false);
            this.tabColors.PerformLayout();
            this.tabSounds.ResumeLayout(false);
            this.tabSounds.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Identifies the dialog's tabs for GetTab, GetTabFocus, SetTabFocus and SetTabEnable.
        /// Module stands for whichever plug-in page ModuleDefaultSettingPageId names. The explicit
        /// numbers do not follow the order in which the tabs appear.
        /// </summary>
        public enum OptionTab
        {
            Preferences = 0,
            Language = 1,
            Security = 2,
            Connection = 3,
            KeyManagement = 4,
            Module = 5,
            Trading = 6,
            Sounds = 7,
            Orders = 8,
            Confirmations = 9,
            Colors = 10,
        }
    }
}
