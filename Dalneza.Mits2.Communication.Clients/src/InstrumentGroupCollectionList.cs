/*
 * A typed ListBase list of InstrumentGroupCollection whose AsReadOnly hands out a read-only copy
 * instead of locking the list itself.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	public sealed class InstrumentGroupCollectionList : ListBase<InstrumentGroupCollection>
	{
		public InstrumentGroupCollectionList()
		{

		}


		public InstrumentGroupCollectionList(int capacity)
			: base(capacity)
		{

		}


		public InstrumentGroupCollectionList(IEnumerable<InstrumentGroupCollection> source)
			: base(source)
		{

		}


		public InstrumentGroupCollectionList AsReadOnly()
		{
			// A read-only list is returned unchanged; otherwise a copy is built from this list's
			// items and only that copy gets MakeReadOnly.
			if (IsReadOnly) return this;
			var result = new InstrumentGroupCollectionList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
