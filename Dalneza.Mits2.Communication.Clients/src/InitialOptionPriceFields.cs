using System;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// The order distance limits sent once, with the first price of an option instrument.
	/// </summary>
	[Serializable]
	public class InitialOptionPriceFields
	{
		public InitialOptionPriceFields(PriceFactors maxInMarket, PriceFactors maxFromMarket)
		{
			MaxInMarket = maxInMarket;
			MaxFromMarket = maxFromMarket;
		}

		public PriceFactors MaxInMarket { get; private set; }
		public PriceFactors MaxFromMarket { get; private set; }
	}
}
