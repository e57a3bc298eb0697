// Stand-in for the trading server: the trade ideas (TradeMaker recommendations) of the TradeIdea
// records of the data file. Entry, target and stop are worked out at start from the instrument's seed
// price and the record's percentages; each user's read/taken state of each idea is kept while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		private readonly DateTime _started = DateTime.Now;
		private readonly Dictionary<KeyValuePair<int, int>, int> _tradeIdeaStates = new Dictionary<KeyValuePair<int, int>, int>();

		/// <summary>The ideas (all, or the one with the id) as rows of the Recommendation table, with the user's state.</summary>
		internal AdoTable TradeIdeas(int userId, int id = 0)
		{
			var table = new AdoTable();
			foreach (XElement idea in _root.Elements("TradeIdea").Where(i => id == 0 || (int)i.Attribute("RecommendationID") == id))
			{
				InstrumentData instrument = FindInstrument((string)idea.Attribute("Symbol"));
				int sign = (string)idea.Attribute("BuySell") == "Sell" ? -1 : 1;
				Func<string, double> price = percent => Math.Round(instrument.Seed * (1 + sign * (double)idea.Attribute(percent) / 100), instrument.Decimals);
				DateTime created = _started.AddHours(-(double)idea.Attribute("HoursAgo"));
				int state;
				lock (_tradeIdeaStates)
					_tradeIdeaStates.TryGetValue(new KeyValuePair<int, int>(userId, (int)idea.Attribute("RecommendationID")), out state);
				table.Add("RecommendationID", (int)idea.Attribute("RecommendationID"), "RecommendationTypesID", (int)idea.Attribute("RecommendationTypesID"),
					"TypeName", (string)idea.Attribute("TypeName"), "BuySell", (string)idea.Attribute("BuySell"), "Description", (string)idea.Attribute("Description"),
					"Author", (string)idea.Attribute("Author"), "AnalysisUrl", (string)idea.Attribute("AnalysisUrl"), "Active", (bool)idea.Attribute("Active"),
					"ClosedType", (int)idea.Attribute("ClosedType"), "InstrumentName", instrument.Symbol, "ContractType", (string)idea.Attribute("ContractType") ?? (string)instrument.Record.Attribute("ContractType"), "UIC", instrument.Uic,
					"EntryPrice", price("EntryPercent"), "CloseLimit", price("TargetPercent"), "CloseStop", Math.Round(instrument.Seed * (1 - sign * (double)idea.Attribute("StopPercent") / 100), instrument.Decimals),
					"OrderTypeEntry", (double)(int)Enum.Parse(typeof(OrderType), (string)idea.Attribute("EntryOrderType")), "OrderTypeCloseLimit", (double)(int)OrderType.Limit, "OrderTypeCloseStop", (double)(int)OrderType.Stop,
					"CreateTime", created, "UpdateTime", created, "Expiration", created.AddDays(7), "RecommendationState", state);
			}
			return table;
		}

		public void SetTradeIdeaState(int userId, int id, int state)
		{
			lock (_tradeIdeaStates)
				_tradeIdeaStates[new KeyValuePair<int, int>(userId, id)] = state;
		}
	}
}
