/*
 * Holds the settings of the forex advanced trade module and moves them between three sources:
 * module parameters passed in from outside, persisted module state, and a reset to defaults.
 * IModuleProperties is the contract the module sees, and ModuleProperties implements it on top of
 * ModulePropertiesBase. The base class must supply the interface members this class does not
 * define, such as EnableNotify and the four import, export and reset methods, while this class
 * overrides the Do* methods. Most setters call NotifyChange only when the value actually changes.
 * None of the Do* methods call it, because they write backing fields or plain auto-properties
 * directly. DoExportModuleState and DoImportModuleState must use the same key for each value, or
 * the value will not round-trip.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class ForexAdvancedTrade : ModulePlugIn
    {
        #region public interface IModuleProperties
        /// <summary>
        /// Contract for the module's settings: the order and instrument values that make up a trade
        /// ticket, flags for which panels are visible or collapsed, and four state-transfer
        /// methods. Every member except EnableNotify and the four methods at the end is implemented
        /// directly by ModuleProperties below.
        /// </summary>
        public interface IModuleProperties
        {
            // Public
            string Account { get; set; }
            int ClientId { get; set; }
            int AllocationKeyId { get; set; }
            double Amount { get; set; }
            DurationType AdvancedTradeOrderDuration { get; set; }
            bool EnableNotify { get; set; }
            ForwardDate ForwardDate { get; set; }
            InstrumentData Instrument { get; set; }
            double OrderAmount { get; set; }
            BuySellType OrderBuySell { get; set; }
            DurationType OrderDuration { get; set; }
            DurationPeriod OrderDurationPeriod { get; set; }
            DateTime OrderExpiryDate { get; set; }
            double OrderPrice { get; set; }
            OrderType OrderType { get; set; }
            TrailingStopMode OrderTrailingStopMode { get; set; }
            /// <summary>
            /// Nullable with three states. DoResetParameters sets it to null, so a freshly reset
            /// instance has neither chosen true nor chosen false.
            /// </summary>
            bool? UseMaxSlippage { get; set; }
            DistanceFormat MaxSlippageFormat { get; set; }
            double MaxSlippageValue { get; set; }

            // Panel Account
            bool PanelAccountCollapsed { get; set; }

            // Panel Add Related Orders
            bool PanelAddRelatedOrdersVisible { get; set; }

            // Panel Allocation Key
            bool PanelAllocationKeyVisible { get; set; }

            // Panel Forward Info
            bool PanelForwardInfoVisible { get; set; }

            // Panel Information
            bool PanelInformationCollapsed { get; set; }
            bool PanelInformationVisible { get; set; }

            // Panel Market Depth
            bool PanelMarketDepthCollapsed { get; set; }
            bool PanelMarketDepthVisible { get; set; }

            // Panel Order Allocation Key
            bool PanelOrderAllocationKeyVisible { get; set; }

            // Panel Orders
            bool PanelOrdersCollapsed { get; set; }
            bool PanelOrdersVisible { get; set; }

            // Panel Trade Summary
            bool PanelTradeSummaryCollapsed { get; set; }

            // Panel Trading
            bool PanelTradingVisible { get; set; }

            // Panel Add Related Orders
            bool ShowAddRelatedOrders { get; set; }
            /// <summary>
            /// Companion flag to ShowAddRelatedOrders. Both flags are persisted under their own
            /// keys and both reset to false.
            /// </summary>
            bool ShowAddRelatedOrdersSetByUser { get; set; }

            /// <summary>
            /// These four methods and EnableNotify are not declared in ModuleProperties, so the
            /// class must inherit them from ModulePropertiesBase in order to satisfy this
            /// interface.
            /// </summary>
            void ImportParameters(ModuleParameters parameters);
            void ResetParameters();
            void ImportModuleState(IPersistedDataGetter data);
            void ExportModuleState(IPersistedDataSetter data);
        }
        #endregion

        #region protected internal class ModuleProperties : ModulePropertiesBase, IModuleProperties
        /// <summary>
        /// Concrete settings holder. Each notifying property has a private backing field in the
        /// Variables region. The Do* overrides fill or dump those fields in bulk.
        /// </summary>
        protected internal class ModuleProperties : ModulePropertiesBase, IModuleProperties
        {
            /// <summary>
            /// Only hands the owning plug-in to the base. Every field keeps its C# default (null
            /// account, null instrument, zero numbers, false flags) until an import or reset writes
            /// it.
            /// </summary>
            public ModuleProperties(ModulePlugIn modulePlugin)
                : base(modulePlugin)
            {
            }

            #region Public Interface

            /// <summary>
            /// Shows the pattern most properties here follow: compare with the backing field and
            /// call NotifyChange only on a difference, so assigning the same value twice notifies
            /// once. String != compares by value, so null and "" count as different and switching
            /// between them notifies.
            /// </summary>
            public string Account
            {
                get { return _account; }
                set
                {
                    if (_account != value)
                    {
                        _account = value;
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

            /// <summary>
            /// Plain auto-property with no change notification. It is not among the values
            /// DoExportModuleState writes. In this file only DoImportParameters and
            /// DoResetParameters write it.
            /// </summary>
            public int AllocationKeyId { get; set; }

            /// <summary>
            /// Compared with exact double equality, so 1000.0 and 1000.0000001 count as a change.
            /// DoAreEqual uses this value only when the other instance's Amount is above zero.
            /// </summary>
            public double Amount
            {
                get { return _amount; }
                set
                {
                    if (_amount != value)
                    {
                        _amount = value;
                        NotifyChange();
                    }
                }
            }

            public DurationType AdvancedTradeOrderDuration
            {
                get { return _advancedTradeOrderDuration; }
                set
                {
                    if (_advancedTradeOrderDuration != value)
                    {
                        _advancedTradeOrderDuration = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Change detection relies on ForwardDate's own != operator. The value is persisted as
            /// two separate keys, a date and a type, and rebuilt on import.
            /// </summary>
            public ForwardDate ForwardDate
            {
                get { return _forwardDate; }
                set
                {
                    if (_forwardDate != value)
                    {
                        _forwardDate = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Uses InstrumentData's != operator. Without an overload this is a reference
            /// comparison, so an equal but distinct instance would still notify. DoAreEqual
            /// compares instruments the same way.
            /// </summary>
            public InstrumentData Instrument
            {
                get { return _instrument; }
                set
                {
                    if (_instrument != value)
                    {
                        _instrument = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Separate from Amount, but DoImportParameters writes both from the same parameter, so
            /// an imported amount shows up in both.
            /// </summary>
            public double OrderAmount
            {
                get { return _orderAmount; }
                set
                {
                    if (_orderAmount != value)
                    {
                        _orderAmount = value;
                        NotifyChange();
                    }
                }
            }

            public BuySellType OrderBuySell
            {
                get { return _orderBuySell; }
                set
                {
                    if (_orderBuySell != value)
                    {
                        _orderBuySell = value;
                        NotifyChange();
                    }
                }
            }

            public DurationType OrderDuration
            {
                get { return _orderDuration; }
                set
                {
                    if (_orderDuration != value)
                    {
                        _orderDuration = value;
                        NotifyChange();
                    }
                }
            }

            public DurationPeriod OrderDurationPeriod
            {
                get { return _orderDurationPeriod; }
                set
                {
                    if (_orderDurationPeriod != value)
                    {
                        _orderDurationPeriod = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// DateTime != compares ticks only, so two values that differ only in DateTimeKind do
            /// not trigger NotifyChange. Reset and import default it to DateTime.MinValue or to the
            /// current value.
            /// </summary>
            public DateTime OrderExpiryDate
            {
                get { return _orderExpiryDate; }
                set
                {
                    if (_orderExpiryDate != value)
                    {
                        _orderExpiryDate = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Auto-property without notification and not exported. It is written by
            /// DoImportParameters when the incoming price is valid, and set to 0 by
            /// DoResetParameters.
            /// </summary>
            public double OrderPrice { get; set; }

            public OrderType OrderType
            {
                get { return _orderType; }
                set
                {
                    if (_orderType != value)
                    {
                        _orderType = value;
                        NotifyChange();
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
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// The lifted != treats null as distinct from both true and false. Moving from null to
            /// false therefore notifies, and null to null does not.
            /// </summary>
            public bool? UseMaxSlippage
            {
                get { return _useMaxSlippage; }
                set
                {
                    if (_useMaxSlippage != value)
                    {
                        _useMaxSlippage = value;
                        NotifyChange();
                    }
                }
            }

            public DistanceFormat MaxSlippageFormat
            {
                get { return _maxSlippageFormat; }
                set
                {
                    if (_maxSlippageFormat != value)
                    {
                        _maxSlippageFormat = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// DoResetParameters sets this to Double.NaN, and NaN != NaN is true. Assigning NaN
            /// while the field already holds NaN therefore passes the check and calls NotifyChange
            /// every time.
            /// </summary>
            public double MaxSlippageValue
            {
                get { return _maxSlippageValue; }
                set
                {
                    if (_maxSlippageValue != value)
                    {
                        _maxSlippageValue = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Account
            public bool PanelAccountCollapsed
            {
                get { return _panelAccountCollapsed; }
                set
                {
                    if (_panelAccountCollapsed != value)
                    {
                        _panelAccountCollapsed = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Add Related Orders
            public bool PanelAddRelatedOrdersVisible { get; set; }

            // Panel Allocation Key
            public bool PanelAllocationKeyVisible { get; set; }

            // Panel Forward Info
            public bool PanelForwardInfoVisible { get; set; }

            // Panel Information
            public bool PanelInformationCollapsed
            {
                get { return _panelInformationCollapsed; }
                set
                {
                    if (_panelInformationCollapsed != value)
                    {
                        _panelInformationCollapsed = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Each panel has independent flags, so a panel can be visible but collapsed. Only the
            /// flags backed by fields notify and are persisted. PanelAddRelatedOrdersVisible,
            /// PanelAllocationKeyVisible, PanelForwardInfoVisible and
            /// PanelOrderAllocationKeyVisible are plain auto-properties set by DoResetParameters.
            /// </summary>
            public bool PanelInformationVisible
            {
                get { return _panelInformationVisible; }
                set
                {
                    if (_panelInformationVisible != value)
                    {
                        _panelInformationVisible = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Market Depth
            public bool PanelMarketDepthCollapsed
            {
                get { return _panelMarketDepthCollapsed; }
                set
                {
                    if (_panelMarketDepthCollapsed != value)
                    {
                        _panelMarketDepthCollapsed = value;
                        NotifyChange();
                    }
                }
            }

            public bool PanelMarketDepthVisible
            {
                get { return _panelMarketDepthVisible; }
                set
                {
                    if (_panelMarketDepthVisible != value)
                    {
                        _panelMarketDepthVisible = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Order Allocation Key
            public bool PanelOrderAllocationKeyVisible { get; set; }

            // Panel Orders
            public bool PanelOrdersCollapsed
            {
                get { return _panelOrdersCollapsed; }
                set
                {
                    if (_panelOrdersCollapsed != value)
                    {
                        _panelOrdersCollapsed = value;
                        NotifyChange();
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
                        NotifyChange();
                    }
                }
            }

            // Panel Trade Summary
            public bool PanelTradeSummaryCollapsed
            {
                get { return _panelTradeSummaryCollapsed; }
                set
                {
                    if (_panelTradeSummaryCollapsed != value)
                    {
                        _panelTradeSummaryCollapsed = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Trading
            public bool PanelTradingVisible
            {
                get { return _panelTradingVisible; }
                set
                {
                    if (_panelTradingVisible != value)
                    {
                        _panelTradingVisible = value;
                        NotifyChange();
                    }
                }
            }

            // Panel Add Related Order
            public bool ShowAddRelatedOrders
            {
                get { return _showAddRelatedOrders; }
                set
                {
                    if (_showAddRelatedOrders != value)
                    {
                        _showAddRelatedOrders = value;
                        NotifyChange();
                    }
                }
            }

            /// <summary>
            /// Kept as its own notifying, persisted flag next to ShowAddRelatedOrders, so both
            /// values survive a save and reload together.
            /// </summary>
            public bool ShowAddRelatedOrdersSetByUser
            {
                get { return _showAddRelatedOrdersSetByUser; }
                set
                {
                    if (_showAddRelatedOrdersSetByUser != value)
                    {
                        _showAddRelatedOrdersSetByUser = value;
                        NotifyChange();
                    }
                }
            }

            #endregion Public Interface

            #region Protected Internal Implementation of ModulePropertiesBase

            /// <summary>
            /// Match rule: the instance passed in must be a ModuleProperties with the same
            /// Instrument and ForwardDate. Its Account and Amount act only as optional filters. The
            /// test is asymmetric because the filters come from the argument. For example, if the
            /// argument has Account "" and Amount 0, it matches any instance with the same
            /// instrument and forward date. If it has Amount 500, it matches only instances whose
            /// Amount is exactly 500.
            /// </summary>
            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                var props = properties as ModuleProperties;
                bool result = props != null
                    && props.Instrument == Instrument
                    && props.ForwardDate == ForwardDate;
                // An empty or null Account on the argument means "any account". Otherwise the
                // check is delegated to StringHelper.AreEqual rather than the string != used by
                // the setter.
                if (result && !string.IsNullOrEmpty(props.Account))
                    result = StringHelper.AreEqual(props.Account, Account);
                // A zero or negative Amount on the argument skips the amount check. A positive one
                // must equal this Amount exactly as a double.
                if (result && props.Amount > 0)
                    result = props.Amount == Amount;
                return result;
            }

            /// <summary>
            /// Writes every field-backed setting under a string key. The auto-properties
            /// (AllocationKeyId, OrderPrice and the four panel visibility flags) are not written,
            /// so after a reload they come from reset or parameters instead.
            /// </summary>
            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                data.SetValue("Account", Account);
                data.SetValue("ClientId", ClientId);
                // The key is "Duration", not the property name. DoImportModuleState reads the same
                // key, and renaming it on one side only would lose the value.
                data.SetEnumValue<DurationType>("Duration", AdvancedTradeOrderDuration);
                data.SetValue("Amount", Amount);
                // With no instrument selected, the "Instrument" key is never written. Import then
                // falls back to InstrumentPersistData.Empty.
                if (Instrument != null)
                    data.SetValue("Instrument", Instrument.GetPersistData());
                // ForwardDate is stored as two keys, its Date and its Type, which
                // DoImportModuleState recombines into a new ForwardDate.
                data.SetValue("InstrumentForwardDate", ForwardDate.Date);
                data.SetEnumValue<ForwardDateType>("InstrumentForwardDateType", ForwardDate.Type);
                data.SetValue("OrderAmount", OrderAmount);
                data.SetEnumValue<BuySellType>("OrderBuySell", OrderBuySell);
                data.SetEnumValue<DurationType>("OrderDuration", OrderDuration);
                data.SetEnumValue<DurationPeriod>("OrderDurationPeriod", OrderDurationPeriod);
                data.SetValue("OrderExpiryDate", OrderExpiryDate);
                data.SetEnumValue<OrderType>("OrderType", OrderType);
                data.SetEnumValue<TrailingStopMode>("TrailingStopMode", OrderTrailingStopMode);
                data.SetValue("UseMaxSlippage", UseMaxSlippage);
                data.SetEnumValue<DistanceFormat>("MaxSlippageFormat", MaxSlippageFormat);
                data.SetValue("MaxSlippageValue", MaxSlippageValue);
                // Panels
                data.SetValue("PanelAccountCollapsed", PanelAccountCollapsed);
                data.SetValue("PanelInformationCollapsed", PanelInformationCollapsed);
                data.SetValue("PanelInformationVisible", PanelInformationVisible);
                data.SetValue("PanelMarketDepthCollapsed", PanelMarketDepthCollapsed);
                data.SetValue("PanelMarketDepthVisible", PanelMarketDepthVisible);
                data.SetValue("PanelOrdersCollapsed", PanelOrdersCollapsed);
                data.SetValue("PanelOrdersVisible", PanelOrdersVisible);
                data.SetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
                data.SetValue("PanelTradingVisible", PanelTradingVisible);
                // Related Orders
                data.SetValue("ShowAddRelatedOrders", ShowAddRelatedOrders);
                data.SetValue("ShowAddRelatedOrdersSetByUser", ShowAddRelatedOrdersSetByUser);
            }

            /// <summary>
            /// Restores the settings by assigning backing fields directly, so no NotifyChange fires
            /// during the load. Missing keys fall back to a fixed value for Account, ClientId,
            /// Amount, OrderAmount and the forward date. Every other key falls back to whatever the
            /// field already holds, so running DoResetParameters first gives those values their
            /// reset defaults.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                _account = data.GetValue("Account", "");
                // The default for a missing ClientId is -1, whereas DoResetParameters uses 0. A
                // module state saved without this key therefore ends up with -1, not 0.
                _clientId = data.GetValue("ClientId", -1);
                _advancedTradeOrderDuration = data.GetEnumValue<DurationType>("Duration", _advancedTradeOrderDuration);
                _amount = data.GetValue("Amount", 0.0);
                DateTime instrumentForwardDate = data.GetValue("InstrumentForwardDate", DateTime.MinValue);
                // A missing type defaults to ForwardDateType.FromValueDate. A missing date
                // defaults to DateTime.MinValue, and both are combined into the ForwardDate below.
                ForwardDateType instrumentForwardDateType = data.GetEnumValue<ForwardDateType>("InstrumentForwardDateType", ForwardDateType.FromValueDate);
                _forwardDate = new ForwardDate(instrumentForwardDate, instrumentForwardDateType);
                InstrumentPersistData instrumentData = data.GetValue("Instrument", InstrumentPersistData.Empty);
                // Resolves the persisted instrument through the shell's instrument list as a forex
                // instrument with ForwardDateBrokerValue. The EOD option is added unless
                // ClientStation.Shell.EditMode is true.
                InstrumentData instrument = ((IShell)ModulePlugIn.Shell).Instruments.GetInstrument(instrumentData, InstrumentTypes.Forex, InstrumentOptions.ForwardDateBrokerValue | (ClientStation.Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.EOD));
                // An invalid lookup result, such as one from an empty or unknown persisted
                // instrument, leaves _instrument at its previous value instead of replacing it.
                if (instrument.IsValid)
                    _instrument = instrument;
                _orderAmount = data.GetValue("OrderAmount", 0.0);
                _orderBuySell = data.GetEnumValue<BuySellType>("OrderBuySell", _orderBuySell);
                _orderDuration = data.GetEnumValue<DurationType>("OrderDuration", _orderDuration);
                _orderDurationPeriod = data.GetEnumValue<DurationPeriod>("OrderDurationPeriod", _orderDurationPeriod);
                _orderExpiryDate = data.GetValue("OrderExpiryDate", _orderExpiryDate);
                _orderType = data.GetEnumValue<OrderType>("OrderType", _orderType);
                _orderTrailingStopMode = data.GetEnumValue<TrailingStopMode>("TrailingStopMode", _orderTrailingStopMode);
                _useMaxSlippage = data.GetValue("UseMaxSlippage", _useMaxSlippage);
                _maxSlippageFormat = data.GetEnumValue<DistanceFormat>("MaxSlippageFormat", _maxSlippageFormat);
                _maxSlippageValue = data.GetValue("MaxSlippageValue", _maxSlippageValue);
                // Panels
                _panelAccountCollapsed = data.GetValue("PanelAccountCollapsed", _panelAccountCollapsed);
                _panelInformationCollapsed = data.GetValue("PanelInformationCollapsed", _panelInformationCollapsed);
                _panelInformationVisible = data.GetValue("PanelInformationVisible", _panelInformationVisible);
                _panelMarketDepthCollapsed = data.GetValue("PanelMarketDepthCollapsed", _panelMarketDepthCollapsed);
                _panelMarketDepthVisible = data.GetValue("PanelMarketDepthVisible", _panelMarketDepthVisible);
                _panelOrdersCollapsed = data.GetValue("PanelOrdersCollapsed", _panelOrdersCollapsed);
                _panelOrdersVisible = data.GetValue("PanelOrdersVisible", _panelOrdersVisible);
                _panelTradeSummaryCollapsed = data.GetValue("TradeSummaryPanelCollapsed", _panelTradeSummaryCollapsed);
                _panelTradingVisible = data.GetValue("PanelTradingVisible", _panelTradingVisible);
                // Related Orders
                _showAddRelatedOrders = data.GetValue("ShowAddRelatedOrders", _showAddRelatedOrders);
                _showAddRelatedOrdersSetByUser = data.GetValue("ShowAddRelatedOrdersSetByUser", _showAddRelatedOrdersSetByUser);
            }

            /// <summary>
            /// Applies externally supplied parameters. Each setting is overwritten only when its
            /// Is*Valid flag is set, so unset parameters leave the current values in place. Backing
            /// fields and auto-properties are written directly, so nothing here calls NotifyChange.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (parameters.IsAccountValid)
                    _account = parameters.Account;
                if (parameters.IsClientIdValid)
                    _clientId = parameters.ClientId;
                // Zero or negative amounts are ignored even when flagged valid. A positive amount,
                // say 250000, is copied into both _amount and _orderAmount.
                if (parameters.IsAmountValid && parameters.Amount > 0.0)
                {
                    _amount = _orderAmount = parameters.Amount;
                }
                if (parameters.IsValueDateValid)
                    _forwardDate = parameters.ContractParameters[0].ForwardDate;
                InstrumentDataList instruments;
                // Asks UIHelper for a single forex instrument with ForwardDateBrokerValue and
                // keeps the first one returned. If the call returns false, the current instrument
                // stays.
                if (UIHelper.GetInstrumentsFromModuleParameters(parameters, InstrumentTypes.Forex, InstrumentOptions.ForwardDateBrokerValue, 1, out instruments))
                    _instrument = instruments[0];
                if (parameters.IsBuySellValid)
                    _orderBuySell = parameters.BuySell;
                if (parameters.IsOrderDurationValid)
                    _orderDuration = parameters.OrderDuration;
                if (parameters.IsOrderTypeValid)
                    _orderType = parameters.OrderType;
                if (parameters.AreAllocationParametersValid)
                {
                    // Goes through the auto-properties, not through fields, just as OrderPrice
                    // does below, so no change notification is involved.
                    AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
                }
                if (parameters.IsOrderPriceValid)
                {
                    OrderPrice = parameters.OrderPrice;
                }
            }

            /// <summary>
            /// Sets every setting to its default by direct field or auto-property assignment.
            /// Values include an empty account, client 0, GoodTillCancel durations, a one-day
            /// period, an Adaptive buy order with trailing stop off, no instrument, and an
            /// undecided slippage setting. Most panels start visible, with the information, market
            /// depth and trade summary panels collapsed.
            /// </summary>
            protected override void DoResetParameters()
            {
                _account = "";
                _clientId = 0;
                _advancedTradeOrderDuration = DurationType.GoodTillCancel;
                _amount = 0.0;
                _forwardDate = ForwardDate.Empty;
                _instrument = null;
                _orderAmount = 0.0;
                _orderBuySell = BuySellType.Buy;
                _orderDuration = DurationType.GoodTillCancel;
                _orderDurationPeriod = DurationPeriod.OneDay;
                _orderExpiryDate = DateTime.MinValue;
                _orderType = OrderType.Adaptive;
                _orderTrailingStopMode = TrailingStopMode.Off;
                // Null here means neither on nor off. Paired with Points as the format and NaN as
                // the value, it leaves no slippage amount set.
                _useMaxSlippage = null;
                _maxSlippageFormat = DistanceFormat.Points;
                // NaN, not 0, is the reset value. The NaN != NaN behaviour noted on
                // MaxSlippageValue applies to this default.
                _maxSlippageValue = Double.NaN;
                // Panels
                _panelAccountCollapsed = false;
                _panelInformationCollapsed = true;
                _panelInformationVisible = true;
                _panelMarketDepthCollapsed = true;
                _panelMarketDepthVisible = true;
                _panelOrdersCollapsed = false;
                _panelOrdersVisible = true;
                _panelTradeSummaryCollapsed = true;
                _panelTradingVisible = true;
                // Related Orders
                _showAddRelatedOrders = false;
                _showAddRelatedOrdersSetByUser = false;
                // Allocation Key
                AllocationKeyId = 0;
                // Order Price
                OrderPrice = 0;
                // Allocation Key and Order Allocation Key Panel
                PanelAllocationKeyVisible = false;
                // Forward info and both allocation key panels start hidden, while the
                // add-related-orders panel below starts visible. None of these four flags is
                // persisted, so these values stand until DoResetParameters runs again.
                PanelForwardInfoVisible = false;
                PanelOrderAllocationKeyVisible = false;
                // Add Related Orders Panel
                PanelAddRelatedOrdersVisible = true;
            }

            #endregion Protected Internal Implementation of ModulePropertiesBase

            #region Variables

            /// <summary>
            /// Backing fields for the notifying properties. The Do* methods read and write them
            /// directly, bypassing the setters and their NotifyChange calls.
            /// </summary>
            private string _account;
            private int _clientId;
            private DurationType _advancedTradeOrderDuration;
            private double _amount;
            private ForwardDate _forwardDate;
            private InstrumentData _instrument;
            private double _orderAmount;
            private BuySellType _orderBuySell;
            private DurationType _orderDuration;
            private DurationPeriod _orderDurationPeriod;
            private DateTime _orderExpiryDate;
            private OrderType _orderType;
            private TrailingStopMode _orderTrailingStopMode;
            private bool? _useMaxSlippage;
            private DistanceFormat _maxSlippageFormat;
            private double _maxSlippageValue;
            // Panel Account
            private bool _panelAccountCollapsed;
            // Panel Information
            private bool _panelInformationCollapsed;
            private bool _panelInformationVisible;
            // Panel Market Depth
            private bool _panelMarketDepthCollapsed;
            private bool _panelMarketDepthVisible;
            // Panel Orders
            private bool _panelOrdersCollapsed;
            private bool _panelOrdersVisible;
            // Panel Trade Summary
            private bool _panelTradeSummaryCollapsed;
            // Panel Trading
            private bool _panelTradingVisible;
            // Panel Related Orders
            private bool _showAddRelatedOrders;
            private bool _showAddRelatedOrdersSetByUser;

            #endregion Variables
        }
        #endregion
    }
}
