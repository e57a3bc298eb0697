/*
 * Holds three trade region column names; "TradeRegionID" matches
 * InstrumentGroupListColumns.TradeRegionId.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class TradeRegionListColumns
	{
		public const string TradeRegionId = "TradeRegionID";
		public const string Name = "Name";
		public const string CountryCodes = "CountryCodes";
	}
}
