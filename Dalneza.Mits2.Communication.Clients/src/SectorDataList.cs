using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// List of sectors that can hand out a frozen snapshot.
	/// </summary>
	public sealed class SectorDataList : ListBase<SectorData>
	{
		public SectorDataList()
		{

		}


		public SectorDataList(int capacity)
			: base(capacity)
		{

		}


		public SectorDataList(IEnumerable<SectorData> source) 
			: base(source)
		{

		}

		/// <summary>
		/// Returns itself if already read-only, otherwise a read-only copy; the original stays
		/// writable.
		/// </summary>
		public SectorDataList AsReadOnly()
		{
			if (IsReadOnly) return this;
			var result = new SectorDataList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
