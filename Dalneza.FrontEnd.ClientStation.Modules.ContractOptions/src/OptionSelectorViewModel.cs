/*
 * Drives an option picker: the user or the host picks an option root, either directly or through
 * an option or an underlying, and the class fills the expiry, strike and call/put lists from the
 * option cache, then turns the chosen combination into one option instrument that it writes into
 * the attached trade logics. A root change runs as a chain: OptionRootInstrument setter,
 * SetOptionRootInstrument, UpdateExpiries, ReceiveExpiries, SelectDefaultExpiry, UpdateStrikes,
 * SelectDefaultStrike, UpdateCallPuts, UpdateSpecificOption and finally SetSpecificOption. Results
 * that arrive off the UI thread are marshalled back through the ISynchronizeInvoke object. During
 * a root change the trade logics are held between BeginChanges and EndChanges. Two waiting flags
 * feed the Waiting property and the warning messages shown to the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class OptionSelectorViewModel : NotifyPropertyChangedBase, IDisposable
    {
        private readonly IClientInformation _clientInformation;
        private readonly ITimeOutOptionCache _optionCache;
        private readonly IProvideInstrumentLookUp _instrumentLookUp;
        /// <summary>
        /// The three selection lists are exposed to the UI and refilled in place, never replaced,
        /// so bound controls keep the same list instance.
        /// </summary>
        private readonly BindingList<ExpiryDate> _expiries;
        private readonly BindingList<StrikePrice> _strikes;
        private readonly BindingList<PutCallType> _callPuts;
        private readonly ISynchronizeInvoke _synchronizeObject;
        private readonly IProvideModuleProperties _moduleProperties;
        /// <summary>
        /// May be null, because the first constructor passes null. When it is non-empty, its first
        /// element wins over the order trade logic when SpecificOption and Account are read.
        /// </summary>
        private ContractOptionsTradeLogic[] _contractOptionTradeLogics;
        private IOrderTradeLogic _contractOptionOrderTradeLogic;
        private bool _allowPanelCollapse;
        private readonly ILastTradedPriceProvider _priceProvider;
        /// <summary>
        /// Guards only _waitingForPrice, because the price callback that clears it may run on a
        /// thread other than the UI thread.
        /// </summary>
        private readonly object _waitingForPriceLock = new object();

        /// <summary>
        /// Backing fields for the three selections. SetOptionRootInstrument and UpdateCallPuts also
        /// write them directly to reset a selection without raising events or starting the update
        /// chain.
        /// </summary>
        private ExpiryDate _selectedExpiry;
        private StrikePrice _selectedStrike;
        private PutCallType _selectedCallPut;
        /// <summary>
        /// Set while expiries are being fetched and cleared when the fetch completes, times out,
        /// fails, or when EndChangeOption runs.
        /// </summary>
        private bool _waitingForOptionCache;
        private bool _waitingForPrice;

        /// <summary>
        /// Changed only through SetOptionRootInstrument, which also resets _optionInfo and the
        /// dependent selections.
        /// </summary>
        private InstrumentData _optionRoot;
        /// <summary>
        /// Cache data for the option currently in use. SelectDefaultExpiry, SelectDefaultStrike and
        /// UpdateCallPuts read it to restore the previous expiry, strike and call/put after a root
        /// change.
        /// </summary>
        private IOptionInfo _optionInfo;

        public const string PropertyNameSpecificOption = "SpecificOption";
        public const string PropertyNameWaiting = "Waiting";

        public event EventHandler UserChangedTradeDetails;

        /// <summary>
        /// True only while SetSpecificOption writes into the trade logics, so SelectInstrument
        /// calls that echo back from those writes are ignored.
        /// </summary>
        private bool _suppressInstrumentUpdates;
        /// <summary>
        /// Set when the root was reached through an underlying. SelectDefaultExpiry then picks an
        /// expiry that has options on this underlying. SetSpecificOption clears it once a specific
        /// option is set.
        /// </summary>
        private InstrumentData _targetUnderlying;
        /// <summary>
        /// True from BeginChangeOption until the first EndChangeOption, so each BeginChanges on the
        /// trade logics is matched by exactly one EndChanges.
        /// </summary>
        private bool _isChangingOption;
        private void RaiseUserChangedTradeDetails()
        {
            UserChangedTradeDetails.SafeInvoke(this, EventArgs.Empty);
        }

        public event EventHandler<UserMessageEventArgs> DisplayUserMessage;

        /// <summary>
        /// Uses the blocking Invoke rather than BeginInvoke, so the message handlers finish on the
        /// UI thread before the caller goes on.
        /// </summary>
        private void RaiseDisplayUserMessage(UserMessageEventArgs args)
        {
            if (_synchronizeObject.InvokeRequired)
            {
                _synchronizeObject.Invoke(new Action<UserMessageEventArgs>(RaiseDisplayUserMessage), new object[] { args });
                return;
            }

            DisplayUserMessage.SafeInvoke<UserMessageEventArgs>(this, args);
        }

        /// <summary>
        /// Constructor for a single order trade logic. The cast on null picks the array overload
        /// and leaves the logic array null.
        /// </summary>
        public OptionSelectorViewModel(IClientInformation clientInformation,
            ITimeOutOptionCache optionCache, 
            IProvideInstrumentLookUp instrumentLookUp, 
            ISynchronizeInvoke synchronizeObject, 
            IProvideModuleProperties moduleProperties, 
            IOrderTradeLogic contractOptionOrderTradeLogic,
            ILastTradedPriceProvider priceProvider) 
            : this(clientInformation, optionCache, instrumentLookUp, synchronizeObject, moduleProperties,
                   (ContractOptionsTradeLogic[])null, contractOptionOrderTradeLogic, priceProvider)
        {
        }

        /// <summary>
        /// Stores the dependencies and creates the empty selection lists. It then subscribes to the
        /// cache, to module properties and to every trade logic, and Dispose removes each of these
        /// subscriptions.
        /// </summary>
        public OptionSelectorViewModel(IClientInformation clientInformation,
            ITimeOutOptionCache optionCache,
            IProvideInstrumentLookUp instrumentLookUp,
            ISynchronizeInvoke synchronizeObject,
            IProvideModuleProperties moduleProperties,
            ContractOptionsTradeLogic[] contractOptionTradeLogics,
            IOrderTradeLogic contractOptionOrderTradeLogic,
            ILastTradedPriceProvider priceProvider)
        {
            _clientInformation = clientInformation;
            _optionCache = optionCache;
            _instrumentLookUp = instrumentLookUp;
            _synchronizeObject = synchronizeObject;
            _moduleProperties = moduleProperties;
            _contractOptionTradeLogics = contractOptionTradeLogics;
            _contractOptionOrderTradeLogic = contractOptionOrderTradeLogic;
            _priceProvider = priceProvider;
            _expiries = new BindingList<ExpiryDate>();
            _strikes = new BindingList<StrikePrice>();
            _callPuts = new BindingList<PutCallType>();

            _optionCache.RequestTimedOut += RequestTimedOut;
            _optionCache.RootExpansionError += HandleOptionCacheRootExpansionError;
            _moduleProperties.PropertiesInitialized += ModulePropertiesInitialized;
            // A null logic array is treated as empty, both here and in Dispose.
            foreach (var logic in _contractOptionTradeLogics ?? new ContractOptionsTradeLogic[0])
                logic.PropertyChanged += OptionTradeLogicPropertyChanged;
            if (_contractOptionOrderTradeLogic != null)
                _contractOptionOrderTradeLogic.PropertyChanged += OptionTradeLogicPropertyChanged;
        }

        /// <summary>
        /// Detaches from the option cache, the module properties and the trade logics.
        /// </summary>
        public void Dispose()
        {
            _optionCache.RequestTimedOut -= RequestTimedOut;
            _optionCache.RootExpansionError -= HandleOptionCacheRootExpansionError;
            _moduleProperties.PropertiesInitialized -= ModulePropertiesInitialized;
            foreach (var logic in _contractOptionTradeLogics ?? new ContractOptionsTradeLogic[0])
                logic.PropertyChanged -= OptionTradeLogicPropertyChanged;
            if (_contractOptionOrderTradeLogic != null)
                _contractOptionOrderTradeLogic.PropertyChanged -= OptionTradeLogicPropertyChanged;
        }

        /// <summary>
        /// One handler serves both kinds of trade logic. The array kind is used as an ITradeLogic
        /// directly, while the order kind exposes its inner TradeLogic. Senders of any other type
        /// are ignored.
        /// </summary>
        private void OptionTradeLogicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Support for old ContractOptionsTradeLogic as well
            ITradeLogic optionTradeLogic = sender as ContractOptionsTradeLogic;
            if (optionTradeLogic == null)
            {
                ContractOptionsOrderTradeLogic contractOptionsOrderTradeLogic = sender as ContractOptionsOrderTradeLogic;
                if (contractOptionsOrderTradeLogic != null)
                    optionTradeLogic = contractOptionsOrderTradeLogic.TradeLogic;
            }

            if (optionTradeLogic == null)
                return;

            switch (e.PropertyName)
            {
                case "Account":
                    // Goes through the Account setter, which writes the same account id into every
                    // other attached logic that holds a different one.
                    Account = _clientInformation.GetAccount(optionTradeLogic.Account);
                    break;
                case "Instrument":
                    // An instrument set on a trade logic from outside resolves its root and cache
                    // data, then replaces the current specific option.
                    UpdateSpecificOption(optionTradeLogic.Instrument);
                    break;
            }
        }

        /// <summary>
        /// The instrument kinds this selector accepts: options, option roots and vanilla options,
        /// combined as flags.
        /// </summary>
        public Dalneza.Mits2.Communication.InstrumentTypes InstrumentTypes
        {
            get { return InstrumentTypes.Option | InstrumentTypes.OptionRoot | InstrumentTypes.VanillaOption; }
        }

        public IClientInformation ClientInformation { get { return _clientInformation; } }

        public string InstrumentDescription
        {
            get
            {
                // Empty string rather than null when no specific option is known.
                return this.SpecificOption != null ? this.SpecificOption.Description : String.Empty;
            }
        }

        /// <summary>
        /// For example, symbol "XYZ" and module name "Options" give "XYZ - Options". With no
        /// symbol, only the module name is returned.
        /// </summary>
        public string WindowCaption(string moduleDisplayName)
        {
            return (SpecificOption != null && !String.IsNullOrEmpty(SpecificOption.Symbol))
              ? SpecificOption.Symbol + " - " + moduleDisplayName : moduleDisplayName;
        }

        public BindingList<ExpiryDate> Expiries { get { return _expiries; } }

        public BindingList<StrikePrice> Strikes { get { return _strikes; } }

        public BindingList<PutCallType> CallPuts { get { return _callPuts; } }

        /// <summary>
        /// Read from the first array logic, otherwise from the order logic, otherwise
        /// InstrumentData.NoInstrument, so the getter never returns null on its own account.
        /// </summary>
        public InstrumentData SpecificOption
        {
            get
            {
                if (_contractOptionTradeLogics != null && _contractOptionTradeLogics.Length > 0)
                    return _contractOptionTradeLogics[0].Instrument;

                if (_contractOptionOrderTradeLogic != null)
                    return _contractOptionOrderTradeLogic.Instrument;

                return InstrumentData.NoInstrument;
            }
        }

        /// <summary>
        /// Returns null, not an empty string, when no valid underlying can be resolved.
        /// </summary>
        public string UnderlyingInstrumentDescription
        {
            get
            {
                InstrumentData underlyingInstrument = UnderlyingInstrument;
                return underlyingInstrument.IsValid
                    ? underlyingInstrument.Description
                    : null;
            }
        }

        public string UnderlyingInstrumentSymbol
        {
            get
            {
                InstrumentData underlyingInstrument = UnderlyingInstrument;
                return underlyingInstrument.IsValid
                    ? underlyingInstrument.Symbol
                    : null;
            }
        }

        /// <summary>
        /// Needs both the root and the cached option data, because the underlying is looked up by
        /// the option's underlying id together with the root's base instrument type.
        /// </summary>
        public InstrumentData UnderlyingInstrument
        {
            get
            {
                if (_optionRoot != null &&
                    _optionInfo != null)
                {
                    return GetUnderlying(_optionRoot, _optionInfo);
                }

                return InstrumentData.NoInstrument;
            }
        }

        /// <summary>
        /// Setting a different root opens a change bracket on the trade logics. That bracket is
        /// closed later by EndChangeOption, once a strike is chosen or a specific option is
        /// received.
        /// </summary>
        public InstrumentData OptionRootInstrument
        {
            get { return _optionRoot; }
            set
            {
                if (_optionRoot != value)
                {
                    BeginChangeOption();
                    
                    SetOptionRootInstrument(value, null);
                }
            }
        }

        /// <summary>
        /// The getter reads the account id from the first array logic, or else from the order
        /// logic, and maps it to an Account through the client information. It returns Account.None
        /// when no logic exists.
        /// </summary>
        public Account Account
        {
            get
            {
                if (_contractOptionTradeLogics != null && _contractOptionTradeLogics.Length > 0)
                    return _clientInformation.GetAccount(_contractOptionTradeLogics[0].Account);

                if (_contractOptionOrderTradeLogic != null)
                    return _clientInformation.GetAccount(_contractOptionOrderTradeLogic.Account);

                return Account.None;
            }
            set
            {
                // The comparison uses the current getter, so assigning the account that is already
                // selected does nothing, even if other logics hold different ids.
                if (Account != value)
                {
                    if (value == null)
                        value = Account.None;

                    // Set only when at least one logic actually received the new id. Only then is
                    // the id stored in module properties, and only then are Account change and
                    // user change raised.
                    bool hasChanged = false;

                    if (_contractOptionTradeLogics != null && _contractOptionTradeLogics.Length > 0)
                    {
                        foreach (var logic in _contractOptionTradeLogics)
                        {
                            if (logic.Account != value.AccountId)
                            {
                                logic.Account = value.AccountId;
                                hasChanged = true;
                            }
                        }
                    }

                    if (_contractOptionOrderTradeLogic != null && _contractOptionOrderTradeLogic.Account != value.AccountId)
                    {
                        _contractOptionOrderTradeLogic.Account = value.AccountId;
                        hasChanged = true;
                    }

                    if (hasChanged)
                    {
                        _moduleProperties.AccountId = value.AccountId;
                        OnPropertyChanged("Account");
                        RaiseUserChangedTradeDetails();
                    }
                }
            }
        }

        /// <summary>
        /// Stored only as a client id in module properties, where a null client is kept as -1. The
        /// setter raises no PropertyChanged of its own.
        /// </summary>
        public Client Client
        {
            get { return _clientInformation.GetClient(_moduleProperties.ClientId); }
            set
            {
                int newClientId = -1;

                if (value != null)
                    newClientId = value.ClientId;

                if (_moduleProperties.ClientId != newClientId)
                {
                    _moduleProperties.ClientId = newClientId;
                }
            }
        }

        /// <summary>
        /// Write-only. The same list is handed to every attached trade logic.
        /// </summary>
        public List<Account> AllocatedAccounts
        {
            set
            {
                if (_contractOptionTradeLogics != null && _contractOptionTradeLogics.Length > 0)
                {
                    foreach (ContractOptionsTradeLogic contractOptionsTradeLogic in _contractOptionTradeLogics)
                    {
                        contractOptionsTradeLogic.AllocatedAccounts = value;
                    }
                }

                if (_contractOptionOrderTradeLogic != null)
                    _contractOptionOrderTradeLogic.AllocatedAccounts = value;
            }
        }

        /// <summary>
        /// Selected expiry.
        /// Can be null if no options are matching the specified filters.
        /// </summary>
        public ExpiryDate SelectedExpiry
        {
            get { return _selectedExpiry; }
            // Assignments through the property count as user actions and raise
            // UserChangedTradeDetails. Internal code calls SetSelectedExpiry with false instead.
            set { SetSelectedExpiry(value, true); }
        }

        /// <summary>
        /// Selected strike.
        /// Can be null if no options are matching the specified filters.
        /// </summary>
        public StrikePrice SelectedStrike
        {
            get { return _selectedStrike; }
            set { SetSelectedStrike(value, true); }
        }

        /// <summary>
        /// Selected call/put.
        /// Can be null if no options are matching the specified filters.
        /// </summary>
        public PutCallType SelectedCallPut
        {
            get { return _selectedCallPut; }
            set { SetSelectedCallPut(value, true); }
        }

        /// <summary>
        /// True while either the expiry fetch or the at-the-money price request is still pending.
        /// </summary>
        public bool Waiting { get { return WaitingForOptionCache || WaitingForPrice; } }

        public event EventHandler<EventArgs> MruInstumentListUpdated;

        /// <summary>
        /// Only relays the event to subscribers. The list itself is not kept here.
        /// </summary>
        public void MruInstUpdated()
        {
          MruInstumentListUpdated.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Equality decides the work. An unchanged non-null expiry does nothing. Null staying null
        /// still calls UpdateStrikes, which clears the strikes and sends a null selection down the
        /// chain. A real change refreshes the strikes before raising the property change.
        /// </summary>
        private void SetSelectedExpiry(ExpiryDate value, bool isCalledByUser)
        {
            if ((_selectedExpiry != null && _selectedExpiry.Equals(value))
                || (_selectedExpiry == null && value == null))
            {
                // Nothing changed
                if (_selectedExpiry == null)
                    UpdateStrikes();
                return;
            }

            _selectedExpiry = value;
            UpdateStrikes();
            OnPropertyChanged("SelectedExpiry");

            if (isCalledByUser)
                RaiseUserChangedTradeDetails();
        }

        public const string PropertyNamePanelAccountCollapsed = "PanelAccountCollapsed";

        /// <summary>
        /// Stored in module properties, so it is read from and saved with the module's settings.
        /// </summary>
        public bool PanelAccountCollapsed
        {
            get { return _moduleProperties.PanelAccountCollapsed; }
            set
            {
                if (_moduleProperties.PanelAccountCollapsed == value)
                    return;
                _moduleProperties.PanelAccountCollapsed = value;
                OnPropertyChanged(PropertyNamePanelAccountCollapsed);
            }
        }

        public bool AllowPanelCollapse
        {
            get { return _allowPanelCollapse; }
            set
            {
                if (_allowPanelCollapse == value)
                    return;
                _allowPanelCollapse = value;
                OnPropertyChanged("AllowPanelCollapse");

            }
        }


        /// <summary>
        /// When the strike is unchanged, call/puts are rebuilt only if no option data exists or its
        /// type differs from the selection. SelectedStrike is still raised so bound controls
        /// resync. When the strike changes, UpdateCallPuts runs first so SelectedCallPut is valid
        /// before the specific option is looked up.
        /// </summary>
        private void SetSelectedStrike(StrikePrice value, bool isCalledByUser)
        {
            if ((_selectedStrike != null && _selectedStrike.Equals(value)) ||
                (_selectedStrike == null && value == null))
            {
                // nothing changed, update call puts in case options precence has changed
                if (_optionInfo == null || _optionInfo.PutCallType != SelectedCallPut)
                    UpdateCallPuts();
                OnPropertyChanged("SelectedStrike");
                return;
            }

            _selectedStrike = value;
            UpdateCallPuts();
            UpdateSpecificOption();
            OnPropertyChanged("SelectedStrike");

            if (isCalledByUser)
                RaiseUserChangedTradeDetails();
        }

        /// <summary>
        /// The same value still raises SelectedCallPut, so a control that displayed something else
        /// is pulled back to the stored value.
        /// </summary>
        private void SetSelectedCallPut(PutCallType value, bool isCalledByUser)
        {
            if (_selectedCallPut == value)
            {
                OnPropertyChanged("SelectedCallPut");
                return;
            }

            _selectedCallPut = value;
            UpdateSpecificOption();
            OnPropertyChanged("SelectedCallPut");

            if (isCalledByUser)
                RaiseUserChangedTradeDetails();
        }

        /// <summary>
        /// Runs once module properties are loaded and restores the saved option, root and account.
        /// </summary>
        private void ModulePropertiesInitialized(object sender, EventArgs e)
        {
            // Select option settings
            UpdateFromModuleProperties(true);
        }

        /// <summary>
        /// Takes its inputs from module properties. With no saved option but a saved root, it
        /// restores the root and any saved underlying. Otherwise, when updateSpecificOption is
        /// true, it restores the saved option. Either way, the account is taken from the saved id.
        /// </summary>
        public void UpdateFromModuleProperties(bool updateSpecificOption)
        {
            InstrumentData rootInstrument = null;
            InstrumentData underlyingUicInstrument = null;

            if (_moduleProperties.OptionInstrument == null && _moduleProperties.OptionRootInstrument != null)
            {
                rootInstrument = _moduleProperties.OptionRootInstrument;
                if (_moduleProperties.UnderlyingInstrument != null)
                {
                    underlyingUicInstrument = _moduleProperties.UnderlyingInstrument;
                }
            }
            else if (updateSpecificOption)
            {
                rootInstrument = _moduleProperties.OptionInstrument;
                // A saved option that is no longer tradable is replaced by a tradable option root
                // found from its underlying.
                if (rootInstrument != null && !rootInstrument.IsTradable)
                {
                    rootInstrument = ContractOptionsHelper.GetTradableOptionRootFromUnderlying(_instrumentLookUp.InstrumentHandler, rootInstrument);
                }
            }

            // Select account
            var account = _clientInformation.GetAccount(_moduleProperties.AccountId);

            // Note: root instrument is null for worksapces saved by old versions
            if (rootInstrument != null && rootInstrument.IsValid && rootInstrument.IsTradable)
            {
                // A suitable account is looked up for the restored root, starting from the saved
                // account.
                account = ContractOptionsUtils.GetSuitableAccount(_clientInformation, rootInstrument, account);
                if (underlyingUicInstrument != null)
                {
                    SelectInstrument(rootInstrument, underlyingUicInstrument);

                }
                else
                {
                    SelectInstrument(rootInstrument);
                }
            }

            // Account.None is never assigned, so an unknown saved account leaves the current
            // account in place.
            if (account != Account.None)
            {
                this.Account = account;
            }
        }

        /// <summary>
        /// A null root clears every list through ResetLoadedData. Otherwise the cache is asked for
        /// the root's expiries, with ReceiveExpiries as the callback.
        /// </summary>
        private void UpdateExpiries()
        {
            if (OptionRootInstrument == null)
            {
                ResetLoadedData();
                return;
            }

            WaitingForOptionCache = true;
            bool hasExpiries = _optionCache.GetExpiryDates(OptionRootInstrument.OptionRootId, true, ReceiveExpiries);

            // When the cache call reports no expiries, waiting is cleared at once, and clearing it
            // runs ReportAnyErrors.
            if (!hasExpiries)
            {
                WaitingForOptionCache = false;
            }
        }

        /// <summary>
        /// Marshals to the UI thread with BeginInvoke. A null list is handled as empty. The
        /// expiries are sorted before they are added, so Expiries stays in the order given by
        /// ExpiryDate sorting.
        /// </summary>
        private void ReceiveExpiries(IEnumerable<OptionExpiryDate> expiries)
        {
            if (_synchronizeObject.InvokeRequired)
            {
                _synchronizeObject.BeginInvoke(new Action<IEnumerable<OptionExpiryDate>>(ReceiveExpiries), new object[] { expiries });
                return;
            }

            using (new DeferBindingListUpdates<ExpiryDate>(Expiries))
            {
                Expiries.Clear();

                if (expiries != null)
                {
                    List<ExpiryDate> expiryDates = new List<ExpiryDate>();
                    foreach (OptionExpiryDate date in expiries)
                    {
                        expiryDates.Add(GetExpiryDate(date));
                    }
                    expiryDates.Sort();

                    foreach (ExpiryDate date in expiryDates)
                    {
                        Expiries.Add(date);
                    }
                }
            }
            // The default expiry is selected only after the list is complete, so Contains and
            // index lookups in SelectDefaultExpiry see the new entries.
            OnPropertyChanged("Expiries");
            SelectDefaultExpiry();

            // Cleared last, so the error check that runs when waiting ends sees the new selection
            // and strike list.
            WaitingForOptionCache = false;
        }

        /// <summary>
        /// Pairs the display text, which includes the days to expiry, with the raw cache date that
        /// later strike lookups use.
        /// </summary>
        private static ExpiryDate GetExpiryDate(OptionExpiryDate date)
        {
            return new ExpiryDate(date.GetDisplayDateWithDaysToExpiry(),
                                  date);
        }

        /// <summary>
        /// Three cases, in order. With a target underlying and a valid root, it picks the first
        /// expiry that has an option on that underlying. With earlier option data, it restores that
        /// expiry or a nearby one. Otherwise it picks the first entry.
        /// </summary>
        private void SelectDefaultExpiry()
        {
            if (_targetUnderlying != null &&
                OptionRootInstrument != null &&
                OptionRootInstrument.IsValid)
            {
                // Select nearest expiry with the given underlying uic
                IList<OptionExpiryDate> optionExpiries = GetExpiriesForUnderlying();
                // An empty result selects null, which in turn clears the strikes.
                SetSelectedExpiry((optionExpiries.Count == 0) ? null : GetExpiryDate(optionExpiries[0]), false);
            }
            else if (_optionInfo != null)
            {
                ExpiryDate date = GetExpiryDate(_optionInfo.Expiry);
                // Relies on ExpiryDate equality matching a freshly built ExpiryDate against a list
                // entry.
                if (Expiries.Contains(date))
                {
                    SetSelectedExpiry(date, false);
                    UpdateStrikes();
                }
                else
                {
                    // Picks the first later expiry. With expiries Mar, Jun and Sep, a previous May
                    // option selects Jun, and a previous Dec option finds nothing later, so it
                    // falls back to Sep.
                    bool selected = false;
                    foreach (ExpiryDate expiryDate in Expiries)
                    {
                        int result = expiryDate.CompareTo(date);
                        if (result > 0)
                        {
                            SetSelectedExpiry(expiryDate, false);
                            selected = true;
                            break;
                        }
                    }
                    if (!selected)
                    {
                        // This option was after the last one, now just select the last one
                        SetSelectedExpiry((Expiries.Count == 0) ? null : Expiries[Expiries.Count - 1], false);
                    }
                }
            }
            else
            {
                SetSelectedExpiry((Expiries.Count == 0) ? null : Expiries[0], false);
            }
        }

        /// <summary>
        /// Set by a cache timeout or a root expansion error, and cleared by ResetAnyErrors whenever
        /// a new wait starts.
        /// </summary>
        private bool HasExpansionError { get; set; }

        /// <summary>
        /// Runs when waiting ends. An expansion failure takes priority. Otherwise a valid root with
        /// no expiry selected, or no strikes, shows the no-tradable-options warning.
        /// </summary>
        private void ReportAnyErrors()
        {
            if (HasExpansionError)
            {
                RaiseDisplayUserMessage(new UserMessageEventArgs(Strings.RootExpansionFailure, StatusIcon.Warning));
            }
            else if (OptionRootInstrument != null && OptionRootInstrument.IsValid)
            {
                if (SelectedExpiry == null ||
                    Strikes.Count == 0)
                {
                    RaiseDisplayUserMessage(new UserMessageEventArgs(Strings.NoTradableOptions, StatusIcon.Warning));
                }
            }
        }

        /// <summary>
        /// Clears the flag and any shown message, so a new fetch starts with no warning displayed.
        /// </summary>
        private void ResetAnyErrors()
        {
            HasExpansionError = false;
            RaiseDisplayUserMessage(UserMessageEventArgs.NoMessage);
        }

        /// <summary>
        /// Uses the cache calls that take no callback and reads each expiry's options in turn,
        /// keeping the expiries where at least one option has the target underlying. The sort means
        /// index 0 is the first matching expiry in date order.
        /// </summary>
        private IList<OptionExpiryDate> GetExpiriesForUnderlying()
        {
            List<OptionExpiryDate> expiriesMatching = new List<OptionExpiryDate>();
            IEnumerable<OptionExpiryDate> optionExpiries = _optionCache.GetExpiryDates(OptionRootInstrument.OptionRootId, true);
            foreach (OptionExpiryDate optionExpiry in optionExpiries)
            {
                IEnumerable<IOptionInfo> options = _optionCache.GetOptionsWithExpiry(OptionRootInstrument.OptionRootId, optionExpiry, true);
                if (ContainsUnderlyingOption(options, _targetUnderlying.Uic))
                {
                    expiriesMatching.Add(optionExpiry);
                }
            }
            expiriesMatching.Sort();
            return expiriesMatching;
        }

        /// <summary>
        /// Returns false for an empty sequence.
        /// </summary>
        private static bool ContainsUnderlyingOption(IEnumerable<IOptionInfo> options, int underlyingUic)
        {
            foreach (IOptionInfo optionInfo in options)
            {
                if (optionInfo.UnderlyingUic == underlyingUic)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With no root or expiry it passes an empty list, so the strikes are cleared and the
        /// strike selection goes to null.
        /// </summary>
        private void UpdateStrikes()
        {
            if (OptionRootInstrument == null || SelectedExpiry == null)
            {
                ReceiveOptionsWithExpiry(new List<IOptionInfo>());
                return;
            }

            IEnumerable<IOptionInfo> optionsWithExpiry = _optionCache.GetOptionsWithExpiry(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, true);
            ReceiveOptionsWithExpiry(optionsWithExpiry);
        }

        /// <summary>
        /// Marshals to the UI thread. The strike list is rebuilt from the distinct strikes, sorted,
        /// and then a default strike is chosen from the same option data.
        /// </summary>
        private void ReceiveOptionsWithExpiry(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            if (_synchronizeObject.InvokeRequired)
            {
                _synchronizeObject.BeginInvoke(new Action<IEnumerable<IOptionInfo>>(ReceiveOptionsWithExpiry), new object[] { optionsWithExpiry });
                return;
            }

            Strikes.RaiseListChangedEvents = false;

            using (new DeferBindingListUpdates<StrikePrice>(Strikes))
            {
                Strikes.Clear();

                if (optionsWithExpiry != null)
                {
                    IEnumerable<StrikePrice> strikePrices = GetUniqueStrikes(optionsWithExpiry);
                    List<StrikePrice> strikePrices2 = new List<StrikePrice>(strikePrices);
                    strikePrices2.Sort();
                    foreach (StrikePrice strikePrice in strikePrices2)
                    {
                        Strikes.Add(strikePrice);
                    }
                }
            }
            OnPropertyChanged("Strikes");
            SelectDefaultStrike(optionsWithExpiry);
        }

        /// <summary>
        /// Due to the underlying instruments nondeterministic resolving algorithms
        /// two identical options can different underlyings attached.
        /// This is for instance true for gold that can be either GC or GCD work 
        /// </summary>
        private IEnumerable<StrikePrice> GetUniqueStrikes(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            // Keyed by display text, so a later option with the same display strike overwrites the
            // earlier entry and its underlying. For example, two 1500 options with different
            // underlyings yield one strike that carries the second underlying.
            Dictionary<string, StrikePrice> strikesDictionary = new Dictionary<string, StrikePrice>();
            foreach (IOptionInfo optionInfo in optionsWithExpiry)
            {
                InstrumentData underlying = GetUnderlying(OptionRootInstrument, optionInfo);
                StrikePrice strike = new StrikePrice(optionInfo.Strike, underlying);

                // If this strike already exists it will be replaced.
                // That should not happen except for a wild guess the Options will be ordered by underlying as their primary key.
                strikesDictionary[strike.DisplayStrike] = strike; 
            }

            return strikesDictionary.Values; 
        }

        /// <summary>
        /// Every path ends the change bracket. On the price path this happens only when the price
        /// callback arrives.
        /// </summary>
        private void SelectDefaultStrike(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            if (Strikes.Count == 0)
            {
                SetSelectedStrike(null, false);
                EndChangeOption();
            }
            else if (Strikes.Count == 1)
            {
                SetSelectedStrike(Strikes[0], false);
                EndChangeOption();
            }
            else
            {
                // Restores the strike of the previous option, built with its own underlying so
                // that equality with list entries can succeed. If it is absent, the nearest strike
                // is chosen instead.
                if (_optionInfo != null && OptionRootInstrument != null)
                {
                    // This options that we requested has now been cached
                    InstrumentData underlying = _instrumentLookUp.InstrumentHandler.GetInstrument(_optionInfo.UnderlyingUic, OptionRootInstrument.BaseInstrumentType);
                    StrikePrice strikePrice = new StrikePrice(_optionInfo.Strike, underlying);
                    if (Strikes.Contains(strikePrice))
                    {
                        // This option was in the list, select it, or else select atTheMoney or something around there
                        SetSelectedStrike(strikePrice, false);
                        UpdateSpecificOption();
                    }
                    else
                    {
                        SelectNearestStrike(strikePrice);
                    }
                    EndChangeOption();
                }
                else
                {
                    // its ok to send in null here
                    RequestAtTheMoneyValue(optionsWithExpiry.FirstOrDefault(), atTheMoneyValue =>
                    {
                        if (!double.IsNaN(atTheMoneyValue))
                        {
                            StrikePrice strikePrice = new StrikePrice(atTheMoneyValue, null);
                            SelectNearestStrike(strikePrice);
                        }
                        else
                        {
                            SetSelectedStrike(Strikes[Strikes.Count / 2], false);
                        }
                        EndChangeOption();
                    });
                }
            }
        }

        /// <summary>
        /// Treats Strikes as ascending by RawStrike. It takes the first strike at or above the
        /// target and compares it with the one before. With strikes 90, 100, 110 and target 104:
        /// 110 is found, 100 precedes it, and |110-104|=6 is not below |100-104|=4, so 100 wins. A
        /// target of 120 gives 110, the last strike, and a target of 80 gives 90.
        /// </summary>
        private void SelectNearestStrike(StrikePrice targetStrike)
        {
            // ensuring this does not break if we get an empty strike list
            var strike = Strikes.FirstOrDefault(strikePrice => strikePrice.RawStrike >= targetStrike.RawStrike) ?? null;
            // no strike at or above the target: select a default strike instead of failing
            if (strike != null)
            {
                int index = Strikes.IndexOf(strike);
                if (index > 0)
                {
                    strike = NearestStrike(strike, Strikes[index - 1], targetStrike);
                }
            }
            else
            {
                strike = Strikes.Count == 0 ? null : Strikes.Last();
            }
            SetSelectedStrike(strike, false);
        }

        private void RequestAtTheMoneyValue(IOptionInfo optionInfo, Action<double> callback)
        {
            // Set before the request, so Waiting becomes true, and cleared inside the callback
            // after the selection has run.
            WaitingForPrice = true;

            // Falls back to the id of Account.None when no account is available.
            string accountId = Account != null ? Account.AccountId : Account.None.AccountId;

            InstrumentData underlying = GetUnderlying(OptionRootInstrument, optionInfo);

            _priceProvider.RequestPrice(accountId, underlying, 0, price =>
                                                                      {
                                                                          callback(price);
                                                                          WaitingForPrice = false;
                                                                      });
        }

        /// <summary>
        /// A null argument yields the other one. On equal distance, strikeTwo (the lower strike in
        /// SelectNearestStrike) is returned, because the comparison is strict.
        /// </summary>
        private static StrikePrice NearestStrike(StrikePrice strikeOne, StrikePrice strikeTwo, StrikePrice existingStrike)
        {
            if (strikeOne == null)
                return strikeTwo;
            if (strikeTwo == null)
                return strikeOne;

            if (Math.Abs(strikeOne.RawStrike - existingStrike.RawStrike) < Math.Abs(strikeTwo.RawStrike - existingStrike.RawStrike))
            {
                return strikeOne;
            }
            return strikeTwo;
        }

        /// <summary>
        /// Looks up the call and the put for the selected root, expiry and strike, and lists only
        /// the tradable ones, in the order Call then Put. A current selection that is still
        /// tradable is remembered before the list is rebuilt.
        /// </summary>
        private void UpdateCallPuts()
        {
            IOptionInfo callInfo = null;
            IOptionInfo putInfo = null;
            BindingList<PutCallType> newCallPuts = new BindingList<PutCallType>();
            var selectedCallPut = PutCallType.Undefined;

            // If not all options are selected - get info about the received callput options
            if (OptionRootInstrument != null &&
                SelectedExpiry != null &&
                SelectedStrike != null)
            {
                callInfo = _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, SelectedStrike.RawStrike, PutCallType.Call);
                putInfo = _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, SelectedStrike.RawStrike, PutCallType.Put);

                if (callInfo != null && callInfo.Tradable)
                {
                    newCallPuts.Add(PutCallType.Call);
                    if (SelectedCallPut == PutCallType.Call)
                        selectedCallPut = SelectedCallPut;
                }

                if (putInfo != null && putInfo.Tradable)
                {
                    newCallPuts.Add(PutCallType.Put);
                    if (SelectedCallPut == PutCallType.Put)
                        selectedCallPut = SelectedCallPut;
                }
            }

            using (new DeferBindingListUpdates<PutCallType>(CallPuts))
            {
                // Rebuilt only when the count differs, or when a single entry differs. Two-entry
                // lists are always Call and Put, so they count as equal. The selection field is
                // reset directly, without an event, so the SetSelectedCallPut call below registers
                // as a change.
                if (newCallPuts.Count != _callPuts.Count ||
                    (newCallPuts.Count == 1 && _callPuts.Count == 1 && newCallPuts[0] != _callPuts[0]))
                {
                    CallPuts.Clear();
                    _selectedCallPut = PutCallType.Undefined;
                    foreach (PutCallType callPut in newCallPuts)
                    {
                        CallPuts.Add(callPut);
                    }
                    OnPropertyChanged("CallPuts");
                }
            }

            // Priority: the previous option's type if it is tradable and listed, then the
            // still-valid user choice, then Call, then Put, else Undefined. For example, with
            // [Call, Put] and Put selected, moving to a strike where only the call is tradable
            // yields [Call] and selects Call.
            if (_optionInfo != null
                && _optionInfo.PutCallType != PutCallType.Undefined
                && _optionInfo.Tradable 
                && _callPuts.Contains(_optionInfo.PutCallType))
            {
                SetSelectedCallPut(_optionInfo.PutCallType, false);
            }
            else if (selectedCallPut != PutCallType.Undefined)
            {
                SetSelectedCallPut(selectedCallPut, false);
            }
            else if (callInfo != null && callInfo.Tradable)
            {
                SetSelectedCallPut(PutCallType.Call, false);
            }
            else if (putInfo != null && putInfo.Tradable)
            {
                SetSelectedCallPut(PutCallType.Put, false);
            }
            else
            {
                SetSelectedCallPut(PutCallType.Undefined, false);
            }
        }

        /// <summary>
        /// The error flag is set before waiting is cleared, so the ending wait reports the
        /// expansion failure. All loaded lists are then emptied.
        /// </summary>
        private void RequestTimedOut(object sender, EventArgs eventArgs)
        {
            HasExpansionError = true;
            WaitingForOptionCache = false;
            ResetLoadedData();
        }

        /// <summary>
        /// Sends an empty expiry list through the normal receive path, so strikes, call/puts and
        /// the specific option are cleared by the chain.
        /// </summary>
        private void ResetLoadedData()
        {
            ReceiveExpiries(new List<OptionExpiryDate>());
        }

        /// <summary>
        /// Used for an option instrument received from outside. It resolves the option's root and
        /// cache data, then closes any open change bracket. Invalid or null data clears the
        /// specific option.
        /// </summary>
        private void UpdateSpecificOption(InstrumentData data)
        {
            if (data != null && data.IsValid)
            {
                InstrumentData optionRootInstrument = GetOptionRoot(data);
                IOptionInfo optionInfo = _optionCache.GetOption(data.OptionRootId, data.Uic);
                ReceiveSpecificOption(optionRootInstrument, optionInfo, EndChangeOption);
            }
            else
            {
                SetSpecificOption(null, null);
            }
        }

        /// <summary>
        /// If any of root, expiry or strike is missing, the specific option becomes null. Otherwise
        /// the cache is asked for the option matching all four selections.
        /// </summary>
        private void UpdateSpecificOption()
        {
            if (OptionRootInstrument == null ||
                SelectedExpiry == null ||
                SelectedStrike == null)
            {
                ReceiveSpecificOption(null, null, EndChangeOption);
                return;
            }

            IOptionInfo optionInfo = _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, SelectedStrike.RawStrike, SelectedCallPut);

            ReceiveSpecificOption(OptionRootInstrument, optionInfo, EndChangeOption);
        }

        /// <summary>
        /// Marshals to the UI thread. Missing cache data gives a null option. The callback runs
        /// only after the option has been written into the logics.
        /// </summary>
        private void ReceiveSpecificOption(InstrumentData optionRootInstrument, IOptionInfo optionInfo, Action setOptionCallback)
        {
            if (_synchronizeObject.InvokeRequired)
            {
                _synchronizeObject.BeginInvoke(new Action<InstrumentData, IOptionInfo, Action>(ReceiveSpecificOption), 
                    new object[] { optionRootInstrument, optionInfo, setOptionCallback });
                return;
            }

            InstrumentData option = optionInfo == null ? null : GetOption(optionRootInstrument, optionInfo);
            SetSpecificOption(option, optionInfo);
            setOptionCallback?.Invoke();
        }

        /// <summary>
        /// Writes the fields directly to avoid events while resetting. The expiry is cleared only
        /// for a non-null root, but the strike is always cleared. The expiry fetch then rebuilds
        /// every list, and UserChangedTradeDetails is raised even when no user action caused this.
        /// </summary>
        private void SetOptionRootInstrument(InstrumentData root, IOptionInfo optionInfo)
        {
            _optionRoot = root;
            _optionInfo = optionInfo;

            if (_optionInfo == null)
            {
                SetSpecificOption(null, null);
            }

            if (_optionRoot != null)
            {
                _selectedExpiry = null;
            }
            _selectedStrike = null;

            UpdateExpiries();

            OnPropertyChanged("OptionRootInstrument");

            RaiseUserChangedTradeDetails();
        }

        /// <summary>
        /// Turns off module property notifications and instrument echoes while writing into the
        /// logics. The finally block turns both back on, even if a logic throws.
        /// </summary>
        private void SetSpecificOption(InstrumentData data, IOptionInfo optionInfo)
        {
            bool instrumentChanged = false;

            try
            {
                _moduleProperties.NotifyUpdates = false;
                _suppressInstrumentUpdates = true;

                if (_contractOptionTradeLogics != null && _contractOptionTradeLogics.Length > 0)
                {
                    foreach (var logic in _contractOptionTradeLogics)
                    {
                        if (logic.Instrument != data)
                        {
                            logic.Instrument = data;
                            instrumentChanged = true;
                        }
                    }
                }

                if (_contractOptionOrderTradeLogic != null)
                {
                    if (_contractOptionOrderTradeLogic.Instrument != data)
                    {
                        _contractOptionOrderTradeLogic.Instrument = data;
                        instrumentChanged = true;
                    }
                }
            }
            finally
            {
                _moduleProperties.NotifyUpdates = true;
                _suppressInstrumentUpdates = false;
            }

            //if instrument was changed from the option selector and not broadcast
            if (instrumentChanged)
            {
                // Saved to module properties, and any underlying target is dropped because a
                // concrete option now defines the underlying.
                _moduleProperties.OptionInstrument = data;

                _targetUnderlying = null;
                
                //unspecified option received from MTF after option was changed
                if (_moduleProperties.OptionRootInstrument != null && 
                    _moduleProperties.OptionRootInstrument != this.OptionRootInstrument)
                {
                    SetOptionRootInstrument(_moduleProperties.OptionRootInstrument, optionInfo);
                }
                else
                {
                    //Specific option received from MTF, but this view is not valid because root can not be found
                    _optionInfo = optionInfo;   
                }
                
                OnPropertyChanged(PropertyNameSpecificOption);
            }
        }

        /// <summary>
        /// Delegates to the instrument handler.
        /// </summary>
        private InstrumentData GetOptionRoot(InstrumentData spesificOption)
        {
            return _instrumentLookUp.InstrumentHandler.GetOptionRoot(spesificOption);
        }

        /// <summary>
        /// Looks up the option by the root's option root id, the option's id and the root's type.
        /// </summary>
        private InstrumentData GetOption(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            return _instrumentLookUp.InstrumentHandler.GetInstrumentOrOptionRoot(optionRoot.OptionRootId, optionInfo.Uic, optionRoot.Type);
        }

        /// <summary>
        /// Looks up the underlying by the option's underlying id and the root's base instrument
        /// type.
        /// </summary>
        private InstrumentData GetUnderlying(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            return _instrumentLookUp.InstrumentHandler.GetInstrument(optionInfo.UnderlyingUic, optionRoot.BaseInstrumentType);
        }

        /// <summary>
        /// Array logics are indexed directly. Without them, only index 0 maps to the order logic's
        /// inner trade logic. For example, two array logics answer indices 0 and 1, and index 2
        /// returns null.
        /// </summary>
        public IValidator Validator(int index)
        {
            if (index < 0)
            {
                return null;
            }

            if (_contractOptionTradeLogics != null && index < _contractOptionTradeLogics.Length)
            {
                return _contractOptionTradeLogics[index];
            }

            if (index == 0 && _contractOptionOrderTradeLogic != null)
            {
                return _contractOptionOrderTradeLogic.TradeLogic;
            }

            return null;
        }

        /// <summary>
        /// Method which is used to externally manage the current instrument. Used when receiving reference to the selected instrument from MTF.
        /// </summary>
        public void SelectInstrument(InstrumentData instrumentData)
        {
            // Ignores updates that come from this class's own writes inside SetSpecificOption.
            if (_suppressInstrumentUpdates)
                return;// discard unnecesseary updates

            // Null or invalid input clears the root through the two-argument overload.
            if (instrumentData == null || !instrumentData.IsValid)
            {
                SelectInstrument(null, null);
                return;
            }

            // For an option, the specific option and its cache data are set first, then the expiry
            // list is reselected around that option.
            if (instrumentData.IsOption)
            {
                UpdateSpecificOption(instrumentData);
                SelectDefaultExpiry();
                return;
            }

            if (instrumentData.IsOptionRoot)
            {
                OptionRootInstrument = instrumentData;

                return;
            }

            // An instrument that lists option roots counts as an underlying. Its root is looked
            // up, and the instrument becomes the target for expiry selection. Instruments of any
            // other kind are ignored.
            if (instrumentData.OptionRootIds != null && instrumentData.OptionRootIds.Count > 0)
            {
                InstrumentData optionRoot = ContractOptionsHelper.GetOptionRootFromUnderlying(_instrumentLookUp.InstrumentHandler, instrumentData);
                if (optionRoot != null && optionRoot.IsValid)
                    SelectInstrument(optionRoot, instrumentData); 
                return;
            }
        }

        private void SelectInstrument(InstrumentData optionRoot, InstrumentData underlying)
        {
            // When the root stays the same, the setter does not refetch expiries. So a changed
            // target underlying has to reselect the expiry explicitly.
            var updateExpiry = OptionRootInstrument == optionRoot && _targetUnderlying != underlying;
            _targetUnderlying = underlying;
            OptionRootInstrument = optionRoot;
            if (updateExpiry)
            {
                SelectDefaultExpiry();
            }
        }

        /// <summary>
        /// Feeds the current expiries back through ReceiveExpiries, so the default-selection chain
        /// runs again without asking the cache for expiries.
        /// </summary>
        public void RefreshData()
        {
            // Re-triggers data fetching
            List<OptionExpiryDate> expirys = new List<OptionExpiryDate>();
            foreach (ExpiryDate date in Expiries)
            {
                expirys.Add(date.OptionDate);
            }
            ReceiveExpiries(expirys);
        }

        private void HandleOptionCacheRootExpansionError(object sender, OptionRootExpansionErrorEventArgs eventArgs)
        {
            // Reacts only to errors for the current valid root's id. Errors for other roots are
            // ignored.
            if (_optionRoot != null &&
                _optionRoot.IsValid &&
                _optionRoot.OptionRootId == eventArgs.OptionRootId)
            {
                HasExpansionError = true;
                WaitingForOptionCache = false;
                ResetLoadedData();
            }
        }

        /// <summary>
        /// Opens a bracket on every trade logic. Only EndChangeOption closes it.
        /// </summary>
        private void BeginChangeOption()
        {
            _isChangingOption = true;

            if (_contractOptionTradeLogics != null)
            {
                foreach (var logic in _contractOptionTradeLogics)
                {
                    logic.BeginChanges();
                }
            }

            if (_contractOptionOrderTradeLogic != null && _contractOptionOrderTradeLogic.TradeLogic != null)
            {
                _contractOptionOrderTradeLogic.TradeLogic.BeginChanges();
            }
        }

        /// <summary>
        /// Does nothing unless a change is open. Clearing the cache wait here also runs
        /// ReportAnyErrors.
        /// </summary>
        private void EndChangeOption()
        {
            if (_isChangingOption)
            {
                _isChangingOption = false;

                WaitingForOptionCache = false;

                if (_contractOptionTradeLogics != null)
                {
                    foreach (var logic in _contractOptionTradeLogics)
                    {
                        logic.EndChanges();
                    }
                }

                if (_contractOptionOrderTradeLogic != null && _contractOptionOrderTradeLogic.TradeLogic != null)
                {
                    _contractOptionOrderTradeLogic.TradeLogic.EndChanges();
                }
            }
        }

        /// <summary>
        /// Reacts only to real transitions. Starting a wait clears errors and messages, and ending
        /// one reports any error. Both raise Waiting.
        /// </summary>
        public bool WaitingForOptionCache
        {
            get { return _waitingForOptionCache; }
            set
            {
                if (_waitingForOptionCache == value)
                    return;

                _waitingForOptionCache = value;

                OnPropertyChanged(PropertyNameWaiting);

                if (_waitingForOptionCache)
                {
                    ResetAnyErrors();
                }
                else
                {
                    ReportAnyErrors();
                }
            }
        }

        /// <summary>
        /// The flag is read and written under the lock. The Waiting change is raised after the lock
        /// is released, on whatever thread set the flag, which can be the price callback's thread.
        /// </summary>
        private bool WaitingForPrice
        {
            get { lock (_waitingForPriceLock) { return _waitingForPrice; } }
            set
            {
                lock (_waitingForPriceLock)
                {
                    if (_waitingForPrice == value)
                        return;
                    _waitingForPrice = value;
                }

                OnPropertyChanged(PropertyNameWaiting);
            }
        }
    }
}
