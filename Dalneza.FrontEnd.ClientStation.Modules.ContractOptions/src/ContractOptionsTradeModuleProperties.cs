/*
 * Holds the state of a contract options trade module: the chosen option and its option root, the
 * account and client, whether each panel is shown or collapsed, and the order entry values. Each
 * setter stores a value only when it actually changes, then calls
 * NotifyModuleStateChangedIfNecessary, which raises NotifyChange unless a bulk load is running or
 * NotifyUpdates is off. The bulk loads DoImportModuleState, DoImportParameters and
 * DoResetParameters set Initializing to true, write many properties, and clear it in a finally
 * block, which raises PropertiesInitialized once. DoExportModuleState writes the same keys that
 * DoImportModuleState reads, so the two must change together. Instrument lookups go through the
 * injected IProvideInstrumentLookUp.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using Dalneza.Mits2.Communication;
    using Dalneza.Mits2.Communication.Clients;
    using System;

    public class ContractOptionsTradeModuleProperties : ModulePropertiesBase, IProvideAdvancedModuleProperties, IProvideModuleProperties
    {
        /// <summary>
        /// Panel flags start as true, the same values DoResetParameters restores; on import each
        /// one falls back to its current value when its key is absent.
        /// </summary>
        private bool _panelTradeMarginCollapsed = true;
        private bool _panelOrderMarginCollapsed = true;
        private bool _panelOrdersCollapsed = true;
        private bool _panelOrderSummaryCollapsed = true;
        private bool _panelTradeSummaryCollapsed = true;
        private bool _panelOrdersVisible = true;
        private bool _panelTradeVisible = true;
        private bool _panelInformationVisible = true;
        private bool _panelInformationCollapsed = true;
        private bool _panelGreeksVisible = true;
        private bool _panelGreeksCollapsed = true;
        /// <summary>
        /// Used by the OptionInstrument setter and by DoImportModuleState to resolve instruments
        /// and option roots; DoImportParameters also passes it to ContractOptionsUtils.
        /// </summary>
        private readonly IProvideInstrumentLookUp _provideInstrumentLookUp;
        /// <summary>
        /// Kept in step with _optionInstrument: the setter, the state import and the parameter
        /// import all assign both.
        /// </summary>
        private InstrumentData _optionRootInstrument;
        /// <summary>
        /// Assigned only by DoImportParameters and cleared by ResetOptionParams; it is neither
        /// exported nor restored from persisted state.
        /// </summary>
        private InstrumentData _underlyingInstrument;
        private InstrumentData _optionInstrument;

        private string _accountId;
        private int _clientId;

        /// <summary>
        /// Starts false, like the value DoResetParameters gives it, unlike the other collapsed
        /// flags.
        /// </summary>
        private bool _panelAccountCollapsed;

        private double _tradeAmmount;
        private double _orderAmount;

        /// <summary>
        /// Starts as OrderBuySellType.None so DoExportModuleState can read its BuySell and
        /// OpenClose parts before anything has been chosen.
        /// </summary>
        private OrderBuySellType _contractOptionsBuySellType = OrderBuySellType.None;
        private OrderType _orderType;
        private DurationType _durationType;
        private DateTime _orderExpiryDate;
        private DurationPeriod _orderDuratioPeriod;
        private TrailingStopMode _orderTrailingStopMode;
        /// <summary>
        /// Backing field for Initializing; while it is true, setters store values but raise no
        /// change notification.
        /// </summary>
        private bool _initializing;

        /// <summary>
        /// Uses a DefaultInstrumentLookUp; the second constructor lets a caller supply a different
        /// lookup.
        /// </summary>
        public ContractOptionsTradeModuleProperties(ModulePlugIn modulePlugIn)
            : this(modulePlugIn, new DefaultInstrumentLookUp())
        {

        }

        public ContractOptionsTradeModuleProperties(ModulePlugIn modulePlugIn, IProvideInstrumentLookUp provideInstrumentLookUp)
            : base(modulePlugIn)
        {
            // Notifications are on from construction, so setters called later raise NotifyChange
            // unless a bulk load is running.
            NotifyUpdates = true;
            _provideInstrumentLookUp = provideInstrumentLookUp;
        }


        public InstrumentData OptionRootInstrument
        {
            get { return _optionRootInstrument; }
        }

        public InstrumentData UnderlyingInstrument
        {
            get { return _underlyingInstrument; }
        }

        public InstrumentData OptionInstrument
        {
            get { return _optionInstrument; }
            // A non-null value is accepted only when OptionRootId is at least 0, Uic is above 0
            // and the lookup finds an option root other than InstrumentData.NoInstrument.
            // Otherwise the assignment is dropped and the previous option and root stay in place.
            set
            {
                if (_optionInstrument != value)
                {
                    // Clearing the option also clears its root but leaves _underlyingInstrument as
                    // it was.
                    if (value == null)
                    {
                        _optionRootInstrument = null;
                        _optionInstrument = null;
                    }
                    else if (value.OptionRootId >= 0 &&
                            value.Uic > 0)
                    {
                        InstrumentData optionRoot = _provideInstrumentLookUp.InstrumentHandler.GetOptionRoot(value);
                        if (optionRoot != InstrumentData.NoInstrument)
                        {
                            // Root and option are stored together so that DoAreEqual, which
                            // compares both, sees a consistent pair.
                            _optionRootInstrument = optionRoot;
                            _optionInstrument = value;
                            NotifyModuleStateChangedIfNecessary();
                        }
                    }
                }
            }
        }

        public string AccountId
        {
            get { return _accountId; }
            set
            {
                if (_accountId != value)
                {
                    _accountId = value;
                    NotifyModuleStateChangedIfNecessary();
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
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelTradeMarginCollapsed
        {
            get { return _panelTradeMarginCollapsed; }
            set
            {
                if (_panelTradeMarginCollapsed != value)
                {
                    _panelTradeMarginCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelOrderMarginCollapsed
        {
            get { return _panelOrderMarginCollapsed; }
            set
            {
                if (_panelOrderMarginCollapsed != value)
                {
                    _panelOrderMarginCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelAccountCollapsed
        {
            get { return _panelAccountCollapsed; }
            set
            {
                if (_panelAccountCollapsed != value)
                {
                    _panelAccountCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelOrdersCollapsed
        {
            get { return _panelOrdersCollapsed; }
            set
            {
                if (_panelOrdersCollapsed != value)
                {
                    _panelOrdersCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelOrderSummaryCollapsed
        {
            get { return _panelOrderSummaryCollapsed; }
            set
            {
                if (_panelOrderSummaryCollapsed != value)
                {
                    _panelOrderSummaryCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelTradeSummaryCollapsed
        {
            get { return _panelTradeSummaryCollapsed; }
            set
            {
                if (_panelTradeSummaryCollapsed != value)
                {
                    _panelTradeSummaryCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelOrdersVisible
        {
            get { return _panelOrdersVisible; }
            set
            {
                if (_panelOrdersVisible != value)
                {
                    _panelOrdersVisible = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelTradeVisible
        {
            get { return _panelTradeVisible; }
            set
            {
                if (_panelTradeVisible != value)
                {
                    _panelTradeVisible = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelInformationVisible
        {
            get { return _panelInformationVisible; }
            set
            {
                if (_panelInformationVisible != value)
                {
                    _panelInformationVisible = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelInformationCollapsed
        {
            get { return _panelInformationCollapsed; }
            set
            {
                if (_panelInformationCollapsed != value)
                {
                    _panelInformationCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelGreeksVisible
        {
            get { return _panelGreeksVisible; }
            set
            {
                if (_panelGreeksVisible != value)
                {
                    _panelGreeksVisible = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public bool PanelGreeksCollapsed
        {
            get { return _panelGreeksCollapsed; }
            set
            {
                if (_panelGreeksCollapsed != value)
                {
                    _panelGreeksCollapsed = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        /// <summary>
        /// Values within 1E-10 count as unchanged: with 100 stored, setting 100.00000000001 differs
        /// by 1E-11, so nothing is stored and nothing is notified.
        /// </summary>
        public double TradeAmmount
        {
            get { return _tradeAmmount; }
            set
            {
                if (Math.Abs(_tradeAmmount - value) > 1E-10)
                {
                    _tradeAmmount = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }
        public double OrderAmount
        {
            get { return _orderAmount; }
            set
            {
                if (Math.Abs(_orderAmount - value) > 1E-10)
                {
                    _orderAmount = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }
        public OrderBuySellType ContractOptionsBuySellType
        {
            get { return _contractOptionsBuySellType; }
            set
            {
                if (_contractOptionsBuySellType != value)
                {
                    _contractOptionsBuySellType = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }
        public OrderType OrderType
        {
            get { return _orderType; }
            set
            {
                if (_orderType != value)
                {
                    _orderType = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public DurationType DurationType
        {
            get { return _durationType; }
            set
            {
                if (_durationType != value)
                {
                    _durationType = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        /// <summary>
        /// Only the date part is compared: with 10:00 on a day stored, setting 15:00 on the same
        /// day keeps the 10:00 value and raises no notification.
        /// </summary>
        public DateTime OrderExpiryDate
        {
            get { return _orderExpiryDate; }
            set
            {
                if (!_orderExpiryDate.Date.Equals(value.Date))
                {
                    _orderExpiryDate = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public DurationPeriod OrderDurationPeriod
        {
            get { return _orderDuratioPeriod; }
            set
            {
                if (_orderDuratioPeriod != value)
                {
                    _orderDuratioPeriod = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        public TrailingStopMode OrderTrailingStopMode
        {
            get { return _orderTrailingStopMode; }
            set
            {
                if (_orderTrailingStopMode != value)
                {
                    _orderTrailingStopMode = value;
                    NotifyModuleStateChangedIfNecessary();
                }
            }
        }

        /// <summary>
        /// Single gate for every setter's change notification; both conditions must hold for
        /// NotifyChange to run.
        /// </summary>
        private void NotifyModuleStateChangedIfNecessary()
        {
            if (!Initializing && NotifyUpdates)
            {
                NotifyChange();
            }
        }

        /// <summary>
        /// Plain auto-property: setting it raises no notification, and it is neither exported nor
        /// imported as module state. Only DoImportParameters and DoResetParameters set it.
        /// </summary>
        public int AllocationKeyId
        {
            get;
            set;
        }

        /// <summary>
        /// Like AllocationKeyId, set only by DoImportParameters and DoResetParameters, with no
        /// notification and no persistence.
        /// </summary>
        public double OrderPrice
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the keys that DoImportModuleState reads back; a key renamed here must be renamed
        /// there too.
        /// </summary>
        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            // Instrument and account are skipped when null, so an import falls back to an empty
            // instrument and a null account.
            if (OptionInstrument != null)
            {
                data.SetValue("Instrument", OptionInstrument.GetPersistData());
            }

            if (AccountId != null)
            {
                data.SetValue("Account", AccountId);
            }

            data.SetValue("ClientId", ClientId);
            data.SetValue("PanelAccountCollapsed", PanelAccountCollapsed);
            data.SetValue("PanelOrdersCollapsed", PanelOrdersCollapsed);
            data.SetValue("PanelInformationCollapsed", PanelInformationCollapsed);
            data.SetValue("PanelGreeksCollapsed", PanelGreeksCollapsed);
            data.SetValue("PanelOrderSummaryCollapsed", PanelOrderSummaryCollapsed);
            // The key order differs from the property name; DoImportModuleState reads the same
            // TradeSummaryPanelCollapsed key.
            data.SetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
            data.SetValue("PanelTradeMarginCollapsed", PanelTradeMarginCollapsed);
            data.SetValue("PanelOrderMarginCollapsed", PanelOrderMarginCollapsed);

            data.SetValue("PanelOrdersVisible", PanelOrdersVisible);
            // Stored under PanelTradingVisible, which is also the key read back into
            // PanelTradeVisible.
            data.SetValue("PanelTradingVisible", PanelTradeVisible);
            data.SetValue("PanelInformationVisible", PanelInformationVisible);
            data.SetValue("PanelGreeksVisible", PanelGreeksVisible);

            data.SetValue("Amount", TradeAmmount);
            data.SetValue("OrderAmount", OrderAmount);

            // The combined buy/sell value is split into two enum entries;
            // ContractOptionsBuySellType is read without a null check, so it must be non-null
            // here.
            data.SetEnumValue<BuySellType>("OrderBuySell", ContractOptionsBuySellType.BuySell);
            data.SetEnumValue<OpenCloseType>("OpenClose", ContractOptionsBuySellType.OpenClose);
            data.SetEnumValue<OrderType>("OrderType", OrderType);
            data.SetEnumValue<DurationType>("OrderDuration", DurationType);
            data.SetValue("OrderExpiryDate", OrderExpiryDate);
            data.SetEnumValue<DurationPeriod>("OrderDurationPeriod", OrderDurationPeriod);
            data.SetEnumValue<TrailingStopMode>("TrailingStopMode", OrderTrailingStopMode);

        }

        /// <summary>
        /// Each key falls back to a default when missing: Account to null, ClientId to -1,
        /// Instrument to an empty record, and every other value to its current setting.
        /// </summary>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            try
            {
                Initializing = true;
                AccountId = data.GetValue("Account", (string)null);
                ClientId = data.GetValue("ClientId", -1);
                InstrumentPersistData instrumentData = data.GetValue("Instrument", InstrumentPersistData.Empty);
                InstrumentData instrument = _provideInstrumentLookUp.InstrumentHandler.GetInstrument(instrumentData);
                // The root is assigned first because the setter does nothing when the instrument
                // equals the current one; then the setter applies its own checks to the option.
                if (instrument.IsValid)
                {
                    _optionRootInstrument = _provideInstrumentLookUp.InstrumentHandler.GetOptionRoot(instrument);
                    OptionInstrument = instrument;
                }
                PanelAccountCollapsed = data.GetValue("PanelAccountCollapsed", PanelAccountCollapsed);
                PanelOrdersCollapsed = data.GetValue("PanelOrdersCollapsed", PanelOrdersCollapsed);
                PanelInformationCollapsed = data.GetValue("PanelInformationCollapsed", PanelInformationCollapsed);
                PanelGreeksCollapsed = data.GetValue("PanelGreeksCollapsed", PanelGreeksCollapsed);
                PanelOrderSummaryCollapsed = data.GetValue("PanelOrderSummaryCollapsed", PanelOrderSummaryCollapsed);
                PanelTradeSummaryCollapsed = data.GetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
                PanelTradeMarginCollapsed = data.GetValue("PanelTradeMarginCollapsed", PanelTradeMarginCollapsed);
                PanelOrderMarginCollapsed = data.GetValue("PanelOrderMarginCollapsed", PanelOrderMarginCollapsed);
                PanelOrdersVisible = data.GetValue("PanelOrdersVisible", PanelOrdersVisible);
                PanelTradeVisible = data.GetValue("PanelTradingVisible", PanelTradeVisible);
                PanelInformationVisible = data.GetValue("PanelInformationVisible", PanelInformationVisible);
                PanelGreeksVisible = data.GetValue("PanelGreeksVisible", PanelGreeksVisible);
                TradeAmmount = data.GetValue("Amount", TradeAmmount);
                OrderAmount = data.GetValue("OrderAmount", OrderAmount);

                // Rebuilds the combined value from its two persisted parts, each defaulting to the
                // matching part of the current value.
                ContractOptionsBuySellType = OrderBuySellType.LookUp(
                         data.GetEnumValue<BuySellType>("OrderBuySell", ContractOptionsBuySellType.BuySell),
                         data.GetEnumValue<OpenCloseType>("OpenClose", ContractOptionsBuySellType.OpenClose));

                OrderType = data.GetEnumValue<OrderType>("OrderType", OrderType);
                DurationType = data.GetEnumValue<DurationType>("OrderDuration", DurationType);
                OrderExpiryDate = data.GetValue("OrderExpiryDate", OrderExpiryDate);
                OrderDurationPeriod = data.GetEnumValue<DurationPeriod>("OrderDurationPeriod", OrderDurationPeriod);
                OrderTrailingStopMode = data.GetEnumValue<TrailingStopMode>("TrailingStopMode", OrderTrailingStopMode);
            }
            finally
            {
                // Runs even if reading fails, so Initializing is always cleared and
                // PropertiesInitialized is raised.
                Initializing = false;
            }

        }


        /// <summary>
        /// Applies only the parameters marked valid and leaves every other property unchanged, all
        /// under Initializing so no per-property notifications fire.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            try
            {
                Initializing = true;

                if (parameters.IsAccountValid)
                {
                    AccountId = parameters.Account;
                }

                if (parameters.IsClientIdValid)
                {
                    ClientId = parameters.ClientId;
                }

                // An amount is applied only when valid and positive, and goes into both amounts:
                // 10 sets both to 10, while 0 leaves both unchanged.
                if (parameters.IsAmountValid && parameters.Amount > 0)
                {
                    TradeAmmount = OrderAmount = parameters.Amount;
                }

                InstrumentData optionRootInstrument, optionInstrument, underlyingInstrument;
                // On success the three instrument fields are written directly, bypassing the
                // OptionInstrument setter's root checks; on failure the current instruments stay.
                if (ContractOptionsUtils.GetInstrumentDetailsFromModuleParams(parameters, _provideInstrumentLookUp,
                    out optionRootInstrument, out optionInstrument, out underlyingInstrument))
                {
                    _optionRootInstrument = optionRootInstrument;
                    _optionInstrument = optionInstrument;
                    _underlyingInstrument = underlyingInstrument;
                }

                // If OpenClose is not valid, the lookup uses OpenCloseType.None for that part.
                if (parameters.IsBuySellValid) ContractOptionsBuySellType = OrderBuySellType.LookUp(parameters.BuySell, parameters.IsOpenCloseValid ? parameters.OpenClose : OpenCloseType.None);
                if (parameters.IsOrderDurationValid) DurationType = parameters.OrderDuration;
                if (parameters.IsOrderTypeValid) OrderType = parameters.OrderType;
                if (parameters.AreAllocationParametersValid) AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
                if (parameters.IsOrderPriceValid) OrderPrice = parameters.OrderPrice;
            }
            finally
            {
                Initializing = false;
            }
        }

        /// <summary>
        /// Restores defaults that match the field initializers, apart from the instruments, which
        /// are cleared, and ClientId, which becomes -1, the same fallback DoImportModuleState uses.
        /// </summary>
        protected override void DoResetParameters()
        {
            try
            {
                Initializing = true;
                // Clears the option, its root and the underlying instrument without any
                // notification.
                ResetOptionParams();
                AccountId = null;
                ClientId = -1;
                // The account panel resets to expanded while the other panels reset to collapsed.
                PanelAccountCollapsed = false;
                PanelOrdersCollapsed = true;
                PanelInformationCollapsed = true;
                PanelGreeksCollapsed = true;
                PanelOrderSummaryCollapsed = true;
                PanelTradeSummaryCollapsed = true;
                PanelTradeMarginCollapsed = true;
                PanelOrderMarginCollapsed = true;
                PanelOrdersVisible = true;
                PanelTradeVisible = true;
                PanelInformationVisible = true;
                PanelGreeksVisible = true;
                OrderAmount = 0;
                TradeAmmount = 0;
                ContractOptionsBuySellType = OrderBuySellType.None;
                OrderType = OrderType.Unknown;
                DurationType = DurationType.Unknown;
                OrderExpiryDate = DateTimeHelper.OAZeroDateTime;
                OrderDurationPeriod = DurationPeriod.Unknown;
                OrderTrailingStopMode = TrailingStopMode.Normal;
                AllocationKeyId = 0;
                OrderPrice = 0;
            }
            finally
            {
                Initializing = false;
            }
        }
        /// <summary>
        /// Option root and option must match exactly and ClientId is always compared, but the other
        /// checks are driven by the other object. AccountId is compared only when the other has a
        /// non-empty one, TradeAmmount only when the other's is above 0, and buy/sell only when the
        /// other's is not None. So a.DoAreEqual(b) can differ from b.DoAreEqual(a): with
        /// other.AccountId null and this one "X", the result can still be true. Panel flags and
        /// order settings are never compared.
        /// </summary>
        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            var other = properties as ContractOptionsTradeModuleProperties;
            bool equal = other != null &&
                other._optionRootInstrument == _optionRootInstrument &&
                OptionInstrument == other.OptionInstrument;
            if (equal && !string.IsNullOrEmpty(other.AccountId))
            {
                equal = StringHelper.AreEqual(other.AccountId, this.AccountId);
            }


            if (equal)
            {
                equal = other.ClientId == this.ClientId;
            }


            if (equal && other.TradeAmmount > 0)
            {
                // Exact comparison, unlike the 1E-10 tolerance the TradeAmmount setter uses.
                equal = other.TradeAmmount == this.TradeAmmount;
            }

            if (equal && other.ContractOptionsBuySellType != null && other.ContractOptionsBuySellType.BuySell != BuySellType.None)
            {
                equal = this.ContractOptionsBuySellType.BuySell == other.ContractOptionsBuySellType.BuySell;
            }

            return equal;
        }

        /// <summary>
        /// When false, setters still store values but NotifyModuleStateChangedIfNecessary skips
        /// NotifyChange.
        /// </summary>
        public bool NotifyUpdates
        {
            get;
            set;
        }

        /// <summary>
        /// Clears all three instrument fields directly, with no change notification.
        /// </summary>
        public void ResetOptionParams()
        {
            _optionRootInstrument = null;
            _optionInstrument = null;
            _underlyingInstrument = null;
        }

        /// <summary>
        /// Setting the same value again returns early, so no event is raised. On a change from true
        /// to false, PropertiesInitialized is raised before the field is cleared, so handlers still
        /// read Initializing as true.
        /// </summary>
        public bool Initializing
        {
            get { return _initializing; }
            private set
            {
                if (_initializing == value)
                {
                    return;
                }
                if (!value)
                {
                    this.RaisePropertiesInitalized();
                }
                _initializing = value;
            }
        }

        /// <summary>
        /// Raised once at the end of each bulk load, including one that threw.
        /// </summary>
        public event EventHandler PropertiesInitialized;

        private void RaisePropertiesInitalized()
        {
            PropertiesInitialized.SafeInvoke(this, EventArgs.Empty);
        }
    }
}
