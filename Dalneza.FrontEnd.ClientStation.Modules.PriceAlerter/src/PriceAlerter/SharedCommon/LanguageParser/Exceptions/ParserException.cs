using System;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions
{
	/// <summary>
	/// A token sequence the parser cannot read; carries the offending token when it lies inside the
	/// input.
	/// </summary>
	[Serializable]
	public class ParserException : LanguageParserException
	{
		public ParserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public int TokenIndex { get; set; }

		public Token Token { get; set; }
	}
}
