/*
 * Keeps the settings of a futures trading module: the selected account, client, instrument and
 * amount, the order ticket's type, side, duration, expiry, trailing-stop and slippage choices, and
 * which panels are visible or collapsed. Each backed property raises NotifyChange only when its
 * value actually changes, while the Do-prefixed overrides load and save the same fields directly,
 * without notifying. DoExportModuleState and DoImportModuleState round-trip most fields through
 * string keys, DoImportParameters overlays only the parameters flagged valid, and
 * DoResetParameters restores defaults. DoAreEqual matches another instance mainly by instrument,
 * checking account and amount only when the other side supplies them.
 */
using System;

using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class FuturesAdvancedTrade : ModulePlugIn
    {
        /// <summary>
        /// Nested inside the module plug-in; the protected Do-prefixed members below override hooks
        /// declared by ModulePropertiesBase for comparing, saving, loading and resetting this
        /// state.
        /// </summary>
        private class ModuleProperties : ModulePropertiesBase
        {
            private string _account;
            /// <summary>
            /// When no stored ClientId exists, import falls back to -1, whereas DoResetParameters
            /// sets 0, so the two paths leave different values for a missing client.
            /// </summary>
            private int _clientId;
            /// <summary>
            /// Persisted under the key "Duration" and kept separate from _orderDuration, although
            /// both reset to GoodForDay.
            /// </summary>
            private DurationType _advancedTradeOrderDuration;
            private double _amount;
            private InstrumentData _instrument;
            private double _orderAmount;
            private BuySellType _orderBuySell;
            private DurationType _orderDuration;
            private DurationPeriod _orderDurationPeriod;
            private DateTime _orderExpiryDate;
            private OrderType _orderType;
            private TrailingStopMode _orderTrailingStopMode;
            /// <summary>
            /// Three-state: reset leaves it null, which stays distinct from an explicit true or
            /// false.
            /// </summary>
            private bool? _useMaxSlippage;
            private DistanceFormat _maxSlippageFormat;
            /// <summary>
            /// Reset sets NaN rather than 0, so an unset value stays distinguishable from a zero
            /// limit.
            /// </summary>
            private double _maxSlippageValue;
            private bool _panelAccountCollapsed;
            private bool _panelInformationCollapsed;
            private bool _panelInformationVisible;
            private bool _panelMarketDepthCollapsed;
            private bool _panelMarketDepthVisible;
            private bool _panelOrdersCollapsed;
            private bool _panelOrdersVisible;
            private bool _panelOrderSummaryCollapsed;
            private bool _panelTradeSummaryCollapsed;
            private bool _panelTradingVisible;

            /// <summary>
            /// No field is initialised here; until DoResetParameters or an import runs, each field
            /// holds its type's default (null, 0, false or the enum's zero value).
            /// </summary>
            public ModuleProperties(ModulePlugIn modulePlugin) : base(modulePlugin) { }

            public string Account
            {
                get { return _account; }
                set
                {
                    // Comparing before assigning means setting the same value again raises no
                    // NotifyChange. String != compares contents case-sensitively, so a change only
                    // in letter case still counts as a change and notifies.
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
            /// The nullable comparison is lifted: going from null to false, or from false to null,
            /// counts as a change and notifies.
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
            /// NaN is never equal to itself, so assigning NaN while the field already holds NaN
            /// from reset still passes this test and raises NotifyChange.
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

            public bool PanelOrderSummaryCollapsed
            {
                get { return _panelOrderSummaryCollapsed; }
                set
                {
                    if (_panelOrderSummaryCollapsed != value)
                    {
                        _panelOrderSummaryCollapsed = value;
                        NotifyChange();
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
                        NotifyChange();
                    }
                }
            }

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

            /// <summary>
            /// Has no backing field and raises no NotifyChange. It is set only from allocation
            /// parameters or zeroed by reset, and DoExportModuleState does not write it.
            /// </summary>
            public int AllocationKeyId { get; private set; }
            /// <summary>
            /// Like AllocationKeyId, it bypasses change notification and persistence: its value
            /// comes from parameters flagged IsOrderPriceValid, and reset clears it to 0.
            /// </summary>
            public double OrderPrice { get; set; }

            protected override bool DoAreEqual(ModulePropertiesBase properties)
            {
                // The as cast yields null for any other properties type, which makes the result
                // false.
                ModuleProperties p = properties as ModuleProperties;
                // The instrument is the one mandatory match, compared with the == operator of
                // InstrumentData.
                bool equal = p != null && p.Instrument == Instrument;
                // Account and amount act as optional filters taken from the argument. A blank
                // account or a non-positive amount on p skips that check. For example, p with a
                // blank account and Amount 0 matches any instance with the same instrument, while
                // p with Amount 5 matches only instances whose Amount is also 5. Because the
                // filters come from p alone, a.DoAreEqual(b) and b.DoAreEqual(a) can give
                // different answers.
                if (equal && !string.IsNullOrEmpty(p.Account))
                {
                    // Account equality goes through StringHelper.AreEqual here rather than the !=
                    // used in the Account setter.
                    equal = StringHelper.AreEqual(p.Account, Account);
                }
                if (equal && p.Amount > 0)
                {
                    equal = p.Amount == Amount;
                }
                return equal;
            }

            /// <summary>
            /// Writes each value under a fixed key that DoImportModuleState reads back. Renaming a
            /// key on one side only would make stored layouts lose that setting on load.
            /// </summary>
            protected override void DoExportModuleState(IPersistedDataSetter data)
            {
                // A null account is written as an empty string, which matches the default that
                // import uses when the key is missing.
                data.SetValue("Account", Account ?? "");
                data.SetValue("ClientId", ClientId);
                data.SetEnumValue("Duration", AdvancedTradeOrderDuration);
                data.SetValue("Amount", Amount);

                // With no instrument the key is left out, so import then receives
                // InstrumentPersistData.Empty.
                if (Instrument != null)
                {
                    data.SetValue("Instrument", Instrument.GetPersistData());
                }

                data.SetValue("OrderAmount", OrderAmount);
                data.SetEnumValue("OrderBuySell", OrderBuySell);
                data.SetEnumValue("OrderDuration", OrderDuration);
                data.SetEnumValue("OrderDurationPeriod", OrderDurationPeriod);
                data.SetValue("OrderExpiryDate", OrderExpiryDate);
                data.SetEnumValue("OrderType", OrderType);

                data.SetValue("PanelAccountCollapsed", PanelAccountCollapsed);
                data.SetValue("PanelInformationCollapsed", PanelInformationCollapsed);
                data.SetValue("PanelInformationVisible", PanelInformationVisible);
                data.SetValue("PanelMarketDepthCollapsed", PanelMarketDepthCollapsed);
                data.SetValue("PanelMarketDepthVisible", PanelMarketDepthVisible);
                data.SetValue("PanelOrdersCollapsed", PanelOrdersCollapsed);
                data.SetValue("PanelOrdersVisible", PanelOrdersVisible);
                data.SetValue("PanelOrderSummaryCollapsed", PanelOrderSummaryCollapsed);
                // The key differs from the property name. DoImportModuleState reads the same
                // "TradeSummaryPanelCollapsed" key, so both sides must change together.
                data.SetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
                data.SetValue("PanelTradingVisible", PanelTradingVisible);
                data.SetEnumValue("TrailingStopMode", OrderTrailingStopMode);
                data.SetValue("UseMaxSlippage", UseMaxSlippage);
                data.SetEnumValue("MaxSlippageFormat", MaxSlippageFormat);
                data.SetValue("MaxSlippageValue", MaxSlippageValue);
            }

            /// <summary>
            /// Writes the backing fields directly, so no NotifyChange fires while loading. For most
            /// missing keys the fallback is the field's current value, which keeps whatever reset
            /// or an earlier import left. Account, ClientId, Amount and OrderAmount instead fall
            /// back to fixed values: empty, -1, 0.0 and 0.0.
            /// </summary>
            protected override void DoImportModuleState(IPersistedDataGetter data)
            {
                _account = data.GetValue("Account", "");
                _clientId = data.GetValue("ClientId", -1);
                _advancedTradeOrderDuration = data.GetEnumValue("Duration", _advancedTradeOrderDuration);
                _amount = data.GetValue("Amount", 0.0);

                InstrumentPersistData instrumentData = data.GetValue("Instrument", InstrumentPersistData.Empty);
                // Resolves the stored instrument as a future and loads its current data. Outside
                // edit mode, CheckForExpiry is also requested.
                InstrumentData instrument = ModulePlugIn.Shell.Instruments.GetInstrument(instrumentData, InstrumentTypes.Future,
                    InstrumentOptions.LoadCurrent | (ModulePlugIn.Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.CheckForExpiry));
                // When the lookup is not valid, _instrument is left untouched rather than cleared,
                // so an instrument set earlier survives a stored entry that does not resolve.
                if (instrument.IsValid)
                {
                    _instrument = instrument;
                }

                _orderAmount = data.GetValue("OrderAmount", 0.0);
                _orderBuySell = data.GetEnumValue("OrderBuySell", _orderBuySell);
                _orderDuration = data.GetEnumValue("OrderDuration", _orderDuration);
                _orderDurationPeriod = data.GetEnumValue("OrderDurationPeriod", _orderDurationPeriod);
                _orderExpiryDate = data.GetValue("OrderExpiryDate", _orderExpiryDate);
                _orderType = data.GetEnumValue("OrderType", _orderType);
                _orderTrailingStopMode = data.GetEnumValue("TrailingStopMode", _orderTrailingStopMode);
                // The default passed is the current bool?, so a null left by reset stays null when
                // the key is absent.
                _useMaxSlippage = data.GetValue("UseMaxSlippage", _useMaxSlippage);
                _maxSlippageFormat = data.GetEnumValue("MaxSlippageFormat", _maxSlippageFormat);
                _maxSlippageValue = data.GetValue("MaxSlippageValue", _maxSlippageValue);

                _panelAccountCollapsed = data.GetValue("PanelAccountCollapsed", _panelAccountCollapsed);
                _panelInformationCollapsed = data.GetValue("PanelInformationCollapsed", _panelInformationCollapsed);
                _panelInformationVisible = data.GetValue("PanelInformationVisible", _panelInformationVisible);
                _panelMarketDepthCollapsed = data.GetValue("PanelMarketDepthCollapsed", _panelMarketDepthCollapsed);
                _panelMarketDepthVisible = data.GetValue("PanelMarketDepthVisible", _panelMarketDepthVisible);
                _panelOrdersCollapsed = data.GetValue("PanelOrdersCollapsed", _panelOrdersCollapsed);
                _panelOrdersVisible = data.GetValue("PanelOrdersVisible", _panelOrdersVisible);
                _panelOrderSummaryCollapsed = data.GetValue("PanelOrderSummaryCollapsed", _panelOrderSummaryCollapsed);
                _panelTradeSummaryCollapsed = data.GetValue("TradeSummaryPanelCollapsed", _panelTradeSummaryCollapsed);
                _panelTradingVisible = data.GetValue("PanelTradingVisible", _panelTradingVisible);
            }

            /// <summary>
            /// Overlays caller-supplied parameters. Each field changes only when its validity flag
            /// is set, and fields without one keep their current values. Like import, it assigns
            /// directly and raises no NotifyChange.
            /// </summary>
            protected override void DoImportParameters(ModuleParameters parameters)
            {
                if (parameters.IsAccountValid)
                {
                    _account = parameters.Account;
                }

                if (parameters.IsClientIdValid)
                {
                    _clientId = parameters.ClientId;
                }

                // A valid but zero or negative amount is ignored. A positive one seeds both the
                // module amount and the order ticket amount: Amount 10 sets _amount and
                // _orderAmount to 10.
                if (parameters.IsAmountValid && parameters.Amount > 0)
                {
                    _amount = _orderAmount = parameters.Amount;
                }

                InstrumentDataList instruments;
                // When the helper returns true, the first element of the list it fills becomes the
                // instrument. When it returns false, _instrument keeps its previous value.
                if (UIHelper.GetInstrumentsFromModuleParameters(parameters, InstrumentTypes.Future, InstrumentOptions.LoadCurrent, 1,
                    out instruments))
                {
                    _instrument = instruments[0];
                }

                if (parameters.IsBuySellValid)
                {
                    _orderBuySell = parameters.BuySell;
                }

                if (parameters.IsOrderDurationValid)
                {
                    _orderDuration = parameters.OrderDuration;
                }

                if (parameters.IsOrderTypeValid)
                {
                    _orderType = parameters.OrderType;
                }

                if (parameters.AreAllocationParametersValid)
                {
                    // Only the key id is taken from the allocation parameters.
                    AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
                }

                if (parameters.IsOrderPriceValid)
                {
                    OrderPrice = parameters.OrderPrice;
                }
            }

            /// <summary>
            /// Restores defaults for a fresh module: a limit buy order, good-for-day durations, no
            /// account or instrument, and pip-based trailing stop and slippage. The information,
            /// market depth, order summary and trade summary panels start collapsed, while the
            /// account and orders panels stay expanded, and all panels are visible. Fields are
            /// assigned directly, so resetting raises no NotifyChange.
            /// </summary>
            protected override void DoResetParameters()
            {
                _account = "";
                _clientId = 0;
                _advancedTradeOrderDuration = DurationType.GoodForDay;
                _amount = 0;
                _instrument = null;
                _orderAmount = 0;
                _orderBuySell = BuySellType.Buy;
                _orderDuration = DurationType.GoodForDay;
                _orderDurationPeriod = DurationPeriod.GoodForDay;
                _orderExpiryDate = DateTime.MinValue;
                _orderType = OrderType.Limit;
                _orderTrailingStopMode = TrailingStopMode.Pip;
                _useMaxSlippage = null;
                _maxSlippageFormat = DistanceFormat.Pip;
                _maxSlippageValue = double.NaN;
                _panelAccountCollapsed = false;
                _panelInformationCollapsed = true;
                _panelInformationVisible = true;
                _panelMarketDepthCollapsed = true;
                _panelMarketDepthVisible = true;
                _panelOrdersCollapsed = false;
                _panelOrdersVisible = true;
                _panelOrderSummaryCollapsed = true;
                _panelTradeSummaryCollapsed = true;
                _panelTradingVisible = true;
                // These two auto-properties are cleared here as well, because import from stored
                // state never restores them.
                AllocationKeyId = 0;
                OrderPrice = 0;
            }
        }
    }
}
