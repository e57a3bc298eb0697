using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Response on Exchange rate change building.
    /// </summary>
    [Flags]
    public enum PriceFormatFlags
    {
        /// <summary>
        /// The composite members are plain ORs: 768 = 256|512 and 12288 = 4096|8192.
        /// </summary>
        None = 0,

        /// <summary>
        /// In case of valid number for last/fractional digit mod 10 in 1/2 4/4 8/8 series.
        /// </summary>
        AdjustFractions = 1,

        /// <summary>
        /// Adds /00 or /000 when fraction is 0.
        /// </summary>
        IncludeZeroFractions = 1 << 1,

        /// <summary>
        /// Makes a pre-check for Futures & Options and swaps to [fraction].[half-fraction]
        /// <example>"66 5/8" with <see cref="AdjustFractions"/> + <see cref="SpecialFutures"/>
        /// results in  "66.32" </example>
        /// </summary>
        SpecialFutures = 1 << 2,

        /// <summary>
        /// Bit 3. Bit 11 is not used, which puts DeciPipsFraction at 4096.
        /// </summary>
        Percentage = 1 << 3,

        /// <summary>
        /// Forces numbers to be formatted as a decipip. The parameter fractionalDigits is ignored in this mode. 
        /// </summary>
        DeciPipsDigit = 1 << 8,

        /// <summary>
        /// In combination with DECIPIPS_DIGIT separates the digit from the fraction by a space.
        /// </summary>
        DeciPipsSpaceSeparator = 1 << 9,

        /// <summary>
        /// In combination with DECIPIPS_DIGIT separates the digit from the fraction by a decimal separator.
        /// </summary>
        DeciPipsDecimalSeparator = 1 << 10,

        /// <summary>
        /// In combination with DECIPIPS_DIGIT: If both components are zero the fill the deci pips with four spaces.
        /// </summary>
        DeciPipsFraction = 1 << 12,

        /// <summary>
        /// In combination with DECIPIPS_DIGIT: If both components are zero the fill the deci pips with four spaces.
        /// </summary>
        DeciPipsSpaceForZero = 1 << 13,

        /// <summary>
        /// The same as the combined flag <see cref="DeciPipsFraction"/> | <see cref="DeciPipsSpaceForZero"/>.
        /// </summary>
        DeciPipsFractionOrSpace = 12288, // DECIPIPS_FRACTION | DECIPIPS_SPACE_FOR_ZERO

        /// <summary>
        /// The same as the combined flag <see cref="DeciPipsDigit"/> | <see cref="DeciPipsSpaceSeparator"/>.
        /// </summary>
        DeciPipsDigitWithSpaceSeparator = 768, // DECIPIPS_DIGIT | DECIPIPS_SPACE_SEPARATOR

        /// <summary>
        /// The same as the combined flag <see cref="DeciPipsDigit"/> | <see cref="DeciPipsDecimalSeparator"/>.
        /// </summary>
        DeciPipsDigitWithDecimalSeparator = DeciPipsDigit | DeciPipsDecimalSeparator,

        /// <summary>
        /// Last digit not rounded, instead 8th step of next best digit i.e 1 1/8 => 1 1/9*. Incompatible with <c>ADJUST_FRACTION</c>
        /// </summary>
        NoRounding = 1 << 24,
   
        /// <summary>
        /// Forces (in combination with <c>NO_ROUNDING</c>) formatting of price to its full precision, by adjusting the number of digits after the decimal point.
        /// </summary>
        FullPrecision = 1 << 25,

        /// <summary>
        /// Forces (in combination with <c>FULL_PRECISION</c>) formatting of price to a minimum of &lt;defined precision&gt;,
        /// by adjusting the number of digits after the decimal point.
        /// </summary>
        /// <remarks>Prints a minimal precision of "&lt;number of decimals&gt;" e.g. 3 (ignores trailing 0).</remarks>
        FullPrecisionWithMinimum = 1 << 26,

        // Further members the callers use.
        AllowDeciPips = 1 << 4,
        Custom2 = 1 << 5,
        Default = None,
        EmptyValueForZero = 1 << 6,
        FractionForLastDigit = 1 << 7,
        FuturesFraction = 1 << 11,
        FuturesPrice = 1 << 14,
        InsufficientPrecision = 1 << 15,
        MarketOrder = 1 << 16,
        NoColumnSeparator = 1 << 17,
        NoDecimalRounding = NoRounding,
        NoOptions = 1 << 18,
        OptionsInPoints = 1 << 19,
        Per100 = 1 << 20,
        ReducedPartRightAlign = 1 << 21,
        ShowPips = 1 << 22,
        Truncated = 1 << 23,
        Unpriced = 1 << 27,
        WithDeciPips = 1 << 28,
    }
}
