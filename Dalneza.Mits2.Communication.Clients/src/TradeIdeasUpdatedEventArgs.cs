/*
 * Immutable event data pairing an int id and an Instrument with a TradeIdeaList, all fixed by the
 * constructor and exposed through read-only getters.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
public class TradeIdeasUpdatedEventArgs : EventArgs
{
		private readonly int _id;
		private readonly Instrument _instrument;
		private readonly TradeIdeaList _list;

		public TradeIdeasUpdatedEventArgs(int id, Instrument instrument, TradeIdeaList list)
		{
			_id = id;
			_instrument = instrument;
			_list = list;
		}

		public int Id { get { return _id; } }

		public Instrument Instrument { get { return _instrument; } }

		public TradeIdeaList List { get { return _list; } }
}
}
