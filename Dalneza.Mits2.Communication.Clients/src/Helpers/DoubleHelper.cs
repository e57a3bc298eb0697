/*
 * Compares two doubles within a fixed absolute tolerance, as an extension method.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Helpers
{
    public static class DoubleHelper
    {
        public static bool EqualsWithEpsilon(this double op1, double op2)
        {
            // The tolerance is absolute, so large values rarely match, and any NaN operand yields
            // false.
            return Math.Abs(op1 - op2) < epsilon;
        }
        private static double epsilon = 0.000000000000001;
    }
}
