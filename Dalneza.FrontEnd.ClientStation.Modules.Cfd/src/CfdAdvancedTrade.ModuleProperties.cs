/*
 * Holds the saved and restorable settings of the CFD advanced trade module: account, client,
 * instrument, order entry values, slippage settings and which panels are visible or collapsed.
 * Most public setters store a new value and call NotifyChange only when it differs from the
 * current one. Export writes the values under string keys, and state import reads them back under
 * the same keys. Imports and resets write the backing fields directly, so they raise no change
 * notifications. Parameter import copies over only the values that the incoming parameters mark as
 * valid. The equality override decides whether another instance matches this one on instrument,
 * account and amount.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	public partial class CfdAdvancedTrade : ModulePlugIn
	{
		/// <summary>
		/// Nested settings object that the module's base infrastructure calls through the Do*
		/// overrides for comparison, persistence, parameter import and reset.
		/// </summary>
		private class ModuleProperties : ModulePropertiesBase
		{
			private DurationType _orderDuration;
			private DurationPeriod _orderDurationPeriod;
			private DateTime _orderExpiryDate;
			private DurationType _advancedTradeOrderDuration;
			private OrderType _orderType;
			private TrailingStopMode _orderTrailingStopMode;
			private double _orderAmount;
			private BuySellType _orderBuySell;
			private string _account;
			private int _clientId;
			private double _amount;
			private InstrumentData _instrument;
			private bool _panelAccountCollapsed;
			private bool _panelInformationCollapsed;
			private bool _panelInformationVisible;
			private bool _panelMarketDepthCollapsed;
			private bool _panelMarketDepthVisible;
			private bool _panelOrderSummaryCollapsed;
			private bool _panelOrdersCollapsed;
			private bool _panelOrdersVisible;
			private bool _panelTradeSummaryCollapsed;
			private bool _panelTradingVisible;
			private DurationType _preferredOrderDuration;
			private bool _showAddRelatedOrders;
			private bool _showAddRelatedOrdersSetByUser;
			/// <summary>
			/// Nullable on purpose: reset sets it to null, and export and import carry that null
			/// through unchanged.
			/// </summary>
			private bool? _useMaxSlippage;
			private DistanceFormat _maxSlippageFormat;
			/// <summary>
			/// Reset sets this to NaN. A double comparison with NaN is never equal, so assigning
			/// NaN through the property while it already holds NaN still calls NotifyChange.
			/// </summary>
			private double _maxSlippageValue;

			public ModuleProperties(ModulePlugIn modulePlugin) : base(modulePlugin)
			{
			}

			/// <summary>
			/// Like the other notifying properties, the setter compares first. Assigning the value
			/// already held is a no-op and raises no NotifyChange.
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

			/// <summary>
			/// Set only from allocation parameters or by reset. It is not persisted by the export,
			/// so it does not survive a save and restore.
			/// </summary>
			public int AllocationKeyId { get; private set; }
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

			/// <summary>
			/// Plain auto-property with no NotifyChange. It is filled only from parameters and
			/// cleared by reset, and it is not part of the persisted state.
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

			public DurationType PreferredOrderDuration
			{
				get { return _preferredOrderDuration; }
				set
				{
					if (_preferredOrderDuration != value)
					{
						_preferredOrderDuration = value;
						NotifyChange();
					}
				}
			}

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

			/// <summary>
			/// Auto-property with no NotifyChange and no persistence. Reset sets it to true.
			/// </summary>
			public bool PanelAddRelatedOrdersVisible { get; set; }

			/// <summary>
			/// The comparison is one-sided. Only fields that are set on the other instance take
			/// part, so swapping the two instances can give a different answer.
			/// </summary>
			protected override bool DoAreEqual(ModulePropertiesBase properties)
			{
				var other = properties as ModuleProperties;
				// Instruments are compared with ==, so a null instrument matches only another null
				// instrument.
				var result = other != null && other.Instrument == Instrument;
				// If the other instance has an empty account, any account here matches. For
				// example, other.Account "" with this Account "X1" still passes this step.
				if (result && !string.IsNullOrEmpty(other.Account))
				{
					result = StringHelper.AreEqual(other.Account, Account);
				}
				// Amount is checked only when the other amount is positive. If other.Amount is 0,
				// any amount here matches. If other.Amount is 5 and Amount is 5, the result stays
				// true.
				if (result && other.Amount > 0)
				{
					result = other.Amount == Amount;
				}
				return result;
			}

			/// <summary>
			/// Keys written here must match the keys read in DoImportModuleState. Renaming one side
			/// alone makes the saved value fall back to its default when it is restored.
			/// </summary>
			protected override void DoExportModuleState(IPersistedDataSetter data)
			{
				// A null account is stored as an empty string, which import also uses as its
				// default.
				data.SetValue("Account", Account ?? "");
				data.SetValue("ClientId", ClientId);
				// AdvancedTradeOrderDuration is stored under the key "Duration", not under its
				// property name.
				data.SetEnumValue("Duration", AdvancedTradeOrderDuration);
				data.SetValue("Amount", Amount);
				// With no instrument, the key is omitted, and import then receives
				// InstrumentPersistData.Empty as its fallback.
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
				// The key here is "TradeSummaryPanelCollapsed", while the property is
				// PanelTradeSummaryCollapsed. Import reads the same key.
				data.SetValue("TradeSummaryPanelCollapsed", PanelTradeSummaryCollapsed);
				data.SetValue("PanelTradingVisible", PanelTradingVisible);
				data.SetEnumValue("PreferredOrderDuration", PreferredOrderDuration);
				data.SetValue("ShowAddRelatedOrders", ShowAddRelatedOrders);
				data.SetValue("ShowAddRelatedOrdersSetByUser", ShowAddRelatedOrdersSetByUser);
				data.SetEnumValue("TrailingStopMode", OrderTrailingStopMode);
			}

			/// <summary>
			/// Assigns fields directly, so no NotifyChange is raised while the state is being
			/// restored.
			/// </summary>
			protected override void DoImportModuleState(IPersistedDataGetter data)
			{
				// Account, client id, amount and order amount use fixed defaults and are
				// overwritten even when their key is missing. Most other fields default to their
				// current value, so a missing key leaves that value as it was.
				_account = data.GetValue("Account", "");
				// A missing client id becomes -1, while DoResetParameters sets 0. Code that checks
				// for "no client" needs to handle both values.
				_clientId = data.GetValue("ClientId", -1);
				_advancedTradeOrderDuration = data.GetEnumValue("Duration", _advancedTradeOrderDuration);
				_amount = data.GetValue("Amount", (double)0);
				// Yields InstrumentPersistData.Empty when no instrument was saved.
				var instrument = data.GetValue("Instrument", InstrumentPersistData.Empty);
				// The lookup is limited to index, FX and share CFD instruments with best-match
				// resolution. LastPrice is requested only when the shell is not in edit mode.
				var instrumentData = ModulePlugIn.Shell.Instruments.GetInstrument(instrument,
					InstrumentTypes.IndexCfd | InstrumentTypes.FxCfd | InstrumentTypes.CfdShare,
					InstrumentOptions.BestMatch |
					(ModulePlugIn.Shell.EditMode ? InstrumentOptions.None : InstrumentOptions.LastPrice));
				// An invalid lookup leaves _instrument as it was rather than clearing it.
				if (instrumentData.IsValid)
					_instrument = instrumentData;
				_orderAmount = data.GetValue("OrderAmount", (double)0);
				_orderBuySell = data.GetEnumValue("OrderBuySell", _orderBuySell);
				_orderDuration = data.GetEnumValue("OrderDuration", _orderDuration);
				_orderDurationPeriod = data.GetEnumValue("OrderDurationPeriod", _orderDurationPeriod);
				_orderExpiryDate = data.GetValue("OrderExpiryDate", _orderExpiryDate);
				_orderType = data.GetEnumValue("OrderType", _orderType);
				_orderTrailingStopMode = data.GetEnumValue("TrailingStopMode", _orderTrailingStopMode);
				_preferredOrderDuration = data.GetEnumValue("PreferredOrderDuration", _preferredOrderDuration);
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
				_showAddRelatedOrders = data.GetValue("ShowAddRelatedOrders", _showAddRelatedOrders);
				_showAddRelatedOrdersSetByUser = data.GetValue("ShowAddRelatedOrdersSetByUser", _showAddRelatedOrdersSetByUser);
			}

			/// <summary>
			/// Each value is applied only when the parameters flag it as valid. Any other value
			/// keeps its current setting.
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
				// A positive amount sets both the module amount and the order amount. A zero or
				// negative amount is ignored even if flagged valid. For example, Amount 1000 gives
				// _amount = _orderAmount = 1000.
				if (parameters.IsAmountValid && parameters.Amount > 0)
				{
					_amount = _orderAmount = parameters.Amount;
				}

				InstrumentDataList instruments;
				// Only CFD instrument types are accepted. When the helper succeeds, the first
				// entry of the returned list becomes the instrument.
				if (UIHelper.GetInstrumentsFromModuleParameters(parameters,
					InstrumentTypes.IndexCfd | InstrumentTypes.FxCfd | InstrumentTypes.CfdShare, InstrumentOptions.BestMatch, 1, out instruments))
				{
					var instrumentData = instruments[0];
					_instrument = instrumentData;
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
					AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
				}
				if (parameters.IsOrderPriceValid)
				{
					OrderPrice = parameters.OrderPrice;
				}
			}

			/// <summary>
			/// Defines the defaults that a fresh module starts from. Enum fields set to 0 take that
			/// enum's zero value.
			/// </summary>
			protected override void DoResetParameters()
			{
				_account = "";
				_clientId = 0;
				// Zero is the DurationType zero value, not the Gtc value that
				// PreferredOrderDuration receives below.
				_advancedTradeOrderDuration = 0;
				_amount = 0;
				_instrument = null;
				AllocationKeyId = 0;
				_orderAmount = 0;
				_orderBuySell = BuySellType.Buy;
				_orderDuration = 0;
				_orderDurationPeriod = 0;
				_orderExpiryDate = DateTime.MinValue;
				OrderPrice = 0;
				_orderType = 0;
				_orderTrailingStopMode = TrailingStopMode.DistanceOnly;
				_useMaxSlippage = null;
				_maxSlippageFormat = 0;
				// NaN is the "no value" marker for the slippage distance, alongside the null
				// UseMaxSlippage.
				_maxSlippageValue = Double.NaN;
				_panelAccountCollapsed = false;
				_panelInformationCollapsed = false;
				_panelInformationVisible = true;
				_panelMarketDepthCollapsed = true;
				_panelMarketDepthVisible = true;
				_panelOrdersCollapsed = false;
				_panelOrdersVisible = true;
				_panelOrderSummaryCollapsed = true;
				_panelTradeSummaryCollapsed = true;
				_panelTradingVisible = true;
				// The panel flags above give the default layout: information, market depth, orders
				// and trading visible; market depth, order summary and trade summary collapsed.
				_preferredOrderDuration = DurationType.Gtc;
				_showAddRelatedOrders = false;
				_showAddRelatedOrdersSetByUser = false;
				PanelAddRelatedOrdersVisible = true;
			}
		}
	}
}
