/*
 * Translates values between the Mits2.Communication layer and the DravaRia chart control in both
 * directions: instrument types, buy/sell sides, account sharing, order types and validation
 * results. Most mappings fall back to a neutral value (NotSet, No, OK or Custom) for cases they do
 * not handle. The reverse instrument mapping instead throws, and the category-based forward
 * mapping also logs a warning. A chart Instrument carries the original InstrumentData inside a
 * CSInstrument, and GetInstrumentData unwraps it, so the two are meant to be used as a pair.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Modules.Chart2Components;
using DravaRia.Common;
using DravaRia.Control;
using DravaRia.Control.Providers;
using DravaRia.Control.ViewModel;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using CommInstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes;
using CommBuySellType = Dalneza.Mits2.Communication.BuySellType;
using BuySellType = DravaRia.Control.Providers.BuySellType;
using AccountSharingType = DravaRia.Control.Providers.AccountSharingType;
using Chart = DravaRia;
using OrderType = Dalneza.Mits2.Communication.OrderType;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	internal static class ChartControlHelper
	{
		/// <summary>
		/// The category alone decides the result. The instrument type flags are used only to tell
		/// put from call for FutureOption and to fill the warning text. For example, FutureOption
		/// with Option|Put gives OptionPut, while FutureOption without the Put bit gives
		/// OptionCall.
		/// </summary>
		public static InstrumentType MapInstrumentTypes(CommInstrumentTypes instrumentType, InstrumentCategory instrumentCategory)
		{
			switch (instrumentCategory)
			{
				case InstrumentCategory.FutureOption:
					return ((instrumentType & CommInstrumentTypes.Put) > 0) ? InstrumentType.OptionPut : InstrumentType.OptionCall;
				case InstrumentCategory.Stock:
					return InstrumentType.Stock;
				case InstrumentCategory.Bond:
					return InstrumentType.Bond;
				case InstrumentCategory.FxSpot:
					return InstrumentType.CashDealt;
				case InstrumentCategory.Future:
					return InstrumentType.Future;
				case InstrumentCategory.Fund:
					return InstrumentType.Fund;
				default:
					ClientStation.Log.WarnFormat("ChartControlHelper::MapInstrumentTypes(). Failed to map an instrument category. \"{0}\" instrument category isn't supported. Provided instrument types: \"{1}\".",
						instrumentCategory, instrumentType);
					return InstrumentType.NotSet;
			}
		}

		/// <summary>
		/// Reverses the mapping above. A call maps to Option alone and a put to Option|Put,
		/// matching the Put-bit test used there. NotSet, or any value not listed here, throws
		/// NotSupportedException.
		/// </summary>
		public static CommInstrumentTypes MapInstrumentTypes(InstrumentType chartInstrumentType)
		{
			switch(chartInstrumentType)
			{
				case InstrumentType.Stock: return CommInstrumentTypes.Stock;
				case InstrumentType.Bond: return CommInstrumentTypes.Bond;
				case InstrumentType.CashDealt: return CommInstrumentTypes.FxSpot;
				case InstrumentType.OptionPut: return CommInstrumentTypes.Option | CommInstrumentTypes.Put;
				case InstrumentType.OptionCall: return CommInstrumentTypes.Option;
				case InstrumentType.Future: return CommInstrumentTypes.Future;
				case InstrumentType.Fund: return CommInstrumentTypes.Fund;

				default:
					throw new NotSupportedException(
						string.Format(CultureInfo.InvariantCulture, "{0} instrument type isn't supported", chartInstrumentType));
			}
		}

		/// <summary>
		/// Any side other than Buy or Sell maps to NotSet.
		/// </summary>
		public static BuySellType MapBuySellType(CommBuySellType buySell)
		{
			switch (buySell)
			{
				case CommBuySellType.Buy: return BuySellType.Buy;
				case CommBuySellType.Sell: return BuySellType.Sell;
			}

			return BuySellType.NotSet;
		}

		public static CommBuySellType MapBuySellType(BuySellType buySell)
		{
			switch (buySell)
			{
				case BuySellType.Buy: return CommBuySellType.Buy;
				case BuySellType.Sell: return CommBuySellType.Sell;
			}
			// NotSet, or any other unlisted value, returns the communication enum's zero value.
			return default(CommBuySellType);
		}

		/// <summary>
		/// An extension method on the communication enum. It maps ReadOnly to ReadOnly and every
		/// other value, including No, to No.
		/// </summary>
		public static AccountSharingType MapAccountSharingType(this Mits2.Communication.Clients.AccountSharingType sharingType)
		{
			switch (sharingType)
			{
				case Mits2.Communication.Clients.AccountSharingType.No:
					return AccountSharingType.No;

				case Mits2.Communication.Clients.AccountSharingType.ReadOnly:
					return AccountSharingType.ReadOnly;
			}

			return AccountSharingType.No;
		}

		/// <summary>
		/// The CSInstrument is stored as the chart instrument's external instrument. That is what
		/// GetInstrumentData casts back to in order to recover the same InstrumentData.
		/// </summary>
		public static DravaRia.Common.Instrument GetChartInstrument(InstrumentData instrumentData, IShell shell)
		{
			return new DravaRia.Common.Instrument(instrumentData.Symbol, MapInstrumentTypes(instrumentData.InstrumentTypes, instrumentData.InstrumentCategory),
				new CSInstrument(instrumentData, shell));
		}

		public static InstrumentData GetInstrumentData(IShell shell, DravaRia.Common.Instrument chartInstrument)
		{
			// Throws InvalidCastException if the external instrument is not a CSInstrument, for
			// example a chart instrument that was not built by GetChartInstrument.
			return ((CSInstrument)chartInstrument.ExternalInstrument).InstrumentData;
		}

		/// <summary>
		/// Market maps to Market. Limit depends on the instrument: on a Stock it gives LimitBuy or
		/// LimitSell by side, while Fund, Bond, options and CashDealt give LimitGtc. Every other
		/// order type, and Limit on NotSet or Future, stays Custom. The result is then checked
		/// against supportedOrderTypes. For example, a Stock Limit Sell gives LimitSell when the
		/// supported list contains LimitSell, and Custom when it holds only Market.
		/// </summary>
		public static OrderType OrderType2CSOrderType(Chart.Common.Instrument instrument, Chart.Control.Providers.OrderType orderType, BuySellType buySell, IEnumerable<OrderType> supportedOrderTypes)
		{
			OrderType CSOrderType = OrderType.Custom;
			switch (orderType)
			{
				case Chart.Control.Providers.OrderType.Market:
					CSOrderType = OrderType.Market;
					break;
				case Chart.Control.Providers.OrderType.Limit:
					switch (instrument.InstrumentType)
					{
						case InstrumentType.NotSet:
							CSOrderType = OrderType.Custom;
							break;
						case InstrumentType.Stock:
							CSOrderType = buySell == BuySellType.Buy ? OrderType.LimitBuy : OrderType.LimitSell;
							break;
						case InstrumentType.Fund:
						case InstrumentType.Bond:
						case InstrumentType.OptionPut:
						case InstrumentType.OptionCall:
						case InstrumentType.CashDealt:
							CSOrderType = OrderType.LimitGtc;
							break;
					}
					break;
			}

			if (!supportedOrderTypes.Contains(CSOrderType))
				CSOrderType = OrderType.Custom;
			return CSOrderType;
		}

		public static Chart.Control.Providers.OrderType CSOrderType2OrderType(Mits2.Communication.OrderType orderType)
		{
			// A lossy mapping: the stop-limit variants collapse to StopLimit and the conditional
			// variants to Conditional. Custom and any unlisted order type give NotSet.
			switch (orderType)
			{
				case OrderType.Custom:
					return Chart.Control.Providers.OrderType.NotSet;
				case OrderType.Market:
					return Chart.Control.Providers.OrderType.Market;
				case OrderType.Limit:
					return Chart.Control.Providers.OrderType.Limit;
				case OrderType.LimitBuy:
					return Chart.Control.Providers.OrderType.LimitBuy;
				case OrderType.LimitSell:
					return Chart.Control.Providers.OrderType.LimitSell;
				case OrderType.LimitGtc:
					return Chart.Control.Providers.OrderType.LimitGtc;
				case OrderType.StopLimitBuy:
				case OrderType.StopLimitSell:
				case OrderType.StopLimitGtc:
				case OrderType.StopLimit:
				case OrderType.StopLimitIoc:
					return Chart.Control.Providers.OrderType.StopLimit;
				case OrderType.Stop:
					return Chart.Control.Providers.OrderType.Stop;
				case OrderType.Conditional:
				case OrderType.ConditionalStop:
				case OrderType.ConditionalMarket:
				case OrderType.ConditionalLimitGtc:
					return Chart.Control.Providers.OrderType.Conditional;
				case OrderType.LimitIoc:
					return Chart.Control.Providers.OrderType.LimitIoc;
			}
			return Chart.Control.Providers.OrderType.NotSet;
		}


		/// <summary>
		/// Produces one mapped entry per source entry, in the source's order. An empty source gives
		/// an empty list.
		/// </summary>
		public static List<Chart.Control.Providers.ValidationInfo> ToMappedList(this ValidationInfoList sourceList, bool isOtherOrder)
		{
			List<Chart.Control.Providers.ValidationInfo> list = new List<Chart.Control.Providers.ValidationInfo>();
			foreach (IValidationInfo info in sourceList)
				list.Add(MapValidationInfo(info, isOtherOrder));
			return list;
		}

		private static Chart.Control.Providers.ValidationStatus MapValidationStatus(ValidationStatus status)
		{
			switch (status)
			{
				case ValidationStatus.OK: return Chart.Control.Providers.ValidationStatus.OK;
				case ValidationStatus.Information: return Chart.Control.Providers.ValidationStatus.Information;
				case ValidationStatus.Warning: return Chart.Control.Providers.ValidationStatus.Warning;
				case ValidationStatus.Error: return Chart.Control.Providers.ValidationStatus.Error;
				default: return Chart.Control.Providers.ValidationStatus.OK;
			}
		}

		/// <summary>
		/// Matches the source name exactly and case-sensitively. "OrderPrice" and "Price" both map
		/// to OrderPrice, and null or any other name maps to NotSet.
		/// </summary>
		private static Chart.Control.Providers.ValidationSource MapValidationSource(string source)
		{
			switch (source)
			{
				case "Account": return Chart.Control.Providers.ValidationSource.Account;
				case "Amount": return Chart.Control.Providers.ValidationSource.Amount;
				case "OrderPrice":
				case "Price": return Chart.Control.Providers.ValidationSource.OrderPrice;
				default: return Chart.Control.Providers.ValidationSource.NotSet;
			}
		}

		private static Chart.Control.Providers.ValidationInfo MapValidationInfo(IValidationInfo validationInfo, bool isOtherOrder)
		{
			// Only the message differs between the two branches. For another order, it is prefixed
			// with the localized related-orders text and a space.
			if (!isOtherOrder)
			{
				return new Chart.Control.Providers.ValidationInfo
				(
					MapValidationStatus(validationInfo.Status),
					MapValidationSource(validationInfo.Source),
					validationInfo.Message
				);
			}
			else
			{
				return new Chart.Control.Providers.ValidationInfo
				(
					MapValidationStatus(validationInfo.Status),
					MapValidationSource(validationInfo.Source),
					LocalizedStrings.GetString(() => Strings.Validation_RelatedOrdersPrefix) + " " + validationInfo.Message
				);
			}
		}
	}
}
