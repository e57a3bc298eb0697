/*
 * Holds three column names for instrument descriptions, keyed per UIC and language code.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class InstrumentDescriptionListColumns
	{
		public const string Uic = "UIC";
		public const string LanguageCode = "LanguageCode";
		public const string Description = "Description";
	}
}
