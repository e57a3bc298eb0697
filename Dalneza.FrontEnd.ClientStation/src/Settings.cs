/*
 * Keeps the client's user, window and connection settings in memory. They are loaded from the
 * registry when the object is built and written back when asked. CreateSettings first assigns
 * defaults, then GetAllSettings reads each registry section and passes those defaults as
 * fallbacks; a second, read-only helper fills values the primary helper lacks. Assigning Host
 * resolves the name through DNS. On a real change it saves the per-host values under the old host
 * before loading those of the new one. Many setters raise a change notification only on a real
 * change, but the loaders mostly write backing fields or plain auto-properties, so loading raises
 * few notifications.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.MitsEnvironment;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// One object serves all three settings interfaces. The static ShellSettings accessor hands out
	/// the most recently constructed instance, so code that reaches it sees the same values the
	/// shell edits.
	/// </summary>
	public class Settings : NotifyPropertyChangedBase, IShellSettings, ISettings, ISessionInfo
	{
		#region IShellSettings constants

		/// <summary>
		/// Passed to both registry helpers as the application key name, and used as the last folder
		/// name for the data folders. Changing it moves where every setting and folder is looked
		/// up.
		/// </summary>
		private const string RegistryApplicationName = "ClientStation2";

		#endregion

		#region Private constants

		/// <summary>
		/// GetCompanyRegLocation reads the company registry location from this ini file in the
		/// startup folder, using the section and key that follow.
		/// </summary>
		private const string IniFileName = "company.ini";
		private const string IniFileSection = "Company";
		private const string IniFileKey = "RegLocation";

		/// <summary>
		/// Age limit in days used by IsTradeMakerDisclaimerAccepted. The comparison is "at most",
		/// so an acceptance exactly 30.0 days old still counts.
		/// </summary>
		private const int MaxDaysBetweenTMDisclamerAcceptance = 30;

		#endregion

		/// <summary>
		/// Shared defaults and the two known server host names. GetEnvironmentMode compares a host
		/// against these names to choose Live, Simulation or Custom, and Live and Simulation take
		/// their fixed authentication URLs from here.
		/// </summary>
		public static class Constants
		{
			public const String SimulationServer = "sim-server.example";
			public const String LiveServer = "live-server.example";

			public const String SimulationAuthenticationServiceUrl = "https://sim-auth.example";
			public const String LiveAuthenticationServiceUrl = "https://live-auth.example";
			public const String CustomAuthenticationServiceUrl = "https://idp.sso.example"; // default for the custom settings on setup, can be changed by user

			/// <summary>
			/// Named defaults. CreateSettings and several field initializers repeat some of these
			/// values as literals (port 1001, Tcp, IEProxy, proxy port 8080), so a changed default
			/// has to be changed in both places.
			/// </summary>
			public const String DefaultWorkspaceCurrent = "";
			public const Int32 DefaultReleaseNoteId = 0;
			public const Boolean DefaultAllowStoredPassword = true;
			public const Boolean DefaultStorePassword = false;
			public const String DefaultUserLoginId = "";
			public const String DefaultPassword = "";
			public const Int32 DefaultPartnerPlatformId = -1;
			public const String DefaultHelpUrl = "";
			public const String DefaultShowAs = "";
			public const Boolean DefaultWlpDisclaimerFirstTimeOnly = false;
			public const Boolean DefaultWlpDisclaimerAlreadyShown = false;
			public const Boolean DefaultAutoEnableTrading = false;
			public const Boolean DefaultShowTradingDisabledWarning = true;
			public const Int32 DefaultTradeMakerDisclaimerAcceptedUser = 0;
			/// <summary>
			/// With MinValue the elapsed-days check in IsTradeMakerDisclaimerAccepted gives a huge
			/// number, so nothing counts as accepted until a real date is stored.
			/// </summary>
			public static readonly DateTime DefaultTradeMakerDisclaimerLastAcceptedDate = DateTime.MinValue;
			public const Boolean DefaultChatDisclaimerCollapsedByUser = false;
			public const TradingSafetyFlags DefaultTradingSafetySettings = TradingSafetyFlags.TradingSafetySettingAll;

			public const Int32 DefaultPortNumber = 1001;
			public const Int32 DefaultHttpsPortNumber = 443;
			public const Int32 DefaultTcpProxyPortNumber = 1080;
			/// <summary>
			/// GetConnectionSettings uses this value to replace a stored proxy port of 0.
			/// </summary>
			public const Int32 DefaultHttpProxyPortNumber = 8080;
			
			public const ConnectionType DefaultConnectionType = ConnectionType.Tcp;
			public const ProxyDetectionMethod DefaultHttpProxyDetectionMethod = ProxyDetectionMethod.IEProxy;
		}


		/// <summary>
		/// Company registry root name, set once in CreateSettings. It is also the first folder
		/// level under the data and temp folders.
		/// </summary>
		private String _companyRegLocation = null;
		/// <summary>
		/// Primary registry helper. Every setting is read from it and every write goes to it.
		/// </summary>
		private RegistryHelper _registryHelper = null;
		/// <summary>
		/// Fallback helper, built with an extra false argument. This class only reads from it:
		/// partner resource, platform IDs, language, host, help URL and the WLP disclaimer reset.
		/// It never writes to it.
		/// </summary>
		private RegistryHelper _registryLocalMachine = null;

		/// <summary>
		/// Loading is synchronous and includes DNS lookups for the stored host, so construction can
		/// block on the network. The instance is published through ShellSettings only after loading
		/// has finished.
		/// </summary>
		public Settings()
		{
			CreateSettings(GetCompanyRegLocation());
			s_internalInstance = this;
		}

		/// <summary>
		/// Defaults must be assigned before the registry is read. The loaders pass the current
		/// values as fallbacks, and GetConnectionSettings writes into HttpProxy, which would still
		/// be null otherwise.
		/// </summary>
		protected void CreateSettings(String regLocation)
		{
			// Case-insensitive keys, so host names that differ only in case share one entry.
			MitsEnvironments = new Dictionary<String, EnvironmentInfo>(StringComparer.InvariantCultureIgnoreCase);
			// This goes through the setter, which also sets ShowTradeConfirmations to true
			// whatever value is assigned.
			MitsEnvironmentHasBeenSwitched = false;

			CurrentWorkspace = String.Empty;
			InactiveUserLoggedOut = false;
			UserSaveFolder = String.Empty;
			WlpDisclaimerFirstTimeOnly = false;
			WlpDisclaimerAlreadyShown = false;
			ShowTradeConfirmations = true;
			ShowSystemToolBar = true;
			ShowWebToolBar = true;

			ChatNotificationShowWindow = true;
			ChatNotificationPlaySound = false;
			
			StorePassword = false;
			AllowStoredPassword = true;

			// Default port. A stored Port Number value replaces it in GetConnectionSettings.
			PortNumber = 1001;

			ConnectionType = ConnectionType.Tcp;
			HttpProxyDetectionMethod = ProxyDetectionMethod.IEProxy;
			// Only the port is preset. Host, user and password come from the registry later, and a
			// stored port of 0 is turned back into 8080.
			HttpProxy = new ProxyInfo() {Port = 8080};

			ClientId = 0;
			PartnerId = 0;
			SessionId = 0;
			UserId = 0;
			LastReleaseNoteId = 0;

			this.MruItem1 = String.Empty;
			this.MruItem2 = String.Empty;
			this.MruItem3 = String.Empty;
			this.MruItem4 = String.Empty;

			this.WorkspacePromptUser = true;
			this.WorkspaceSaveOnExit = true;

			// Starting culture only. SetLanguage, called during loading, replaces it unless the
			// stored culture name is rejected.
			this.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

			// The constructor always passes a non-empty location, because GetCompanyRegLocation
			// falls back to a fixed name. This branch matters only when CreateSettings is called
			// with null or empty.
			if (String.IsNullOrEmpty(regLocation))
			{
				regLocation = GetCompanyRegLocation();
			}
			_companyRegLocation = regLocation;
			// Both helpers use the same company location and application name. The second one is
			// only ever read, as a fallback.
			_registryHelper = new RegistryHelper(_companyRegLocation, RegistryApplicationName);
			_registryLocalMachine = new RegistryHelper(_companyRegLocation, RegistryApplicationName, false);

			// Retrieve current settings from registry
			GetAllSettings();
		}

		#region nested stuff

		/// <summary>
		/// Last instance whose constructor finished. It is null until then and is replaced when
		/// another instance is constructed.
		/// </summary>
		private static Settings s_internalInstance = null;
		internal static IShellSettings ShellSettings
		{
			get { return s_internalInstance; }
		}
		#endregion

		#region IMitsEnvironment
		private Boolean _mitsEnvironmentHasBeenSwitched = false;
		private Boolean _autoLogoutUserChanged = false;
		private Int32 _autoLogoutTimeout = 0;
		private Boolean _displayDateTimeInLocalZone = false;
		private string _localeCode = null;
		private Int32 _textSize;
		private bool _extendedLogging;

		private InstrumentDisplayMode _displayMode;
		private Boolean _autoEnableTrading = false;
		private Boolean _amountUseClassic = false;
		private Int32 _tradeMakerDisclaimerAcceptedUser = 0;
		private Boolean _statisticsEnabled = false;

		private bool _chatDisclaimerCollapsedByUser = false;

		private Boolean _useSecondAlternativePriceColors = false;
		private Boolean _communicationLogEnabled = false;

		private String _chartServerUrl;
		private Int32 _dcAccessGroupId;

		private String _newsServerUrl;

		private String _priceAlerterServerUrl;
		private String _equityResearchServerUrl;

		private String _initialPartnerResource;
		private Boolean _menuMinimizeState = false;
		private Dictionary<string, bool> _autoStartSkips = new Dictionary<string, bool>();

		private Dictionary<string, int> _preTradeDisclaimerTradesAfterAccept = new Dictionary<string, int>();

		public Dictionary<String, EnvironmentInfo> MitsEnvironments { get; private set; }


		private DateTime _zenmetroPresentation = DateTime.MinValue;

		/// <summary>
		/// Returns if current user already accepted TradeMaker collapsed disclamers for him
		/// In case of new user or disclamer was accepted more then MaxDaysBetweenTMDisclamerAcceptance days
		/// Must be accepted again
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public Boolean IsTradeMakerDisclaimerAccepted(Int32 userId)
		{
			// Two checks must both pass: the stored user must equal userId, and the acceptance
			// must be at most 30 days old. Example: acceptance by user 7 twenty days ago gives
			// true for 7 and false for 8; after 31 days it gives false for 7 as well.
			return (_tradeMakerDisclaimerAcceptedUser == userId && 
				DateTime.Now.Subtract(_tradeMakerDisclaimerLastAcceptedDate).TotalDays <= MaxDaysBetweenTMDisclamerAcceptance);
		}
		/// <summary>
		/// The backing field is saved as an invariant-culture date string and loaded back the same
		/// way. If the stored text does not parse, the field ends up as DateTime.MinValue.
		/// </summary>
		public DateTime DnbPresentation
		{
			get { return _zenmetroPresentation; }
			set { _zenmetroPresentation = value; }
		}


		public Boolean MitsEnvironmentHasBeenSwitched
		{
			get { return _mitsEnvironmentHasBeenSwitched; }
			// Assigning true or false both force ShowTradeConfirmations on. Because loading reads
			// this flag through the setter, every load turns confirmations on too.
			set
			{
				_mitsEnvironmentHasBeenSwitched = value;

				// Always show confirmation after switching (if not already on).
				ShowTradeConfirmations = true;
			}
		}

		#endregion

		#region IShellSettings

		public EnvironmentMode EnvironmentMode
		{
			// Derived from Host on every read, so it follows a host switch at once. No mode is
			// stored separately.
			get { return GetEnvironmentMode(Host); }
		}

		private Size _applicationSize = Size.Empty;
		/// <summary>
		/// Size.Empty means no saved size. The loader uses it when either stored dimension is
		/// missing or not positive, and saving it writes 0 for both.
		/// </summary>
		public Size ApplicationSize
		{
			get { return _applicationSize; }
			set
			{
				if (_applicationSize != value)
				{
					_applicationSize = value;
					this.OnPropertyChanged("ApplicationSize");
				}
			}
		}

		private Point _applicationLocation = Point.Empty;
		/// <summary>
		/// Point.Empty means no saved location. The loader produces it only when both stored
		/// coordinates are 0 or less.
		/// </summary>
		public Point ApplicationLocation
		{
			get { return _applicationLocation; }
			set
			{
				if (_applicationLocation != value)
				{
					_applicationLocation = value;
					this.OnPropertyChanged("ApplicationLocation");
				}
			}
		}

		private FormWindowState _applicationWindowState = FormWindowState.Maximized;
		/// <summary>
		/// Loaded as an integer from Application Window State. Maximized is used when the value is
		/// missing or the read throws FormatException.
		/// </summary>
		public FormWindowState ApplicationWindowState
		{
			get { return _applicationWindowState; }
			set
			{
				if (_applicationWindowState != value)
				{
					_applicationWindowState = value;
					this.OnPropertyChanged("ApplicationWindowState");
				}
			}
		}

		private FormStartPosition _applicationStartPosition = FormStartPosition.CenterScreen;
		public FormStartPosition ApplicationStartPosition
		{
			get { return _applicationStartPosition; }
			set
			{
				if (_applicationStartPosition != value)
				{
					_applicationStartPosition = value;
					this.OnPropertyChanged("ApplicationStartPosition");
				}
			}
		}

		private Boolean _autologoutEnabled = true;
		public Boolean AutoLogoutEnabled
		{
			get { return _autologoutEnabled; }
			set
			{
				if (_autologoutEnabled != value)
				{
					_autologoutEnabled = value;
					this.OnPropertyChanged("AutoLogoutEnabled");
				}
			}
		}

		public Boolean AutoLogoutUserChanged
		{
			get { return _autoLogoutUserChanged; }
			set
			{
				if (_autoLogoutUserChanged != value)
				{
					_autoLogoutUserChanged = value;
					this.OnPropertyChanged("AutoLogoutUserChanged");
				}
			}
		}

		/// <summary>
		/// Stored under Connection Settings as a plain integer. This class applies no unit and no
		/// range to it.
		/// </summary>
		public Int32 AutoLogoutTimeout
		{
			get { return _autoLogoutTimeout; }
			set
			{
				if (_autoLogoutTimeout != value)
				{
					_autoLogoutTimeout = value;
					this.OnPropertyChanged("AutoLogoutTimeout");
				}
			}
		}

		private Boolean _broadcastEnabled = true;
		public Boolean BroadcastEnabled
		{
			get { return _broadcastEnabled; }
			set
			{
				if (_broadcastEnabled != value)
				{
					_broadcastEnabled = value;
					this.OnPropertyChanged("BroadcastEnabled");
				}
			}
		}

		public String LanguageDescription { get; set; }

		public String LanguageCode { get; private set; }

		public Boolean DisplayDateTimeInLocalZone
		{
			get { return _displayDateTimeInLocalZone; }
			set
			{
				if (_displayDateTimeInLocalZone != value)
				{
					_displayDateTimeInLocalZone = value;
					this.OnPropertyChanged("DisplayDateTimeInLocalZone");
				}
			}
		}

		/// <summary>
		/// Loaded from and saved to the Locale value. No validation happens here.
		/// </summary>
		public String LocaleCode
		{
			get { return _localeCode; }
			set
			{
				if (_localeCode != value)
				{
					_localeCode = value;
					this.OnPropertyChanged("LocaleCode");
				}
			}
		}

		/// <summary>
		/// Defaults to 2 when no TextSize value is stored.
		/// </summary>
		public Int32 TextSize
		{
			get { return _textSize; }
			set
			{
				if (_textSize != value)
				{
					_textSize = value;
					this.OnPropertyChanged("TextSize");
				}
			}
		}

		/// <summary>
		/// Stored under Application Settings as Workspace Current, and copied into the per-host
		/// settings when the host changes.
		/// </summary>
		public String CurrentWorkspace { get; set; }

		public Boolean InactiveUserLoggedOut { get; set; }

		/// <summary>
		/// An empty stored folder is replaced at load by the user's personal documents folder.
		/// </summary>
		public String UserSaveFolder { get; set; }

		public string PartnerName { get; set; }
		public string PartnerDirectory { get; set; }
		public bool WlpDisclaimerFirstTimeOnly { get; set; }
		public bool WlpDisclaimerAlreadyShown { get; set; }
		/// <summary>
		/// This class does not persist it. It starts true and is forced true again whenever the
		/// switched flag is assigned.
		/// </summary>
		public bool ShowTradeConfirmations { get; set; }
		
		/// <summary>
		/// Defaults to true when the Extended Logging New value is absent.
		/// </summary>
		public bool ExtendedLogging
		{
			get { return _extendedLogging; }
			set
			{
				if (_extendedLogging != value)
				{
					_extendedLogging = value;
					this.OnPropertyChanged("ExtendedLogging");
				}
			}
		}

		public Boolean ShowSystemToolBar { get; set; }
		public Boolean ShowWebToolBar { get; set; }

		/// <summary>
		/// Persisted as the boolean Show NonTradable Instruments. All is saved as true, and false
		/// loads back as Tradable.
		/// </summary>
		public InstrumentDisplayMode InstrumentDisplayMode
		{
			get
			{
				return _displayMode;
			}
			set
			{
				if (_displayMode != value)
				{
					_displayMode = value;
					this.OnPropertyChanged("InstrumentDisplayMode");
				}
			}
		}

		public Boolean AutoEnableTrading
		{
			get { return _autoEnableTrading; }
			set
			{
				if (_autoEnableTrading != value)
				{
					_autoEnableTrading = value;
					this.OnPropertyChanged("AutoEnableTrading");
				}
			}
		}

		private Boolean _showTradingDisabledWarning = true;
		public Boolean ShowTradingDisabledWarning 
		{
			get { return _showTradingDisabledWarning; }
			set
			{
				if (_showTradingDisabledWarning != value)
				{
					_showTradingDisabledWarning = value;
					this.OnPropertyChanged("ShowTradingDisabledWarning");
				}
			}
		}

		private TradingSafetyFlags _tradingSafetySetting = TradingSafetyFlags.TradingSafetySettingAll;
		/// <summary>
		/// Stored as its integer value and cast straight back from the stored integer on load. It
		/// is also kept per host.
		/// </summary>
		public TradingSafetyFlags TradingSafetySettings
		{
			get { return _tradingSafetySetting; }
			set
			{
				if (_tradingSafetySetting != value)
				{
					_tradingSafetySetting = value;
					this.OnPropertyChanged("TradingSafetySettings");
				}
			}
		}

		public Boolean AmountUseClassic
		{
			get { return _amountUseClassic; }
			set
			{
				if (_amountUseClassic != value)
				{
					_amountUseClassic = value;
					this.OnPropertyChanged("AmountUseClassic");
				}
			}
		}

		private Boolean _showForexSpread = true;
		public Boolean ShowForexSpread
		{
			get { return _showForexSpread; }
			set
			{
				if (_showForexSpread != value)
				{
					_showForexSpread = value;
					this.OnPropertyChanged("ShowForexSpread");
				}
			}
		}

		/// <summary>
		/// SetTradeMakerDisclaimerAccepted sets it to DateTime.Now, and it is saved as an
		/// invariant-culture string. It is copied per host together with the accepting user.
		/// </summary>
		private DateTime _tradeMakerDisclaimerLastAcceptedDate = Constants.DefaultTradeMakerDisclaimerLastAcceptedDate;

		private bool _tradeMakerAdvertisingEnabled = true;
		public bool IsTradeMakerAdvertisingEnabled
		{
			get { return _tradeMakerAdvertisingEnabled; }
			set
			{
				if (value != _tradeMakerAdvertisingEnabled)
				{
					_tradeMakerAdvertisingEnabled = value;
					this.OnPropertyChanged("IsTradeMakerAdvertisingEnabled");
				}
			}
		}

		private TradeMakerAdvertisingAnimation _tradeMakerAdvertisingAnimation = TradeMakerAdvertisingAnimation.Flashing;
		public TradeMakerAdvertisingAnimation TradeMakerAdvertisingAnimation
		{
			get
			{
				return _tradeMakerAdvertisingAnimation;
			}
			set
			{
				if (value != _tradeMakerAdvertisingAnimation)
				{
					_tradeMakerAdvertisingAnimation = value;
					this.OnPropertyChanged("TradeMakerAdvertisingAnimation");
				}
			}
		}

		public Boolean StatisticsEnabled
		{
			get { return _statisticsEnabled; }
			set
			{
				if (_statisticsEnabled != value)
				{
					_statisticsEnabled = value;
					this.OnPropertyChanged("StatisticsEnabled");
				}
			}
		}

		/// <summary>
		/// Starts at -1. This class neither loads nor saves it.
		/// </summary>
		public int PreferredPartnerId
		{
			get { return _preferredPartnerId; }
			set
			{
				if (_preferredPartnerId != value)
				{
					_preferredPartnerId = value;
					this.OnPropertyChanged("PreferredPartnerId");
				}
			}
		}

		private int _preferredPartnerId = -1;

		public bool ChatNotificationShowWindow { get; set; }
		public bool ChatNotificationPlaySound { get; set; }

		public bool ChatDisclaimerCollapsedByUser
		{
			get { return _chatDisclaimerCollapsedByUser; }
			set
			{
				if (_chatDisclaimerCollapsedByUser != value)
				{
					_chatDisclaimerCollapsedByUser = value;
					this.OnPropertyChanged("ChatDisclaimerCollapsedByUser");
				}
			}
		}

		/// <summary>
		/// Gets or sets the users password.
		/// Note the current password is stored in the generic prop Password irrespective
		/// of the storage settings.
		/// </summary>
		public String Password { get; set; }

		/// <summary>
		/// This property determines where the user name and password are stored
		/// in the registry Login Settings section.  True, they reside in the store password
		/// section.  False and they reside in the current password section.
		/// </summary>
		public Boolean StorePassword { get; set; }

		/// <summary>
		/// Read with a default of true. When it is false, StorePassword is forced false on both
		/// load and save.
		/// </summary>
		public Boolean AllowStoredPassword { get; set; }

		/// <summary>
		/// Assigning resolves the value through DNS first, so an address or alias of a known server
		/// is stored as that server's name. Only a change in the resolved name switches
		/// environments. Example: while on the live server, assigning an alias that resolves to a
		/// simulation address saves the live values under the old name, loads the simulation ones,
		/// then sets _host to the simulation name.
		/// </summary>
		public string Host
		{
			get { return _host; }
			set
			{
				if (_host != value)
				{
					// Blocking DNS lookup. If the lookup fails, the value passes through
					// unchanged.
					string newEnv = GuessEnvironmentFromNsLookup(value);
					if (_host != newEnv)
					{
						SwitchMitsEnvironment(newEnv);
						// Assigned only after the switch, because the save step writes the
						// outgoing values under the old _host.
						_host = newEnv;
					}
				}
			}
		}
		private string _host = String.Empty;

		public Int32 PortNumber { get; set; }

		public ConnectionType ConnectionType { get; set; }
		public ProxyInfo HttpProxy { get; set; }
		public ProxyDetectionMethod HttpProxyDetectionMethod { get; set; }

		/// <summary>
		/// These hold deprecated values as read at load. SetConnectionSettings deletes them, so
		/// loads after a save return false.
		/// </summary>
		public Boolean OldUseProxy { get; private set; }
		public Boolean OldUseHttpProxy { get; private set; }

		/// <summary>
		/// Reset to false whenever another environment is loaded.
		/// </summary>
		public Boolean ForceFallbackAuthenticationServiceUrl { get; set; }

		/// <summary>
		/// For development against servers with self-signed certificates; only read, never written.
		/// </summary>
		public Boolean IgnoreTlsCertificateErrors { get; private set; }

		/// <summary>
		/// True only for a Custom host with no authentication URL. For Live and Simulation it
		/// returns false whatever the URL holds.
		/// </summary>
		public Boolean AuthenticationServiceUrlRequired
		{
			get
			{
				return String.IsNullOrEmpty(AuthenticationServiceUrl) &&
					EnvironmentMode == EnvironmentMode.Custom;
			}
		}

		/// <summary>
		/// Chosen by environment: the fixed Live or Simulation URL, or, for any other host, the
		/// value stored for that host. Only Custom hosts persist it.
		/// </summary>
		public String AuthenticationServiceUrl { get; set; }
		public String FallbackAuthenticationServiceUrl { get; set; }
		public String ActiveAuthenticationServiceUrl { get; set; }
		public Boolean IsFederated { get; set; }

		public Boolean SkipLoginReloadAfterFailure { get; set; }

		public Boolean CommunicationLogEnabled
		{
			get { return _communicationLogEnabled; }
			set
			{
				if (value != _communicationLogEnabled)
				{
					_communicationLogEnabled = value;
					this.OnPropertyChanged("CommunicationLogEnabled");
				}
			}
		}

		public String DefaultLanguageCode { get; set; }

		public String HelpUrl { get; set; }
		public String ShowAs { get; set; }
		public String UserLoginId { get; set; }

		#region ISessionInfo

		private String _baseUrl;
		/// <summary>
		/// The session URLs here are kept in memory only. This class neither reads them from nor
		/// writes them to the registry.
		/// </summary>
		public String BaseUrl
		{
			get { return _baseUrl; }
			set
			{
				_baseUrl = value;
			}
		}

		private String _baseUrlSecure;
		public String BaseUrlSecure
		{
			get { return _baseUrlSecure; }
			set
			{
				_baseUrlSecure = value;
			}
		}


		private String _accountBaseUrl;
		public String AccountBaseUrl
		{
			get { return _accountBaseUrl; }
			set
			{
				_accountBaseUrl = value;
			}
		}

		/// <summary>
		/// Not persisted. Every load resets this and the other server URLs to empty and
		/// DcAccessGroupId to -1, so they must be supplied again after startup.
		/// </summary>
		public String ChartServerUrl
		{
			get { return _chartServerUrl; }
			set
			{
				if (_chartServerUrl != value)
				{
					_chartServerUrl = value;
					this.OnPropertyChanged("ChartServerUrl");
				}
			}
		}

		private Int32 _clientId;

		public Int32 ClientId
		{
			get { return _clientId; }


			set
			{
				_clientId = value;
			}

		}

		public Boolean UseSecondAlternativePriceColors
		{
			get { return _useSecondAlternativePriceColors; }
			set
			{
				if (_useSecondAlternativePriceColors != value)
				{
					_useSecondAlternativePriceColors = value;
					this.OnPropertyChanged("UseSecondAlternativePriceColors");
				}
			}
		}


		public Int32 DcAccessGroupId
		{
			get { return _dcAccessGroupId; }
			set
			{
				if (_dcAccessGroupId != value)
				{
					_dcAccessGroupId = value;
					this.OnPropertyChanged("DcAccessGroupId");
				}
			}
		}

		private String _downloadUrl;
		public String DownloadUrl
		{
			get { return _downloadUrl; }
			set
			{
				_downloadUrl = value;
			}
		}

		public String NewsServerUrl
		{
			get { return _newsServerUrl; }
			set
			{
				if (_newsServerUrl != value)
				{
					_newsServerUrl = value;
					this.OnPropertyChanged("NewsServerUrl");
				}
			}
		}

		private Int32 _partnerId;
		public Int32 PartnerId
		{
			get { return _partnerId; }
			set
			{
				_partnerId = value;
			}
		}

		/// <summary>
		/// -1 means no platform. A missing primary value falls back to the second helper, and a
		/// host switch may fall back to FallbackPartnerPlatformId.
		/// </summary>
		public int PartnerPlatformId { get; set; }
		/// <summary>
		/// Loaded from Fallback PlatformID with the same two-step lookup, but only read at load.
		/// </summary>
		public int FallbackPartnerPlatformId { get; set; }


		public String PriceAlerterServerUrl
		{
			get { return _priceAlerterServerUrl; }
			set
			{
				if (_priceAlerterServerUrl != value)
				{
					_priceAlerterServerUrl = value;
					this.OnPropertyChanged("PriceAlerterServerUrl");
				}
			}
		}
		public String EquityResearchServerUrl
		{
			get { return _equityResearchServerUrl; }
			set
			{
				if (_equityResearchServerUrl != value)
				{
					_equityResearchServerUrl = value;
					this.OnPropertyChanged("EquityResearchServerUrl");
				}
			}
		}

		/// <summary>
		/// SessionId and UserId are the two inputs of GetSessionCookie.
		/// </summary>
		public Int32 SessionId { get; set; }

		public Int32 UserId { get; set; }

		#endregion

		public AuthenticationTypes AuthenticationType { get; set; }
		public Boolean AlwaysInstallUpdates { get; set; }
		/// <summary>
		/// Stored under Connection Settings and also kept per host.
		/// </summary>
		public Int32 LastReleaseNoteId { get; set; }
		/// <summary>
		/// The four recent entries map to File1 through File4 under Recent File List.
		/// </summary>
		public String MruItem1 { get; set; }
		public String MruItem2 { get; set; }
		public String MruItem3 { get; set; }
		public String MruItem4 { get; set; }
		/// <summary>
		/// When saving, this is compared with the value read at load. A difference reloads the WLP
		/// disclaimer flags from the fallback helper before they are written.
		/// </summary>
		public String PartnerResource { get; set; }
		public Boolean WorkspacePromptUser { get; set; }
		public Boolean WorkspaceSaveOnExit { get; set; }
		public Boolean MenuMinimizeState
		{
			get { return _menuMinimizeState; }
			set
			{
				_menuMinimizeState = value;
			}
		}

		/// <summary>
		/// Only SetLanguage assigns it. The thread's UI culture is set from it only in the cases
		/// described there.
		/// </summary>
		public System.Globalization.CultureInfo CurrentUICulture { get; private set; }

		#endregion

		/// <summary>
		/// Folds the low byte of UserId into SessionId, scrambles the result with XOR steps, and
		/// returns the unsigned result in decimal. SessionId modulo 4 picks which byte receives the
		/// user byte. Example: SessionId 5 gives 5 % 4 = 1, so bits 8 to 15 are cleared and
		/// replaced by UserId &amp; 0xFF.
		/// </summary>
		public string GetSessionCookie()
		{
			// The cast keeps the bit pattern, so a negative SessionId acts as a large unsigned
			// number for both the modulo and the byte choice.
			UInt32 number = (UInt32)SessionId;

			//The index we shift the userId by
			Byte index = (Byte)(8 * (number % 4));

			// Shift the last byte of the userid to the sessionId
			UInt32 mask = ~(((UInt32)0xFF) << index);  // mask out the byte we want to sub it
			// The mask clears the chosen byte, then the shifted user byte is added into that gap.
			// Because the gap is zero, the addition cannot carry into the other bytes.
			number = (number & mask) + (UInt32)((UserId & ((UInt32)0xFF)) << index);

			// Here we jumble it or encrypt it - this could be considered lame. 
			// This operation is the same o make it backwards

			//XOR the number by 0x6B;
			number ^= 0x6B;

			//ABCD become BDCA (or bcda becomes dbac);
			number ^= 0x4C00 ^ ((number & (UInt32)0xFF) << 8 );

			//ABCD becomes CBAD (or dbac becomes bdca)
			number ^= 0x790000 ^ ((number & (UInt32)0xFF00) << 8);

			//ABCD becomes DBCA (or bdca becomes cbad)
			number ^= 0x54000000 ^ ((number & (UInt32)0xFF0000) << 8);

			
			// Before this point, byte 0 was XORed with a constant, and bytes 1, 2 and 3 were each
			// XORed with a constant and with the already-changed byte below them. Each step
			// depends on the one before, so their order is fixed.
			return number.ToString();
		}

		/// <summary>
		/// Returns true only when the language actually changed. An unchanged code returns false
		/// without touching cultures or raising a notification. LanguageCode must not be null on
		/// entry; GetApplicationSettings ensures this by setting it to an empty string before
		/// calling.
		/// </summary>
		public bool SetLanguage(string code, string description)
		{
			bool ret = false;
			try
			{
				// Whitespace-only input, such as a few spaces, counts as empty and selects
				// English.
				if (code.Trim().Length == 0)
				{
					code = "en";
					description = "English";
				}

				if (LanguageCode != code)
				{
					// The second argument lets the user's overrides of that culture apply. An
					// unknown name throws ArgumentException (CultureNotFoundException derives from
					// it) before any field changes.
					this.CurrentUICulture = new System.Globalization.CultureInfo(code, true);
					// The thread's UI culture changes only on the first language set after load,
					// or when switching to English. Otherwise only CurrentUICulture changes.
					if (LanguageCode.Length == 0 || code == "en")
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = this.CurrentUICulture;
					}
					LanguageCode = code;
					LanguageDescription = description;
					this.OnPropertyChanged("LanguageCode");
					ret = true;
				}
			}
			catch (ArgumentException argEx)
			{
				// On failure the code is forced to en. LanguageDescription and CurrentUICulture
				// keep their old values, no notification fires, and false is returned.
				LanguageCode = "en";
				ClientStation.Log.Error("Settings.SetLanguage() - Failed set language to: '" + code + "'", argEx);
			}
			return ret;
		}

		/// <summary>
		/// Get's setting from all applicable section which are:
		/// Application, Login, Recent Files and Connection.
		/// </summary>
		private void GetAllSettings()
		{

			// Order matters. Application settings come first so language and partner data exist
			// early. Connection settings must run before the environment list, which needs the
			// resolved _host and the authentication URL chosen there.
			GetApplicationSettings();

			GetLoginSettings();

			GetConnectionSettings();

			GetRecentFileList();

			GetAutoStartSkipList();

			GetPreTradeDisclaimerTradesAfterAcceptList();

		    // Reading the switched flag goes through its setter, so ShowTradeConfirmations is true
		    // after every load.
		    GetCurrentEnvironmentSettings();

			// Runs last. It clears and rebuilds the environment dictionary from the registry and
			// the current host.
			GetDalnezaEnvironmetList();
		}

		public void SetAllSettings()
		{
			// Sections are written in turn. The application, login, connection and recent-file
			// steps wrap non-critical failures in the application's exception type, and any
			// exception stops the remaining sections from being written. Per-host data is not
			// saved here; that happens during a host switch.
			SetCurrentEnvironmentSettings();

			SetApplicationSettings();

			SetLoginSettings();

			SetConnectionSettings();

			SetRecentFileList();

			SetAutoStartSkipList();

			SetPreTradeDisclaimerTradesAfterAcceptList();
		}

        /// <summary>
        /// Get's whether the environment has been switched
        /// </summary>
        private void GetCurrentEnvironmentSettings()
        {
		    this.MitsEnvironmentHasBeenSwitched = _registryHelper.GetBooleanSetting("MITS Environment Settings", "EnvironmentSwitched", false);
        }

        /// <summary>
        /// Saves whether the environment has been switched
        /// </summary>
        public void SetCurrentEnvironmentSettings()
        {
			_registryHelper.SetBooleanSetting("MITS Environment Settings", "EnvironmentSwitched", this.MitsEnvironmentHasBeenSwitched);
        }

        /// <summary>
        /// Get's the most recently used (MRU) files
        /// </summary>
        private void GetRecentFileList()
        {
            // No fallback value is passed here, so these replace the empty defaults from
            // CreateSettings with whatever the helper returns.
            this.MruItem1 = _registryHelper.GetStringSetting("Recent File List", "File1");
            this.MruItem2 = _registryHelper.GetStringSetting("Recent File List", "File2");
            this.MruItem3 = _registryHelper.GetStringSetting("Recent File List", "File3");
            this.MruItem4 = _registryHelper.GetStringSetting("Recent File List", "File4");
        }

        /// <summary>
        /// Saves the list of most recently used (MRU) files
        /// </summary>
        private void SetRecentFileList()
        {
            try
            {
                _registryHelper.SetStringSetting("Recent File List", "File1", this.MruItem1);
                _registryHelper.SetStringSetting("Recent File List", "File2", this.MruItem2);
                _registryHelper.SetStringSetting("Recent File List", "File3", this.MruItem3);
                _registryHelper.SetStringSetting("Recent File List", "File4", this.MruItem4);
            }
            catch (Exception ex)
            {
                // Exceptions that Util.IsCriticalException flags propagate unchanged. All others
                // are wrapped with the localized save-failure message.
                if (Util.IsCriticalException(ex))
                {
                    throw;
                }
				throw new ClientStationException(ClientStation.Strings.ErrorFailedToSaveSettings, ex);
            }
        }

        private void GetAutoStartSkipList()
        {
            // Fills the existing dictionary in place. Keys take the name;version form produced by
            // SetDictinaryValue.
            _registryHelper.GetDictionary<Boolean>("Auto Start Skip List", _autoStartSkips);
        }

        private void SetAutoStartSkipList()
        {
            _registryHelper.SetDictionary<Boolean>("Auto Start Skip List", _autoStartSkips);
        }

        private void GetPreTradeDisclaimerTradesAfterAcceptList()
        {
            // Same in-place load as the skip list, but with integer trade counts keyed by
            // name;version.
            _registryHelper.GetDictionary<Int32>("Pre Trade Disclaimer Trade After Accept List", _preTradeDisclaimerTradesAfterAccept);
        }

        public void SetPreTradeDisclaimerTradesAfterAcceptList()
        {
            _registryHelper.SetDictionary<Int32>("Pre Trade Disclaimer Trade After Accept List", _preTradeDisclaimerTradesAfterAccept);
        }


        private void GetApplicationSettings()
        {
            // Each read passes the current field value as its default, so values set by field
            // initializers or CreateSettings survive when the registry has nothing.
            _broadcastEnabled = _registryHelper.GetBooleanSetting("Application Settings", "Broadcast", _broadcastEnabled);

            this.CurrentWorkspace = _registryHelper.GetStringSetting("Application Settings", "Workspace Current");
            this.UserSaveFolder = _registryHelper.GetStringSetting("Application Settings", "User Save Folder");

            this.WorkspaceSaveOnExit = _registryHelper.GetBooleanSetting("Application Settings", "Workspace Save On Exit", this.WorkspaceSaveOnExit);
            this.WorkspacePromptUser = _registryHelper.GetBooleanSetting("Application Settings", "Workspace Prompt User", this.WorkspacePromptUser);

			string partnerResourceFromCurrentRegLoc = _registryHelper.GetStringSetting("Application Settings", "Partner Resource");
			// _initialPartnerResource keeps the primary value from before any fallback, so a later
			// save can tell whether PartnerResource changed. Example: primary empty and fallback X
			// give PartnerResource X but an empty initial value, so the first save resets the WLP
			// flags.
			PartnerResource = _initialPartnerResource = partnerResourceFromCurrentRegLoc;
			PartnerPlatformId = _registryHelper.GetIntegerSetting("Application Settings", "PlatformID", -1);
			FallbackPartnerPlatformId = _registryHelper.GetIntegerSetting("Application Settings", "Fallback PlatformID", -1);

			// Each of these three values falls back to the second helper only when the primary one
			// is missing: empty for the resource, -1 for the platform IDs.
			if (String.IsNullOrEmpty(PartnerResource))
			{
                //"Partner Resource" value not available in current Reg location  - trying to get from LocalMachine Reg location
				PartnerResource = _registryLocalMachine.GetStringSetting("Application Settings", "Partner Resource");
			}

			if (PartnerPlatformId == -1)
			{
				//"PlatformID" value not available in current Reg location  - trying to get from LocalMachine Reg location
				PartnerPlatformId = _registryLocalMachine.GetIntegerSetting("Application Settings", "PlatformID", -1);
			}

			if (FallbackPartnerPlatformId == -1)
			{
				FallbackPartnerPlatformId = _registryLocalMachine.GetIntegerSetting("Application Settings", "Fallback PlatformID", -1);
			}

		    // Server URLs and the access group are not persisted. Every load clears them.
		    _chartServerUrl = String.Empty;
		    _newsServerUrl = String.Empty;
		    _priceAlerterServerUrl = String.Empty;
		    _equityResearchServerUrl = String.Empty;
		    _dcAccessGroupId = -1;

			this.WlpDisclaimerFirstTimeOnly = _registryHelper.GetBooleanSetting("Application Settings", "WLP Disclaimer First Time Only", this.WlpDisclaimerFirstTimeOnly);
			this.WlpDisclaimerAlreadyShown = _registryHelper.GetBooleanSetting("Application Settings", "WLP Disclaimer Already Shown", this.WlpDisclaimerAlreadyShown);
            this.AlwaysInstallUpdates = _registryHelper.GetBooleanSetting("Application Settings", "Always Download updates", this.AlwaysInstallUpdates);
            this.ShowSystemToolBar = _registryHelper.GetBooleanSetting("Application Settings", "ShowSystemToolBar", this.ShowSystemToolBar);
            this.ShowWebToolBar = _registryHelper.GetBooleanSetting("Application Settings", "ShowWebToolBar", this.ShowWebToolBar);

			ChatNotificationPlaySound = _registryHelper.GetBooleanSetting("Application Settings", "ChatNotification PlaySound", ChatNotificationPlaySound);
			ChatNotificationShowWindow = _registryHelper.GetBooleanSetting("Application Settings", "ChatNotification ShowWindow", ChatNotificationShowWindow);

			//User Save Folder
			if (String.IsNullOrEmpty(this.UserSaveFolder))
			{
				// An empty folder falls back to the user's documents folder.
				this.UserSaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}

            int aX = _registryHelper.GetIntegerSetting("Application Settings", "Application Location X", -1);
            int aY = _registryHelper.GetIntegerSetting("Application Settings", "Application Location Y", -1);
            // A location is kept when either coordinate is positive. Example: (-8, 120) on a
            // secondary monitor survives. Only both values at 0 or less, including the -1
            // defaults, mean no location.
            if ((aX <= 0) && (aY <= 0))
            {
                _applicationLocation = Point.Empty;
            }
            else
            {
                _applicationLocation = new Point(aX, aY);
            }

            int aHeight = _registryHelper.GetIntegerSetting("Application Settings", "Application Size Height", -1);
            int aWidth = _registryHelper.GetIntegerSetting("Application Settings", "Application Size Width", -1);
            // A size needs both dimensions positive. Example: height 600 with width 0 gives
            // Size.Empty.
            if ((aHeight <= 0) || (aWidth <= 0))
            {
                _applicationSize = Size.Empty;
            }
            else
            {
                _applicationSize = new Size(aWidth, aHeight);
            }

			try
			{
				// Stored integers are cast straight to the enums. A FormatException from the read
				// resets both to CenterScreen and Maximized.
				_applicationStartPosition = (FormStartPosition)this._registryHelper.GetIntegerSetting("Application Settings", "Application Start Position", (int)FormStartPosition.CenterScreen);
				_applicationWindowState = (FormWindowState)this._registryHelper.GetIntegerSetting("Application Settings", "Application Window State", (int)FormWindowState.Maximized);
			}
			catch (FormatException fex)
			{
				ClientStation.Log.Warn("Settings.GetApplicationSettings() failed to get application start position and window state", fex);
				_applicationStartPosition = FormStartPosition.CenterScreen;
				_applicationWindowState = FormWindowState.Maximized;
			}


			// Get registry information
			this.LanguageCode = this.LanguageDescription = "";

			// LanguageCode was just cleared to empty, so SetLanguage sees a change and, because it
			// is the first set, also applies the culture to the current thread.
			string languageCode = this._registryHelper.GetStringSetting("Application Settings", "Language");
			string languageDesc = this._registryHelper.GetStringSetting("Application Settings", "LanguageDescription");

			_displayDateTimeInLocalZone = _registryHelper.GetBooleanSetting("Application Settings", "DisplayDateTimeInLocalZone", false);

			// Code and description fall back to the second helper independently of each other, so
			// each may come from a different source.
			if (String.IsNullOrEmpty(languageCode))
			{
				languageCode = _registryLocalMachine.GetStringSetting("Application Settings", "Language");
			}

			if (String.IsNullOrEmpty(languageDesc))
			{
				languageDesc = _registryLocalMachine.GetStringSetting("Application Settings", "LanguageDescription");
			}

			// An empty code becomes English inside SetLanguage. A rejected culture name leaves
			// LanguageCode as en.
			SetLanguage(languageCode, languageDesc);

			this._localeCode = _registryHelper.GetStringSetting("Application Settings", "Locale");
			this._textSize = _registryHelper.GetIntegerSetting("Application Settings", "TextSize", 2);

			// Logging
			this._extendedLogging = this._registryHelper.GetBooleanSetting("Application Settings", "Extended Logging New", true);

            // Display Mode
            Boolean aShowNonTradables = this._registryHelper.GetBooleanSetting("Application Settings", "Show NonTradable Instruments", false);
			// The stored boolean maps true to All and false to Tradable.
			if (aShowNonTradables)
				_displayMode = InstrumentDisplayMode.All;
			else
				_displayMode = InstrumentDisplayMode.Tradable;

            // Disable Trading
            this._autoEnableTrading = this._registryHelper.GetBooleanSetting("Application Settings", "AutoEnable Trading", this._autoEnableTrading);

			this._showTradingDisabledWarning = this._registryHelper.GetBooleanSetting("Application Settings", "Show TradingDisabled Warning", this._showTradingDisabledWarning);

			this._amountUseClassic = this._registryHelper.GetBooleanSetting("Application Settings", "AmountUseClassic", _amountUseClassic);

			this._tradingSafetySetting = (TradingSafetyFlags)_registryHelper.GetIntegerSetting("Application Settings", "TradingSafetySettings", (int)this._tradingSafetySetting);
			_showForexSpread = _registryHelper.GetBooleanSetting("Application Settings", "ShowForexSpread", _showForexSpread);

			// The accepting user and the date are read separately. The date is reset to the
			// default first, so a missing string leaves MinValue.
			this._tradeMakerDisclaimerAcceptedUser = _registryHelper.GetIntegerSetting("Application Settings", "TradeMakerDisclaimerAcceptedUser",
																				 this._tradeMakerDisclaimerAcceptedUser);
			this._tradeMakerDisclaimerLastAcceptedDate = Constants.DefaultTradeMakerDisclaimerLastAcceptedDate;
			string lastDisclaimerDateStr = this._registryHelper.GetStringSetting("Application Settings", "TradeMakerDisclaimerLastAcceptedDate");
			// If the string fails to parse, TryParse writes DateTime.MinValue into the field.
			// Either way the disclaimer then counts as not accepted.
			if (!String.IsNullOrEmpty(lastDisclaimerDateStr))
			{
                DateTime.TryParse(lastDisclaimerDateStr, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out _tradeMakerDisclaimerLastAcceptedDate);
			}

			this._tradeMakerAdvertisingEnabled = this._registryHelper.GetBooleanSetting("Application Settings", "TradeMakerAdvertisingEnabled", true);
			this._tradeMakerAdvertisingAnimation = (TradeMakerAdvertisingAnimation)this._registryHelper.GetIntegerSetting("Application Settings", "TradeMakerAdvertisingAnimation",
				(int)Dalneza.FrontEnd.ClientStation.TradeMakerAdvertisingAnimation.Flashing);

			this._chatDisclaimerCollapsedByUser = this._registryHelper.GetBooleanSetting("Application Settings", "ChatDisclaimerCollapsedByUser",
				this._chatDisclaimerCollapsedByUser);

			// Parsed the same way as the disclaimer date, but an absent value leaves the field as
			// it was instead of resetting it.
			string _zenmetroPresentationString = this._registryHelper.GetStringSetting("Application Settings", "Zenmetro462LastPresentationDate");
			if (!String.IsNullOrEmpty(_zenmetroPresentationString))
				DateTime.TryParse(_zenmetroPresentationString, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out _zenmetroPresentation);

            // Menu minimize
			this._menuMinimizeState = this._registryHelper.GetBooleanSetting("MenuSettings", "MinimizeState", this._menuMinimizeState);

			// Statistics and price-colour flags keep their field values when nothing is stored.
			this._statisticsEnabled = this._registryHelper.GetBooleanSetting("Application Settings", "StatisticsEnabled", this._statisticsEnabled);

			this._useSecondAlternativePriceColors = this._registryHelper.GetBooleanSetting("Application Settings", "UseSecondAlternativePriceColors", _useSecondAlternativePriceColors);
		}

		/// <summary>
		/// Writes the Application Settings and MenuSettings values from backing fields. The WLP
		/// reset runs first so the reloaded disclaimer flags are the ones written below.
		/// </summary>
		public void SetApplicationSettings()
		{
			try
			{
				// A partner resource that differs from the one loaded at startup reloads both WLP
				// disclaimer flags from the fallback helper.
				if (_initialPartnerResource != this.PartnerResource)
					ResetWLPSpecificSettings();

				this._registryHelper.SetBooleanSetting("Application Settings", "Broadcast", _broadcastEnabled);
				this._registryHelper.SetStringSetting("Application Settings", "Language", this.LanguageCode);
				this._registryHelper.SetBooleanSetting("Application Settings", "DisplayDateTimeInLocalZone", this._displayDateTimeInLocalZone);
				this._registryHelper.SetStringSetting("Application Settings", "LanguageDescription", this.LanguageDescription);
				this._registryHelper.SetStringSetting("Application Settings", "Locale", this._localeCode);
				this._registryHelper.SetIntegerSetting("Application Settings", "TextSize", this._textSize);

				this._registryHelper.SetStringSetting("Application Settings", "Workspace Current", this.CurrentWorkspace);
				this._registryHelper.SetStringSetting("Application Settings", "User Save Folder", this.UserSaveFolder);
				this._registryHelper.SetBooleanSetting("Application Settings", "Workspace Save On Exit", this.WorkspaceSaveOnExit);
				this._registryHelper.SetBooleanSetting("Application Settings", "Workspace Prompt User", this.WorkspacePromptUser);

				this._registryHelper.SetStringSetting("Application Settings", "Partner Resource", this.PartnerResource);
				this._registryHelper.SetIntegerSetting("Application Settings", "PlatformID", this.PartnerPlatformId);

				this._registryHelper.SetBooleanSetting("Application Settings", "WLP Disclaimer First Time Only", this.WlpDisclaimerFirstTimeOnly);
				this._registryHelper.SetBooleanSetting("Application Settings", "WLP Disclaimer Already Shown", this.WlpDisclaimerAlreadyShown);
                this._registryHelper.SetStringSetting("Application Settings", "Always Download updates", this.AlwaysInstallUpdates.ToString());

                // Main Application Window size
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Location X", _applicationLocation.X);
                // An empty location and size are written as zeros, which the loader turns back
                // into Point.Empty and Size.Empty.
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Location Y", _applicationLocation.Y);
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Size Height", _applicationSize.Height);
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Size Width", _applicationSize.Width);
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Start Position", (Int32)_applicationStartPosition);
                this._registryHelper.SetIntegerSetting("Application Settings", "Application Window State", (Int32)_applicationWindowState);


				this._registryHelper.SetBooleanSetting("Application Settings", "Extended Logging New", this._extendedLogging);

                // Show SystemToolBar
                this._registryHelper.SetBooleanSetting("Application Settings", "ShowSystemToolBar", this.ShowSystemToolBar);

                // Show WebToolBar
                this._registryHelper.SetBooleanSetting("Application Settings", "ShowWebToolBar", this.ShowWebToolBar);

				this._registryHelper.SetBooleanSetting("Application Settings", "ChatNotification PlaySound", ChatNotificationPlaySound);
				this._registryHelper.SetBooleanSetting("Application Settings", "ChatNotification ShowWindow", ChatNotificationShowWindow);

                // Display Mode
                Boolean aShowNonTradables = false;
				// Only All is saved as true. Any other mode loads back as Tradable.
				if (_displayMode == InstrumentDisplayMode.All)
					aShowNonTradables = true;

				this._registryHelper.SetBooleanSetting("Application Settings", "Show NonTradable Instruments", aShowNonTradables);

                // Disable Trading
                this._registryHelper.SetBooleanSetting("Application Settings", "AutoEnable Trading", this._autoEnableTrading);

				this._registryHelper.SetBooleanSetting("Application Settings", "Show TradingDisabled Warning", this._showTradingDisabledWarning);

				this._registryHelper.SetBooleanSetting("Application Settings", "AmountUseClassic", _amountUseClassic);

				this._registryHelper.SetBooleanSetting("Application Settings", "ShowForexSpread", _showForexSpread);

				this._registryHelper.SetIntegerSetting("Application Settings", "TradeMakerDisclaimerAcceptedUser", _tradeMakerDisclaimerAcceptedUser);
				// Invariant formatting matches the invariant parse in the loader, so the date
				// round-trips whatever the user's regional settings are.
				this._registryHelper.SetStringSetting("Application Settings", "TradeMakerDisclaimerLastAcceptedDate", 
					this._tradeMakerDisclaimerLastAcceptedDate.ToString(CultureInfo.InvariantCulture));

				this._registryHelper.SetBooleanSetting("Application Settings", "TradeMakerAdvertisingEnabled", this._tradeMakerAdvertisingEnabled);
				this._registryHelper.SetIntegerSetting("Application Settings", "TradeMakerAdvertisingAnimation", (int)this._tradeMakerAdvertisingAnimation);

				this._registryHelper.SetBooleanSetting("Application Settings", "ChatDisclaimerCollapsedByUser", this._chatDisclaimerCollapsedByUser);

				this._registryHelper.SetIntegerSetting("Application Settings", "TradingSafetySettings", (Int32)_tradingSafetySetting);

				// Written even when it still holds MinValue. The loader parses it back with
				// invariant formatting.
				this._registryHelper.SetStringSetting("Application Settings", "Zenmetro462LastPresentationDate", _zenmetroPresentation.ToString(CultureInfo.InvariantCulture));

                // Menu Minimized
				this._registryHelper.SetBooleanSetting("MenuSettings", "MinimizeState", this._menuMinimizeState);

				this._registryHelper.SetBooleanSetting("Application Settings", "StatisticsEnabled", this._statisticsEnabled);

				this._registryHelper.SetBooleanSetting("Application Settings", "UseSecondAlternativePriceColors", _useSecondAlternativePriceColors);


			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
				{
					throw;
				}
				throw new ClientStationException(ClientStation.Strings.ErrorFailedToSaveSettings, ex);
			}
		}

		private void GetConnectionSettings()
		{
			// Flags and strings are read first. The host is resolved before the authentication URL
			// is chosen, because that choice depends on the resolved name.
			this._communicationLogEnabled = this._registryHelper.GetBooleanSetting("Connection Settings", "Communication Log", this._communicationLogEnabled);

			this.HelpUrl = this._registryHelper.GetStringSetting("Connection Settings", "Help URL");
			this.ShowAs = this._registryHelper.GetStringSetting("Connection Settings", "Show As");
			this.DefaultLanguageCode = this._registryHelper.GetStringSetting("Connection Settings", "Default Language Code");

			string host = this._registryHelper.GetStringSetting("Connection Settings", "Host");

			this.PortNumber = this._registryHelper.GetIntegerSetting("Connection Settings", "Port Number", this.PortNumber);
			// Only read. This class never writes the value.
			this.IgnoreTlsCertificateErrors = this._registryHelper.GetBooleanSetting("Connection Settings", "Ignore TLS Certificate Errors", false);

			// Host and Help URL fall back to the second helper when their primary values are
			// empty.
			if (String.IsNullOrEmpty(host))
			{
				host = this._registryLocalMachine.GetStringSetting("Connection Settings", "Host");
			}

			if (String.IsNullOrEmpty(this.HelpUrl))
			{
				this.HelpUrl = this._registryLocalMachine.GetStringSetting("Connection Settings", "Help URL");
			}

			// Assigned to the field directly, bypassing the Host setter, so loading never starts
			// an environment switch or a per-host save.
			_host = GuessEnvironmentFromNsLookup(host);
			// Live and Simulation use fixed URLs. Any other host, including an empty one, reads
			// its own stored URL.
			switch( GetEnvironmentMode(_host) )
			{
				case EnvironmentMode.Live:
					AuthenticationServiceUrl = Constants.LiveAuthenticationServiceUrl;
					break;
				case EnvironmentMode.Simulation:
					AuthenticationServiceUrl = Constants.SimulationAuthenticationServiceUrl;
					break;
				default:
					AuthenticationServiceUrl = this._registryHelper.GetStringSetting("Connection Settings", "AuthenticationServiceUrl");
					break;
			}

			ConnectionType = (ConnectionType)this._registryHelper.GetIntegerSetting("Connection Settings", "ConnectionType", (int)ConnectionType);
			HttpProxyDetectionMethod = (ProxyDetectionMethod)this._registryHelper.GetIntegerSetting("Connection Settings", "HttpProxyDetectionMethod", (int)HttpProxyDetectionMethod);
			// Deprecated flags are read here before SetConnectionSettings deletes them.
			OldUseProxy = this._registryHelper.GetBooleanSetting("Connection Settings", "Use Proxy", false);
			OldUseHttpProxy = this._registryHelper.GetBooleanSetting("Connection Settings", "Use HTTP Proxy", false);

			this.HttpProxy.Host = this._registryHelper.GetStringSetting("Connection Settings", "HTTP Proxy Host");
			this.HttpProxy.Port = this._registryHelper.GetIntegerSetting("Connection Settings", "HTTP Proxy Port", this.HttpProxy.Port);
			this.HttpProxy.UserName = this._registryHelper.GetStringSetting("Connection Settings", "HTTP Proxy User");
			// The password is read with two value names, the same pair that SetPassWordSetting is
			// given on save.
			this.HttpProxy.Password = this._registryHelper.GetPasswordSetting("Connection Settings", "HTTP Proxy Pwd", "HTTP Proxy Password");

			// Backward compatibility: a stored port of 0 falls back to the default proxy port
			if (this.HttpProxy.Port == 0) // unlikely we really mean: pass on port 0
				this.HttpProxy.Port = Constants.DefaultHttpProxyPortNumber;

			this.LastReleaseNoteId = this._registryHelper.GetIntegerSetting("Connection Settings", "Last ReleaseNote ID", this.LastReleaseNoteId);

			// Auto-logout values go into fields directly, so no change notification fires during
			// load.
			this._autologoutEnabled = this._registryHelper.GetBooleanSetting("Connection Settings", "AutoLogoutEnabled", this._autologoutEnabled);
			this._autoLogoutTimeout = this._registryHelper.GetIntegerSetting("Connection Settings", "AutoLogoutTimeout", this._autoLogoutTimeout);
			this._autoLogoutUserChanged = this._registryHelper.GetBooleanSetting("Connection Settings", "AutoLogoutUserChanged", this._autoLogoutUserChanged);
		}

		/// <summary>
		/// Writes the connection values, stores the authentication URL only for Custom hosts, and
		/// deletes deprecated values.
		/// </summary>
		private void SetConnectionSettings()
		{
			try
			{
				this._registryHelper.SetBooleanSetting("Connection Settings", "Communication Log", this._communicationLogEnabled);

				this._registryHelper.SetStringSetting("Connection Settings", "Help URL", this.HelpUrl);
				this._registryHelper.SetStringSetting("Connection Settings", "Show As", this.ShowAs);
				this._registryHelper.SetStringSetting("Connection Settings", "Default Language Code", this.DefaultLanguageCode);

				// Saves the resolved host name, which may differ from what was typed.
				this._registryHelper.SetStringSetting("Connection Settings", "Host", this._host);
				this._registryHelper.SetIntegerSetting("Connection Settings", "Port Number", this.PortNumber);

				this._registryHelper.SetIntegerSetting("Connection Settings", "ConnectionType", (int)ConnectionType);
				// Live and Simulation URLs are constants, so any stored value for them is deleted.
				if (EnvironmentMode == EnvironmentMode.Custom)
				{
					this._registryHelper.SetStringSetting("Connection Settings", "AuthenticationServiceUrl", AuthenticationServiceUrl);
				}
				else
				{
					this._registryHelper.DeleteValue("Connection Settings", "AuthenticationServiceUrl");
				}
				
				//The next lines delete the deprecated settings that previously were stored.
				this._registryHelper.DeleteValue("Connection Settings", "Use HTTP");
				this._registryHelper.DeleteValue("Connection Settings", "Use TLS");
				this._registryHelper.DeleteValue("Connection Settings", "Use Proxy");
                this._registryHelper.DeleteValue("Connection Settings", "Use HTTP Proxy");
				this._registryHelper.DeleteValue("Connection Settings", "InitProxyAndHTTPSettings");

				this._registryHelper.SetIntegerSetting("Connection Settings", "HttpProxyDetectionMethod", (int)this.HttpProxyDetectionMethod);
				
				// Proxy host, port, user and password are written only for ProvidedProxy. For
				// other methods the values already stored stay untouched.
				if (this.HttpProxyDetectionMethod == ProxyDetectionMethod.ProvidedProxy)
				{
					this._registryHelper.SetStringSetting("Connection Settings", "HTTP Proxy Host", this.HttpProxy.Host);
					this._registryHelper.SetIntegerSetting("Connection Settings", "HTTP Proxy Port", this.HttpProxy.Port);
					this._registryHelper.SetStringSetting("Connection Settings", "HTTP Proxy User", this.HttpProxy.UserName);
					this._registryHelper.SetPassWordSetting(this.HttpProxy.Password, "Connection Settings", "HTTP Proxy Pwd", "HTTP Proxy Password");
				}

				this._registryHelper.SetIntegerSetting("Connection Settings", "Last ReleaseNote ID", this.LastReleaseNoteId);

				this._registryHelper.SetBooleanSetting("Connection Settings", "AutoLogoutEnabled", this._autologoutEnabled);
				this._registryHelper.SetIntegerSetting("Connection Settings", "AutoLogoutTimeout", this._autoLogoutTimeout);
				this._registryHelper.SetBooleanSetting("Connection Settings", "AutoLogoutUserChanged", this._autoLogoutUserChanged);
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
				{
					throw;
				}
				throw new ClientStationException(ClientStation.Strings.ErrorFailedToSaveSettings, ex);
			}
		}

		private void GetLoginSettings()
		{
			// Remember Password is honoured only when stored passwords are allowed, and the
			// password is read only when it is remembered.
			this.UserLoginId = this._registryHelper.GetStringSetting("Login Settings", "Login");

			this.AllowStoredPassword = this._registryHelper.GetBooleanSetting("Login Settings", "Allow Stored Password", true);

			// How we store the password
			if (this.AllowStoredPassword)
			{
				this.StorePassword = this._registryHelper.GetBooleanSetting("Login Settings", "Remember Password", false);
			}
			else
			{
				this.StorePassword = false;
			}

			if (StorePassword)
			{
				this.Password = this._registryHelper.GetPasswordSetting("Login Settings", "Pwd", "Password");
			}
			else // don't store password
			{
				// Without a remembered password, the in-memory password is kept, and null becomes
				// empty.
				if (this.Password == null)
				{
					this.Password = "";
				}
			}
		}

		private void SetLoginSettings()
		{
			try
			{
				// Enforcing AllowStoredPassword first means a disallowed password is never
				// written; both password value names are deleted instead.
				if (!this.AllowStoredPassword)
				{
					this.StorePassword = false;
				}

				this._registryHelper.SetBooleanSetting("Login Settings", "Allow Stored Password", this.AllowStoredPassword);
				this._registryHelper.SetBooleanSetting("Login Settings", "Remember Password", this.StorePassword);

				this._registryHelper.SetStringSetting("Login Settings", "Login", this.UserLoginId);

				if (StorePassword)
				{
					this._registryHelper.SetPassWordSetting(this.Password, "Login Settings", "Pwd", "Password");
				}
				else
				{
					this._registryHelper.DeleteValue("Login Settings", "Password");
					this._registryHelper.DeleteValue("Login Settings", "Pwd");
				}
			}
			catch (Exception ex)
			{
				if (Util.IsCriticalException(ex))
				{
					throw;
				}
				throw new ClientStationException(ClientStation.Strings.ErrorFailedToSaveSettings, ex);
			}

		}

		public String GetApplicationDataFolder()
		{
			// Builds ApplicationData\company\RegistryApplicationName with invalid filename
			// characters removed. It first tries to move an older folder named after the localized
			// Application_Name resource into that place.
			string companyName = FileHelper.RemoveInvalidFilenameChars(_companyRegLocation);
			string appName = FileHelper.RemoveInvalidFilenameChars(ClientStation.Resources.GetString("Application_Name"));

			string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			appFolder = Path.Combine(appFolder, companyName);
			appFolder = Path.Combine(appFolder, appName);

			//RegistryApplicationName = "ClientStation2" (WLP-5279)
			string newAppName = FileHelper.RemoveInvalidFilenameChars(RegistryApplicationName);
			string appFolderNew = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			appFolderNew = Path.Combine(appFolderNew, companyName);
			appFolderNew = Path.Combine(appFolderNew, newAppName);

			try
			{
				// The move happens only when the old folder exists and the new one does not, so an
				// existing new folder is never overwritten. A failed move is logged and the new
				// path is used anyway.
				if (Directory.Exists(appFolder) && !Directory.Exists(appFolderNew))
				{
					Directory.Move(appFolder, appFolderNew);
				}
			}
			catch (Exception ex)
			{
				ClientStation.Log.Error(String.Format("Unable to rename the old application data folder \"{0}\" to the new one \"{1}\".", appFolder, appFolderNew), ex);
			}

			appFolder = appFolderNew;

			// CreateDirectory also creates missing parents such as the company folder. Four
			// I/O-related failure kinds become the application's exception type with the path in
			// the message; any other exception passes through.
			if (!Directory.Exists(appFolder))
			{
				try
				{
					Directory.CreateDirectory(appFolder);
				}
				catch (UnauthorizedAccessException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (ArgumentException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (NotSupportedException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (IOException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}

			}
			return appFolder;
		}

		public String GetLocalGenericApplicationDataFolder()
		{
			// Delegates to the static overload with this instance's company location.
			return GetLocalGenericApplicationDataFolder(this._companyRegLocation);
		}

		/// <summary>
		/// Local, non-roaming data folder under the company and RegistryApplicationName. It is
		/// static so it can be used from a registry location alone, before any instance exists.
		/// </summary>
		public static String GetLocalGenericApplicationDataFolder(String regLocation)
		{
			string companyName = FileHelper.RemoveInvalidFilenameChars(regLocation);
			string appName = FileHelper.RemoveInvalidFilenameChars(RegistryApplicationName);

			string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			appFolder = Path.Combine(appFolder, companyName);
			appFolder = Path.Combine(appFolder, appName);

			if (!Directory.Exists(appFolder))
			{
				try
				{
					Directory.CreateDirectory(appFolder);
				}
				catch (UnauthorizedAccessException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (ArgumentException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (NotSupportedException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (IOException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
			}
			return appFolder;
		}

		public String GetApplicationTempFolder()
		{
			string companyName = FileHelper.RemoveInvalidFilenameChars(_companyRegLocation);

			// Only the company subfolder of the system temp path, shared by everything using the
			// same registry location.
			string appFolder = Path.GetTempPath();
			appFolder = Path.Combine(appFolder, companyName);

			if (!Directory.Exists(appFolder))
			{
				try
				{
					Directory.CreateDirectory(appFolder);
				}
				catch (UnauthorizedAccessException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (ArgumentException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (NotSupportedException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
				catch (IOException ex)
				{
					throw new ClientStationException(string.Format(ClientStation.Strings.SettingsErrorApplicationDataFolder1, appFolder), ex);
				}
			}
			return appFolder;
		}

		/// <summary>
		/// Returns true if the user has indicated that the client should skip running a module
		/// that is contained within the module item
		/// </summary>
		/// <param name="item"> Module item</param>
		/// <returns>true if should skip module, false otherwise</returns>
		public Boolean GetAutoStartSkip(ModuleItem item)
		{
			// The lookup may rewrite the dictionary, so reading a skip flag for a new module
			// version resets it. The change reaches the registry only on the next save.
			return GetDictinaryValue<Boolean>(this._autoStartSkips, item.ModuleName, item.LatestVersion);
		}

		/// <summary>
		/// Sets that the user has indicated that the client should or should not skip running a module
		/// with the name = name.
		/// </summary>
		/// <param name="item">name of module item</param>
		/// <param name="skip">true if should skip, false otherwise</param>
		public void SetAutoStartSkip(ModuleItem item, Boolean skip)
		{
			// Stores the flag under the name;version key for the item's latest version, dropping
			// older forms of the same name.
			SetDictinaryValue<Boolean>(this._autoStartSkips, item.ModuleName, item.LatestVersion, skip);
		}

		/// <summary>
		/// Returns the number of times pre trade disclaimers was skipped for the module with specified name and version
		/// </summary>
		/// <param name="name"></param>
		/// <param name="version"></param>
		/// <returns></returns>
		public Int32 GetPreTradeDisclaimerTradesAfterAccept(String name, Version version)
		{
			// Same versioned lookup as the skip flags: a count stored for another version reads as
			// 0 and is reset in memory.
			return GetDictinaryValue<Int32>(this._preTradeDisclaimerTradesAfterAccept, name, version);
		}

		/// <summary>
		/// Sets the number of times pre trade disclaimers was skipped for the module with specified name and version
		/// </summary>
		/// <param name="name">Module name</param>
		/// <param name="version">Module version</param>
		/// <param name="trades">Number of trades for which current disclaimer will not be shown</param>
		public void SetPreTradeDisclaimerTradesAfterAccept(String name, Version version, Int32 trades)
		{
			// Replaces any older-version entry for the name with this count under the new version.
			SetDictinaryValue<Int32>(_preTradeDisclaimerTradesAfterAccept, name, version, trades);
		}

		/// <summary>
		/// Gets the key name that we search the registry for.  This registry key is the root
		/// key for all MIts info we store.
		/// </summary>
		/// <returns></returns>
		public static String GetCompanyRegLocation()
		{
			// Reads RegLocation from the Company section of company.ini beside the executable. A
			// null or empty result yields the fixed fallback name below.
			IniFileHelper iniFile = new IniFileHelper(Path.Combine(Application.StartupPath, IniFileName));
			string regLocation = iniFile.ReadValue(IniFileSection, IniFileKey);
			if (!string.IsNullOrEmpty(regLocation))
				return regLocation;
			return "PriraVia";
		}

		public void ModifyMitsEnvironment(EnvironmentInfo environmentInfo)
		{
			// Connection settings for the host are read first so the SettingsExist check reflects
			// what is stored. The URL is written to the registry only for a host that already has
			// stored settings.
			MitsEnvironmentSettings env = new MitsEnvironmentSettings(_registryHelper, environmentInfo.TradeServer);
			env.ConnectionSettingsClause.GetAllSettings();
			if (env.ConnectionSettingsClause.SettingsExist())
			{
				env.ConnectionSettingsClause.AuthenticationServiceUrl = environmentInfo.AuthenticationServiceUrl;
				env.ConnectionSettingsClause.SetAllSettings();
			}
			// The indexer both adds and replaces, so a duplicate host never throws. The dictionary
			// compares host names case-insensitively.
			MitsEnvironments[environmentInfo.TradeServer] = environmentInfo;

			// If the current trading environment is modified,
			// its authentication service url is applied immediately
			if (String.CompareOrdinal(Host, environmentInfo.TradeServer) == 0)
			{
				// The host match just above is ordinal and case-sensitive, unlike the dictionary
				// lookup.
				AuthenticationServiceUrl = environmentInfo.AuthenticationServiceUrl;
			}
		}

		public void DeleteMitsEnvironment(EnvironmentInfo environmentInfo)
		{
			// Dictionary.Remove on a host that is not present just returns false. The registry
			// deletion is left to the static helper.
			MitsEnvironmentSettings.DeleteEnvironment(_registryHelper, environmentInfo.TradeServer);
			MitsEnvironments.Remove(environmentInfo.TradeServer);
		}

		public void SetTradeMakerDisclaimerAccepted(Int32 userId)
		{
			// Memory only. The values reach the registry on SetApplicationSettings, or per host
			// during a switch.
			_tradeMakerDisclaimerAcceptedUser = userId;
			_tradeMakerDisclaimerLastAcceptedDate = DateTime.Now;
		}

		/// <summary>
		/// Returns the simulation or live server name when host resolves to at least one address
		/// shared with that server, probing simulation first. Otherwise host comes back unchanged,
		/// including null or empty input. Lookup failures are swallowed, so an unresolvable host
		/// keeps its name, and a failed simulation probe does not stop the live probe.
		/// </summary>
		private String GuessEnvironmentFromNsLookup(String host)
		{
			if (!String.IsNullOrEmpty(host))
			{
				try
				{
					// Real DNS queries: one for host and one for each known server probed, so up
					// to three per call.
					IPAddress[] ipCurrentServer = Dns.GetHostAddresses(host);
					if (ipCurrentServer != null)
					{
						try
						{
							if (CompareNsLookupResults(ipCurrentServer, Constants.SimulationServer))
							{
								return Constants.SimulationServer;
							}
						}
						catch{}

						if (CompareNsLookupResults(ipCurrentServer, Constants.LiveServer))
						{
							return Constants.LiveServer;
						}
					}
				}
				catch{}
			}
			return host;
		}

		private static Boolean CompareNsLookupResults(IPAddress[] ipCurrentServer, String dalnezaServerToProbe)
		{
			Boolean result = false;
			// Resolves the known server on every call; results are not cached.
			IPAddress[] ipDalnezaServer = Dns.GetHostAddresses(dalnezaServerToProbe);
			if (ipDalnezaServer != null && ipCurrentServer != null)
			{
				if (IpRangesIntersect(ipCurrentServer, ipDalnezaServer))
				{
					result = true;
				}
			}
			return result;
		}

		private static Boolean IpRangesIntersect(IPAddress[] srcIPs, IPAddress[] dstIPs)
		{
			Boolean result = false;
			// A single shared address counts as a match, and both loops stop at the first one.
			// Example: [A, B] against [C, B] matches on B.
			for (int i = 0; i < srcIPs.Length && result == false; i++)
			{
				for (int j = 0; j < dstIPs.Length && result == false; j++)
				{
					if (srcIPs[i].Equals(dstIPs[j]))
					{
						result = true;
					}
				}
			}
			return result;
		}

		private void SwitchMitsEnvironment(String newEnvironment)
		{
			// The save must run before the load, while _host still names the old environment.
			SaveCurrentMitsEnvironment();
			LoadNewMitsEnvironment(newEnvironment);
		}

		private void SaveCurrentMitsEnvironment()
		{
			// Does nothing before a host is known, such as on the first assignment after an empty
			// load.
			if (string.IsNullOrEmpty(_host))
				return;
			MitsEnvironmentSettings env = new MitsEnvironmentSettings(this._registryHelper, _host);
			env.ApplicationSettingsClause.WorkspaceCurrent = CurrentWorkspace;
			env.ApplicationSettingsClause.PartnerResource = PartnerResource;
			env.ApplicationSettingsClause.PartnerPlatformId = PartnerPlatformId;
			env.ApplicationSettingsClause.WLPDisclaimerFirstTimeOnly = WlpDisclaimerFirstTimeOnly;
			env.ApplicationSettingsClause.WLPDisclaimerAlreadyShown = WlpDisclaimerAlreadyShown;
			env.ApplicationSettingsClause.AutoEnableTrading = _autoEnableTrading;
			env.ApplicationSettingsClause.ShowTradingDisabledWarning = _showTradingDisabledWarning;
			env.ApplicationSettingsClause.TradeMakerDisclaimerAcceptedUser = _tradeMakerDisclaimerAcceptedUser;
			env.ApplicationSettingsClause.TradeMakerDisclaimerLastAcceptedDate = _tradeMakerDisclaimerLastAcceptedDate;
			env.ApplicationSettingsClause.ChatDisclaimerCollapsedByUser = _chatDisclaimerCollapsedByUser;
			env.ApplicationSettingsClause.TradingSafetySettings = _tradingSafetySetting;

			env.ConnectionSettingsClause.Host = _host;
			env.ConnectionSettingsClause.LastReleaseNoteId = LastReleaseNoteId;
			env.ConnectionSettingsClause.HelpUrl = HelpUrl;
			env.ConnectionSettingsClause.ShowAs = ShowAs;
			// Custom hosts keep their own authentication URL. Live and Simulation store empty
			// because their URLs are fixed.
			if (EnvironmentMode == EnvironmentMode.Custom)
			{
				env.ConnectionSettingsClause.AuthenticationServiceUrl = AuthenticationServiceUrl;
			}
			else
			{
				env.ConnectionSettingsClause.AuthenticationServiceUrl = String.Empty;
			}
			
			env.LoginSettingsClause.AllowStoredPassword = this.AllowStoredPassword;
			env.LoginSettingsClause.RememberPassword = this.StorePassword;
			env.LoginSettingsClause.Login = this.UserLoginId;
			env.LoginSettingsClause.Pwd = this.Password;
			env.AutoStartSkipListSettingsClause.AutoStartSkips = this._autoStartSkips;
			env.PreTradeDisclaimerTradesAfterAcceptListSettingsClause.PreTradeDisclaimerTradesAfterAccept = this._preTradeDisclaimerTradesAfterAccept;

			// A single call writes every clause gathered above under the old host name.
			env.SetAllSettings();
		}

		private void LoadNewMitsEnvironment(String newEnvironment)
		{
			// Replaces the per-host fields with the stored values for newEnvironment and registers
			// that name if it is absent.
			MitsEnvironmentSettings env = new MitsEnvironmentSettings(_registryHelper, newEnvironment);
			env.GetAllSettings();
			if (!MitsEnvironments.ContainsKey(newEnvironment))
			{
				MitsEnvironments[newEnvironment] = new EnvironmentInfo(newEnvironment,String.Empty);
			}

			if(env.ApplicationSettingsClause.PartnerResource == null)
			{
				ResetWLPSpecificSettings();
			}
			// A stored partner resource replaces the current one. When none is stored,
			// PartnerResource keeps its current value.
			if (env.ApplicationSettingsClause.PartnerResource != null)
			{
				PartnerResource = env.ApplicationSettingsClause.PartnerResource;
			}

			WlpDisclaimerFirstTimeOnly = env.ApplicationSettingsClause.WLPDisclaimerFirstTimeOnly;
			WlpDisclaimerAlreadyShown = env.ApplicationSettingsClause.WLPDisclaimerAlreadyShown;
			
			// newEnvMode describes the target, while EnvironmentMode below still reflects the old
			// _host, which changes only after this method returns.
			EnvironmentMode newEnvMode = GetEnvironmentMode(newEnvironment);
			ForceFallbackAuthenticationServiceUrl = false;
			switch (newEnvMode)
			{
				case EnvironmentMode.Live:
					AuthenticationServiceUrl = Constants.LiveAuthenticationServiceUrl;
					break;
				case EnvironmentMode.Simulation:
					AuthenticationServiceUrl = Constants.SimulationAuthenticationServiceUrl;
					break;
				case EnvironmentMode.Custom:
					AuthenticationServiceUrl = env.ConnectionSettingsClause.AuthenticationServiceUrl;
					break;
				default:
					// Any mode other than Live and Simulation takes the URL stored for the target
					// host, exactly like Custom.
					AuthenticationServiceUrl = env.ConnectionSettingsClause.AuthenticationServiceUrl;
					break;
			}

			PartnerPlatformId = env.ApplicationSettingsClause.PartnerPlatformId;
			//check default platform ID
			if (PartnerPlatformId == -1) //Unable to get a valid PlatformID for the saved Partner Resource
			{
				// The fallback platform applies only when moving between Live and Simulation.
				// Example: Live to Simulation with no stored platform uses
				// FallbackPartnerPlatformId, while Custom to Live leaves -1.
				if ((EnvironmentMode == EnvironmentMode.Simulation || EnvironmentMode == EnvironmentMode.Live) &&
					(newEnvMode == EnvironmentMode.Simulation || newEnvMode == EnvironmentMode.Live))
				{
					PartnerPlatformId = FallbackPartnerPlatformId;
				}
			}

			_autoEnableTrading = env.ApplicationSettingsClause.AutoEnableTrading;
			_showTradingDisabledWarning = env.ApplicationSettingsClause.ShowTradingDisabledWarning;
			_tradeMakerDisclaimerAcceptedUser = env.ApplicationSettingsClause.TradeMakerDisclaimerAcceptedUser;
			_tradeMakerDisclaimerLastAcceptedDate = env.ApplicationSettingsClause.TradeMakerDisclaimerLastAcceptedDate;
			_tradingSafetySetting = env.ApplicationSettingsClause.TradingSafetySettings;
			_chatDisclaimerCollapsedByUser = env.ApplicationSettingsClause.ChatDisclaimerCollapsedByUser;

			this.LastReleaseNoteId = env.ConnectionSettingsClause.LastReleaseNoteId;
			// Help URL and Show As keep their current values when the target host has none stored.
			if (env.ConnectionSettingsClause.HelpUrl != null)
				this.HelpUrl = env.ConnectionSettingsClause.HelpUrl;
			if (env.ConnectionSettingsClause.ShowAs != null)
				this.ShowAs = env.ConnectionSettingsClause.ShowAs;

			this.AllowStoredPassword = env.LoginSettingsClause.AllowStoredPassword;
			this.StorePassword = env.LoginSettingsClause.RememberPassword;
			this.UserLoginId = env.LoginSettingsClause.Login;
			this.Password = env.LoginSettingsClause.Pwd;
			// Both dictionaries are replaced by the ones held by the loaded settings object, so
			// later lookups and saves use the new host's lists.
			this._autoStartSkips = env.AutoStartSkipListSettingsClause.AutoStartSkips;
			this._preTradeDisclaimerTradesAfterAccept = env.PreTradeDisclaimerTradesAfterAcceptListSettingsClause.PreTradeDisclaimerTradesAfterAccept;
		}

		private void GetDalnezaEnvironmetList()
		{
			// Rebuilds the host list. The two built-in servers come first with their fixed URLs,
			// then every stored environment subkey not already present, then the current host if
			// it is still missing.
			MitsEnvironments.Clear();

			// Built-in entries are created with an empty first argument, while stored and current
			// hosts pass their own name.
			MitsEnvironments[Constants.SimulationServer] = new EnvironmentInfo(String.Empty, Constants.SimulationAuthenticationServiceUrl);
			MitsEnvironments[Constants.LiveServer] = new EnvironmentInfo(String.Empty, Constants.LiveAuthenticationServiceUrl);

			string[] env = _registryHelper.EnumSubKeys("MITS Environment Settings");
			for (var i = 0; i < env.Length; i++)
			{
				// Lookups ignore case, so a stored subkey that matches a built-in name except for
				// case is skipped.
				if (!MitsEnvironments.ContainsKey(env[i]))
				{
					MitsEnvironmentSettings mes = new MitsEnvironmentSettings(_registryHelper, env[i]);
					mes.ConnectionSettingsClause.GetAllSettings();
					MitsEnvironments[env[i]] = new EnvironmentInfo(env[i], mes.ConnectionSettingsClause.AuthenticationServiceUrl);
				}
			}
			// The current host is added with the URL chosen in GetConnectionSettings, so a host
			// with no stored subkey still appears.
			if (!MitsEnvironments.ContainsKey(_host) && !String.IsNullOrEmpty(_host))
			{
				MitsEnvironments[_host] = new EnvironmentInfo(_host, AuthenticationServiceUrl);
			}
		}

		private void ResetWLPSpecificSettings()
		{
			// Reads both WLP disclaimer flags from the fallback helper, defaulting to false.
			// Nothing is written here.
			WlpDisclaimerFirstTimeOnly =
				_registryLocalMachine.GetBooleanSetting("Application Settings", "WLP Disclaimer First Time Only", false);
			WlpDisclaimerAlreadyShown =
				_registryLocalMachine.GetBooleanSetting("Application Settings", "WLP Disclaimer Already Shown", false);
		}

		private static EnvironmentMode GetEnvironmentMode(String host)
		{
			// Case-insensitive invariant match against the two known names. Anything else,
			// including null or empty, is Custom.
			if (String.Compare(host, Constants.LiveServer, true, CultureInfo.InvariantCulture) == 0)
			{
				return EnvironmentMode.Live;
			}
			if (String.Compare(host, Constants.SimulationServer, true, CultureInfo.InvariantCulture) == 0)
			{
				return EnvironmentMode.Simulation;
			}
			return EnvironmentMode.Custom;
		}

        static T GetDictinaryValue<T>(Dictionary<String, T> dictinary, String name, Version version)
        {
            // Keys take the form name;version. The first key equal to name or starting with name;
            // is used, so Chart does not match Charts;1.0.0.0. A key with another version is
            // replaced and default(T) returned, which resets a skip to false or a count to 0. If
            // nothing is found, default(T) is returned without adding a key.
            string versionStr = version.ToString();
            string keyName = name + ";" + versionStr;

            string oldKeyName = name + ";0.0.0.0";

            // search name in dictinary keys
            Dictionary<string, T>.KeyCollection keys = dictinary.Keys;
            string foundKey = "";
            // Keys are matched by the name alone or the name followed by ';', so the first hit
            // depends on dictionary enumeration order.
            foreach (string key in keys)
            {
                // Which of several matching keys is found first depends on the dictionary's
                // enumeration order.
                if (key == name || key.StartsWith(name + ";"))
                {
                    foundKey = key;
                    break;
                }
            }

            // if name found
            if (!String.IsNullOrEmpty(foundKey))
            {
                // split name
                string[] split = foundKey.Split(';');

                // if old element
                if (split.Length == 2)
                {
                    try
                    {
                        // compare versions
                        Version version1 = new Version(versionStr);
                        Version version2 = new Version(split[1]);

                        if (version1.Equals(version2))
                        {
                            // exists and version equals - return from dictinary
                            return dictinary[foundKey];
                        }
                        else
                        {
                            // exists but version different - remove, add & return
                            dictinary.Remove(foundKey);
                            dictinary.Add(keyName, default(T));
                            return default(T);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A stored version that fails to parse falls through to return default(T)
                        // and leaves the key as it was.
                        if (Util.IsCriticalException(ex))
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    // old element without version - keep for backward compatibility & add extended key
                    if (dictinary.ContainsKey(foundKey))
                    {
                        T val = dictinary[foundKey];
                        dictinary.Remove(foundKey);
                        dictinary.Add(oldKeyName, val);
                        return val;
                    }
                }
            }

            return default(T);
        }

        static void SetDictinaryValue<T>(Dictionary<String, T> dictinary, String name, Version version, T value)
        {
            string versionStr = version.ToString();
            string keyName = name + ";" + versionStr;

            // search name in dictinary keys
            Dictionary<string, T>.KeyCollection keys = dictinary.Keys;
            string foundKey = "";
            foreach (string key in keys)
            {
                if (key == name || key.StartsWith(name + ";"))
                {
                    foundKey = key;
                    break;
                }
            }

            // if name found
            if (String.IsNullOrEmpty(foundKey) || foundKey.Contains(";") == false)
            {
                // if new element, or old element without version (removes old element without version and inserts the new
                // in order to prevent similar elements with different format)
                dictinary.Remove(name);
                // If the name is new or stored without a version, the bare-name key is dropped and
                // the versioned key added, so only one form remains.
                dictinary.Add(keyName, value);

            }
            else if (foundKey.Equals(keyName, System.StringComparison.InvariantCultureIgnoreCase))
            {
                // old element - exist and version equals - just overwrite
                dictinary[keyName] = value;
            }
            else
            {
                // split name
                String[] split = foundKey.Split(new String[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                // if old element
                if (split.Length == 2)
                {
                    try
                    {
                        // compare versions
                        Version version2 = new Version(split[1]);
                        if (version2.Equals(versionStr) == false)
                        {
                            // exists but version different - remove, add
                            dictinary.Remove(foundKey);
                            // A stored key with a different version is removed and the new
                            // versioned key added with the given value.
                            dictinary.Add(keyName, value);
                        }
                        else
                        {
                            dictinary[keyName] = default(T);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A stored version that fails to parse is ignored, and the dictionary is
                        // left unchanged.
                        if (Util.IsCriticalException(ex))
                        {
                            throw;
                        }
                    }
                }
            }
        }
    }
}
