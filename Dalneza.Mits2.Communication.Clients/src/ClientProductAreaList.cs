/*
 * Wraps product-area entries in a list that can be sealed into a read-only copy and searched by
 * area id.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.ClientProductAreaInfo
	/// </summary>
	public sealed class ClientProductAreaList : ListBase<ClientProductAreaInfo>
	{
		public ClientProductAreaList()
		{
		}

		public ClientProductAreaList(int capacity) : base(capacity)
		{
		}

		public ClientProductAreaList(IEnumerable<ClientProductAreaInfo> source)
			: base(source)
		{
		}

		public ClientProductAreaList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			// Sealing a copy rather than this list keeps the caller's instance writable.
			ClientProductAreaList result = new ClientProductAreaList(this);
			result.MakeReadOnly();
			return result;
		}

		public ClientProductAreaInfo Find(int areaId)
		{
			// Returns the first entry whose Id matches, or the default value when none does.
			return InnerList.Find(mi => mi.Id == areaId);
		}
	}
}
