/*
 * Holds the settings that order modules keep per workspace: account, account group, client, panel
 * visibility, highlight options, fonts and grid view state. Every property setter calls
 * NotifyChange, some only when the value actually differs. Export writes each setting under a
 * fixed key, and import reads them back with defaults, mostly through the setters so each one
 * notifies. Failures in either direction are logged and swallowed unless critical. A parameter
 * reset writes the fields directly without notifying, and equality compares only account and
 * group, and only when the account parameter is compatible.
 */
using System;

using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Abstract base class for orders module properties.
    /// </summary>
    internal abstract class OrdersModulePropertiesBase : ModulePropertiesBase
    {
        /// <summary>
        /// Serves as both the starting value and the value restored by DoResetParameters. Import
        /// falls back to the current duration instead.
        /// </summary>
        private const ItemHighlightDuration DefaultHighlightDuration = ItemHighlightDuration.Medium;

        /// <summary>
        /// These key strings are what saved workspaces contain. Renaming one makes earlier saved
        /// values fall back to their import defaults.
        /// </summary>
        private const string AccountPersistKey = "Account";
        private const string AccountGroupIdPersistKey = "AccountGroupId";
        private const string ClientIdPersistKey = "ClientId";
        private const string HeaderPanelVisiblePersistKey = "HeaderPanelVisible";
        private const string ButtonPanelVisiblePersistKey = "ButtonPanelVisible";
        private const string HighlightDurationPersistKey = "HighlightDuration";
        private const string HighlightFadePersistKey = "HighlightFade";

        private string _account;
        private bool _headerPanelVisible = true;
        private bool _buttonPanelVisible = true;
        /// <summary>
        /// Starts at 0 here, while reset and import both default to -3.
        /// </summary>
        private int _accountGroupId;
        private int _clientId;
        private GridViewState _gridViewState;
        private ItemHighlightDuration _highlightDuration = DefaultHighlightDuration;
        /// <summary>
        /// Starts false here, while reset and import both default to true.
        /// </summary>
        private bool _highlightFade;
        private FontConfiguration _fontConfiguration = new FontConfiguration();

        /// <summary>
        /// Returns the account.
        /// </summary>
        internal string Account
        {
            get { return _account; }
            set
            {
                // String != compares by content, so setting the same text again raises no change.
                if(_account != value)
                {
                    _account = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// The account group
        /// </summary>
        internal int AccountGroupId
        {
            get
            {
                return _accountGroupId;
            }

            set
            {
                if(_accountGroupId != value)
                {
                    _accountGroupId = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// The last selected client if we are in multi client mode.
        /// </summary>
        internal int ClientId
        {
            get
            {
                return _clientId;
            }
            
            set
            {
                if(_clientId != value)
                {
                    _clientId = value;
                    NotifyChange();
                }
            }
        }

        /// <summary>
        /// Resets the cached multi client mode client id.
        /// </summary>
        internal void ResetClientId()
        {
            // Going through the setter notifies only if the id was not already -1. That same -1 is
            // the import default.
            ClientId = -1;
        }

        /// <summary>
        /// The currently active grid view
        /// </summary>
        internal GridViewState GridViewState
        {
            get
            {
                return _gridViewState;
            }

            set
            {
                // Unlike Account, this setter notifies on every assignment, even of the same
                // object. The same holds for the panel, duration and font setters below.
                _gridViewState = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Whether to display the header panel or not.
        /// </summary>
        internal bool HeaderPanelVisible
        {
            get
            {
                return _headerPanelVisible;
            }

            set
            {
                _headerPanelVisible = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Whether to display the button panel or not.
        /// </summary>
        internal bool ButtonPanelVisible
        {
            get
            {
                return _buttonPanelVisible;
            }

            set
            {
                _buttonPanelVisible = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// The duration of the highlighting effect when a value changes in the grid.
        /// </summary>
        internal ItemHighlightDuration HighlightDuration
        {
            get
            {
                return _highlightDuration;
            }

            set
            {
                _highlightDuration = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Whether to fade out the highlighting effect when a value changes in the grid or not.
        /// </summary>
        public bool HighlightFade
        {
            get
            {
                return _highlightFade;
            }

            // Notifies only on a real change. Export and import bypass this setter and use the
            // field directly.
            set
            {
                if(_highlightFade != value)
                {
                    _highlightFade = value;
                    NotifyChange();
                }
            }
        }

        internal FontConfiguration FontConfiguration
        {
            get
            {
                return _fontConfiguration;
            }
            set
            {
                _fontConfiguration = value;
                NotifyChange();
            }
        }
        
        protected OrdersModulePropertiesBase(ModulePlugIn modulePlugIn)
          : base(modulePlugIn)
        {
            // nothing to do here.
        }

        /// <summary>
        /// Fields are written directly, so apart from the client id inside ResetClientId, no
        /// NotifyChange is raised here.
        /// </summary>
        protected override void DoResetParameters()
        {
            ResetClientId();
            _account = string.Empty;
            _accountGroupId = -3;
            _headerPanelVisible = true;
            _buttonPanelVisible = true;
            _gridViewState = null;
            _highlightDuration = DefaultHighlightDuration;
            _highlightFade = true;
            _fontConfiguration = new FontConfiguration();
        }

        /// <summary>
        /// Returns false for null or for a different properties type. All other settings are
        /// ignored. For example, two instances with the same account but groups -3 and 5 are
        /// unequal when COMPAT_ACCOUNT is compatible, and equal when it is not.
        /// </summary>
        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            OrdersModulePropertiesBase modulePropertiesBase = properties as OrdersModulePropertiesBase;
            if(modulePropertiesBase == null)
            {
                return false;
            }

            if(IsCompatibleParameter(CompatibleParameters.COMPAT_ACCOUNT) && modulePropertiesBase._account != _account)
            {
                return false;
            }

            if(IsCompatibleParameter(CompatibleParameters.COMPAT_ACCOUNT) && modulePropertiesBase._accountGroupId != _accountGroupId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scalar settings are written first. The font configuration and grid view state then save
        /// their own keys into the same data, and either is skipped when null.
        /// </summary>
        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            try
            {
                data.SetValue(AccountPersistKey, Account);
                data.SetValue(AccountGroupIdPersistKey, AccountGroupId);
                data.SetValue(ClientIdPersistKey, ClientId);
                data.SetValue(HeaderPanelVisiblePersistKey, HeaderPanelVisible);
                data.SetValue(ButtonPanelVisiblePersistKey, ButtonPanelVisible);
                // The enum is stored as its int value and cast back on import.
                data.SetValue(HighlightDurationPersistKey, (int)HighlightDuration);
                data.SetValue(HighlightFadePersistKey, _highlightFade);
                if (FontConfiguration != null) { FontConfiguration.Save(data);  }

                if(GridViewState != null) { GridViewState.Save(data); }
            }
            catch(Exception exception)
            {
                // Only critical exceptions are rethrown. Any other exception leaves whatever keys
                // were written before the failure.
                ClientStation.Log.Error("OpenOrders: Error persisting state to the workspace", exception);
                if(Util.IsCriticalException(exception))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads every key with its fallback in a fixed order, assigning through the setters so
        /// changes are notified. If something throws partway, the earlier values stay applied and
        /// the later ones keep their previous state.
        /// </summary>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            try
            {
                Account = data.GetValue(AccountPersistKey, string.Empty);
                AccountGroupId = data.GetValue(AccountGroupIdPersistKey, -3);
                ClientId = data.GetValue(ClientIdPersistKey, -1);
                HeaderPanelVisible = data.GetValue(HeaderPanelVisiblePersistKey, true);
                ButtonPanelVisible = data.GetValue(ButtonPanelVisiblePersistKey, true);
                // The fallback here is the current duration, not DefaultHighlightDuration, so a
                // missing key leaves the duration unchanged.
                HighlightDuration = (ItemHighlightDuration)data.GetValue(HighlightDurationPersistKey, (int)HighlightDuration);
                _highlightFade = data.GetValue(HighlightFadePersistKey, true);
                // A fresh configuration replaces the old one before loading, so a failed load
                // leaves defaults instead of the previous fonts. The grid view state below works
                // the same way.
                FontConfiguration = new FontConfiguration();
                FontConfiguration.Load(data);
                GridViewState = new GridViewState();
                GridViewState.Load(data);
            }
            catch(Exception exception)
            {
                ClientStation.Log.Error("OpenOrders: Error retrieving the grid state from the workspace, using default settings", exception);
                if(Util.IsCriticalException(exception))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies only the fields the parameters mark as valid. Null parameters change nothing.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            if(parameters != null)
            {
                if(parameters.IsAccountValid)
                {
                    Account = parameters.Account;
                }

                if(parameters.IsClientIdValid)
                {
                    ClientId = parameters.ClientId;
                }

                if(parameters.IsAccountGroupIdValid)
                {
                    AccountGroupId = parameters.AccountGroupId;
                }
            }
        }
    }
}
