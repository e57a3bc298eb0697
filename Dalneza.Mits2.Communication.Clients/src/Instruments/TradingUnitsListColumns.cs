/*
 * Holds the three column names of a trading units list as string constants.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class TradingUnitsListColumns
	{
		public const string Key = "Key";
		public const string LanguageCode = "LanguageCode";
		public const string Text = "Text";
	}
}
