/*
 * Converts between the platform's TimeZoneId values and Windows time zones, and shifts times
 * between UTC and an exchange's market time. A static table pairs each TimeZoneId with one or more
 * Windows zone IDs. GetTimeZoneInfo reads that table forward to get a TimeZoneInfo, GetTimeZoneId
 * reads it backward from a zone's Id, and GetTimeZoneOffset turns a TimeZoneInfo into a UTC offset
 * that includes any daylight delta in effect. The market-time conversions and the description text
 * build on that offset, computed for the present moment through DateTime.UtcNow. A separately
 * cached list supplies the selectable zones with display labels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
	public static class TimeZoneHelper
	{
		/// <summary>
		/// Resource strings, used here only by GetTimezoneDescription to build its GMT labels.
		/// </summary>
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;

		#region Private members

		/// <summary>
		/// Stays null until the first GetSupportedTimeZones call, which fills it once; later calls
		/// return the same instance.
		/// </summary>
		private static ReadOnlyCollection<SupportedTimeZone> _supportedTimeZonesCache;

		/// <summary>
		/// One table row: a platform zone ID and the Windows zone IDs tried for it, in the order
		/// listed.
		/// </summary>
		internal class TimeZoneMapping
		{
			public TimeZoneId Id { get; set; }

			public string[] WindowsNames { get; set; }

			public TimeZoneMapping()
			{
			}

			public TimeZoneMapping(TimeZoneId id)
			{
				this.Id = id;
			}

			public TimeZoneMapping(TimeZoneId id, string[] windowsNames)
			{
				this.Id = id;
				this.WindowsNames = windowsNames;
			}

		}

		/// <summary>
		/// Collection with mappings between Windows time zone IDs and common platform
		/// time zone IDs.
		/// </summary>
		internal static readonly TimeZoneMapping[] TimeZoneMappings =
			{
					new TimeZoneMapping
						{
							// Table rules the lookups depend on: each Id may appear in only one
							// row and each Windows name in only one row, because both lookups use
							// SingleOrDefault, which throws on a second match. Within a row,
							// GetTimeZoneInfo uses the first name found on the machine.
							Id = TimeZoneId.UsHawaii,
							WindowsNames = new[] { "Hawaiian Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.PacificTime)
						{
							WindowsNames = new[] { "Pacific Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.CentralTimeUsaCanada)
						{
							WindowsNames = new[] { "Central Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.EasterTime)
						{
							WindowsNames = new[] { "Eastern Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.VenezuelaTime)
						{
							WindowsNames = new[] { "Venezuela Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.BoliviaTime)
						{
							WindowsNames = new[] { "SA Western Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.AtlanticTimeCanada)
						{
							WindowsNames = new[] { "Atlantic Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.BrasilliaTime)
						{
							WindowsNames = new[] { "E. South America Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.MidAtlanticTimeCanada)
						{
							WindowsNames = new[] { "Azores Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.GreenwichTime)
						{
							WindowsNames = new[] { "UTC", "Greenwich Standard Time", "Dateline Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.UnitedKingdom)
						{
							WindowsNames = new[] { "GMT Standard Time", "Morocco Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.Berlin)
						{
							WindowsNames = new[] 
							{
								"W. Europe Standard Time", 
								"Central Europe Standard Time",
								"Romance Standard Time",
								"Central European Standard Time"
							}
						},
					new TimeZoneMapping(TimeZoneId.EastEuropeTime)
						{
							WindowsNames = new[]
							{
								"FLE Standard Time",
								"GTB Standard Time",
								"E. Europe Standard Time",
							}
						},
					new TimeZoneMapping(TimeZoneId.EgyptTime)
						{
							WindowsNames = new[] { "Egypt Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.SouthernAfricaTime)
						{
							WindowsNames = new[] { "South Africa Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.MoscowTime)
						{
							WindowsNames = new[] { "Russian Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.EastAfricaTime)
						{
							WindowsNames = new[] { "E. Africa Standard Time", "Arab Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.UnitedArabEmiratiesTime)
						{
							WindowsNames = new[] { "Arabian Standard Time", "Georgian Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.IndiaTime)
						{
							WindowsNames = new[] { "India Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.IndochinaTime)
						{
							WindowsNames = new[] { "SE Asia Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.MalayaTime)
						{
							WindowsNames = new[] { "Singapore Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.ChinaTime)
						{
							WindowsNames = new[] { "China Standard Time", "Taipei Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.AustralianWestTime)
						{
							WindowsNames = new[] { "W. Australia Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.JapanTime)
						{
							WindowsNames = new[] { "Tokyo Standard Time", "Korea Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.AustralianEasterTime)
						{
							WindowsNames = new[] { "AUS Eastern Standard Time", "Tasmania Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.GuamPortMoresbyTime)
						{
							WindowsNames = new[] { "E. Australia Standard Time", "West Pacific Standard Time" }
						},
					new TimeZoneMapping(TimeZoneId.NewZealandTime)
						{
							WindowsNames = new[] { "New Zealand Standard Time" }
						},
			};

		#endregion

		#region Public methods

		/// <summary>
		/// Uses the machine's local zone.
		/// </summary>
		public static string GetTimeZoneOffsetForUrl()
		{
			return TimeZoneHelper.GetTimeZoneOffsetForUrl(null);
		}

		/// <summary>
		/// Returns the current UTC offset in hours as invariant-culture text, so +05:30 gives "5.5"
		/// and -08:00 gives "-8", with no comma decimal separator under any culture. A null
		/// argument falls back to the local zone.
		/// </summary>
		public static string GetTimeZoneOffsetForUrl(TimeZoneInfo timeZoneInfo)
		{
			if (timeZoneInfo == null)
			{
				timeZoneInfo = TimeZoneInfo.Local;
			}

			// GetUtcOffset at the current local time includes daylight saving if it is in effect
			// now.
			return timeZoneInfo.GetUtcOffset(DateTime.Now).TotalHours.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// An ID missing from the table maps to TimeZoneInfo.Utc, giving a zero offset. A mapped ID
		/// whose Windows names all fail to resolve maps to null, which the overload also turns into
		/// zero.
		/// </summary>
		public static TimeSpan GetTimeZoneOffset(TimeZoneId timeZone, DateTime currentTime)
		{
			var TimeZoneInfo = TimeZoneHelper.GetTimeZoneInfo(timeZone);
			var offset = TimeZoneHelper.GetTimeZoneOffset(TimeZoneInfo, currentTime);
			return offset;
		}

		/// <summary>
		/// Starts from BaseUtcOffset and shifts currentTime by it to get the zone's standard wall
		/// time. If that moment falls in daylight time, it adds the DaylightDelta of each
		/// adjustment rule whose range contains it. Example: Berlin with base +1h and currentTime
		/// 12:00 UTC in July gives 13:00, which is daylight time, so a 1h delta yields +2h. A null
		/// info gives TimeSpan.Zero. Callers pass currentTime as UTC.
		/// </summary>
		public static TimeSpan GetTimeZoneOffset(TimeZoneInfo info, DateTime currentTime)
		{
			TimeSpan curZoneOffset = info != null ? info.BaseUtcOffset : TimeSpan.Zero;
			// The shifted time is compared with the rules' DateStart and DateEnd, which are dates
			// in the zone's own calendar.
			DateTime curZoneCurrentTimeWithoutDaylightOffset = currentTime.Add(curZoneOffset);
			if (info != null && info.IsDaylightSavingTime(curZoneCurrentTimeWithoutDaylightOffset))
			{
				var adjustments = info.GetAdjustmentRules();
				if (adjustments != null)
				{
					foreach (var adjustment in adjustments)
					{
						// Both bounds are exclusive, so a time exactly on DateStart or DateEnd
						// matches no rule. Every rule whose range contains the time contributes
						// its delta.
						if (curZoneCurrentTimeWithoutDaylightOffset > adjustment.DateStart
						    && curZoneCurrentTimeWithoutDaylightOffset < adjustment.DateEnd)
						{
							curZoneOffset = curZoneOffset.Add(adjustment.DaylightDelta);	
						}
						
					}
				}
			}

			return curZoneOffset;
		}

		/// <summary>
		/// Returns TimeZoneInfo.Utc for an ID missing from the table. Otherwise it tries the row's
		/// Windows names in order and returns the first zone the system finds, or null if none
		/// resolves.
		/// </summary>
		public static TimeZoneInfo GetTimeZoneInfo(TimeZoneId timeZoneId)
		{
			var timeZoneMapping = TimeZoneMappings.SingleOrDefault(tz => tz.Id == timeZoneId);
			if (timeZoneMapping == null)
			{
				return TimeZoneInfo.Utc;
			}

			TimeZoneInfo timeZoneInfo = null;
			foreach (var windowsTimeZoneId in timeZoneMapping.WindowsNames)
			{
				try
				{
					timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(windowsTimeZoneId);
				}
				catch (TimeZoneNotFoundException)
				{
					// A name that is not installed on this machine is skipped, and the next name
					// in the row is tried.
					continue;
				}
				if (timeZoneInfo != null)
				{
					break;
				}
			}
			return timeZoneInfo;
		}

		/// <summary>
		/// Looks up the machine's local zone.
		/// </summary>
		public static bool GetTimeZoneId(out TimeZoneId timeZoneId)
		{
			return GetTimeZoneId(null, out timeZoneId);
		}

		/// <summary>
		/// Reverse lookup that matches the zone's Id against every row's WindowsNames, ignoring
		/// case. For example, "Romance Standard Time" yields Berlin. It returns false when no row
		/// matches.
		/// </summary>
		public static bool GetTimeZoneId(TimeZoneInfo timeZoneInfo, out TimeZoneId timeZoneId)
		{
			string timeZoneName;
			// The out value left behind when no row matches.
			timeZoneId = TimeZoneId.GreenwichTime;

			if (timeZoneInfo != null)
			{
				timeZoneName = timeZoneInfo.Id;

			}
			else
			{
				timeZoneName = TimeZoneInfo.Local.Id;
			}

			var timeZoneMapping =
				TimeZoneMappings.SingleOrDefault(
					tz => tz.WindowsNames.Any(s => s.Equals(timeZoneName, StringComparison.OrdinalIgnoreCase)));
			if (timeZoneMapping != null)
			{
				timeZoneId = timeZoneMapping.Id;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds the exchange's current offset to a UTC time, giving the exchange's wall-clock time.
		/// For example, Eastern in winter (-5h) turns 14:30 into 09:30. With no instrument,
		/// exchange or zone ID the offset is zero and the time is returned unchanged. The offset is
		/// taken for DateTime.UtcNow, not for utcTime, so it reflects today's daylight state.
		/// </summary>
		public static DateTime GetMarketTimeFromUtcTime(InstrumentData instrument, DateTime utcTime)
		{
			// SpecifyKind only relabels the value; it does not convert the clock reading.
			utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
			TimeSpan timeZoneOffset = TimeSpan.Zero;
			if (instrument != null && instrument.Exchange != null)
			{
				if (instrument.Exchange.TimeZoneId.HasValue)
				{
					timeZoneOffset = TimeZoneHelper.GetTimeZoneOffset(instrument.Exchange.TimeZoneId.Value, DateTime.UtcNow);
				}
			}
			DateTime localTime = utcTime.Add(timeZoneOffset);
			// Marked Unspecified because the value is exchange-local wall time, not UTC or
			// machine-local time.
			localTime = DateTime.SpecifyKind(localTime, DateTimeKind.Unspecified);
			return localTime;
		}

		/// <summary>
		/// Inverse of GetMarketTimeFromUtcTime: it subtracts the same current offset and marks the
		/// result as UTC. Eastern in winter turns 09:30 into 14:30.
		/// </summary>
		public static DateTime GetUtcTimeFromMarketTime(InstrumentData instrument, DateTime localMarketTime)
		{
			localMarketTime = DateTime.SpecifyKind(localMarketTime, DateTimeKind.Unspecified);
			TimeSpan timeZoneOffset = TimeSpan.Zero;
			if (instrument != null && instrument.Exchange != null)
			{
				if (instrument.Exchange.TimeZoneId.HasValue)
				{
					timeZoneOffset = TimeZoneHelper.GetTimeZoneOffset(instrument.Exchange.TimeZoneId.Value, DateTime.UtcNow);
				}
			}
			DateTime utcTime = localMarketTime.Add(-timeZoneOffset);
			utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
			return utcTime;
		}

		/// <summary>
		/// Returns null when the instrument, its exchange or the exchange's zone ID is missing.
		/// Otherwise it returns GetTimeZoneInfo's result, which is Utc for an unmapped ID and null
		/// if no Windows name resolves.
		/// </summary>
		public static TimeZoneInfo GetExchangeTimeZoneInfo(InstrumentData instrument)
		{
			TimeZoneInfo exchangeTimeZone;
			if (instrument != null
			    && instrument.Exchange != null
			    && instrument.Exchange.TimeZoneId.HasValue)
			{
				exchangeTimeZone = GetTimeZoneInfo(instrument.Exchange.TimeZoneId.Value);
			}
			else
			{
				exchangeTimeZone = null;
			}
			return exchangeTimeZone;
		}

		/// <summary>
		/// Returns an empty string for null. It keeps only the whole-hour part of the current
		/// offset, so +05:30 passes 5 to GmtPlus1 and -03:30 passes 3 to GmtMinus1. An offset
		/// between -1h and +1h, such as -00:30, has Hours 0 and yields Strings.Gmt.
		/// </summary>
		public static string GetTimezoneDescription(TimeZoneInfo timeZoneInfo)
		{
			if (timeZoneInfo == null)
			{
				return string.Empty;
			}

			int offset = GetTimeZoneOffset(timeZoneInfo, DateTime.UtcNow).Hours;
			if (offset == 0)
			{
				return Strings.Gmt;
			}

			if (offset > 0)
			{
				return string.Format(Strings.GmtPlus1, Math.Abs(offset));
			}
			return string.Format(Strings.GmtMinus1, Math.Abs(offset));
		}

		/// <summary>
		/// Builds the list once and keeps the order shown. The GMT offsets inside the labels are
		/// fixed text, not computed from the system zones.
		/// </summary>
		public static ReadOnlyCollection<SupportedTimeZone> GetSupportedTimeZones()
		{
			if (_supportedTimeZonesCache == null)
			{
				var supportedTimeZones =
					new List<SupportedTimeZone>
					{
						new SupportedTimeZone(TimeZoneId.UsHawaii, "(GMT-10:00) Hawaii"),
						new SupportedTimeZone(TimeZoneId.PacificTime, "(GMT-08:00) Pacific Time (US & Canada)"),
						new SupportedTimeZone(TimeZoneId.CentralTimeUsaCanada, "(GMT-06:00) Central Time (US & Canada)"),
						new SupportedTimeZone(TimeZoneId.EasterTime, "(GMT-05:00) Eastern Time (US & Canada)"),
						new SupportedTimeZone(TimeZoneId.VenezuelaTime, "(GMT-04:30) Caracas"),
						new SupportedTimeZone(TimeZoneId.AtlanticTimeCanada, "(GMT-04:00) Atlantic Time Canada"),
						new SupportedTimeZone(TimeZoneId.BoliviaTime, "(GMT-04:00) Georgetown, La Paz, Manaus, San Juan"),
						new SupportedTimeZone(TimeZoneId.MidAtlanticTimeCanada, "(GMT-01:00) Azores"),
						new SupportedTimeZone(TimeZoneId.GreenwichTime, "(GMT) Greenwich Mean Time"),
						new SupportedTimeZone(TimeZoneId.UnitedKingdom, "(GMT) Dublin, Edinburgh, Lisbon, London"),
						new SupportedTimeZone(TimeZoneId.Berlin, "(GMT+01:00) Brussels, Copenhagen, Madrid, Paris"),
						new SupportedTimeZone(TimeZoneId.SouthernAfricaTime, "(GMT+02:00) South Africa"),
						new SupportedTimeZone(TimeZoneId.EastEuropeTime, "(GMT+02:00) Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius"),
						new SupportedTimeZone(TimeZoneId.EgyptTime, "(GMT+02:00) Cairo"),
						new SupportedTimeZone(TimeZoneId.EastAfricaTime, "(GMT+03:00) Kuwait, Bahrain, Riyadh"),
						new SupportedTimeZone(TimeZoneId.MoscowTime, "(GMT+03:00) Moscow, St. Petersburg, Volgograd"),
						new SupportedTimeZone(TimeZoneId.UnitedArabEmiratiesTime, "(GMT+04:00) Abu Dhabi, Dubai, Muscat"),
						new SupportedTimeZone(TimeZoneId.IndiaTime, "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi"),
						new SupportedTimeZone(TimeZoneId.IndochinaTime, "(GMT+07:00) Bangkok, Hanoi, Jakarta"),
						new SupportedTimeZone(TimeZoneId.ChinaTime, "(GMT+08:00) Beijing, Chongqing, Hong Kong, Urumqi"),
						new SupportedTimeZone(TimeZoneId.MalayaTime, "(GMT+08:00) Kuala Lumpur, Singapore"),
						new SupportedTimeZone(TimeZoneId.AustralianWestTime, "(GMT+08:00) Perth"),
						new SupportedTimeZone(TimeZoneId.JapanTime, "(GMT+09:00) Osaka, Sapporo, Tokyo"),
						new SupportedTimeZone(TimeZoneId.GuamPortMoresbyTime, "(GMT+10:00)"),
						new SupportedTimeZone(TimeZoneId.AustralianEasterTime, "(GMT+10:00) Canberra, Melbourne, Sydney"),
						new SupportedTimeZone(TimeZoneId.NewZealandTime, "(GMT+12:00) Auckland, Wellington")
					};

				// Wrapped read-only so that callers sharing the cached instance cannot add, remove
				// or replace entries.
				_supportedTimeZonesCache = new ReadOnlyCollection<SupportedTimeZone>(supportedTimeZones);
			}
			return _supportedTimeZonesCache;

		}

		#endregion
	}
}
