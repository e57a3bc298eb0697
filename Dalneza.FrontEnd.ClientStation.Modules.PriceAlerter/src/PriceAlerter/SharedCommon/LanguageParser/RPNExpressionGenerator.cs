/*
 * Appends reverse Polish operators to a PolishOperatorCollection for Parser. The helpers convert a
 * scanned token into an operand, fill in its type and source position, build a display name, and
 * either append the operator or insert it at a given index.
 */
using System.Globalization;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    /// <summary>
    /// A helper class for generating Reverse Polish expression.
    /// </summary>
    internal class RPNExpressionGenerator
    {
        /// <summary>
        /// A private constructor keeps the class from being instantiated, so only its static
        /// helpers are used.
        /// </summary>
        private RPNExpressionGenerator()
        {
        }

        /// <summary>
        /// int.MinValue serves as the "no index" sentinel, so public callers always append.
        /// </summary>
        public static void AddOperator(PolishOperatorCollection polishOperators, PolishOperatorType operatorType, object operand, int sourceLine, int sourceColumn)
        {
            AddOperator(polishOperators, int.MinValue, operatorType, operand, sourceLine, sourceColumn);
        }

        public static void GenerateRealNumber(PolishOperatorCollection polishOperators, Token token)
        {
            // Invariant culture makes "1.5" parse the same way under any user culture, which
            // matches how Language.ConvertDouble writes it.
            double operand = double.Parse(token.Value, CultureInfo.InvariantCulture);

            AddOperator(polishOperators, PolishOperatorType.Push, operand, token.SourceLine, token.SourceColumn);
        }

        /// <summary>
        /// The raw token text, such as "#42#3", is kept as a string and split later by
        /// Language.ParseExpression.
        /// </summary>
        public static void GenerateInstrumentUIC(PolishOperatorCollection polishOperators, Token token)
        {
            AddOperator(polishOperators, PolishOperatorType.InstrumentUIC, token.Value, token.SourceLine, token.SourceColumn);
        }

        private static void AddOperator(PolishOperatorCollection polishOperators, int operatorIndex, PolishOperatorType operatorType, object operand, int sourceLine, int sourceColumn)
        {
            PolishOperator polishOperator = new PolishOperator();
            polishOperator.Type = operatorType;
            polishOperator.Operand = operand;
            polishOperator.SourceLine = sourceLine;
            polishOperator.SourceColumn = sourceColumn;

            // Comparison and marker operators are named by type alone, such as "GreaterOrEqual".
            switch (polishOperator.Type)
            {
                case PolishOperatorType.DefineStatement:
                case PolishOperatorType.Nop:
                case PolishOperatorType.GreaterOrEqual:
                case PolishOperatorType.LessOrEqual:
                    polishOperator.Name = operatorType.ToString();
                    break;

                case PolishOperatorType.Push:
                case PolishOperatorType.PushEnum:
                default:
                    // Every other type also shows its operand, such as "Push 1.5" or "PushEnum
                    // Bid".
                    polishOperator.Name = operatorType + " " + operand;
                    break;
            }

            // Any index other than int.MinValue inserts the operator there instead of appending
            // it.
            if (operatorIndex != int.MinValue)
            {
                polishOperators.Insert(operatorIndex, polishOperator);
            }
            else
            {
                polishOperators.Add(polishOperator);
            }
        }
    }
}
