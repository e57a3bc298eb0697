using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// List of trade regions that can hand out a frozen snapshot.
	/// </summary>
	public sealed class TradeRegionList : ListBase<TradeRegion>
	{
		public TradeRegionList()
		{

		}


		public TradeRegionList(int capacity)
			: base(capacity)
		{

		}


		public TradeRegionList(IEnumerable<TradeRegion> source) 
			: base(source)
		{

		}

		/// <summary>
		/// Returns itself if already read-only, otherwise a read-only copy; the original stays
		/// writable.
		/// </summary>
		public TradeRegionList AsReadOnly()
		{
			if (IsReadOnly) return this;
			var result = new TradeRegionList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
