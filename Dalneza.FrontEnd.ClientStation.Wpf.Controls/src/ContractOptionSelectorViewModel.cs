/*
 * Drives a cascading option picker. Choosing an option root loads its expiries from an option
 * cache, the selected expiry loads its strikes, and the selected strike decides whether call, put
 * or both can be picked. Those three choices then resolve to one specific option instrument.
 * Setting the specific option runs the cascade the other way, picking its root, expiry, strike and
 * side where they are offered. Expiry lists and at-the-money prices arrive through callbacks that
 * are moved onto the ISynchronizeInvoke thread before they touch state. The resolved option info
 * is shared by every step and makes each selection aim at that option rather than a default, while
 * the wait flags decide when validation errors are cleared and reported.
 */
namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Dalneza.FrontEnd.ClientStation.Core;
    using Dalneza.FrontEnd.ClientStation.Mvvm;
    using Dalneza.FrontEnd.ClientStation.PriceManager;
    using Dalneza.FrontEnd.ClientStation.Types;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;

    public class ContractOptionSelectorViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Names passed to OnPropertyChanged; ShowOptionSelectors and Waiting are computed, so
        /// their notifications are raised from the setters of the values they depend on.
        /// </summary>
        public const string OptionRootInstrumentPropertyName = "OptionRootInstrument";
        public const string SelectedCallPutPropertyName = "SelectedCallPut";
        public const string SelectedExpiryPropertyName = "SelectedExpiry";
        public const string SelectedStrikePropertyName = "SelectedStrike";
        public const string ShowOptionSelectorsPropertyName = "ShowOptionSelectors";
        public const string SpecificOptionInstrumentPropertyName = "SpecificOptionInstrument";
        public const string SupportedExpiriesPropertyName = "SupportedExpiries";
        public const string SupportedStrikesPropertyName = "SupportedStrikes";
        public const string SupportedCallPutsPropertyName = "SupportedCallPuts";
        public const string TradableOnlyPropertyName = "TradableOnly";
        public const string ValidationResultPropertyName = "ValidationResult";
        public const string WaitingPropertyName = "Waiting";

        private readonly ITimeOutOptionCache _optionCache;
        private readonly ISynchronizeInvoke _synchronizeObject;
        private readonly IInstrumentHandler _instrumentHandler;
        private readonly ILastTradedPriceProvider _priceProvider;
        /// <summary>
        /// The option currently resolved from the selections or from SpecificOptionInstrument;
        /// while set, expiry, strike and side selection aim at its values instead of defaults, and
        /// it is cleared whenever the selections no longer name an option.
        /// </summary>
        private IOptionInfo _optionInfo;
        private bool _isDisposed;

        /// <summary>
        /// Errors gathered for the current load: cleared when a cache wait starts, filled when it
        /// ends or times out, and wrapped anew on each read of ValidationResult.
        /// </summary>
        private readonly List<IValidationInfo> _validationInfos; 

        private InstrumentData _optionRootInstrument;
        private InstrumentData _specificOptionInstrument;

        private ExpiryDate _selectedExpiry;
        private StrikePrice _selectedStrike;
        private SimpleComboItem _selectedCallPut;

        /// <summary>
        /// Start as empty lists so bindings and the Count checks never see null; the private
        /// setters only ever assign new lists.
        /// </summary>
        private IList<ExpiryDate> _supportedExpiries = new List<ExpiryDate>();
        private IList<StrikePrice> _supportedStrikes = new List<StrikePrice>();
        private IList<SimpleComboItem> _supportedCallPuts = new List<SimpleComboItem>();

        /// <summary>
        /// Expiries, strikes and sides are filtered to tradable options by default.
        /// </summary>
        private bool _tradableOnly = true;
        private bool _waitingForOptionCache;
        private bool _waitingForPrice;
        /// <summary>
        /// Guards _waitingForPrice; see WaitingForPrice.
        /// </summary>
        private readonly object _waitingForPriceLock = new object();

        public ContractOptionSelectorViewModel(
            ITimeOutOptionCache optionCache, 
            IInstrumentHandler instrumentHandler, 
            ISynchronizeInvoke synchronizeObject,
            ILastTradedPriceProvider priceProvider)
        {
            if (optionCache == null)
            {
                throw new ArgumentNullException("optionCache");
            }

            _optionCache = optionCache;
            // Subscribed here so a cache timeout or a failed root expansion ends the wait and
            // empties the expiry list.
            _optionCache.RequestTimedOut += this.RequestTimedOut;
            _optionCache.RootExpansionError += HandleOptionCacheRootExpansionError;

            if (instrumentHandler == null)
            {
                throw new ArgumentNullException("instrumentHandler");
            }

            _instrumentHandler = instrumentHandler;

            if (synchronizeObject == null)
            {
                throw new ArgumentNullException("synchronizeObject");
            }

            _synchronizeObject = synchronizeObject;

            if (priceProvider == null)
            {
                throw new ArgumentNullException("priceProvider");
            }

            _priceProvider = priceProvider;

            _validationInfos = new List<IValidationInfo>();
        }

        public void Dispose()
        {
            // Only marks the instance; ReceiveExpiries checks this flag and drops expiry results
            // that arrive afterwards.
            _isDisposed = true;
        }

        /// <summary>
        /// Passed to the price provider when an at-the-money price is requested; a null value is
        /// replaced before the call.
        /// </summary>
        public string AccountId { get; set; }
        
        public InstrumentData OptionRootInstrument 
        {
            get 
            {
                return _optionRootInstrument;
            }

            set 
            {
                if (_optionRootInstrument != value)
                {
                    _optionRootInstrument = value;
                    // Starts the expiry load, or clears the lists when the root is null, before
                    // notifying; ShowOptionSelectors has no setter of its own, so its change is
                    // raised here.
                    UpdateExpiries();
                    OnPropertyChanged(OptionRootInstrumentPropertyName);
                    OnPropertyChanged(ShowOptionSelectorsPropertyName);
                }
            }
        }

        public InstrumentData SpecificOptionInstrument
        {
            get
            {
                return _specificOptionInstrument;
            }

            set
            {
                if (_specificOptionInstrument != value)
                {
                    _specificOptionInstrument = value;

                    // Only a valid option instrument drives the cascade backwards; anything else
                    // just drops the resolved option info and leaves the root and lists as they
                    // are.
                    if (_specificOptionInstrument != null && _specificOptionInstrument.IsValid && _specificOptionInstrument.IsOption)
                    {
                        // The cache is queried again only when the instrument names a different
                        // Uic, so info already resolved by UpdateSpecificOptionInstrument for the
                        // same option is kept.
                        if (_optionInfo == null || (_optionInfo != null && _optionInfo.Uic != _specificOptionInstrument.Uic))
                        {
                            _optionInfo = _optionCache.GetOption(_specificOptionInstrument.OptionRootId, _specificOptionInstrument.Uic);
                        }
                        // Switches root first if needed, which restarts the expiry load, then
                        // selects the option's expiry from the current list; ReceiveExpiries
                        // selects again once the new list arrives, still aiming at _optionInfo.
                        UpdateRoot();
                        SelectSpecificOrDefaultExpiry();
                    }
                    else
                    {
                        _optionInfo = null;
                    }

                    OnPropertyChanged(SpecificOptionInstrumentPropertyName);
                }
            }
        }

        private void UpdateRoot()
        {
            // && binds tighter than ||: the root is replaced when none is set or when the specific
            // option has a different root id, and a matching root is left alone so its loaded
            // lists stay.
            if (OptionRootInstrument == null || _specificOptionInstrument != null && OptionRootInstrument.OptionRootId != _specificOptionInstrument.OptionRootId)
            {
                // Assigning through the property runs UpdateExpiries for the new root.
                OptionRootInstrument = GetOptionRoot(_specificOptionInstrument);
            }
        }

        public bool ShowOptionSelectors
        {
            get
            {
                // Selectors show for an option root and also when the root property holds an
                // option instrument itself.
                return _optionRootInstrument != null && (_optionRootInstrument.IsOption || _optionRootInstrument.IsOptionRoot);
            }
        }

        public IList<ExpiryDate> SupportedExpiries
        {
            get
            {
                return _supportedExpiries;
            }

            private set
            {
                // Compared by reference, and every refresh builds a new list, so each refresh
                // raises a change even when the contents are equal.
                if (ReferenceEquals(_supportedExpiries, value) == false)
                {
                    _supportedExpiries = value;
                    OnPropertyChanged(SupportedExpiriesPropertyName);
                }
            }
        }

        public IList<StrikePrice> SupportedStrikes
        {
            get
            {
                return _supportedStrikes;
            }

            private set
            {
                if (ReferenceEquals(_supportedStrikes, value) == false)
                {
                    _supportedStrikes = value;
                    OnPropertyChanged(SupportedStrikesPropertyName);
                }
            }
        }

        public IList<SimpleComboItem> SupportedCallPuts
        {
            get
            {
                return _supportedCallPuts;
            }

            private set
            {
                if (ReferenceEquals(_supportedCallPuts, value) == false)
                {
                    _supportedCallPuts = value;
                    OnPropertyChanged(SupportedCallPutsPropertyName);
                }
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
                // Strikes are refreshed first (which selects a strike and side in turn) so that
                // the specific option is resolved from the final strike and side.
                if (_selectedExpiry != value)
                {
                    _selectedExpiry = value;
                    UpdateStrikes();
                    UpdateSpecificOptionInstrument();
                    OnPropertyChanged(SelectedExpiryPropertyName);
                }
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
                if (_selectedStrike != value)
                {
                    _selectedStrike = value;
                    // Offered sides depend on the strike, so they are recomputed before the
                    // specific option is resolved from expiry, strike and side.
                    UpdateCallPuts();
                    UpdateSpecificOptionInstrument();
                    OnPropertyChanged(SelectedStrikePropertyName);
                }
            }
        }

        public SimpleComboItem SelectedCallPut
        {
            get 
            {
                return _selectedCallPut;
            }

            set 
            {
                // Reference comparison: items come from SupportedCallPuts, so picking the same
                // item instance again does nothing.
                if (ReferenceEquals(_selectedCallPut, value) == false)
                {
                    _selectedCallPut = value;
                    UpdateSpecificOptionInstrument();
                    OnPropertyChanged(SelectedCallPutPropertyName);
                }
            }
        }

        public bool TradableOnly 
        {
            get 
            {
                return _tradableOnly;
            }

            set 
            {
                // Only stores the filter and notifies; the next expiry, strike or side refresh
                // reads it, and the lists are not reloaded now.
                SetField(ref _tradableOnly, value, TradableOnlyPropertyName);
            }
        }

        public IValidationResult ValidationResult
        {
            get
            {
                // A new result wraps the current error list on each read.
                return new ValidationResult(_validationInfos);
            }
        }

        public bool Waiting 
        {
            get 
            {
                // True while either the expiry load or an at-the-money price request is
                // outstanding; both flags raise the Waiting change.
                return WaitingForOptionCache || WaitingForPrice;
            }
        }

        public bool WaitingForOptionCache
        {
            get
            {
                return _waitingForOptionCache;
            }

            set
            {
                if (_waitingForOptionCache != value)
                {
                    _waitingForOptionCache = value;
                    OnPropertyChanged(WaitingPropertyName);

                    // Starting a wait clears old errors, and ending it evaluates the loaded lists,
                    // so expiries and strikes must be updated before the flag is cleared.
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
        }

        /// <summary>
        /// This is locked so that it can be read safely from any thread. The change
        /// notification is raised inside the lock.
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
                    if (_waitingForPrice != value)
                    {
                        _waitingForPrice = value;
                        OnPropertyChanged(WaitingPropertyName);
                    }
                }
            }
        }

        private void HandleOptionCacheRootExpansionError(object sender, OptionRootExpansionErrorEventArgs e)
        {
            if (_optionRootInstrument != null && _optionRootInstrument.IsValid && _optionRootInstrument.OptionRootId == e.OptionRootId)
            {
                // Events for roots other than the current valid one are ignored. The error flag
                // must be set before the wait is cleared, because clearing it runs
                // ReportAnyErrors, which turns the flag into a RootExpansionFailure entry.
                HasExpansionError = true;
                WaitingForOptionCache = false;
                // An empty expiry list clears the expiry, which in turn empties strikes and sides
                // and drops the specific option.
                ResetExpiries();
            }
        }

        private void RequestTimedOut(object sender, EventArgs e)
        {
            // This does not check which root timed out; clearing the wait first runs
            // ReportAnyErrors against the old lists, and the failure entry is then added directly.
            WaitingForOptionCache = false;
            ResetExpiries();

            _validationInfos.Add(new ValidationInfo(ValidationStatus.Error, OptionRootInstrumentPropertyName, Strings.RootExpansionFailure));
            OnPropertyChanged(ValidationResultPropertyName);
        }

        private void UpdateExpiries()
        {
            if (_optionRootInstrument == null)
            {
                ResetExpiries();
                return;
            }

            // Raising the wait flag clears errors left by the previous root before the request
            // goes out.
            WaitingForOptionCache = true;

            // ReceiveExpiries is the callback; a false return clears the wait at once, which also
            // reports errors against the current lists.
            if (!_optionCache.GetExpiryDates(_optionRootInstrument.OptionRootId, TradableOnly, ReceiveExpiries))
            {
                WaitingForOptionCache = false;
            }
        }

        private void ReceiveExpiries(IEnumerable<OptionExpiryDate> expiries)
        {
            // Results that arrive after Dispose are dropped.
            if (_isDisposed)
            {
                return;
            }

            // When called off the synchronizing thread, it re-posts itself asynchronously with the
            // same argument and returns, so only the pass on that thread updates the lists.
            if (_synchronizeObject.InvokeRequired)
            {
                _synchronizeObject.BeginInvoke(new Action<IEnumerable<OptionExpiryDate>>(ReceiveExpiries), new object[] { expiries });
                return;
            }

            var expiryDates = new List<ExpiryDate>();

            // A null result is treated as no expiries.
            if (expiries != null)
            {
                foreach (var expiry in expiries)
                {
                    expiryDates.Add(CreateExpiryDate(expiry));
                }
                // Sorted ascending so SelectDefaultExpiry takes the earliest and
                // SelectSpecificExpiry can scan for the first later one.
                expiryDates.Sort();
            }

            SupportedExpiries = expiryDates;
            // Selection runs before the wait is cleared, so ReportAnyErrors sees the chosen expiry
            // and its strikes.
            SelectSpecificOrDefaultExpiry();

            WaitingForOptionCache = false;
        }

        private static ExpiryDate CreateExpiryDate(OptionExpiryDate date)
        {
            // The display text carries days to expiry; the cache date is kept so later cache
            // lookups can use OptionDate.
            return new ExpiryDate(date.GetDisplayDateWithDaysToExpiry(), date);
        }

        private void ResetExpiries()
        {
            // Goes through ReceiveExpiries so the empty list takes the same selection path (null
            // expiry, so empty strikes and sides) and also clears the wait.
            ReceiveExpiries(new List<OptionExpiryDate>());
        }

        private void SelectSpecificOrDefaultExpiry()
        {
            // With a resolved option the cascade aims at that option's expiry; otherwise the
            // earliest one is taken.
            if (_optionInfo != null)
            {
                SelectSpecificExpiry();
                return;
            }

            SelectDefaultExpiry();
        }

        private void SelectSpecificExpiry()
        {
            if (_optionInfo != null)
            {
                var specificExpiry = CreateExpiryDate(_optionInfo.Expiry);
                // Contains relies on ExpiryDate equality, since the candidate is a new instance
                // built the same way as the list entries.
                if (SupportedExpiries.Contains(specificExpiry))
                {
                    SelectedExpiry = specificExpiry;
                    // Called explicitly because the setter skips UpdateStrikes when this expiry is
                    // already selected; the strike list is then aimed at the specific option's
                    // strike again.
                    UpdateStrikes();
                }
                else
                {
                    var foundExpiry = false;
                    foreach (var testExpiry in SupportedExpiries)
                    {
                        // The list is sorted, so the first later entry is the nearest later
                        // expiry. Example: with entries A < B < C, a specific expiry between A and
                        // B selects B, and one after C finds none and falls back to A.
                        if (testExpiry.CompareTo(specificExpiry) > 0)
                        {
                            SelectedExpiry = testExpiry;
                            foundExpiry = true;
                            break;
                        }
                    }

                    if (foundExpiry == false)
                    {
                        SelectDefaultExpiry();
                    }
                }
            }
        }

        private void SelectDefaultExpiry()
        {
            // Earliest expiry, or null when the list is empty; null empties strikes and sides
            // through the setter.
            SelectedExpiry = SupportedExpiries.Count == 0 ? null : SupportedExpiries[0];
        }

        private void UpdateStrikes()
        {
            List<StrikePrice> newStrikes = null;
            IEnumerable<IOptionInfo> optionsWithExpiry = null;

            if (_optionRootInstrument != null && _selectedExpiry != null)
            {
                // A null answer from the cache leaves the strike list empty.
                optionsWithExpiry = _optionCache.GetOptionsWithExpiry(_optionRootInstrument.OptionRootId, _selectedExpiry.OptionDate, TradableOnly);

                if (optionsWithExpiry != null)
                {
                    newStrikes = new List<StrikePrice>(GetUniqueStrikes(optionsWithExpiry));
                    newStrikes.Sort();
                }
            }
            // Always a new list, so SupportedStrikes raises a change on every refresh.
            SupportedStrikes = newStrikes ?? new List<StrikePrice>();

            // optionsWithExpiry may be null here, but SelectDefaultStrike reads it only when
            // strikes exist, which needs a non-null result.
            SelectDefaultStrike(optionsWithExpiry);
        }

        private IEnumerable<StrikePrice> GetUniqueStrikes(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            var underlying = InstrumentData.NoInstrument;
            // -1 forces the underlying lookup for the first option; after that the lookup repeats
            // only when UnderlyingUic changes from one option to the next.
            int lastUic = -1;

            var uniqueByDisplayStrike = new Dictionary<string, StrikePrice>();

            foreach (var option in optionsWithExpiry)
            {
                if (lastUic != option.UnderlyingUic)
                {
                    underlying = GetUnderlyingInstrument(_optionRootInstrument, option);
                    lastUic = option.UnderlyingUic;
                }

                var strikePrice = new StrikePrice(option.Strike, underlying);

                // Strikes that display the same are merged, and the last option seen wins;
                // dictionary order is arbitrary, so the caller sorts.
                uniqueByDisplayStrike[strikePrice.DisplayStrike] = strikePrice;
            }

            return uniqueByDisplayStrike.Values;
        }

        private void SelectDefaultStrike(IEnumerable<IOptionInfo> optionsWithExpiry)
        {
            // Three cases: no strikes clears the selection, a resolved option picks its own strike
            // or the nearest one, and otherwise the strike nearest the underlying's price is
            // chosen once that price arrives.
            if (SupportedStrikes == null || SupportedStrikes.Count == 0)
            {
                SelectedStrike = null;
            }
            else if (_optionInfo != null && OptionRootInstrument != null)
            {
                var underlying = GetUnderlyingInstrument(OptionRootInstrument, _optionInfo);
                // Contains relies on StrikePrice equality with a freshly built instance.
                var specificStrike = new StrikePrice(_optionInfo.Strike, underlying);

                if (SupportedStrikes.Contains(specificStrike))
                {
                    SelectedStrike = specificStrike;
                    // Called explicitly because the setter does nothing when this strike was
                    // already selected.
                    UpdateSpecificOptionInstrument();
                }
                else
                {
                    SelectNearestStrike(specificStrike);
                }
            }
            else
            {
                // The first option of this expiry supplies the underlying whose price serves as
                // the at-the-money level; the strike is selected only when the price callback
                // runs.
                RequestAtTheMoneyValue(optionsWithExpiry.FirstOrDefault(), atTheMoneyValue =>
                    {
                        // NaN means no usable price came back.
                        if (double.IsNaN(atTheMoneyValue) == false)
                        {
                            // Only RawStrike is compared when choosing the nearest strike, so no
                            // underlying is attached.
                            var priceStrike = new StrikePrice(atTheMoneyValue, null);

                            SelectNearestStrike(priceStrike);
                        }
                        else
                        {
                            // Couldn't resolve, so just select one of the middle strikes
                            var strikeCount = SupportedStrikes.Count;

                            if (strikeCount > 0)
                            {
                                // Example: 5 strikes give index 2, the middle one; 4 strikes also
                                // give index 2, the upper of the two middle ones.
                                var midPoint = strikeCount / 2;
                                SelectedStrike = SupportedStrikes[Math.Min(midPoint, strikeCount - 1)];
                            }
                        }
                    });
            }

            // Runs at once for the current strike; when the price callback picks a strike later,
            // the SelectedStrike setter refreshes the sides again.
            UpdateCallPuts();
        }

        private void SelectNearestStrike(StrikePrice targetStrike)
        {
            // SupportedStrikes is sorted ascending, so this finds the lowest strike at or above
            // the target, and its predecessor is the highest below it. Example: with strikes 90,
            // 100 and 110 and a target of 104, 110 is found and compared with 100, and 100 wins as
            // it is closer (4 against 6). A target above 110 finds none and takes 110; one below
            // 90 takes 90.
            var bestOption = SupportedStrikes.FirstOrDefault(strikePrice => strikePrice.RawStrike >= targetStrike.RawStrike);
            if (bestOption != null)
            {
                var bestIndex = SupportedStrikes.IndexOf(bestOption);

                if (bestIndex > 0)
                {
                    bestOption = NearestStrike(bestOption, SupportedStrikes[bestIndex - 1], targetStrike);
                }
            }
            else
            {
                bestOption = SupportedStrikes.Count == 0 ? null : SupportedStrikes.Last();
            }

            SelectedStrike = bestOption;
        }

        private void RequestAtTheMoneyValue(IOptionInfo optionInfo, Action<double> callback)
        {
            // Set before the request so Waiting stays true until the callback has applied the
            // strike.
            WaitingForPrice = true;

            var underlying = GetUnderlyingInstrument(OptionRootInstrument, optionInfo);

            // The price may arrive on another thread; apply runs the selection on the
            // synchronizing thread and only then clears the wait.
            _priceProvider.RequestPrice(AccountId ?? "", underlying, 0, price =>
            {
                Action apply = () =>
                {
                    callback(price);
                    WaitingForPrice = false;
                };

                if (_synchronizeObject.InvokeRequired)
                {
                    _synchronizeObject.BeginInvoke(apply, null);
                }
                else
                {
                    apply();
                }
            });
        }

        private static StrikePrice NearestStrike(StrikePrice strikeOne, StrikePrice strikeTwo, StrikePrice existingStrike)
        {
            if (strikeOne == null)
            {
                return strikeTwo;
            }
            else if (strikeTwo == null)
            {
                return strikeOne;
            }

            // Strict comparison, so on a tie strikeTwo wins, which from SelectNearestStrike is the
            // lower strike. Example: strikes 100 and 110 with a target of 105 select 100.
            return Math.Abs(strikeOne.RawStrike - existingStrike.RawStrike) < Math.Abs(strikeTwo.RawStrike - existingStrike.RawStrike)
                ? strikeOne
                : strikeTwo;
        }

        private void UpdateCallPuts()
        {
            IOptionInfo call = null;
            IOptionInfo put = null;

            // Without a root, an expiry and a strike, both lookups stay null and the side list
            // empties.
            if (_optionRootInstrument != null && _selectedExpiry != null && _selectedStrike != null)
            {
                call = _optionCache.GetOption(_optionRootInstrument.OptionRootId, _selectedExpiry.OptionDate, _selectedStrike.RawStrike, PutCallType.CALL);
                put = _optionCache.GetOption(_optionRootInstrument.OptionRootId, _selectedExpiry.OptionDate, _selectedStrike.RawStrike, PutCallType.PUT);
            }

            var supportedCallPuts = new List<PutCallType>();
            var prevSelectedCallPut = PutCallType.Invalid;

            // A side is offered when the cache has that option and it is tradable or the tradable
            // filter is off; the current side is remembered only while it is still offered.
            if (call != null && (call.Tradable || !TradableOnly))
            {
                supportedCallPuts.Add(PutCallType.CALL);
                if (GetSelectedCallPutValue() == PutCallType.CALL)
                {
                    prevSelectedCallPut = GetSelectedCallPutValue();
                }
            }
            if (put != null && (put.Tradable || !TradableOnly))
            {
                supportedCallPuts.Add(PutCallType.PUT);
                if (GetSelectedCallPutValue() == PutCallType.PUT)
                {
                    prevSelectedCallPut = GetSelectedCallPutValue();
                }
            }

            // The combo list is rebuilt only when the offered sides differ, by count, or by value
            // when exactly one side is offered. Two entries are always call then put, so keeping
            // the old list keeps the item instances and the current selection.
            if (supportedCallPuts.Count != SupportedCallPuts.Count
                || (supportedCallPuts.Count == 1 && SupportedCallPuts.Count == 1 && (int)supportedCallPuts[0] != SupportedCallPuts[0].IntData))
            {
                var callPuts = new List<SimpleComboItem>();
                foreach (var callPut in supportedCallPuts)
                {
                    callPuts.Add(new SimpleComboItem(StringHelper.GetString(callPut), (int)callPut));
                }
                SupportedCallPuts = callPuts;
            }

            SimpleComboItem callPutToSelect = null;

            // Preference order: the resolved option's own side when it is tradable and offered,
            // then the previously selected side, then call before put.
            if (_optionInfo != null && _optionInfo.PutCallType != PutCallType.Invalid && _optionInfo.Tradable && SupportedCallPuts.Any(o => o.IntData == (int)_optionInfo.PutCallType))
            {
                callPutToSelect = GetCallPutToSelect(_optionInfo.PutCallType);
            }
            else if (prevSelectedCallPut != PutCallType.Invalid && SupportedCallPuts.Any(o => o.IntData == (int)prevSelectedCallPut))
            {
                callPutToSelect = GetCallPutToSelect(prevSelectedCallPut);
            }
            else
            {
                if (call != null && (call.Tradable || !TradableOnly))
                {
                    callPutToSelect = GetCallPutToSelect(PutCallType.CALL);
                }
                else if (put != null && (put.Tradable || !TradableOnly))
                {
                    callPutToSelect = GetCallPutToSelect(PutCallType.PUT);
                }
            }

            SelectedCallPut = callPutToSelect;
        }

        private SimpleComboItem GetCallPutToSelect(PutCallType putCall)
        {
            if (putCall == PutCallType.Invalid)
            {
                return null;
            }

            // Falls back to the first offered item when the requested side is not in the list.
            return SupportedCallPuts.FirstOrDefault(o => o.IntData == (int)putCall) ?? SupportedCallPuts.FirstOrDefault();
        }

        private PutCallType GetSelectedCallPutValue()
        {
            // No selection maps to Invalid.
            var selectedCallPutValue = PutCallType.Invalid;

            if (_selectedCallPut != null)
            {
                selectedCallPutValue = (PutCallType)_selectedCallPut.IntData;
            }

            return selectedCallPutValue;
        }

        private void UpdateSpecificOptionInstrument()
        {
            // Any missing selection clears the resolved option and the specific instrument.
            if (_optionRootInstrument == null || _selectedExpiry == null || _selectedStrike == null)
            {
                _optionInfo = null;
            }
            else
            {
                // With no side selected, the cache is asked with Invalid as the side.
                _optionInfo = _optionCache.GetOption(_optionRootInstrument.OptionRootId, _selectedExpiry.OptionDate, _selectedStrike.RawStrike, GetSelectedCallPutValue());
            }

            // Assigning here runs the setter's reverse path, the root check and expiry selection,
            // against the selections just made.
            SpecificOptionInstrument = _optionInfo == null ? null : GetSpecificOption(_optionRootInstrument, _optionInfo);
        }

        /// <summary>
        /// Set by the root-expansion error handler and read when the cache wait ends; cleared when
        /// a new wait starts.
        /// </summary>
        private bool HasExpansionError { get; set; }

        private void ReportAnyErrors()
        {
            if (HasExpansionError)
            {
                _validationInfos.Add(new ValidationInfo(ValidationStatus.Error, OptionRootInstrumentPropertyName, Strings.RootExpansionFailure));
            }
            else if (_optionRootInstrument != null && _optionRootInstrument.IsValid)
            {
                // A valid root that ends its load with no expiry selected or no strikes is
                // reported as having no tradable options.
                if (_selectedExpiry == null || _supportedStrikes.Count == 0)
                {
                    _validationInfos.Add(new ValidationInfo(ValidationStatus.Error, OptionRootInstrumentPropertyName, Strings.NoTradableOptions));
                }
            }
            OnPropertyChanged(ValidationResultPropertyName);
        }

        private void ResetAnyErrors()
        {
            HasExpansionError = false;
            _validationInfos.Clear();
            OnPropertyChanged(ValidationResultPropertyName);
        }

        private InstrumentData GetOptionRoot(InstrumentData specificOption)
        {
            // The root instrument is looked up from the option's root id and instrument type.
            return _instrumentHandler.GetInstrument(InstrumentPersistData.CreateFromIds(specificOption.OptionRootId, -1, specificOption.Type));
        }

        private InstrumentData GetSpecificOption(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            // Built from the root's id and type plus the option's Uic.
            return _instrumentHandler.GetInstrument(InstrumentPersistData.CreateFromIds(optionRoot.OptionRootId, optionInfo.Uic, optionRoot.Type));
        }

        private InstrumentData GetUnderlyingInstrument(InstrumentData optionRoot, IOptionInfo optionInfo)
        {
            // The underlying is looked up by the option's UnderlyingUic together with the root's
            // base instrument type.
            return _instrumentHandler.GetInstrument(optionInfo.UnderlyingUic, optionRoot.BaseInstrumentType);
        }
    }
}
