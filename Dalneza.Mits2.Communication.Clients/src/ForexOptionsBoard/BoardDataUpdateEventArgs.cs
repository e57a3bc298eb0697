using System;
using System.Collections.ObjectModel;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
	/// <summary>
	/// Defines the update event args passed when a board data is updated.
	/// </summary>
	[Serializable]
	public class BoardDataUpdateEventArgs : BoardDataBaseEventArgs
	{
		/// <summary>
		/// Initializes an instance of the event args.
		/// </summary>
		/// <param name="subscriptionId">The ID of the subscription the event refers to.</param>
		/// <param name="symbol">The symbol the board is for.</param>
		/// <param name="strategyType">The strategy type the board represents.</param>
		/// <param name="accountId">The ID of the account used to calculate the data.</param>
		/// <param name="amount">The amount used to calculate the data.</param>
		/// <param name="midPrice">The spot mid price.</param>
		/// <param name="fields">The fields that the board data is updated with.</param>
		/// <param name="data">The data corresponding to the lookup cells according to their distances from spot.</param>
		public BoardDataUpdateEventArgs(int subscriptionId, string symbol, ForexOptionStrategyTypes strategyType, string accountId, double amount, double midPrice, System.Collections.Generic.IList<BoardField> fields, System.Collections.Generic.IList<BoardContractData> data)
			: base(subscriptionId, symbol, strategyType, accountId, amount)
		{
			// The base keeps subscription ID, symbol, strategy type, account and amount. Only the
			// mid price and the two lists are added here.
			this.MidPrice = midPrice;
			// Both lists are wrapped, not copied, so later changes to fields or data show through.
			// A null list makes the ReadOnlyCollection constructor throw ArgumentNullException.
			this.Fields = new ReadOnlyCollection<BoardField>(fields);
			this.ContractData = new ReadOnlyCollection<BoardContractData>(data);
		}

		/// <summary>
		/// The spot mid price.
		/// </summary>
		public double MidPrice { get; private set; }
		
		/// <summary>
		/// The fields that the board data is updated with.
		/// </summary>
		public ReadOnlyCollection<BoardField> Fields { get; private set; }
		
		/// <summary>
		/// The data corresponding to the lookup cells according to their distances from spot.
		/// </summary>
		public ReadOnlyCollection<BoardContractData> ContractData { get; private set; }
	}
}
