/*
 * Holds three tick size scheme column names; "TickSizeSchemeID" matches
 * InstrumentListColumns.TickSizeSchemeId.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class TickSizeSchemeListColumns
	{
		public const string TickSizeSchemeId = "TickSizeSchemeID";
		public const string HighPrice = "HighPrice";
		public const string TickSize = "TickSize";
	}

}
