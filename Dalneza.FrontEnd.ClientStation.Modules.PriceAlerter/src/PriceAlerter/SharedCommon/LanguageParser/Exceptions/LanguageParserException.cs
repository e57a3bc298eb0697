using System;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions
{
	/// <summary>
	/// Base of the errors the scanner and the parser raise for an alert condition they cannot read.
	/// </summary>
	[Serializable]
	public class LanguageParserException : Exception
	{
		public LanguageParserException(string message)
			: base(message)
		{
		}

		public LanguageParserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
