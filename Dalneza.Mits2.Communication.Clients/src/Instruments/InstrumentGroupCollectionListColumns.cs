/*
 * Holds instrument group collection column names; "CollectionID" is also the value of
 * InstrumentGroupListColumns.CollectionId.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class InstrumentGroupCollectionListColumns
	{
		public const string CollectionId = "CollectionID";
		public const string Name = "Name";
		public const string FallbackIndicesId = "FallbackIndicesID";
	}
}
