using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
	/// <summary>
	/// Specifies error event args returned after a board subscription request that was rejected by the server.
	/// </summary>
	[Serializable]
	public class BoardDataErrorEventArgs : BoardDataBaseEventArgs
	{
		/// <summary>
		/// Initializes an instance of the event args.
		/// </summary>
		/// <param name="subscriptionId">The ID of the subscription the event refers to.</param>
		/// <param name="symbol">The symbol the board is for.</param>
		/// <param name="strategyType">The strategy type the board represents.</param>
		/// <param name="accountId">The ID of the account used to calculate the data.</param>
		/// <param name="amount">The amount used to calculate the data.</param>
		/// <param name="error">The error that rejected the board subscription.</param>
		public BoardDataErrorEventArgs(int subscriptionId, string symbol, ForexOptionStrategyTypes strategyType, string accountId, double amount, BoardSubscriptionError error)
			: base(subscriptionId, symbol, strategyType, accountId, amount)
		{
			// Only the error is added. The base values identify which subscription request the
			// server rejected, so a handler can match the error to it.
			this.Error = error;
		}

		/// <summary>
		/// The error that rejected the board subscription.
		/// </summary>
		public BoardSubscriptionError Error { get; private set; }
	}
}
