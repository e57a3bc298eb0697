/*
 * Converts price-alert conditions between expression text and condition objects.
 * ConstructExpression writes text such as "@1 Tick(#42#3, Bid) >= 1.5". ParseExpression runs that
 * text through Scanner and Parser, then walks the flat operator list and builds a TickCondition,
 * TradedCondition or PercentChangeCondition. GetUserFriendlyCondition renders a condition for
 * display with a localized price label, the instrument symbol, the operator and a formatted
 * threshold.
 */
using System;
using System.Text;
using System.Globalization;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;
using Dalneza.Mits2.Communication.Clients;
using static Dalneza.FrontEnd.ClientStation.Modules.Common.PriceAlerterUtils;
using System.Text.RegularExpressions;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions;
using Dalneza.FrontEnd.ClientStation.Modules.SharedCommon.LanguageParser;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    public static class Language
    {
        private const int LanguageVersion = 1;

        private const string Separator = " ";

        /// <summary>
        /// These names are written as function names, and Parser accepts an identifier as a
        /// function only if it names a member here.
        /// </summary>
        public enum InstrumentFunction
        {
            Tick,
            Volume,
            Traded,
            PercentChange
        }

        /// <summary>
        /// Member order matters: the numeric value indexes ConditionOperatorsList, so
        /// GreaterOrEqual (0) maps to "&gt;=" and LessOrEqual (1) to "&lt;=".
        /// </summary>
        public enum Operator
        {
            GreaterOrEqual,
            LessOrEqual
        }

        /// <summary>
        /// Parser pushes an identifier as an enumerator only if it names a member of this enum,
        /// such as the Bid in "Tick(#42#3, Bid)".
        /// </summary>
        public enum PriceType
        {
            Bid,
            Ask
        }

        private static readonly string[] ConditionOperatorsList =
            {   
                ">=",
                "<=",
            };

        /// <summary>
        /// Highest version ParseExpression accepts; anything greater throws.
        /// </summary>
        private const int CurrentLanguageVersion = 1;

        public static BaseCondition ParseExpression(string conditionString)
        {
            Scanner scanner = new Scanner();

            scanner.Scan(conditionString);

            Parser parser = new Parser();

            parser.Parse(scanner.ScannedTokens);

            if (parser.LanguageVersion <= CurrentLanguageVersion)
            {
                // These defaults survive when the expression lacks the matching operator, for
                // example a Traded call with no price type keeps Ask.
                int uic = 0;
                InstrumentType instrumentType = InstrumentType.None;
                Operator conditionOperator = Operator.GreaterOrEqual;
                InstrumentFunction functiont = InstrumentFunction.Tick;
                double val = 0.0;
                PriceType priceType = PriceType.Ask;

                // Every case overwrites its slot, so if an operator type appears twice, the later
                // one wins.
                foreach (PolishOperator polishOperator in parser.ParsedTokens)
                {
                    switch (polishOperator.Type)
                    {
                        case PolishOperatorType.InstrumentUIC:
                            Regex exp = new Regex("#");
                            // An operand such as "#42#3" splits into "", "42" and "3", giving UIC
                            // 42 and type number 3.
                            string[] parameters = exp.Split(polishOperator.Operand.ToString());

                            uic = int.Parse(parameters[1]);
                            int instrumetTypeInt = int.Parse(parameters[2]);
                            // An undefined type number leaves instrumentType at None.
                            if (Enum.IsDefined(typeof(InstrumentType), instrumetTypeInt))
                            {
                                instrumentType = (InstrumentType)instrumetTypeInt;
                            }
                            break;

                        case PolishOperatorType.GreaterOrEqual:
                            conditionOperator = Operator.GreaterOrEqual;
                            break;

                        case PolishOperatorType.LessOrEqual:
                            conditionOperator = Operator.LessOrEqual;
                            break;

                        case PolishOperatorType.Tick:
                            functiont = InstrumentFunction.Tick;
                            break;

                        case PolishOperatorType.Traded:
                            functiont = InstrumentFunction.Traded;
                            break;

                        case PolishOperatorType.PercentChange:
                            functiont = InstrumentFunction.PercentChange;
                            break;

                        case PolishOperatorType.Push:
                            // Push operands come from GenerateRealNumber, which stores a double.
                            val = (double)polishOperator.Operand;
                            break;

                        case PolishOperatorType.PushEnum:
                            priceType = (PriceType)Enum.Parse(typeof(PriceType),
                                                              polishOperator.Operand.ToString());
                            break;
                    }
                }

                // A Traded condition on a CFDIndices instrument is turned into a Tick condition on
                // the Ask price.
                if (instrumentType == InstrumentType.CFDIndices && functiont == InstrumentFunction.Traded)
                {
                    functiont = InstrumentFunction.Tick;
                    priceType = PriceType.Ask;
                }

                switch (functiont)
                {
                    case InstrumentFunction.Tick:
                        return new TickCondition(uic, instrumentType, conditionOperator, val, priceType);

                    case InstrumentFunction.Traded:
                        return new TradedCondition(uic, instrumentType, conditionOperator, val);

                    case InstrumentFunction.PercentChange:
                        return new PercentChangeCondition(uic, instrumentType, conditionOperator, val);
                }
            }
            else
            {
                throw new UnknownLanguageVersionException(parser.LanguageVersion,
                                                          string.Format("Unknown language version {0}.", parser.LanguageVersion));
            }

            return null;
        }


        public static string ConstructExpression(int uic, int instrumentType, PriceType tickParameter,
                                                 InstrumentFunction function, Operator conditionOperator, double val)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("@{0}", LanguageVersion);
            sb.Append(Separator);

            sb.AppendFormat("{0}(#{1}#{2}", function, uic, instrumentType);
            // Only Tick carries the price type as a second argument.
            if (function == InstrumentFunction.Tick)
            {
                sb.AppendFormat(", {0})", tickParameter);
            }
            else if (function == InstrumentFunction.Traded || function == InstrumentFunction.PercentChange)
            {
                sb.Append(")");
            }

            sb.Append(Separator);
            sb.Append(ConditionOperatorsList[(int)conditionOperator]);
            sb.Append(Separator);
            sb.Append(ConvertDouble(val));

            return sb.ToString();
        }

        /// <summary>
        /// Percent-change thresholds use percent formatting; all other thresholds use the
        /// instrument's price formatting in the given culture.
        /// </summary>
        public static string GetUserFriendlyCondition(BaseCondition baseCondition, InstrumentData instrument, CultureInfo cultureInfo)
        {
            string thresholdValue;

            if (baseCondition.InstrumentFunction == InstrumentFunction.PercentChange)
            {
                thresholdValue = Formatting.FormatPercentValue(baseCondition.Value);
            }
            else
            {
                thresholdValue = Formatting.FormatInstrumentPrice(baseCondition.Value, instrument, cultureInfo);
            }

            return GetUserFriendlyCondition(baseCondition, ((Instrument)instrument).Symbol, thresholdValue);
        }

        /// <summary>
        /// Output is the label for the function or price type, then the symbol, the operator text
        /// and the threshold, each separated by one space.
        /// </summary>
        private static string GetUserFriendlyCondition(BaseCondition baseCondition, string symbol, string thresholdValue)
        {
            StringBuilder sb = new StringBuilder();

            switch (baseCondition.InstrumentFunction)
            {
                case InstrumentFunction.Tick:
                    // A Tick function is assumed to come with a TickCondition, since the Bid or
                    // Ask label comes from its PriceType.
                    TickCondition condition = (TickCondition)baseCondition;

                    switch (condition.PriceType)
                    {
                        case PriceType.Bid:
                            sb.Append(LangStrings.EnumConfirmationPriceTypeBid);
                            break;

                        case PriceType.Ask:
                            sb.Append(LangStrings.EnumConfirmationPriceTypeAsk);
                            break;

                        default:
                            sb.Append(baseCondition.InstrumentFunction);
                            break;
                    }

                    break;

                case InstrumentFunction.Traded:
                    sb.Append(LangStrings.EnumConfirmationPriceTypeTraded);
                    break;

                case InstrumentFunction.PercentChange:
                    sb.Append(LangStrings.EnumConfirmationPriceTypePercentChange);
                    break;

                default:
                    sb.Append(baseCondition.InstrumentFunction);
                    break;
            }

            sb.Append(Separator);
            sb.Append(symbol);
            sb.Append(Separator);
            sb.Append(ConditionOperatorsList[(int)baseCondition.ConditionOperator]);
            sb.Append(Separator);
            sb.Append(thresholdValue);
            return sb.ToString();
        }

        /// <summary>
        /// Invariant culture always writes '.' as the decimal point, so 1.5 becomes "1.5" under any
        /// user culture and reads back through the invariant parse in GenerateRealNumber.
        /// </summary>
        static string ConvertDouble(double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }
    }
}
