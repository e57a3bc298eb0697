/*
 * A typed list of TradeIdea items built on ListBase. It adds a read-only view, lookup by id, and
 * filtered results returned as new TradeIdeaList instances.
 */
using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	public sealed class TradeIdeaList : ListBase<TradeIdea>
	{
		public TradeIdeaList()
		{
		}

		public TradeIdeaList(int capacity)
			: base(capacity)
		{
		}

		public TradeIdeaList(IEnumerable<TradeIdea> source)
			: base(source)
		{
		}

		private TradeIdeaList(List<TradeIdea> source, bool takeOwnership)
			: base(source, takeOwnership)
		{
		}

		public TradeIdeaList AsReadOnly()
		{
			// A list that is already read-only returns itself. Otherwise a new list is built from
			// this one's items and made read-only, and this list stays writable.
			if (IsReadOnly)
				return this;
			var result = new TradeIdeaList(this);
			result.MakeReadOnly();
			return result;
		}

		public TradeIdea Find(int id)
		{
			// Returns the first idea with a matching id, or the default value when none matches.
			return InnerList.Find(r => (r.Id == id));
		}

		public TradeIdeaList FindAll(Predicate<TradeIdea> match)
		{
			// The List from FindAll goes to the private constructor with takeOwnership set to
			// true.
			return new TradeIdeaList(InnerList.FindAll(match), true);
		}
	}
}
