/*
 * Backs the algorithmic-order tab of a trade ticket. It picks a strategy from the loaded strategy
 * groups, forwards order parameters into that strategy, saves each value in ModuleProperties and
 * raises change notifications for the view. Values flow in from the UI or from saved
 * ModuleProperties through property setters into the active IAlgorithmicOrderStrategy, while
 * prices, trade state and feed values flow back from the trade interface through its events.
 * SetTradeInterface is the hub: it rewires subscriptions and validators, reapplies strategy order
 * types and durations, then restores saved state, with InitializeFromModuleProperties succeeding
 * at most once to replay the saved strategy and its parameters. Auto-suggested prices are deferred
 * through a waiting flag and a set of pending fields, and are retried on each trade data update.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
    using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels;
    using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.Enums;
    using Dalneza.FrontEnd.ClientStation.Modules.Helpers;
    using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
    using Dalneza.FrontEnd.Utils;
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Clients.AlgorithmicOrders;
    using Dalneza.Mits2.Communication.Clients.Enums;

    /// <summary>
    /// Tab model for algorithmic orders over IAlgorithmicOrderTradeInterface; it hands the base
    /// constructor a NullAlgorithmicOrderTradeInterface.
    /// </summary>
    public class AlgorithmicOrderModel : TabInformationModelBase<IAlgorithmicOrderTradeInterface>, IAlgorithmicOrderModel
    {
        /// <summary>
        /// Owns the strategy groups and brokers. Its Cache is attached in the constructor only when
        /// a connection exists, so StrategyGroups may stay null; FilterValidStrategies and both
        /// SetStrategy overloads check for that.
        /// </summary>
        private readonly AlgorithmicOrderLoader _algorithmicOrderLoader = new AlgorithmicOrderLoader();

        /// <summary>
        /// Supplies the USD exchange rate used by UpdateMinimumOrderQuantity; its ExchangeRate
        /// notification recomputes that minimum, and SetTradeInterface hands it the current trade
        /// logic.
        /// </summary>
        private readonly IExchangeRateProvider _exchangeRateProvider;

        /// <summary>
        /// Schedule source for SetupCustomStartEndTimes and for loading strategy data;
        /// InitializeStartEndTimeFromModuleProperties builds a separate instance for rolling saved
        /// times forward.
        /// </summary>
        private readonly IInstrumentTradingSchedulesProvider _instrumentTradingSchedulesProvider;

        /// <summary>
        /// Exposed as Validator. It combines the active strategy, added as primary in
        /// DoSetStrategy, with the account allocation validator and the trade logic, added in
        /// SetTradeInterface; only an Error status from it blocks placing or enabling an order.
        /// </summary>
        private readonly ValidationAggregator _validatorAggregator = new ValidationAggregator();

        /// <summary>
        /// Checks account allocation on account and instrument changes; it is registered with the
        /// aggregator only while a real trade interface is set.
        /// </summary>
        private readonly AccountAllocationValidator _accountAllocationValidator;

        /// <summary>
        /// Set when Price receives an auto-suggest placeholder or BuySell changes;
        /// TradeInterface_TradeDataUpdated then retries GetNewPrice with _suggestPrices on each
        /// trade data update.
        /// </summary>
        private bool _waitingForPrice;

        /// <summary>
        /// Flags naming which price fields the next suggestion should fill. SetPrices clears it to
        /// None only after filling, so it survives a GetNewPrice call that found no usable bid and
        /// ask.
        /// </summary>
        private AlgorithmicOrderAutoSuggestPriceField _suggestPrices;

        private int _displayExchangeId;
        private bool _isEnabled;
        private double _minimumValidOrderQuantity;
        /// <summary>
        /// Tri-state market flag: null until the first valid market data arrives, then true or
        /// false; only a later flip between true and false recomputes the start and end times.
        /// </summary>
        private bool? _lastTimeMarketWasClosed;

        /// <summary>
        /// Wires the validator, strategy broker model, exchange rate provider and schedules before
        /// touching the strategy cache. When the cache already has data, strategies load at once;
        /// the update event covers later refreshes and data that arrives after construction.
        /// Without a shell connection no cache is attached and no strategies load.
        /// </summary>
        public AlgorithmicOrderModel(
            IModelFactory modelFactory,
            IInstrumentAlerterFactory alerterFactory,
            ITradeTicketModuleProperties moduleProperties,
            IShell shell,
            IClientInformation clientInfo)
            : base(alerterFactory, modelFactory, moduleProperties, clientInfo, new NullAlgorithmicOrderTradeInterface(), shell)
        {
            // Rejects a null moduleProperties with ArgumentNullException before any of this
            // model's subscriptions are made.
            if (moduleProperties == null)
            {
                throw new ArgumentNullException("moduleProperties");
            }

            // Sets up the net-value alerters before any trade interface exists;
            // SetNetValueAlertersInstrument later points them at the instrument.
            InitializeNetValueAlerters();
            this._validatorAggregator.ValidationResultChanged += this.ValidatorAggregatorValidationResultChanged;

            // Created by the model factory with this model passed in; disposed in Dispose.
            this.StrategyBrokerModel = this.ModelFactory.CreateStrategyBrokerModel(this);

            // Created from the shell and observed for ExchangeRate changes, which recompute the
            // minimum order quantity.
            this._exchangeRateProvider = new ExchangeRateProvider(shell);
            this._exchangeRateProvider.PropertyChanged += this.ExchangeRateProviderPropertyChanged;

            this._instrumentTradingSchedulesProvider = new InstrumentTradingSchedulesProvider();

            if (shell.Connection != null)
            {
                // Takes the shared strategy cache from the shell's services; the immediate load
                // below is skipped if its data is not ready.
                this._algorithmicOrderLoader.Cache = shell.Services.GetService<IAlgorithmicOrderStrategiesCache>();
                if (this._algorithmicOrderLoader.Cache.DataReady)
                {
                    this._algorithmicOrderLoader.LoadAlgorithmicOrderData(this._exchangeRateProvider, this._instrumentTradingSchedulesProvider);
                }

                // Subscribed after the optional immediate load, so each later cache update reloads
                // the strategy data.
                this._algorithmicOrderLoader.Cache.AlgorithmicOrderStrategiesCacheUpdated += this.UpdateAlgorithmicOrderCache;
            }

            this._accountAllocationValidator = new AccountAllocationValidator();

            // Tab visibility depends on which instrument types the client may trade
            // algorithmically, so changes there re-evaluate it.
            this.ClientInformation.AlgorithmicOrderEnabledInstrumentTypesUpdated += this.AlgorithmicOrderEnabledInstrumentTypesUpdated;

            // Null marks the market state as not yet observed; see
            // UpdateStartEndTimesOnMarketStateChange.
            this._lastTimeMarketWasClosed = null;
        }

        /// <summary>
        /// Raised only when ShowAlgorithmicOrderTab actually changes value.
        /// </summary>
        public event EventHandler ShowAlgorithmicOrderTabChanged;

        /// <summary>
        /// Forwards the trade interface's ApproveOrderTrade event with this model as sender.
        /// </summary>
        public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrders;

        /// <summary>
        /// Forwards the trade interface's disclaimer request with this model as sender.
        /// </summary>
        public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

        /// <summary>
        /// Exchange symbol of the current instrument, or an empty string when the instrument or its
        /// exchange is unknown; strategies are matched against this text.
        /// </summary>
        public string ExchangeName
        {
            get
            {
                return GetExchangeName(this.Instrument);
            }
        }

        public IAlgorithmicOrderStrategy Strategy { get; private set; }

        /// <summary>
        /// Returns the aggregator rather than a single validator, so the view sees the combined
        /// strategy, allocation and trade logic result.
        /// </summary>
        public override IValidator Validator
        {
            get { return this._validatorAggregator; }
        }

        /// <summary>
        /// Contract parameters come from the trade interface, not from the strategy.
        /// </summary>
        public override ContractParameters ContractParameters
        {
            get { return this.TradeInterface.GetContractParameters(); }
        }

        /// <summary>
        /// True only with a selected strategy, no aggregated Error status (warnings still allow it)
        /// and the trade interface's own consent; CanEnablePlaceOrder applies the same first two
        /// checks.
        /// </summary>
        public bool CanPlaceOrder
        {
            get { return this.Strategy != null && this._validatorAggregator.ValidationResult.Status != ValidationStatus.Error && this.TradeInterface.CanPlaceOrder; }
        }

        public bool CanEnablePlaceOrder
        {
            get { return this.Strategy != null && this._validatorAggregator.ValidationResult.Status != ValidationStatus.Error && this.TradeInterface.CanEnablePlaceOrder; }
        }

        public bool EnableBeforeOrder
        {
            get { return this.TradeInterface.EnableBeforeOrder; }
        }

        /// <summary>
        /// Short-circuits: the trade interface's EnablePlaceOrder is only called when a strategy
        /// exists and validation has no error.
        /// </summary>
        public bool EnablePlaceOrder()
        {
            return this.Strategy != null && this._validatorAggregator.ValidationResult.Status != ValidationStatus.Error && this.TradeInterface.EnablePlaceOrder();
        }

        /// <summary>
        /// Order side as held by the trade interface; SetBuySell changes it.
        /// </summary>
        public BuySellType BuySell
        {
            get
            {
                return this.TradeInterface.BuySell;
            }
        }

        /// <summary>
        /// Starts true; UpdateShowAlgorithmicOrderTab later narrows it to clients and instruments
        /// with algorithmic trading and at least one valid strategy group.
        /// </summary>
        private bool _showAlgorithmicOrderTab = true;

        public bool ShowAlgorithmicOrderTab
        {
            get
            {
                return this._showAlgorithmicOrderTab;
            }

            private set
            {
                if (this._showAlgorithmicOrderTab != value)
                {
                    this._showAlgorithmicOrderTab = value;
                    this.OnShowAlgorithmicOrderTabChanged();
                }
            }
        }

        /// <summary>
        /// Bound enable flag for the inputs; UpdateEnabledState sets it after order processing and
        /// after trade state updates.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this._isEnabled;
            }

            set
            {
                if (this._isEnabled != value)
                {
                    this._isEnabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>
        /// Feed values start as NaN, meaning not yet received; because NaN never equals NaN,
        /// assigning NaN again still raises a notification.
        /// </summary>
        private double _lastPrice = double.NaN;

        public override double LastPrice
        {
            get
            {
                return this._lastPrice;
            }

            protected set
            {
                if (this._lastPrice != value)
                {
                    this._lastPrice = value;
                    this.OnPropertyChanged("LastPrice");
                }
            }
        }

        /// <summary>
        /// Set from the feed's DisplayExchangeId field and reset to -1 when the instrument changes.
        /// </summary>
        public override int DisplayExchangeId
        {
            get
            {
                return this._displayExchangeId;
            }

            protected set
            {
                if (this._displayExchangeId != value)
                {
                    this._displayExchangeId = value;
                    this.OnPropertyChanged("DisplayExchangeId");
                }
            }
        }

        /// <summary>
        /// Show flags in this model come from what the trade interface supports.
        /// </summary>
        public override bool ShowLastTraded
        {
            get
            {
                return this.TradeInterface.SupportsLastTraded;
            }
        }

        public override bool ShowPercentChange
        {
            get
            {
                return this.TradeInterface.SupportsPercentChange;
            }
        }

        /// <summary>
        /// Delegates to the strategy, returning false without one, and refreshes Enabled whether or
        /// not processing happened, since a pending trade disables the inputs.
        /// </summary>
        public bool ProcessOrder()
        {
            bool processed = false;
            if (this.Strategy != null)
            {
                processed = this.Strategy.ProcessOrder();
            }

            this.UpdateEnabledState();
            return processed;
        }

        /// <summary>
        /// Reads and writes the trade logic's flag; with no trade logic the getter reports false
        /// and the setter does nothing.
        /// </summary>
        public bool IsOrderDurationSetByUser
        {
            get
            {
                if (this.TradeInterface == null ||
                    this.TradeInterface.TradeLogic == null)
                {
                    return false;
                }

                return this.TradeInterface.TradeLogic.IsOrderDurationSetByUser;
            }

            set
            {
                if (this.TradeInterface == null ||
                    this.TradeInterface.TradeLogic == null)
                {
                    return;
                }

                this.TradeInterface.TradeLogic.IsOrderDurationSetByUser = value;
            }
        }

        /// <summary>
        /// The getter falls back to OrderDuration.None without a trade interface. The setter
        /// ignores null, passes the duration to the trade logic as a user choice and then marks the
        /// duration as set by the user.
        /// </summary>
        public OrderDuration OrderDuration
        {
            get
            {
                if (this.TradeInterface == null)
                {
                    return OrderDuration.None;
                }

                return this.TradeInterface.OrderDuration;
            }

            set
            {
                if (value != null)
                {
                    this.TradeInterface.TradeLogic.SetOrderDuration(value, true);

                    this.IsOrderDurationSetByUser = true;
                }
            }
        }

        /// <summary>
        /// Without trade logic or a supported list this returns a one-element array holding the
        /// default DurationType value, not an empty array, so IsSupportedDurationType accepts that
        /// default value.
        /// </summary>
        public DurationType[] SupportedOrderDurations
        {
            get
            {
                if (this.TradeInterface == null || this.TradeInterface.TradeLogic == null || this.TradeInterface.TradeLogic.AlgorithmicOrderSupportedDurations == null)
                {
                    return new DurationType[1];
                }

                return this.TradeInterface.TradeLogic.AlgorithmicOrderSupportedDurations;
            }
        }

        /// <summary>
        /// Preset period end dates from the trade logic, or an empty dictionary without one, which
        /// makes SetOrderDuration ignore any Date duration.
        /// </summary>
        public Dictionary<DurationPeriod, DateTime> SupportedOrderDurationPeriodEndDates
        {
            get
            {
                if (this.TradeInterface == null || this.TradeInterface.TradeLogic == null)
                {
                    return new Dictionary<DurationPeriod, DateTime>();
                }

                return this.TradeInterface.TradeLogic.SupportedOrderDurationPeriodEndDates;
            }
        }

        /// <summary>
        /// Applies a duration only when its type is supported. Date durations also need the period
        /// in SupportedOrderDurationPeriodEndDates: a Custom period keeps the caller's date but
        /// caps it at the instrument's last trading date, and any other period takes its date from
        /// that dictionary. Each accepted duration goes to the trade logic and is saved in
        /// ModuleProperties as type, expiry date and period. Example: a Custom date three months
        /// out for an instrument whose last trading date is next month is saved as that last
        /// trading date.
        /// </summary>
        public void SetOrderDuration(DurationType type, DateTime date, DurationPeriod period, bool userInteraction)
        {
            if (this.IsSupportedDurationType(type))
            {
                if (type == DurationType.Date)
                {
                    if (this.SupportedOrderDurationPeriodEndDates.ContainsKey(period))
                    {
                        if (period == DurationPeriod.Custom)
                        {
                            // Custom dates need the instrument's last trading date, so nothing is
                            // applied without an instrument.
                            if (this.TradeInterface.Instrument == null)
                            {
                                return;
                            }

                            // DateTime.MinValue means no last trading date is known, so the cap
                            // only applies when a real date exists; the caller's value is compared
                            // by its date part.
                            if (this.TradeInterface.Instrument.LastTradingDate != DateTime.MinValue && date.Date > TradeInterface.Instrument.LastTradingDate)
                            {
                                date = TradeInterface.Instrument.LastTradingDate;
                            }
                        }
                        else
                        {
                            // Preset periods ignore the caller's date and use the end date
                            // provided by the trade logic.
                            date = this.SupportedOrderDurationPeriodEndDates[period];
                        }

                        this.TradeInterface.TradeLogic.SetOrderDuration(new OrderDuration(type, date, period), userInteraction);
                        this.ModuleProperties.AlgoritmicOrderDuration = type;
                        this.ModuleProperties.AlgoritmicOrderExpiryDate = date;
                        this.ModuleProperties.AlgoritmicOrderDurationPeriod = period;
                    }
                }
                else
                {
                    // Non-Date durations need no period check and save the caller's date and
                    // period unchanged.
                    this.TradeInterface.TradeLogic.SetOrderDuration(new OrderDuration(type, date, period), userInteraction);
                    this.ModuleProperties.AlgoritmicOrderDuration = type;
                    this.ModuleProperties.AlgoritmicOrderExpiryDate = date;
                    this.ModuleProperties.AlgoritmicOrderDurationPeriod = period;
                }
            }
        }

        /// <summary>
        /// Linear scan of SupportedOrderDurations, including its one-element fallback.
        /// </summary>
        private bool IsSupportedDurationType(DurationType durationType)
        {
            return this.SupportedOrderDurations.Any(supportedDurationType => supportedDurationType == durationType);
        }

        /// <summary>
        /// The setter applies the type as a non-user change and raises OrderType even when
        /// SetOrderType rejected an unsupported type.
        /// </summary>
        public OrderType OrderType
        {
            get
            {
                if (this.TradeInterface == null)
                {
                    return OrderType.None;
                }

                return this.TradeInterface.OrderType;
            }

            set
            {
                this.SetOrderType(value, false);
                this.OnPropertyChanged("OrderType");
            }
        }

        /// <summary>
        /// Only supported types are applied. It marks the duration as user-set, sends the type to
        /// the trade logic and saves what the trade logic reports back, which may differ from the
        /// request. The limit price input is enabled for every type except Market, even when no
        /// trade logic exists.
        /// </summary>
        public void SetOrderType(OrderType type, bool userInteraction)
        {
            if (this.IsSupportedOrderType(type))
            {
                this.IsOrderDurationSetByUser = true;
                if (this.TradeInterface != null && this.TradeInterface.TradeLogic != null)
                {
                    this.TradeInterface.TradeLogic.SetOrderType(type, userInteraction);
                    this.ModuleProperties.AlgoritmicOrderType = this.TradeInterface.TradeLogic.OrderType;
                }

                this.LimitPriceEnabled = type != OrderType.Market;
            }
        }

        /// <summary>
        /// Shared empty result for the getter when there is no trade interface or no supported
        /// list.
        /// </summary>
        private static readonly OrderType[] s_emptyOrderTypes = new OrderType[0];

        /// <summary>
        /// The setter goes through SetSupportedOrderTypes, so assigning an equal array does not
        /// reapply the filter.
        /// </summary>
        public OrderType[] SupportedOrderTypes
        {
            get
            {
                if (this.TradeInterface == null)
                {
                    return AlgorithmicOrderModel.s_emptyOrderTypes;
                }

                if (this.TradeInterface.SupportedOrderTypes == null)
                {
                    return AlgorithmicOrderModel.s_emptyOrderTypes;
                }

                return this.TradeInterface.SupportedOrderTypes;
            }

            set
            {
                this.SetSupportedOrderTypes(value);
            }
        }

        /// <summary>
        /// Starts true; SetOrderType turns it off only for Market orders. The setter notifies on
        /// every assignment, changed or not.
        /// </summary>
        private bool _limitPriceEnabled = true;

        public bool LimitPriceEnabled
        {
            get
            {
                return this._limitPriceEnabled;
            }

            set
            {
                this._limitPriceEnabled = value;
                this.OnPropertyChanged("LimitPriceEnabled");
            }
        }

        /// <summary>
        /// Compares element by element with the current list and updates the trade interface's
        /// order type filter only when they differ.
        /// </summary>
        protected void SetSupportedOrderTypes(OrderType[] orderTypes)
        {
            if (!Algorithms.ArrayEquals(this.TradeInterface.SupportedOrderTypes, orderTypes))
            {
                this.TradeInterface.SetSupportedOrderTypesFilter(orderTypes);
            }
        }

        /// <summary>
        /// Checks against the getter's result, so with no trade interface every type counts as
        /// unsupported.
        /// </summary>
        public bool IsSupportedOrderType(OrderType orderType)
        {
            return this.SupportedOrderTypes.Any(supportedOrderType => supportedOrderType == orderType);
        }

        /// <summary>
        /// Public entry for initialization; if the guards in InitializeFromModuleProperties fail,
        /// Initialized stays false and later SetTradeInterface or instrument change calls retry.
        /// </summary>
        public void Initialize()
        {
            this.InitializeFromModuleProperties();
        }

        /// <summary>
        /// Becomes true once saved module properties have been replayed; ResetValues and the
        /// panel-state setters do nothing before then.
        /// </summary>
        public bool Initialized { get; private set; }

        private void OnShowAlgorithmicOrderTabChanged()
        {
            this.ShowAlgorithmicOrderTabChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reloads strategies from the cache whenever it reports an update.
        /// </summary>
        private void UpdateAlgorithmicOrderCache(object sender, EventArgs e)
        {
            this._algorithmicOrderLoader.LoadAlgorithmicOrderData(this._exchangeRateProvider, this._instrumentTradingSchedulesProvider);
        }

        /// <summary>
        /// Builds the list of strategy groups offering a strategy for the saved instrument's
        /// exchange, its instrument type and the saved account's type. A missing instrument gives
        /// an empty exchange name and InstrumentTypes.None, and a missing or unknown account counts
        /// as AccountType.Normal. The result replaces ValidStrategyGroups, which drives whether the
        /// tab is shown.
        /// </summary>
        private void FilterValidStrategies()
        {
            IList<IAlgorithmicOrderStrategyGroup> groupList = new List<IAlgorithmicOrderStrategyGroup>();
            InstrumentData instrument = null;
            if (this.ModuleProperties != null && this.ModuleProperties.Instrument != null)
            {
                instrument = this.ModuleProperties.Instrument;
            }

            string exchange = GetExchangeName(instrument);
            InstrumentTypes instrumentTypes = instrument == null ? InstrumentTypes.None : instrument.Type;
            AccountType accountType = AccountType.Normal;
            if (this.ModuleProperties != null && this.ModuleProperties.Account != null)
            {
                Account account = this.ClientInformation.GetAccount(this.ModuleProperties.Account);
                if (account != null)
                {
                    accountType = account.Type;
                }
            }

            // With no strategy data loaded the list stays empty, which hides the tab.
            if (this._algorithmicOrderLoader.StrategyGroups != null)
            {
                foreach (var group in this._algorithmicOrderLoader.StrategyGroups)
                {
                    if (group.HasStrategyForExchange(exchange, instrumentTypes, accountType))
                    {
                        groupList.Add(group);
                    }
                }
            }

            // Saves StrategyName before ValidStrategyGroups changes and writes it back afterwards,
            // so a handler of that change notification that alters the saved name is undone.
            if (this.ModuleProperties != null)
            {
                var currentStrategyName = this.ModuleProperties.StrategyName;
                this.ValidStrategyGroups = groupList;
                ModuleProperties.StrategyName = currentStrategyName;
            }
        }

        /// <summary>
        /// Replays saved ModuleProperties into the strategy and the parameter setters. It returns
        /// early when already initialized, when no real trade interface is set, or when the trade
        /// interface's instrument differs from the saved one, since saved parameters belong to that
        /// instrument. After setting Initialized it loads the default strategy if the saved one was
        /// not found, otherwise it announces the group; the final notifications refresh the
        /// collapsible panels and enabled parameters.
        /// </summary>
        private void InitializeFromModuleProperties()
        {
            if (this.ModuleProperties == null || this.Initialized || !this.IsTradeInterfaceSet() || this.Instrument != this.ModuleProperties.Instrument)
            {
                return;
            }

            // Every saved value is read into a local first, because the steps below write back
            // into ModuleProperties: each setter saves its value, SetupCustomStartEndTimes
            // overwrites the start and end times, and EnableParameters replaces the enabled list
            // before later values are applied.
            var enabledParameters = this.ModuleProperties.EnabledParameters;
            var urgency = this.ModuleProperties.Urgency;
            var minimumVolume = this.ModuleProperties.MinimumVolume;
            var limitPrice = this.ModuleProperties.LimitPrice;
            var minimumQuantity = this.ModuleProperties.MinimumQuantity;
            var volumeLimit = this.ModuleProperties.VolumeLimit;
            var volumeReference = this.ModuleProperties.VolumeReference;
            var darkPostingStrategy = this.ModuleProperties.DarkPostingStrategy;
            var customStartTime = this.ModuleProperties.StartTime;
            var customEndTime = this.ModuleProperties.EndTime;
            var useDefaultStartTime = this.ModuleProperties.UseDefaultStartTime;
            var useDefaultEndTime = this.ModuleProperties.UseDefaultEndTime;
            var excludedAuctions = this.ModuleProperties.ExcludedAuctions;
            var useTargetSchedule = this.ModuleProperties.UseTargetSchedule;
            var displayQuantityMode = this.ModuleProperties.DisplayQuantityMode;
            var displayQuantityShares = this.ModuleProperties.DisplayQuantityShares;
            var displayQuantityAverageDepth = this.ModuleProperties.DisplayQuantityAverageDepth;
            var displayQuantityChecked = this.ModuleProperties.DisplayQuantityChecked;
            var iWouldLevel = this.ModuleProperties.IWouldLevel;
            var useDarkBlockCross = this.ModuleProperties.UseDarkBlockCross;
            var useDarkBlockPosting = this.ModuleProperties.UseDarkBlockPosting;
            var darkBlockLimitPrice = this.ModuleProperties.DarkBlockLimitPrice;
            var nighthawkAllocationRate = this.ModuleProperties.NighthawkAllocationRate;
            var includedAuctions = this.ModuleProperties.IncludedAuctions;
            var useIncludedAuctions = this.ModuleProperties.UseIncludedAuctions;
            var executionStyle = this.ModuleProperties.ExecutionStyle;

            // Setters are suspended while the saved strategy is selected, and the finally resumes
            // them even if SetStrategy throws.
            try
            {
                ModuleProperties.SuspendPropertySetters();
                                
                // Initialized is still false here, so DoSetStrategy neither overwrites the saved
                // names nor runs ResetValues.
                this.SetStrategy(this.ModuleProperties.StrategyName, this.ModuleProperties.BrokerName);
            }
            finally
            {
                ModuleProperties.ResumePropertySetters();
            }

            // Parameters are applied after the strategy, so each setter also forwards its value
            // into the selected strategy.
            this.EnableParameters(enabledParameters);
            this.Urgency = urgency;
            this.MinimumVolume = minimumVolume;
            // Price is applied early so that IWouldLevel and DarkBlockLimitPrice, which fall back
            // to Price for auto-suggest placeholders, see the saved limit price.
            this.Price = limitPrice;
            // Duration starts as end of day here; when called from SetTradeInterface,
            // RestoreDurationType later restores the saved duration.
            this.OrderDuration = new OrderDuration(DurationType.EndOfDay);
            this.MinimumQuantity = minimumQuantity;
            this.VolumeLimit = volumeLimit;
            this.VolumeReference = volumeReference;
            this.DarkPostingStrategy = darkPostingStrategy;
            this.InitializeStartEndTimeFromModuleProperties(customStartTime, customEndTime, useDefaultStartTime, useDefaultEndTime);
            this.ExcludedAuctions = excludedAuctions;
            this.UseTargetSchedule = useTargetSchedule;
            this.DisplayQuantityMode = displayQuantityMode;
            this.DisplayQuantityShares = displayQuantityShares;
            this.DisplayQuantityAverageDepth = displayQuantityAverageDepth;
            this.DisplayQuantityChecked = displayQuantityChecked;
            this.IWouldLevel = iWouldLevel;
            this.UseDarkBlockCross = useDarkBlockCross;
            this.UseDarkBlockPosting = useDarkBlockPosting;
            this.DarkBlockLimitPrice = darkBlockLimitPrice;
            this.NighthawkAllocationRate = nighthawkAllocationRate;
            this.IncludedAuctions = includedAuctions;
            this.UseIncludedAuctions = useIncludedAuctions;
            this.ExecutionStyle = executionStyle;
            // Must be set before LoadDefaultStrategy, so that choosing the default strategy runs
            // ResetValues and applies that strategy's defaults.
            this.Initialized = true;

            // A null Strategy means the saved name and broker matched nothing in the loaded
            // groups.
            if (this.Strategy == null)
            {
                this.LoadDefaultStrategy();
            }
            else
            {
                this.OnPropertyChanged("StrategyGroup");
            }

            this.OnPropertyChanged("TimeConfigurationPanelCollapsed");
            this.OnPropertyChanged("DarkBlockPostingPanelCollapsed");
            this.OnPropertyChanged("DisplayQuantityPanelCollapsed");
            this.OnPropertyChanged("EnabledParameter");
        }

        /// <summary>
        /// Recomputes the schedule times first, then applies the saved custom times. When the
        /// schedule's start or end date lies after the saved one, the saved times come from an
        /// earlier session: they are wrapped as OLE Automation date parameters, passed to
        /// AlgorithmicOrderStrategy.RollTimesForwardIfMarketIsClosed with the current UTC time, and
        /// read back. Example: times saved on Monday and reopened on Tuesday give a Tuesday
        /// schedule date later than Monday, so rolling is attempted.
        /// </summary>
        private void InitializeStartEndTimeFromModuleProperties(DateTime customStartTime, DateTime customEndTime, bool useDefaultStartTime, bool useDefaultEndTime)
        {
            this.SetupCustomStartEndTimes();

            if (this.TradingScheduleStartTime.Date > customStartTime.Date || this.TradingScheduleEndTime.Date > customEndTime.Date)
            {
                var instrumentTradingSchedulesProvider = new InstrumentTradingSchedulesProvider();
                var timeParameter = new AlgorithmicOrderParameter<double>(
                    (int)AlgorithmicOrderMetaParameter.StartTime,
                    customStartTime.ToOADate());
                var endTimeParameter = new AlgorithmicOrderParameter<double>(
                    (int)AlgorithmicOrderMetaParameter.EndTime,
                    customEndTime.ToOADate());

                AlgorithmicOrderStrategy.RollTimesForwardIfMarketIsClosed(
                    this.TradeInterface,
                    instrumentTradingSchedulesProvider,
                    DateTime.UtcNow,
                    timeParameter,
                    endTimeParameter,
                    true);

                // Parameter values come back as objects, so they are converted to double before
                // the OLE Automation dates become DateTime again.
                customStartTime = DateTime.FromOADate(Convert.ToDouble(timeParameter.ValueAsObject));
                customEndTime = DateTime.FromOADate(Convert.ToDouble(endTimeParameter.ValueAsObject));
            }

            // Custom times are applied before the use-default flags, and those flags decide
            // whether the strategy's start and end time parameters are enabled.
            this.CustomStartTime = customStartTime;
            this.CustomEndTime = customEndTime;
            this.UseDefaultStartTime = useDefaultStartTime;
            this.UseDefaultEndTime = useDefaultEndTime;
        }

        /// <summary>
        /// Asks the loader for the default group and broker for this exchange, instrument type and
        /// account type (Normal without an account); nothing happens without an instrument, and
        /// SetStrategy ignores a group that is not among the loaded groups.
        /// </summary>
        private void LoadDefaultStrategy()
        {
            if (this.Instrument != null)
            {
                IAlgorithmicOrderStrategyGroup group;
                IAlgorithmicOrderBroker broker;

                this._algorithmicOrderLoader.GetDefaultStrategy(this.ExchangeName, this.Instrument.Type, this.Account == null ? AccountType.Normal : this.Account.Type, out group, out broker);
                this.SetStrategy(group, broker);
            }
        }

        /// <summary>
        /// Client-level flag changes re-evaluate visibility without refreshing the flags from the
        /// server.
        /// </summary>
        private void AlgorithmicOrderEnabledInstrumentTypesUpdated(object sender, EventArgs e)
        {
            this.UpdateShowAlgorithmicOrderTab(false);
        }

        /// <summary>
        /// Decides whether the tab is shown after refiltering the valid groups. With an account and
        /// an instrument saved, the instrument type must be covered by the client's enabled
        /// instrument-type flags and at least one valid group must exist; needRefresh first reloads
        /// those flags and stops, leaving visibility unchanged, unless the refresh reports Loaded.
        /// Without account or instrument, visibility depends on the valid groups alone. An account
        /// unknown to ClientInformation leaves visibility unchanged.
        /// </summary>
        public void UpdateShowAlgorithmicOrderTab(bool needRefresh)
        {
            this.FilterValidStrategies();

            if (this.ModuleProperties.Account != null && this.ModuleProperties.Instrument != null)
            {
                var account = this.ClientInformation.GetAccount(this.ModuleProperties.Account);
                if (account != null)
                {
                    if (needRefresh)
                    {
                        var refreshResult = this.ClientInformation.RefreshAlgorithmicOrderEnabledInstrumentTypes(account.ClientId);
                        if (refreshResult != RefreshStatus.Loaded)
                        {
                            return;
                        }
                    }

                    // A client missing from the dictionary, or a null dictionary, leaves this at
                    // 0, which hides the tab for any instrument type with a flag set.
                    InstrumentTypes algorithmicOrderEnabledInstrumentTypes = 0;
                    if (ClientInformation.AlgorithmicOrderEnabledInstrumentTypes != null)
                    {
                        ClientInformation.AlgorithmicOrderEnabledInstrumentTypes.TryGetValue(account.ClientId, out algorithmicOrderEnabledInstrumentTypes);
                    }

                    // Every bit of the instrument type must be enabled: with enabled flags A|B, an
                    // instrument of type A gives (A|B)&A == A and passes, while type C gives 0 and
                    // fails.
                    var show = (algorithmicOrderEnabledInstrumentTypes & this.ModuleProperties.Instrument.Type) == this.ModuleProperties.Instrument.Type;
                    if (show)
                    {
                        show = this._validGroups != null && this._validGroups.Count > 0;
                    }

                    this.ShowAlgorithmicOrderTab = show;
                }
            }
            else
            {
                this.ShowAlgorithmicOrderTab = this._validGroups != null && this._validGroups.Count > 0;
            }
        }

        /// <summary>
        /// Inputs are editable only when the trade interface allows property changes and no trade
        /// is pending.
        /// </summary>
        private void UpdateEnabledState()
        {
            var isPropertyChangeAllowed = TradeInterface.IsPropertyChangeAllowed;
            this.Enabled = isPropertyChangeAllowed && !this.TradeInterface.IsTradePending;
        }

        /// <summary>
        /// False when there is no strategy or it lists no mandatory parameters.
        /// </summary>
        public bool IsMandatory(AlgorithmicOrderMetaParameter param)
        {
            if (this.Strategy == null || this.Strategy.MandatoryParameters == null)
            {
                return false;
            }

            return this.Strategy.MandatoryParameters.Contains(param);
        }

        public bool IsParameterEnabled(AlgorithmicOrderMetaParameter param)
        {
            return this.Strategy != null && this.Strategy.IsParameterEnabled(param);
        }

        /// <summary>
        /// Updates the strategy, if any, and always the saved enabled list. The list is rebuilt as
        /// a new copy that adds the parameter only if absent and removes it only if present, so
        /// repeated calls cause no duplicates.
        /// </summary>
        public void EnableParameter(AlgorithmicOrderMetaParameter param, bool enable)
        {
            if (this.Strategy != null)
            {
                this.Strategy.SetParameterEnabled(param, enable);
            }

            List<AlgorithmicOrderMetaParameter> enabledParameters = new List<AlgorithmicOrderMetaParameter>();
            enabledParameters.AddRange(this.ModuleProperties.EnabledParameters);
            if (enable)
            {
                if (!enabledParameters.Contains(param))
                {
                    enabledParameters.Add(param);
                }
            }
            else
            {
                if (enabledParameters.Contains(param))
                {
                    enabledParameters.Remove(param);
                }
            }

            // Assigns a new list instance instead of changing the saved one in place.
            this.ModuleProperties.EnabledParameters = enabledParameters;
        }

        /// <summary>
        /// Replaces the whole enabled set in the strategy and saves the caller's list instance in
        /// ModuleProperties as given.
        /// </summary>
        public void EnableParameters(List<AlgorithmicOrderMetaParameter> parameters)
        {
            if (this.Strategy != null)
            {
                this.Strategy.SetParametersEnabled(parameters);
            }

            this.ModuleProperties.EnabledParameters = parameters;
        }

        private static string GetExchangeName(InstrumentData instrument)
        {
            if (instrument == null || instrument.Exchange == null)
            {
                return string.Empty;
            }

            return instrument.Exchange.Symbol;
        }

        /// <summary>
        /// Handler for the trade interface's validation changes; both this and the aggregator
        /// handler raise ValidationResult.
        /// </summary>
        private void ValidationResultChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("ValidationResult");
        }

        private void ValidatorAggregatorValidationResultChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("ValidationResult");
        }

        private AlgorithmicOrderStrategyUrgency _urgency;

        /// <summary>
        /// The setter maps Passive through Active to the strategy's character codes '1' to '5'; any
        /// other value, such as None, leaves 'X' and nothing is sent. The strategy receives the
        /// code on every assignment, even an unchanged one, so a newly selected strategy gets the
        /// current value; saving and notification happen only on change.
        /// </summary>
        public AlgorithmicOrderStrategyUrgency Urgency
        {
            get
            {
                return this._urgency;
            }

            set
            {
                if (this.Strategy != null)
                {
                    var urgencyChar = 'X';
                    switch (value)
                    {
                        case AlgorithmicOrderStrategyUrgency.Passive:
                            urgencyChar = '1';
                            break;
                        case AlgorithmicOrderStrategyUrgency.Defensive:
                            urgencyChar = '2';
                            break;
                        case AlgorithmicOrderStrategyUrgency.Neutral:
                            urgencyChar = '3';
                            break;
                        case AlgorithmicOrderStrategyUrgency.Aggressive:
                            urgencyChar = '4';
                            break;
                        case AlgorithmicOrderStrategyUrgency.Active:
                            urgencyChar = '5';
                            break;
                    }

                    if (urgencyChar != 'X')
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.Urgency, urgencyChar);
                    }
                }

                if (this._urgency != value)
                {
                    this._urgency = value;
                    this.ModuleProperties.Urgency = value;
                    this.OnPropertyChanged("Urgency");
                }
            }
        }

        private string _executionStyle;

        public string ExecutionStyle
        {
            get
            {
                return this._executionStyle;
            }

            // Accepts six values case-insensitively and sends their canonical spelling to the
            // strategy: "normal" is sent as "NORMAL", and anything unrecognised is not sent. The
            // stored value keeps the caller's spelling.
            set
            {
                if (this.Strategy != null)
                {
                    string executionStyleValue = null;
                    if (string.Compare(value, "NORMAL", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "NORMAL";
                    }

                    if (string.Compare(value, "OPPORTUNISTIC", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "OPPORTUNISTIC";
                    }

                    if (string.Compare(value, "STRICT", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "STRICT";
                    }

                    if (string.Compare(value, "0", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "0";
                    }

                    if (string.Compare(value, "1", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "1";
                    }

                    if (string.Compare(value, "2", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        executionStyleValue = "2";
                    }

                    if (!string.IsNullOrEmpty(executionStyleValue))
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.ExecutionStyle, executionStyleValue);
                    }
                }

                // String inequality is ordinal and case-sensitive, so "normal" after "NORMAL"
                // counts as a change and is saved.
                if (this._executionStyle != value)
                {
                    this._executionStyle = value;
                    this.ModuleProperties.ExecutionStyle = value;
                    this.OnPropertyChanged("ExecutionStyle");
                }
            }
        }

        private double _minimumVolume;

        /// <summary>
        /// NaN is ignored entirely. The notification is raised under the name
        /// MinimumVolumeProperty, which bindings have to match.
        /// </summary>
        public double MinimumVolume
        {
            get
            {
                return this._minimumVolume;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.MinimumVolume, value);
                    }

                    if (this._minimumVolume != value)
                    {
                        this._minimumVolume = value;
                        this.ModuleProperties.MinimumVolume = value;
                        this.OnPropertyChanged("MinimumVolumeProperty");
                    }
                }
            }
        }

        private double _price;

        /// <summary>
        /// NaN is ignored, but an auto-suggest placeholder is accepted and sets _waitingForPrice so
        /// trade data updates fetch a real price. On change, the fields to auto-suggest are worked
        /// out from the old price before it is overwritten, then the new price is saved and pushed
        /// to the trade interface's OrderPrice. The minimum order quantity is recomputed on every
        /// accepted assignment.
        /// </summary>
        public double Price
        {
            get
            {
                return this._price;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(value))
                    {
                        this._waitingForPrice = true;
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.LimitPrice, value);
                    }

                    if (this._price != value)
                    {
                        // Must run before _price changes, because it compares the old limit price
                        // with IWouldLevel and DarkBlockLimitPrice to see which of them were
                        // tracking it.
                        this._suggestPrices = this.GetPriceFieldsForAutosuggestion(this._price, value);

                        this._price = value;
                        this.ModuleProperties.LimitPrice = value;
                        this.OnPropertyChanged("LimitPriceProperty");

                        // If the trade interface reports this back as an OrderPrice change,
                        // SetPrices assigns the same value again and the equality check above ends
                        // the cycle.
                        this.TradeInterface.OrderPrice = this._price;
                    }

                    this.UpdateMinimumOrderQuantity();
                }
            }
        }

        public double MinimumValidOrderQuantity
        {
            get
            {
                return this._minimumValidOrderQuantity;
            }

            private set
            {
                if (this._minimumValidOrderQuantity != value)
                {
                    this._minimumValidOrderQuantity = value;
                    this.OnPropertyChanged("MinimumValidOrderQuantity");
                }
            }
        }

        /// <summary>
        /// Minimum order quantity from the strategy's minimum USD order value, the USD exchange
        /// rate and the limit price scaled by the instrument's figure size (1 when unknown or not
        /// positive). For lot-size type Time the result is rounded up to whole lots: 250 with lot
        /// size 100 gives 250 % 100 = 50, so Ceiling(2.5) * 100 = 300. Without a strategy the
        /// previous value stays.
        /// </summary>
        private void UpdateMinimumOrderQuantity()
        {
            if (this.Strategy != null)
            {
                double price = this._price;
                double figureSize = this.Instrument == null || this.Instrument.FigureSize <= 0 ? 1 : this.Instrument.FigureSize;
                price *= figureSize;
                double quantity = OrderHelper.GetMinimumOrderQuantity(this._exchangeRateProvider.USDExchangeRate, this.Strategy.MinimumOrderValueUSD, price);
                if (this.Instrument != null && this.Instrument.LotSizeType == LotSizeType.Time)
                {
                    if (quantity % Math.Max(1, this.Instrument.LotSize) != 0)
                    {
                        quantity = Math.Ceiling(quantity / this.Instrument.LotSize) * this.Instrument.LotSize;
                    }
                }

                this.MinimumValidOrderQuantity = quantity;
            }
        }

        private double _minimumQuantity;

        /// <summary>
        /// NaN is ignored. Values above the trade interface's MaxAmount are capped and an error
        /// message is shown: with MaxAmount 1000, assigning 1500 stores 1000. The strategy receives
        /// the value as its LimitQuantity parameter.
        /// </summary>
        public double MinimumQuantity
        {
            get
            {
                return this._minimumQuantity;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (this.IsTradeInterfaceSet() && value > this.TradeInterface.MaxAmount)
                    {
                        value = this.TradeInterface.MaxAmount;
                        this.OnShellMessageChanged(string.Format(Strings.ErrorValueMustBeLessThan1, Formatting.FormatAmount(this.TradeInterface.MaxAmount)), (int)StatusIcon.Error);
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.LimitQuantity, value);
                    }

                    if (this._minimumQuantity != value)
                    {
                        this._minimumQuantity = value;
                        this.ModuleProperties.MinimumQuantity = value;
                        this.OnPropertyChanged("MinimumQuantity");
                    }
                }
            }
        }

        private double _volumeLimit;

        /// <summary>
        /// NaN is ignored; the strategy receives every accepted value, and saving and notification
        /// follow only a change.
        /// </summary>
        public double VolumeLimit
        {
            get
            {
                return this._volumeLimit;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.VolumeLimit, value);
                    }

                    if (this._volumeLimit != value)
                    {
                        this._volumeLimit = value;
                        this.ModuleProperties.VolumeLimit = value;
                        this.OnPropertyChanged("VolumeLimit");
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to PercentOfVolume; the strategy receives the enum as its integer value.
        /// </summary>
        private VolumeReference _volumeReference = VolumeReference.PercentOfVolume;

        public VolumeReference VolumeReference
        {
            get
            {
                return this._volumeReference;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.VolumeReference, (int)value);
                }

                if (this._volumeReference != value)
                {
                    this._volumeReference = value;
                    this.ModuleProperties.VolumeReference = value;
                    this.OnPropertyChanged("VolumeReference");
                }
            }
        }

        private double _iWouldLevel;

        /// <summary>
        /// NaN is ignored; an auto-suggest placeholder is replaced by the current Price before it
        /// is sent and saved, so the strategy never receives the placeholder. Example: with Price
        /// 25.5, a placeholder becomes 25.5.
        /// </summary>
        public double IWouldLevel
        {
            get
            {
                return this._iWouldLevel;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    double iWouldLevel = value;
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(iWouldLevel))
                    {
                        iWouldLevel = this.Price;
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.IWouldLevel, iWouldLevel);
                    }

                    if (this._iWouldLevel != value)
                    {
                        this._iWouldLevel = iWouldLevel;
                        this.ModuleProperties.IWouldLevel = iWouldLevel;
                        this.OnPropertyChanged("IWouldLevelProperty");
                    }
                }
            }
        }

        private DarkPostingStrategy _darkPostingStrategy;

        /// <summary>
        /// Maps Working to 'W' and ParticipateWithHoldback to 'P' for the strategy; other values
        /// send nothing. The value is stored and saved only when the strategy supports dark
        /// posting, so without that support the property keeps its previous value.
        /// </summary>
        public DarkPostingStrategy DarkPostingStrategy
        {
            get
            {
                return this._darkPostingStrategy;
            }

            set
            {
                if (this.Strategy != null)
                {
                    var darkPostingStrategyChar = 'X';
                    switch (value)
                    {
                        case DarkPostingStrategy.Working:
                            darkPostingStrategyChar = 'W';
                            break;
                        case DarkPostingStrategy.ParticipateWithHoldback:
                            darkPostingStrategyChar = 'P';
                            break;
                    }

                    if (darkPostingStrategyChar != 'X')
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.DarkPostingStrategy, darkPostingStrategyChar);
                    }
                }

                if (this.Strategy != null && this.Strategy.SupportsDarkPosting && this._darkPostingStrategy != value)
                {
                    this._darkPostingStrategy = value;
                    this.ModuleProperties.DarkPostingStrategy = value;
                    this.OnPropertyChanged("DarkPostingStrategy");
                }
            }
        }

        /// <summary>
        /// Asks PriceHelper for a suggested order price and applies it to the fields named in
        /// suggestPrices. The fields are recorded first, so with no real trade interface, no
        /// instrument, invalid trade data or a non-positive bid or ask they stay pending for the
        /// next trade data update. Only the lower suggested bound is used.
        /// </summary>
        public void GetNewPrice(AlgorithmicOrderAutoSuggestPriceField suggestPrices)
        {
            if (this.Strategy != null)
            {
                this._suggestPrices = suggestPrices;

                if (this.IsTradeInterfaceSet() && this.TradeInterface.Instrument != null)
                {
                    InstrumentData instrument = this.TradeInterface.Instrument;
                    PriceDistanceData priceDistanceData = this.Shell.Instruments.GetPriceDistanceData(instrument);

                    if (this.TradeInterface.IsTradeDataValid && this.TradeInterface.MarketAskPrice > 0 && this.TradeInterface.MarketBidPrice > 0)
                    {
                        // Start values passed by reference to the helper, which writes the
                        // suggested minimum and maximum into them.
                        double suggestedPriceMin = -double.Epsilon;
                        double suggestedPriceMax = -double.Epsilon;

                        PriceHelper.GetOrSuggestOrderPriceAndDistance(
                            instrument,
                            this.TradeInterface.BuySell,
                            this.TradeInterface.OrderType,
                            this.TradeInterface.MarketBidPrice,
                            this.TradeInterface.MarketAskPrice,
                            0,
                            ProfitLossRelation.Nothing,
                            OrderDistanceType.OrderPriceDistance,
                            priceDistanceData,
                            ref suggestedPriceMin,
                            ref suggestedPriceMax);

                        this.SetPrices(suggestedPriceMin);
                    }
                }
            }
        }

        /// <summary>
        /// Distributes one price to the fields flagged in _suggestPrices; alwaysUpdateLimit sets
        /// Price even when it is not flagged, as used for OrderPrice changes from the trade
        /// interface. A NaN or placeholder price changes nothing and leaves the flags pending;
        /// otherwise they are cleared afterwards.
        /// </summary>
        private void SetPrices(double price, bool alwaysUpdateLimit = false)
        {
            if (PriceHelper.IsNaNOrAutoSuggestPriceValue(price))
            {
                return;
            }

            AlgorithmicOrderAutoSuggestPriceField prices = this._suggestPrices;
            if ((prices & AlgorithmicOrderAutoSuggestPriceField.LimitPrice) != 0 || alwaysUpdateLimit)
            {
                // Setting Price can recompute _suggestPrices, but the flags were copied to the
                // local above, so the remaining fields of this call are still filled.
                this.Price = price;
            }

            if ((prices & AlgorithmicOrderAutoSuggestPriceField.DarkBlockLimitPrice) != 0)
            {
                this.DarkBlockLimitPrice = price;
            }

            if ((prices & AlgorithmicOrderAutoSuggestPriceField.IWouldPrice) != 0)
            {
                this.IWouldLevel = price;
            }

            this._suggestPrices = AlgorithmicOrderAutoSuggestPriceField.None;
        }

        /// <summary>
        /// A mandatory IncludedAuctions parameter is always enabled, whatever the caller asks.
        /// </summary>
        private void SetUseIncludedAuctions(bool useIncludeAuctions)
        {
            useIncludeAuctions = useIncludeAuctions ||
                this.IsMandatory(AlgorithmicOrderMetaParameter.IncludedAuctions);

            this.EnableParameter(AlgorithmicOrderMetaParameter.IncludedAuctions, useIncludeAuctions);
            this.ModuleProperties.UseIncludedAuctions = useIncludeAuctions;
            this.OnPropertyChanged("UseIncludeAuctions");
        }

        private IList<IAlgorithmicOrderStrategyGroup> _validGroups;

        /// <summary>
        /// The setter compares by content, so an equivalent list raises no notification and keeps
        /// the old instance.
        /// </summary>
        public IList<IAlgorithmicOrderStrategyGroup> ValidStrategyGroups
        {
            get
            {
                return this._validGroups;
            }

            private set
            {
                if (!Algorithms.AreEquivalent(this._validGroups, value))
                {
                    this._validGroups = value;
                    this.OnPropertyChanged("ValidStrategyGroups");
                }
            }
        }

        /// <summary>
        /// All brokers known to the loader, not filtered by group; see GetBrokersForStrategyGroup
        /// for the filtered view.
        /// </summary>
        public IList<IAlgorithmicOrderBroker> Brokers
        {
            get
            {
                return this._algorithmicOrderLoader.Brokers;
            }
        }

        public IStrategyBrokerModel StrategyBrokerModel { get; private set; }

        public IAlgorithmicOrderStrategyGroup SelectedStrategyGroup { get; private set; }

        /// <summary>
        /// Taken from the selected strategy, so it is null without one.
        /// </summary>
        public IAlgorithmicOrderBroker SelectedStrategyBroker
        {
            get
            {
                IAlgorithmicOrderBroker broker = null;
                if (this.Strategy != null)
                {
                    broker = this.Strategy.Broker;
                }

                return broker;
            }
        }

        /// <summary>
        /// Lists each broker once, in the order first seen, for strategies in the group that trade
        /// on the current exchange, support every bit of the instrument type and, when restricted,
        /// match the account type (Normal without an account).
        /// </summary>
        public IList<IAlgorithmicOrderBroker> GetBrokersForStrategyGroup(IAlgorithmicOrderStrategyGroup group)
        {
            IList<IAlgorithmicOrderBroker> brokers = new List<IAlgorithmicOrderBroker>();
            if (group != null && group.Strategies != null)
            {
                foreach (IAlgorithmicOrderStrategy strategy in group.Strategies)
                {
                    if (strategy.Exchanges != null &&
                        strategy.Exchanges.Contains(this.ExchangeName) &&
                        (strategy.SupportedInstrumentTypes & this.Instrument.Type) == this.Instrument.Type)
                    {
                        // for algo strategies that are restricted by account type, select only brokers with the strategy name that matches the level of the account.
                        if (strategy.SupportedAccountType != null && !(strategy.SupportedAccountType == (this.Account == null ? AccountType.Normal : this.Account.Type)))
                        {
                            continue;
                        }

                        if (!brokers.Contains(strategy.Broker))
                        {
                            brokers.Add(strategy.Broker);
                        }
                    }
                }
            }

            return brokers;
        }

        /// <summary>
        /// Finds the first strategy, across all groups, whose name matches case-insensitively and
        /// whose broker equals a broker built from brokerName, then selects by that strategy's
        /// group and broker. Strategies without a broker are skipped, and no match leaves the
        /// current strategy unchanged.
        /// </summary>
        public void SetStrategy(string strategyName, string brokerName)
        {
            if (this._algorithmicOrderLoader.StrategyGroups != null)
            {
                var broker = new AlgorithmicOrderBroker(brokerName);

                foreach (IAlgorithmicOrderStrategyGroup group in this._algorithmicOrderLoader.StrategyGroups)
                {
                    foreach (IAlgorithmicOrderStrategy strategy in group.Strategies)
                    {
                        if (strategy.Broker != null)
                        {
                            if (string.Compare(strategy.Name, strategyName, StringComparison.OrdinalIgnoreCase) == 0 &&
                                broker.Equals(strategy.Broker))
                            {
                                // The name match only fixes group and broker; the overload then
                                // takes the first strategy in that group with that broker on the
                                // current exchange.
                                this.SetStrategy(group, strategy.Broker);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first strategy in a loaded group whose broker matches and whose exchanges
        /// contain the current exchange; the group is stored before DoSetStrategy so strategy-based
        /// order types and durations can read it.
        /// </summary>
        public void SetStrategy(IAlgorithmicOrderStrategyGroup group, IAlgorithmicOrderBroker broker)
        {
            if (this._algorithmicOrderLoader.StrategyGroups != null &&
                this._algorithmicOrderLoader.StrategyGroups.Contains(group))
            {
                foreach (IAlgorithmicOrderStrategy strategy in group.Strategies)
                {
                    var brokerMatches = AlgorithmicOrderBroker.EqualsHelper(strategy.Broker, broker);
                    var exchangeMatches = strategy.Exchanges.Contains(this.ExchangeName);

                    if (brokerMatches && exchangeMatches)
                    {
                        this.SelectedStrategyGroup = group;

                        this.DoSetStrategy(strategy);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears every parameter to a neutral value, then applies the strategy's defaults and
        /// requests a fresh suggested price for all price fields. It does nothing before
        /// initialization, so it cannot overwrite values being replayed from ModuleProperties. Each
        /// setter forwards to the current strategy, so calling this after a strategy change sends
        /// it the full parameter set.
        /// </summary>
        private void ResetValues()
        {
            if (!this.Initialized)
            {
                return;
            }

            this.Urgency = AlgorithmicOrderStrategyUrgency.None;
            this.ExecutionStyle = "NORMAL";
            this.MinimumVolume = 0;
            this.MinimumQuantity = 0;
            this.VolumeLimit = 0;
            this.VolumeReference = VolumeReference.None;
            this.DarkPostingStrategy = DarkPostingStrategy.None;
            this.DisplayQuantityMode = DisplayQuantityMode.None;
            this.DisplayQuantityShares = 0;
            this.DisplayQuantityAverageDepth = 0;
            this.IWouldLevel = 0;
            this.UseDarkBlockCross = false;
            // Uses the reset path so the flag is cleared even for a strategy without dark block
            // posting support.
            this.ResetUseDarkBlockPosting();
            this.DarkBlockLimitPrice = 0;
            this.UseDefaultStartTime = true;
            this.UseDefaultEndTime = true;
            this.ExcludedAuctions = new List<AlgorithmicOrderStrategyExcludedAuction>();
            this.IncludedAuctions = "NONE";
            this.SetUseIncludedAuctions(false);
            this.UseTargetSchedule = false;

            this.SetDefaultValues();

            // Price fields were just reset, so all of them are flagged for suggestion.
            this.GetNewPrice(AlgorithmicOrderAutoSuggestPriceField.All);
        }

        /// <summary>
        /// Gets today's start and end times from the instrument's trading schedule. When either is
        /// missing for a valid instrument and a strategy is selected, both fall back to today's UTC
        /// date plus the strategy's default start and end hours (a default of 8 gives 08:00 UTC),
        /// and schedule diagnostics are logged. The result sets both the custom times, which go to
        /// the strategy and ModuleProperties, and the trading schedule bounds used for later
        /// comparison.
        /// </summary>
        private void SetupCustomStartEndTimes()
        {
            TradingTimesInfo timesInfo = this._instrumentTradingSchedulesProvider.GetStartEndTimes(this.Instrument, DateTime.UtcNow);

            if (this.Instrument != null && this.Instrument.IsValid &&
                (timesInfo.StartTime == DateTime.MinValue || timesInfo.EndTime == DateTime.MinValue))
            {
                if (this.Strategy != null)
                {
                    timesInfo = new TradingTimesInfo(
                        DateTime.UtcNow.Date.AddHours(this.Strategy.DefaultStartTime),
                        DateTime.UtcNow.Date.AddHours(this.Strategy.DefaultEndTime));

                    ClientStation.Log.Warn(string.Format(
                        "Both start and end of trading times for the instrument {0} were set to default values.",
                        this.Instrument));

                    // Logs why the schedule was unusable: missing or invalid, empty, or else a
                    // report of the last entry, the market time zone and today's entries.
                    TradingSchedule schedules = this.Instrument.TradingSchedule;
                    if (schedules == null || !schedules.IsValid)
                    {
                        ClientStation.Log.Warn(string.Format(
                            "No trading schedules have been returned for the instrument {0}. Obtained list object is null.",
                            this.Instrument));
                    }
                    else if (schedules.Count <= 0)
                    {
                        ClientStation.Log.Warn(string.Format(
                            "No trading schedules have been returned for the instrument {0}. Obtained list object is empty (List.Count == 0).",
                            this.Instrument));
                    }
                    else
                    {
                        var reportData = DateTime.UtcNow;
                        ClientStation.Log.Warn(string.Format(
                            "Instrument trading schedules report.\r\n\tThe last schedule item in the list: {0}\r\n\tThe market time zone: {1}\r\n\tSchedules for the instrument {2} related the UTC date {3:yyyy-MM-dd} are:\r\n\t{4}.",
                            schedules[schedules.Count - 1],
                            this.Instrument.Exchange == null ? "[no exchange set]" : this.Instrument.Exchange.TimeZoneId.ToString(),
                            this.Instrument,
                            reportData,
                            string.Join("\r\n\t", schedules.Where(o => o.Time.Date == reportData.Date))));
                    }
                }
            }

            this.CustomStartTime = timesInfo.StartTime;
            this.TradingScheduleStartTime = timesInfo.StartTime;
            this.CustomEndTime = timesInfo.EndTime;
            this.TradingScheduleEndTime = timesInfo.EndTime;
        }

        /// <summary>
        /// Recomputes start and end times when the market switches between open and closed; market
        /// data is read only when trade logic exists and prices are valid. Example: the first data
        /// says closed, so true is only recorded; when later data says open, false differs from
        /// true and the times are recomputed.
        /// </summary>
        private void UpdateStartEndTimesOnMarketStateChange()
        {
            if (TradeInterface.TradeLogic != null &&
                TradeInterface.HasValidPrices)
            {
                var marketData = this.TradeInterface.GetMarketData();
                if (marketData != null)
                {
                    if (this._lastTimeMarketWasClosed != null)
                    {
                        var marketIsClosed = (marketData.PriceAttributes & PriceAttributes.MarketClosed) != 0;
                        if (marketIsClosed != this._lastTimeMarketWasClosed)
                        {
                            this._lastTimeMarketWasClosed = marketIsClosed;
                            this.SetupCustomStartEndTimes();
                        }
                    }
                    else
                    {
                        this._lastTimeMarketWasClosed = (marketData.PriceAttributes & PriceAttributes.MarketClosed) != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the active strategy; assigning the same one does nothing. The old strategy is
        /// deactivated, removed from validation and detached from the trade interface. The new one
        /// first receives the current limit price, its names are saved only after initialization,
        /// order types are derived from it and values are reset to its defaults. Only then is it
        /// activated, added as primary validator, attached to the trade interface and given its
        /// group's durations, so defaults are in place before it joins validation.
        /// </summary>
        private void DoSetStrategy(IAlgorithmicOrderStrategy strategy)
        {
            if (this.Strategy != strategy)
            {
                if (this.Strategy != null)
                {
                    this.Strategy.IsActive = false;
                    this._validatorAggregator.RemoveValidator(this.Strategy);
                    this.Strategy.SetTradeInterface(null);
                }

                this.Strategy = strategy;

                if (this.Strategy != null)
                {
                    // update strategy with previous state of this module after loading strategy
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.LimitPrice, this.Price);
                }

                if (this.ModuleProperties != null && this.Initialized)
                {
                    // The broker name is empty when the strategy has no broker, and both names are
                    // empty when the strategy is cleared.
                    this.ModuleProperties.StrategyName = strategy != null ? strategy.Name : "";
                    this.ModuleProperties.BrokerName = strategy != null ? (strategy.Broker != null ? strategy.Broker.Name : string.Empty) : string.Empty;
                }

                if (this.Strategy != null && this.SelectedStrategyGroup != null)
                {                    
                    this.SupportedOrderTypes = this.GetSupportedOrderTypesBasedOnStrategy();
                }

                this.ResetValues();

                if (this.Strategy != null)
                {
                    this.Strategy.IsActive = true;
                    this._validatorAggregator.AddPrimaryValidator(this.Strategy);
                    this.Strategy.SetTradeInterface(this.TradeInterface);

                    if (this.SelectedStrategyGroup != null)
                    {
                        this.Strategy.SupportedOrderDurations = this.SelectedStrategyGroup.SupportedDurations;
                    }
                }

                this.OnPropertyChanged("Strategy");
                this.OnPropertyChanged("Broker");
            }
        }

        /// <summary>
        /// Monitor groups allow only Monitor orders; a strategy with a mandatory limit price allows
        /// only Limit; otherwise Limit and Market. The first entry is the default order type in
        /// SetTradeInterface. Callers check that SelectedStrategyGroup is set and Strategy is
        /// non-null before calling.
        /// </summary>
        private OrderType[] GetSupportedOrderTypesBasedOnStrategy()
        {
            if (this.SelectedStrategyGroup.MonitorAsOrderType == OrderType.Monitor)
            {
                return new OrderType[] { OrderType.Monitor };
            }

            if (this.Strategy.MandatoryParameters != null &&
                this.Strategy.MandatoryParameters.Contains(AlgorithmicOrderMetaParameter.LimitPrice))
            {
                return new OrderType[] { OrderType.Limit };
            }

            return new OrderType[] { OrderType.Limit, OrderType.Market };
        }

        /// <summary>
        /// Copies the strategy's defaults through the public setters so each is forwarded, saved
        /// and announced; start and end times come from the schedule with the default start and end
        /// in use. Required constant values are applied after all setters, and the enabled list is
        /// cleared even without a strategy.
        /// </summary>
        private void SetDefaultValues()
        {
            if (this.Strategy != null)
            {
                this.Urgency = this.Strategy.DefaultUrgency;
                this.MinimumVolume = this.Strategy.DefaultMinimumVolume;
                this.MinimumQuantity = this.Strategy.DefaultMinimumQuantity;
                this.VolumeLimit = this.Strategy.DefaultVolumeLimit;
                this.VolumeReference = this.Strategy.DefaultVolumeReference;
                this.IWouldLevel = this.Strategy.DefaultIWouldLevel;
                this.DarkPostingStrategy = this.Strategy.DefaultDarkPostingStrategy;
                this.NighthawkAllocationRate = this.Strategy.DefaultNighthawkAllocationRate;
                this.DisplayQuantityMode = this.Strategy.DefaultDisplayQuantityMode;
                this.DisplayQuantityShares = this.Strategy.DefaultDisplayQuantityShares;
                this.DisplayQuantityAverageDepth = this.Strategy.DefaultDisplayQuantityAverageDepth;
                this.UseDarkBlockCross = this.Strategy.DefaultUseDarkBlockCross;
                this.UseDarkBlockPosting = this.Strategy.DefaultUseDarkBlockPosting;
                this.SetupCustomStartEndTimes();
                this.UseDefaultStartTime = true;
                this.UseDefaultEndTime = true;
                this.ExcludedAuctions = this.Strategy.DefaultExcludedAuctions;
                this.IncludedAuctions = this.Strategy.DefaultIncludedAuctions;
                this.ExecutionStyle = this.Strategy.DefaultExecutionStyle;
                this.UseTargetSchedule = this.Strategy.DefautUseTargetSchedule;

                this.Strategy.ApplyConstValuesForRequiredProperties();
            }

            this.EnableParameters(new List<AlgorithmicOrderMetaParameter>());
        }

        #region TIME CONFIGURATION PANEL

        /// <summary>
        /// Reads the saved panel state; writes are kept only after initialization, so bindings
        /// firing during setup cannot overwrite it.
        /// </summary>
        public bool TimeConfigurationPanelCollapsed
        {
            get
            {
                return this.ModuleProperties.TimeConfigurationPanelCollapsed;
            }

            set
            {
                if (this.Initialized)
                {
                    this.ModuleProperties.TimeConfigurationPanelCollapsed = value;
                }
            }
        }

        /// <summary>
        /// True when the selected strategy supports any of the time-related features.
        /// </summary>
        public bool IsTimeConfigurationPanelEnabledFromState
        {
            get
            {
                return this.Strategy != null && (this.Strategy.SupportsEffectiveTime || 
                    this.Strategy.SupportsExpireTime || this.Strategy.SupportsAuctionExclusion ||
                    this.Strategy.SupportsAuctionInclusion || this.Strategy.SupportsTargetSchedule);
            }
        }

        /// <summary>
        /// True when any time-related parameter is mandatory for the strategy, false without a
        /// strategy.
        /// </summary>
        public bool HasMandatoryTimeConfigurationParameters
        {
            get
            {
                return
                    this.IsMandatory(AlgorithmicOrderMetaParameter.StartTime) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.EndTime) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.ExcludedAuctions) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.IncludedAuctions) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.Schedule);
            }
        }

        /// <summary>
        /// Either the effective or the expire time bound is enough.
        /// </summary>
        public bool SupportsTimeBounds
        {
            get
            {
                return this.SupportsEffectiveTime || this.SupportsExpireTime;
            }
        }

        public bool SupportsEffectiveTime
        {
            get { return this.Strategy != null && this.Strategy.SupportsEffectiveTime; }
        }

        public bool SupportsExpireTime
        {
            get { return this.Strategy != null && this.Strategy.SupportsExpireTime; }
        }

        public bool SupportsAuctionExclusion
        {
            get { return this.Strategy != null && this.Strategy.SupportsAuctionExclusion; }
        }

        public bool SupportsAuctionInclusion
        {
            get { return this.Strategy != null && this.Strategy.SupportsAuctionInclusion; }
        }

        public bool SupportsTargetSchedule
        {
            get { return this.Strategy != null && this.Strategy.SupportsTargetSchedule; }
        }

        /// <summary>
        /// Null without a strategy, otherwise the strategy's map of excluded-auction values to
        /// text.
        /// </summary>
        public Dictionary<AlgorithmicOrderStrategyExcludedAuction, string> AvailableExcludedAuctions
        {
            get
            {
                if (this.Strategy == null)
                {
                    return null;
                }

                return this.Strategy.SupportedExcludedAuctions;
            }
        }

        public Dictionary<string, string> AvailableIncludedAuctions
        {
            get
            {
                if (this.Strategy == null)
                {
                    return null;
                }

                return this.Strategy.SupportedIncludedAuctions;
            }
        }

        private bool _useDefaultStartTime = true;

        /// <summary>
        /// Inverse link: using the default start time disables the strategy's StartTime parameter,
        /// and a custom start enables it. The strategy is updated on every assignment.
        /// </summary>
        public bool UseDefaultStartTime
        {
            get
            {
                return this._useDefaultStartTime;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterEnabled(AlgorithmicOrderMetaParameter.StartTime, !value);
                }

                if (this._useDefaultStartTime != value)
                {
                    this._useDefaultStartTime = value;
                    this.ModuleProperties.UseDefaultStartTime = value;
                    this.OnPropertyChanged("UseDefaultStartTime");
                }
            }
        }

        private bool _useDefaultEndTime = true;

        /// <summary>
        /// Same inverse link as UseDefaultStartTime, for the EndTime parameter.
        /// </summary>
        public bool UseDefaultEndTime
        {
            get
            {
                return this._useDefaultEndTime;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterEnabled(AlgorithmicOrderMetaParameter.EndTime, !value);
                }

                if (this._useDefaultEndTime != value)
                {
                    this._useDefaultEndTime = value;
                    this.ModuleProperties.UseDefaultEndTime = value;
                    this.OnPropertyChanged("UseDefaultEndTime");
                }
            }
        }

        /// <summary>
        /// MinValue means no time set yet; SetupCustomStartEndTimes fills it from the schedule.
        /// </summary>
        private DateTime _customStartTime = DateTime.MinValue;

        /// <summary>
        /// The strategy receives the DateTime itself on every assignment; the saved copy and
        /// notification follow only a change.
        /// </summary>
        public DateTime CustomStartTime
        {
            get
            {
                return this._customStartTime;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.StartTime, value);
                }

                if (this._customStartTime != value)
                {
                    this._customStartTime = value;
                    this.ModuleProperties.StartTime = value;
                    this.OnPropertyChanged("CustomStartTime");
                }
            }
        }

        private DateTime _customEndTime = DateTime.MinValue;

        public DateTime CustomEndTime
        {
            get
            {
                return this._customEndTime;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.EndTime, value);
                }

                if (this._customEndTime != value)
                {
                    this._customEndTime = value;
                    this.ModuleProperties.EndTime = value;
                    this.OnPropertyChanged("CustomEndTime");
                }
            }
        }

        /// <summary>
        /// Schedule bounds from the last SetupCustomStartEndTimes call; compared with saved custom
        /// times to decide whether to roll them forward.
        /// </summary>
        public DateTime TradingScheduleStartTime { get; private set; }

        public DateTime TradingScheduleEndTime { get; private set; }

        private IList<AlgorithmicOrderStrategyExcludedAuction> _excludedAuctions = new List<AlgorithmicOrderStrategyExcludedAuction>();

        /// <summary>
        /// Sends the auctions to the strategy as invariant-culture integer strings of their enum
        /// values and enables the parameter only when at least one auction is excluded; null counts
        /// as none for the strategy but is stored as null. List equality here is by reference, so
        /// assigning a new list with the same items still notifies.
        /// </summary>
        public IList<AlgorithmicOrderStrategyExcludedAuction> ExcludedAuctions
        {
            get
            {
                return this._excludedAuctions;
            }

            set
            {
                if (this.Strategy != null)
                {
                    List<string> excludedAuctionsList = new List<string>();
                    if (value != null)
                    {
                        foreach (AlgorithmicOrderStrategyExcludedAuction auction in value)
                        {
                            // Example: an auction whose enum value is 2 is sent as "2" whatever
                            // the user's culture.
                            excludedAuctionsList.Add(((int)auction).ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }

                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.ExcludedAuctions, excludedAuctionsList);
                    this.Strategy.SetParameterEnabled(AlgorithmicOrderMetaParameter.ExcludedAuctions, excludedAuctionsList.Count > 0);
                }

                if (!object.Equals(this._excludedAuctions, value))
                {
                    this._excludedAuctions = value;

                    this.ModuleProperties.ExcludedAuctions = value;
                    this.OnPropertyChanged("ExcludedAuctions");
                }
            }
        }

        private string _includedAuctions;

        /// <summary>
        /// Plain text forwarded unchanged; ResetValues uses "NONE".
        /// </summary>
        public string IncludedAuctions
        {
            get
            {
                return this._includedAuctions;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.IncludedAuctions, value);
                }

                if (this._includedAuctions != value)
                {
                    this._includedAuctions = value;
                    this.ModuleProperties.IncludedAuctions = value;
                    this.OnPropertyChanged("IncludedAuctions");
                }
            }
        }

        private bool _useTargetSchedule = false;

        /// <summary>
        /// Sends 100 when enabled and 0 when disabled to the Schedule parameter and enables that
        /// parameter to match.
        /// </summary>
        public bool UseTargetSchedule
        {
            get
            {
                return this._useTargetSchedule;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.Schedule, value ? 100 : 0);
                    this.Strategy.SetParameterEnabled(AlgorithmicOrderMetaParameter.Schedule, value);
                }

                if (this._useTargetSchedule != value)
                {
                    this._useTargetSchedule = value;
                    this.ModuleProperties.UseTargetSchedule = value;
                    this.OnPropertyChanged("UseTargetSchedule");
                }
            }
        }

        /// <summary>
        /// Time zone of the instrument's exchange, resolved by TimeZoneHelper.
        /// </summary>
        public TimeZoneInfo ExchangeTimeZoneInfo
        {
            get { return TimeZoneHelper.GetExchangeTimeZoneInfo(this.Instrument); }
        }

        public bool IsIncludedAuctionsMandatory
        {
            get { return this.IsMandatory(AlgorithmicOrderMetaParameter.IncludedAuctions); }
        }

        /// <summary>
        /// Reported as in use when the parameter is enabled or mandatory; the setter acts only when
        /// the request differs from the enabled state.
        /// </summary>
        public bool UseIncludedAuctions
        {
            get
            {
                return this.IsParameterEnabled(AlgorithmicOrderMetaParameter.IncludedAuctions) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.IncludedAuctions);
            }

            set
            {
                if (IsParameterEnabled(AlgorithmicOrderMetaParameter.IncludedAuctions) != value)
                {
                    SetUseIncludedAuctions(value);
                }
            }
        }

        #endregion TIME CONFIGURATION PANEL

        #region DISPLAY QUANTITY SETTINGS PANEL

        public bool DisplayQuantityPanelCollapsed
        {
            get
            {
                return this.ModuleProperties.DisplayQuantityPanelCollapsed;
            }

            set
            {
                if (this.Initialized)
                {
                    this.ModuleProperties.DisplayQuantityPanelCollapsed = value;
                }
            }
        }

        /// <summary>
        /// True when the strategy supports either form of display quantity.
        /// </summary>
        public bool IsDisplayQuantityPanelEnabledFromState
        {
            get
            {
                return this.Strategy != null &&
                    (this.Strategy.SupportsDispayQuantityAverageDepth || this.Strategy.SupportsDisplayQuantityShares);
            }
        }

        public bool HasMandatoryDisplayQuantityParameters
        {
            get
            {
                return this.IsMandatory(AlgorithmicOrderMetaParameter.DisplayQuantityShares) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.DisplayQuantityAverageDepth);
            }
        }

        public bool ShowDisplayQuantityShares
        {
            get { return this.Strategy != null && this.Strategy.SupportsDisplayQuantityShares; }
        }

        public bool ShowDisplayQuantityAverageDepth
        {
            get { return this.Strategy != null && this.Strategy.SupportsDispayQuantityAverageDepth; }
        }

        private bool _displayQuantityChecked;

        /// <summary>
        /// Saved only; nothing is sent to the strategy.
        /// </summary>
        public bool DisplayQuantityChecked
        {
            get
            {
                return this._displayQuantityChecked;
            }

            set
            {
                if (this._displayQuantityChecked != value)
                {
                    this._displayQuantityChecked = value;
                    this.ModuleProperties.DisplayQuantityChecked = value;
                    this.OnPropertyChanged("DisplayQuantityChecked");
                }
            }
        }

        private DisplayQuantityMode _displayQuantityMode;

        /// <summary>
        /// Saved only; nothing is sent to the strategy.
        /// </summary>
        public DisplayQuantityMode DisplayQuantityMode
        {
            get
            {
                return this._displayQuantityMode;
            }

            set
            {
                if (this._displayQuantityMode != value)
                {
                    this._displayQuantityMode = value;
                    this.ModuleProperties.DisplayQuantityMode = value;
                    this.OnPropertyChanged("DisplayQuantityMode");
                }
            }
        }

        private double _displayQuantityShares = 1;

        /// <summary>
        /// Starts at 1. NaN is ignored, and values above the trade interface's MaxAmount are capped
        /// with an error message, as in MinimumQuantity.
        /// </summary>
        public double DisplayQuantityShares
        {
            get
            {
                return this._displayQuantityShares;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (this.IsTradeInterfaceSet() && value > this.TradeInterface.MaxAmount)
                    {
                        value = this.TradeInterface.MaxAmount;
                        this.OnShellMessageChanged(string.Format(Strings.ErrorValueMustBeLessThan1, Formatting.FormatAmount(this.TradeInterface.MaxAmount)), (int)StatusIcon.Error);
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.DisplayQuantityShares, value);
                    }

                    if (this._displayQuantityShares != value)
                    {
                        this._displayQuantityShares = value;
                        this.ModuleProperties.DisplayQuantityShares = value;
                        this.OnPropertyChanged("DisplayQuantityShares");
                    }
                }
            }
        }

        private double _displayQuantityAverageDepth;

        /// <summary>
        /// NaN is ignored; forwarded on every assignment, saved only on change.
        /// </summary>
        public double DisplayQuantityAverageDepth
        {
            get
            {
                return this._displayQuantityAverageDepth;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.DisplayQuantityAverageDepth, value);
                    }

                    if (this._displayQuantityAverageDepth != value)
                    {
                        this._displayQuantityAverageDepth = value;
                        this.ModuleProperties.DisplayQuantityAverageDepth = value;
                        this.OnPropertyChanged("DisplayQuantityAverageDepth");
                    }
                }
            }
        }

        #endregion DISPLAY QUANTITY SETTINGS PANEL

        #region DARK BLOCK POSTING PANEL

        /// <summary>
        /// Same saved-state rule as TimeConfigurationPanelCollapsed: writes are kept only after
        /// initialization.
        /// </summary>
        public bool DarkBlockPostingPanelCollapsed
        {
            get
            {
                return this.ModuleProperties.DarkBlockPostingPanelCollapsed;
            }

            set
            {
                if (this.Initialized)
                {
                    this.ModuleProperties.DarkBlockPostingPanelCollapsed = value;
                }
            }
        }

        /// <summary>
        /// True when the strategy supports dark block crossing, posting or a dark block limit
        /// price.
        /// </summary>
        public bool IsDarkAccessPanelEnabledFromState
        {
            get
            {
                return this.Strategy != null &&
                    (this.Strategy.SupportsDarkBlockCross ||
                        this.Strategy.SupportsDarkBlockPosting ||
                        this.Strategy.SupportsDarkBlockLimitPrice);
            }
        }

        public bool HasMandatoryDarkBlockPostingParameters
        {
            get
            {
                return this.IsMandatory(AlgorithmicOrderMetaParameter.UseDarkBlockCross) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.DarkPostingStrategy) ||
                    this.IsMandatory(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice);
            }
        }

        public bool SupportsDarkBlockCross
        {
            get { return this.Strategy != null && this.Strategy.SupportsDarkBlockCross; }
        }

        public bool SupportsDarkBlockPosting
        {
            get { return this.Strategy != null && this.Strategy.SupportsDarkBlockPosting; }
        }

        public bool SupportsDarkBlockLimitPrice
        {
            get { return this.Strategy != null && this.Strategy.SupportsDarkBlockLimitPrice; }
        }

        public bool SupportsNighthawkAllocationRate
        {
            get { return this.Strategy != null && this.Strategy.SupportsNighthawkAllocationRate; }
        }

        private bool _useDarkBlockCross;

        /// <summary>
        /// Sends 'B' when enabled and 'A' when disabled to the strategy.
        /// </summary>
        public bool UseDarkBlockCross
        {
            get
            {
                return this._useDarkBlockCross;
            }

            set
            {
                if (this.Strategy != null)
                {
                    this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.UseDarkBlockCross, value ? 'B' : 'A');
                }

                if (this._useDarkBlockCross != value)
                {
                    this._useDarkBlockCross = value;
                    this.ModuleProperties.UseDarkBlockCross = value;
                    this.OnPropertyChanged("UseDarkBlockCross");
                }
            }
        }

        private bool _useDarkBlockPosting;

        /// <summary>
        /// Routed through SetUseDarkBlockPosting without the reset flag, so the flag is stored only
        /// when the strategy supports dark block posting.
        /// </summary>
        public bool UseDarkBlockPosting
        {
            get
            {
                return this._useDarkBlockPosting;
            }

            set
            {
                this.SetUseDarkBlockPosting(value);
            }
        }

        private void ResetUseDarkBlockPosting()
        {
            this.SetUseDarkBlockPosting(false, true);
        }

        /// <summary>
        /// Writes the DarkPostingStrategy parameter as 'W' when enabled or 'X' when disabled, a
        /// parameter also written by the DarkPostingStrategy property. The flag itself is stored
        /// only with a strategy that supports dark block posting, unless isResetting forces the
        /// update.
        /// </summary>
        private void SetUseDarkBlockPosting(bool value, bool isResetting = false)
        {
            if (this.Strategy != null)
            {
                this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.DarkPostingStrategy, value ? 'W' : 'X');
            }

            if (this.Strategy != null && (this.Strategy.SupportsDarkBlockPosting || isResetting) && this._useDarkBlockPosting != value)
            {
                this._useDarkBlockPosting = value;
                this.ModuleProperties.UseDarkBlockPosting = value;
                this.OnPropertyChanged("UseDarkBlockPosting");
            }
        }

        private double _darkBlockLimitPrice;

        /// <summary>
        /// NaN is ignored, and an auto-suggest placeholder is replaced by the current Price, as in
        /// IWouldLevel.
        /// </summary>
        public double DarkBlockLimitPrice
        {
            get
            {
                return this._darkBlockLimitPrice;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    double darkBlockLimitPrice = value;
                    if (PriceHelper.IsNaNOrAutoSuggestPriceValue(darkBlockLimitPrice))
                    {
                        darkBlockLimitPrice = this.Price;
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.DarkBlockLimitPrice, darkBlockLimitPrice);
                    }

                    if (this._darkBlockLimitPrice != value)
                    {
                        this._darkBlockLimitPrice = darkBlockLimitPrice;
                        this.ModuleProperties.DarkBlockLimitPrice = darkBlockLimitPrice;
                        this.OnPropertyChanged("DarkBlockLimitPrice");
                    }
                }
            }
        }

        private double _nighthawkAllocationRate;

        /// <summary>
        /// -1 is replaced by the strategy's default rate when a strategy exists; without one, -1 is
        /// stored as given. Example: with a default rate of 0.3, assigning -1 sends and stores 0.3.
        /// </summary>
        public double NighthawkAllocationRate
        {
            get
            {
                return this._nighthawkAllocationRate;
            }

            set
            {
                if (!double.IsNaN(value))
                {
                    double nighthawkAllocationRate = value;
                    if (nighthawkAllocationRate == -1 && this.Strategy != null)
                    {
                        nighthawkAllocationRate = this.Strategy.DefaultNighthawkAllocationRate;
                    }

                    if (this.Strategy != null)
                    {
                        this.Strategy.SetParameterValue(AlgorithmicOrderMetaParameter.NighthawkAllocationRate, nighthawkAllocationRate);
                    }

                    if (this._nighthawkAllocationRate != value)
                    {
                        this._nighthawkAllocationRate = nighthawkAllocationRate;
                        this.ModuleProperties.NighthawkAllocationRate = nighthawkAllocationRate;
                        this.OnPropertyChanged("NighthawkAllocationRate");
                    }
                }
            }
        }

        /// <summary>
        /// NaN until the feed reports a value; reset to NaN on instrument changes.
        /// </summary>
        private double _dayHighBid = double.NaN;

        public override double DayHighBid
        {
            get
            {
                return this._dayHighBid;
            }

            protected set
            {
                if (this._dayHighBid != value)
                {
                    this._dayHighBid = value;
                    this.OnPropertyChanged("DayHighBid");
                }
            }
        }

        private double _dayLowAsk = double.NaN;

        public override double DayLowAsk
        {
            get
            {
                return this._dayLowAsk;
            }

            protected set
            {
                if (this._dayLowAsk != value)
                {
                    this._dayLowAsk = value;
                    this.OnPropertyChanged("DayLowAsk");
                }
            }
        }

        private double _percentChange = double.NaN;

        public override double PercentChange
        {
            get
            {
                return this._percentChange;
            }

            protected set
            {
                if (this._percentChange != value)
                {
                    this._percentChange = value;
                    this.OnPropertyChanged("PercentChange");
                }
            }
        }

        public MarketInfo BidInfo
        {
            get { return this.TradeInterface.BidInfo; }
        }

        public MarketInfo AskInfo
        {
            get { return this.TradeInterface.AskInfo; }
        }

        private double _openInterest = double.NaN;

        public override double OpenInterest
        {
            get
            {
                return this._openInterest;
            }

            protected set
            {
                if (this._openInterest != value)
                {
                    this._openInterest = value;
                    this.OnPropertyChanged("OpenInterest");
                }
            }
        }
        /// <summary>
        /// Passes the trade feed request straight to the trade interface.
        /// </summary>
        public override bool RequireTradeFeed
        {
            get
            {
                return this.TradeInterface.EnableTradeFeed;
            }

            set
            {
                this.TradeInterface.EnableTradeFeed = value;
            }
        }

        #endregion DARK BLOCK POSTING PANEL

        #region TAB MODEL

        /// <summary>
        /// Each flag in this region comes straight from the trade interface's support flags.
        /// </summary>
        public override bool ShowExerciseStyle
        {
            get { return this.TradeInterface.SupportsExerciseStyle; }
        }

        public override bool ShowSettlementStyle
        {
            get { return this.TradeInterface.SupportsSettlementStyle; }
        }

        public override bool ShowOpenInterest
        {
            get { return this.TradeInterface.SupportsOpenInterest; }
        }

        public override bool ShowLotSize
        {
            get { return this.TradeInterface.SupportsLotSize; }
        }

        public override bool ShowContractSize
        {
            get { return this.TradeInterface.SupportsContractSize; }
        }

        public override bool ShowUnderlyingInstrument
        {
            get { return this.TradeInterface.SupportsUnderlyingInstrument; }
        }

        public override bool ShowDayHighBid
        {
            get { return this.TradeInterface.SupportsDayHighBid; }
        }

        public override bool ShowDayLowAsk
        {
            get { return this.TradeInterface.SupportsDayLowAsk; }
        }

        public override bool ShowExpiryDate
        {
            get { return this.TradeInterface.SupportsExpiryDate; }
        }

        public override bool ShowNoticeDate
        {
            get { return this.TradeInterface.SupportsNoticeDate; }
        }

        #endregion

        #region INFORMATION MODEL

        /// <summary>
        /// The information panel is enabled whenever an instrument is set.
        /// </summary>
        public override bool InformationPanelEnabledFromState
        {
            get { return this.Instrument != null; }
        }

        public override double BuyCost
        {
            get { return this.TradeInterface.CostBuy; }
        }

        public override double SellCost
        {
            get { return this.TradeInterface.CostSell; }
        }

        /// <summary>
        /// Follows the order side: buy cost when buying, sell cost otherwise, including
        /// BuySellType.None.
        /// </summary>
        public override double CostIfFilled
        {
            get { return this.BuySell == BuySellType.Buy ? this.BuyCost : this.SellCost; }
        }

        /// <summary>
        /// NaN unless the order is a buy, so only the matching side shows a nominal value.
        /// </summary>
        public override double NominalValueBuy
        {
            get { return this.BuySell == BuySellType.Buy ? this.OrderNominalValue : double.NaN; }
        }

        public override double NominalValueSell
        {
            get { return this.BuySell == BuySellType.Sell ? this.OrderNominalValue : double.NaN; }
        }

        public override double OrderInterest
        {
            get { return this.BuySell == BuySellType.Buy ? this.BuyInterest : this.SellInterest; }
        }

        public override double BuyInterest
        {
            get { return this.TradeInterface.BuyInterest; }
        }

        public override double SellInterest
        {
            get { return this.TradeInterface.SellInterest; }
        }

        public override double BorrowingCost
        {
            get { return this.TradeInterface.OrderBorrowingCost; }
        }

        public override double EstimatedCfdPrice
        {
            get { return this.TradeInterface.EstimatedCfdPrice; }
        }

        public override DateTime ValueDate
        {
            get { return this.TradeInterface.ValueDate; }
        }

        /// <summary>
        /// Only sell orders can show borrowing cost, and only if the trade interface supports it.
        /// </summary>
        public override bool ShowBorrowingCost
        {
            get { return this.BuySell == BuySellType.Sell && this.TradeInterface.SupportsBorrowingCost; }
        }

        public override bool ShowInterest
        {
            get { return this.TradeInterface.SupportsInterest; }
        }

        public override bool ShowOrderValues
        {
            get { return true; }
        }

        public override bool ShowValueDate
        {
            get { return this.TradeInterface.SupportsValueDate; }
        }

        public override bool ShowCosts
        {
            get { return this.TradeInterface.SupportsCosts; }
        }

        public override bool ShowNominalValue
        {
            get { return this.TradeInterface.SupportsNominalValue; }
        }

        public override bool InterestRatesValid
        {
            get { return this.TradeInterface.InterestRatesValid; }
        }

        /// <summary>
        /// Requires support from the trade interface and the base model's IsDirtyPrice.
        /// </summary>
        public override bool ShowEstimatedCfdPrice
        {
            get
            {
                return this.TradeInterface.SupportsEstimatedCfdPrice && this.IsDirtyPrice;
            }
        }

        public override bool UseDualNetPositionFormat
        {
            get
            {
                return this.TradeInterface.SupportsDualNetPositionFormat;
            }
        }

        #endregion

        /// <summary>
        /// Algorithmic orders report no price validity.
        /// </summary>
        public override PriceValidity OrderPriceValidity
        {
            get
            {
                return PriceValidity.None;
            }
        }

        public PriceAttributes PriceAttributes
        {
            get
            {
                if (this.TradeInterface.TradeLogic == null)
                {
                    return PriceAttributes.None;
                }

                return this.TradeInterface.TradeLogic.PriceAttributes;
            }
        }

        /// <summary>
        /// Unknown without trade logic; otherwise follows the trade interface's IsTradingEnabled.
        /// </summary>
        public TradingState TradingState
        {
            get
            {
                if (this.TradeInterface.TradeLogic != null)
                {
                    if (!TradeInterface.IsTradingEnabled)
                    {
                        return TradingState.Disabled;
                    }
                    else
                    {
                        return TradingState.Enabled;
                    }
                }
                else
                {
                    return TradingState.Unknown;
                }
            }
        }

        /// <summary>
        /// None without trade logic.
        /// </summary>
        public PriceMovement BidPriceMovement
        {
            get
            {
                if (this.TradeInterface.TradeLogic == null)
                {
                    return PriceMovement.None;
                }

                return this.TradeInterface.TradeLogic.BidPriceMovement;
            }
        }

        public PriceMovement AskPriceMovement
        {
            get
            {
                if (this.TradeInterface.TradeLogic == null)
                {
                    return PriceMovement.None;
                }

                return this.TradeInterface.TradeLogic.AskPriceMovement;
            }
        }

        /// <summary>
        /// Attaches a trade interface; the change test treats null as the null interface. On a real
        /// change it detaches validators and events from the old interface, reapplies the
        /// strategy's order types, default order type and durations, falls back to end of day if
        /// the current duration is unsupported, resubscribes and resets values. Whenever a real
        /// interface is set, changed or not, it replays saved properties and restores module state;
        /// on a change it finally adds the allocation and trade logic validators.
        /// </summary>
        public void SetTradeInterface(IAlgorithmicOrderTradeInterface tradeInterface)
        {
            var tradeInterfaceChanged = this.TradeInterface != (tradeInterface ?? this.NullTradeInterface);
            if (tradeInterfaceChanged)
            {
                if (this.IsTradeInterfaceSet())
                {
                    // Validators are removed while the outgoing interface is still current, since
                    // one of them is that interface's trade logic.
                    _validatorAggregator.RemoveValidatorRange(_accountAllocationValidator, TradeInterface.TradeLogic);
                }

                this.UnsubscribeFromTradeInterface();
                this.TradeInterface = tradeInterface;

                if (this.Strategy != null)
                {
                    if (this.SelectedStrategyGroup != null)
                    {
                        this.SupportedOrderTypes = this.GetSupportedOrderTypesBasedOnStrategy();
                    }

                    // Default order type: the first strategy-based type, or Limit when no group is
                    // selected.
                    this.TradeInterface.OrderType = this.SelectedStrategyGroup != null ? this.GetSupportedOrderTypesBasedOnStrategy().First() : OrderType.Limit;

                    this.Strategy.SetTradeInterface(this.TradeInterface);

                    if (this.SelectedStrategyGroup != null)
                    {
                        this.Strategy.SupportedOrderDurations = this.SelectedStrategyGroup.SupportedDurations;
                    }

                    // An end-of-day duration replaces one the new setup does not support, without
                    // counting as a user choice.
                    if (this.OrderDuration != null && !this.IsSupportedDurationType(this.OrderDuration.Duration))
                    {
                        this.SetOrderDuration(DurationType.EndOfDay, DateTime.MinValue, DurationPeriod.None, false);
                    }
                }

                this._exchangeRateProvider.SetTradeLogic(TradeInterface.TradeLogic);

                this.SubscribeToTradeInterface();

                if (this.TradeInterface != null && TradeInterface.TradeLogic != null)
                {
                    // Advanced amount formats are enabled when the ConfigMode bit with value 4 is
                    // set: ConfigMode 5 enables them, ConfigMode 3 does not.
                    TradeInterface.TradeLogic.EnableAdvancedAmountValueFormats = (ModuleProperties.ConfigMode & 4) == 4;
                }

                this.ResetValues();
                this.SetNetValueAlertersInstrument();
                this.OnPropertyChanged("Strategy");
                
            }

            if (this.IsTradeInterfaceSet())
            {
                // Remembers whether setters were on, turns them on for the replay and afterwards
                // suspends them again only if they had been off, leaving the state as found.
                var settersSwitchedOn = this.ModuleProperties.AreSettersSwitchedOn;
                this.ModuleProperties.ResumePropertySetters();
                try
                {
                    this.InitializeFromModuleProperties();
                }
                finally
                {
                    if (!settersSwitchedOn)
                    {
                        this.ModuleProperties.SuspendPropertySetters();
                    }
                }

                // Runs after the replay so restored order type, duration, side, amount and
                // allocation apply on top of the initialized strategy.
                this.RestoreModuleProperties();
            }

            if (tradeInterfaceChanged && this.IsTradeInterfaceSet())
            {
                // Added last, after restoring, and only on an actual change, matching the removal
                // at the start.
                _validatorAggregator.AddValidatorRange(_accountAllocationValidator, TradeInterface.TradeLogic);
            }
        }

        /// <summary>
        /// Must mirror SubscribeToTradeInterface handler for handler; it runs on the old interface
        /// before replacement and in Dispose.
        /// </summary>
        private void UnsubscribeFromTradeInterface()
        {
            this.TradeInterface.OrderPlaced -= this.TradeInterfaceOrderPlaced;
            this.TradeInterface.PropertyChanged -= this.TradeInterface_PropertyChanged;
            this.TradeInterface.ApproveOrderTrade -= this.TradeInterface_ApproveOrderTrade;
            this.TradeInterface.ShowPreTradeDisclaimer -= this.TradeInterface_ShowPreTradeDisclaimer;
            this.TradeInterface.TradeDataUpdated -= this.TradeInterface_TradeDataUpdated;
            this.TradeInterface.TradeStateUpdated -= this.TradeInterface_TradeStateUpdated;
            TradeInterface.ValidationResultChanged -= this.ValidationResultChanged;
            TradeInterface.UserMessage -= this.TradeInterface_UserMessage;
            this.TradeInterface.TradeFeedUpdate -= this.TradeInterface_TradeFeedUpdated;
        }

        private void SubscribeToTradeInterface()
        {
            this.TradeInterface.OrderPlaced += this.TradeInterfaceOrderPlaced;
            this.TradeInterface.PropertyChanged += this.TradeInterface_PropertyChanged;
            this.TradeInterface.ApproveOrderTrade += this.TradeInterface_ApproveOrderTrade;
            this.TradeInterface.ShowPreTradeDisclaimer += this.TradeInterface_ShowPreTradeDisclaimer;
            this.TradeInterface.TradeDataUpdated += this.TradeInterface_TradeDataUpdated;
            this.TradeInterface.TradeStateUpdated += this.TradeInterface_TradeStateUpdated;
            TradeInterface.ValidationResultChanged += this.ValidationResultChanged;
            TradeInterface.UserMessage += this.TradeInterface_UserMessage;
            this.TradeInterface.TradeFeedUpdate += this.TradeInterface_TradeFeedUpdated;
        }

        /// <summary>
        /// Restores saved state in order: a synthetic Account change refreshes alerters and
        /// allocation validation, then order type and duration, a non-actual instrument change that
        /// keeps current values, panels, side and amount, and allocation. Suspended trade logic is
        /// resumed only with an account and a valid instrument.
        /// </summary>
        private void RestoreModuleProperties()
        {
            // Raised with the trade logic as sender to run the Account branch of the
            // property-changed handler.
            this.TradeInterface_PropertyChanged(this.TradeInterface.TradeLogic, new PropertyChangedEventArgs("Account"));

            this.RestoreOrderType();
            this.RestoreDurationType();

            this.OnInstrumentChanged(false);

            this.RestoreCollapsiblePanels();

            //set module properties which can be changed by algo strategies
            this.RestoreGeneralProperties();

            this.RestoreAllocationProperties();

            if (this.Account != null && this.Instrument != null && this.Instrument.IsValid)
            {
                if (TradeInterface.IsTradeLogicSuspended)
                {
                    TradeInterface.ResumeTradeLogic();
                }
            }
        }

        private void RestoreOrderType()
        {
            this.SetOrderType(this.ModuleProperties.AlgoritmicOrderType, false);
        }

        private void RestoreDurationType()
        {
            this.SetOrderDuration(
                this.ModuleProperties.AlgoritmicOrderDuration,
                this.ModuleProperties.AlgoritmicOrderExpiryDate,
                this.ModuleProperties.AlgoritmicOrderDurationPeriod,
                false);
        }

        /// <summary>
        /// Ignores None and an unchanged side. A new side needs a new suggested price, so it marks
        /// the model as waiting and asks for suggestions on all price fields.
        /// </summary>
        public void SetBuySell(BuySellType buySellType)
        {
            if (this.TradeInterface.BuySell != buySellType && buySellType != BuySellType.None)
            {
                this._waitingForPrice = true;
                this.TradeInterface.BuySell = buySellType;
                this.ModuleProperties.BuySellType = this.TradeInterface.BuySell;

                this.OnPropertyChanged("BuySell");
                this.GetNewPrice(AlgorithmicOrderAutoSuggestPriceField.All);
            }
        }

        /// <summary>
        /// Decides which prices follow a new limit price. LimitPrice is flagged when the new value
        /// is NaN or a placeholder; IWouldPrice and DarkBlockLimitPrice are flagged when they
        /// equalled the old limit price and the new one is a placeholder, or when they are
        /// placeholders themselves. Example: old limit 10, IWouldLevel 10, dark block limit 12 and
        /// a placeholder new limit flag LimitPrice and IWouldPrice, not DarkBlockLimitPrice.
        /// </summary>
        private AlgorithmicOrderAutoSuggestPriceField GetPriceFieldsForAutosuggestion(double oldLimitPrice, double newLimitPrice)
        {
            var suggestPrices = AlgorithmicOrderAutoSuggestPriceField.None;
            var isNaNOrAutoSuggestPriceValue = PriceHelper.IsNaNOrAutoSuggestPriceValue(newLimitPrice);
            if (isNaNOrAutoSuggestPriceValue)
            {
                suggestPrices |= AlgorithmicOrderAutoSuggestPriceField.LimitPrice;
            }

            if ((oldLimitPrice == this.IWouldLevel && isNaNOrAutoSuggestPriceValue) ||
                PriceHelper.IsNaNOrAutoSuggestPriceValue(this.IWouldLevel))
            {
                suggestPrices |= AlgorithmicOrderAutoSuggestPriceField.IWouldPrice;
            }

            if ((oldLimitPrice == this.DarkBlockLimitPrice && isNaNOrAutoSuggestPriceValue) ||
                PriceHelper.IsNaNOrAutoSuggestPriceValue(this.DarkBlockLimitPrice))
            {
                suggestPrices |= AlgorithmicOrderAutoSuggestPriceField.DarkBlockLimitPrice;
            }

            return suggestPrices;
        }

        /// <summary>
        /// Restores the side, then the amount with its saved input format.
        /// </summary>
        private void RestoreGeneralProperties()
        {
            this.SetBuySell(this.ModuleProperties.BuySellType);
            this.SetAmount(this.ModuleProperties.AmountValue, this.ModuleProperties.AmountValueFormat);
        }

        /// <summary>
        /// Restores a saved allocation key only when its id is positive, then the auto-selection
        /// flag and position build-up.
        /// </summary>
        private void RestoreAllocationProperties()
        {
            if (this.ClientInformation != null &&
                this.ModuleProperties.AllocationKeyId > 0)
            {
                AllocationKeyInfo key = this.ClientInformation.GetAllocationKey(this.ModuleProperties.AllocationKeyId);
                this.SetAllocationKey(key);
            }

            this.AllocationAutoCheckChanged(this.ModuleProperties.AllocationKeyAuto);
            this.SetPositionBuildUp(this.ModuleProperties.AllocationPositionBuildUp);
        }

        private void RestoreCollapsiblePanels()
        {
            this.InformationPanelCollapsed =
                this.ModuleProperties.InformationPanelCollapsed;
        }

        /// <summary>
        /// Clears feed-derived values when the instrument changes, so old figures are not shown for
        /// the new one; -1 marks no display exchange.
        /// </summary>
        private void ResetTradeFeedValues()
        {
            this.DayHighBid = double.NaN;
            this.DayLowAsk = double.NaN;
            this.PercentChange = double.NaN;
            this.OpenInterest = double.NaN;
            this.LastPrice = double.NaN;
            this.DisplayExchangeId = -1;
        }

        /// <summary>
        /// Reacts to the instrument: it initializes lazily, asks for new prices, updates alerters
        /// and validates allocation. For an actual change it also clears feed values and, with
        /// setters suspended, reapplies strategy defaults, clears the saved and current amount to
        /// NaN in instrument format and loads the default strategy once initialized. Finally the
        /// trade logic's current duration is passed back to it with its own user flag.
        /// </summary>
        private void OnInstrumentChanged(bool actualInstrumentChanged)
        {
            if (!this.Initialized)
            {
                this.InitializeFromModuleProperties();
            }

            this.GetNewPrice(AlgorithmicOrderAutoSuggestPriceField.All);
            this.SetNetValueAlertersInstrument();
            this._accountAllocationValidator.ValidateAccountAllocation(this.Account, this.TradeInterface);

            if (actualInstrumentChanged)
            {
                this.ResetTradeFeedValues();

                var settersState = this.ModuleProperties.AreSettersSwitchedOn;
                try
                {
                    this.ModuleProperties.SuspendPropertySetters();

                    this.SetDefaultValues();
                    this.ModuleProperties.Amount = double.NaN;
                    this.ModuleProperties.AmountValue = double.NaN;
                    this.ModuleProperties.AmountValueFormat = AmountInputFormat.Instrument;
                    this.SetAmount(double.NaN, AmountInputFormat.Instrument);

                    if (this.Initialized)
                    {
                        this.LoadDefaultStrategy();
                    }
                }
                finally
                {
                    // Setters are resumed only if they were on at entry, so a caller that had
                    // suspended them keeps them suspended.
                    if (settersState)
                    {
                        this.ModuleProperties.ResumePropertySetters();
                    }
                }
            }

            if (this.TradeInterface.TradeLogic != null)
            {
                this.TradeInterface.TradeLogic.SetOrderDuration(
                    this.TradeInterface.TradeLogic.OrderDuration,
                    this.TradeInterface.TradeLogic.IsOrderDurationSetByUser);
            }

            this.OnPropertyChanged("Instrument");
        }

        /// <summary>
        /// After an order is placed, a fresh price suggestion is requested for all fields and the
        /// shell shows a confirmation.
        /// </summary>
        private void TradeInterfaceOrderPlaced(object sender, EventArgs e)
        {
            this.GetNewPrice(AlgorithmicOrderAutoSuggestPriceField.All);
            this.OnShellMessageChanged(Strings.OrdersWerePlaced, (int)StatusIcon.Information);
            this.OnOrderPlaced();
        }

        /// <summary>
        /// Translates trade interface property names into this model's actions and notifications;
        /// unlisted names are ignored.
        /// </summary>
        private void TradeInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Instrument":
                    this.OnInstrumentChanged(true);
                    break;
                case "Amount":
                    this.OnPropertyChanged("Amount");
                    break;
                case "Account":
                    this.SetNetValueAlertersInstrument();
                    this._accountAllocationValidator.ValidateAccountAllocation(this.Account, this.TradeInterface);
                    this.OnPropertyChanged("Account");
                    break;
                case "OrderPrice":
                    // Forces Price to follow the trade interface's order price even when the limit
                    // field is not flagged.
                    SetPrices(TradeInterface.OrderPrice, true);
                    break;
                case "AllocationKey":
                case "PositionBuildUp":
                case "AutoAllocationKeySelectionEnabled":
                    this.OnPropertyChanged("Allocation");
                    break;
                case "OrderDuration":
                    this.OnPropertyChanged("OrderDuration");
                    break;
                case "AlgorithmicOrderSupportedDurations":
                    this.OnPropertyChanged("AlgorithmicOrderSupportedDurations");
                    break;
            }
        }

        private void ExchangeRateProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExchangeRate")
            {
                this.UpdateMinimumOrderQuantity();
            }
        }

        /// <summary>
        /// Applies only the feed fields present in the update; DisplayExchangeId is truncated to
        /// int.
        /// </summary>
        private void TradeInterface_TradeFeedUpdated(object sender, TradeFeedUpdateEventArgs e)
        {
            FeedData tradeFeedData;
            if (e.GetFieldData(TradeFeedField.DayHighBid, out tradeFeedData))
            {
                this.DayHighBid = tradeFeedData.Value;
            }

            if (e.GetFieldData(TradeFeedField.DayLowAsk, out tradeFeedData))
            {
                this.DayLowAsk = tradeFeedData.Value;
            }

            if (e.GetFieldData(TradeFeedField.PercentChange, out tradeFeedData))
            {
                this.PercentChange = tradeFeedData.Value;
            }

            if (e.GetFieldData(TradeFeedField.OpenInterest, out tradeFeedData))
            {
                this.OpenInterest = tradeFeedData.Value;
            }

            if (e.GetFieldData(TradeFeedField.LastPrice, out tradeFeedData))
            {
                this.LastPrice = tradeFeedData.Value;
            }

            if (e.GetFieldData(TradeFeedField.DisplayExchangeId, out tradeFeedData))
            {
                this.DisplayExchangeId = (int)tradeFeedData.Value;
            }
        }

        /// <summary>
        /// Maps message types to status icons; any other type uses -1.
        /// </summary>
        private void TradeInterface_UserMessage(object sender, MessageEventArgs e)
        {
            int messageKind;

            switch (e.MessageType)
            {
                case MessageType.Info:
                    messageKind = (int)StatusIcon.Information;
                    break;
                case MessageType.Warning:
                    messageKind = (int)StatusIcon.Warning;
                    break;
                case MessageType.Error:
                    messageKind = (int)StatusIcon.Error;
                    break;
                default:
                    messageKind = -1;
                    break;
            }

            this.OnShellMessageChanged(e.Text, messageKind);
        }

        private void TradeInterface_ApproveOrderTrade(object sender, ApproveOrderTradeEventArgs e)
        {
            ApproveOrders.SafeInvoke(this, e);
        }

        private void TradeInterface_ShowPreTradeDisclaimer(object sender, ShowPreTradeDisclaimerEventArgs e)
        {
            ShowPreTradeDisclaimer.SafeInvoke(this, e);
        }

        /// <summary>
        /// Retries a pending price suggestion with the stored fields, checks for an open/closed
        /// switch and refreshes the bid/ask and price data bindings.
        /// </summary>
        private void TradeInterface_TradeDataUpdated(object sender, EventArgs e)
        {
            if (this._waitingForPrice)
            {
                this.GetNewPrice(this._suggestPrices);
            }

            this.UpdateStartEndTimesOnMarketStateChange();
            this.OnPropertyChanged("BidAsk");
            this.OnPropertyChanged("PriceData");
        }

        /// <summary>
        /// Revalidates the strategy against the new trade state before refreshing the enabled
        /// inputs and notifying the base model.
        /// </summary>
        private void TradeInterface_TradeStateUpdated(object sender, EventArgs e)
        {
            if (this.Strategy != null)
            {
                this.Strategy.Validate();
            }

            this.UpdateEnabledState();
            this.OnTradeStateUpdated();
        }

        /// <summary>
        /// Position build-up is neither shown nor supported for algorithmic orders.
        /// </summary>
        public override bool PositionBuildUpVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Buy preview when a direct buy or an advanced Open or Roll trade is possible.
        /// </summary>
        public override bool AllocationPreviewBuy
        {
            get
            {
                return this.TradeInterface.CanDirectTrade(BuySellType.Buy) || this.TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.Open) || this.TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.Roll);
            }
        }

        /// <summary>
        /// Sell preview when a direct sell or an advanced Close or Resize trade is possible.
        /// </summary>
        public override bool AllocationPreviewSell
        {
            get
            {
                return this.TradeInterface.CanDirectTrade(BuySellType.Sell) || this.TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.Close) || this.TradeInterface.CanAdvancedOrderTrade(AdvancedTradeType.Resize);
            }
        }

        public override bool SupportsPositionBuildUp
        {
            get { return false; }
        }

        #region IDISPOSABLE

        /// <summary>
        /// Disposes the base first, then the strategy broker model, and detaches each subscription
        /// this model made before disposing the aggregator and exchange rate provider; the steps
        /// after the base check for null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (this.StrategyBrokerModel != null)
            {
                this.StrategyBrokerModel.Dispose();
            }

            // Only a real trade interface was subscribed to.
            if (this.IsTradeInterfaceSet())
            {
                this.UnsubscribeFromTradeInterface();
            }

            if (this._validatorAggregator != null)
            {
                this._validatorAggregator.ValidationResultChanged -= this.ValidatorAggregatorValidationResultChanged;
                this._validatorAggregator.Dispose();
            }

            if (this._algorithmicOrderLoader != null && this._algorithmicOrderLoader.Cache != null)
            {
                this._algorithmicOrderLoader.Cache.AlgorithmicOrderStrategiesCacheUpdated -= this.UpdateAlgorithmicOrderCache;
            }

            if (this.ClientInformation != null)
            {
                this.ClientInformation.AlgorithmicOrderEnabledInstrumentTypesUpdated -=
                    this.AlgorithmicOrderEnabledInstrumentTypesUpdated;
            }

            if (this._exchangeRateProvider != null)
            {
                this._exchangeRateProvider.PropertyChanged -= ExchangeRateProviderPropertyChanged;
                this._exchangeRateProvider.Dispose();
            }
        }

        #endregion
    }
}
