/*
 * A typed ListBase list of MarginInfoData whose AsReadOnly returns a read-only copy.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	public sealed class MarginInfoDataList : ListBase<MarginInfoData>
	{
		public MarginInfoDataList()
		{

		}


		public MarginInfoDataList(int capacity)
			: base(capacity)
		{

		}


		public MarginInfoDataList(IEnumerable<MarginInfoData> source) 
			: base(source)
		{

		}

		public MarginInfoDataList AsReadOnly()
		{
			// An already read-only list returns itself; otherwise a new list filled from this one
			// is frozen instead.
			if (IsReadOnly) return this;
			var result = new MarginInfoDataList(this);
			result.MakeReadOnly();
			return result;
		}

	}
}
