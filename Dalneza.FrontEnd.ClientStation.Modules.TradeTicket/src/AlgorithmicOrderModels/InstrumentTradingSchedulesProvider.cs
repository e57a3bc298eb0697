/*
 * Works out the current or next trading session for an instrument from its schedule of timed state
 * changes, all expressed in market local time. The current time and every schedule entry are
 * converted with the exchange time zone. If the latest change before now left the market open,
 * that session is used; otherwise the next opening is found. In both cases FindCloseByDate then
 * supplies the end. DateTime.MinValue marks "no time found" throughout, including both ends when
 * the instrument or schedule is invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Enums;
namespace Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels
{
	public class InstrumentTradingSchedulesProvider : IInstrumentTradingSchedulesProvider
	{
		public TradingTimesInfo GetStartEndTimes(InstrumentData instrument, DateTime utcNow)
		{
			TradingTimesInfo tradingTimes = new TradingTimesInfo(DateTime.MinValue, DateTime.MinValue);
			if (instrument != null && instrument.IsValid)
			{
				DateTime marketTimeFromUtcTime = TimeZoneHelper.GetMarketTimeFromUtcTime(instrument, utcNow);
				TradingSchedule scheduleInMarketLocalTime = GetScheduleInMarketLocalTime(instrument);
				if (scheduleInMarketLocalTime != null && scheduleInMarketLocalTime.IsValid)
				{
					// Latest state change strictly before now; null when every entry is now or
					// later.
					TradingScheduleItem tradingScheduleItem = scheduleInMarketLocalTime.Where(o => o.Time < marketTimeFromUtcTime).OrderBy(o => o.Time).LastOrDefault();
					if (tradingScheduleItem == null)
					{
						tradingTimes = GetStartEndTimes(marketTimeFromUtcTime, scheduleInMarketLocalTime);
					}
					else if (TradeHelper.IsMarketOpened(tradingScheduleItem.State))
					{
						// A session that opened on an earlier day is cut back to today's midnight;
						// for example, opened 22:00 yesterday with now at 01:00 gives a start of
						// 00:00 today.
						tradingTimes = new TradingTimesInfo((tradingScheduleItem.Time.Date != marketTimeFromUtcTime.Date) ? marketTimeFromUtcTime.Date : tradingScheduleItem.Time, FindCloseByDate(scheduleInMarketLocalTime, marketTimeFromUtcTime));
					}
					else
					{
						tradingTimes = GetStartEndTimes(marketTimeFromUtcTime, scheduleInMarketLocalTime);
					}
				}
			}
			return tradingTimes;
		}

		/// <summary>
		/// Earliest entry strictly after the given time whose state counts as open; MinValue if
		/// there is none.
		/// </summary>
		public static DateTime FindNextOpenByDate(IEnumerable<TradingScheduleItem> schedules, DateTime localMarketDate)
		{
			DateTime result = DateTime.MinValue;
			TradingScheduleItem tradingScheduleItem = schedules.Where(o => o.Time > localMarketDate && TradeHelper.IsMarketOpened(o.State)).OrderBy(o => o.Time).FirstOrDefault();
			if (tradingScheduleItem != null)
			{
				result = tradingScheduleItem.Time;
			}
			return result;
		}

		/// <summary>
		/// Finds the end of the session containing or following the given time. The first pass
		/// finds the first open-to-closed change; the second pass moves that to the last
		/// open-to-closed change later the same day. Example: open 09:00, closed 12:00, open 13:00,
		/// closed 17:00, with time 10:00: the first pass gives 12:00, then the descending list
		/// [17:00 closed, 13:00 open] gives 17:00.
		/// </summary>
		public static DateTime FindCloseByDate(IEnumerable<TradingScheduleItem> schedules, DateTime localMarketDate)
		{
			DateTime result = DateTime.MinValue;
			// A MinValue input, such as when no next opening was found, returns MinValue.
			if (localMarketDate != DateTime.MinValue)
			{
				IList<TradingScheduleItem> list = schedules.Where(o => o.Time >= localMarketDate).OrderBy(o => o.Time).ToList();
				TradingScheduleItem tradingScheduleItem = schedules.Where(o => o.Time <= localMarketDate).OrderByDescending(o => o.Time).FirstOrDefault();
				if (tradingScheduleItem != null && TradeHelper.IsMarketOpened(tradingScheduleItem.State))
				{
					// Starting the list with the open entry in effect at the given time lets a
					// session already under way produce its closing change. An entry exactly at
					// the given time can appear twice, which does not affect the pair scan.
					list.Insert(0, tradingScheduleItem);
				}
				for (int i = 0; i < list.Count - 1; i++)
				{
					if (TradeHelper.IsMarketOpened(list[i].State) && !TradeHelper.IsMarketOpened(list[i + 1].State))
					{
						result = list[i + 1].Time;
						break;
					}
				}
				// If the first pass found nothing, result stays MinValue and this window covers
				// only the first calendar day of DateTime, so ordinary schedules leave result
				// unchanged.
				list = schedules.Where(o => result < o.Time && o.Time < result.Date.AddDays(1.0)).OrderByDescending(o => o.Time).ToList();
				for (int j = 0; j < list.Count - 1; j++)
				{
					if (!TradeHelper.IsMarketOpened(list[j].State) && TradeHelper.IsMarketOpened(list[j + 1].State))
					{
						result = list[j].Time;
						break;
					}
				}
			}
			return result;
		}

		public static TradingSchedule GetScheduleInMarketLocalTime(InstrumentData instrument)
		{
			// instrument.TradingSchedule is read before the validity check, so instrument must not
			// be null here.
			TradingSchedule result = instrument.TradingSchedule;
			if (IsInstruemtOkForTimeSchedules(instrument))
			{
				result = new TradingSchedule(from o in instrument.TradingSchedule
				select new TradingScheduleItem(TimeZoneHelper.GetMarketTimeFromUtcTime(instrument, o.Time), o.State));
			}
			else
			{
				// Without a usable time zone, the warning is logged and the unconverted schedule
				// is returned.
				ClientStation.Log.WarnFormat("Specified instrument has invalid trading schedules setup. Instrument: {0}.", new object[]
				{
					instrument
				});
			}
			return result;
		}

		/// <summary>
		/// When no later opening exists, both ends come back as MinValue because FindCloseByDate
		/// returns MinValue for a MinValue input.
		/// </summary>
		private static TradingTimesInfo GetStartEndTimes(DateTime date, IList<TradingScheduleItem> schedules)
		{
			DateTime dateTime = FindNextOpenByDate(schedules, date);
			return new TradingTimesInfo(dateTime, FindCloseByDate(schedules, dateTime));
		}

		private static bool IsInstruemtOkForTimeSchedules(InstrumentData instrument)
		{
			bool result = false;
			// An exchange time zone id is needed because every conversion to market time depends
			// on it.
			if (instrument != null && instrument.IsValid && instrument.Exchange != null && instrument.Exchange.TimeZoneId != null)
			{
				result = true;
			}
			return result;
		}
	}
}
