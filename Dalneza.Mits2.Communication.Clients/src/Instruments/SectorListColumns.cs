/*
 * Holds four sector column names; "SectorID" has the same value as InstrumentListColumns.SectorId.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{

	static class SectorListColumns
	{
		public const string SectorId = "SectorID";
		public const string Name = "Name";
		public const string Description = "Description";
		public const string ParentSectorId = "ParentSectorID";
	}
}
