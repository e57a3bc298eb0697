using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Helpers for comparing, clamping and rounding numbers.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// True when a and b are at most maxUlps representable doubles apart; for example 1.0 and
        /// the next double above it differ by 1. NaN equals nothing; infinities only themselves.
        /// </summary>
        public static bool AlmostEqual2(double a, double b, int maxUlps = 2)
        {
            if (maxUlps < 0)
                throw new ArgumentOutOfRangeException("maxUlps", "Parameter must be non-negative");

            if (double.IsNaN(a) || double.IsNaN(b))
                return false;

            if (double.IsInfinity(a) || double.IsInfinity(b))
                return a == b;

            // Map the bits so that the doubles are ordered as two's-complement longs (-0.0 becomes 0).
            long aInt = BitConverter.DoubleToInt64Bits(a);
            if (aInt < 0)
                aInt = long.MinValue - aInt;
            long bInt = BitConverter.DoubleToInt64Bits(b);
            if (bInt < 0)
                bInt = long.MinValue - bInt;

            long ulps = aInt - bInt;
            if (ulps == long.MinValue)
                return false;
            return Math.Abs(ulps) <= maxUlps;
        }

        /// <summary>
        /// Meant for comparing old and new values in property setters: two NaNs count as the same,
        /// a NaN and a number as different.
        /// </summary>
        public static bool DoublesDiffer(double v1, double v2)
        {
            return v1 != v2 && !(double.IsNaN(v1) && double.IsNaN(v2));
        }

        /// <summary>
        /// Like <see cref="DoublesDiffer(double, double)"/> for the values rounded to
        /// <paramref name="decimals"/> decimals.
        /// </summary>
        public static bool DoublesDiffer(double v1, double v2, int decimals)
        {
            return DoublesDiffer(Math.Round(v1, decimals), Math.Round(v2, decimals));
        }

        /// <summary>
        /// <paramref name="value"/> limited to the range from <paramref name="min"/> to <paramref name="max"/>.
        /// </summary>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }

        /// <summary>
        /// Rounds down to 3 decimals, e.g. 1.23456 gives 1.234.
        /// </summary>
        public static double Floor3(double value)
        {
            // The product is rounded first so that 1.001 * 1000 = 1000.9999999999999 stays 1001.
            return Math.Floor(Math.Round(value * 1000, 6)) / 1000;
        }

        /// <summary>
        /// The number of decimals <paramref name="value"/> is written with, e.g. 3 for 0.005 and 0 for 25.
        /// </summary>
        public static int NumberOfDecmalPlaces(double value)
        {
            decimal normalized = (decimal)value / 1.000000000000000000000000000000000m;
            return (decimal.GetBits(normalized)[3] >> 16) & 0xFF;
        }

        /// <summary>
        /// The sum of the values that are numbers; NaN when none is.
        /// </summary>
        public static double Sum(params double[] values)
        {
            double sum = 0;
            bool any = false;
            foreach (double value in values)
            {
                if (double.IsNaN(value))
                    continue;
                sum += value;
                any = true;
            }
            return any ? sum : double.NaN;
        }
    }
}
