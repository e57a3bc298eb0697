#region Using directives

using System;
using System.Globalization;
using System.Text;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions;

#endregion

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer
{
	/// <summary>
	/// Provides the scanning mechanism which can identify the tokens in an input expression.
	/// </summary>
	public class Scanner
	{
		private const char Space = ' ';
		private const char Tab = '\t';
		public const string InstrumentUICPattern = @"#[0-9]+#[0-9]+";
		public const string TokenString_GreaterOrEqulat = ">=";
		public const string TokenString_LessOrEqual = "<=";
		#region Public Methods

		/// <summary>
		/// The scanned tokens.
		/// </summary>
		public TokenCollection ScannedTokens { get { return _scannedTokens; } }
		
		/// <summary>
		/// Class constructor.
		/// </summary>
		public Scanner()
		{
		}

		/// <summary>
		/// Scan the expression string into tokens. If successful, the scanned tokens can be accessed through the ScannedTokens property.
		/// </summary> 
		public void Scan(string expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			_scannedTokens.Clear();
			int currentIndex = 0;
			int lineNumber = 1;
			int lineStartIndex = 0;

			while (currentIndex < expression.Length)
			{
				// Spaces and tabs are skipped here, but line breaks are not: they become Newline
				// tokens so that line and column numbers can be tracked.
				currentIndex = FindNextTokenStart(expression, currentIndex);
				// Trailing blanks can move the index to the end, and then there is no token left
				// to parse.
				if (currentIndex == expression.Length)
					//reached the end of the expression
					break;
				// ParseNextToken either returns a token or throws, so a malformed expression stops
				// the whole scan.
				Token nextToken = ParseNextToken(expression, currentIndex, lineNumber, lineStartIndex);
				if (nextToken != null)
				{
					//Perform simple checks on only-used-for-separation tokens
					CheckGap(nextToken);
					//Add the token to the output collection
					_scannedTokens.Add(nextToken);

					//Advance to find the next token
					currentIndex += nextToken.Length;

					//Update the lineNumber and lineStartIndex with each new line token
					if (nextToken.Type == TokenType.Newline)
					{
						// Line numbers are 1-based. A "\r\n" pair is a single token, so it counts
						// as one line.
						lineNumber++;
						// Columns on the new line are measured from the first character after the
						// line break.
						lineStartIndex = currentIndex;
					}
				}
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Given an input expression and a starting index, return the next possible token and token type.
		/// </summary>
		private static Token ParseNextToken(string expression, int currentIndex,
			int lineNumber, int lineStartIndex)
		{
			Token result = new Token();
			result.StartIndex = currentIndex;
			result.SourceLine = lineNumber;
			// The column is 1-based. For example, index 12 on a line that starts at index 10 gives
			// column 3.
			result.SourceColumn = currentIndex - lineStartIndex + 1;
		    String subExpression = expression.Substring(currentIndex);
            //get tokens by their order position depends on number of symbols
            //comma symbol ','
            if (CheckToken(result, subExpression, ",", 1))
            {
                result.Type = TokenType.Comma;
            }
            else if (CheckToken(result, subExpression, @"\r\n", 2))
            {
                result.Type = TokenType.Newline;
            }
            else if (CheckToken(result, subExpression, @"\r", 1))
            {
                result.Type = TokenType.Newline;
            }
            else if (CheckToken(result, subExpression, @"\n", 1))
            {
                result.Type = TokenType.Newline;
            }
            //two-character comparison operators: >=, <=, <>
            else if (CheckToken(result, subExpression, ">=|<=|<>", 2))
            {
                result.Type = TokenType.Operator;
            }
            //operators
            else if (CheckToken(result, subExpression, @"[\<\>\=]", 1))
            {
                result.Type = TokenType.Operator;
            } 
            else if (CheckToken(result, subExpression, "OR|CA|CB", 2) && !IsIdentifierChar(subExpression, result.Value.Length))
            {
                result.Type = TokenType.Operator;
            }
            else if (CheckToken(result, subExpression, "AND|NOT", 3) && !IsIdentifierChar(subExpression, result.Value.Length))
            {
                result.Type = TokenType.Operator;
            }
            //parenthesis
            else if (CheckToken(result, subExpression, @"\(|\)", 1))
            {
                result.Type = TokenType.Parenthesis;
            }
            //brackets
            else if (CheckToken(result, subExpression, @"\[|\]", 1))
            {
                result.Type = TokenType.Brackets;
            }
            //to get signed real number token tpye from subExpression object
            else if (CheckToken(result, subExpression, @"\-?[0-9]+(\.[0-9]+)?([Ee][+-][0-9]+)?"))
			{
				result.Type = TokenType.SignedRealNumber;
			}
			//identifier
			else if (CheckToken(result, subExpression, "[A-Za-z_][A-Za-z0-9_]*"))
			{
				result.Type = TokenType.Identifier;
			}
            else if (CheckToken(result, subExpression, "@[0-9]+"))
			{
				result.Type = TokenType.VersionInfo;
			}
			//instrument UIC (ID and Type)
			else if (CheckToken(result, subExpression, InstrumentUICPattern))
			{
				result.Type = TokenType.InstrumentUIC;
			}
			//string
			else if (CheckStringToken(result, subExpression, currentIndex))
			{
				result.Type = TokenType.String;
			}
			else
			{
                // The exception carries the absolute index as well as the line and column, so
                // callers can point at the failing position.
                throw new ScannerException(string.Format(CultureInfo.InvariantCulture, "Cannot parse input expression starting at line {0}, column {1}.", result.SourceLine, result.SourceColumn))
				{
					Index = currentIndex,
					SourceLine =  result.SourceLine,
					SourceColumn = result.SourceColumn
				};
			}
			return result;
		}

		/// <summary>
		/// Checks if 'subExpression' begins with a sequence of characters that match 'pattern'
		/// </summary>
		private static bool CheckToken(Token nextToken, string subExpression, string pattern)
		{
			// int.MaxValue means the match length has no cap.
			return CheckToken(nextToken, subExpression, pattern, int.MaxValue);
		}

		/// <summary>
		/// Checks if 'subExpression' begins with a sequence of characters that match 'pattern'
		/// </summary>
		private static bool CheckToken(Token nextToken, string subExpression, string pattern, int maxTokenLength)
		{
			bool result = false;
			int nextTokenMatchLength = Utility.Verify(subExpression, pattern, maxTokenLength);

			// Only a positive match length counts as success, so a pattern that matches empty text
			// never produces a token.
			if (nextTokenMatchLength > 0)
			{			
				// The token value is the matched prefix itself, and its Length later moves the
				// scan index forward.
				nextToken.Value = subExpression.Substring(0, nextTokenMatchLength);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Checks if 'subExpression' begins with a string (an arbitary sequence of characters surrounded by
		/// double-quotes and double-double-quotes as the escape sequence for double-quote).
		/// </summary>
		private static bool CheckStringToken(Token nextToken, string subExpression, int currentIndex)
		{
			bool result = false;

			// If the first character is not a double-quote, it's definitely not a string
			if (subExpression.IndexOf('"') == 0)
			{
				// Store the index of the last character successfully evaluated
				int currentPosition = 0;
				// Holds the resulting string token

				StringBuilder stringBuilder = new StringBuilder('"'.ToString());
				// Each pass consumes one quoted segment. When a doubled quote follows, the loop
				// goes on with the next segment.
				while (currentPosition < subExpression.Length)
				{
					// Starting after the current position, look for the next double-quote
					int nextIndex = subExpression.IndexOf('"', currentPosition + 1);

					// If no next double-quote can be found, this cannot be a string, because every string end
					// with the open and close double-quote.
					if (nextIndex == -1)
					{
						// The builder always holds at least the opening quote, so a missing close
						// quote always throws here.
						if (stringBuilder.Length > 0)
						{
							throw new ScannerException(string.Format(CultureInfo.InvariantCulture, "Cannot find the close quote that corresponds to the forward quote at line {0}, column {1}.", nextToken.SourceLine,
								(nextToken.SourceColumn + currentPosition)))
							{
								Index = currentIndex + currentPosition, 
								SourceLine =  nextToken.SourceLine,
								SourceColumn = nextToken.SourceColumn + currentPosition
							};
						}
						else
						{
							break;
						}
					}
					else
					{
						// Append the text between the double-quotes to the string token
						stringBuilder.Append(
							subExpression.Substring(
							currentPosition + 1, nextIndex - currentPosition));
					
						// If the following double-quote occurs at the end of the expression, the expression
						// cannot be a string (because only one pair of open and close double-quote is found).
						string escapeSequence = null;
						// A closing quote as the last character of the input has no following
						// character, so it cannot start an escape.
						if (nextIndex < subExpression.Length - 1)
						{
							// Get the two characters (an escape sequence) starting at the next double-quote
							escapeSequence = subExpression.Substring(nextIndex, 2);
						}

						// If the escape sequence is double-double-quote, the double-quote is part of the 
						// string being evaluated and we must continue to evaluate the following portion
						// of the expression string
						if (escapeSequence == "\"\"")
						{					
							stringBuilder.Append('"');
							// Move the current position to the index of the next double-quote (so, the
							// next add-to-result operation will ignore the double-double-quote by starting
							// after the next double-quote).
							currentPosition = nextIndex + 1;
						}
						else
						{
							break;
						}
					}
				}
				// The value includes the opening and closing quotes. Each "" escape adds one extra
				// quote to the value.
				nextToken.Value = stringBuilder.ToString();
				result = true;
			}
			return result;
		}
		#endregion

		private readonly TokenCollection _scannedTokens = new TokenCollection();

		private static bool IsIdentifierChar(string text, int index)
		{
			if (index >= text.Length)
				return false;
			char c = text[index];
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_';
		}

		private static int FindNextTokenStart(string expression, int index)
		{
			for (;index < expression.Length; index++)
			{
				char[] subString = expression.ToCharArray(index, 1);
				// Only spaces and tabs count as gaps. Line breaks stop the search because they are
				// tokens.
				if (subString[0] != Space && subString[0] != Tab)
				{
					break;
				}
			}
			return index;
		}

        /// <summary>
        /// A simple gate that allows adjacent tokens only when they are separated by whitespace
        /// or when one of them is a separator token.
        /// </summary>
        private void CheckGap(Token token)
		{
			// Only perform checks if there is at least one token in the list
			if (_scannedTokens.Count > 0)
			{
				bool pass = false;
				// Get the last earlier token scanned
				Token lastToken = _scannedTokens[_scannedTokens.Count - 1];

				// If the last token's end and the new token's start are separated by at least one character
				if (token.StartIndex > (lastToken.StartIndex + lastToken.Length))
				{
					pass = true;
				}
				// If the current token is separator token
				else if (CheckIsTokenSeparator(token))
				{
					pass = true;
				}
				// If the last token is separator token
				else if (CheckIsTokenSeparator(lastToken))
				{
					pass = true;
				}

				// Two adjacent non-separator tokens, such as a number followed directly by an
				// identifier, are rejected. The error points at the earlier token.
				if (!pass)
				{
					// Otherwise, raise an error
					throw new ScannerException(string.Format(CultureInfo.InvariantCulture, "Cannot parse input expression starting at line {0}, column {1}.", lastToken.SourceLine, lastToken.SourceColumn))
					{
						Index = lastToken.StartIndex,
						SourceLine = lastToken.SourceLine,
						SourceColumn = lastToken.SourceColumn
					};
				}
			}
		}

        /// <summary>
        /// cheks if the token is one of the separator tokens. Expecting the Token: is token separator or not
        /// </summary>
        private static bool CheckIsTokenSeparator(Token token)
		{
			bool isSeparator = false;
			// Number, identifier, version, instrument and string tokens are not separators, so
			// they need a blank or a separator between them.
			switch (token.Type)
			{
				case TokenType.Comma:
				case TokenType.Operator:
				case TokenType.Parenthesis:
				case TokenType.Brackets:
				case TokenType.Newline:
					isSeparator = true;
					break;
			}
			return isSeparator;
		}
	}
}
