/*
 * Parses user-typed amounts and prices from strings into doubles, following the number format of a
 * given culture or, when none is given, the current culture. Amount parsing trims the text and
 * hands it to AmountParser, then replaces negative results with zero. Price parsing picks a path
 * from the decimals count and the format flags: plain decimal numbers, futures-style
 * whole'fraction notation, or ordinary fractions written as "3 1/4" or "3½". The private helpers
 * strip a leading group separator and find where a fraction begins; the last two only serve the
 * fraction path.
 */
using System;
using System.Globalization;
using Dalneza.FrontEnd.ClientStation.Controls.Amount;
namespace Dalneza.FrontEnd.ClientStation
{
    public static class Parsing
    {
        const NumberStyles PriceNumberStyle = NumberStyles.Number;
        /// <summary>
        /// Bit mask over PriceFormatFlags: if any of these bits is set, the decimal path (decimals
        /// &gt;= 0) refuses the input.
        /// </summary>
        const PriceFormatFlags NonDecimalFormatFlags = (PriceFormatFlags)0x1600;
        /// <summary>
        /// Shorthand for the culture-aware overload below, with a null culture so the current
        /// culture is used.
        /// </summary>
        public static bool TryParseAmount(string s, out double result)
        {
            return TryParseAmount(null, s, out result);
        }
        /// <summary>
        /// Пытается преобразовать строковое представление суммы в ее числовой эквивалент.
        /// </summary>
        /// <param name="culture">Информация о региональных параметрах в контексте которых будет выполняться преобразование.
        /// Если NULL, то используется <see cref="CultureInfo.CurrentCulture">CultureInfo.CurrentCulture</see>.</param>
        /// <param name="s">Cтроковое представление суммы. NULL или пустая строка дают значение 0.</param>
        /// <param name="result">Полученное значение в случае успешного выполнения. Если операция не может быть выполнена,
        /// данному параметру присваивается значение 0, true: успешно, false: не успешно.</param>
        /// <returns>TRUE - если <paramref name="s"/> было успешно преобразовано, иначе FALSE</returns>
        public static bool TryParseAmount(CultureInfo culture, string s, out double result)
        {
            try
            {
                // A null culture falls back to the current culture, so NumberFormat is always
                // available below.
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;
                if (String.IsNullOrEmpty(s))
                {
                    result = 0;
                    return true;
                }
                // Outer whitespace is removed, then a single leading group separator, then every
                // ASCII space inside, so "1 000" reaches the parser as "1000".
                s = s.Trim();
                s = TrimLeadingNumberGroupSeparator(culture, s);
                s = s.Replace(" ", "");
                // Only a decimal point, thousands separators and a leading sign are allowed; a
                // currency symbol or exponent makes parsing fail, with result 0.
                if (!AmountParser.TryParse(
                    s, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, culture, out result))
                {
                    result = 0;
                    return false;
                }
                // A negative amount counts as a successful parse of zero, so callers never see a
                // negative amount.
                if (result < 0)
                {
                    result = 0;
                    return true;
                }
                return true;
            }
            catch (ArgumentException)
            {
                result = 0;
                return false;
            }
            catch (FormatException)
            {
                result = 0;
                return false;
            }
            catch (OverflowException)
            {
                result = 0;
                return false;
            }
        }
        /// <summary>
        /// Пытается преобразовать <see cref="String">строковое</see> представление цены в ее числовой эквивалент типа <see cref="double"/>.
        /// </summary>
        /// <param name="s">Строковое представление цены.</param>
        /// <param name="decimals">Дополнительный формат числа. <see cref="Level1Definition.Decimals" /></param>
        /// <param name="displayDecimals">Дополнительный формат числа. <see cref="Level1Definition.DisplayDecimals" /></param>
        /// <param name="formatFlags">Дополнительный формат числа. <see cref="Level1Definition.FormatFlags" /></param>
        /// <param name="tickSize">Дополнительный формат числа. <see cref="Level1Definition.TickSize" /></param>
        /// <param name="culture">Информация о региональных параметрах в контексте которых будет выполняться преобразование.
        /// Если NULL, то используется <see cref="CultureInfo.CurrentCulture">CultureInfo.CurrentCulture</see>.
        /// </param>
        /// <param name="result">Выходной параметр, которому будет присвоено полученное значение.
        /// В случае если преобразование не увенчалось успехом, он будет содержать NaN.</param>
        /// <returns>TRUE - если <paramref name="s"/> было успешно преобразовано, иначе FALSE</returns>
        public static bool TryParsePrice(string s, int decimals, int displayDecimals,
            PriceFormatFlags formatFlags, double tickSize, CultureInfo culture, out double result)
        {
            // NaN is the failure value; the branches below set the real result and the end of the
            // method resets it to NaN when parsing fails.
            result = double.NaN;

            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            s = s.Trim(); // здесь удаляем пробелы по краям.
            s = TrimLeadingNumberGroupSeparator(culture, s);
            if (String.IsNullOrEmpty(s))
            {
                result = 0;
                return false;
            }
            // A lone minus sign stands for an empty order price and is accepted as 0.
            if (s == "-") //NOTE: для случая когда у заказа пустая цена: StopOrder, TrailOrder #14814, 24842, #14722
            {
                result = 0;
                return true;
            }
            bool parsed = true;
            try
            {
                if (decimals >= 0)
                {
                    // Decimal input is rejected outright when any bit of NonDecimalFormatFlags is
                    // set.
                    if ((formatFlags & NonDecimalFormatFlags) == 0)
                    {
                        /***
                         ***** Десятичное представление
                         ***/
                        double resultDouble = double.Parse(s, NumberStyles.Number, culture);
                        // With Unpriced set, rounding keeps one more decimal place, e.g. decimals
                        // 2 rounds to 3 places.
                        bool hasUnpriced = (formatFlags & PriceFormatFlags.Unpriced) != 0; //прибавляем при округлении один знак
                        result = resultDouble;
                        if ((formatFlags & PriceFormatFlags.NoDecimalRounding) == 0)
                        {
                            double roundedResult;
                            // A positive tick size takes priority over the decimals count as the
                            // rounding step.
                            if (tickSize > 0)
                                roundedResult = Rounding.RoundPriceToTickSize(resultDouble, tickSize);
                            else
                                roundedResult = Rounding.RoundToDecimals(resultDouble, decimals + (hasUnpriced ? 1 : 0));
                            // If the rounded value is almost equal to the typed value, the typed
                            // value is kept, so rounding only changes input that differs
                            // noticeably.
                            if (MathHelper.AlmostEqual2(roundedResult, resultDouble, 2))
                                result = resultDouble;
                            else
                                result = roundedResult;
                        }
                    }
                    else
                        parsed = false;
                }
                else
                {
                    /***
                     ***** Дробное представление
                     ***/
                    decimals = Math.Min(8, Math.Abs(decimals));
                    // A negative decimals value selects the fraction format: its absolute value,
                    // capped at 8, is a power of two giving the denominator.
                    if ((formatFlags & PriceFormatFlags.FuturesFraction) != 0)
                    {
                        // Futures fractions keep their own display precision, clamped to 2..8; for
                        // example displayDecimals -3 gives 3 and a display denominator of 8.
                        displayDecimals = Math.Max(2, Math.Min(8, Math.Abs(displayDecimals)));
                    }
                    else
                    {
                        displayDecimals = decimals;
                    }
                    // displayDivider is the denominator the typed fraction digits are read
                    // against; divider is the finer denominator used for rounding, e.g. decimals
                    // -5 gives 32.
                    int displayDivider = (int)(1 << displayDecimals);
                    int divider = (int)(1 << decimals);

                    if ((formatFlags & PriceFormatFlags.FuturesFraction) != 0) // это из TT '1-2
                    {
                        char specialSeparator = Formatting.GetSpecialFuturesSeparator(displayDivider, culture);//'
                        int fractionSeparatorPos = s.IndexOf(specialSeparator);
                        // When the separator char equals the culture's sign char, a separator at
                        // position 0 is only the sign, so the next occurrence is used instead:
                        // with "-" as separator and 8ths, "-5-3" splits after "-5".
                        if (fractionSeparatorPos == 0
                            && (string.CompareOrdinal(specialSeparator.ToString(culture), culture.NumberFormat.NegativeSign) == 0
                                || string.CompareOrdinal(specialSeparator.ToString(culture), culture.NumberFormat.PositiveSign) == 0))
                        {
                            if (s.IndexOf(specialSeparator, 1) != -1)
                                fractionSeparatorPos = s.IndexOf(specialSeparator, 1);//-'6
                        }
                        if (fractionSeparatorPos != -1)
                        {
                            bool hasNeg = false;
                            string largeDigitString = s.Substring(0, fractionSeparatorPos).Trim();
                            if (largeDigitString.Length > 0)
                            {
                                // The sign is noted from the text because "-0" parses to 0 and
                                // would otherwise lose its minus.
                                hasNeg = largeDigitString.StartsWith(culture.NumberFormat.NegativeSign); // //-'6// -'5// //-'7.625
                                result = Int32.Parse(largeDigitString, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, culture);
                            }
                            else
                                result = 0d;
                            if (fractionSeparatorPos + 1 < s.Length)
                            {
                                // The fraction digits are parsed as a double so values like
                                // "7.625" are accepted, then divided by displayDivider.
                                double fractDigit = Double.Parse(s.Substring(fractionSeparatorPos + 1, s.Length - 1 - fractionSeparatorPos).Trim(), culture);
                                // The fraction must be below one whole unit: with displayDivider
                                // 8, "5'7" gives 5.875 but "5'8" fails.
                                if (fractDigit < displayDivider)
                                {
                                    // The fraction follows the sign of the whole part, so "-5-3"
                                    // in 8ths gives -5 - 3/8 = -5.375.
                                    result = result + (result >= 0 ? fractDigit / displayDivider : -fractDigit / displayDivider);
                                }
                                else
                                {
                                    parsed = false;
                                    result = double.NaN;
                                }
                            }
                            // Restores the sign lost for a zero whole part: "-0" and 6 in 8ths
                            // gives 0.75, then -0.75.
                            if (hasNeg && result > 0)
                                result = -result;
                        }
                        else
                        {
                            // Without the separator the text is parsed as a plain decimal number
                            // and only rounded to the fraction grid below.
                            result = double.Parse(s, NumberStyles.Number, culture);
                        }
                    }
                    else
                    {
                        // Non-futures fractions: the returned index marks the start of the
                        // fraction text, e.g. 1 for "3 1/4" and 0 for "1/4".
                        int fractionSeparatorPos = FindFractionalPart(s);
                        if (fractionSeparatorPos != -1 && fractionSeparatorPos < s.Length) // known vulgar fraction in string
                        {
                            string largeDigitString = s.Substring(0, fractionSeparatorPos).Trim();
                            // The whole part allows thousands separators but no sign; an empty
                            // whole part, as in "1/4", counts as 0.
                            result = largeDigitString.Length > 0 ?
                                 Double.Parse(largeDigitString, NumberStyles.AllowThousands, culture) : 0d;

                            string fractDigitsString = s.Substring(fractionSeparatorPos).Trim();

                            // A single vulgar fraction char adds its Unicode numeric value, so
                            // "3½" gives 3.5.
                            if (fractDigitsString.Length == 1 && IsVulgarFraction(fractDigitsString[0]))
                            {
                                result += Char.GetNumericValue(fractDigitsString[0]);
                            }
                            else
                            {
                                int divisionCharPos = fractDigitsString.IndexOfAny(s_divisionChars);
                                if (divisionCharPos != -1 && divisionCharPos < fractDigitsString.Length) // known division char in string
                                {
                                    string numeratorString = fractDigitsString.Substring(0, divisionCharPos).Trim();
                                    string denominatorString = fractDigitsString.Substring(divisionCharPos + 1).Trim();
                                    // Numerator and denominator are parsed as integers with the
                                    // current culture, not the culture argument.
                                    double numerator = Int32.Parse(numeratorString);
                                    double denominator = Int32.Parse(denominatorString);
                                    // Only proper fractions are accepted: "3 1/4" gives 3.25,
                                    // while "3 4/4" fails with NaN.
                                    if (numerator < denominator)
                                    {
                                        result = result + (numerator / denominator);

                                    }
                                    else
                                    {
                                        parsed = false;
                                        result = double.NaN;
                                    }
                                }
                                else
                                {
                                    parsed = false;
                                    result = double.NaN;
                                }
                            }
                        }
                        else
                        {
                            result = double.Parse(s, NumberStyles.Number, culture);
                        }
                    }
                    //Округляем входное значение с учетом знаменателя, 
                    //чтобы парсить размер с учетом знаменателя.
                    if (parsed && !double.IsNaN(result) && ((formatFlags & PriceFormatFlags.NoDecimalRounding) == 0))
                    {
                        // Snaps the value to the nearest multiple of 1/divider, e.g. 1/32, unless
                        // the typed value already almost equals that rounded value.
                        double rawResult = result;
                        double roundedResult = Rounding.RoundFractions(result, divider);
                        if (MathHelper.AlmostEqual2(roundedResult, rawResult, 2))
                            result = rawResult;
                        else
                            result = roundedResult;
                    }
                }
            }
            catch (FormatException)
            {
                // Any parse error in the branches above ends as a false return with a NaN result.
                parsed = false;
            }
            catch (ArithmeticException)
            {
                // Also catches OverflowException, which derives from ArithmeticException, e.g. a
                // whole part too big for Int32.
                parsed = false;
            }
            catch (ArgumentException)
            {
                parsed = false;
            }

            if (!parsed)
                result = double.NaN;
            return parsed;
        }
        /// <summary>
        /// Removes one leading group separator only when text follows it: with "," as separator,
        /// ",123" becomes "123" but "," stays unchanged.
        /// </summary>
        private static string TrimLeadingNumberGroupSeparator(CultureInfo culture, string s)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // Ordinal comparison matches the separator exactly, without culture-specific string
            // rules.
            if (s.StartsWith(culture.NumberFormat.NumberGroupSeparator, StringComparison.Ordinal) &&
                s.Length > culture.NumberFormat.NumberGroupSeparator.Length)
            {
                s = s.Substring(culture.NumberFormat.NumberGroupSeparator.Length);
            }
            return s;
        }
        /// <summary>
        /// Slash characters accepted between numerator and denominator: ASCII slash, fraction slash
        /// and division slash.
        /// </summary>
        static readonly char[] s_divisionChars = new char[] { '/', '⁄', '∕' };
        /// <summary>
        /// Single-character vulgar fractions; Char.GetNumericValue gives their value when one is
        /// found.
        /// </summary>
        static readonly char[] s_fractionChars = new char[] { '¼', '½', '¾', '⅓', '⅔', '⅕', '⅖', '⅗', '⅘', '⅙', '⅚', '⅛', '⅜', '⅝', '⅞' };
        /// <summary>
        /// Linear scan of s_fractionChars; the list is short, so no lookup structure is needed.
        /// </summary>
        static bool IsVulgarFraction(char c)
        {
            for (int i = 0; i < s_fractionChars.Length; i++)
            {
                if (c == s_fractionChars[i])
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns where the fractional part starts, or -1 when none is found; the index may point
        /// at a space, which callers trim away.
        /// </summary>
        static int FindFractionalPart(string value)
        {
            int vulgarFractionCharPos;
            // With no division char, or one at position 0, the position of the first vulgar
            // fraction char is returned instead.
            int divisionCharPos = value.IndexOfAny(s_divisionChars);
            if (divisionCharPos <= 0)
            {
                vulgarFractionCharPos = value.IndexOfAny(s_fractionChars);
            }
            else
            {
                // Walks back from the char before the slash over the numerator digits and stops at
                // the first whitespace after a digit: for "3 1/4" it stops at index 1.
                vulgarFractionCharPos = divisionCharPos - 1;
                bool hasDigit = false;
                for (; vulgarFractionCharPos >= 0; vulgarFractionCharPos--) // Пробегаем до цифры или единственного пробела
                {
                    if (hasDigit && Char.IsWhiteSpace(value[vulgarFractionCharPos]))
                        break;
                    if (Char.IsDigit(value[vulgarFractionCharPos]))
                        hasDigit = true;
                }
                // Reaching the start after seeing a digit means the whole text is the fraction, as
                // in "12/32", so 0 is returned; with no digit at all the result stays -1.
                if (hasDigit && vulgarFractionCharPos < 0)
                    vulgarFractionCharPos = 0;
            }
            return vulgarFractionCharPos;
        }
    }
}
