/*
 * A typed ListBase list of ExchangeData whose AsReadOnly gives a read-only copy.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	public sealed class ExchangeDataList : ListBase<ExchangeData>
	{
		public ExchangeDataList()
		{

		}


		public ExchangeDataList(int capacity) 
			: base(capacity)
		{

		}


		public ExchangeDataList(IEnumerable<ExchangeData> source) 
			: base(source)
		{

		}

		public ExchangeDataList AsReadOnly()
		{
			// A list that is already read-only returns itself; otherwise a new list filled from
			// this one is made read-only, and this one stays writable.
			if (IsReadOnly) return this;
			var result = new ExchangeDataList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
