/*
 * A static table holds per-instrument order settings: pip or tick units, entry and related orders,
 * slippage, and which stop-like order types are offered, keyed by instrument type and trade
 * subtype. The simple lookup returns the first matching row or null. The instrument lookup treats
 * CFD spot as no subtype, uses CFD_AUS as is and maps other types through
 * GetPreferredInstrumentType. It falls back to the Fx row for FxSwap and returns a new config with
 * the caller's deci-pip flag and only the order types the caller's filter accepts.
 * FilterSupportedOrderTypes then trims a list of combo items to a config's order types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Immutable once built: setters are private and the order type list is a read-only copy.
	/// </summary>
	public class OrderSettingsControlConfig
	{
		public OrderSettingsControlConfig(InstrumentTypes instrumentTypes, TradeSubTypes tradeSubType, bool allowPips, bool allowTicks, bool useCategoryText, bool allowEntryOrders, bool allowRelatedOrders, bool allowRelatedOrdersAfterTrade, bool allowMaxSlippage, bool allowMaxSlippageDeciPips, IEnumerable<OrderType> supportedStopOrderTypes)
		{
			InstrumentTypes = instrumentTypes;
			TradeSubType = tradeSubType;
			AllowPips = allowPips;
			AllowTicks = allowTicks;
			UseCategoryText = useCategoryText;
			AllowEntryOrders = allowEntryOrders;
			AllowRelatedOrders = allowRelatedOrders;
			AllowRelatedOrdersAfterTrade = allowRelatedOrdersAfterTrade;
			AllowMaxSlippage = allowMaxSlippage;
			AllowMaxSlippageDeciPips = allowMaxSlippageDeciPips;
			// Copies the sequence at once, so a lazy LINQ query passed in, as by the instrument
			// lookup, is evaluated here exactly once; a null sequence makes the List constructor
			// throw ArgumentNullException.
			SupportedStopOrderTypes = (new List<OrderType>(supportedStopOrderTypes)).AsReadOnly();
		}

		public InstrumentTypes InstrumentTypes { get; private set; }
		public TradeSubTypes TradeSubType { get; private set; }
		public bool AllowPips { get; private set; }
		public bool AllowTicks { get; private set; }
		public bool UseCategoryText { get; private set; }
		public bool AllowEntryOrders { get; private set; }
		public bool AllowRelatedOrders { get; private set; }
		public bool AllowRelatedOrdersAfterTrade { get; private set; }
		public bool AllowMaxSlippage { get; private set; }
		public bool AllowMaxSlippageDeciPips { get; private set; }
		public IList<OrderType> SupportedStopOrderTypes { get; private set; }

		/// <summary>
		/// Removes in place every item whose IntData, cast to OrderType, is not listed; with an
		/// empty list every item is removed.
		/// </summary>
		public void FilterSupportedOrderTypes(List<SimpleComboItem> orderTypesToFilter)
		{
			orderTypesToFilter.RemoveAll(sct => !SupportedStopOrderTypes.Contains((OrderType) sct.IntData));
		}
	}
	public static class OrderSettingsHelper
	{
		/// <summary>
		/// Lookups take the first match, so row order matters. The booleans are, in order:
		/// AllowPips, AllowTicks, UseCategoryText, AllowEntryOrders, AllowRelatedOrders,
		/// AllowRelatedOrdersAfterTrade, AllowMaxSlippage, AllowMaxSlippageDeciPips. The last is
		/// false in every row; the instrument lookup replaces it with the caller's value.
		/// </summary>
		public static readonly OrderSettingsControlConfig[] OrderSettingsControlConfigs = new[]
		{
			new OrderSettingsControlConfig(InstrumentTypes.Fx, TradeSubTypes.Spot, true, false, true, true, true, true, true, false, new[] {OrderType.Stop, OrderType.StopIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.Fx, TradeSubTypes.Forward, true, false, false, true, true, true, true, false, new[] {OrderType.Stop, OrderType.StopIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.FxSwap, TradeSubTypes.Forward, true, false, false, false, false, false, true, false, new OrderType[0]),
			new OrderSettingsControlConfig(InstrumentTypes.CFD, TradeSubTypes.None, false, true, false, true, true, true, true, false, new[] {OrderType.LimitStock, OrderType.LimitStockIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.CFDFuture, TradeSubTypes.Forward, false, true, false, true, true, true, true, false, new[] {OrderType.LimitStock, OrderType.LimitStockIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.CFD_AUS, TradeSubTypes.Forward, false, true, false, true, true, true, true, false, new[] {OrderType.LimitStock, OrderType.LimitStockIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.SingleStock, TradeSubTypes.None, false, true, false, true, true, false, true, false, new[] {OrderType.LimitStock, OrderType.LimitStockIfDone, OrderType.Market}),
			new OrderSettingsControlConfig(InstrumentTypes.IndexOption, TradeSubTypes.None, false, true, false, true, true, false, true, false, new[] {OrderType.LimitStock, OrderType.Market, OrderType.LimitStockIfDone}),
			new OrderSettingsControlConfig(InstrumentTypes.Option, TradeSubTypes.None, false, true, false, true, false, false, true, false, new OrderType[0]),
			new OrderSettingsControlConfig(InstrumentTypes.Future, TradeSubTypes.None, false, true, false, true, true, false, true, false, new OrderType[0]),
			new OrderSettingsControlConfig(InstrumentTypes.Index, TradeSubTypes.None, false, true, false, true, true, false, true, false, new OrderType[0]),
			new OrderSettingsControlConfig(InstrumentTypes.Bond, TradeSubTypes.None, false, true, false, true, true, false, true, false, new OrderType[0]),
			new OrderSettingsControlConfig(InstrumentTypes.FxBasket, TradeSubTypes.None, false, true, false, true, true, true, false, false, new OrderType[] {OrderType.Stop})
		};

		/// <summary>
		/// Returns null when no row has both values; for example, Fx with None has no row.
		/// </summary>
		public static OrderSettingsControlConfig GetOrderSettingsControlConfig(InstrumentTypes instrumentTypes, TradeSubTypes tradeSubType)
		{
			var ret = OrderSettingsControlConfigs.FirstOrDefault(osc => osc.InstrumentTypes == instrumentTypes && osc.TradeSubType == tradeSubType);

			return ret;
		}

		public static OrderSettingsControlConfig GetOrderSettingsControlConfig(InstrumentData instrument, TradeSubTypes tradeSubType, Func<OrderType, bool> orderTypefilter, bool allowMaxSlippageDeciPips)
		{
			// CFD rows use None, so a spot request for a CFD is mapped to None to find that row.
			if (tradeSubType == TradeSubTypes.Spot && instrument.Type == InstrumentTypes.CFD)
			{
				tradeSubType = TradeSubTypes.None;
			}
			var orderSettingsControlConfig = GetOrderSettingsControlConfig(instrument.Type != InstrumentTypes.CFD_AUS ? InstrumentData.GetPreferredInstrumentType(instrument.Type) : InstrumentTypes.CFD_AUS, tradeSubType);
			// When no row matches an FxSwap instrument, the Fx row with the same subtype is tried,
			// since the table's only FxSwap row is Forward.
			if (orderSettingsControlConfig == null && instrument.Type == InstrumentTypes.FxSwap)
			{
				orderSettingsControlConfig = GetOrderSettingsControlConfig(InstrumentTypes.Fx, tradeSubType);
			}
			if (orderSettingsControlConfig == null)
			{
				return null;
			}
			// A type containing the Stop flag stays if the filter accepts either it or its
			// StopLimit counterpart, computed as orderType - Stop + StopLimit. For StopIfDone, the
			// filter is asked about StopIfDone and then StopIfDone - Stop + StopLimit. The
			// constructor below copies the query, so the filter runs during construction.
			var availabelOrderTypes = orderSettingsControlConfig.SupportedStopOrderTypes.Where(orderType => {
				if ((orderType & OrderType.Stop) == OrderType.Stop)
				{
					return orderTypefilter(orderType) || orderTypefilter(orderType - OrderType.Stop + OrderType.StopLimit);
				}
				return orderTypefilter(orderType);
			});
			// A new config is built so the shared table row is never changed; only the order type
			// list and the deci-pip flag differ from the row.
			var config = new OrderSettingsControlConfig(orderSettingsControlConfig.InstrumentTypes, orderSettingsControlConfig.TradeSubType, orderSettingsControlConfig.AllowPips, orderSettingsControlConfig.AllowTicks, orderSettingsControlConfig.UseCategoryText, orderSettingsControlConfig.AllowEntryOrders, orderSettingsControlConfig.AllowRelatedOrders, orderSettingsControlConfig.AllowRelatedOrdersAfterTrade, orderSettingsControlConfig.AllowMaxSlippage, allowMaxSlippageDeciPips, availabelOrderTypes);
			return config;
		}
	}
}
