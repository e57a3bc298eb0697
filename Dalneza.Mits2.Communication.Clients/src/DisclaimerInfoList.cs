/*
 * Keeps disclaimer entries in a list that can be sealed into a read-only copy and filtered by
 * disclaimer key.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.IDisclaimerInfo
	/// </summary>
	public sealed class DisclaimerInfoList : ListBase<IDisclaimerInfo>
	{
		public DisclaimerInfoList()
		{
		}

		public DisclaimerInfoList(int capacity) : base(capacity)
		{
		}

		public DisclaimerInfoList(IEnumerable<IDisclaimerInfo> source)
			: base(source)
		{
		}

		public DisclaimerInfoList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			// Same copy-then-seal step; the source list stays writable.
			DisclaimerInfoList result = new DisclaimerInfoList(this);
			result.MakeReadOnly();
			return result;
		}

		public IList<IDisclaimerInfo> Find(string disclaimerKey)
		{
			// Returns all matches in list order as a new list, which is empty when none match.
			return InnerList.FindAll(d => d.DisclaimerKey == disclaimerKey);
		}
	}
}
