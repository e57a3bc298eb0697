namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Ids of the instrument sectors the instrument trees sort before the others (the bond and cash
	/// sectors of the instrument cache).
	/// </summary>
	public enum InstrumentSectors
	{
		GovernmentBonds = 1001,
		CorporateBonds = 1002,
		CashAssets = 1003,
	}
}
