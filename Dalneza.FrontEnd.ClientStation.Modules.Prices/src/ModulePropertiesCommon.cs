
/*
 * Holds one module's display settings: account, client id, title, header panel state and a set of
 * board column toggles. Each public property compares the new value with the field and calls the
 * base NotifyChange only on a real change. DoExportModuleState writes every field under a fixed
 * string key. DoImportModuleState reads each key back with a default, and DoResetParameters sets
 * those same defaults. DoImportParameters overlays the account and client id only when the
 * parameters mark them valid.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Per-user display settings for the module. Setters raise NotifyChange only when the value
    /// actually changes. Import and reset write fields directly and raise nothing.
    /// </summary>
    public class ModulePropertiesCommon : ModulePropertiesBase
    {
        #region Constants

        /// <summary>
        /// Key constants are shared by export and import. Renaming one makes stored settings load
        /// as the import default.
        /// </summary>
        private const string ClientIdPersistKey = "ClientId";

        /// <summary>
        /// Stored under "CurrentAccount", not "Account". Saved settings are matched by this string,
        /// not by the constant's name.
        /// </summary>
        private const string AccountPersistKey = "CurrentAccount";

        private const string TitlePersistKey = "Title";

        private const string CollapsedHeaderPanelPersistKey = "CollapsedHeaderPanel";

        /// <summary>
        /// Stored as "ShowHeaderPanel" and backs HeaderPanelVisible, which defaults to true on both
        /// import and reset.
        /// </summary>
        private const string HeaderPanelVisiblePersistKey = "ShowHeaderPanel";

        private const string BoardShowNetPositionPersistKey = "BoardShowNetPosition";

        private const string BoardShowHighLowPersistKey = "BoardShowHighLow";

        /// <summary>
        /// Backs _showForwardDate and the ShowForwardDate property, although the key names only
        /// Forward.
        /// </summary>
        private const string BoardShowForwardPersistKey = "BoardShowForward";

        /// <summary>
        /// Backs _showSlippage, which has no public property, so this key is its only way in or
        /// out.
        /// </summary>
        private const string BoardShowSlippagePersistKey = "BoardShowSlippage";

        private const string BoardShowSpotPersistKey = "BoardShowSpot";

        private const string BoardShowSwapPersistKey = "BoardShowSwap";

        #endregion

        #region Fields

        /// <summary>
        /// -1 is the value after a reset or when none is stored.
        /// </summary>
        private int _clientId;

        /// <summary>
        /// Empty after a reset or when no account is stored. DoImportParameters can replace it
        /// through the Account setter.
        /// </summary>
        private string _account;

        private bool _headerPanelCollapsed;

        private bool _headerPanelVisible;

        private bool _showForwardDate;

        /// <summary>
        /// Defaults to true. No property reads or writes it, so its value passes only between
        /// persisted data, reset and this field.
        /// </summary>
        private bool _showSlippage;

        /// <summary>
        /// Defaults to true, like slippage, while the forward, high/low, spot and swap toggles
        /// default to false.
        /// </summary>
        private bool _showNetPosition;

        private bool _showHighLow;

        private bool _showSpotPrice;

        private bool _showSwapPrice;

        /// <summary>
        /// Empty after a reset. A null assigned through Title later counts as a change from empty
        /// and raises NotifyChange.
        /// </summary>
        private string _title;

        #endregion

        #region Constructor

        /// <summary>
        /// No field is set here. The default values listed for the fields come from
        /// DoResetParameters and DoImportModuleState.
        /// </summary>
        public ModulePropertiesCommon(ModulePlugIn module)
            : base(module)
        {
        }

        #endregion

        #region Properties

        public string Account
        {
            get
            {
                return this._account;
            }
            set
            {
                // String comparison is by value, so assigning an equal string raises no
                // notification.
                if (this._account != value)
                {
                    // The field is written before NotifyChange, so anything reacting to the
                    // notification already reads the new account.
                    this._account = value;
                    this.NotifyChange();
                }
            }
        }

        public int ClientId
        {
            get
            {
                return this._clientId;
            }
            set
            {
                // Each property in this region follows the same compare-then-notify pattern.
                // Setting ClientId to 5 twice raises NotifyChange once.
                if (this._clientId != value)
                {
                    this._clientId = value;
                    this.NotifyChange();
                }
            }
        }

        public bool HeaderPanelCollapsed
        {
            get
            {
                return this._headerPanelCollapsed;
            }
            set
            {
                if (this._headerPanelCollapsed != value)
                {
                    this._headerPanelCollapsed = value;
                    this.NotifyChange();
                }
            }
        }

        public bool HeaderPanelVisible
        {
            get
            {
                return this._headerPanelVisible;
            }
            set
            {
                if (this._headerPanelVisible != value)
                {
                    this._headerPanelVisible = value;
                    this.NotifyChange();
                }
            }
        }

        public bool ShowNetPosition
        {
            get
            {
                return this._showNetPosition;
            }
            set
            {
                if (this._showNetPosition != value)
                {
                    this._showNetPosition = value;
                    this.NotifyChange();
                }
            }
        }

        public bool ShowHighLow
        {
            get
            {
                return this._showHighLow;
            }
            set
            {
                if (this._showHighLow != value)
                {
                    this._showHighLow = value;
                    this.NotifyChange();
                }
            }
        }

        public bool ShowForwardDate
        {
            get
            {
                return this._showForwardDate;
            }
            set
            {
                if (this._showForwardDate != value)
                {
                    this._showForwardDate = value;
                    this.NotifyChange();
                }
            }
        }

        public bool ShowSpotPrice
        {
            get
            {
                return this._showSpotPrice;
            }
            set
            {
                if (this._showSpotPrice != value)
                {
                    this._showSpotPrice = value;
                    this.NotifyChange();
                }
            }
        }

        public bool ShowSwapPrice
        {
            get
            {
                return this._showSwapPrice;
            }
            set
            {
                if (this._showSwapPrice != value)
                {
                    this._showSwapPrice = value;
                    this.NotifyChange();
                }
            }
        }

        public string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.NotifyChange();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reports no two instances as equal, whatever their values.
        /// </summary>
        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            return false;
        }

        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            // Writes all eleven fields, including _showSlippage, each under its own constant. A
            // field missing from this list would come back as its import default on the next load.
            data.SetValue(AccountPersistKey, this._account);
            data.SetValue(ClientIdPersistKey, this._clientId);
            data.SetValue(CollapsedHeaderPanelPersistKey, this._headerPanelCollapsed);
            data.SetValue(HeaderPanelVisiblePersistKey, this._headerPanelVisible);
            data.SetValue(BoardShowForwardPersistKey, this._showForwardDate);
            data.SetValue(BoardShowSlippagePersistKey, this._showSlippage);
            data.SetValue(BoardShowHighLowPersistKey, this._showHighLow);
            data.SetValue(BoardShowNetPositionPersistKey, this._showNetPosition);
            data.SetValue(BoardShowSpotPersistKey, this._showSpotPrice);
            data.SetValue(BoardShowSwapPersistKey, this._showSwapPrice);
            data.SetValue(TitlePersistKey, this._title);
        }

        /// <summary>
        /// Each default here matches DoResetParameters, so a missing key yields the same value a
        /// reset gives. Keep both lists in step.
        /// </summary>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            // For example, data with no "ClientId" entry gives -1, and data with no
            // "ShowHeaderPanel" entry gives true.
            this._account = data.GetValue(AccountPersistKey, string.Empty);
            this._clientId = data.GetValue(ClientIdPersistKey, -1);
            this._headerPanelCollapsed = data.GetValue(CollapsedHeaderPanelPersistKey, false);
            this._headerPanelVisible = data.GetValue(HeaderPanelVisiblePersistKey, true);
            this._showForwardDate = data.GetValue(BoardShowForwardPersistKey, false);
            this._showSlippage = data.GetValue(BoardShowSlippagePersistKey, true);
            this._showHighLow = data.GetValue(BoardShowHighLowPersistKey, false);
            this._showNetPosition = data.GetValue(BoardShowNetPositionPersistKey, true);
            this._showSpotPrice = data.GetValue(BoardShowSpotPersistKey, false);
            this._showSwapPrice = data.GetValue(BoardShowSwapPersistKey, false);
            this._title = data.GetValue(TitlePersistKey, string.Empty);
        }

        /// <summary>
        /// A null parameters object changes nothing. Each value is applied only when its validity
        /// flag is set.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            if (parameters != null)
            {
                // An unset validity flag leaves that value as it was. Parameters with only the
                // client id valid keep the current account.
                if (parameters.IsAccountValid)
                {
                    // Account goes through its setter and raises NotifyChange. ClientId below is
                    // written to the field and raises none.
                    this.Account = parameters.Account;
                }

                if (parameters.IsClientIdValid)
                {
                    this._clientId = parameters.ClientId;
                }
            }
        }

        /// <summary>
        /// Resets fields directly, with no change notification.
        /// </summary>
        protected override void DoResetParameters()
        {
            // Mirrors the import defaults: -1 for the client id, true for header panel visibility,
            // slippage and net position, and false or empty for everything else.
            this._account = string.Empty;
            this._clientId = -1;
            this._headerPanelVisible = true;
            this._headerPanelCollapsed = false;
            this._showForwardDate = false;
            this._showSlippage = true;
            this._showHighLow = false;
            this._showNetPosition = true;
            this._showSpotPrice = false;
            this._showSwapPrice = false;
            this._title = string.Empty;
        }

        #endregion
    }
}
