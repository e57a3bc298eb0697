/*
 * Immutable event data for a received trade idea: its id and, optionally, the TradeIdea itself.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
public class TradeIdeaReceivedEventArgs : EventArgs
{
		private readonly int _recommendationId;
		private readonly TradeIdea _recommendation;

		/// <summary>
		/// Only the id is stored here, so Recommendation stays null.
		/// </summary>
		public TradeIdeaReceivedEventArgs(int recommendationId)
		{
			_recommendationId = recommendationId;
		}

		/// <summary>
		/// tradeIdea must be non-null, as its Id is read immediately.
		/// </summary>
		public TradeIdeaReceivedEventArgs(TradeIdea tradeIdea)
		{
			_recommendationId = tradeIdea.Id;
			_recommendation = tradeIdea;
		}

		public int RecommendationId { get { return _recommendationId; } }

		public TradeIdea Recommendation { get { return _recommendation; } }
}
}
