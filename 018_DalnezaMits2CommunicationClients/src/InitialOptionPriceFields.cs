using System;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// The order distance limits sent once, with the first price of an option instrument.
	/// </summary>
	[Serializable]
	public class InitialOptionPriceFields
	{
		public InitialOptionPriceFields(double maxInMarket, double maxFromMarket)
		{
			MaxInMarket = maxInMarket;
			MaxFromMarket = maxFromMarket;
		}

		public double MaxInMarket { get; private set; }
		public double MaxFromMarket { get; private set; }
	}
}
