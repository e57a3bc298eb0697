using System;
using System.Text.RegularExpressions;

using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    public static class Utility
    {
        /// <summary>
        /// Verifies the characters start at index 0 to max-token-length in the specified text string matches the given regular expression pattern.
        /// </summary>
        /// <param name="text">
        /// The input text string.
        /// </param>
        /// <param name="pattern">
        /// The regular expression pattern to match. 
        /// </param>
        /// <param name="maxTokenLength">
        /// The maximum length of a token.  
        /// </param>
        /// <returns>
        /// A nonnegative integer that represents the token length.  
        /// </returns>
        public static int Verify(string text, string pattern, int maxTokenLength)
        {
            int tokenLength = 0;

            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (string.IsNullOrEmpty(pattern))
            {
                throw new ArgumentOutOfRangeException("pattern");
            }
            if (maxTokenLength <= 0)
            {
                throw new ArgumentOutOfRangeException("maxTokenLength");
            }

            // int.MaxValue means no length limit: the whole text is searched and the short-text
            // check is skipped.
            if (maxTokenLength != int.MaxValue)
            {
                // if maxTokenLength is larger than text length, search only up to the text length
                if (maxTokenLength > text.Length)
                {
                    maxTokenLength = text.Length;
                }
            }

            Regex regex = new Regex(pattern);
            Match match;

            if (maxTokenLength != int.MaxValue)
            {
                match = regex.Match(text, 0, maxTokenLength);
            }
            else
            {
                match = regex.Match(text);
            }

            // Only a match starting at index 0 counts; a later match gives 0.
            if (match.Success
                && match.Captures[0].Index == 0
                && match.Captures[0].Length <= maxTokenLength)
            {
                tokenLength = match.Captures[0].Length;
            }

            return tokenLength;
        }

        public static InstrumentPropertyType GetConditionValueType(BaseCondition condition)
        {
            // Ask is the fallback for any other function.
            InstrumentPropertyType propertyType = InstrumentPropertyType.Ask;

            if (condition.InstrumentFunction == Language.InstrumentFunction.PercentChange)
            {
                propertyType = InstrumentPropertyType.PercentChange;
            }
            else if (condition.InstrumentFunction == Language.InstrumentFunction.Traded)
            {
                propertyType = InstrumentPropertyType.Traded;
            }
            else if (condition.InstrumentFunction == Language.InstrumentFunction.Tick)
            {
                // Any price type other than Ask maps to Bid.
                if (((TickCondition)condition).PriceType == Language.PriceType.Ask)
                {
                    propertyType = InstrumentPropertyType.Ask;
                }
                else
                {
                    propertyType = InstrumentPropertyType.Bid;
                }
            }

            return propertyType;
        }
    }
}
