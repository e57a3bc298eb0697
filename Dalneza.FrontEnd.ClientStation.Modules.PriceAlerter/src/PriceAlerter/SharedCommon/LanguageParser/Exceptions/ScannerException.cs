using System;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions
{
	/// <summary>
	/// A character sequence the scanner cannot turn into a token; the position is that of the
	/// failing text.
	/// </summary>
	[Serializable]
	public class ScannerException : LanguageParserException
	{
		public ScannerException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Absolute index in the expression.
		/// </summary>
		public int Index { get; set; }

		public int SourceLine { get; set; }

		public int SourceColumn { get; set; }
	}
}
