using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// This item selector specialized in selecting accounts.
    /// </summary>
    [DefaultEvent("AccountSelected")]
    [DebuggerDisplay("AccountSelector. Selected Account Id: {SelectedAccountId}")]
    public class AccountSelector : ItemSelector, IAccountSelectorInternal
    {
        private static ResourceHandler Resources => ClientStation.Resources;
        private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
        private IClientInformation _clientInformation;
        private InstrumentTypes _instrumentTypes;
        /// <summary>
        /// Set to true once in CompleteInitialize and never reset; IsInitialized reads it, and
        /// UpdateItems returns early while it is false unless forced.
        /// </summary>
        private volatile bool _initialized;
        private bool _hasMultipleAccounts;
        private bool _hasSharedAccounts;
        /// <summary>
        /// Accounts covered by the All accounts entry, rebuilt on each UpdateItems. It holds only
        /// trial-only accounts or only other accounts, never a mix, and is empty when neither set
        /// has two or more.
        /// </summary>
        private readonly List<Account> _accountsIncludedInAll = new List<Account>();
        private int _selectedClientId = -1;
        private bool _enableAllAccountsSelection;
        private bool _enableAllAccountsSelectionForTopIB;
        private bool _enableAllAccountsSelectionForSubClients;
        private bool _enableAllAccountsSelectionForSubIBs;
        private bool _enableGroupSelection;
        private bool _enableIBGroupSelection;
        private bool _enableTrialGroupSelection;
        private bool _enableIndividuallyMarginedGroupSelection;
        private string _initiallySelectedAccountId;
        private Predicate<Account> _accountFilter;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSelector"/> class.
        /// </summary>
        public AccountSelector() : this(new AccountSelectorBehavior(), new UIControlHelper()) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSelector"/> class.
        /// </summary>
        /// <param name="itemSelectorBehavior">The item selector behavior object that this will use.</param>
        /// <param name="uiControlHelper">An object that can create controls for this class to use.</param>
        public AccountSelector(IItemSelectorBehavior itemSelectorBehavior, IUIControlHelper uiControlHelper)
            : base(itemSelectorBehavior, uiControlHelper, true, null)
        {
            ShowItemIcons = true;
            ShowCurrentItemIcon = true;
            ShowDropDownButton = true;

            SetImageList(Resources.Icons);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources. Should be called when the <see cref="IClientInformation"/> object is being destroyed.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        /// <filterpriority>2</filterpriority>
        protected override void Dispose(bool disposing)
        {
            // Client information is unsubscribed whether or not disposing is true, and the field
            // is nulled so a second Dispose call skips this block.
            if (_clientInformation != null)
            {
                _clientInformation.UnsubscribeAll(this);                
                _clientInformation = null;
            }

            // Handlers are detached only on a managed dispose of a control that is not yet
            // disposed; the base Dispose is still called in every case.
            if (disposing && !IsDisposed)
            {
                if (ItemSelectorBehavior != null)
                {
                    ItemSelectorBehavior.OnSelectionChanged -= ItemSelectorSelectionChanged;
                }
                VisibleChanged -= AccountSelectorVisibleChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Occurs when a user has selected an account in the selector.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler AccountSelected;

        /// <summary>
        /// Occurs when the list of accounts to select from has been updated.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler AccountListUpdated;

        /// <summary>
        /// True to enable the selection of all accounts in the list.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all accounts in the list.")]
        public bool EnableAllAccountsSelection
        {
            get { return _enableAllAccountsSelection; }
            set
            {
                if (_enableAllAccountsSelection != value)
                {
                    _enableAllAccountsSelection = value;
                    // Rebuilds only on a change, and before initialization UpdateItems does
                    // nothing.
                    UpdateItems();
                }
            }
        }
        
        /// <summary>
        /// True to enable the selection of all accounts for Top IB in the list.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all accounts for Top IB in the list")]
        public bool EnableAllAccountsSelectionForTopIB
        {
            get { return _enableAllAccountsSelectionForTopIB; }
            set
            {
                if (_enableAllAccountsSelectionForTopIB != value)
                {
                    _enableAllAccountsSelectionForTopIB = value;
                    UpdateItems();
                }
            }
        }
        
        /// <summary>
        /// True to enable the selection of all accounts for Top IB sub clients in the list.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all accounts for Top IB sub clients in the list")]
        public bool EnableAllAccountsSelectionForSubClients
        {
            get { return _enableAllAccountsSelectionForSubClients; }
            set
            {
                if (_enableAllAccountsSelectionForSubClients != value)
                {
                    _enableAllAccountsSelectionForSubClients = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// True to enable the selection of all accounts for IBs owned by the Top IB in the list. EnableAllAccountsSelection also need to be set for this to take affect.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to enable the selection of all accounts for IBs owned by the Top IB in the list. EnableAllAccountsSelection also need to be set for this to take affect.")]
        public bool EnableAllAccountsSelectionForSubIBs
        {
            get { return _enableAllAccountsSelectionForSubIBs; }
            set
            {
                if (_enableAllAccountsSelectionForSubIBs != value)
                {
                    _enableAllAccountsSelectionForSubIBs = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// True to filter the account list for own accounts only (IB mode)
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to filter the account list for own accounts only (IB mode).")]
        public bool ShowOwnAccountsOnly { get; set; }

        /// <summary>
        /// <see langword="true"/> to remove the All accounts option when client type is not trial
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to remove the All accounts option.")]
        public bool HideAllTrialAccountsOnNormalClient { get; set; }

        /// <summary>
        /// True to enable the selection of groups.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of groups.")]
        public bool EnableGroupSelection
        {
            get { return _enableGroupSelection; }
            set
            {
                if (_enableGroupSelection != value)
                {
                    _enableGroupSelection = value;
                    UpdateItems();
                }
            }
        }
        
        /// <summary>
        /// True to enable the selection of groups.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of groups for liable IBs, if groups are allowed at all.")]
        public bool EnableIBGroupSelection
        {
            get { return _enableIBGroupSelection; }
            set
            {
                if (_enableIBGroupSelection != value)
                {
                    _enableIBGroupSelection = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// True to enable selection of the trial accounts group.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of trial accounts as a group.")]
        public bool EnableTrialGroupSelection
        {
            get { return _enableTrialGroupSelection; }
            set
            {
                if (_enableTrialGroupSelection != value)
                {
                    _enableTrialGroupSelection = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// True to enable selection of individually margined groups.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Set to true to allow selection of groups.")]
        public bool EnableIndividuallyMarginedGroupSelection
        {
            get { return _enableIndividuallyMarginedGroupSelection; }
            set
            {
                if (_enableIndividuallyMarginedGroupSelection != value)
                {
                    _enableIndividuallyMarginedGroupSelection = value;
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// Gets if the account list has at least one group in the list.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasAccountGroups
        {
            // Computed from the current items on each call, unlike HasMultipleAccounts, which is
            // cached by the last UpdateItems.
            get { return Accounts.Any(i => i.IsGroup); }
        }

        /// <summary>
        /// Gets if the account list has more than one account in it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasMultipleAccounts
        {
            get { return _hasMultipleAccounts; }
        }

        /// <summary>
        /// Gets if the account list has more than one account where IsSharedAccount = true.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasSharedAccounts
        {
            get
            {
                return _hasSharedAccounts;
            }
        }

        /// <summary>
        /// Gets if the All accounts option is available.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsAllAccountsOptionAvailable { get; private set; }

        /// <summary>
        /// Gets if all accounts is selected.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllAccountsSelected
        {
            // Also true when nothing is selected, because SelectedAccount falls back to
            // Account.None.
            get { return SelectedAccount == Account.None; }
        }

        /// <summary>
        /// Gets or sets the instrument types that will be used to filter the account list.
        /// </summary>
        [Browsable(false)]
        public InstrumentTypes InstrumentTypes
        {
            get { return _instrumentTypes; }
            set
            {
                if (_instrumentTypes != value)
                {
                    ChangeInstrumentTypes(value, false);
                }
            }
        }

        /// <summary>
        /// Gets the selected account.
        /// </summary>
        [Browsable(false)]
        public Account SelectedAccount
        {
            // Never null: when nothing is selected, or the selected item is not an Account, this
            // returns Account.None.
            get { return GetSelectedItems().FirstOrDefault() as Account ?? Account.None; }
        }
        /// <summary>
        /// Gets the selected Account Id. - May be null or empty if no account is selected.
        /// </summary>
        [Browsable(false)]
        public string SelectedAccountId
        {
            get
            {
                if (SelectedAccount == null)
                {
                    return string.Empty;
                }
                return SelectedAccount.AccountId;
            }
        }

        /// <summary>
        /// The list of accounts that the drop down uses to populate itself with.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Account> Accounts
        {
            // Every item must be an Account; Cast throws when the sequence is enumerated if one is
            // not.
            get { return Items.Cast<Account>(); }
        }

        /// <summary>
        /// Gets or sets the client id to filter on.
        /// </summary>
        [Browsable(false)]
        public int SelectedClientId
        {
            get { return _selectedClientId; }
            set
            {
                // Zero is treated the same as -1, meaning no client filter, so reading the value
                // back after setting 0 gives -1.
                if (value == 0)
                {
                    value = -1;
                }

                if (_selectedClientId != value)
                {
                    _selectedClientId = value;
                    // Tooltips are refreshed for the current selection before the list is rebuilt
                    // for the new client.
                    UpdateSelectedItemTooltips(GetSelectedItems());
                    UpdateItems();
                }
            }
        }

        /// <summary>
        /// Gets the default base currency for the selected client. Is empty if client id is not valid.
        /// </summary>
        [Browsable(false)]
        public string DefaultBaseCurrency
        {
            get
            {
                if (_clientInformation == null || _clientInformation.ClientInfo == null)
                {
                    return string.Empty;
                }

                // With no client filter, the logged-in client's currency is used.
                return _clientInformation.GetClient(_selectedClientId != -1 ? _selectedClientId : _clientInformation.ClientInfo.ClientId).DefaultBaseCurrency;
            }
        }


        /// <summary>
        /// Gets or sets if the account selector should show an image next to each item.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        public new bool ShowItemIcons
        {
            get { return base.ShowItemIcons; }
            set { base.ShowItemIcons = value; }
        }

        /// <summary>
        /// Gets if it is safe to use this class.
        /// </summary>
        [Browsable(false)]
        public bool IsInitialized
        {
            get { return _initialized; }
        }

        /// <summary>
        /// Gets or sets the filter used to determine which accounts are displayed in the list
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public Predicate<Account> AccountFilter
        {
            get { return _accountFilter; }
            set
            {
                // Every assignment rebuilds the list, even when the same predicate is assigned
                // again.
                _accountFilter = value;
                UpdateItems();
            }
        }

        /// <summary>
        /// Returns true if the account is in the list.
        /// </summary>
        /// <param name="accountId">The account id to look for.</param>
        /// <returns>True if the account was found.</returns>
        public bool ContainsAccount(string accountId)
        {
            // Group entries are skipped so only real accounts match the id.
            Account account = FindAccount(account => !account.IsGroup && account.AccountId == accountId);
            return account != null;
        }

        /// <summary>
        /// Returns true if this account selector would accept the account if made available. This doesn't mean it is accepted right now.
        /// The account must have all the necessary properties to be included after the accounts are updated (test manually based on actual account to be sure)
        /// </summary>
        public bool WillAcceptAccount(string accountId)
        {
            // For accounts not yet listed, only AccountFilter is applied; the instrument type,
            // client and own-accounts filters used by UpdateItems are not.
            return ContainsAccount(accountId) || _clientInformation != null && _clientInformation.Accounts.Any(a => a.AccountId == accountId && (AccountFilter == null || AccountFilter(a)));
        }

        /// <summary>
        /// Returns true if the account group is in the list.
        /// </summary>
        /// <param name="accountGroupId">The account group id to look for.</param>
        /// <returns>True if the account group was found.</returns>
        public bool ContainsAccountGroup(int accountGroupId)
        {
            Account account = FindAccount(account => account.IsGroup && account.AccountGroup.GroupId == accountGroupId);
            return account != null;
        }

        /// <summary>
        /// Indicates whether an account group is selectable at the current time in this control.
        /// </summary>
        /// <param name="group">The account group to look for.</param>
        public bool IsGroupSelectable(Account group)
        {
            // Is account group allowed at all?
            if (!EnableIBGroupSelection && _selectedClientId == -1 && _clientInformation.Clients.Count != 1)
            {
                return false;
            }

            if (_clientInformation == null || _clientInformation.Accounts == null)
                return false;

            // Groups belonging to an IB client are refused unless EnableIBGroupSelection is set.
            if (!group.IsGroup || !EnableGroupSelection || (group.IsGroup && !EnableIBGroupSelection && _clientInformation.GetClient(_selectedClientId != -1 ? _selectedClientId : _clientInformation.ClientInfo.ClientId).ClientType == ClientTypes.Ib))
                return false;

            // The group must be in the current list, and trial or individually margined groups
            // also need their own flag.
            if ((!Accounts.Contains(group) || (group.AccountGroup == AccountGroup.Trial && !EnableTrialGroupSelection || group.AccountGroup.IndividualAccountMargining && !EnableIndividuallyMarginedGroupSelection)))
                return false;

            // A group is selectable only if it holds at least two real accounts, counted over all
            // accounts of the selected client, before instrument type or AccountFilter filtering.
            // A group with one account returns false.
            if (_selectedClientId != -1)
            {
                return _clientInformation.Accounts.Count(a => a.ClientId == _selectedClientId && !a.IsGroup && a.AccountGroup == group.AccountGroup) > 1;
            }

            // Without a client filter, accounts of every client are counted.
            return _clientInformation.Accounts.Count(a => !a.IsGroup && a.AccountGroup == group.AccountGroup) > 1;
        }

        /// <summary>
        /// Returns true if the account id is part of all shown accounts or the selected account (group or regular account).
        /// </summary>
        public bool AccountIncludedInSelection(string accountId)
        {
            // Covers the case where nothing is selected too; if no accounts were included in All,
            // this returns false.
            if (AllAccountsSelected)
            {
                return _accountsIncludedInAll.Any(account => !account.IsGroup && accountId == account.AccountId);
            }

            if (SelectedAccount == null)
            {
                return false;
            }

            if (SelectedAccount.IsGroup)
            {
                // Matches accounts in the shown list that belong to the selected group.
                return Accounts.Any(a => a.AccountId == accountId && !a.IsGroup && a.AccountGroup == SelectedAccount.AccountGroup);
            }
            else
            {
                return SelectedAccount.AccountId == accountId;
            }
        }

        /// <summary>
        /// Selects the all accounts choice on the account selector. Doesn't work if the All accounts option is not available.
        /// </summary>
        public void SelectAllAccounts()
        {
            if(!IsAllAccountsOptionAvailable)
                return;

            // When the option is available, UpdateItems inserted Account.None at the front, so
            // First finds it.
            if (Items.Count > 0)
            {
                SetSelectedAccount(Accounts.First(a => a == Account.None));
            }
        }

        /// <summary>
        /// Initializes this account selector.
        /// </summary>
        /// <param name="clientInformation">The main client information.</param>
        /// <param name="instrumentTypes">The instrument types to use in the accounts filtering.</param>
        /// <param name="initiallySelectedAccountId">The initially selected account id.</param>
        public void Initialize(IClientInformation clientInformation, InstrumentTypes instrumentTypes, string initiallySelectedAccountId = "")
        {
            if (clientInformation == null)
            {
                throw new ArgumentNullException("clientInformation");
            }

            // A second call is ignored, including its arguments, even if it passes a different
            // client information object.
            if (_initialized)
            {
                return;
            }

            _clientInformation = clientInformation;

            _initiallySelectedAccountId = initiallySelectedAccountId;
            _instrumentTypes = instrumentTypes;

            // forceRefresh is needed because _instrumentTypes was just set to the same value, and
            // without it no account refresh would be requested.
            ChangeInstrumentTypes(_instrumentTypes, true);

            // Initialization is finished from the clients and accounts callbacks, once both lists
            // are non-empty.
            _clientInformation.RefreshClients(ClientsUpdated, false);
        }

        private void CompleteInitialize()
        {
            if (_initialized)
            {
                return;
            }

            // Forced, because _initialized is still false here and UpdateItems would otherwise
            // return without filling the list.
            UpdateItems(true);

            // The initial selection is made before OnSelectionChanged is subscribed, so the
            // behaviour's change event does not reach ItemSelectorSelectionChanged during it.
            SetSelectedAccountId(_initiallySelectedAccountId);

            UpdateToolTipTexts();
            ItemSelectorBehavior.OnSelectionChanged += ItemSelectorSelectionChanged;
            VisibleChanged += AccountSelectorVisibleChanged;
            // Set last. Until then, property setters that call UpdateItems do not rebuild the
            // list.
            _initialized = true;
        }

        /// <summary>
        /// Selects the first or default account.
        /// </summary>
        public void SelectFirstOrDefaultAccount()
        {
            SelectAccountEmptyOrDefaultAccount(SelectedAccountId);
        }

        /// <summary>
        /// Fallback order: the exact id, then no selection if allowed, then the client's default
        /// account, then the first non-group item. When the list is empty, null is passed on.
        /// </summary>
        private void SelectAccountEmptyOrDefaultAccount(string accountId, bool allowNoAccount = false)
        {
            bool done = false;

            if (!string.IsNullOrEmpty(accountId))
            {
                done = FindAndSelectAccount(account => account.AccountId == accountId);
            }

            if (!done && allowNoAccount)
            {
                SetSelectedAccount(null);
                done = true;
            }

            if (!done && _clientInformation != null)
            {
                Client client = _clientInformation.ClientInfo;
                // When a client filter is active, that client's default account is used instead of
                // the logged-in client's.
                if (_selectedClientId != -1)
                {
                    client = _clientInformation.GetClient(_selectedClientId);
                }

                if (client != null && ContainsAccount(client.DefaultAccountId))
                {
                    done = FindAndSelectAccount(account => account.AccountId == client.DefaultAccountId);
                }
            }

            if (!done)
            {
                SetSelectedAccount(Accounts.FirstOrDefault(a => !a.IsGroup));
            }
        }

        /// <summary>
        /// Selects the DMA account if available. If not then the first or default account is selected.
        /// </summary>
        public void SelectDmaAccount()
        {
            if (!FindAndSelectAccount(account => account.IsDmaAccount))
            {
                SelectFirstOrDefaultAccount();
            }
        }

        /// <summary>
        /// Sets the selected account.
        /// </summary>
        /// <param name="account">The account to select.</param>
        public void SetSelectedAccount(Account account)
        {
            // Re-selecting the current account is a no-op and raises no event. Account.None always
            // passes through, so selecting All re-applies it and raises AccountSelected each time.
            if (account != Account.None && GetSelectedItems().Any() && SelectedAccount == account)
                return;

            // A group that is not selectable is ignored without changing the selection or raising
            // an event.
            if(account != null && account.IsGroup && !IsGroupSelectable(account))
                return;

            SetSelectedItems(account);
            InvokeAccountSelected();
        }

        /// <summary>
        /// Sets the selected account id.
        /// </summary>
        /// <param name="accountId">The account id to select.</param>
        public void SetSelectedAccountId(string accountId, bool allowNoAccount = false)
        {
            // The count check matters because with nothing selected, SelectedAccountId still
            // returns Account.None's id.
            if (accountId == SelectedAccountId && GetSelectedItems().Count > 0)
                return;

            // The All accounts id is honoured only while that option is offered; otherwise it goes
            // through the default-account fallback.
            if (IsAllAccountsOptionAvailable && accountId == Account.None.AccountId)
            {
                SelectAllAccounts();
            }
            else
            {
                SelectAccountEmptyOrDefaultAccount(accountId, allowNoAccount);
            }
        }

        /// <summary>
        /// Initiates a drag drop operation using the account selector icon. Call this method in the mouse move event for the account selector's drag icon.
        /// </summary>
        /// <param name="dragObject">Object used as the drag and drop operation's data.</param>
        public void DoDragDrop(object dragObject)
        {
            if(dragObject == null)
                throw new ArgumentNullException("dragObject");

            // Dragging starts from the drag icon and allows only copying.
            PictureBoxDragIcon.DoDragDrop(dragObject, DragDropEffects.Copy);
        }

        /// <summary>
        /// Sets the selected account group.
        /// </summary>
        /// <param name="accountGroupId">The account group id.</param>
        public void SetSelectedGroupId(int accountGroupId)
        {
            // Returns when the list is empty or the requested group is already selected.
            if (!Items.Any() || SelectedAccount.IsGroup && SelectedAccount.AccountGroup.GroupId == accountGroupId)
                return;

            Account group = Accounts.FirstOrDefault(i => i.IsGroup && i.AccountGroup.GroupId == accountGroupId);
            if (group != null && IsGroupSelectable(group))
            {
                // Unlike SetSelectedAccount, this does not call InvokeAccountSelected directly.
                SetSelectedItems(group);
            }
            else
            {
                if (_clientInformation != null && _clientInformation.ClientInfo != null)
                {
                    if (ContainsAccount(_clientInformation.ClientInfo.DefaultAccountId) && FindAndSelectAccount(account => account.AccountId == _clientInformation.ClientInfo.DefaultAccountId))
                        return;
                }

                // The list is non-empty here. The first item may be the All accounts entry or a
                // group entry; a group that is not selectable is refused by SetSelectedAccount,
                // which leaves the selection unchanged.
                SetSelectedAccount(Accounts.First());
            }
        }

        protected override void UpdateToolTipTexts()
        {
            base.UpdateToolTipTexts();

            // With All selected but the option unavailable, no tooltip is set here and the base
            // text stays.
            if (SelectedAccount == Account.None && Items.Any())
            {
                if (IsAllAccountsOptionAvailable)
                {
                    string text = string.Format(Strings.TooltipDragStartIcon1, Strings.AllAccountsSelection);
                    SetCurrentItemImageToolTip(text);
                }
            }
            else if (!SelectedAccount.IsGroup && SelectedAccount != Account.None)
            {
                string text = string.Format(Strings.TooltipDragStartIcon1, SelectedAccount.AccountId);
                SetCurrentItemImageToolTip(text);
            }
            else
            {
                // Groups get no drag tooltip.
                SetCurrentItemImageToolTip(string.Empty);
            }
        }

        private void ChangeInstrumentTypes(InstrumentTypes instrumentTypes, bool forceRefresh)
        {
            // forceRefresh bypasses the equality check; the InstrumentTypes setter already
            // compares before calling.
            if (_instrumentTypes != instrumentTypes || forceRefresh)
            {
                _instrumentTypes = instrumentTypes;
                // Before Initialize, the new value is only stored and is used at the first
                // refresh.
                if (_clientInformation != null)
                {
                    _clientInformation.RefreshAccounts(AccountsUpdated);
                }
            }
        }

        private void AccountsUpdated(object sender, EventArgs e)
        {
            TryUpdateFromClientsAndAccounts();
        }

        private void ItemSelectorSelectionChanged(object sender, EventArgs e)
        {
            InvokeAccountSelected();
            UpdateToolTipTexts();
        }

        /// <summary>
        /// Updates the list of accounts displayed in the dropdown.
        /// </summary>
        /// <param name="forceUpdateBeforeInitialized">Set to true to force an update even if this control hasn't been initialized yet.</param>
        /// <remarks>
        /// This is meant for the purpose of when enableGroups flag changed not for accessing again from client code
        /// </remarks>
        public void UpdateItems(bool forceUpdateBeforeInitialized = false)
        {
            if (!forceUpdateBeforeInitialized && !IsInitialized)
            {
                return;
            }

            var items = new List<Account>();

            
            if (_clientInformation == null)
            {
                _hasMultipleAccounts = false;
                IsAllAccountsOptionAvailable = false;
                return;
            }


            AccountList accounts = _clientInformation.Accounts;
            
            var trials = new List<Account>();
            var nonTrials = new List<Account>();

            _accountsIncludedInAll.Clear();

            if (accounts == null)
            {
                _hasMultipleAccounts = false;
                IsAllAccountsOptionAvailable = false;
                return;
            }

            var accountGroups = new HashSet<AccountGroup>();

            foreach (Account account in accounts)
            {
                // With ShowOwnAccountsOnly set and no logged-in client info, every account is
                // excluded.
                if (ShowOwnAccountsOnly && (_clientInformation.ClientInfo == null || account.ClientId != _clientInformation.ClientInfo.ClientId))
                    continue;

                // Zero means no instrument filter. Account.None is never dropped by instrument
                // types.
                if (_instrumentTypes != 0 && (account.LegalInstrumentTypes & _instrumentTypes) == 0 && account != Account.None)
                    continue;

                // -1 means no client filter.
                if (_selectedClientId != -1 && account.ClientId != _selectedClientId)
                    continue;

                if (AccountFilter != null && !AccountFilter(account))
                    continue;

                items.Add(account);

                if (account.IsTrialOnly)
                {
                    trials.Add(account);
                }
                else
                {
                    nonTrials.Add(account);
                }

                accountGroups.Add(account.AccountGroup);
            }

            // Trials make up the All set only when there are at least two and no other accounts.
            // Otherwise the other accounts do, if there are at least two. Example: three trial
            // accounts and one other account give an empty set, so no All option.
            if (trials.Count > 1 && nonTrials.Count == 0)
            {
                // Corporate is checked on the selected client, or on the logged-in client when no
                // client filter is set.
                bool isEnableAllAccountsSelectionForTrial = _selectedClientId != -1 && _clientInformation.GetClient(_selectedClientId) != null && _clientInformation.GetClient(_selectedClientId).ClientType == ClientTypes.Corporate
                                                         || (_selectedClientId == -1 && _clientInformation.ClientInfo != null && _clientInformation.ClientInfo.ClientType == ClientTypes.Corporate);
                if (isEnableAllAccountsSelectionForTrial || !HideAllTrialAccountsOnNormalClient)
                {
                    // For non-corporate clients, HideAllTrialAccountsOnNormalClient keeps trial
                    // accounts out of All.
                    _accountsIncludedInAll.AddRange(trials);
                }
            }
            else if(nonTrials.Count > 1)
            {

                _accountsIncludedInAll.AddRange(nonTrials);
            }
            
            // Top IB here means the selected client is an IB that owns at least one other client.
            var SelectedClientIsTopIB = _selectedClientId != -1 && _clientInformation.GetClient(_selectedClientId) != null && _clientInformation.GetClient(_selectedClientId).ClientType == ClientTypes.Ib
                                        && _clientInformation.Clients.Any(c => c.OwnerId == _selectedClientId);

            // All is offered when at least two accounts are included and one case applies: no
            // client filter; a client filter on a client that is not a Top IB; a Top IB other than
            // the logged-in client; or the logged-in client as a Top IB. Each case has its own
            // enable flag.
            if (_accountsIncludedInAll.Count > 1 && (
                (EnableAllAccountsSelection && _selectedClientId == -1) 
                || (EnableAllAccountsSelectionForSubClients && _selectedClientId != -1 && !SelectedClientIsTopIB)
                || (EnableAllAccountsSelectionForSubIBs && _selectedClientId != _clientInformation.ClientInfo.ClientId && SelectedClientIsTopIB)
                || (EnableAllAccountsSelectionForTopIB && _selectedClientId == _clientInformation.ClientInfo.ClientId && SelectedClientIsTopIB)
                ))
            {
                IsAllAccountsOptionAvailable = true;
                // Inserted at index 0 so All is always first, before any group entries.
                items.Insert(0, Account.None);
            }
            else
            {
                IsAllAccountsOptionAvailable = false;
            }

            // Counts the All accounts entry as an item.
            _hasMultipleAccounts = items.Count > 1;

            _hasSharedAccounts = items.Any(account => account.IsSharedAccount);

            // Create groups only if there are more than 1 group
            if (accounts.Where(a => _selectedClientId == -1 && (!ShowOwnAccountsOnly || _clientInformation.ClientInfo != null && a.ClientId == _clientInformation.ClientInfo.ClientId) || _selectedClientId == a.ClientId).Select(a => a.AccountGroup).Distinct().Count() > 1)
            {
                var sortedItems = new List<Account>();
                if (IsAllAccountsOptionAvailable)
                {
                    sortedItems.Add(Account.None);
                }

                // Groups follow GroupComparer order, and accounts inside a group keep their
                // account-list order.
                foreach (var group in accountGroups.OrderBy(o => o, new GroupComparer()))
                {
                    Client client = null;
                    List<Account> accs = items.Where(a => a.AccountGroup == group).ToList();
                    if (accs.Count > 0)
                    {
                        // The client is looked up from the group's first listed account and passed
                        // when the group entry is built.
                        client = _clientInformation.GetClient(accs[0].AccountId);
                    }

                    sortedItems.Add(group.AsAccount(client));
                    sortedItems.AddRange(accs);
                }

                SetItems(sortedItems);
            }
            else
            {
                SetItems(items);
            }

            // A selection removed by the new filters is replaced by the default. A selection of
            // Account.None stays, even if All is no longer offered.
            if (SelectedAccount != Account.None && !Accounts.Contains(SelectedAccount))
            {
                SelectFirstOrDefaultAccount();
            }

            // Raised after every rebuild, even when the list did not change.
            InvokeAccountListUpdated();
        }

        private void AccountSelectorVisibleChanged(object sender, EventArgs e)
        {
            UpdateToolTipTexts();
        }

        private void ClientsUpdated(object sender, EventArgs e)
        {
            TryUpdateFromClientsAndAccounts();
        }

        private void TryUpdateFromClientsAndAccounts()
        {
            // Both callbacks route here, so whichever arrives last with both lists non-empty
            // completes initialization.
            if (_clientInformation == null || _clientInformation.Clients == null || _clientInformation.Clients.Count == 0
                || _clientInformation.Accounts == null || _clientInformation.Accounts.Count == 0)
            {
                return;
            }

            CompleteInitialize();
        }

        private void InvokeAccountSelected()
        {
            AccountSelected.SafeInvoke(this, EventArgs.Empty);
        }

        private void InvokeAccountListUpdated()
        {
            AccountListUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Finds and selects an account.
        /// </summary>
        /// <param name="findFunc">A function that must return true when the account is found.</param>
        /// <returns>True if the account was found. False if not.</returns>
        private bool FindAndSelectAccount(Func<Account, bool> findFunc)
        {
            Account account = FindAccount(findFunc);
            if (account != null)
            {
                SetSelectedAccount(account);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds an account.
        /// </summary>
        /// <param name="findFunc">A function that must return true when the account is found.</param>
        /// <returns>The account, or null if not found.</returns>
        private Account FindAccount(Func<Account, bool> findFunc)
        {
            return Accounts.FirstOrDefault(findFunc);
        }

        /// <summary>
        /// Gets or sets an owner object that manages this account selector.
        /// </summary>
        /// <remarks>
        /// <para>This can be useful when you don't control the instantiation of account selector controls.</para>
        /// <para>The owner object can subscribe to events on this account selector and get a reference to this account selector.</para>
        /// <para>It doesn't provide any infrastructure, it's just a property object.</para>
        /// </remarks>
        public IAccountSelectorOwner Owner { get; set; }

        #region IAccountSelectorInternal

        /// <summary>
        /// The explicit interface members forward to the inherited Control members.
        /// </summary>
        bool IAccountSelector.Focus()
        {
            return Focus();
        }

        bool IAccountSelector.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        int IItemSelector.Width
        {
            get { return Width; }
        }

        #endregion
    }
}
