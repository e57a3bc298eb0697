/*
 * Helpers for the algorithmic order modules. GetString maps each listed strategy type to its
 * localized display string. AreEqual is a double extension method that treats two NaN values, or
 * two infinite values, as equal, and otherwise compares the difference against double.Epsilon.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Utility class for Algorithmic Orders modules.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Get a textual representation of the <param id="type"/> parameter.
        /// </summary>
        /// <param id="type">the algorithmic order strategy type</param>
        /// <returns>a localized string</returns>
        public static string GetString(AlgorithmicOrderStrategyType type)
        {
            switch (type)
            {
                // The position of default among the cases does not matter in a C# switch. Any type
                // not listed below returns an empty string, never null.
                default:
                    return "";

                // Each case returns a resource string, so the text follows the UI culture in
                // effect when the string is read.
                case AlgorithmicOrderStrategyType.Nordic_Mid_DK:
                    return Strings.AlgorithmicOrderNordicMidDK;

                case AlgorithmicOrderStrategyType.IS_Asia:
                    return Strings.AlgorithmicOrderISAsia;

                case AlgorithmicOrderStrategyType.IS_EU:
                    return Strings.AlgorithmicOrderISEU;

                case AlgorithmicOrderStrategyType.IS_US:
                    return Strings.AlgorithmicOrderISUS;

                case AlgorithmicOrderStrategyType.Reload_Asia:
                    return Strings.AlgorithmicOrderReloadAsia;

                case AlgorithmicOrderStrategyType.Reload_EU:
                    return Strings.AlgorithmicOrderReloadEU;

                case AlgorithmicOrderStrategyType.Smart_Dark_Asia:
                    return Strings.AlgorithmicOrderSmartDarkAsia;

                case AlgorithmicOrderStrategyType.Smart_Dark_EU_US:
                    return Strings.AlgorithmicOrderSmartDarkEUUS;

                case AlgorithmicOrderStrategyType.VWAP_Asia:
                    return Strings.AlgorithmicOrderVWAPAsia;

                case AlgorithmicOrderStrategyType.VWAP_EU:
                    return Strings.AlgorithmicOrderVWAPEU;

                case AlgorithmicOrderStrategyType.VWAP_US:
                    return Strings.AlgorithmicOrderVWAPUS;

                case AlgorithmicOrderStrategyType.With_Volume_Asia:
                    return Strings.AlgorithmicOrderWithVolumeAsia;

                case AlgorithmicOrderStrategyType.With_Volume_EU:
                    return Strings.AlgorithmicOrderWithVolumeEU;

                case AlgorithmicOrderStrategyType.With_Volume_US:
                    return Strings.AlgorithmicOrderWithVolumeUS;

                case AlgorithmicOrderStrategyType.Work_And_Pounce:
                    return Strings.AlgorithmicOrderWorkAndPounce;
            }
        }

        /// <summary>
        /// Checks whether 2 doubles are equal in an epsilon bound.
        /// </summary>
        /// <param id="a">the first value</param>
        /// <param id="b">the second value</param>
        /// <returns>true, if the values are equal, false otherwise.</returns>
        public static bool AreEqual(this double a, double b)
        {
            // Because && binds tighter than ||, this reads as (both NaN) or (both infinite). It
            // must come first: infinity minus infinity is NaN, so the difference test below would
            // return false for two infinities.
            if(double.IsNaN(a) && double.IsNaN(b) || double.IsInfinity(a) && double.IsInfinity(b))
            {
                return true;
            }
            else
            {
                // When only one argument is NaN, the difference is NaN and the comparison returns
                // false. double.Epsilon is the smallest positive double, so 1.0 compared with 1.0
                // passes, and values pass otherwise only when their difference is no larger than
                // that subnormal amount.
                return Math.Abs(a-b) <= double.Epsilon;
            }
        }
    }
}
