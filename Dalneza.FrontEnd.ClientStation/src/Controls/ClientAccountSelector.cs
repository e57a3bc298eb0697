using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Allows for the selection of a client and an account. 
    /// </summary>
    [DefaultEvent("AccountSelected")]
    [System.Diagnostics.DebuggerDisplay("ClientAccountSelector. Selected Client Id: {SelectedClientId}. Selected Account Id: {SelectedAccountId}")]
    public class ClientAccountSelector : WpfChildUserControl, IAccountSelectorOwner, IAccountSelector
    {
        private readonly object _initialAccountSelectSyncRoot = new object();
        private string _initialAccountId;
        private int _initialClientId;
        private int _initialAccountGroupId;
        private bool _initialAccountSelected;
        private Size _originalSize = Size.Empty;
        private Control _previousParent;
        private const int DoubleRowPadding = 4;
        /// <summary>Account group id that selects all accounts (see <see cref="Initialize"/>).</summary>
        public const int AllAccountsId = -1;
        /// <summary>Account group id for no group: the default account is selected.</summary>
        public const int NoGroup = -3;
        /// <summary>Client id of the all-clients entry (<see cref="Client.None"/>).</summary>
        public const int AllClientsId = -1;
        private int _deferChanges;
        private Client _preBeginClient;
        private Account _preBeginAccount;
        private bool _deferredAccountListUpdate;

        private FlowLayoutPanel flowLayout;
        private AccountSelector accountSelector;
        private ClientSelector clientSelector;
        private Label lblClient;
        private Label lblAccount;
        private TableLayoutPanel panelClient;
        private TableLayoutPanel panelAccount;

        /// <summary>
        /// Occurs when a client has been selected.
        /// </summary>
        public event EventHandler ClientSelected;

        /// <summary>
        /// Occurs when an account has been selected.
        /// </summary>
        public event EventHandler AccountSelected;

        /// <summary>
        /// Occurs when the account list has been updated.
        /// </summary>
        public event EventHandler AccountListUpdated;

        /// <summary>
        /// Occurs when the control needs to be resized manually.
        /// </summary>
        public event EventHandler ManualSizingRequired;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientAccountSelector"/> class.
        /// </summary>
        public ClientAccountSelector()
        {
            InitializeComponent();
            Load += ClientAccountSelector_Load;
            accountSelector.Owner = this;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized.
        /// </summary>
        /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
        [Browsable(false)]
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Gets or sets the text of the label displayed before the Client Selector.
        /// </summary>
        [Category("Behaviour")]
        [Localizable(true)]
        [DefaultValue(@"&Client: ")]
        [Description("The text of the label displayed before the Client Selector")]
        public string ClientSelectorLabel
        {
            get { return lblClient.Text; }
            set { lblClient.Text = value; }
        }
        
        /// <summary>
        /// Gets or sets the ToolTip associated with the client selector.
        /// </summary>
        [Browsable(false)]        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolTip ClientSelectorToolTipProvider
        {
            get { return clientSelector.ToolTipProvider; }
            set { clientSelector.ToolTipProvider = value; }
        }

        /// <summary>
        /// Gets or sets the text of the label displayed before the Account Selector.
        /// </summary>
        [Category("Behaviour")]
        [Localizable(true)]
        [DefaultValue(@"&Account: ")]
        [Description("The text of the label displayed before the Account Selector")]
        public string AccountSelectorLabel
        {
            get { return lblAccount.Text; }
            set { lblAccount.Text = value; }
        }
        
        /// <summary>
        /// Gets or sets the ToolTip associated with the account selector.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ToolTip AccountSelectorToolTipProvider
        {
            get { return accountSelector.ToolTipProvider; }
            set { accountSelector.ToolTipProvider = value; }
        }

        /// <summary>
        /// Gets the selected client.
        /// </summary>
        /// <value>The selected client.</value>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Client SelectedClient
        {
            get { return clientSelector.SelectedClient; }
        }

        /// <summary>
        /// Gets the selected client identifier.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedClientId
        {
            // -1 when no client is selected, rather than whatever the inner selector reports.
            get { return clientSelector.SelectedClient != null ? clientSelector.SelectedClientId : -1; }
        }

        /// <summary>
        /// Gets the selected account.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Account SelectedAccount
        {
            get { return accountSelector.SelectedAccount; }
        }

        /// <summary>
        /// Gets the selected account identifier. If all accounts are selected an empty string is returned.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SelectedAccountId
        {
            get { return accountSelector.SelectedAccountId; }
        }

        /// <summary>
        /// Gets the selected client's netting mode or the selected account's netting mode.
        /// </summary>
        /// <value>The selected netting mode.</value>
        public PositionNettingMode SelectedNettingMode
        {
            get
            {
                // Falls back from client to account to the logged-in client info; PositionNettingMode.Unknown
                // (-1) signals that no netting mode could be determined.
                if (SelectedClient != null && SelectedClient != Client.None)
                    return SelectedClient.NettingMode;
                if (SelectedAccount != Account.None)
                    return SelectedAccount.NettingMode;
                if (ClientInformation != null)
                    return ClientInformation.ClientInfo.NettingMode;
                return PositionNettingMode.Unknown;
            }
        }

        /// <summary>
        /// Returns true if all accounts are selected.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllAccountsSelected
        {
            get { return accountSelector.AllAccountsSelected; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if all accounts can be selected.
        /// Default is false. 
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all accounts in the list.")]
        public bool EnableAllAccountsSelection
        {
            get { return accountSelector.EnableAllAccountsSelection; }
            set { accountSelector.EnableAllAccountsSelection = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the selection of all accounts for Top IB is available.
        /// Default is false. Setting <code>EnableAllAccountsSelection</code> must also be set for this to take affect.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description(
            "Set to true to enable the selection of all accounts for Top IB in the list. EnableAllAccountsSelection also need to be set for this to take affect."
            )]
        public bool EnableAllAccountsSelectionForTopIB
        {
            get { return accountSelector.EnableAllAccountsSelectionForTopIB; }
            set { accountSelector.EnableAllAccountsSelectionForTopIB = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the selection of all accounts for the Top IBs sub clients is available.
        /// Default is false. Setting <code>EnableAllAccountsSelection</code> must also be set for this to take affect.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description(
            "Set to true to enable the selection of all accounts for Top IB sub clients in the list. EnableAllAccountsSelection also need to be set for this to take affect."
            )]
        public bool EnableAllAccountsSelectionForSubClients
        {
            get { return accountSelector.EnableAllAccountsSelectionForSubClients; }
            set { accountSelector.EnableAllAccountsSelectionForSubClients = value; }
        }
        
        /// <summary>
        /// Gets or sets a flag indicating if the selection of all accounts from IBs owned by the Top IB is available.
        /// Default is false. Setting <code>EnableAllAccountsSelection</code> must also be set for this to take affect.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description(
            "Set to true to enable the selection of all accounts for IBs owned by the Top IB in the list. EnableAllAccountsSelection also need to be set for this to take affect."
            )]
        public bool EnableAllAccountsSelectionForSubIBs
        {
            get { return accountSelector.EnableAllAccountsSelectionForSubIBs; }
            set { accountSelector.EnableAllAccountsSelectionForSubIBs = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if selection of all clients is available.
        /// Default is false.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all clients in the list.")]
        public bool EnableAllClientsSelection
        {
            get { return clientSelector.EnableAllClientsSelection; }
            set { clientSelector.EnableAllClientsSelection = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if the selection of account groups is available.
        /// Default is false.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of account groups in the list.")]
        public bool EnableGroupSelection
        {
            get { return accountSelector.EnableGroupSelection; }
            set { accountSelector.EnableGroupSelection = value; }
        }

        /// <summary>
        /// Gets or sets if group selection should be disabled for liable IBs
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to false to disable selection of account groups for liable IBs.")]
        public bool EnableIBGroupSelection
        {
            get { return accountSelector.EnableIBGroupSelection; }
            set { accountSelector.EnableIBGroupSelection = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if selection of trial group is available.
        /// Default is false.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of trial accounts as a group.")]
        public bool EnableTrialGroupSelection
        {
            get { return accountSelector.EnableTrialGroupSelection; }
            set { accountSelector.EnableTrialGroupSelection = value; }
        }
        
        /// <summary>
        /// Gets or sets a flag indicating if selection of individually margined group is available.
        /// Default is false.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of individually margined groups.")]
        public bool EnableIndividuallyMarginedGroupSelection
        {
            get { return accountSelector.EnableIndividuallyMarginedGroupSelection; }
            set { accountSelector.EnableIndividuallyMarginedGroupSelection = value; }
        }

        /// <summary>
        /// Gets or sets a flag indicating if selection of Trial accounts on Normal Clients is enabled
        /// (Will not Affect Trial clients).
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to hide Trial account on Normal Clients (Will not affect Trial clients).")]
        public bool HideAllTrialAccountsOnNormalClient
        {
            get { return accountSelector.HideAllTrialAccountsOnNormalClient; }
            set { accountSelector.HideAllTrialAccountsOnNormalClient = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the account selector holds multiple accounts.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMultipleAccounts
        {
            get { return accountSelector.HasMultipleAccounts; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the account selector is visible or not.
        /// </summary>
        /// <value><c>true</c> if [account selector visible]; otherwise, <c>false</c>.</value>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Set to false to hide the Account selector.")]        
        public bool AccountSelectorVisible
        {
            get { return panelAccount.Visible; }
            set { panelAccount.Visible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the client selector is visible or not.
        /// </summary>
        /// <value><c>true</c> if [client selector visible]; otherwise, <c>false</c>.</value>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Set to false to hide the Client selector.")]     
        public bool ClientSelectorVisible
        {
            get { return panelClient.Visible; }
            set { panelClient.Visible = value; }
        }

        /// <summary>
        /// Gets or sets the font of the account selector's text.
        /// </summary>
        /// <value>The font.</value>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(null)]
        [AmbientValue(null)]
        public Font AccountSelectorFont
        {
            get { return accountSelector.SelectorFont; }
            set { accountSelector.SelectorFont = value; }
        }

        /// <summary>
        /// When this flag is on and the parent width is less then initial original width then the control 
        /// automatically turns into 2-rows presentation. The original width is taken at the moment when parent is assigned.
        /// Note that changing the value of this property after the control is loaded does not affect control behaviour.
        /// Also 2-row presentation is only available when AutoSize property is set to False.
        /// </summary>
        /// <value><c>true</c> if [auto switch to double rows]; otherwise, <c>false</c>.</value>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description(
            @"When this flag is on and the parent width is less then initial original width then the control " +
            @"automatically turns into 2-rows presentation. The original width is taken at the moment when parent is assigned. " +
            @"Note that changing the value of this property after the control is loaded does not affect control behaviour." +
            @"Also 2-row presentation is only available when AutoSize property is set to False.")]
        public bool AutoSwitchToDoubleRows { get; set; }

        /// <summary>
        /// Gets or sets a filter predicate for the account. Accounts that do not pass the filter will not appear in the selection lists.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public Predicate<Account> AccountFilter
        {
            get { return accountSelector.AccountFilter; }
            set
            {
                // Both selectors get the same filter so a client appears only when it has accounts
                // that pass it.
                accountSelector.AccountFilter = value;
                clientSelector.AccountFilter = value;
            }
        }

        /// <summary>
        /// Gets enumerable list of accounts.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Account> Accounts { get { return accountSelector.Accounts; } }

        /// <summary>
        /// Gets the account selector.
        /// </summary>
        [Browsable(false)]
        public AccountSelector AccountSelector { get { return accountSelector; } }

        /// <summary>
        /// Sets a fixed width for the Client and Account label controls
        /// </summary>
        /// <param name="width">The new width</param>
        public void SetLabelWidth(int width)
        {
            // Switches the control out of AutoSize so the fixed label widths are kept; this also
            // enables the two-row layout, which requires AutoSize to be off.
            AutoSize = false;

            lblAccount.AutoSize = false;
            lblClient.AutoSize = false;

            lblAccount.Width = width;
            lblClient.Width = width;
        }

        /// <summary>
        /// Sets a fixed width for the Client and Account selector controls
        /// </summary>
        /// <param name="width">The new width</param>
        public void SetSelectorWidth(int width)
        {
            accountSelector.Width = width;
            clientSelector.Width = width;

            // The left margin is zeroed so the selectors line up against their labels at the fixed
            // width.
            accountSelector.Margin = new Padding(0, accountSelector.Margin.Top, accountSelector.Margin.Right,
                                                 accountSelector.Margin.Bottom);
            clientSelector.Margin = new Padding(0, clientSelector.Margin.Top, clientSelector.Margin.Right,
                                               clientSelector.Margin.Bottom);
        }

        /// <summary>
        /// Start deferring selection events.
        /// </summary>
        public void BeginChanges()
        {
            // The counter allows nested Begin/End pairs; only the outermost EndChanges raises
            // events. The pre-change selection is captured on every call, so a nested BeginChanges
            // overwrites the snapshot taken by the outer one, and EndChanges compares against the
            // innermost snapshot.
            _deferChanges++;
            _preBeginAccount = accountSelector.SelectedAccount;
            _preBeginClient = clientSelector.SelectedClient;
        }

        /// <summary>
        /// End deferring selection events, if all previously started deferred changes have ended.
        /// </summary>
        public void EndChanges()
        {
            // Clamped at zero so an unmatched EndChanges cannot push the counter negative; a
            // negative value would make DeferChanges true and suppress all later events.
            _deferChanges--;
            if (_deferChanges < 0)
                _deferChanges = 0;
            if (DeferChanges)
                return;
            // A list update suppressed while deferring is replayed once here, before the selection
            // events, so listeners see the new list before reacting to a new selection.
            if (_deferredAccountListUpdate)
            {
                _deferredAccountListUpdate = false;
                if (AccountSelectorVisible)
                    AccountListUpdated.SafeInvoke(this, new EventArgs());
            }
            // Selection events are raised only if the reference changed since BeginChanges, and
            // only for the selector that is visible.
            if (AccountSelectorVisible && _preBeginAccount != accountSelector.SelectedAccount)
                AccountSelected.SafeInvoke(this, new EventArgs());
            if (ClientSelectorVisible && _preBeginClient != clientSelector.SelectedClient)
                ClientSelected.SafeInvoke(this, new EventArgs());
        }

        /// <summary>
        /// Displays an error icon and message on the account selector control.
        /// </summary>
        public void SetErrorOnAccountControl(ErrorProvider errorProvider, string message,
                                             ErrorIconAlignment errorIconAlignment = ErrorIconAlignment.MiddleLeft,
                                             int errorIconPadding = 0)
        {
            errorProvider.SetError(accountSelector, message);
            errorProvider.SetIconAlignment(accountSelector, errorIconAlignment);
            errorProvider.SetIconPadding(accountSelector, errorIconPadding);
        }

        /// <summary>
        /// Initializes this instance using the specified data aware object.
        /// </summary>
        /// <param name="clientInformation">data aware object</param>
        /// <param name="instrumentTypes">instrument types to include</param>
        /// <param name="defaultAccountId">default account id to select, or null to default to the first user account.</param>
        /// <param name="defaultClientId">default client id to select, or -1 to default to the first client.</param>
        /// <param name="defaultAccountGroupId">the account group id to select on initialisation this can be set to -1 to select all accounts or -3 to select the default account.</param>
        /// <exception cref="System.ArgumentNullException">clientInformation</exception>
        public void Initialize(IClientInformation clientInformation, InstrumentTypes instrumentTypes, string defaultAccountId, int defaultClientId = -1, int defaultAccountGroupId = -3)
        {
            // Returns silently on a second call, so the defaults passed on later calls are
            // ignored.
            if (clientInformation == null)
                throw new ArgumentNullException("clientInformation");
            if (IsInitialized)
                return;

            _initialAccountId = defaultAccountId;
            _initialAccountGroupId = defaultAccountGroupId;

            // The client id is set before the account selector is initialized so its list is built
            // for that client.
            accountSelector.SelectedClientId = defaultClientId;
            accountSelector.Initialize(clientInformation, instrumentTypes, defaultAccountId);

            if (accountSelector.SelectedAccount != Account.None)
            {
                // The client of the default account overrides the requested client unless
                // all-clients selection is enabled, the requested client is -1 and the resolved
                // account matches the requested id (case-insensitive). In that one case the client
                // selector keeps -1 so it can show all clients.
                if (!clientSelector.EnableAllClientsSelection || string.Compare(accountSelector.SelectedAccount.AccountId, defaultAccountId, StringComparison.InvariantCultureIgnoreCase) != 0 || defaultClientId != -1)
                {
                    defaultClientId = accountSelector.SelectedAccount.ClientId;
                }
            }            
            // Stored so ClientSelector_ClientSelected can ignore the selection that
            // clientSelector.Initialize makes for this client.
            _initialClientId = defaultClientId;

            // Subscribed before clientSelector.Initialize so the initial selection reaches the
            // handler, where it is filtered by _initialClientId.
            clientSelector.ClientSelected += ClientSelector_ClientSelected;
            clientSelector.Initialize(clientInformation, instrumentTypes, defaultClientId);

            ClientInformation = clientInformation;
            // IsInitialized is set before the refresh calls, because their callbacks run
            // SelectInitialAccount, and the selector event handlers ignore events until this flag
            // is true.
            IsInitialized = true;

            // Both refreshes report to the same callback; it returns early while either list is
            // empty, so the initial selection happens on the first callback for which neither list
            // is empty.
            ClientInformation.RefreshAccounts(AccountsOrClientsUpdated);
            ClientInformation.RefreshClients(AccountsOrClientsUpdated, false);
        }

        /// <summary>
        /// Sets the the selected account id. 
        /// </summary>
        /// <param name="account">account id to select in the account combo box, or null to default to the first user account, or an empty string to select all accounts.</param>
        /// <param name="allowNoAccount">Allow no account to be selected. For account toolbar</param>
        public void SetSelectedAccountId(string account, bool allowNoAccount = false)
        {
            // When the requested account is not in the current client's list, the account's client
            // is selected first and the list rebuilt, so the selection below can find the account.
            if (ClientInformation != null && ClientInformation.Accounts != null && !string.IsNullOrEmpty(account) && !accountSelector.ContainsAccount(account))
            {
                Account requiredAccount = ClientInformation.GetAccount(account);
                if (requiredAccount != null && requiredAccount != Account.None)
                {
                    if (ClientInformation.Clients != null)
                    {
                        Client requiredClient = ClientInformation.GetClient(requiredAccount.ClientId);
                        if (requiredClient != null && requiredClient != Client.None)
                        {
                            clientSelector.SelectedClient = requiredClient;
                            accountSelector.UpdateItems(false);
                        }
                    }
                }
            }

            // Null or empty selects all accounts when that option is available for a multi-account
            // list, otherwise the first or default account.
            if (string.IsNullOrEmpty(account))
            {
                SelectAllOrDefaultAccount();
            }
            else
            {
                accountSelector.SetSelectedAccountId(account, allowNoAccount);
            }
        }

        /// <summary>
        /// Sets the selected client id.
        /// </summary>
        public void SetSelectedClientId(int clientId)
        {
            if (ClientInformation != null)
            {
                Client client = ClientInformation.GetClient(clientId);

                if (client != null && client != Client.None && clientSelector.ContainsClient(client))
                {
                    clientSelector.SelectedClient = client;
                    accountSelector.UpdateItems(false);
                }
            }
            SelectAllOrDefaultAccount();
        }

        /// <summary>
        /// Sets the selected account group id and client id.
        /// </summary>
        public void SetSelectedAccountGroupId(int accountGroupId, int clientId)
        {
            SetSelectedClientId(clientId);
            // -2 leaves the account selection that SetSelectedClientId already made.
            if (accountGroupId != -2)
                accountSelector.SetSelectedGroupId(accountGroupId);
        }

        /// <summary>
        /// Selects the DMA account and client. If no DMA account is available, it will select an available account.
        /// </summary>
        public void SelectDmaAccount()
        {
            accountSelector.SelectDmaAccount();
        }

        /// <summary>
        /// Sets the account selector items.
        /// </summary>
        /// <param name="items">The items.</param>
        public void SetAccountSelectorItems(IEnumerable<object> items)
        {
            accountSelector.SetItems(items);
        }

        /// <summary>
        /// Sets the selected account.
        /// </summary>
        /// <param name="account">The account. Can be null to indicate the all account id, or Account.None to not select an account.</param>
        public void SetSelectedAccount(Account account)
        {
            SetSelectedAccountId(account != null ? account.AccountId : null);
        }

        /// <summary>
        /// Sets the selected account group id.
        /// </summary>
        /// <param name="accountGroupId">The account group id to be selected.</param>
        public void SetSelectedAccountGroup(int accountGroupId)
        {
            // -3 is treated as "no group" and falls back to all or default accounts, matching the
            // Initialize default.
            if (ClientInformation == null || ClientInformation.Accounts == null || accountGroupId == -3)
            {
                SelectAllOrDefaultAccount();
                return;
            }

            if (!accountSelector.ContainsAccountGroup(accountGroupId))
            {
                // With all-clients selection the client is cleared to Client.None, on the
                // assumption that the combined list holds every group; otherwise the group's owner
                // is found through the first account that belongs to it.
                if (EnableAllClientsSelection)
                {
                    clientSelector.SelectedClient = Client.None;
                    accountSelector.UpdateItems(false);    
                }
                else
                {
                    Account requiredAccount = ClientInformation.Accounts.Find(a => a.AccountGroup != null && a.AccountGroup.GroupId == accountGroupId);
                    if (requiredAccount != null)
                    {
                        if (ClientInformation.Clients != null)
                        {
                            Client requiredClient = ClientInformation.Clients.Find(requiredAccount.ClientId);
                            if (requiredClient != null)
                            {
                                clientSelector.SelectedClient = requiredClient;
                                accountSelector.UpdateItems(false);
                            }
                        }
                    }                    
                }                
            }
            // Checked again because the client switch above may not have made the group available;
            // when it is still absent the selection is left unchanged.
            if (accountSelector.ContainsAccountGroup(accountGroupId))
            {
                accountSelector.SetSelectedGroupId(accountGroupId);
            }
        }

        /// <summary>
        /// Selects the default or first account.
        /// </summary>
        public void SelectDefaultOrFirstAccount()
        {
            accountSelector.SelectFirstOrDefaultAccount();
        }

        /// <summary>
        /// Returns a list of selected accounts, or selected account group. If all accounts are selected, returns an empty list.
        /// </summary>
        public IEnumerable<Account> GetSelectedAccounts()
        {
            return accountSelector.GetSelectedItems().Cast<Account>();
        }

        /// <summary>
        /// Determines whether the specified account is included in the current account selection.
        /// </summary>
        /// <param name="accountId">name of the account.</param>
        /// <returns>
        /// 	<c>true</c> if the specified account belongs to the account selection; otherwise, <c>false</c>.
        /// </returns>
        public bool AccountIncludedInSelection(string accountId)
        {
            return accountSelector.AccountIncludedInSelection(accountId);
        }

        #region [ Implementation ]

        private IClientInformation ClientInformation { get; set; }
        
        /// <summary>
        /// Gets a value indicating whether [defer changes].
        /// </summary>
        /// <value><c>true</c> if [defer changes]; otherwise, <c>false</c>.</value>
        protected bool DeferChanges { get { return _deferChanges != 0; } }
            
        /// <summary>Releases unmanaged and - optionally - managed resources.</summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Parent and data-source unsubscriptions run on both dispose paths, so neither keeps a
            // reference to this control alive.
            if (_previousParent != null)
            {
                _previousParent.SizeChanged -= Parent_SizeChanged;
                _previousParent = null;
            }

            if (ClientInformation != null)
            {
                ClientInformation.UnsubscribeAll(this);
                ClientInformation = null;
            }

            // The IsDisposed check keeps a repeated Dispose from unhooking and disposing the child
            // selectors twice.
            if (disposing && !IsDisposed)
            {
                if (accountSelector != null)
                {
                    accountSelector.AccountSelected -= AccountSelector_AccountSelected;
                    accountSelector.AccountListUpdated -= AccountSelector_AccountListUpdated;
                    accountSelector.Dispose();
                    accountSelector = null;
                }

                if (clientSelector != null)
                {
                    clientSelector.ClientSelected -= ClientSelector_ClientSelected;
                    clientSelector.Dispose();
                    clientSelector = null;
                }
            }
            base.Dispose(disposing);
        }

        private void AccountsOrClientsUpdated(object sender, EventArgs e)
        {
            if (IsDisposed) return;

            // An empty but loaded account or client list returns early, so the layout is not
            // reconfigured and the initial selection waits for a later refresh that delivers data.
            if ((ClientInformation.Accounts != null && ClientInformation.Accounts.Count == 0) ||
                (ClientInformation.Clients != null && ClientInformation.Clients.Count == 0))
            {
                return;
            }

            ConfigureBasedOnNumberOfClients();
            ConfigureBasedOnNumberOfAccounts();

            SelectInitialAccount();
        }

        private void ConfigureBasedOnNumberOfClients()
        {
            SuspendLayout();

            // The client row is shown only when there is more than one client; with a single
            // client the account row is shown when there are several accounts, any shared account,
            // or an empty account list.
            if (ClientInformation != null && ClientInformation.Clients != null && ClientInformation.Clients.Count > 1)
            {
                panelClient.Visible = true;
                lblClient.Visible = clientSelector.Visible = true;
                lblAccount.Visible = accountSelector.Visible = true;
                accountSelector.SelectedClientId = clientSelector.SelectedClientId;
            }
            else
            {
                panelClient.Visible = false;
                lblClient.Visible = clientSelector.Visible = false;

                bool showAccountSelector =
                    (ClientInformation != null && ClientInformation.Accounts != null &&
                     (ClientInformation.Accounts.Count() > 1 || ClientInformation.Accounts.Exists(acc => acc.IsSharedAccount))) ||
                    (!accountSelector.Accounts.Any());

                accountSelector.Visible = lblAccount.Visible = showAccountSelector;
                // With no client selector, the account list is scoped to the connection's client,
                // or -1 when there is no shell.
                accountSelector.SelectedClientId = ClientStation.Shell != null
                                                       ? ClientStation.Shell.Connection.ClientId
                                                       : -1;
            }

            UpdateRowWrapping();

            ResumeLayout();
        }

        private void ConfigureBasedOnNumberOfAccounts()
        {
            SuspendLayout();

            accountSelector.UpdateItems(false);

            UpdateRowWrapping();

            ResumeLayout();
        }

        private void SelectInitialAccount()
        {
            //skip if already done so
            if (_initialAccountSelected)
                return;

            // Double-checked lock: the unlocked check above skips the lock once the initial
            // selection is done, and the check inside keeps two concurrent refresh callbacks from
            // both performing the initial selection.
            lock (_initialAccountSelectSyncRoot)
            {
                if (_initialAccountSelected)
                    return;

                // -3 means no group was requested, so the initial account id is used instead; any
                // other value, including -1 for all accounts, goes through group selection.
                if (_initialAccountGroupId != -3)
                {
                    SetSelectedAccountGroup(_initialAccountGroupId);
                }
                else
                {
                    SetSelectedAccountId(_initialAccountId);
                }

                // The flag is set before raising AccountSelected, because
                // AccountSelectorInitialAccountSelected only raises the event when it is true.
                _initialAccountSelected = true;

                AccountSelectorInitialAccountSelected();

                // Forwarding of the inner selector's events is wired only after the initial
                // selection, so the programmatic initial choice raises AccountSelected exactly
                // once, from the call above, rather than also through the handler.
                accountSelector.AccountSelected += AccountSelector_AccountSelected;
                accountSelector.AccountListUpdated += AccountSelector_AccountListUpdated;
            }
        }

        private void AccountSelector_AccountSelected(object sender, EventArgs e)
        {
            if (!IsInitialized)
                return;
            if (DeferChanges)
                return;
            AccountSelected.SafeInvoke(this, e);
        }

        private void AccountSelector_AccountListUpdated(object sender, EventArgs e)
        {
            if (!IsInitialized)
                return;
            if (DeferChanges)
            {
                _deferredAccountListUpdate = true;
                return;
            }
            AccountListUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the account selected event once the initial account has been selected.
        /// </summary>
        private void AccountSelectorInitialAccountSelected()
        {
            if (!_initialAccountSelected)
                return;

            AccountSelected.SafeInvoke(this, EventArgs.Empty);
        }

        private void ClientSelector_ClientSelected(object sender, EventArgs e)
        {
            // Before initialization completes, the selection of the initial client made by
            // clientSelector.Initialize is ignored; any other client selected in that window is
            // still processed.
            if (!IsInitialized && clientSelector.SelectedClientId == _initialClientId)
                return; //only process customer selection when the initial client has not been selected
            // Skips the work when the account list already belongs to this client, which also
            // prevents re-entering when the selection is set to the same client again.
            if (accountSelector.SelectedClientId == clientSelector.SelectedClientId)
                return;

            accountSelector.SelectedClientId = clientSelector.SelectedClientId;
            ConfigureBasedOnNumberOfAccounts();
            SelectAllOrDefaultAccount();

            // Under BeginChanges the event is not raised here; EndChanges raises it if the client
            // differs from the snapshot.
            if (!DeferChanges)
            {
                ClientSelected.SafeInvoke(this, e);
            }
        }

        private void SelectAllOrDefaultAccount()
        {
            if (accountSelector.HasMultipleAccounts && accountSelector.IsAllAccountsOptionAvailable)
            {
                accountSelector.SelectAllAccounts();
            }
            else
            {
                accountSelector.SelectFirstOrDefaultAccount();
            }
        }

        private void ClientAccountSelector_ParentChanged(object sender, EventArgs e)
        {
            // Only unhooks when the control is removed; attaching to a new parent does not
            // subscribe to that parent's SizeChanged.
            if (Parent == null)
            {
                //make sure we remove the previous parent handler.
                if (_previousParent != null)
                    _previousParent.SizeChanged -= Parent_SizeChanged;
            }
        }

        private void ClientAccountSelector_Load(object sender, EventArgs e)
        {
            // Handled only once; the original size and parent subscription are taken on the first
            // load only, so later changes to AutoSwitchToDoubleRows have no effect.
            Load -= ClientAccountSelector_Load;

            if (AutoSwitchToDoubleRows)
            {
                // This width is the reference for the two-row layout and is captured before any
                // wrapping changes the size.
                _originalSize = Size;

                if (Parent != null)
                {
                    _previousParent = Parent;
                    _previousParent.SizeChanged += Parent_SizeChanged;
                }

                //take into account when we get added to a new parent as well. (Just to be safe)                
                ParentChanged += ClientAccountSelector_ParentChanged;
            }
        }

        private void Parent_SizeChanged(object sender, EventArgs e)
        {
            UpdateRowWrapping();
        }

        private void UpdateRowWrapping()
        {
            // If Load has not captured a size yet, the first layout pass supplies the reference
            // size.
            if (_originalSize.IsEmpty)
                _originalSize = Size;

            if (AutoSwitchToDoubleRows && !AutoSize && Parent != null && Parent.Width < _originalSize.Width)
            {
                Size preferredDoubleRowSize = GetPreferredDoubleRowSize();


                if (panelClient.Visible && accountSelector.Visible)
                {
                    // Int32.MinValue with BoundsSpecified.Size leaves the location unchanged. With
                    // both rows visible the height is the sum of both panels plus padding; with
                    // one row it keeps the original height; with neither it collapses to zero.
                    SetBounds(Int32.MinValue, Int32.MinValue, preferredDoubleRowSize.Width, preferredDoubleRowSize.Height, BoundsSpecified.Size);
                }
                else if (panelClient.Visible || accountSelector.Visible)
                {
                    SetBounds(Int32.MinValue, Int32.MinValue, preferredDoubleRowSize.Width, _originalSize.Height, BoundsSpecified.Size);
                }
                else
                {
                    SetBounds(Int32.MinValue, Int32.MinValue, preferredDoubleRowSize.Width, 0, BoundsSpecified.Size);
                }
            }
            else
            {
                // Back to the single-row presentation at the original size.
                if (AutoSwitchToDoubleRows && !AutoSize && Size != _originalSize)
                    SetBounds(Int32.MinValue, Int32.MinValue, _originalSize.Width, _originalSize.Height, BoundsSpecified.Size);
                // Without a ManualSizingRequired subscriber the selectors are shrunk to fit the
                // remaining width; with one, sizing is left to the subscriber.
                if (ManualSizingRequired == null)
                {
                    // if the selectors are too big, use the panel's entire width.
                    if (AccountSelectorVisible && accountSelector.Width > Width - accountSelector.Left)
                        SetSelectorWidth(Width - accountSelector.Left);
                    else if (ClientSelectorVisible && clientSelector.Width > Width - clientSelector.Left)
                        SetSelectorWidth(Width - clientSelector.Left);
                }
                else
                {
                    ManualSizingRequired.SafeInvoke(this, null);
                }
            }
        }

        private Size GetPreferredDoubleRowSize()
        {
            // For example, panels 300 and 250 wide and 24 and 24 high give 304 by 52.
            int width = Math.Max(panelAccount.Width, panelClient.Width) + DoubleRowPadding;
            int height = panelAccount.Height + panelClient.Height + DoubleRowPadding;
		    return new Size(width, height);
        }
              
        /// <summary>
        /// Gets an object representing the current selection that can be used in a Drag operation.
        /// </summary>
        /// <returns>a Tuple containing the selected client and account, or an Account if only the account selector is visible.</returns>
        public object GetDragObject()
        {
            // A tuple carries the client so a drop target can switch client; with the client
            // selector hidden only the account is dragged. Nulls become None so the drop side can
            // compare against None without null checks.
            return clientSelector.Visible ? 
                new Tuple<Client, Account>(SelectedClient ?? Client.None, SelectedAccount ?? Account.None) : 
                (SelectedAccount ?? Account.None);
        }

        /// <summary>
        /// Returns true if it is able to accept the drop data.
        /// </summary>
        /// <param name="dragData">the drop data.</param>
        public bool AcceptsDragObject(DragEventArgs dragData)
        {
            var clientAccount = dragData.Data.GetData(typeof(Tuple<Client, Account>)) as Tuple<Client, Account>;

            if (clientAccount != null)
            {
                // An Account.None in the tuple means "all accounts of the client". With
                // Client.None as well it means all clients, which needs both all-selection options
                // enabled.
                if (clientAccount.Item2 == Account.None)
                {
                    return clientAccount.Item1 == Client.None ? 
                               EnableAllClientsSelection && EnableAllAccountsSelection : 
                               accountSelector.IsAllAccountsOptionAvailable || (ClientSelectorVisible && clientSelector.ContainsClient(clientAccount.Item1));
                }
                
                return accountSelector.WillAcceptAccount(clientAccount.Item2.AccountId);
            }

            // Falls back to a bare Account, the form dragged when the source's client selector is
            // hidden.
            var account = dragData.Data.GetData(typeof (Account)) as Account;
            return account != null && accountSelector.WillAcceptAccount(account.AccountId);
        }

        /// <summary>
        /// Applies the drop data.
        /// </summary>
        /// <param name="dragData">The drop data.</param>
        public void ApplyDragObject(DragEventArgs dragData)
        {
            // BeginChanges runs before the try so the matching EndChanges in finally always
            // balances it. While deferred, the selector events raised by the selection changes
            // below are held back, and EndChanges then raises AccountSelected and ClientSelected
            // at most once each, comparing against the selection captured here.
            BeginChanges();
            var clientAccount = dragData.Data.GetData(typeof(Tuple<Client, Account>)) as Tuple<Client, Account>;
            try
            {
                if (clientAccount != null)
                {
                    // A dropped tuple with Account.None means "the whole client": the client is
                    // selected first, then SetSelectedAccount is called with Account.None, whose
                    // empty or non-null id drives the all-or-default account choice for that
                    // client.
                    if (clientAccount.Item2 == Account.None)
                        clientSelector.SelectedClient = clientAccount.Item1;
                    SetSelectedAccount(clientAccount.Item2);
                    // Returning inside try still runs the finally block, so EndChanges is called
                    // on this path too.
                    return;
                }
                var account = dragData.Data.GetData(typeof (Account)) as Account;
                if (account != null)
                    SetSelectedAccount(account);
                
            }
            finally
            {
                EndChanges();
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ClientAccountSelector));
            flowLayout = new FlowLayoutPanel();
            panelClient = new TableLayoutPanel();
            lblClient = new Label();
            clientSelector = new ClientSelector();
            panelAccount = new TableLayoutPanel();
            lblAccount = new Label();
            accountSelector = new AccountSelector();
            flowLayout.SuspendLayout();
            panelClient.SuspendLayout();
            panelAccount.SuspendLayout();
            SuspendLayout();
            // 
            // flowLayout
            // 
            resources.ApplyResources(flowLayout, "flowLayout");
            flowLayout.Controls.Add(panelClient);
            flowLayout.Controls.Add(panelAccount);
            flowLayout.Name = "flowLayout";
            // 
            // panelClient
            // 
            resources.ApplyResources(panelClient, "panelClient");
            panelClient.Controls.Add(lblClient, 0, 0);
            panelClient.Controls.Add(clientSelector, 1, 0);
            panelClient.Name = "panelClient";
            // 
            // lblClient
            // 
            resources.ApplyResources(lblClient, "lblClient");
            lblClient.Name = "lblClient";
            // 
            // clientSelector
            // 
            clientSelector.BackColor = SystemColors.Window;
            resources.ApplyResources(clientSelector, "clientSelector");
            clientSelector.Name = "clientSelector";
            clientSelector.AllowDrop = true;
            // 
            // panelAccount
            // 
            resources.ApplyResources(panelAccount, "panelAccount");
            panelAccount.Controls.Add(lblAccount, 0, 0);
            panelAccount.Controls.Add(accountSelector, 1, 0);
            panelAccount.Name = "panelAccount";
            // 
            // lblAccount
            // 
            resources.ApplyResources(lblAccount, "lblAccount");
            lblAccount.Name = "lblAccount";
            // 
            // accountSelector
            // 
            accountSelector.AllowDrop = true;
            accountSelector.BackColor = SystemColors.Window;
            resources.ApplyResources(accountSelector, "accountSelector");
            accountSelector.Name = "accountSelector";
            // 
            // ClientAccountSelector
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            Controls.Add(flowLayout);
            Name = "ClientAccountSelector";
            flowLayout.ResumeLayout(false);
            flowLayout.PerformLayout();
            panelClient.ResumeLayout(false);
            panelClient.PerformLayout();
            panelAccount.ResumeLayout(false);
            panelAccount.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        bool IAccountSelector.Focus()
        {
            return Focus();
        }

        bool IAccountSelector.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion
    }
}
