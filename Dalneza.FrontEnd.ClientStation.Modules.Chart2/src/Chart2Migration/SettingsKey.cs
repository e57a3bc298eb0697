/*
 * Holds the string keys under which chart and indicator settings are named, as constants.
 * Top-level keys cover shared properties such as colours, axes, gridlines, periods and view
 * options. Each nested class gives indicator-specific names to its keys, and many of these reuse
 * text already used elsewhere. Because several constants in different classes hold the same text,
 * a key's text alone does not show which constant produced it.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration
{
    /// <summary>
    /// Every member is a const string, so its value is compiled into each assembly that uses it.
    /// Changing a value here reaches another assembly only after that assembly is rebuilt.
    /// </summary>
    public static class SettingsKey
    {
        public const string Abbreviation = "_abbreviation";
        public const string AxisBackground = "_axisBg";
        public const string AxisTextColor = "_axisTextColor";
        public const string AxisLineColor = "_axisLineColor";
        public const string ChartDisplayData = "_chartDisplayData";
        public const string ChartType = "_chartType";
        public const string DashStyle = "_dashStyle";
        public const string Description = "_description";
        public const string GridlineLineColor = "_gridColor";
        public const string GridlineLineWeight = "_gridWeight";
        public const string GridlineLineStyle = "_typeLine";
        public const string InstrumentMarketType = "_instrumentMarketType";
        public const string IsEnabled = "_isEnabled";
        public const string ParentInfo = "_parentInfo";
        public const string Symbol = "_symbol";
        public const string TimeScale = "_timeScale";
        /// <summary>
        /// The View_ keys have no leading underscore, and their text is spelled exactly like the
        /// constant's name. All other keys start with an underscore.
        /// </summary>
        public const string View_FreeFormCrosshairs = "View_FreeFormCrosshairs";
        public const string View_GridLineStyle = "View_GridLineStyle";
        public const string View_LogarithmicPrices = "View_LogarithmicPrices";
        public const string View_ShowOpenOrders = "View_ShowOpenOrders";
        public const string View_ShowTrades = "View_ShowTrades";
        public const string View_StaticInformation = "View_StaticInformation";
        public const string Weight = "_weight";
        public const string Color = "_color";
        public const string MainColor = "_mainColor";
        public const string FirstLineColor = "_firstLineColor";
        public const string SecondLineColor = "_secondLineColor";
        public const string ThirdLineColor = "_thirdLineColor";
        public const string FourthLineColor = "_fourthLineColor";
        public const string FifthLineColor = "_fifthLineColor";
        public const string DownOutlineColor = "_downOutlineColor";
        public const string DownShadowColor = "_downShadowColor";
        public const string UpOutlineColor = "_upOutlineColor";
        public const string UpShadowColor = "_upShadowColor";
        public const string BackgroundColor = "_backColor";
        public const string Level = "_level";
        public const string LineColor = "_lineColor";
        /// <summary>
        /// CPI.Period, DSSBL.Period, ENV.Period, KAMA.Period, RMI.Period and UOS.SecondPeriod all
        /// hold this same "_period" text, so each of them names the same key as this constant.
        /// </summary>
        public const string Period = "_period";
        public const string Offset = "_offset";

        // - - - With Options
        // ADX
        public static class ADX
        {
            public const string AdxLineColor = "_adxLineColor";
        }

        // Bollinger Bands
        public static class BOLL
        {
            public const string Average = "_average";
            public const string Deviation = "_deviation";
        }

        // Choppiness Index
        public static class CPI
        {
            /// <summary>
            /// The fast and slow period texts here are also used by KAMA, DSMA, POSC, RAVI, STOCF,
            /// STOCS and UOS, each time under that class's own property names.
            /// </summary>
            public const string Period = "_period";
            public const string FastPeriod = "_fastPeriod";
            public const string SlowPeriod = "_slowPeriod";
        }

        // Directional Movement Indicator
        public static class DMI
        {
            public const string PdiLineColor = "_pdiLineColor";
            public const string MdiLineColor = "_mdiLineColor";
        }

        // Double Exponential Moving Average
        public static class DSMA
        {
            /// <summary>
            /// ShortPeriod holds "_slowPeriod" and LongPeriod holds "_fastPeriod", and POSC and
            /// RAVI pair their keys the same way. A key built from the property name would
            /// therefore not match the stored text, so lookups must use these constants.
            /// </summary>
            public const string ShortPeriod = "_slowPeriod";
            public const string LongPeriod = "_fastPeriod";
        }

        // Double Exponentially Smoothed Velocity Bandwidth Leading
        public static class DSSBL
        {
            public const string Period = "_period";
            /// <summary>
            /// DSSBL has two smoothing-factor keys, "_firstSf" and "_secondSf", while DSSBR uses a
            /// single "_sf". None of these three keys overlap.
            /// </summary>
            public const string FirstSmoothingFactor = "_firstSf";
            public const string SecondSmoothingFactor = "_secondSf";
        }

        // Double Exponentially Smoothed Velocity Bandwidth Range
        public static class DSSBR
        {
            public const string Period = "_period";
            public const string SmoothingFactor = "_sf";
        }

        // Exponential Moving Average (Classic)
        public static class EMA
        {
            public const string SmoothingFactor = "_smoothingFactor";
        }

        // Envelope
        public static class ENV
        {
            public const string Period = "_period";
            /// <summary>
            /// ENV.ShiftPercent and RMI.Shift hold the same "_shift" text.
            /// </summary>
            public const string ShiftPercent = "_shift";
        }

        // Ichimoku Kinko Hyou
        public static class IKH
        {
            /// <summary>
            /// The key texts of the four Ichimoku periods do not follow their property names, so
            /// code must refer to these constants rather than rebuild the strings.
            /// </summary>
            public const string KijunPeriod = "_termT";
            public const string TenkanPeriod = "_termK";
            public const string SenkouBPeriod = "_termS";
            public const string ChikouPeriod = "_termC";
        }

        // Kaufman's Adaptive Moving Average
        public static class KAMA
        {
            public const string Period = "_period";
            public const string FastPeriod = "_fastPeriod";
            public const string SlowPeriod = "_slowPeriod";
        }

        // Kaufman's Moving Adaptive Moving Average
        public static class KMAMA
        {
            public const string FirstPeriod = "_firstPeriod";
            public const string SecondPeriod = "_secondPeriod";
        }

        // Moving Average Convergence/Divergence (MACD)
        public static class MACD
        {
            /// <summary>
            /// MACD stores "_longValue" and "_shortValue", which are different keys from OSC's
            /// "_longPeriod" and "_shortPeriod".
            /// </summary>
            public const string LongPeriod = "_longValue";
            public const string ShortPeriod = "_shortValue";
            public const string TriggerPeriod = "_trigger";
            public const string IsPercentMode = "_isPercentMode";
        }

        // Oscillators
        public static class OSC
        {
            public const string LongPeriod = "_longPeriod";
            public const string ShortPeriod = "_shortPeriod";
        }

        //Pivot
        public static class PIV
        {
            /// <summary>
            /// "_timescale" differs from SettingsKey.TimeScale ("_timeScale") only in letter case.
            /// The two are treated as the same key only where comparison ignores case.
            /// </summary>
            public const string PivotTimescale = "_timescale";
        }

        // Price Oscillator (POSC)
        public static class POSC
        {
            public const string LongPeriod = "_fastPeriod";
            public const string ShortPeriod = "_slowPeriod";
        }

        // Parabolic SAR
        public static class PSAR
        {
            /// <summary>
            /// AccelerationFactor is stored under "_startFactor", not under a name built from the
            /// property.
            /// </summary>
            public const string AccelerationFactor = "_startFactor";
            public const string AccelerationStep = "_accelerationStep";
            public const string AccelerationLimit = "_accelerationLimit";
        }

        // Range Action Verification Index
        public static class RAVI
        {
            public const string LongPeriod = "_fastPeriod";
            public const string ShortPeriod = "_slowPeriod";
        }

        // Relative Momentum Index
        public static class RMI
        {
            public const string Period = "_period";
            public const string Shift = "_shift";
        }

        // Relative Oscillator Strength
        public static class ROS
        {
            public const string RatioPeriod = "_ratioPeriod";
        }

        // Relative Strength Index (RSI)
        public static class RSI
        {
            public const string IsWilder = "_isWilder";
        }

        // SuperTrend
        public static class STB
        {
            public const string SMAPeriod = "_maPeriod";
            public const string ATRPeriod = "_atrPeriod";
            public const string Coefficient = "_cf";
        }

        // Stochastic (Fast)
        public static class STOCF
        {
            /// <summary>
            /// Here PercentK maps to "_slowPeriod", but in STOCS PercentK maps to
            /// "_observationPeriod". The same property name therefore names different keys in the
            /// two Stochastic classes.
            /// </summary>
            public const string PercentK = "_slowPeriod";
            public const string PercentD = "_fastPeriod";
        }

        // Stochastic (Slow)
        public static class STOCS
        {
            public const string PercentK = "_observationPeriod";
            public const string KPeriodSlowing = "_slowPeriod";
            public const string PercentD = "_fastPeriod";
        }

        // Triple Exponential Moving Average (TRIX)
        public static class TRIX
        {
            public const string SmoothingFactor = "_smoothingFactor";
        }

        // Ultimate Oscillator
        public static class UOS
        {
            /// <summary>
            /// The three periods map, in order, to the slow, plain and fast period keys.
            /// </summary>
            public const string FirstPeriod = "_slowPeriod";
            public const string SecondPeriod = "_period";
            public const string ThirdPeriod = "_fastPeriod";
        }
    }
}
