/*
 * Holds four trading schedule column names; its key is spelled "Uic", not the "UIC" used in the
 * other column classes.
 */
namespace Dalneza.Mits2.Communication.Clients.Instruments
{

	static class TradingSchedulesColumns
	{
		public const string Schedule = "Schedule";
		public const string Uic = "Uic";
		public const string Time = "Time";
		public const string State = "State";
	}

}
