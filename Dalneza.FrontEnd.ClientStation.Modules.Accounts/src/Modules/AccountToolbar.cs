/*
 * Shows a toolbar with the cash balance, account value, margin available and margin utilisation
 * for the client or account chosen in a selector. ModuleInitialize loads ids into the nested
 * ModuleProperties with notifications off, and SetupAccounts hands them to the selector and
 * subscribes to client and account updates. A selection or an accounts update calls
 * RequestBalance, whose callback stores the balance in _balance, passes it to any open info
 * drop-down and then refreshes label text before margin-field visibility. Each info button opens
 * at most one drop-down at a time, tracked in a field that FormClosed clears.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Helpers;
using Dalneza.FrontEnd.ClientStation.Modules.AccountToolbarComponents;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Client account information toolbar.
	/// </summary>
    public class AccountToolbar : ModulePlugIn
    {

        /// <summary>
        /// Latest balance from the server, set only by BalanceReceivedEventCallback; while null,
        /// UpdateUI blanks the value labels and UpdateUIState leaves visibility alone.
        /// </summary>
        private Balance _balance;
        /// <summary>
        /// Obtained in SetupAccounts; Dispose unsubscribes this module from it and disposes it.
        /// </summary>
        private IClientInformation _clientInformation;
        /// <summary>
        /// Non-null only while the account value drop-down is open; FormClosed resets it, and
        /// ShowAccountValueInfo uses it as the guard against a second form.
        /// </summary>
        private InfoFormBase _accountValueInfoForm;
        private InfoFormBase _marginAvailableInfoForm;

        /// <summary>
        /// Typed view of the base Properties object, holding the client, account and group ids that
        /// are linked and persisted.
        /// </summary>
        private readonly ModuleProperties _moduleProperties;
        /// <summary>
        /// Applies sub-account notifications from other modules by moving the selector to the
        /// notified account.
        /// </summary>
        private readonly IModuleLinkingNotificationHelper<Account> _accountNotifier;

        public AccountToolbar()
        {
            InitializeComponent();

            // The cast relies on Properties holding the instance built by ModuleCreateProperties;
            // any other type would throw InvalidCastException here.
            _moduleProperties = (ModuleProperties)Properties;
            // The callback takes the notified account and selects its AccountId in the selector.
            _accountNotifier = new ModuleLinkingNotificationHelper<Account>(account => clientAccountSelector.SetSelectedAccountId(account.AccountId));
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // This cleanup runs whatever the disposing flag; UnsubscribeAll comes before Dispose
            // so no further balance callbacks reach this module.
            if (_clientInformation != null)
            {
                _clientInformation.UnsubscribeAll(this);
                _clientInformation.Dispose();
                _clientInformation = null;
            }

            if (_accountValueInfoForm != null)
            {
                // The handler is detached before the form is disposed, and the field is cleared
                // here rather than by the handler.
                _accountValueInfoForm.FormClosed -= AccountValueInfoForm_FormClosed;
                _accountValueInfoForm.Dispose();
                _accountValueInfoForm = null;
            }

            if (_marginAvailableInfoForm != null)
            {
                _marginAvailableInfoForm.FormClosed -= MarginAvailableInfoForm_FormClosed;
                _marginAvailableInfoForm.Dispose();
                _marginAvailableInfoForm = null;
            }

            // The base dispose runs last, after the service and forms are released.
            base.Dispose(disposing);
        }


        #region plugin

        /// <summary>
        /// Initialize the plugin.
        /// </summary>
        protected override void ModuleInitialize()
        {
            // Use the EnableNotify to stop a notify being sent to other modules
            // on each parameter change.
            _moduleProperties.EnableNotify = false;
            // DoImportParameters writes the fields directly, so only parameters flagged valid
            // replace values; SetupAccounts (next) then reads those ids, so the import must come
            // first.
            _moduleProperties.ImportParameters(Parameters);


            // Setup the client and account selector
            SetupAccounts();


            // If no balance has arrived yet, this leaves the margin controls with their designer
            // visibility.
            UpdateUIState();


            // Re-enable the notification..
            _moduleProperties.EnableNotify = true;
        }


        /// <summary>
        /// Initialize the plugin from a XML element.
        /// </summary>
        /// <param name="data">Xml persistence element</param>
        /// <remarks>This plugin is designed to restore only the linking settings.</remarks>
        public override void ModuleInitializeState(IPersistedDataGetter data)
        {
            // Only the linking ids are restored; missing keys fall back to the defaults in
            // DoImportModuleState.
            _moduleProperties.ImportModuleState(data);
        }


        /// <summary>
        /// Write the plugin's persistence data.
        /// </summary>
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
        {
            // Writes the group id, account id and client id under three keys that
            // DoImportModuleState reads back.
            _moduleProperties.ExportModuleState(data);
        }
        
        
        /// <summary>
        /// Get the module properties instance.
        /// </summary>
        protected override ModulePropertiesBase ModuleCreateProperties()
        {
            // Supplies the ModuleProperties instance that the constructor casts Properties to.
            return new ModuleProperties(this);
        }


        /// <summary>
        /// Called when notified of a client station event.
        /// </summary>
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
        {
            // Logout disables the whole toolbar and login enables it again; any other event type
            // is ignored.
            switch (e.EventType)
            {
                case ClientStationEvent.Logout:
                    Enabled = false;
                    break;
                case ClientStationEvent.Login:
                    Enabled = true;
                    break;
                case ClientStationEvent.SubAccountSelected: // An sub account  has been selected.
                    if (_accountNotifier != null)
                    {
                        // Data is cast with as, so a payload that is not an Account reaches the
                        // helper as null.
                        _accountNotifier.HandleNotification(e.Data as Account);
                    }
                    break;
            }
        }

        #endregion plugin


        #region event overrides

        /// <summary>
        /// Draw a gradient background.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            Graphics G = e.Graphics;

            // Draw pane header
            using (Brush backgroundBrush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, SystemColors.ControlLightLight, SystemColors.Control, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
            {
                // Fills the client area with a vertical gradient from ControlLightLight at the top
                // to Control at the bottom.
                G.FillRectangle(backgroundBrush, ClientRectangle);
            }
        }

        #endregion


        #region private implementation

        private void SetupAccounts()
        {
            // The service is fetched once here and kept until Dispose.
            _clientInformation = ServiceProvider.GetService<IClientInformation>();

            clientAccountSelector.EnableAllClientsSelection = true;
            // The selector starts at the account, client and group ids already held in the module
            // properties.
            clientAccountSelector.Initialize(_clientInformation, InstrumentTypes.NotSet, _moduleProperties.AccountId, _moduleProperties.ClientId, _moduleProperties.AccountGroupId);

            // ClientsUpdated only redraws with the current balance, while AccountsUpdated requests
            // a fresh balance.
            _clientInformation.ClientsUpdated += ClientInformation_ClientsUpdated;
            _clientInformation.AccountsUpdated += ClientInformation_AccountsUpdated;
        }


        private void ShowAccountValueInfo(Balance balance)
        {
            // With no balance yet, clicking the info button does nothing.
            if (balance == null)
            {
                return;
            }

            // Don't allow the form becoming visible more than once at a time.
            if (_accountValueInfoForm != null)
            {
                return;
            }

            // The drop-down is anchored to separatorCashBalance; FormClosed clears the field so a
            // later click can open a new one.
            _accountValueInfoForm = new AccountValueInfoForm();
            _accountValueInfoForm.FormClosed += AccountValueInfoForm_FormClosed;                        
            _accountValueInfoForm.Balance = balance;
            _accountValueInfoForm.ShowDropDown(separatorCashBalance);
        }


        private void ShowMarginAvailableInfo(Balance balance)
        {
            if (balance == null)
            {
                return;
            }

            // Don't allow the form becoming visible more than once at a time.
            if (_marginAvailableInfoForm != null)
            {
                return;
            }


            // Same pattern as the account value form, anchored to separatorMarginAvailable.
            _marginAvailableInfoForm = new MarginAvailableInfoForm();
            _marginAvailableInfoForm.FormClosed += MarginAvailableInfoForm_FormClosed;
            _marginAvailableInfoForm.Balance = balance;
            _marginAvailableInfoForm.ShowDropDown(separatorMarginAvailable);
        }

        /// <summary>
        /// Request the balance from the server.
        /// </summary>
        /// <param name="account">Account object that has been retrieved from the client info object.</param>
        /// <param name="clientId">Client who owns the account.</param>
        private void RequestBalance(Account account, int clientId)
        {
            // An unset client id falls back to the account's or the logged-in client
            if (clientId == -1)
            {
                // The account is dereferenced here, so callers pass a non-null account when
                // clientId is -1. A group or Account.None uses the logged-in client id, any other
                // account its own ClientId; for example an ordinary account owned by client 42
                // gives 42.
                if (account.AccountId == Account.None.AccountId || account.IsGroup)
                {
                    clientId = ServerConnection.ClientId;
                }
                else
                {
                    clientId = account.ClientId;
                }
            }

            // Dropping the earlier subscription first means only balances for the newest selection
            // reach BalanceReceivedEventCallback.
            _clientInformation.UnsubscribeBalance(this);
            _clientInformation.RequestBalance(account, BalanceReceivedEventCallback, clientId);
        }


        /// <summary>
        /// Update the UI state variables.
        /// </summary>
        private void UpdateUIState()
        {
            if (_balance != null)
            {
                // Layout is suspended so the table re-lays out once after all seven controls
                // change visibility.
                SuspendLayout();

                // The chained assignment gives every margin control the same DisplayMarginFields
                // result.
                labelMarginUtilisationValue.Visible =
                    separatorMarginUtilization.Visible =
                    labelMarginUtilization.Visible =
                    marginUtilizationIndicator.Visible =
                    btnMarginAvailableInfo.Visible =
                    labelMarginAvailableValue.Visible = labelMarginAvailable.Visible = DisplayMarginFields;

                ResumeLayout();
            }
        }


        /// <summary>
        /// Display the margin fields?
        /// </summary>
        private bool DisplayMarginFields
        {
            get
            {
                // An unset client id of -1 is treated as the logged-in client for the checks
                // below.
                int clientId = clientAccountSelector.SelectedClientId;

                // An unset client id falls back to the logged-in client
                if (clientId == -1)
                {
                    clientId = ServerConnection.ClientId;
                }

                // No balance or no service means the margin fields stay hidden.
                if ((_balance == null) || (_clientInformation == null))
                {
                    return false;
                }

                if (!_balance.MarginTradingAllowed)
                {
                    return false;
                }

                // A selected group whose margin is not kept per account always shows the fields.
                if (clientAccountSelector.SelectedAccount != null
                    && clientAccountSelector.SelectedAccount.IsGroup
                    && !clientAccountSelector.SelectedAccount.AccountGroup.IndividualAccountMargining)
                {
                    return true;
                }

                // A selected account, or the logged-in client of this client type, shows the margin fields
                if (!string.IsNullOrEmpty(clientAccountSelector.SelectedAccountId) ||
                    ((clientId == ServerConnection.ClientId) && (_clientInformation.ClientInfo.ClientType == ClientTypes.FundManager)))
                {
                    // Reached when an account id is selected, or when the effective client is the
                    // logged-in one and its ClientInfo type is FundManager.
                    return true;
                }
                
                // If the user only has one non-Trial account, it is safe to show the margin fields                
                IEnumerable<Account> validAccounts = _clientInformation.GetAccounts(clientId)
                    .Where(a => !a.IsTrialOnly && !a.IsGroup);

                // validAccounts is a deferred query over non-trial, non-group accounts, enumerated
                // here and again below; one trading account plus any number of trial accounts
                // shows the fields.
                if (validAccounts.Count() == 1)
                {
                    return true;
                }

                // If all accounts are under 1 group, show the margin fields only if the account group doesn't use individual account margining
                List<AccountGroup> groups = validAccounts.Select(a => a.AccountGroup).Distinct().ToList();

                // Accounts spread over more than one group, or any group with individual account
                // margining, hide the fields.
                if (groups.Count() > 1 || groups.Any(g => g.IndividualAccountMargining))
                {
                    return false;
                }


                // Reached when all valid accounts share one pooled group; with no valid accounts
                // the group list is empty, so this also returns true.
                return true;
            }
        }


        private void btnAccountValueInfo_Click(object sender, EventArgs e)
        {
            // Passes the current balance, which may still be null.
            ShowAccountValueInfo(_balance);
        }


        private void btnMarginAvailableInfo_Click(object sender, EventArgs e)
        {
            ShowMarginAvailableInfo(_balance);
        }


        private void btnAccountValueInfo_LostFocus(object sender, EventArgs e)
        {
            // Losing focus closes the open drop-down, and its FormClosed handler then clears the
            // field.
            if (_accountValueInfoForm != null)
            {
                _accountValueInfoForm.Close();
            }
        }


        private void btnMarginAvailableInfo_LostFocus(object sender, EventArgs e)
        {
            if (_marginAvailableInfoForm != null)
            {
                _marginAvailableInfoForm.Close();
            }
        }


        private void closeButton_Click(object sender, EventArgs e)
        {
            // The close button hands the module to ShellKillMe.
            ShellKillMe();
        }


        private void accountSelector_AccountSelected(object sender, EventArgs e)
        {
            // Each property setter raises NotifyChange only when its value actually changes.
            _moduleProperties.ClientId = clientAccountSelector.SelectedClientId;

            // A group with an id other than -2 stores only its group id and leaves AccountId as
            // before; otherwise the group id becomes -3, the default also used on import and
            // reset, and the account id is stored.
            if (clientAccountSelector.SelectedAccount != null && clientAccountSelector.SelectedAccount.IsGroup
                && clientAccountSelector.SelectedAccount.AccountGroup.GroupId != -2)
            {
                _moduleProperties.AccountGroupId = clientAccountSelector.SelectedAccount.AccountGroup.GroupId;
            }
            else
            {
                _moduleProperties.AccountGroupId = -3;
                _moduleProperties.AccountId = clientAccountSelector.SelectedAccountId;
            }

            // The balance request uses the client id just stored, so -1 triggers the fallback in
            // RequestBalance.
            RequestBalance(clientAccountSelector.SelectedAccount, _moduleProperties.ClientId);
        }


        private void ClientInformation_AccountsUpdated(object sender, EventArgs e)
        {
            // Update events can arrive after the control is disposed, and such calls are dropped.
            if (IsDisposed)
            {
                return;
            }

            // A suspended module makes no balance request.
            if (ModuleIsSuspended)
            {
                return;
            }

            RequestBalance(clientAccountSelector.SelectedAccount, _moduleProperties.ClientId);
        }


        private void ClientInformation_ClientsUpdated(object sender, EventArgs e)
        {
            // No new request is made; the labels are redrawn from the current balance.
            OnClientsUpdate();
        }


        private void OnClientsUpdate()
        {
            UpdateUI();
        }


        private void BalanceReceivedEventCallback(object sender, BalanceReceivedEventArgs e)
        {
            // Any open drop-down gets the new balance too, so it stays in step with the toolbar.
            _balance = e.Balance;

            if (_accountValueInfoForm != null)
            {
                _accountValueInfoForm.Balance = _balance;
            }

            if (_marginAvailableInfoForm != null)
            {
                _marginAvailableInfoForm.Balance = _balance;
            }

            // Text is filled before visibility is recomputed, since UpdateUIState reads the same
            // stored balance.
            UpdateUI();
            UpdateUIState();
        }


        private void UpdateUI()
        {
            // Also called from client update events, which may fire while the control is being
            // torn down.
            if (IsDisposed || Disposing)
            {
                return;
            }

            if (_balance != null)
            {
                labelCurrency.Text = _balance.BalanceCurrency;

                // Labels use the false form of FormatCurrency and tooltips the true form; the
                // colour comes from the value itself.
                labelCashBalanceValue.Text = AccountToolbarUtil.FormatCurrency(_balance.CashBalance, false);
                labelCashBalanceValue.ForeColor = AccountToolbarUtil.GetValueColor(_balance.CashBalance);
                UIHelper.SetToolTip(ModuleToolTip, labelCashBalanceValue, AccountToolbarUtil.FormatCurrency(_balance.CashBalance, true));

                labelAccountValueValue.Text = AccountToolbarUtil.FormatCurrency(_balance.AccountValue, false);
                labelAccountValueValue.ForeColor = AccountToolbarUtil.GetValueColor(_balance.AccountValue);
                UIHelper.SetToolTip(ModuleToolTip, labelAccountValueValue, AccountToolbarUtil.FormatCurrency(_balance.AccountValue, true));

                // A NaN initial margin switches both caption and value to maintenance margin; for
                // example NaN initial and 1500 maintenance shows the MarginAvailable caption with
                // 1500.
                bool useInitialMargin = !double.IsNaN(_balance.InitialMarginAvailable);
                double marginAvailable = useInitialMargin ? _balance.InitialMarginAvailable : _balance.MaintenanceMarginAvailable;

                labelMarginAvailable.Text = useInitialMargin ? Strings.InitialMarginAvailable : Strings.MarginAvailable;
                labelMarginAvailableValue.Text = AccountToolbarUtil.FormatCurrency(marginAvailable, false);
                labelMarginAvailableValue.ForeColor = AccountToolbarUtil.GetValueColor(marginAvailable);
                UIHelper.SetToolTip(ModuleToolTip, labelMarginAvailableValue, AccountToolbarUtil.FormatCurrency(marginAvailable, true));

                // Utilisation arrives as a percentage: 45 is divided to 0.45 for FormatPercent,
                // while the indicator receives 45 unchanged.
                labelMarginUtilisationValue.Text = Formatting.FormatPercent(_balance.MaintenanceMarginUtilization / 100.0, 0, true);
                marginUtilizationIndicator.MarginUtilisation = _balance.MaintenanceMarginUtilization;
            }
            else
            {
                // Only texts, tooltips and the indicator are cleared; colours and the margin
                // caption keep their last values.
                labelCurrency.Text = "";

                labelCashBalanceValue.Text = "";
                UIHelper.SetToolTip(ModuleToolTip, labelCashBalanceValue, "");

                labelAccountValueValue.Text = "";
                UIHelper.SetToolTip(ModuleToolTip, labelAccountValueValue, "");

                labelMarginAvailableValue.Text = "";
                UIHelper.SetToolTip(ModuleToolTip, labelMarginAvailableValue, "");

                labelMarginUtilisationValue.Text = "";
                marginUtilizationIndicator.MarginUtilisation = 0;
            }
        }


        private void AccountValueInfoForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the field lets the next button click create a fresh form.
            _accountValueInfoForm = null;
        }


        private void MarginAvailableInfoForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            _marginAvailableInfoForm = null;
        }

        #endregion


        #region module properties

        /// <summary>
        /// Linked settings of the toolbar.
        /// </summary>
        private class ModuleProperties : ModulePropertiesBase
        {
            /// <summary>
            /// Shared by export and import so both use the same key for the client id.
            /// </summary>
            private const string ClientIdPersistKey = "ClientId";

            private string _accountId;
            private int _clientId;
            private int _accountGroupId;


            public ModuleProperties(ModulePlugIn modulePlugin)
                : base(modulePlugin)
            {
            }


            /// <summary>
            /// Setters notify only on a real change, while the import and reset methods write the
            /// fields directly and raise no notification.
            /// </summary>
            public string AccountId
            {
                get { return _accountId; }
                set
                {
                    if (_accountId != value)
                    {
                        _accountId = value;
                        NotifyChange();
                    }
                }
            }


            public int ClientId
            {
                get { return _clientId; }
                set
                {
                    if (_clientId != value)
                    {
                        _clientId = value;
                        NotifyChange();
                    }
                }
            }


            public int AccountGroupId
            {
                get { return _accountGroupId; }
                set
                {
                    if (_accountGroupId != value)
                    {
                        _accountGroupId = value;
                        NotifyChange();
                    }
                }
            }


            /// <summary>
            /// Two property sets match only when all three ids are equal, with the account id
            /// strings compared by value.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                ModuleProperties other = properties as ModuleProperties;

                return other != null
                    && other.ClientId == ClientId
                    && other.AccountId == AccountId
                    && other.AccountGroupId == AccountGroupId;
            }


            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                data.SetValue("AccountGroupId", AccountGroupId);
                data.SetValue("Account", AccountId);
                data.SetValue(ClientIdPersistKey, ClientId);
            }


            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                // Missing keys give group -3, an empty account id and client 0, whereas a reset
                // gives client -1.
                _accountGroupId = data.GetValue("AccountGroupId", -3);
                _accountId = data.GetValue("Account", string.Empty);
                _clientId = data.GetValue(ClientIdPersistKey, 0);
            }


            protected override void DoImportParameters(ModuleParameters parameters)
            {
                // Each id is replaced only when its validity flag is set; the others keep their
                // current values.
                if (parameters.IsAccountValid)
                {
                    _accountId = parameters.Account;
                }

                if (parameters.IsClientIdValid)
                {
                    _clientId = parameters.ClientId;
                }

                if (parameters.IsAccountGroupIdValid)
                {
                    _accountGroupId = parameters.AccountGroupId;
                }
            }


            protected override void DoResetParameters()
            {
                _accountGroupId = -3;
                _accountId = string.Empty;
                // -1 is the unset client id that RequestBalance and DisplayMarginFields turn into
                // a concrete client.
                _clientId = -1;
            }
        }

        #endregion


        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// panelAccount places these controls in one row, columns 1 to 17, and the close button
        /// sits in panelClose.
        /// </summary>
        private ClientAccountSelector clientAccountSelector;
        private Label labelCashBalanceValue;
        private Label labelCashBalance;
        private InformationButton btnAccountValueInfo;
        private Label labelAccountValueValue;
        private Label labelAccountValue;
        private InformationButton btnMarginAvailableInfo;
        private Label labelMarginAvailable;
        private Label labelMarginUtilization;
        private Label labelMarginUtilisationValue;
        private MarginUtilisationIndicator marginUtilizationIndicator;
        private CloseButton closeButton;
        private Label labelCurrency;
        private Label labelMarginAvailableValue;
        private TableLayoutPanel panelAccount;
        private Panel panelClose;
        private VerticalLine separatorAccount;
        private VerticalLine separatorCashBalance;
        private VerticalLine separatorMarginAvailable;
        private VerticalLine separatorMarginUtilization;
        

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AccountToolbar));
            this.clientAccountSelector = new ClientAccountSelector();
            this.closeButton = new CloseButton();
            this.labelCurrency = new System.Windows.Forms.Label();
            this.labelMarginUtilisationValue = new System.Windows.Forms.Label();
            this.labelMarginUtilization = new System.Windows.Forms.Label();
            this.labelMarginAvailableValue = new System.Windows.Forms.Label();
            this.labelMarginAvailable = new System.Windows.Forms.Label();
            this.labelAccountValueValue = new System.Windows.Forms.Label();
            this.labelAccountValue = new System.Windows.Forms.Label();
            this.labelCashBalanceValue = new System.Windows.Forms.Label();
            this.labelCashBalance = new System.Windows.Forms.Label();
            this.panelAccount = new System.Windows.Forms.TableLayoutPanel();
            this.separatorAccount = new VerticalLine();
            this.separatorCashBalance = new VerticalLine();
            this.btnAccountValueInfo = new InformationButton();
            this.separatorMarginAvailable = new VerticalLine();
            this.btnMarginAvailableInfo = new InformationButton();
            this.separatorMarginUtilization = new VerticalLine();
            this.marginUtilizationIndicator = new MarginUtilisationIndicator();
            this.panelClose = new System.Windows.Forms.Panel();
            this.panelAccount.SuspendLayout();
            this.panelClose.SuspendLayout();
            this.SuspendLayout();
            // 
            // clientAccountSelector
            // 
            resources.ApplyResources(this.clientAccountSelector, "clientAccountSelector");
            this.clientAccountSelector.AllowDrop = true;
            this.clientAccountSelector.EnableAllAccountsSelection = true;
            this.clientAccountSelector.EnableAllAccountsSelectionForSubClients = true;
            this.clientAccountSelector.EnableGroupSelection = true;
            this.clientAccountSelector.EnableIBGroupSelection = false;
            this.clientAccountSelector.AccountSelectorToolTipProvider = base.ModuleToolTip;
            this.clientAccountSelector.ClientSelectorToolTipProvider = base.ModuleToolTip;
            this.clientAccountSelector.Name = "clientAccountSelector";
            this.clientAccountSelector.AccountSelected += new System.EventHandler(this.accountSelector_AccountSelected);
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // labelCurrency
            // 
            resources.ApplyResources(this.labelCurrency, "labelCurrency");
            this.labelCurrency.Name = "labelCurrency";
            // 
            // labelMarginUtilisationValue
            // 
            resources.ApplyResources(this.labelMarginUtilisationValue, "labelMarginUtilisationValue");
            this.labelMarginUtilisationValue.Name = "labelMarginUtilisationValue";
            // 
            // labelMarginUtilization
            // 
            resources.ApplyResources(this.labelMarginUtilization, "labelMarginUtilization");
            this.labelMarginUtilization.Name = "labelMarginUtilization";
            // 
            // labelMarginAvailableValue
            // 
            resources.ApplyResources(this.labelMarginAvailableValue, "labelMarginAvailableValue");
            this.labelMarginAvailableValue.Name = "labelMarginAvailableValue";
            // 
            // labelMarginAvailable
            // 
            resources.ApplyResources(this.labelMarginAvailable, "labelMarginAvailable");
            this.labelMarginAvailable.Name = "labelMarginAvailable";
            // 
            // labelAccountValueValue
            // 
            resources.ApplyResources(this.labelAccountValueValue, "labelAccountValueValue");
            this.labelAccountValueValue.Name = "labelAccountValueValue";
            // 
            // labelAccountValue
            // 
            resources.ApplyResources(this.labelAccountValue, "labelAccountValue");
            this.labelAccountValue.Name = "labelAccountValue";
            // 
            // labelCashBalanceValue
            // 
            resources.ApplyResources(this.labelCashBalanceValue, "labelCashBalanceValue");
            this.labelCashBalanceValue.Name = "labelCashBalanceValue";
            // 
            // labelCashBalance
            // 
            resources.ApplyResources(this.labelCashBalance, "labelCashBalance");
            this.labelCashBalance.Name = "labelCashBalance";
            // 
            // panelAccount
            // 
            resources.ApplyResources(this.panelAccount, "panelAccount");
            this.panelAccount.BackColor = System.Drawing.Color.Transparent;
            this.panelAccount.Controls.Add(this.clientAccountSelector, 1, 0);
            this.panelAccount.Controls.Add(this.labelCurrency, 2, 0);
            this.panelAccount.Controls.Add(this.separatorAccount, 3, 0);
            this.panelAccount.Controls.Add(this.labelCashBalance, 4, 0);
            this.panelAccount.Controls.Add(this.labelCashBalanceValue, 5, 0);
            this.panelAccount.Controls.Add(this.separatorCashBalance, 6, 0);
            this.panelAccount.Controls.Add(this.btnAccountValueInfo, 7, 0);
            this.panelAccount.Controls.Add(this.labelAccountValue, 8, 0);
            this.panelAccount.Controls.Add(this.labelAccountValueValue, 9, 0);
            this.panelAccount.Controls.Add(this.separatorMarginAvailable, 10, 0);
            this.panelAccount.Controls.Add(this.btnMarginAvailableInfo, 11, 0);
            this.panelAccount.Controls.Add(this.labelMarginAvailable, 12, 0);
            this.panelAccount.Controls.Add(this.labelMarginAvailableValue, 13, 0);
            this.panelAccount.Controls.Add(this.separatorMarginUtilization, 14, 0);
            this.panelAccount.Controls.Add(this.labelMarginUtilization, 15, 0);
            this.panelAccount.Controls.Add(this.marginUtilizationIndicator, 16, 0);
            this.panelAccount.Controls.Add(this.labelMarginUtilisationValue, 17, 0);
            this.panelAccount.Name = "panelAccount";
            // 
            // separatorAccount
            // 
            resources.ApplyResources(this.separatorAccount, "separatorAccount");
            this.separatorAccount.LineColor = System.Drawing.Color.Transparent;
            this.separatorAccount.Name = "separatorAccount";
            this.separatorAccount.TabStop = false;
            // 
            // separatorCashBalance
            // 
            resources.ApplyResources(this.separatorCashBalance, "separatorCashBalance");
            this.separatorCashBalance.LineColor = System.Drawing.SystemColors.Control;
            this.separatorCashBalance.Name = "separatorCashBalance";
            this.separatorCashBalance.TabStop = false;
            // 
            // btnAccountValueInfo
            // 
            resources.ApplyResources(this.btnAccountValueInfo, "btnAccountValueInfo");
            this.btnAccountValueInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAccountValueInfo.FlatAppearance.BorderSize = 0;
            this.btnAccountValueInfo.Name = "btnAccountValueInfo";
            this.btnAccountValueInfo.Click += new System.EventHandler(this.btnAccountValueInfo_Click);
            this.btnAccountValueInfo.LostFocus += new System.EventHandler(this.btnAccountValueInfo_LostFocus);
            // 
            // separatorMarginAvailable
            // 
            resources.ApplyResources(this.separatorMarginAvailable, "separatorMarginAvailable");
            this.separatorMarginAvailable.LineColor = System.Drawing.Color.Transparent;
            this.separatorMarginAvailable.Name = "separatorMarginAvailable";
            this.separatorMarginAvailable.TabStop = false;
            // 
            // btnMarginAvailableInfo
            // 
            resources.ApplyResources(this.btnMarginAvailableInfo, "btnMarginAvailableInfo");
            this.btnMarginAvailableInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMarginAvailableInfo.FlatAppearance.BorderSize = 0;
            this.btnMarginAvailableInfo.Name = "btnMarginAvailableInfo";
            this.btnMarginAvailableInfo.Click += new System.EventHandler(this.btnMarginAvailableInfo_Click);
            this.btnMarginAvailableInfo.LostFocus += new System.EventHandler(this.btnMarginAvailableInfo_LostFocus);
            // 
            // separatorMarginUtilization
            // 
            resources.ApplyResources(this.separatorMarginUtilization, "separatorMarginUtilization");
            this.separatorMarginUtilization.LineColor = System.Drawing.SystemColors.Control;
            this.separatorMarginUtilization.Name = "separatorMarginUtilization";
            this.separatorMarginUtilization.TabStop = false;
            // 
            // marginUtilizationIndicator
            // 
            resources.ApplyResources(this.marginUtilizationIndicator, "marginUtilizationIndicator");
            this.marginUtilizationIndicator.BackColor = System.Drawing.Color.White;
            this.marginUtilizationIndicator.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.marginUtilizationIndicator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.marginUtilizationIndicator.Name = "marginUtilizationIndicator";
            this.marginUtilizationIndicator.TabStop = false;
            // 
            // panelClose
            // 
            resources.ApplyResources(this.panelClose, "panelClose");
            this.panelClose.BackColor = System.Drawing.Color.Transparent;
            this.panelClose.Controls.Add(this.closeButton);
            this.panelClose.Name = "panelClose";
            // 
            // AccountToolbar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelClose);
            this.Controls.Add(this.panelAccount);
            this.MinimumSize = new System.Drawing.Size(2, 28);
            this.Name = "AccountToolbar";
            this.ModuleResizable = false;
            this.panelAccount.ResumeLayout(false);
            this.panelAccount.PerformLayout();
            this.panelClose.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

            #endregion
        }
    }
}
