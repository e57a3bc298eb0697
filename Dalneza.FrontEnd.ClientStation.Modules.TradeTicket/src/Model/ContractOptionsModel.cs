/*
 * Presents bindable lists of expiries, strikes and put/call sides for an option root, and turns
 * the user's picks into a specific option that is handed to the provider. A root change starts an
 * asynchronous expiry load from the option cache. The result is marshalled to the UI thread, and
 * from there the selections cascade: the expiry setter rebuilds strikes, the strike setter
 * rebuilds the put/call list, and each strike or side change resolves the specific option and
 * passes it to _provider.TrySetOption. _optionInfo, _targetUnderlying and the two waiting flags
 * are shared across the steps and steer which defaults are picked. Callbacks from the cache and
 * the price provider are dropped once Dispose has set _isDisposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using LastTradedPriceProvider = Dalneza.FrontEnd.ClientStation.PriceManager.LastTradedPriceProvider;
using ILastTradedPriceProvider = Dalneza.FrontEnd.ClientStation.PriceManager.ILastTradedPriceProvider;

namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    /// <summary>
    /// Callers must call Dispose to detach the three event handlers that the constructor attaches
    /// to the provider and the option cache.
    /// </summary>
    public class ContractOptionsModel : NotifyPropertyChangedBase, IContractOptionsModel
    {
        /// <summary>
        /// Read only by IsEnabledFromState, which ANDs it with the root's InstrumentTypes bits.
        /// </summary>
        private const int EnabledInstrumentTypesMask = 0x40050;

        private readonly IContractOptionsProvider _provider;
        private readonly BindingList<ExpiryDate> _expiries = new BindingList<ExpiryDate>();
        private readonly BindingList<StrikePrice> _strikes = new BindingList<StrikePrice>();
        private readonly BindingList<PutCallType> _callPuts = new BindingList<PutCallType>();
        private readonly ISynchronizeInvoke _synchronizeInvoke;
        private readonly ITimeOutOptionCache _optionCache;
        private readonly IProvideInstrumentLookUp _instrumentLookUp;
        private readonly ILastTradedPriceProvider _priceProvider;
        private ExpiryDate _selectedExpiry;
        private StrikePrice _selectedStrike;
        private PutCallType _selectedCallPut;
        /// <summary>
        /// Set while an expiry request to the option cache is outstanding; clearing it runs
        /// ValidateModel.
        /// </summary>
        private bool _waitingForOptionCache;
        /// <summary>
        /// Set while an at-the-money price request is outstanding; it is read and written under
        /// _waitingForPriceLock.
        /// </summary>
        private bool _waitingForPrice;
        private readonly object _waitingForPriceLock = new object();
        /// <summary>
        /// The current root and the option info of the option being shown; the info steers default
        /// expiry, strike and side choices.
        /// </summary>
        private InstrumentData _optionRoot;
        private IOptionInfo _optionInfo;
        /// <summary>
        /// True only while TrySetOption runs, so provider notifications raised during that call are
        /// not fed back into SelectInstrument.
        /// </summary>
        private bool _suppressInstrumentUpdates;
        /// <summary>
        /// Volatile because callbacks from the cache or price provider may test it on another
        /// thread after Dispose.
        /// </summary>
        private volatile bool _isDisposed;
        /// <summary>
        /// Underlying chosen with a new root; while it is set and the root is valid, the default
        /// expiry is the earliest expiry that has an option on this underlying.
        /// </summary>
        private InstrumentData _targetUnderlying;

        /// <summary>
        /// Rejects any null collaborator with ArgumentNullException before wiring the handlers that
        /// Dispose later removes.
        /// </summary>
        public ContractOptionsModel(
            IContractOptionsProvider provider,
            ISynchronizeInvoke synchronizeObject,
            ITimeOutOptionCache optionCache,
            IProvideInstrumentLookUp instrumentLookUp,
            ILastTradedPriceProvider priceProvider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (synchronizeObject == null)
            {
                throw new ArgumentNullException("synchronizeObject");
            }
            if (optionCache == null)
            {
                throw new ArgumentNullException("optionCache");
            }
            if (instrumentLookUp == null)
            {
                throw new ArgumentNullException("instrumentLookUp");
            }
            if (priceProvider == null)
            {
                throw new ArgumentNullException("priceProvider");
            }

            _provider = provider;
            _synchronizeInvoke = synchronizeObject;
            _optionCache = optionCache;
            _instrumentLookUp = instrumentLookUp;
            _priceProvider = priceProvider;
            _provider.PropertyChanged += ProviderPropertyChanged;
            _optionCache.RequestTimedOut += RequestTimedOut;
            _optionCache.RootExpansionError += HandleOptionCacheRootExpansionError;
        }

        /// <summary>
        /// Builds the default collaborators from the shell's services and passes synchronizeInvoke
        /// to both the model and the price provider.
        /// </summary>
        public ContractOptionsModel(
            IContractOptionsProvider provider,
            ISynchronizeInvoke synchronizeInvoke,
            IShell shell)
            : this(
                provider,
                synchronizeInvoke,
                new TimeOutOptionCache(shell.Services.GetService<IOptionCache>()),
                new DefaultInstrumentLookUp(),
                new LastTradedPriceProvider(shell.Services, synchronizeInvoke))
        {
        }

        /// <summary>
        /// Maps provider notifications onto the model; names not listed here are ignored.
        /// </summary>
        private void ProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "OptionRootInstrument":
                    // Set before the root assignment, because the expiry load that the assignment
                    // starts reads it when choosing the default expiry.
                    _targetUnderlying = _provider.InitialUnderlyingInstrument;
                    OptionRootInstrument = _provider.OptionRootInstrument;
                    break;
                case "SpecificOptionInstrument":
                    SelectInstrument(_provider.SpecificOptionInstrument);
                    break;
                case "Instrument":
                    OnPropertyChanged("Instrument");
                    break;
            }
        }

        public BindingList<ExpiryDate> Expiries
        {
            get
            {
                return _expiries;
            }
        }

        public BindingList<StrikePrice> Strikes
        {
            get
            {
                return _strikes;
            }
        }

        public BindingList<PutCallType> CallPuts
        {
            get
            {
                return _callPuts;
            }
        }

        /// <summary>
        /// Not cached here; the provider holds the option accepted by TrySetOption.
        /// </summary>
        public InstrumentData SpecificOption
        {
            get
            {
                return _provider.Instrument;
            }
        }

        /// <summary>
        /// Resolved fresh on each read from the current option's UnderlyingUic; NoInstrument when
        /// there is no root or no option info.
        /// </summary>
        public InstrumentData UnderlyingInstrument
        {
            get
            {
                if (_optionRoot != null && _optionInfo != null)
                {
                    return GetUnderlying(_optionRoot, _optionInfo);
                }

                return InstrumentData.NoInstrument;
            }
        }

        public InstrumentData OptionRootInstrument
        {
            get
            {
                return _optionRoot;
            }

            set
            {
                // Reference comparison, so assigning the same root again does not reload expiries
                // or call BeginChangeOption.
                if (_optionRoot == value)
                {
                    return;
                }

                // The provider's change bracket opens only here; EndChangeOption is called on the
                // later completion paths of the strike and specific-option steps.
                BeginChangeOption();
                SetOptionRootInstrument(value, null);
            }
        }

        public ExpiryDate SelectedExpiry
        {
            get
            {
                return _selectedExpiry;
            }

            set
            {
                // The early return needs a non-null current expiry, so assigning null while
                // already null still reruns UpdateStrikes.
                if (_selectedExpiry != null
                    && _selectedExpiry.Equals(value))
                {
                    return;
                }

                _selectedExpiry = value;
                UpdateStrikes();
                OnPropertyChanged("SelectedExpiry");
            }
        }

        public StrikePrice SelectedStrike
        {
            get
            {
                return _selectedStrike;
            }

            set
            {
                // An unchanged value still raises the notification; when both are null the
                // put/call list is refreshed as well, which empties it.
                if (_selectedStrike == value)
                {
                    if (_selectedStrike == null)
                    {
                        UpdateCallPuts();
                    }
                    OnPropertyChanged("SelectedStrike");
                    return;
                }

                _selectedStrike = value;
                UpdateCallPuts();
                UpdateSpecificOption();
                OnPropertyChanged("SelectedStrike");
            }
        }

        public PutCallType SelectedCallPut
        {
            get
            {
                return _selectedCallPut;
            }

            set
            {
                // An unchanged side only re-notifies and does not re-resolve the specific option.
                if (_selectedCallPut == value)
                {
                    OnPropertyChanged("SelectedCallPut");
                    return;
                }

                _selectedCallPut = value;
                UpdateSpecificOption();
                OnPropertyChanged("SelectedCallPut");
            }
        }

        public bool Waiting
        {
            get
            {
                return WaitingForOptionCache || WaitingForPrice;
            }
        }

        /// <summary>
        /// Runs synchronously against the cache and keeps only those expiries that hold at least
        /// one option whose UnderlyingUic matches _targetUnderlying, sorted ascending.
        /// </summary>
        private IList<OptionExpiryDate> GetExpiriesForUnderlying()
        {
            var validExpiryDates = new List<OptionExpiryDate>();

            foreach (var expiryDate in _optionCache.GetExpiryDates(OptionRootInstrument.OptionRootId, true))
            {
                var options = _optionCache.GetOptionsWithExpiry(OptionRootInstrument.OptionRootId, expiryDate, true);
                if (ContainsUnderlyingOption(options, _targetUnderlying.Uic))
                {
                    validExpiryDates.Add(expiryDate);
                }
            }

            validExpiryDates.Sort();

            return validExpiryDates;
        }

        /// <summary>
        /// Linear scan that stops at the first match; an empty sequence gives false.
        /// </summary>
        private static bool ContainsUnderlyingOption(IEnumerable<IOptionInfo> options, int underlyingUic)
        {
            foreach (var option in options)
            {
                if (option.UnderlyingUic == underlyingUic)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With no root, the lists are emptied through the same path a real response takes, so the
        /// defaults and notifications run the same way.
        /// </summary>
        private void UpdateExpiries()
        {
            if (OptionRootInstrument == null)
            {
                ResetLoadedData();
                return;
            }

            WaitingForOptionCache = true;

            // The callback form loads asynchronously. A false return clears the waiting flag at
            // once; otherwise ReceiveExpiries clears it at its end.
            if (!_optionCache.GetExpiryDates(
                OptionRootInstrument.OptionRootId,
                true,
                ReceiveExpiries))
            {
                WaitingForOptionCache = false;
            }
        }

        /// <summary>
        /// Entry point for cache responses and resets. It re-posts itself onto the synchronizing
        /// thread when called from elsewhere and does nothing after Dispose.
        /// </summary>
        private void ReceiveExpiries(IEnumerable<OptionExpiryDate> expiries)
        {
            if (_isDisposed)
            {
                return;
            }

            if (_synchronizeInvoke.InvokeRequired)
            {
                _synchronizeInvoke.BeginInvoke(
                    (Action<IEnumerable<OptionExpiryDate>>)ReceiveExpiries, new object[] { expiries });
                return;
            }

            try
            {
                // List events are muted during the bulk fill, and the finally block raises a
                // single reset, so binders see one refresh even when conversion throws.
                Expiries.RaiseListChangedEvents = false;
                Expiries.Clear();

                // Null is treated as an empty response.
                if (expiries != null)
                {
                    var expiryDatesToConvert = new List<ExpiryDate>();

                    foreach (var expiry in expiries)
                    {
                        expiryDatesToConvert.Add(GetExpiryDate(expiry));
                    }

                    expiryDatesToConvert.Sort();

                    foreach (var expiryDate in expiryDatesToConvert)
                    {
                        Expiries.Add(expiryDate);
                    }
                }
            }
            finally
            {
                Expiries.RaiseListChangedEvents = true;
                Expiries.ResetBindings();
            }

            // The default expiry is chosen after the list is complete, because the choice searches
            // Expiries.
            OnPropertyChanged("Expiries");
            SelectDefaultExpiry();

            // Cleared last, so that ValidateModel, run by the setter, sees the final expiry and
            // strike lists.
            WaitingForOptionCache = false;
        }

        /// <summary>
        /// Each call creates a new ExpiryDate, so matches against existing entries depend on Equals
        /// and CompareTo, not on reference identity.
        /// </summary>
        private static ExpiryDate GetExpiryDate(OptionExpiryDate date)
        {
            return new ExpiryDate(date.GetDisplayDateWithDaysToExpiry(), date);
        }

        /// <summary>
        /// Priority: the earliest expiry for the target underlying, then the shown option's expiry
        /// or a nearby one, then the first listed expiry.
        /// </summary>
        private void SelectDefaultExpiry()
        {
            if (_targetUnderlying != null && OptionRootInstrument != null && OptionRootInstrument.IsValid)
            {
                var expiries = GetExpiriesForUnderlying();
                SelectedExpiry = expiries.Count == 0
                    ? null
                    : GetExpiryDate(expiries[0]);
            }
            else if (_optionInfo != null)
            {
                var expiryDate = GetExpiryDate(_optionInfo.Expiry);
                if (Expiries.Contains(expiryDate))
                {
                    SelectedExpiry = expiryDate;
                    // Rebuilds strikes even when the setter returned early because the expiry was
                    // unchanged.
                    UpdateStrikes();
                }
                else
                {
                    // Expiries is sorted ascending, so this picks the first expiry after the
                    // option's own; with E1 < E2 < E3 listed and the option expiring between E1
                    // and E2, E2 is chosen.
                    bool selected = false;
                    foreach (var existingExpiryDate in Expiries)
                    {
                        if (existingExpiryDate.CompareTo(expiryDate) > 0)
                        {
                            SelectedExpiry = existingExpiryDate;
                            selected = true;
                            break;
                        }
                    }

                    if (!selected)
                    {
                        // No later expiry exists, so the latest one listed is used.
                        SelectedExpiry = Expiries.Count == 0 ? null : Expiries[Expiries.Count - 1];
                    }
                }
            }
            else
            {
                SelectedExpiry = Expiries.Count == 0 ? null : Expiries[0];
            }
        }

        private void UpdateStrikes()
        {
            // With no root or expiry, an empty list goes through the same path, which clears the
            // strikes and still runs the strike default logic.
            if (OptionRootInstrument == null || SelectedExpiry == null)
            {
                ReceiveOptionsWithExpiry(new List<IOptionInfo>());
                return;
            }

            // Synchronous cache read; the strikes are built from whatever options it returns for
            // this expiry.
            var options = _optionCache.GetOptionsWithExpiry(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, true);
            ReceiveOptionsWithExpiry(options);
        }

        /// <summary>
        /// Refills Strikes in sorted order, raising a single reset, and then chooses a default
        /// strike from the same option set.
        /// </summary>
        private void ReceiveOptionsWithExpiry(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            Strikes.RaiseListChangedEvents = false;
            try
            {
                Strikes.RaiseListChangedEvents = false;
                Strikes.Clear();

                if (optionsWithExpiry != null)
                {
                    var strikes = new List<StrikePrice>(GetUniqueStrikes(optionsWithExpiry));
                    strikes.Sort();

                    foreach (var strike in strikes)
                    {
                        Strikes.Add(strike);
                    }
                }
            }
            finally
            {
                Strikes.RaiseListChangedEvents = true;
                Strikes.ResetBindings();
            }

            OnPropertyChanged("Strikes");

            SelectDefaultStrike(optionsWithExpiry);
        }

        /// <summary>
        /// One entry per DisplayStrike text; when two options display the same strike, the later
        /// option's StrikePrice, including its underlying, replaces the earlier one.
        /// </summary>
        private IEnumerable<StrikePrice> GetUniqueStrikes(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            var uniqueStrikes = new Dictionary<string, StrikePrice>();

            foreach (var option in optionsWithExpiry)
            {
                var underlying = GetUnderlying(OptionRootInstrument, option);
                var strikePrice = new StrikePrice(option.Strike, underlying);
                uniqueStrikes[strikePrice.DisplayStrike] = strikePrice;
            }

            return uniqueStrikes.Values;
        }

        /// <summary>
        /// Chooses a strike as follows: none when the list is empty, the only entry when there is
        /// one, the shown option's strike or the nearest to it, and otherwise the strike nearest
        /// the underlying's price.
        /// </summary>
        private void SelectDefaultStrike(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            if (Strikes.Count == 0)
            {
                SelectedStrike = null;
                EndChangeOption();
            }
            else if (Strikes.Count == 1)
            {
                SelectedStrike = Strikes[0];
                EndChangeOption();
            }
            else if (_optionInfo != null && OptionRootInstrument != null)
            {
                // The StrikePrice is built with the resolved underlying, so Contains matches only
                // if StrikePrice equality agrees on both strike and underlying.
                var instrumentPersistData = InstrumentPersistData.CreateFromIds(-1, _optionInfo.UnderlyingUic, OptionRootInstrument.BaseInstrumentType);
                var underlying = _instrumentLookUp.InstrumentHandler.GetInstrument(instrumentPersistData);
                var strikePrice = new StrikePrice(_optionInfo.Strike, underlying);
                if (Strikes.Contains(strikePrice))
                {
                    SelectedStrike = strikePrice;
                    // Run explicitly so that the specific option is resolved even when the strike
                    // setter returned early.
                    UpdateSpecificOption();
                }
                else
                {
                    SelectNearestStrike(strikePrice);
                    EndChangeOption();
                }
            }
            else
            {
                // Asynchronous: the strike is chosen, and the change bracket closed, only when the
                // price arrives. Strikes has more than one entry here, so FirstOrDefault finds an
                // option.
                RequestAtTheMoneyValue(
                    optionsWithExpiry.FirstOrDefault(),
                    atTheMoneyValue =>
                    {
                        if (!double.IsNaN(atTheMoneyValue))
                        {
                            var strikePrice = new StrikePrice(atTheMoneyValue, null);
                            SelectNearestStrike(strikePrice);
                        }
                        else
                        {
                            // No usable price: the middle entry is taken; with 4 strikes, 4 / 2
                            // gives index 2, the upper of the two middle ones.
                            SelectedStrike = Strikes[Strikes.Count / 2];
                        }
                        EndChangeOption();
                    });
            }
        }

        /// <summary>
        /// Finds the first strike at or above the target and compares it with its predecessor.
        /// Example: strikes 95, 100 and 105 with target 102 give 105 first; 100 is 2 away against
        /// 3, so 100 is selected.
        /// </summary>
        private void SelectNearestStrike(StrikePrice targetStrike)
        {
            var betterStrike = Strikes.FirstOrDefault(strikePrice => strikePrice.RawStrike >= targetStrike.RawStrike);
            if (betterStrike != null)
            {
                var existingStrikeIndex = Strikes.IndexOf(betterStrike);
                // At index 0 there is no lower neighbour to compare with.
                if (existingStrikeIndex > 0)
                {
                    betterStrike = NearestStrike(betterStrike, Strikes[existingStrikeIndex - 1], targetStrike);
                }
            }
            else
            {
                // Every strike is below the target, so the highest one is used.
                betterStrike = Strikes.Count == 0
                    ? null
                    : Strikes.Last();
            }
            SelectedStrike = betterStrike;
        }

        /// <summary>
        /// Raises WaitingForPrice, asks for the last traded price of the first option's underlying
        /// on the provider's account, and hands the price to the callback.
        /// </summary>
        private void RequestAtTheMoneyValue(IOptionInfo optionInfo, Action<double> callback)
        {
            WaitingForPrice = true;
            var accountId = _provider.Account.AccountId;
            var underlying = GetUnderlying(OptionRootInstrument, optionInfo);
            _priceProvider.RequestPrice(accountId, underlying, 0, price =>
                                                          {
                                                              // After Dispose the callback is skipped, but the
                                                              // waiting flag is still cleared.
                                                              if (!_isDisposed)
                                                              {
                                                                  callback(price);
                                                              }
                                                              WaitingForPrice = false;
                                                          });
        }

        /// <summary>
        /// A null candidate yields the other one. On a tie strikeTwo wins; SelectNearestStrike
        /// passes the lower neighbour there, so a target of 102.5 between 100 and 105 selects 100.
        /// </summary>
        private static StrikePrice NearestStrike(StrikePrice strikeOne, StrikePrice strikeTwo, StrikePrice existingStrike)
        {
            if (strikeOne == null)
            {
                return strikeTwo;
            }
            if (strikeTwo == null)
            {
                return strikeOne;
            }

            if (Math.Abs(strikeOne.RawStrike - existingStrike.RawStrike) < Math.Abs(strikeTwo.RawStrike - existingStrike.RawStrike))
            {
                return strikeOne;
            }

            return strikeTwo;
        }

        /// <summary>
        /// Offers only the tradable sides of the selected root, expiry and strike, always in
        /// Put-then-Call order, and then picks a side.
        /// </summary>
        private void UpdateCallPuts()
        {
            IOptionInfo putOption = null;
            IOptionInfo callOption = null;
            var callPuts = new BindingList<PutCallType>();
            PutCallType defaultCallPut = PutCallType.None;

            if (OptionRootInstrument != null && SelectedExpiry != null && SelectedStrike != null)
            {
                putOption = _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, SelectedStrike.RawStrike, PutCallType.Put);
                callOption = _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate, SelectedStrike.RawStrike, PutCallType.Call);

                // The earlier side is kept as the default only if that side is still tradable at
                // the new strike.
                if (putOption != null && putOption.Tradable)
                {
                    callPuts.Add(PutCallType.Put);
                    if (SelectedCallPut == PutCallType.Put)
                    {
                        defaultCallPut = SelectedCallPut;
                    }
                }

                if (callOption != null && callOption.Tradable)
                {
                    callPuts.Add(PutCallType.Call);
                    if (SelectedCallPut == PutCallType.Call)
                    {
                        defaultCallPut = SelectedCallPut;
                    }
                }
            }

            // The list is rebuilt only when its size changes or its single entry swaps side; since
            // the order is fixed, equal sizes of 2 or 0 mean identical content.
            if (callPuts.Count != _callPuts.Count || (callPuts.Count == 1 && _callPuts.Count == 1 && callPuts[0] != _callPuts[0]))
            {
                try
                {
                    CallPuts.RaiseListChangedEvents = false;
                    CallPuts.Clear();
                    // The field is reset directly, without a notification, so the SelectedCallPut
                    // assignment below always sees a change.
                    _selectedCallPut = PutCallType.None;

                    foreach (var putCallType in callPuts)
                    {
                        CallPuts.Add(putCallType);
                    }
                    OnPropertyChanged("CallPuts");
                }
                finally
                {
                    CallPuts.RaiseListChangedEvents = true;
                    CallPuts.ResetBindings();
                }
            }

            // Priority: the shown option's side, then the earlier side, then Put, then Call, then
            // None. Example: Call was selected and only Put is tradable at the new strike, so Put
            // is chosen.
            if (_optionInfo != null
                && _optionInfo.PutCallType != PutCallType.None
                && _optionInfo.Tradable
                && _callPuts.Contains(_optionInfo.PutCallType))
            {
                SelectedCallPut = _optionInfo.PutCallType;
            }
            else if (defaultCallPut != PutCallType.None)
            {
                SelectedCallPut = defaultCallPut;
            }
            else if (putOption != null && putOption.Tradable)
            {
                SelectedCallPut = PutCallType.Put;
            }
            else if (callOption != null && callOption.Tradable)
            {
                SelectedCallPut = PutCallType.Call;
            }
            else
            {
                SelectedCallPut = PutCallType.None;
            }
        }

        /// <summary>
        /// Reacts to every timeout from the cache wrapper with no root filter: it stops waiting,
        /// posts a warning and empties the lists.
        /// </summary>
        private void RequestTimedOut(object sender, EventArgs eventArgs)
        {
            WaitingForOptionCache = false;
            OnShellMessageChanged(new ShellMessageEventArgs
            {
                Icon = (int)StatusIcon.Warning,
                Message = Strings.RootExpansionFailure
            });
            ResetLoadedData();
        }

        /// <summary>
        /// Sends an empty expiry list through ReceiveExpiries, so the strike and side lists and the
        /// selections are cleared by the normal cascade.
        /// </summary>
        private void ResetLoadedData()
        {
            ReceiveExpiries(new List<OptionExpiryDate>());
        }

        /// <summary>
        /// Resolves the option's root and option info and pushes them through
        /// ReceiveSpecificOption, which closes the change bracket afterwards; an invalid or null
        /// instrument only clears the provider's option.
        /// </summary>
        private void UpdateSpecificOption(InstrumentData data)
        {
            if (data != null && data.IsValid)
            {
                var optionRoot = GetOptionRoot(data);
                var optionInfo = _optionCache.GetOption(data.OptionRootId, data.Uic);
                ReceiveSpecificOption(optionRoot, optionInfo, EndChangeOption);
            }
            else
            {
                SetSpecificOption(null, null);
            }
        }

        /// <summary>
        /// Looks up the option matching the current root, expiry, strike and side; incomplete
        /// selections send a null option, which clears the provider's option.
        /// </summary>
        private void UpdateSpecificOption()
        {
            if (OptionRootInstrument == null || SelectedExpiry == null || SelectedStrike == null)
            {
                ReceiveSpecificOption(null, null, EndChangeOption);
            }
            else
            {
                var option =
                    _optionCache.GetOption(OptionRootInstrument.OptionRootId, SelectedExpiry.OptionDate,
                                           SelectedStrike.RawStrike, SelectedCallPut);
                ReceiveSpecificOption(OptionRootInstrument, option, EndChangeOption);
            }
        }

        /// <summary>
        /// Marshals onto the synchronizing thread and is ignored after Dispose; a null option info
        /// passes null to the provider, and the callback runs after the set.
        /// </summary>
        private void ReceiveSpecificOption(InstrumentData optionRootInstrument, IOptionInfo optionInfo, Action setOptionCallback)
        {
            if (_isDisposed)
            {
                return;
            }

            if (_synchronizeInvoke.InvokeRequired)
            {
                _synchronizeInvoke.BeginInvoke((Action<InstrumentData, IOptionInfo, Action>)ReceiveSpecificOption, new object[] { optionRootInstrument, optionInfo, setOptionCallback });
            }
            else
            {
                var data = null == optionInfo
                               ? null
                               : GetOption(optionRootInstrument, optionInfo);
                SetSpecificOption(data, optionInfo);
                if (setOptionCallback != null)
                    setOptionCallback();
            }
        }

        /// <summary>
        /// Fields are written directly, without setter notifications, before UpdateExpiries reloads
        /// everything for the new root.
        /// </summary>
        private void SetOptionRootInstrument
            (InstrumentData root, IOptionInfo optionInfo)
        {
            _optionRoot = root;
            _optionInfo = optionInfo;
            // Without an option to keep, the provider's current option is cleared first.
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
        }

        /// <summary>
        /// Offers the option to the provider. An accepted option, or any option while orders are
        /// being edited, becomes the shown option, and the root is switched when the provider now
        /// reports a different one.
        /// </summary>
        private void SetSpecificOption(InstrumentData data, IOptionInfo optionInfo)
        {
            bool setOk;
            try
            {
                // TrySetOption may make the provider raise SpecificOptionInstrument; the flag
                // makes SelectInstrument ignore that echo instead of re-entering.
                _suppressInstrumentUpdates = true;
                setOk = _provider.TrySetOption(data);
            }
            finally
            {
                _suppressInstrumentUpdates = false;
            }

            if (setOk || _provider.IsEditingOrders)
            {
                // Once a specific option is set, default-expiry choice follows _optionInfo instead
                // of filtering by underlying.
                _targetUnderlying = null;
                // Adopting the provider's root reloads expiries while keeping optionInfo, so the
                // lists are rebuilt around this option.
                if (_provider.OptionRootInstrument != null && _provider.OptionRootInstrument != OptionRootInstrument)
                {
                    SetOptionRootInstrument(_provider.OptionRootInstrument, optionInfo);
                }
                else
                {
                    _optionInfo = optionInfo;
                }

                OnPropertyChanged("SpecificOption");
            }
        }

        /// <summary>
        /// Looks up the root instrument from the option's OptionRootId and Type.
        /// </summary>
        private InstrumentData GetOptionRoot(InstrumentData spesificOption)
        {
            var optionRootData = InstrumentPersistData.CreateFromIds(spesificOption.OptionRootId, -1, spesificOption.Type);
            return _instrumentLookUp.InstrumentHandler.GetInstrument(optionRootData);
        }

        /// <summary>
        /// Looks up the tradable option instrument by the root's id and type and the option's Uic.
        /// </summary>
        private InstrumentData GetOption(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            var specificOption = InstrumentPersistData.CreateFromIds(optionRoot.OptionRootId, optionInfo.Uic, optionRoot.Type);
            return _instrumentLookUp.InstrumentHandler.GetInstrument(specificOption);
        }

        /// <summary>
        /// Looks up the underlying by the option's UnderlyingUic and the root's BaseInstrumentType.
        /// </summary>
        private InstrumentData GetUnderlying(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            var underlyingData = InstrumentPersistData.CreateFromIds(-1, optionInfo.UnderlyingUic, optionRoot.BaseInstrumentType);
            return _instrumentLookUp.InstrumentHandler.GetInstrument(underlyingData);
        }

        /// <summary>
        /// Handles an instrument chosen elsewhere: an option shows that option, an option root
        /// becomes the root, and any other valid instrument is ignored.
        /// </summary>
        private void SelectInstrument(InstrumentData instrumentData)
        {
            if (!_suppressInstrumentUpdates)
            {
                if (instrumentData == null || !instrumentData.IsValid)
                {
                    OptionRootInstrument = null;
                    return;
                }

                if (instrumentData.IsOption)
                {
                    UpdateSpecificOption(instrumentData);
                    // Re-selects the expiry against the current list so that the pickers follow
                    // the newly set option info.
                    SelectDefaultExpiry();
                }
                else if (instrumentData.IsOptionRoot)
                {
                    OptionRootInstrument = instrumentData;
                }
            }
        }

        private void HandleOptionCacheRootExpansionError(object sender, OptionRootExpansionErrorEventArgs eventArgs)
        {
            // Errors for roots other than the current valid one are ignored.
            if (_optionRoot != null && _optionRoot.IsValid && _optionRoot.OptionRootId == eventArgs.OptionRootId)
            {
                WaitingForOptionCache = false;
                OnShellMessageChanged(new ShellMessageEventArgs
                {
                    Icon = (int)StatusIcon.Warning,
                    Message = Strings.RootExpansionFailure
                });
                ResetLoadedData();
            }
        }

        /// <summary>
        /// Each change raises Waiting, and each change also reruns ValidateModel.
        /// </summary>
        private bool WaitingForOptionCache
        {
            get
            {
                return _waitingForOptionCache;
            }

            set
            {
                if (_waitingForOptionCache == value)
                {
                    return;
                }

                _waitingForOptionCache = value;
                OnPropertyChanged("Waiting");
                ValidateModel();
            }
        }

        private void ValidateModel()
        {
            if (_waitingForOptionCache || _waitingForPrice)
            {
                return;
            }

            if (OptionRootInstrument != null && OptionRootInstrument.IsValid)
            {
                // A valid root that ends up with no expiry or no strikes posts a NoTradableOptions
                // warning.
                if (SelectedExpiry == null || Strikes.Count == 0)
                {
                    OnShellMessageChanged(new ShellMessageEventArgs { Icon = (int)StatusIcon.Warning, Message = Strings.NoTradableOptions });
                }
            }
        }

        private void BeginChangeOption()
        {
            _provider.BeginChangeOption();
        }

        private void EndChangeOption()
        {
            _provider.EndChangeOption();
        }

        /// <summary>
        /// Unlike WaitingForOptionCache, a change here does not run ValidateModel; Waiting is
        /// raised outside the lock.
        /// </summary>
        private bool WaitingForPrice
        {
            get
            {
                lock (_waitingForPriceLock)
                {
                    return _waitingForPrice;
                }
            }

            set
            {
                lock (_waitingForPriceLock)
                {
                    if (_waitingForPrice == value)
                    {
                        return;
                    }

                    _waitingForPrice = value;
                }

                OnPropertyChanged("Waiting");
            }
        }

        /// <summary>
        /// Messages raised off the synchronizing thread are re-posted to it, and messages after
        /// Dispose are dropped.
        /// </summary>
        private void OnShellMessageChanged(ShellMessageEventArgs args)
        {
            if (_isDisposed)
            {
                return;
            }

            if (_synchronizeInvoke.InvokeRequired)
            {
                _synchronizeInvoke.BeginInvoke((Action<ShellMessageEventArgs>)OnShellMessageChanged, new object[] { args });
            }
            else
            {
                _provider.OnShellMessage(args);
            }
        }

        /// <summary>
        /// True only when the provider has a root whose InstrumentTypes share at least one bit with
        /// EnabledInstrumentTypesMask.
        /// </summary>
        public bool IsEnabledFromState
        {
            get { return _provider != null && (null != _provider.OptionRootInstrument) && (((int)_provider.OptionRootInstrument.InstrumentTypes & EnabledInstrumentTypesMask) != 0); }
        }

        /// <summary>
        /// Disabled while orders are being edited or while either request is outstanding.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return !_provider.IsEditingOrders && !Waiting;
            }
        }

        /// <summary>
        /// Empties the lists, which raises their change events, and unsubscribes from the provider
        /// and the cache.
        /// </summary>
        public void Dispose()
        {
            _expiries.Clear();
            _strikes.Clear();
            _callPuts.Clear();

            if (_provider != null)
            {
                _provider.PropertyChanged -= ProviderPropertyChanged;
            }

            if (_optionCache != null)
            {
                _optionCache.RequestTimedOut -= RequestTimedOut;
                _optionCache.RootExpansionError -= HandleOptionCacheRootExpansionError;
            }

            // Set last; later callbacks test it and return early.
            _isDisposed = true;
        }
    }
}
