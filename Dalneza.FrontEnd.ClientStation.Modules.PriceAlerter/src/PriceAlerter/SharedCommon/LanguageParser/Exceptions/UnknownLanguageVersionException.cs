using System;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser.Exceptions
{
	/// <summary>
	/// The expression declares no language version (0) or one newer than the parser supports.
	/// </summary>
	[Serializable]
	public class UnknownLanguageVersionException : LanguageParserException
	{
		public UnknownLanguageVersionException(int languageVersion, string message)
			: base(message)
		{
			LanguageVersion = languageVersion;
		}

		public int LanguageVersion { get; private set; }
	}
}
