using System;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Value type representing settlement (forward) date.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Type={Type}, Date={Date}")]
	public struct ForwardDate : IEquatable<ForwardDate>
	{
		/// <summary>
		/// Static read-only field representing empty (default) forward date.
		/// </summary>
		public static readonly ForwardDate Empty;
		/// <summary>
		/// Static read-only field representing the actually selected date to settle.
		/// </summary>
		public static readonly ForwardDate SelectedDate = new ForwardDate(DateTime.MinValue);

		private readonly ForwardDateType _type;
		private readonly DateTime _date;

		#region Public properties

		/// <summary>
		/// Gets forward date type (TOD, TOM, spot, forward).
		/// </summary>
		public ForwardDateType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Gets actual forward date.
		/// </summary>
		public DateTime Date
		{
			get { return _date; }
		}
		#endregion // Public properties

		#region Constructors

		/// <summary>
		/// Initializes new instance of ForwardDate class from specific type.
		/// </summary>
		/// <param name="date">Actual date.</param>
		public ForwardDate(DateTime date)
		{
			// This constructor always produces the SelectedDate type. SelectedDate itself has a
			// MinValue date, so its IsValid is false.
			_type = ForwardDateType.SelectedDate;
			_date = date;
		}

		/// <summary>
		/// Initializes new instance of ForwardDate class from specific type.
		/// </summary>
		/// <param name="date">Actual date.</param>
		/// <param name="type">Forward date type.</param>
		public ForwardDate(DateTime date, ForwardDateType type)
		{
			_type = type;

			// A None type forces the date to MinValue, so all None values compare equal whatever
			// date was passed.
			if (_type == ForwardDateType.None)
			{
				_date = DateTime.MinValue;
			}
			else
			{
				_date = date;
			}
		}

		/// <summary>
		/// Initializes new instance of ForwardDate class from specific type.
		/// </summary>
		/// <param name="date">Actual date.</param>
		/// <param name="type">Forward date type.</param>
		/// <param name="spotValueDate">Value date to use for calculations.</param>
		public ForwardDate(DateTime date, ForwardDateType type, DateTime spotValueDate)
		{
			_type = type;

			if (_type == ForwardDateType.None)
			{
				_date = DateTime.MinValue;
			}
			else
			{
				// Unlike the two-argument constructor, the date is recalculated against the given
				// spot value date.
				_date = CalculateUpdatedValueDate(date, _type, spotValueDate);
			}
		}

		/// <summary>
		/// Builds ForwardDate value for specified type.
		/// </summary>
		/// <param name="forwardDateType">ForwardDateType to build forward date for.</param>
		/// <returns>ForwardDate value with date set according to specified type.</returns>
		public static ForwardDate MakeForwardDate(ForwardDateType forwardDateType)
		{
			// With MinValue for both dates the fallback spot date is used. TOD, TOM, Spot,
			// OvernightSpot, Option and SelectedDate keep a MinValue date here, so the result's
			// IsValid is false.
			var forwardDate = CalculateUpdatedValueDate(DateTime.MinValue, forwardDateType, DateTime.MinValue);
			return new ForwardDate(forwardDate, forwardDateType);
		}

		/// <summary>
		/// Updates forward date.
		/// </summary>
		/// <param name="forwardDate">ForwardDate to update.</param>
		/// <param name="spotValueDate">Value date to use for calculations.</param>
		/// <returns>ForwardDate value with date set according to specified type.</returns>
		public static ForwardDate AdjustForwardDate(ForwardDate forwardDate, DateTime spotValueDate)
		{
			// Keeps the type; only the date is recomputed for the new spot value date.
			var newValueDate = CalculateUpdatedValueDate(forwardDate.Date, forwardDate.Type, spotValueDate);
			return new ForwardDate(newValueDate, forwardDate.Type);
		}

		/// <summary>
		/// Calculates new forward date for specific spot value date.
		/// </summary>
		/// <param name="forwardDate">Original forward date.</param>
		/// <param name="forwardDateType">ForwardDate type to build new value for.</param>
		/// <param name="realSpotValueDate">Value date to use for calculations.</param>
		/// <returns>New value of forward date.</returns>
		public static DateTime CalculateUpdatedValueDate(DateTime forwardDate, ForwardDateType forwardDateType, DateTime realSpotValueDate)
		{
			// The fallback spot date is derived from the UTC calendar day, not from local time.
			var currentValueDate = DateTime.UtcNow;
			currentValueDate = currentValueDate.Date;
			//workaround to make MITS behave just like FX3: value spot date is 1 day after trade date, brroceded by workdays (Monday-Friday)
			DateTime valueSpotDate = (currentValueDate.AddDays(1)).AdjustToWorkingDay(false);

			// Drops the time of day from the incoming date.
			var forwardSettleDate = forwardDate.Date;

			// MinValue means that no spot value date was supplied.
			bool hasRealSpotValueDate = realSpotValueDate != DateTime.MinValue;
			DateTime valueDate = hasRealSpotValueDate ? realSpotValueDate : valueSpotDate;

			switch (forwardDateType)
			{
				case ForwardDateType.None:
					forwardSettleDate = DateTime.MinValue;
					break;
				case ForwardDateType.TOD:
				//fall through:
				case ForwardDateType.TOM:
				// These types return the incoming date unchanged, apart from the dropped time.
				case ForwardDateType.Spot:
				case ForwardDateType.OvernightSpot:
				case ForwardDateType.Option:
					break;
				case ForwardDateType.SelectedDate:
					// A MinValue selected date is left as it is. A selected date on or before the
					// value date moves to the day after the value date, adjusted by
					// AdjustToWorkingDay.
					if (forwardSettleDate != DateTime.MinValue)
					{
						if (forwardSettleDate <= valueDate)
							forwardSettleDate = (valueDate.AddDays(1)).AdjustToWorkingDay(false);
					}
					break;
				case ForwardDateType.Imm1:
					DateTime imm1;
					DateTime imm2;
					GetImmDates(valueDate, out imm1, out imm2);
					forwardSettleDate = imm1;
					break;
				case ForwardDateType.Imm2:
					GetImmDates(valueDate, out imm1, out imm2);
					forwardSettleDate = imm2;
					break;
				case ForwardDateType.OneWeek:
					forwardSettleDate = (valueDate.AddDays(7)).AdjustToWorkingDay(false);
					break;
				case ForwardDateType.TwoWeeks:
					forwardSettleDate = (valueDate.AddDays(14)).AdjustToWorkingDay(false);
					break;
				case ForwardDateType.ThreeWeeks:
					forwardSettleDate = (valueDate.AddDays(21)).AdjustToWorkingDay(false);
					break;
				case ForwardDateType.OneMonth:
					// AddMonths clamps to the month end, so 31 January plus one month gives 28 or
					// 29 February before adjustment.
					forwardSettleDate = (valueDate.AddMonths(1)).AdjustToWorkingDay(false);
					break;
				case ForwardDateType.TwoMonths:
					forwardSettleDate = (valueDate.AddMonths(2)).AdjustToWorkingDay(false);					
					break;
				case ForwardDateType.ThreeMonths:
					forwardSettleDate = (valueDate.AddMonths(3)).AdjustToWorkingDay(false);
					break;
				case ForwardDateType.SixMonths:
					forwardSettleDate = (valueDate.AddMonths(6)).AdjustToWorkingDay(false);					
					break;
			}

			// SpecifyKind only relabels the value and does not convert it; MinValue is labelled
			// too.
			forwardSettleDate = DateTime.SpecifyKind(forwardSettleDate, DateTimeKind.Utc);
			return forwardSettleDate;
		}

		public static void GetImmDates(DateTime baseDate, out DateTime imm1, out DateTime imm2)
		{
			//determine month
			int month = baseDate.Month;
			// Maps the month to the last month of its quarter. For example, 1 gives 3, 5 gives 6
			// and 12 gives 12.
			int monthIndex = (month - 1) / 3 + 1;
			int immMonth = monthIndex * 3;
			int year = baseDate.Year;

			imm1 = GetImmByMonth(immMonth, year);

			// The IMM date of the base date's quarter counts only if the base date is before 23:00
			// on the Friday preceding it. For March 2024 the IMM date is 20 March and the cutoff
			// is 15 March 23:00, so a base date of 16 March moves to June.
			bool isValid = IsImmDateValid(imm1, baseDate);

			//IMM date = third Wednesday of the March-, June-, September or December month
			if (!isValid)
			{
				// Rolls to the next quarter's IMM month; December rolls to March of the following
				// year.
				immMonth += 3;
				if (immMonth > 12)
				{
					immMonth = 3;
					year++;
				}

				imm1 = GetImmByMonth(immMonth, year);
			}

			// The second IMM date is always the quarter after the first one.
			int imm2Month = imm1.Month + 3;
			int imm2Year = imm1.Year;
			if (imm2Month > 12)
			{
				imm2Month = 3;
				imm2Year++;
			}

			imm2 = GetImmByMonth(imm2Month, imm2Year);
		}

		private static bool IsImmDateValid(DateTime immDate, DateTime baseDate)
		{
			// DateTime comparison ignores Kind, so setting Utc here does not shift the cutoff
			// against a local base date.
			DateTime checkDate = new DateTime(immDate.Year, immDate.Month, immDate.Day, 23, 0, 0);
			checkDate = DateTime.SpecifyKind(checkDate, DateTimeKind.Utc);

			while (checkDate.DayOfWeek != DayOfWeek.Friday)
			{
				checkDate = checkDate.AddDays(-1);
			}

			return baseDate < checkDate;
		}

		private static DateTime GetImmByMonth(int month, int year)
		{
			switch (month)
			{
				case 3:
				case 6:
				case 9:
				case 12:
					// The first Wednesday of the month plus 14 days gives the third Wednesday.
					var immDate = new DateTime(year, month, 1);
					while (immDate.DayOfWeek != DayOfWeek.Wednesday)
					{
						immDate = immDate.AddDays(1);
					}

					immDate = immDate.AddDays(14);
					return DateTime.SpecifyKind(immDate, DateTimeKind.Utc);		// Value converted to Utc

				default:
					// Only 3, 6, 9 and 12 are accepted; GetImmDates only produces these.
					throw new ArgumentException("Incorrect IMM month", "month");
			}
		}

		#endregion //Constructors

		/// <summary>
		/// Overloaded equals operator.
		/// </summary>
		/// <param name="lhs">Left-hand operator.</param>
		/// <param name="rhs">Right-hand operator.</param>
		/// <returns>If operands represent same forward dates returns true; otherwise returns false.</returns>
		public static bool operator ==(ForwardDate lhs, ForwardDate rhs)
		{
			return lhs.Equals(rhs);
		}

		/// <summary>
		/// Overloaded not-equals operator.
		/// </summary>
		/// <param name="lhs">Left-hand operator.</param>
		/// <param name="rhs">Right-hand operator.</param>
		/// <returns>If operands represent different forward dates returns true; otherwise returns false.</returns>
		public static bool operator !=(ForwardDate lhs, ForwardDate rhs)
		{
			return !lhs.Equals(rhs);
		}

		/// <summary>
		/// Returns the hash code for this instance.
		/// </summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// Uses both fields that Equals compares, so equal values hash alike.
			return Date.GetHashCode() ^ Type.GetHashCode();
		}

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object.
		/// </summary>
		/// <param name="obj">The Object to compare with the current Object. </param>
		/// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
		public override bool Equals(Object obj)
		{
			bool ret;
			if (!(obj is ForwardDate))
			{
				ret = false;
			}
			else
			{
				ForwardDate that = (ForwardDate)obj;
				ret = this.Equals(that);
			}

			return ret;
		}

		/// <summary>
		/// Indicates whether the current object is equal to another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
		public bool Equals(ForwardDate other)
		{
			// Compares exact ticks; DateTime equality ignores Kind.
			bool ret = (Type == other.Type) && (Date == other.Date);

			return ret;
		}

		/// <summary>
		/// Indicates whether the forward date is valid (has a type and a date set).
		/// </summary>
		public bool IsValid
		{
			get
			{
				return Type != ForwardDateType.None && Date != DateTime.MinValue;
			}
		}

		#region ToString methods
		/// <summary>
		/// Converts the value of the current ForwardDate object to its equivalent string representation.
		/// </summary>
		/// <returns>String representation of the value of this instance of DateTime.</returns>
		public override string ToString()
		{
			// Only the date is printed, in the current culture; the type is not shown.
			return Date.ToString();
		}

		/// <summary>
		/// Converts the value of the current ForwardDate object to its equivalent string representation using the specified culture-specific format information.
		/// </summary>
		/// <param name="provider">An IFormatProvider interface implementation that supplies culture-specific formatting information.</param>
		/// <returns>String representation of the value of this instance of DateTime as specified by provider.</returns>
		public string ToString(IFormatProvider provider)
		{
			return Date.ToString(provider);
		}
		#endregion // ToString methods
	}
}
