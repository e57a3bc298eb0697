using System;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Option order price update. InitialPriceFields is set only on the first update after the
	/// instrument was set; BoxedPrice is NaN when the update carried none.
	/// </summary>
	[Serializable]
	public class OptionPriceUpdateEventArgs : PriceUpdateEventArgs
	{
		public OptionPriceUpdateEventArgs(PriceInfo priceInfo, double bid, double ask, double boxedPrice,
			InitialOptionPriceFields initialPriceFields, double estimatedCostToExercise, double commissionIfFilled)
			: base(priceInfo)
		{
			Bid = bid;
			Ask = ask;
			BoxedPrice = boxedPrice;
			InitialPriceFields = initialPriceFields;
			EstimatedCostToExercise = estimatedCostToExercise;
			CommissionIfFilled = commissionIfFilled;
		}

		public double Bid { get; private set; }
		public double Ask { get; private set; }
		public double BoxedPrice { get; private set; }
		public InitialOptionPriceFields InitialPriceFields { get; private set; }
		public double EstimatedCostToExercise { get; private set; }
		public double CommissionIfFilled { get; private set; }
	}
}
