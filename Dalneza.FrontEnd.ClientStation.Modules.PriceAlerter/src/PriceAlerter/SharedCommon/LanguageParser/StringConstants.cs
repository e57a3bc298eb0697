/*
 * Message texts for language parser exceptions. Four of them expect a line and a column as {0} and
 * {1}, in that order. The unknown-version message takes one argument, and the other three take
 * none.
 */
namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    public static class StringConstants
    {
        public const string ExceptionCannotFindCloseQuote      = "Cannot find the close quote that corresponds to the forward quote at line {0}, column {1}.";
        public const string ExceptionCannotFindRightParenthesis = "Cannot find the right parenthesis that corresponds to the left parenthesis at line {0}, column {1}.";
        public const string ExceptionCannotParseInputExpression = "Cannot parse input expression starting at line {0}, column {1}.";
        public const string ExceptionCouldNotParseExpression   = "Could not parse expression.";
        public const string ExceptionInputExpressionIsEmpty    = "The input expression is empty.";
        public const string ExceptionInvalidTerm               = "Invalid term found at line {0}, column {1}.";
        public const string ExceptionNoLanguageVersion          = "Cannot find language version.";
        /// <summary>
        /// Formatting this with "9.1" gives "Unknown language version 9.1."
        /// </summary>
        public const string ExceptionUnknownLanguageVersion    = "Unknown language version {0}.";
    }
}
