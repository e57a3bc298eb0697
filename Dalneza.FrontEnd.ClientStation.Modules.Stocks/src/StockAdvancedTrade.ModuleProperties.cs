/*
 * Holds the state of the stock advanced-trade module: account and client, instrument, amounts,
 * order fields, slippage options, and flags for whether each panel is collapsed or visible. Each
 * public setter stores its value and calls NotifyChange only when the value actually differs. The
 * export and import overrides round-trip these values through keyed persisted data.
 * DoImportParameters overlays only the incoming parameters marked valid, and DoResetParameters
 * restores defaults. Both write the backing fields directly, so they raise no per-property
 * notifications. DoAreEqual decides whether another instance describes the same module target.
 * AllocationKeyId and OrderPrice are not written to or read from persisted state.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
   public partial class StockAdvancedTrade : ModulePlugIn
   {
      private class ModuleProperties : ModulePropertiesBase
      {
         public ModuleProperties(ModulePlugIn modulePlugin)
            : base(modulePlugin)
         {
         }

         #region public properties

         /// <summary>
         /// DoAreEqual treats an empty Account on the compared instance as a wildcard. Export
         /// writes a null Account as an empty string, so a null account comes back as "" after a
         /// round trip.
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

         /// <summary>
         /// A missing key on state import yields -1, while DoResetParameters uses 0. Code testing
         /// for "no client" must handle both values.
         /// </summary>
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
         /// Persisted under the key "Duration", not under its own name. It is separate from
         /// OrderDuration, which has its own key and reset value.
         /// </summary>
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
         /// Only a positive Amount on the compared instance takes part in DoAreEqual.
         /// DoImportParameters writes the same positive amount into both Amount and OrderAmount.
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

         /// <summary>
         /// Change detection uses InstrumentData's != operator. This is reference inequality unless
         /// that type overloads the operator.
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
         /// Nullable, so the lifted != counts null and false as different. Setting false after a
         /// reset, which leaves null, therefore raises NotifyChange.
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
         /// DoResetParameters sets this to NaN. Because NaN != NaN is true, assigning NaN while the
         /// value is already NaN still stores it and calls NotifyChange.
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

         /// <summary>
         /// Persisted under "TradeSummaryPanelCollapsed", whose word order differs from the other
         /// panel keys. Export and import must keep using that exact key, or stored layouts lose
         /// this flag.
         /// </summary>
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
         /// Set only by DoImportParameters and DoResetParameters. It has no backing field and
         /// raises no change notification.
         /// </summary>
         public int AllocationKeyId { get; private set; }

         /// <summary>
         /// Unlike the other properties, assigning this raises no NotifyChange, and it is not part
         /// of persisted module state.
         /// </summary>
         public double OrderPrice { get; set; }

         #endregion

         #region base overrides

         /// <summary>
         /// The match is asymmetric because only the argument's Account and Amount act as filters.
         /// For example, if props has the same Instrument, Account "" and Amount 0, the result is
         /// true whatever this instance's account and amount are. If the roles are reversed and
         /// this instance has those empty values while the other does not, the result can be false.
         /// </summary>
         protected override bool DoAreEqual(ModulePropertiesBase properties)
         {
            var props = properties as ModuleProperties;
            // A null argument or one of another ModulePropertiesBase type fails here. The later
            // checks only run while isEqual is still true.
            bool isEqual = (props != null) && props.Instrument == Instrument;

            if (isEqual && !string.IsNullOrEmpty(props.Account))
            {
               isEqual = StringHelper.AreEqual(props.Account, Account);
            }

            // For example, props.Amount 100 against Amount 100.0 matches. props.Amount 0 or any
            // negative value skips the amount check entirely.
            if (isEqual && props.Amount > 0)
            {
               isEqual = props.Amount == Amount;
            }

            return isEqual;
         }

         protected override void DoExportModuleState(IPersistedDataSetter data)
         {
            // Instrument is only written when set. On import, a missing key falls back to
            // InstrumentPersistData.Empty.
            data.SetValue("Account", Account ?? "");
            data.SetValue("ClientId", ClientId);
            data.SetEnumValue("Duration", AdvancedTradeOrderDuration);
            data.SetValue("Amount", Amount);
            if (Instrument != null)
            {
               // Stores the instrument's persist data rather than the object. Import resolves it
               // again through the shell's instrument lookup.
               data.SetValue("Instrument", Instrument.GetPersistData());
            }
            data.SetValue("OrderAmount", OrderAmount);
            data.SetEnumValue("OrderBuySell", OrderBuySell);
            data.SetEnumValue("OrderDuration", OrderDuration);
            data.SetEnumValue("OrderDurationPeriod", OrderDurationPeriod);
            data.SetValue("OrderExpiryDate", OrderExpiryDate);
            data.SetEnumValue("OrderType", OrderType);
            data.SetValue("UseMaxSlippage", UseMaxSlippage);
            data.SetEnumValue("MaxSlippageFormat", MaxSlippageFormat);
            data.SetValue("MaxSlippageValue", MaxSlippageValue);
            data.SetValue("PanelAccountCollapsed", PanelAccountCollapsed);
            data.SetValue("PanelInformationCollapsed", PanelInformationCollapsed);
            data.SetValue("PanelInformationVisible", PanelInformationVisible);
            data.SetValue("PanelMarketDepthCollapsed", PanelMarketDepthCollapsed);
            data.SetValue("PanelMarketDepthVisible", PanelMarketDepthVisible);
            data.SetValue("PanelOrdersCollapsed", PanelOrdersCollapsed);
            data.SetValue("PanelOrdersVisible", PanelOrdersVisible);
            data.SetValue("PanelOrderSummaryCollapsed", PanelOrderSummaryCollapsed);
            // The key name must match the one read in DoImportModuleState.
            data.SetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
            data.SetValue("PanelTradingVisible", PanelTradingVisible);
            data.SetEnumValue("TrailingStopMode", OrderTrailingStopMode);
         }

         protected override void DoImportModuleState(IPersistedDataGetter data)
         {

            // A missing Account gives an empty string and a missing ClientId gives -1. Most other
            // values fall back to the field's current value, so import results depend on what the
            // fields held beforehand.
            _account = data.GetValue("Account", "");
            _clientId = data.GetValue("ClientId", -1);
            _advancedTradeOrderDuration = data.GetEnumValue("Duration", _advancedTradeOrderDuration);
            // Amount and OrderAmount fall back to 0 rather than keeping the current field value.
            _amount = data.GetValue("Amount", (double)0);
            var persistData = data.GetValue("Instrument", InstrumentPersistData.Empty);
            // The lookup is restricted to stocks with load-on-demand. Outside the shell's edit
            // mode, strict find options are also applied, which can make a stored instrument fail
            // to resolve where it would resolve in edit mode.
            var inst =
               ModulePlugIn.Shell.Instruments.GetInstrument(persistData, InstrumentTypes.Stock,
                                                            InstrumentOptions.LoadOnDemand |
                                                            (ModulePlugIn.Shell.EditMode
                                                                ? InstrumentOptions.None
                                                                : InstrumentOptions.StrictFindOptions));
            // An invalid lookup leaves _instrument unchanged, keeping the previous instrument or
            // null, instead of replacing it with an unresolved one.
            if (inst.IsValid)
            {
               _instrument = inst;
            }
            _orderAmount = data.GetValue("OrderAmount", (double)0);
            _orderBuySell = data.GetEnumValue("OrderBuySell", _orderBuySell);
            _orderDuration = data.GetEnumValue("OrderDuration", _orderDuration);
            _orderDurationPeriod = data.GetEnumValue("OrderDurationPeriod", _orderDurationPeriod);
            _orderExpiryDate = data.GetValue("OrderExpiryDate", _orderExpiryDate);
            _orderType = data.GetEnumValue("OrderType", _orderType);
            // The persisted key is "TrailingStopMode", without the Order prefix used by the
            // property.
            _orderTrailingStopMode = data.GetEnumValue("TrailingStopMode", _orderTrailingStopMode);
            // UseMaxSlippage, MaxSlippageFormat and MaxSlippageValue are written by
            // DoExportModuleState; when a key is missing, the current field value is kept.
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
            // Reads the same differently ordered key that DoExportModuleState writes.
            _panelTradeSummaryCollapsed = data.GetValue("TradeSummaryPanelCollapsed", _panelTradeSummaryCollapsed);
            _panelTradingVisible = data.GetValue("PanelTradingVisible", _panelTradingVisible);
         }

         /// <summary>
         /// Each value is overwritten only when the parameters flag it as valid. Anything else
         /// keeps whatever was set by reset or state import. Assigning fields directly means no
         /// NotifyChange is raised for these updates.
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
            // A zero or negative amount is ignored even when flagged valid. A positive one, such
            // as 500, sets both _amount and _orderAmount to 500.
            if (parameters.IsAmountValid && parameters.Amount > 0)
            {
               _amount = _orderAmount = parameters.Amount;
            }
            InstrumentDataList instruments;
            // Requests one stock instrument with load-on-demand, and when the call succeeds the
            // first entry is used.
            bool ok = UIHelper.GetInstrumentsFromModuleParameters(parameters,
                                                                  InstrumentTypes.Stock, InstrumentOptions.LoadOnDemand, 1,
                                                                  out instruments);
            // When no instrument can be obtained, the current _instrument is kept.
            if (ok)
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
               // Assigned through the property's private setter. This is the only place besides
               // DoResetParameters where AllocationKeyId changes.
               AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
            }
            if (parameters.IsOrderPriceValid)
            {
               // OrderPrice is copied only when flagged valid. Otherwise it keeps its earlier
               // value, which is 0 after a reset.
               OrderPrice = parameters.OrderPrice;
            }
         }

         /// <summary>
         /// Restores defaults without notifications. Afterwards the instrument is null, the account
         /// is empty, and the slippage settings are unset (null, Invalid, NaN).
         /// </summary>
         protected override void DoResetParameters()
         {
            _account = "";
            // The reset value is 0, whereas state import uses -1 when the key is missing.
            _clientId = 0;
            _advancedTradeOrderDuration = DurationType.Day;
            _amount = 0;
            _instrument = null;
            _orderAmount = 0;
            _orderBuySell = BuySellType.Buy;
            _orderDuration = DurationType.Day;
            _orderDurationPeriod = DurationPeriod.Invalid;
            _orderExpiryDate = DateTime.MinValue;
            _orderType = OrderType.Limit;
            _orderTrailingStopMode = TrailingStopMode.Closed;
            _useMaxSlippage = null;
            _maxSlippageFormat = DistanceFormat.Invalid;
            // NaN stands for "no slippage value". Compare against it with double.IsNaN, since ==
            // with NaN is always false.
            _maxSlippageValue = Double.NaN;
            _panelAccountCollapsed = false;
            _panelInformationCollapsed = false;
            // The information panel starts hidden, while market depth starts visible but
            // collapsed. The orders panel starts visible and expanded.
            _panelInformationVisible = false;
            _panelMarketDepthCollapsed = true;
            _panelMarketDepthVisible = true;
            _panelOrdersCollapsed = false;
            _panelOrdersVisible = true;
            // Both summary panels start collapsed.
            _panelOrderSummaryCollapsed = true;
            _panelTradeSummaryCollapsed = true;
            _panelTradingVisible = true;
            AllocationKeyId = 0;
            OrderPrice = 0;
         }

         #endregion

         /// <summary>
         /// The backing fields for the public properties. The import and reset overrides write
         /// these directly rather than going through the setters.
         /// </summary>
         private string _account;
         private int _clientId;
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
         private bool? _useMaxSlippage;
         private DistanceFormat _maxSlippageFormat;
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
      }
   }
}
