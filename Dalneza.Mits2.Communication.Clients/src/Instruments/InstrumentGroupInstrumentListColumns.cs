/*
 * Holds four column names for instruments within a group; "IndicesID" and "UIC" match the values
 * in InstrumentGroupListColumns.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	static class InstrumentGroupInstrumentListColumns
	{
		public const string IndicesId = "IndicesID";
		public const string Uic = "UIC";
		public const string InstrumentType = "InstrumentType";
		public const string DisplayOrder = "DisplayOrder";
	}
}
