using Dalneza.Mits2.Communication.Clients;
using System;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Utility functions that aid rounding.
	/// </summary>
	public static class Rounding
	{

		/// <summary>
		/// The maximum ULP differenz that are considered rounding errors
		/// </summary>
		public const int RoundingUlps = 2;

		/// <summary>
		/// The maximum ULP differenz that are considered equal
		/// </summary>
		public const int EqualsUlps = 10;

		/// <summary>
		/// The max val which supports decimal rounding
		/// </summary>
		private const double MaxValueWithDecimals = 1E16;


		/// <summary>
		/// Rounds to the nearest integer away from zero midpoint.
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>rounded value</returns>
		public static double Round(double value)
		{
			// Midpoints round away from zero rather than to even: 2.5 becomes 3 and -2.5 becomes
			// -3.
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Rounds the passed <paramref name="value"/> to decimals away from zero midpoint.
		/// </summary>
		/// <param name="value">double value to round</param>
		/// <param name="decimals">number of decimals: 0 to 15</param>
		/// <returns>rounded value</returns>
		public static double RoundToDecimals(double value, int decimals)
		{
			// infinite or NaN values can't be rounded
			if (double.IsNaN(value) || double.IsInfinity(value))
				return value;

			// valid decimals?
			if (decimals < 0)
				throw new ArgumentOutOfRangeException("decimals", decimals, "Value must be positive");

			// Zero decimals means rounding to a whole number, which skips the scaling step.
			if (decimals == 0)
				return Round(value);

			// Past 15 decimals, or for values above 1E16, multiplying by the power of ten would
			// lose precision, so the value is returned unrounded.
			if (decimals > 15 || Math.Abs(value) > MaxValueWithDecimals)
				return value;

			double divOffset = Math.Pow(10, decimals); // get the offset

			// Example: 1.2345 with 2 decimals is scaled by 100 to 123.45, rounded to 123, and
			// divided back to 1.23.
			return Round(value * divOffset) / divOffset;
		}

		/// <summary>
		/// Rounds to fractions i.e divide value by denominator, round and divides value by denominator again.
		/// </summary>
		/// <param name="value">value to round</param>
		/// <param name="denominator">rounding denominator</param>
		/// <returns>rounded to fractions value</returns>
		public static double RoundFractions(double value, int denominator)
		{
			// The cast to int overflows when value multiplied by the denominator goes beyond the
			// int range. Example: 0.3 with denominator 8 gives 2.4, which rounds to 2, so the
			// result is 0.25.
			return RoundToDecimals((int)Round(value * denominator) / (double)denominator, 15);
		}

		/// <summary>
		/// Rounds the price to a valid value (TickSize) based on InstrumentData.GetTickSize.
		/// </summary>
		/// <param name="value">value to round</param>
		/// <param name="instrument">instrumentData</param>
		/// <returns>Double rounded by TickSize or the original value if the <see cref="InstrumentData"/> object is null</returns>
		public static double RoundPriceToTickSize(double value, InstrumentData instrument)
		{
			if (instrument == null)
				return value;
			// The tick size is looked up for the value itself, so different price levels can use
			// different steps.
			var tickSize = instrument.GetTickSize(value);
			return RoundPriceToTickSize(value, tickSize);
		}

		/// <summary>
		/// Returns the rounded value by the tick size using midpoint rounding away from zero.
		/// </summary>
		/// <param name="value">The value to round</param>
		/// <param name="tickSize">The tick size</param>
		/// <returns>The rounded value or the original value if either <paramref name="value"/> is NaN/infinity or tick size is &lt;= 0</returns>
		public static double RoundPriceToTickSize(double value, double tickSize)
		{
			// if the value is infinite, NaN or the tick size is not greater than 0 we can't round
			if (double.IsNaN(value) || double.IsInfinity(value) || tickSize <= 0)
			{
				return value;
			}

			// Example: 18.203 with a tick of 0.005 gives 3640.6, which rounds to 3641 and becomes
			// 18.205.
			value = Math.Round(value / tickSize, MidpointRounding.AwayFromZero) * tickSize;
			// Some prices are <1, so e.g. (18.20 / 0.005) * 0.005 = 18.200000000000003 so we need to "rid" ourself of that
			int decimals = MathHelper.NumberOfDecmalPlaces(tickSize);
			// Rounding to the number of decimals in the tick size removes floating-point noise
			// such as 18.200000000000003.
			return RoundToDecimals(value, decimals);
		}

		/// <summary>Returns the rounded value by the tick size using given rounding type.</summary>
		/// <param name="value">The value to round.</param>
		/// <param name="tickSize">The tick size.</param>
		/// <param name="roundingType">The value's rounding type.</param>
		/// <returns>The rounded value or the original value if value is Nan, infinity or tickSize is less than or equal to 0 (zero).</returns>
		public static double RoundPriceToTickSize(double value, double tickSize, RoundingType roundingType)
		{
			if (double.IsNaN(value) || double.IsInfinity(value) || tickSize <= 0)
			{
				return value;
			}

			value = SnapToWhole(value / tickSize);
			// Any rounding type other than Up rounds down, toward negative infinity. Example:
			// 18.203 with a tick of 0.005 rounds down to 18.2.
			value = (roundingType == RoundingType.Up ? Math.Ceiling(value) : Math.Floor(value)) * tickSize;

			int decimals = MathHelper.NumberOfDecmalPlaces(tickSize);
			return RoundToDecimals(value, decimals);
		}

		/// <summary>
		/// Returns the nearest whole number if <paramref name="value"/> lies within <see cref="RoundingUlps"/> of it, else the value itself.
		/// </summary>
		private static double SnapToWhole(double value)
		{
			double nearest = Math.Round(value);
			long diff = BitConverter.DoubleToInt64Bits(value) - BitConverter.DoubleToInt64Bits(nearest);
			return Math.Abs(diff) <= RoundingUlps ? nearest : value;
		}
	}
}
