/*
 * Turns values from the trading communication layer (forward dates, order sides, order and
 * duration types, instrument types and groups, accounts, price states, proxy settings) into
 * localized display text taken from ClientStation.Strings. Nearly every method is a switch over
 * one enum; an unlisted value usually yields an empty string, sometimes the enum's own name, and
 * in one case an exception. A few methods build on others: the ForwardDate extension forwards to
 * the DateTime/type overload, the InstrumentData overloads reduce the instrument to its type
 * before choosing a label, and the full instrument group name is built from the short group name
 * plus the instrument type label. Dates go through Formatting.FormatDate, mostly with the current
 * culture. No state is kept, so calls can come in any order.
 */
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Enums;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Stateless set of static and extension methods; each call reads only its arguments and the
	/// shared localized resources, so results follow the current UI culture at the time of the
	/// call.
	/// </summary>
	public static class StringHelper
	{
		/// <summary>
		/// Builds the label for a forward date in a title. The extended flag matters only for the
		/// two IMM types: then the IMM label and the current-culture date go into the two
		/// placeholders of ValueDateTitle2. For example, ImmFirst with extended false gives just
		/// ValueDateIMMFirst. Specific gives only the date, and a type missing from the switch
		/// gives an empty string.
		/// </summary>
		public static string GetTitleString( ForwardDate forwardDate, bool extended )
		{
			// Starting from empty is what makes an unlisted ForwardDateType return "" rather than
			// null.
			string dateString = string.Empty;
			switch( forwardDate.Type )
			{
				case ForwardDateType.Spot :
					dateString = ClientStation.Strings.ValueDateSpot;
					break;
				case ForwardDateType.ImmFirst :
					// Only the IMM labels carry a date when extended. The fixed tenors (one week
					// to six months) and Spot always return the bare label.
					if( extended == true )
					{
						dateString = string.Format( ClientStation.Strings.ValueDateTitle2, ClientStation.Strings.ValueDateIMMFirst, Formatting.FormatDate( CultureInfo.CurrentCulture, forwardDate.Date ) );
					}
					else
					{
						dateString = ClientStation.Strings.ValueDateIMMFirst;
					}
					break;
				case ForwardDateType.ImmSecond :
					if( extended == true )
					{
						dateString = string.Format( ClientStation.Strings.ValueDateTitle2, ClientStation.Strings.ValueDateIMMSecond, Formatting.FormatDate( CultureInfo.CurrentCulture, forwardDate.Date ) );
					}
					else
					{
						dateString = ClientStation.Strings.ValueDateIMMSecond;
					}
					break;
				case ForwardDateType.OneWeek :
					dateString = ClientStation.Strings.ValueDateOneWeek;
					break;
				case ForwardDateType.TwoWeeks :
					dateString = ClientStation.Strings.ValueDateTwoWeeks;
					break;
				case ForwardDateType.ThreeWeeks :
					dateString = ClientStation.Strings.ValueDateThreeWeeks;
					break;
				case ForwardDateType.OneMonth :
					dateString = ClientStation.Strings.ValueDateOneMonth;
					break;
				case ForwardDateType.TwoMonths :
					dateString = ClientStation.Strings.ValueDateTwoMonths;
					break;
				case ForwardDateType.ThreeMonths :
					dateString = ClientStation.Strings.ValueDateThreeMonths;
					break;
				case ForwardDateType.SixMonths :
					dateString = ClientStation.Strings.ValueDateSixMonths;
					break;
				case ForwardDateType.Specific :
					// DateTime.MinValue is the marker for "no date chosen", so a Specific date
					// that was never set shows as blank rather than as the earliest possible date.
					dateString = forwardDate.Date == DateTime.MinValue ? string.Empty : Formatting.FormatDate( CultureInfo.CurrentCulture, forwardDate.Date );
					break;
			}
			return dateString;
		}

		/// <summary>
		/// Extension entry point; it splits the ForwardDate into its date and type so callers with
		/// only those two values get identical text from the overload below.
		/// </summary>
		public static string GetString( this ForwardDate forwardDate )
		{
			return GetString( forwardDate.Date, forwardDate.Type );
		}

		/// <summary>
		/// Unlike GetTitleString, this overload pairs every labelled type with its date through
		/// ValueDateDescription2, for example OneWeek with date D gives that resource with {0} =
		/// ValueDateOneWeek and {1} = FormatDate(D). Specific, and any type not in the switch, give
		/// the formatted date alone. Here FormatDate is called without an explicit culture.
		/// </summary>
		public static string GetString( DateTime date, ForwardDateType type )
		{
			string result;
			// Only Spot is checked against MinValue. A Spot date that is set still gets label plus
			// date, and every other type formats its date even when it is MinValue.
			if( date == DateTime.MinValue && type == ForwardDateType.Spot )
			{
				result = ClientStation.Strings.ValueDateSpot;
			}
			else
			{
				// Null means "this type has no label of its own"; it steers the code to the
				// date-only branch below.
				string format = null;
				switch( type )
				{
					case ForwardDateType.Spot:
						format = ClientStation.Strings.ValueDateSpot;
						break;
					case ForwardDateType.ImmFirst:
						format = ClientStation.Strings.ValueDateIMMFirst;
						break;
					case ForwardDateType.ImmSecond:
						format = ClientStation.Strings.ValueDateIMMSecond;
						break;
					case ForwardDateType.OneWeek:
						format = ClientStation.Strings.ValueDateOneWeek;
						break;
					case ForwardDateType.TwoWeeks:
						format = ClientStation.Strings.ValueDateTwoWeeks;
						break;
					case ForwardDateType.ThreeWeeks:
						format = ClientStation.Strings.ValueDateThreeWeeks;
						break;
					case ForwardDateType.OneMonth:
						format = ClientStation.Strings.ValueDateOneMonth;
						break;
					case ForwardDateType.TwoMonths:
						format = ClientStation.Strings.ValueDateTwoMonths;
						break;
					case ForwardDateType.ThreeMonths:
						format = ClientStation.Strings.ValueDateThreeMonths;
						break;
					case ForwardDateType.SixMonths:
						format = ClientStation.Strings.ValueDateSixMonths;
						break;
				}
				if( format != null )
				{
					// Reading format[0] expects the label resource to be non-empty. When the label
					// begins with a right-to-left character, a Unicode left-to-right mark (U+200E)
					// is appended so the date that follows in the composite string is laid out
					// left to right next to the right-to-left label.
					if( RtlUtil.IsRTLCharacter( format[ 0 ] ) )
					{
						format += "\u200E";
					}

					// ValueDateDescription2 takes two arguments: the direction-adjusted label as
					// {0} and the date as {1}.
					result = string.Format( ClientStation.Strings.ValueDateDescription2, format, Formatting.FormatDate( date ) );
				}
				else
				{
					result = Formatting.FormatDate( date );
				}
			}

			return result;
		}

		/// <summary>
		/// Combines side and open/close intent. Buy with Open gives BuyToOpen, Buy with Close gives
		/// BuyToClose, and Buy with any other OpenClose value gives plain Buy; Sell follows the
		/// same pattern. A BuySell value other than Buy or Sell leaves the initial empty string.
		/// </summary>
		public static string GetString( this OrderBuySellType orderBuySell )
		{
			string result = "";
			switch( orderBuySell.BuySell )
			{
				case BuySellType.Buy :
					if( orderBuySell.OpenClose == OpenCloseType.Open )
					{
						result = ClientStation.Strings.BuyToOpen;
					}
					else if( orderBuySell.OpenClose == OpenCloseType.Close )
					{
						result = ClientStation.Strings.BuyToClose;
					}
					else
					{
						result = ClientStation.Strings.Buy;
					}
					break;
				case BuySellType.Sell :
					if( orderBuySell.OpenClose == OpenCloseType.Open )
					{
						result = ClientStation.Strings.SellToOpen;
					}
					else if( orderBuySell.OpenClose == OpenCloseType.Close )
					{
						result = ClientStation.Strings.SellToClose;
					}
					else
					{
						result = ClientStation.Strings.Sell;
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// NoSide and any unlisted value both give an empty string, so a side-less order shows no
		/// side text at all.
		/// </summary>
		public static string GetString( this BuySellType buySell )
		{
			string result = "";
			switch( buySell )
			{
				case BuySellType.Buy :
					result = ClientStation.Strings.Buy;
					break;
				case BuySellType.Sell :
					result = ClientStation.Strings.Sell;
					break;
				case BuySellType.NoSide :
					result = "";
					break;
			}
			return result;
		}

		/// <summary>
		/// Present-tense trade type label. Any TradeType outside the three cases returns an empty
		/// string.
		/// </summary>
		public static string GetString( this TradeType tradeType )
		{
			string result = "";
			switch( tradeType )
			{
				case TradeType.Assignment :
					result = ClientStation.Strings.Assignment;
					break;
				case TradeType.Exercise :
					result = ClientStation.Strings.Exercise;
					break;
				case TradeType.Normal :
					result = ClientStation.Strings.NormalType;
					break;
			}
			return result;
		}

		/// <summary>
		/// Past-tense counterpart; Normal returns the same NormalType text as the present-tense
		/// version because it has no separate past form. This is a plain static method, not an
		/// extension.
		/// </summary>
		public static string GetStringPastTense( TradeType tradeType )
		{
			string result = "";
			switch( tradeType )
			{
				case TradeType.Assignment :
					result = ClientStation.Strings.Assigned;
					break;
				case TradeType.Exercise :
					result = ClientStation.Strings.Exercised;
					break;
				case TradeType.Normal :
					result = ClientStation.Strings.NormalType;
					break;
			}
			return result;
		}

		/// <summary>
		/// Only Open and Close have text; every other OpenCloseType gives an empty string.
		/// </summary>
		public static string GetString( this OpenCloseType openCloseType )
		{
			string result = "";
			switch( openCloseType )
			{
				case OpenCloseType.Open :
					result = ClientStation.Strings.ToOpen;
					break;
				case OpenCloseType.Close :
					result = ClientStation.Strings.ToClose;
					break;
			}
			return result;
		}

		/// <summary>
		/// Settlement style label; styles other than Cash and Physical give an empty string.
		/// </summary>
		public static string GetString( this SettlementStyle settlementStyle )
		{
			string result = "";

			switch( settlementStyle )
			{
				case SettlementStyle.Cash :
					result = ClientStation.Strings.CashSettled;
					break;
				case SettlementStyle.Physical :
					result = ClientStation.Strings.PhysicalDelivery;
					break;
			}

			return result;
		}

		/// <summary>
		/// Exercise style label; only American and European are mapped, anything else gives an
		/// empty string.
		/// </summary>
		public static string GetString( this ContractOptionExerciseStyle exerciseStyle )
		{
			string result = "";

			switch( exerciseStyle )
			{
				case ContractOptionExerciseStyle.American:
					result = ClientStation.Strings.ContractOptionExerciseAmerican;
					break;
				case ContractOptionExerciseStyle.European:
					result = ClientStation.Strings.ContractOptionExerciseEuropean;
					break;
			}

			return result;
		}

		/// <summary>
		/// Past-tense side for messages about completed trades; NoSide and unlisted sides give an
		/// empty string.
		/// </summary>
		public static string GetStringPastTense( BuySellType buySell )
		{
			string result = "";
			switch( buySell )
			{
				case BuySellType.Buy :
					result = ClientStation.Strings.Bought;
					break;
				case BuySellType.Sell :
					result = ClientStation.Strings.Sold;
					break;
			}
			return result;
		}

		/// <summary>
		/// A null instrument becomes InstrumentTypes.Invalid. The overload below treats Invalid as
		/// a reason to choose the short form for the stop-if-traded and guaranteed-stop labels. For
		/// example, StopIfTraded with a null instrument yields OrderTypeStopIfTradedShortForm.
		/// </summary>
		public static string GetString( OrderType orderType, InstrumentData instrument )
		{
			InstrumentTypes type = instrument != null ? instrument.Type : InstrumentTypes.Invalid;
			return GetString( orderType, type );
		}

		/// <summary>
		/// Most order types map straight to one label. Four of them depend on the instrument type,
		/// each choosing between a short-form and a long-form resource. NoOrderType and every
		/// unlisted order type return an empty string.
		/// </summary>
		public static string GetString( this OrderType orderType, InstrumentTypes instrumentType )
		{
			switch( orderType )
			{
				case OrderType.Market :
					return ClientStation.Strings.OrderTypeMarket;
				case OrderType.Limit :
					return ClientStation.Strings.OrderTypeLimit;
				case OrderType.StopIfBid :
					return ClientStation.Strings.OrderTypeStopIfBid;
				case OrderType.TrailingStopIfBid :
					return ClientStation.Strings.OrderTypeTrailingStopIfBid;
				case OrderType.StopIfOffered :
					return ClientStation.Strings.OrderTypeStopIfOffered;
				case OrderType.TrailingStopIfOffered :
					return ClientStation.Strings.OrderTypeTrailingStopIfOffered;
				case OrderType.StopIfTraded:
					// The short form is used for Invalid, for exactly one of the listed single
					// types (compared with ==, so a value combining several flags does not match),
					// or when the type shares any bit with the stock, futures or stock index
					// option flags. Any other type gets the long form. The bitwise test is
					// compared against Invalid, not a literal zero.
					if(instrumentType == InstrumentTypes.Invalid || instrumentType == InstrumentTypes.ContractsForDifference
						|| instrumentType == InstrumentTypes.IndexCfd
						|| instrumentType == InstrumentTypes.ContractFutures || instrumentType == InstrumentTypes.Shares
						|| instrumentType == InstrumentTypes.CfdOnFutures
						|| (instrumentType & (InstrumentTypes.StockOptions | InstrumentTypes.FuturesOptions | InstrumentTypes.StockIndexOptions)) != InstrumentTypes.Invalid)
					{
						return ClientStation.Strings.OrderTypeStopIfTradedShortForm;
					}
					else
					{
						return ClientStation.Strings.OrderTypeStopIfTraded;
					}
				case OrderType.TrailingStopIfTraded:
					// Uses the same instrument test as plain StopIfTraded, so the trailing and
					// non-trailing labels always switch between short and long form together. A
					// change to one condition must be copied to the other.
					if(instrumentType == InstrumentTypes.Invalid || instrumentType == InstrumentTypes.ContractsForDifference
						|| instrumentType == InstrumentTypes.IndexCfd
						|| instrumentType == InstrumentTypes.ContractFutures || instrumentType == InstrumentTypes.Shares
						|| instrumentType == InstrumentTypes.CfdOnFutures
						|| (instrumentType & (InstrumentTypes.StockOptions | InstrumentTypes.FuturesOptions | InstrumentTypes.StockIndexOptions)) != InstrumentTypes.Invalid)
					{
						return ClientStation.Strings.OrderTypeTrailingStopIfTradedShortForm;
					}
					else
					{
						return ClientStation.Strings.OrderTypeTrailingStopIfTraded;
					}
				case OrderType.GuaranteedStop :
					// For guaranteed stops the short form is chosen for Invalid or any type
					// sharing a bit with ForexAll, so the forex instrument types all get the short
					// label.
					if( instrumentType == InstrumentTypes.Invalid ||
						    (InstrumentTypes.ForexAll & instrumentType) != InstrumentTypes.Invalid)
					{
						return ClientStation.Strings.OrderTypeGuaranteedStopShortForm;
					}
					else
					{
						return ClientStation.Strings.OrderTypeGuaranteedStop;
					}
				case OrderType.TrailingGuaranteedStop :
					// Mirrors the GuaranteedStop test so the trailing variant picks its short or
					// long form under the same conditions.
					if( instrumentType == InstrumentTypes.Invalid ||
						    (InstrumentTypes.ForexAll & instrumentType) != InstrumentTypes.Invalid )
					{
						return ClientStation.Strings.OrderTypeTrailingGuaranteedStopShortForm;
					}
					else
					{
						return ClientStation.Strings.OrderTypeTrailingGuaranteedStop;
					}
				case OrderType.StopLimit :
					return ClientStation.Strings.OrderTypeStopLimit;
				case OrderType.TrailingStopLimit :
					return ClientStation.Strings.OrderTypeTrailingStopLimit;
				case OrderType.MarketStopOut :
					return ClientStation.Strings.OrderTypeMarketStopOut;
				case OrderType.MarketDefault :
					return ClientStation.Strings.OrderTypeMarketDefault;
				case OrderType.LimitNotice :
					return ClientStation.Strings.OrderTypeLimitNotice;
				case OrderType.StopNotice :
					return ClientStation.Strings.OrderTypeStopNotice;
				case OrderType.MarketExpiry :
					return ClientStation.Strings.OrderTypeMarketExpiry;
				case OrderType.Algorithmic :
					return ClientStation.Strings.OrderTypeAlgorithmic;
				case OrderType.AlgoMarket :
					return ClientStation.Strings.OrderTypeAlgorithmicMarket;
				case OrderType.AlgoLimit :
					return ClientStation.Strings.OrderTypeAlgorithmicLimit;
				case OrderType.AlgoStopIfTraded:
					return ClientStation.Strings.OrderTypeAlgorithmicStopIfTraded;
				case OrderType.PeggedToMid :
					return ClientStation.Strings.OrderTypePeggedToMid;
				case OrderType.OrderSwitch :
					return ClientStation.Strings.OrderTypeSwitch;
				case OrderType.Traspaso :
					return ClientStation.Strings.OrderTypeTraspaso;
				case OrderType.TraspasoOut :
					return ClientStation.Strings.OrderTypeTraspasoOut;
				case OrderType.NoOrderType:
					return string.Empty;
				default :
					return "";
			}
		}

		/// <summary>
		/// Duration label without a date. GoodTillDate gives only the GTD abbreviation; use the
		/// overloads with expiryDate to show the date itself.
		/// </summary>
		public static string GetString( this DurationType durationType )
		{
			switch( durationType )
			{
				case DurationType.GoodTillCancel :
					return ClientStation.Strings.OrderDurationGTC;
				case DurationType.OrderDay :
					return ClientStation.Strings.OrderDurationDO;
				case DurationType.FillOrKill :
					return ClientStation.Strings.OrderDurationFOK;
				case DurationType.ImmediateOrKill :
					return ClientStation.Strings.OrderDurationIOC;
				case DurationType.GoodTillDate :
					return ClientStation.Strings.OrderDurationGTD;
				default :
					return "";
			}
		}

		/// <summary>
		/// Short GTD form, so a GoodTillDate duration shows just the formatted expiry date with no
		/// label.
		/// </summary>
		public static string GetString( DurationType durationType, DateTime expiryDate )
		{
			return GetString( durationType, expiryDate, false );
		}

		/// <summary>
		/// Same labels as the date-free overload except GoodTillDate. For GTD the expiry date is
		/// formatted with the current culture; with longGtdFormat true it goes into
		/// OrderDurationGTDWithDate1 as {0}, and with false the bare date string is returned.
		/// expiryDate is ignored for every other duration type.
		/// </summary>
		public static string GetString( DurationType durationType, DateTime expiryDate, bool longGtdFormat )
		{
			switch( durationType )
			{
				case DurationType.GoodTillCancel :
					return ClientStation.Strings.OrderDurationGTC;
				case DurationType.OrderDay :
					return ClientStation.Strings.OrderDurationDO;
				case DurationType.FillOrKill :
					return ClientStation.Strings.OrderDurationFOK;
				case DurationType.ImmediateOrKill :
					return ClientStation.Strings.OrderDurationIOC;
				case DurationType.GoodTillDate :
					string date = Formatting.FormatDate( CultureInfo.CurrentCulture, expiryDate );
					if( longGtdFormat == true )
					{
						return string.Format( CultureInfo.CurrentCulture, ClientStation.Strings.OrderDurationGTDWithDate1, date );
					}
					else
					{
						return date;
					}
				default :
					return "";
			}
		}

		/// <summary>
		/// The listed day, week and month periods and None return an empty string and ignore the
		/// date. Week, Month, EndWeek, EndMonth, EndYear and EndContract put the current-culture
		/// date into their one-placeholder resource. Any period missing from the switch reaches the
		/// final empty return.
		/// </summary>
		public static string GetString( this DurationPeriod durationPeriod, DateTime date )
		{
			switch( durationPeriod )
			{
				case DurationPeriod.Today :
				case DurationPeriod.CurrentDay :
				case DurationPeriod.None:
				case DurationPeriod.Tomorrow :
				case DurationPeriod.GoodWeek :
				case DurationPeriod.GoodMonth :
				case DurationPeriod.CurrentWeek :
				case DurationPeriod.CurrentMonth :
					return "";
				case DurationPeriod.Week :
					return string.Format( ClientStation.Strings.OrderDurationOneWeek1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
				case DurationPeriod.Month :
					return string.Format( ClientStation.Strings.OrderDurationOneMonth1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
				case DurationPeriod.EndWeek :
					return string.Format( ClientStation.Strings.OrderDurationEndWeek1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
				case DurationPeriod.EndMonth :
					return string.Format( ClientStation.Strings.OrderDurationEndMonth1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
				case DurationPeriod.Tenor :
					// Tenor is not localized: it joins the enum's own name, ", " and the formatted
					// date, so the text is the enum identifier, a comma and a space, then the
					// date.
					return durationPeriod.ToString() + ", " + Formatting.FormatDate( CultureInfo.CurrentCulture, date );
				case DurationPeriod.EndYear :
					return string.Format( ClientStation.Strings.OrderDurationEndYear1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
				case DurationPeriod.EndContract :
					return string.Format( ClientStation.Strings.OrderDurationEndContract1, Formatting.FormatDate( CultureInfo.CurrentCulture, date ) );
			}
			return "";
		}

		/// <summary>
		/// Put or Call label; any other PutCallType gives an empty string.
		/// </summary>
		public static string GetString( this PutCallType putCall )
		{
			switch( putCall )
			{
				case PutCallType.Put :
					return ClientStation.Strings.Put;
				case PutCallType.Call :
					return ClientStation.Strings.Call;
				default :
					return "";
			}
		}

		/// <summary>
		/// One label per option type, including the barrier and double-barrier kinds; an unlisted
		/// type gives an empty string.
		/// </summary>
		public static string GetString( this OptionType optionType )
		{
			switch( optionType )
			{
				case OptionType.VanillaPut :
					return ClientStation.Strings.VanillaPut;
				case OptionType.VanillaCall :
					return ClientStation.Strings.VanillaCall;
				case OptionType.BinaryPut :
					return ClientStation.Strings.BinaryPut;
				case OptionType.BinaryCall :
					return ClientStation.Strings.BinaryCall;
				case OptionType.OneTouch :
					return ClientStation.Strings.OneTouch;
				case OptionType.NoTouch :
					return ClientStation.Strings.NoTouch;
				case OptionType.KnockInPut:
					return ClientStation.Strings.KnockInPut;
				case OptionType.KnockInCall:
					return ClientStation.Strings.KnockInCall;
				case OptionType.KnockOutPut:
					return ClientStation.Strings.KnockOutPut;
				case OptionType.KnockOutCall:
					return ClientStation.Strings.KnockOutCall;
				case OptionType.DoubleKnockInPut:
					return ClientStation.Strings.DoubleKnockInPut;
				case OptionType.DoubleKnockInCall:
					return ClientStation.Strings.DoubleKnockInCall;
				case OptionType.DoubleKnockOutPut:
					return ClientStation.Strings.DoubleKnockOutPut;
				case OptionType.DoubleKnockOutCall:
					return ClientStation.Strings.DoubleKnockOutCall;
				case OptionType.DoubleBinaryNoTouch:
					return ClientStation.Strings.DoubleBinaryNoTouch;

				default:
					return "";
			}
		}

		/// <summary>
		/// PUT and CALL reuse the VanillaPut and VanillaCall labels from the OptionType mapping, so
		/// both enums show the same text for vanilla options.
		/// </summary>
		public static string GetString( this ForexOptionStrategyTypes forexOptionBoardStrategyType )
		{
			switch( forexOptionBoardStrategyType )
			{
				case ForexOptionStrategyTypes.PUT:
					return ClientStation.Strings.VanillaPut;
				case ForexOptionStrategyTypes.CALL:
					return ClientStation.Strings.VanillaCall;
				case ForexOptionStrategyTypes.VANILLA:
					return ClientStation.Strings.Vanilla;
				case ForexOptionStrategyTypes.ONE_TOUCH:
					return ClientStation.Strings.OneTouch;
				case ForexOptionStrategyTypes.NO_TOUCH:
					return ClientStation.Strings.NoTouch;
				case ForexOptionStrategyTypes.BINARY_TOUCH:
					return ClientStation.Strings.BinaryTouch;

				default:
					return "";
			}
		}
		
		/// <summary>
		/// Category labels reuse the Market* resources that GetShortInstrumentGroupName also uses,
		/// which keeps category and group names in step; unmapped categories give an empty string.
		/// </summary>
		public static string GetString(this InstrumentCategory category)
		{
			switch(category)
			{
				case InstrumentCategory.Cfd:
					return ClientStation.Strings.MarketCFDs;
				case InstrumentCategory.Share:
					return ClientStation.Strings.MarketShares;
				case InstrumentCategory.StockOption:
					return ClientStation.Strings.MarketStockOptions;
				case InstrumentCategory.Forex:
					return ClientStation.Strings.MarketForex;
				case InstrumentCategory.ExoticForexOptions:
					return ClientStation.Strings.MarketForexExoticOptions;
				case InstrumentCategory.VanillaForexOptions:
					return ClientStation.Strings.MarketForexVanillaOptions;
				case InstrumentCategory.MutualFund:
					return ClientStation.Strings.MarketMutualFunds;
				case InstrumentCategory.Futures:
					return ClientStation.Strings.MarketFutures;
				case InstrumentCategory.FuturesStrategies:
					return ClientStation.Strings.MarketFuturesStrategies;
				case InstrumentCategory.Bonds:
					return ClientStation.Strings.MarketBonds;
				case InstrumentCategory.Indices:
					return ClientStation.Strings.MarketIndices;
				case InstrumentCategory.ContractOptions:
					return ClientStation.Strings.MarketContractOptions;
				default:
					return "";
			}

		}

		/// <summary>
		/// Manual detection with proxy details appends host and port in a fixed, non-localized "{0}
		/// - {1}:{2}" pattern, for example the Manual label, then " - ", the host, ":" and the
		/// port. Without proxyInfo only the label is shown. An unlisted method falls back to its
		/// enum name instead of an empty string.
		/// </summary>
		public static string GetString( ProxyDetectionMethod method, ProxyInfo proxyInfo )
		{
			switch( method )
			{
				case ProxyDetectionMethod.Auto:
					return ClientStation.Strings.ProxyDetectionMethodAuto;
				case ProxyDetectionMethod.Manual:
					if( proxyInfo != null )
					{
						return string.Format( "{0} - {1}:{2}", ClientStation.Strings.ProxyDetectionMethodManual, proxyInfo.Host, proxyInfo.Port );
					}
					else
					{
						return ClientStation.Strings.ProxyDetectionMethodManual;
					}
				case ProxyDetectionMethod.Disabled:
					return ClientStation.Strings.ProxyDetectionMethodDisabled;
				default:
					return method.ToString();
			}
		}
		
		/// <summary>
		/// The local result is never assigned, so it only supplies the empty string for a cut not
		/// covered by the switch.
		/// </summary>
		public static string GetString(this ExpirationCut expirationCut)
		{
			string result = string.Empty;
			switch(expirationCut)
			{
				case ExpirationCut.UsaNewYork:
					return ClientStation.Strings.ExpiryCutNewYork;
				case ExpirationCut.NipponTokyo:
					return ClientStation.Strings.ExpiryCutTokyo;
				case ExpirationCut.EuropeWarsaw:
					return ClientStation.Strings.ExpiryCutWarsaw;
				case ExpirationCut.EuropeBudapest:
					return ClientStation.Strings.ExpiryCutBudapest;
				case ExpirationCut.PreciousMetals:
					return ClientStation.Strings.ExpiryCutPreciousMetals;
				case ExpirationCut.EuropeTurkey:
					return ClientStation.Strings.ExpiryCutTurkey;
				case ExpirationCut.MexicoCity:
					return ClientStation.Strings.ExpiryCutMexico;
				case ExpirationCut.EuropeMoscow:
					return ClientStation.Strings.ExpiryCutMoscow;
				case ExpirationCut.Unknown:
					return ClientStation.Strings.ExpiryCutUnknown;
			}

			return result;
		}

		/// <summary>
		/// Long form of the cut names, covering the same nine cuts as the short form; an unlisted
		/// cut gives an empty string.
		/// </summary>
		public static string GetLongString(ExpirationCut expirationCut)
		{
			string result = string.Empty;
			switch(expirationCut)
			{
				case ExpirationCut.UsaNewYork:
					return ClientStation.Strings.ExpiryCutNewYorkLong;
				case ExpirationCut.NipponTokyo:
					return ClientStation.Strings.ExpiryCutTokyoLong;
				case ExpirationCut.EuropeWarsaw:
					return ClientStation.Strings.ExpiryCutWarsawLong;
				case ExpirationCut.EuropeBudapest:
					return ClientStation.Strings.ExpiryCutBudapestLong;
				case ExpirationCut.PreciousMetals:
					return ClientStation.Strings.ExpiryCutPreciousMetalsLong;
				case ExpirationCut.EuropeTurkey:
					return ClientStation.Strings.ExpiryCutTurkeyLong;
				case ExpirationCut.EuropeMoscow:
					return ClientStation.Strings.ExpiryCutMoscowLong;
				case ExpirationCut.MexicoCity:
					return ClientStation.Strings.ExpiryCutMexicoLong;
				case ExpirationCut.Unknown:
					return ClientStation.Strings.ExpiryCutUnknownLong;
			}

			return result;
		}
		
		/// <summary>
		/// Maps a group's Name to a localized label by comparing it with the InstrumentGroup name
		/// constants using string ==, which is case-sensitive and ordinal. Some names share a
		/// label: Forex and CfdOnForexFutures, Stock and CfdOnStocks, and both ETF groups. Names
		/// with no match, and groups of any other GroupType, come back unchanged. A null group
		/// throws when Name is read.
		/// </summary>
		public static string GetShortInstrumentGroupName(InstrumentGroup group)
		{
			string name = group.Name;
			if( group.GroupType == InstrumentGroupType.Instrument )
			{
				if( name == InstrumentGroup.Forex || name == InstrumentGroup.CfdOnForexFutures )
                {
					return ClientStation.Strings.MarketForex;
                }
				else if( name == InstrumentGroup.Cfd )
                {
					return ClientStation.Strings.MarketCFDs;
                }
				else if( name == InstrumentGroup.Stock || name == InstrumentGroup.CfdOnStocks )
                {
					return ClientStation.Strings.MarketShares;
                }
				else if( name == InstrumentGroup.StockOption )
                {
					return ClientStation.Strings.MarketStockOptions;
                }
				else if( name == InstrumentGroup.Index )
                {
					return ClientStation.Strings.MarketIndices;
                }
				else if( name == InstrumentGroup.Future )
                {
					return ClientStation.Strings.MarketFutures;
                }
				else if( name == InstrumentGroup.IndexCfd )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupCfdOnStockIndices;
                }
				else if( name == InstrumentGroup.Commodities )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupCommodities;
                }
				else if( name == InstrumentGroup.MutualFund )
                {
					return ClientStation.Strings.MarketMutualFunds;
                }
				else if( name == InstrumentGroup.Metals )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupMetals;
                }
				else if( name == InstrumentGroup.StockExchangeTradedFunds )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupETFs;
                }
				else if( name == InstrumentGroup.StockWarrants )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupWarrants;
                }
				else if( name == InstrumentGroup.CfdExchangeTradedFunds )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupETFs;
                }
				else if( name == InstrumentGroup.ForexVanillaOptions )
                {
					return ClientStation.Strings.MarketForexVanillaOptions;
                }
				else if( name == InstrumentGroup.ForexExoticOptions )
                {
					return ClientStation.Strings.MarketForexExoticOptions;
                }
				else if( name == InstrumentGroup.ForexForwards )
                {
					return ClientStation.Strings.InstrumentTypeForexForward;
                }
				else if( name == InstrumentGroup.Bond )
                {
					return ClientStation.Strings.MarketBonds;
                }
				else if( name == InstrumentGroup.ContractOptions )
                {
					return ClientStation.Strings.InstrumentTreeContractOptions;
                }
				else if( name == InstrumentGroup.CfdOnInterestRatesOrBonds )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupInterestRatesAndBonds;
                }
				else if( name == InstrumentGroup.ExpiringCfdIndices )
                {
					return ClientStation.Strings.InstrumentTreeSubGroupCfdOnStockIndicesExpiring;
                }
				else if( name == InstrumentGroup.FuturesStrategies )
                {
					return ClientStation.Strings.InstrumentTreeFuturesStrategies;
                }

				// Instrument groups not covered above keep their raw name, so an added group still
				// shows something readable without a resource.
				return name;
			}
			else if( group.GroupType == InstrumentGroupType.Position )
			{
				// Position groups use their own set of Positions* labels, separate from the
				// instrument group labels.
				if( name == InstrumentGroup.AllPositions )
                {
					return ClientStation.Strings.PositionsAll;
                }
				else if( name == InstrumentGroup.ForexPositions )
                {
					return ClientStation.Strings.PositionsForex;
                }
				else if( name == InstrumentGroup.SharePositions )
                {
					return ClientStation.Strings.PositionsShares;
                }
				else if( name == InstrumentGroup.CfdPositions )
                {
					return ClientStation.Strings.PositionsCFDs;
                }
				else if( name == InstrumentGroup.FuturePositions )
                {
					return ClientStation.Strings.PositionsFutures;
                }
				else if( name == InstrumentGroup.MutualFundPositions )
                {
					return ClientStation.Strings.PositionsMutualFunds;
                }
			}

			// Reached by position groups with an unmatched name and by every group type other than
			// Instrument or Position.
			return name;
		}
		/// <summary>
		/// Top-level groups and non-instrument groups get the short name alone. Nested instrument
		/// groups are shown as "&lt;instrument type label&gt;: [&lt;ETF label&gt;: ]&lt;short
		/// name&gt;", for example a nested group whose type has the CFD bit gives the CFD type
		/// label, ": " and the short group name.
		/// </summary>
		public static string GetInstrumentGroupName(InstrumentGroup group)
		{
			string nameShort = GetShortInstrumentGroupName( group );

			if( group.IsTopLevel() == false && group.GroupType == InstrumentGroupType.Instrument )
			{
				InstrumentTypes type = group.InstrumentTypes;

				// An exact ForexForward type keeps only the short name, because
				// GetShortInstrumentGroupName already returns the forex forward label for that
				// group.
				if( type == InstrumentTypes.ForexForward )
				{
					return nameShort;
				}

				// Any CFD or CFD-on-futures bit makes the prefix the single CFD label.
				// GetString(InstrumentTypes) matches exact values only, so a combined flag value
				// that is not listed there gives an empty label, and the result then starts with
				// ": ".
				if( (type & InstrumentTypes.ContractsForDifference) > 0 || (type & InstrumentTypes.CfdOnFutures) > 0 )
				{
					type = InstrumentTypes.ContractsForDifference;
				}

				string etfPrefix = "";
				// The ETF prefix is added only for ETF subtypes whose name is not one of the two
				// ETF groups. Those two already return the ETF label as their short name, so they
				// would otherwise show it twice.
				if( (group.SubType & InstrumentSubTypes.ExchangeTradedFund) > 0 && 
					group.Name != InstrumentGroup.StockExchangeTradedFunds &&
					group.Name != InstrumentGroup.CfdExchangeTradedFunds )
				{
					etfPrefix = ClientStation.Strings.InstrumentSubtypeETFs + ": ";
				}

				// GetShortInstrumentGroupName is run a second time here and gives the same text
				// already held in nameShort.
				nameShort = GetString( type ) + ": " + etfPrefix + GetShortInstrumentGroupName( group );
			}

			return nameShort;
		}

		/// <summary>
		/// Price and Percentage are fixed labels. Ticks depends on the instrument, giving pips for
		/// forex and ticks otherwise; an unlisted format gives an empty string.
		/// </summary>
		public static string GetString(PriceValueFormat format, InstrumentData instrument )
		{
			switch( format )
			{
				case PriceValueFormat.UnitPrice : 
					return ClientStation.Strings.Price;
				case PriceValueFormat.PricePercentage : 
					return ClientStation.Strings.Percentage;
				case PriceValueFormat.Ticks : 
					return GetPipsOrTicksLabelText( instrument );
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Tooltip text for a price state. For NoMarket the side picks the message: Buy gets the
		/// empty-ask-book text, Sell the empty-bid-book text, and any other side the generic
		/// no-market text. Unset gives an empty string and an unlisted state its enum name.
		/// </summary>
		public static string GetString(PriceType priceType, BuySellType sideBuySell )
		{
			switch(priceType)
			{
				case PriceType.NoAccess : 
					return ClientStation.Strings.TooltipPriceControlNoAccessToPrice;
				case PriceType.OldIndicative : 
					return ClientStation.Strings.TooltipPriceControlOldIndicativePrice;
				case PriceType.Indicative : 
					return ClientStation.Strings.TooltipPriceControlIndicativePrice;
				case PriceType.Tradable : 
					return ClientStation.Strings.TooltipPriceControlTradablePrice;
				case PriceType.Pending : 
					return ClientStation.Strings.TooltipPriceControlPricePending;
				case PriceType.NoMarket :
					switch(sideBuySell)
					{
						case BuySellType.Buy:
							return ClientStation.Strings.TooltipPriceControlEmptyOrderBookAsk;
						case BuySellType.Sell :
							return ClientStation.Strings.TooltipPriceControlEmptyOrderBookBid;
						default:
							return ClientStation.Strings.TooltipPriceControlNoMarket;
					}
				case PriceType.Unset : 
					return string.Empty;
				default:
					return priceType.ToString();
			}
		}

		/// <summary>
		/// Pips when the instrument type shares any bit with ForexAll, otherwise ticks. A null
		/// instrument counts as non-forex, so it gets Ticks.
		/// </summary>
		public static string GetPipsOrTicksLabelText( InstrumentData instrument )
		{
			if( instrument == null || ((instrument.Type & InstrumentTypes.ForexAll) == 0) )
			{
				return ClientStation.Strings.Ticks;
			}

			return ClientStation.Strings.Pips;
		}

		/// <summary>
		/// Unlike the other enum mappers, an unlisted relation throws ArgumentOutOfRangeException
		/// instead of returning empty text, so a relation added to the enum must be added here too.
		/// OrderLockedAsEntryOrder shows the general order title label.
		/// </summary>
		public static string GetString( this OpenOrderRelation orderRelation )
		{			
			switch( orderRelation )
			{
				case OpenOrderRelation.Oco:
					return ClientStation.Strings.XmlLabelRelationOCO;
				case OpenOrderRelation.EntryOrder:
					return ClientStation.Strings.XmlLabelRelationEntryOrder;
				case OpenOrderRelation.OrderLockedAsEntryOrder:
					return ClientStation.Strings.XmlLabelOrderTitle;
				case OpenOrderRelation.IfDoneOco:
					return ClientStation.Strings.XmlLabelRelationIfDoneOCO;
				case OpenOrderRelation.IfDone:
					return ClientStation.Strings.XmlLabelRelationIfDone;
				case OpenOrderRelation.CombinationOrderMaster:
					return ClientStation.Strings.XmlLabelRelationCombinationOrderMaster;
				case OpenOrderRelation.CombinationOrderSlave:
					return ClientStation.Strings.XmlLabelRelationCombinationOrderSlave;
				default:
					throw new ArgumentOutOfRangeException( "orderRelation" );
			}
		}

		/// <summary>
		/// Matches exact enum values only, so a value combining several flags returns an empty
		/// string. ForexAll and ForexAllInstruments share the same label.
		/// </summary>
		public static string GetString(this InstrumentTypes instrumentType )
		{	
			switch(instrumentType)
			{ 
				case InstrumentTypes.Bonds:
					return ClientStation.Strings.InstrumentTypeBonds;
				case InstrumentTypes.ContractFutures:
					return ClientStation.Strings.InstrumentTypeContractFutures;
				case InstrumentTypes.FuturesOptions:
					return ClientStation.Strings.InstrumentTypeFuturesOptions;
				case InstrumentTypes.ContractsForDifference:
					return ClientStation.Strings.InstrumentTypeContractsForDifference;
				case InstrumentTypes.ForexAll:
					return ClientStation.Strings.InstrumentTypeForexAll;
				case InstrumentTypes.ForexForward:
					return ClientStation.Strings.InstrumentTypeForexForward;
				case InstrumentTypes.ForexAllInstruments:
					return ClientStation.Strings.InstrumentTypeForexAll;
				case InstrumentTypes.ForexSpot:
					return ClientStation.Strings.InstrumentTypeForexSpot;
				case InstrumentTypes.ForexSpotOTCOptionEU:
					return ClientStation.Strings.InstrumentTypeForexSpotOTCOptionEU;
				case InstrumentTypes.ForexBinaryOption:
					return ClientStation.Strings.InstrumentTypeForexBinaryOption;
				case InstrumentTypes.ForexKnockInOption:
					return ClientStation.Strings.InstrumentTypeForexKnockInOption;
				case InstrumentTypes.ForexKnockOutOption:
					return ClientStation.Strings.InstrumentTypeForexKnockOutOption;
				case InstrumentTypes.ForexNoTouchOption:
					return ClientStation.Strings.InstrumentTypeForexNoTouchOption;
				case InstrumentTypes.ForexOneTouchOption:
					return ClientStation.Strings.InstrumentTypeForexOneTouchOption;
				case InstrumentTypes.Indices:
					return ClientStation.Strings.InstrumentTypeIndices;
				case InstrumentTypes.IndexCfd:
					return ClientStation.Strings.InstrumentTypeIndexCfd;
				case InstrumentTypes.MutualFunds:
					return ClientStation.Strings.InstrumentTypeMutualFunds;
				case InstrumentTypes.Shares:
					return ClientStation.Strings.InstrumentTypeShares;
				case InstrumentTypes.ShareIndices:
					return ClientStation.Strings.InstrumentTypeShareIndices;
				case InstrumentTypes.StockOptions:
					return ClientStation.Strings.InstrumentTypeStockOptions;
				case InstrumentTypes.StockIndexOptions:
					return ClientStation.Strings.InstrumentTypeStockIndexOptions;
				case InstrumentTypes.CfdOnFutures:
					return ClientStation.Strings.InstrumentTypeCfdOnFutures;
				case InstrumentTypes.FuturesStrategies:
					return ClientStation.Strings.InstrumentTypeFuturesStrategies;

				default:
					return "";
			}
		}

		/// <summary>
		/// Long duration labels. GoodTillDate always puts the current-culture expiry date into
		/// LongOrderDurationGTDWithDate1, and the date is ignored for all other types.
		/// </summary>
		public static string GetLongString( DurationType durationType, DateTime expiryDate )
		{
			switch( durationType )
			{
				case DurationType.GoodTillCancel :
					return ClientStation.Strings.LongOrderDurationGTC;
				case DurationType.OrderDay :
					return ClientStation.Strings.LongOrderDurationDO;
				case DurationType.FillOrKill :
					return ClientStation.Strings.LongOrderDurationFOK;
				case DurationType.ImmediateOrKill :
					return ClientStation.Strings.LongOrderDurationIOC;
				case DurationType.GoodTillDate :
					string date = Formatting.FormatDate( CultureInfo.CurrentCulture, expiryDate );
					return string.Format( CultureInfo.CurrentCulture, ClientStation.Strings.LongOrderDurationGTDWithDate1, date );
				default :
					return "";
			}
		}

		/// <summary>
		/// Classifications not in the switch fall back to the enum name rather than an empty
		/// string.
		/// </summary>
		public static string GetString( this ProductClassification productClasification )
		{
			switch( productClasification )
			{
				case ProductClassification.NotApplicable :
					return ClientStation.Strings.ProductClassificationNotApplicable;
				case ProductClassification.Retail :
					return ClientStation.Strings.ProductClassificationRetail;
				case ProductClassification.Professional :
					return ClientStation.Strings.ProductClassificationProfessional;
				case ProductClassification.EligibleCounterpart :
					return ClientStation.Strings.ProductClassificationEligibleCounterpart;
			}

			return productClasification.ToString();
		}

		/// <summary>
		/// SSLTCPIP is shown with the Auto connection label, not an SSL-specific one. Unlisted
		/// connection types show their enum name.
		/// </summary>
		public static string GetString( this ConnectionType connectionType )
		{
			switch( connectionType )
			{
				case ConnectionType.SSLTCPIP :
					return ClientStation.Strings.ConnectionTypeAuto ;
				case ConnectionType.TLSTCPIP:
					return ClientStation.Strings.ConnectionTypeTLS;
				case ConnectionType.HTTPS:
					return ClientStation.Strings.ConnectionTypeHTTPS;
			}

			return connectionType.ToString();
		}

		/// <summary>
		/// Action names, probably for configuring key bindings. Any action outside the switch shows
		/// its enum name so it is never blank.
		/// </summary>
		public static string GetString( this TradingAction action )
		{
			switch( action )
			{
				case TradingAction.ArmDisarmTrading:
					return ClientStation.Strings.TradingActionArmDisarmTrading;
				case TradingAction.Buy:
					return ClientStation.Strings.TradingActionBuy;
				case TradingAction.RequestLivePrice:
					return ClientStation.Strings.TradingActionRequestLivePrice;
				case TradingAction.Sell:
					return ClientStation.Strings.TradingActionSell;
				case TradingAction.SetAmount:
					return ClientStation.Strings.TradingActionSetAmount;
				case TradingAction.SetInstrument:
					return ClientStation.Strings.TradingActionSetInstrument;
				case TradingAction.SpeedAmountDown:
					return ClientStation.Strings.TradingActionSpeedAmountDown;
				case TradingAction.SpeedAmountUp:
					return ClientStation.Strings.TradingActionSpeedAmountUp;
				case TradingAction.SetAccount:
					return ClientStation.Strings.TradingActionSetAccount;
				default:
					return action.ToString();
			}
		}

		/// <summary>
		/// A null instrument is replaced by InstrumentData.NoInstrument so the Unit and
		/// CurrencyPerTick branches can read its members without a null check. CurrencyPerTick puts
		/// the instrument's Currency into AmountCurrencyPerTick1, and an unlisted format shows its
		/// enum name.
		/// </summary>
		public static string GetString(AmountInputFormat format, InstrumentData instrument)
		{
			if( instrument == null )
			{
				instrument = InstrumentData.NoInstrument;
			}
			switch( format )
			{
				case AmountInputFormat.Unit:
					return UIHelper.GetUnitText( instrument, String.Empty, LabelFormat.Title, false );
				case AmountInputFormat.CurrencyPerTick:
					return string.Format( ClientStation.Strings.AmountCurrencyPerTick1, instrument.Currency );
				case AmountInputFormat.NominalValue:
					return ClientStation.Strings.AmountNominalValue;
				default:
					return format.ToString();
			}
		}

		/// <summary>
		/// A null account gives an empty string. A single account shows its AccountId, except
		/// Account.None, which stands for the all-accounts choice. A group account shows Normal for
		/// AccountGroup.None, Trial or all-accounts for the matching groups, and otherwise the
		/// group's GroupDisplayName. IsGroup is checked first, so AccountGroup is looked at only
		/// for group accounts.
		/// </summary>
		public static string GetString( this Account account)
		{
			if( account == null )
			{
				return "";
			}
			else if( account.IsGroup == false )
			{
				if( account == Account.None )
				{
					return ClientStation.Strings.AllAccountsSelection;
				}
				else
				{
					return account.AccountId;
				}
			}
			else if( account.AccountGroup == AccountGroup.None )
			{
				return ClientStation.Strings.AccountGroupNormal;
			}
			else if( account.AccountGroup == AccountGroup.Trial )
			{
				return ClientStation.Strings.AccountGroupTrial;
			}
			else if( account.AccountGroup == AccountGroup.All )
			{
				return ClientStation.Strings.AllAccountsSelection;
			}
			else
			{
				return account.AccountGroup.GroupDisplayName;
			}
		}

		/// <summary>
		/// The environment name is compared with the live and simulation server constants ignoring
		/// case, ordinally. For example "LIVE" would match a constant "live". A match is replaced
		/// by its localized status caption; any other name is returned unchanged.
		/// </summary>
		public static string GetMitsEnvironmentCaption( string mitsEnvironment )
		{
			string caption = mitsEnvironment;
			if( string.Compare( caption, Settings.Constants.LiveServer, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				caption = ClientStation.Strings.StatusLiveServer;
			}
			else if( string.Compare( caption, Settings.Constants.SimulationServer, StringComparison.OrdinalIgnoreCase ) == 0 )
			{
				caption = ClientStation.Strings.StatusSimulationServer;
			}
			return caption;
		}

		/// <summary>
		/// Joins the barrier texts for display. Only one present gives that one alone, both present
		/// gives "[ lower sep upper ]" using the current culture's list separator, and neither
		/// gives an empty string. For example "1.10" and "1.20" with separator "," give "[ 1.10 ,
		/// 1.20 ]". Null and empty count as absent alike.
		/// </summary>
		public static string GetOptionBarrierString(string lowerBarrier, string upperBarrier)
		{
			string barrierText = string.Empty;
			if( string.IsNullOrEmpty(lowerBarrier) && !string.IsNullOrEmpty(upperBarrier))
			{
				barrierText = upperBarrier;
			}
			else if( !string.IsNullOrEmpty(lowerBarrier) && string.IsNullOrEmpty(upperBarrier))
			{
				barrierText = lowerBarrier;
			}
			else if( !string.IsNullOrEmpty(lowerBarrier) && !string.IsNullOrEmpty(upperBarrier))
			{
				barrierText = string.Format("[ {0} {1} {2} ]", lowerBarrier, Thread.CurrentThread.CurrentCulture.TextInfo.ListSeparator, upperBarrier);
			}
			return barrierText;
		}

		/// <summary>
		/// A barrier of zero or below counts as absent and becomes an empty string before the
		/// string overload joins them. For example, lower 0 and upper 1.25 give only the upper
		/// barrier formatted as a strike price for the instrument.
		/// </summary>
		public static string GetOptionBarrierString(double lowerBarrier, double upperBarrier, InstrumentData instrument)
		{
			string lowerBarrierText = lowerBarrier > 0 ? Formatting.FormatStrikePrice(lowerBarrier, instrument) : string.Empty;
			string upperBarrierText = upperBarrier > 0 ? Formatting.FormatStrikePrice(upperBarrier, instrument) : string.Empty;
			
			return GetOptionBarrierString(lowerBarrierText, upperBarrierText);
		}

		/// <summary>
		/// Defaults to invariant-culture, case-insensitive comparison. string.Compare treats two
		/// nulls as equal and null as less than any string, so AreEqual(null, null) is true and
		/// AreEqual(null, "") is false.
		/// </summary>
		public static bool AreEqual(string a, string b)
		{
			return AreEqual(a, b, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Equality is taken as Compare returning zero under the given comparison, so culture-aware
		/// comparisons can treat strings with different characters as equal.
		/// </summary>
		public static bool AreEqual(string a, string b, StringComparison comparison)
		{
			return string.Compare(a, b, comparison) == 0;
		}
		
		/// <summary>
		/// Serialization of a WPF text field in XAML creates unicode text, encoded in UTF-8. Therefore when we
		/// attempt to input user name and password via this field, what gets sent contains extraneous encoding
		/// positioning characters, which our server understands as being extra, left-over spaces and reject as
		/// being invalid credentials. This method strips them off.
		/// </summary>
		public static string TrimWithUnicodeWhitespace(this string text)
		{
			// The first Trim removes ordinary whitespace. The second then strips only U+FEFF and
			// U+200B, and only where they sit at either end after the first pass. A null text
			// throws, because Trim is called on it directly.
			return text.Trim().Trim(new char[] { '\uFEFF', '\u200B' });
		}
    }
}
