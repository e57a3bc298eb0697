using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
	/// <summary>
	/// Defines the event args passed when a spot mid price is updated.
	/// </summary>
	[Serializable]
	public class SpotMidPriceUpdateEventArgs : BoardLayoutBaseEventArgs
	{
		/// <summary>
		/// Initializes an instance of the event args.
		/// </summary>
		/// <param name="layoutSubscriptionId">The client ID of the forex options layout subscription the update event refers to.</param>
		/// <param name="symbol">The symbol the spot mid price refers to.</param>
		/// <param name="strategyType">The strategy type the spot mid price refers to.</param>
		/// <param name="spotMidPrice">The current spot mid price.</param>
		public SpotMidPriceUpdateEventArgs(int layoutSubscriptionId, string symbol, ForexOptionStrategyTypes strategyType, double spotMidPrice)
			: base(layoutSubscriptionId)
		{
			// The base holds only the layout subscription ID, so symbol and strategy type are kept
			// here to say which symbol and strategy within that layout the price applies to.
			this.Symbol = symbol;
			this.StrategyType = strategyType;
			this.SpotMidPrice = spotMidPrice;
		}

		/// <summary>
		/// The symbol the spot mid price refers to.
		/// </summary>
		public string Symbol { get; private set; }

		/// <summary>
		/// The strategy type the spot mid price refers to.
		/// </summary>
		public ForexOptionStrategyTypes StrategyType { get; private set; }

		/// <summary>
		/// The current spot mid price.
		/// </summary>
		public double SpotMidPrice { get; private set; }
	}
}
