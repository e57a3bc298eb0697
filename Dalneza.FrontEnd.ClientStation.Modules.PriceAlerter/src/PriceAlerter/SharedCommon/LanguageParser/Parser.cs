using System;
using System.Globalization;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    /// <summary>
    /// This class is an implementation of a recursive decent parser.
    /// The implementation of all described recursive decent algorithms below 
    /// guarantees the parser to successfully parse all expressions expressed in a given language
    /// (i.e. it has the power to check all derivative rules and go to all branching nodes).
    /// </summary>
    /// <remarks>
    /// <para>
    /// All recursive decent algorithms described in the comments below are implemented in the way that
    /// guarantees the algorithm has the power to check all derivative rules and go to all branching nodes.
    /// </para>
    /// <para>
    /// Pseudo Code Syntax:
    /// Both terminal and non-terminal symbols are enclosed in "&lt;" and "&gt;".
    /// Optional items are enclosed in "[" and "]".
    /// "*" indicates 0 to many repetitions.
    /// "+" indicates 1 to many repetitions.
    /// "|" means "OR".
    /// </para>
    /// <para>
    /// "=" is used to indicate this syntax is defined by.
    /// </para>
    /// </remarks>
    public class Parser
    {
        #region Constants

        private const string LeftParenthesis = "(";
        private const string RightParenthesis = ")";

        internal const string TokenEqual = "=";

        /// <summary>
        /// After identifier and '(' are consumed, the identifier lies two tokens back.
        /// </summary>
        private const int TokenLocationOffset_TokenType_Identifier = 2;
        private const int TokenLocationOffset_TokenType_RightParenthesis = 1;

        #endregion

        #region Fields

        /// <summary>
        /// Stores the state of polish operators, tokens, etc ...
        /// </summary>
        private readonly ParserState _parserState;

        /// <summary>
        /// Stores the language version.
        /// </summary>
        private int _langVersion;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a collection of parsed tokens.
        /// </summary>
        public PolishOperatorCollection ParsedTokens
        {
            get
            {
                return _parserState.ParsedTokens;
            }
        }

        /// <summary>
        /// Gets the language version.
        /// </summary>
        public int LanguageVersion
        {
            get
            {
                return _langVersion;
            }
        }

        #endregion

        public Parser()
        {
            _parserState = new ParserState();
            _parserState.Clear();
        }

        /// <summary>
        /// Resets state and fills ParsedTokens; throws on null, empty or unparsable input, or on
        /// tokens left over.
        /// </summary>
        public void Parse(TokenCollection scannedTokens)
        {
            if (scannedTokens == null)
            {
                throw new ArgumentNullException("scannedTokens");
            }
            if (scannedTokens.Count == 0)
            {
                throw new LanguageParserException("The input expression is empty.");
            }

            _parserState.Clear();
            _parserState.ScannedTokens = scannedTokens;

            if (!SourceProgram())
            {
                RaiseException("Could not parse expression.");
            }

            // Tokens left after a full expression are rejected, pointing at the first one not
            // consumed.
            if (_parserState.LastParsedToken < _parserState.ScannedTokens.Count)
            {
                Token token = _parserState.ScannedTokens[_parserState.LastParsedToken];

                RaiseException(string.Format(CultureInfo.InvariantCulture,
                    "Invalid term found at line {0}, column {1}.", token.SourceLine, token.SourceColumn));
            }
        }

        /// <remarks>
        /// The only directive of this algorithm is:
        ///  <![CDATA[<program> = <newline>* begin <program body>]]>
        /// </remarks>
        private bool SourceProgram()
        {
            do
            {
            } while (CheckToken(TokenType.Newline));

            // Input made only of newlines counts as empty.
            if (_parserState.LastParsedToken >= _parserState.ScannedTokens.Count)
            {
                RaiseException("The input expression is empty.");
            }

            return SourceProgramBody();
        }

        /// <remarks>
        /// The only directive of this algorithm is:
        ///  <![CDATA[<program body> = <version declaration> <expression>]]>
        /// </remarks>
        private bool SourceProgramBody()
        {
            VersionInfo();

            return Expression();
        }

        private void VersionInfo()
        {
            if (!CheckToken(TokenType.VersionInfo))
            {
                throw new UnknownLanguageVersionException(0, "Cannot find language version.");
            }

            // Remove the '@'.
            string versionNumberString = _parserState.ScannedTokens[_parserState.LastParsedToken - 1].Value.Substring(1);
            // Throws FormatException for a non-numeric version.
            _langVersion = int.Parse(versionNumberString, CultureInfo.InvariantCulture);
        }

        /// <remarks>
        /// <![CDATA[<expression> = <relational expr> ]]>
        /// </remarks>
        private bool Expression()
        {
            // Before going to another derived rule, need to store current state. 
            ParserTrans trans = new ParserTrans(_parserState);

            // The result of the left term is never checked.
            trans.CheckingResult = Term();

            PolishOperatorType operatorType;
            if (!RelOp(out operatorType))
            {
                return false;
            }

            // Keeps the operator's token position for the RPN entry added after the right term.
            Token token = _parserState.ScannedTokens[_parserState.LastParsedToken - 1];

            if (!Term())
            {
                return false;
            }

            // The operator follows both operands, giving postfix order.
            RPNExpressionGenerator.AddOperator(_parserState.PolishOperators, operatorType, 0, token.SourceLine, token.SourceColumn);

            return true;
        }

        /// <summary>
        /// Recursive Parsing Algorithm
        /// </summary>
        /// <param name="operatorType">Operation type.</param>
        /// <returns><c>true</c> if the RelOp has been parsed successfully, otherwise <c>false</c>.</returns>
        /// <remarks>
        /// <![CDATA[<relational_expr> = >= | <= | =]]>
        /// </remarks>
        private bool RelOp(out PolishOperatorType operatorType)
        {
            operatorType = PolishOperatorType.Nop;

            // Before going to another derived rule, need to store current state. 
            ParserTrans trans = new ParserTrans(_parserState);

            if (CheckToken(TokenType.Operator))
            {
                Token token = _parserState.ScannedTokens[_parserState.LastParsedToken - 1];

                // An Operator token matching neither string returns true with operatorType left as
                // Nop.
                if (token.Value == Scanner.TokenString_GreaterOrEqulat)
                {
                    operatorType = PolishOperatorType.GreaterOrEqual;
                }
                else if (token.Value == Scanner.TokenString_LessOrEqual)
                {
                    operatorType = PolishOperatorType.LessOrEqual;
                }

                trans.CheckingResult = true;
            }

            return trans.EndChecking();
        }

        /// <summary>
        /// Recursive Parsing Algorithm
        /// </summary>
        /// <returns><c>true</c> if the 'term' evaluation and optional actions succeeded, otherwise <c>false</c>.</returns>
        /// <remarks>
        /// <para>
        /// <![CDATA[<term> = [+ | -] <real number> ]]>
        /// <![CDATA[       | <enumerator> ]]>
        /// <![CDATA[       | <instrumentUIC>  ]]>
        /// <![CDATA[       | <function call> ]]>
        /// </para>
        /// </remarks>
        private bool Term()
        {
            // Check if real number is valid.  It will store the real number into the nofParserState;
            if (CheckToken(TokenType.SignedRealNumber))
            {
                RPNExpressionGenerator.GenerateRealNumber(_parserState.PolishOperators,
                    _parserState.ScannedTokens[_parserState.LastParsedToken - 1]);
            }
            else if (Enumerator())
            {
            }
            else if (InstrumentUIC())
            {
            }
            else
            {
                // <function call> = <identifier> (<expression list>) 
                return FunctionCall();
            }

            return true;
        }

        private bool InstrumentUIC()
        {
            if (CheckToken(TokenType.InstrumentUIC))
            {
                RPNExpressionGenerator.GenerateInstrumentUIC(_parserState.PolishOperators,
                    _parserState.ScannedTokens[_parserState.LastParsedToken - 1]);
                return true;
            }

            return false;
        }

        private bool Enumerator()
        {
            // A rejected identifier is un-consumed so FunctionCall can read it again.
            ParserTrans trans = new ParserTrans(_parserState);

            if (CheckToken(TokenType.Identifier))
            {
                Token token = _parserState.ScannedTokens[_parserState.LastParsedToken - 1];

                // Only PriceType names, with exact case, become PushEnum.
                if (FindEnumByName(token.Value) != null)
                {
                    RPNExpressionGenerator.AddOperator(_parserState.PolishOperators,
                        PolishOperatorType.PushEnum, token.Value, token.SourceLine, token.SourceColumn);
                    trans.CheckingResult = true;
                }
                else
                {
                    trans.CheckingResult = false;
                }
            }

            return trans.EndChecking();
        }

        /// <summary>
        /// Recursive Parsing Algorithm
        /// </summary>
        /// <returns><c>true</c> if the function call and optional actions succeeded, otherwise <c>false</c>.</returns>
        /// <remarks>
        /// <![CDATA[<function call> = <identifier> (<expression list>)]]>
        /// </remarks>
        private bool FunctionCall()
        {
            // Before going to another derived rule, need to store current state. 
            ParserTrans trans = new ParserTrans(_parserState);
            if (!CheckToken(TokenType.Identifier))
            {
                return false;
            }

            // An identifier without '(' rolls back to the start of the call.
            trans.CheckingResult = CheckToken(LeftParenthesis);
            if (!trans.CheckingResult)
            {
                return trans.EndChecking();
            }

            // Fails early when the closing parenthesis is missing, before any arguments are
            // parsed.
            CheckBalancedRightParenthesis();

            Token token =
                _parserState.ScannedTokens[_parserState.LastParsedToken - TokenLocationOffset_TokenType_Identifier];

            // Only exact-case InstrumentFunction names are accepted here, although
            // GenerateFunction parses without case.
            string functionName = FindElementByName(token.Value);
            if (!string.IsNullOrEmpty(functionName))
            {
                trans.CheckingResult = GenerateFunction(functionName, token);

                if (!CheckToken(RightParenthesis))
                {
                    Token lastToken = _parserState.ScannedTokens[_parserState.LastParsedToken];

                    RaiseException(string.Format(CultureInfo.InvariantCulture,
                                                 "Invalid term found at line {0}, column {1}.", lastToken.SourceLine,
                                                 lastToken.SourceColumn));
                }
            }
            else
            {
                trans.CheckingResult = false;
            }

            return trans.EndChecking();
        }

        /// <summary>
        /// Adds the polish operator of a function call together with its parameter count.
        /// </summary>
        /// <remarks>
        /// <![CDATA[<function call> = <identifier> (<expression list>)]]>
        /// </remarks>
        private bool GenerateFunction(string functionName, Token token)
        {
            // Relies on every InstrumentFunction name also being a PolishOperatorType name;
            // otherwise Enum.Parse throws.
            PolishOperatorType polishOperatorType = (PolishOperatorType)Enum.Parse(typeof (PolishOperatorType), functionName, true);

            int parametersCount = 0;

            if (CheckToken(RightParenthesis))
            {                
                // Un-consumes the ')' so FunctionCall can check for it itself.
                _parserState.LastParsedToken--;  // We have to back up the last token with one token
                RPNExpressionGenerator.AddOperator(_parserState.PolishOperators, polishOperatorType, parametersCount, token.SourceLine, token.SourceColumn);
                return true;
            }

            if (ExpressionList(out parametersCount))
            {
                RPNExpressionGenerator.AddOperator(_parserState.PolishOperators, polishOperatorType, parametersCount, token.SourceLine, token.SourceColumn);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Recursive Parsing Algorithm
        /// </summary>
        /// <returns><c>true</c> if the update function and optional actions succeeded, otherwise <c>false</c>.</returns>
        /// <remarks>
        /// <![CDATA[<expression list> = <term> [, <term>]*]]>
        /// </remarks>
        private bool ExpressionList(out int parametersCount)
        {
            parametersCount = 0;

            // Position just after '(', used to spot a comma with no term before it.
            int lastParsedTokenBackup = _parserState.LastParsedToken;

            //We wants the parser to parse more optional <term>s (in the derived rule, they are all optional).
            while (_parserState.LastParsedToken < _parserState.ScannedTokens.Count)
            {
                if (Term())
                {
                    parametersCount++;
                }

                if (!CheckToken(TokenType.Comma))
                {
                    break;
                }

                // A comma straight after '(' means an empty first argument, as in "f(, x)".
                if (lastParsedTokenBackup == _parserState.LastParsedToken - 1)
                {
                    _parserState.LastParsedToken = lastParsedTokenBackup;

                    Token token = _parserState.ScannedTokens[_parserState.LastParsedToken];
                    RaiseException(string.Format(CultureInfo.InvariantCulture,
                                                 "Invalid term found at line {0}, column {1}.",
                                                 token.SourceLine, token.SourceColumn));
                }
            }

            return true;
        }

        private void CheckBalancedRightParenthesis()
        {
            int rightParenthesisIndex = FindRightParenthesis();

            // Zero means no matching ')' was found, because a real index is always past the '('.
            if (rightParenthesisIndex == 0)
            {
                // Steps back to the '(' so the error names its position.
                _parserState.LastParsedToken--;
                Token token = _parserState.ScannedTokens[_parserState.LastParsedToken];

                RaiseException(string.Format(CultureInfo.InvariantCulture,
                                             "Cannot find the right parenthesis that corresponds to the left parenthesis at line {0}, column {1}.",
                                             token.SourceLine, token.SourceColumn));
            }
        }

        private int FindRightParenthesis()
        {
            // Starts at one because the opening '(' is already consumed.
            int parenthesisCount = 1;
            int tempLastParsedToken = _parserState.LastParsedToken;
            int rightParenthesisIndex = 0;

            while (_parserState.LastParsedToken < _parserState.ScannedTokens.Count)
            {
                if (CheckToken(LeftParenthesis))
                {
                    parenthesisCount++;
                }
                else if (CheckToken(RightParenthesis))
                {
                    parenthesisCount--;

                    if (parenthesisCount != 0)
                    {
                        // An inner ')' only lowers the depth; scanning goes on.
                        continue;
                    }

                    rightParenthesisIndex = _parserState.LastParsedToken - TokenLocationOffset_TokenType_RightParenthesis;
                    break;
                }
                else
                {
                    _parserState.LastParsedToken++;
                }
            }

            // The scan is only a look-ahead; the position is restored whatever the result.
            _parserState.LastParsedToken = tempLastParsedToken;

            return rightParenthesisIndex;
        }

        private bool CheckToken(TokenType tokenTypeExpected)
        {
            if (_parserState.LastParsedToken >= _parserState.ScannedTokens.Count)
            {
                return false;
            }

            if (_parserState.ScannedTokens[_parserState.LastParsedToken].Type == tokenTypeExpected)
            {
                _parserState.LastParsedToken++;

                return true;
            }

            return false;
        }

        private bool CheckToken(string tokenValueExpected)
        {
            // Newlines before a value token are skipped, but those checked by type are not.
            do
            {
            } while (CheckToken(TokenType.Newline));

            if (_parserState.LastParsedToken >= _parserState.ScannedTokens.Count)
            {
                return false;
            }

            // The comparison ignores case, so "TICK(" also matches the parenthesis checks.
            if (String.Compare(_parserState.ScannedTokens[_parserState.LastParsedToken].Value,
                               tokenValueExpected, true, CultureInfo.InvariantCulture) == 0)
            {
                _parserState.LastParsedToken++;

                return true;
            }

            return false;
        }

        private void RaiseException(string message)
        {
            RaiseException(message, null);
        }

        private void RaiseException(string message, Exception innerException)
        {
            ParserException parserException = new ParserException(message, innerException);

            // Attaches the offending token only when the position is still inside the input.
            if (_parserState.ScannedTokens != null && _parserState.LastParsedToken < _parserState.ScannedTokens.Count)
            {
                parserException.TokenIndex = _parserState.LastParsedToken;
                parserException.Token = _parserState.ScannedTokens[_parserState.LastParsedToken];
            }

            throw parserException;
        }

        private static string FindEnumByName(string val)
        {
            if (Enum.IsDefined(typeof(Language.PriceType), val))
            {
                return val;
            }
            return null;
        }

        private static string FindElementByName(string val)
        {
            if (Enum.IsDefined(typeof(Language.InstrumentFunction), val))
            {
                return val;
            }
            return null;
        }
    }
}
