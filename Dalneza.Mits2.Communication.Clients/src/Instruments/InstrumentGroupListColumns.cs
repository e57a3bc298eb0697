/*
 * Holds five instrument group column names; "TradeRegionID" and "CollectionID" are also defined in
 * TradeRegionListColumns and InstrumentGroupCollectionListColumns.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{

	static class InstrumentGroupListColumns
	{
		public const string IndicesId = "IndicesID";
		public const string Name = "Name";
		public const string Uic = "UIC";
		public const string TradeRegionId = "TradeRegionID";
		public const string CollectionId = "CollectionID";
	}

}
