/*
 * Keeps release note entries in a list that can be handed out as a sealed read-only copy.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.ReleaseNoteInfo
	/// </summary>
	public sealed class ReleaseNoteList : ListBase<ReleaseNoteInfo>
	{
		public ReleaseNoteList()
		{ }

		public ReleaseNoteList(int capacity)
			: base(capacity)
		{ }

		public ReleaseNoteList(IEnumerable<ReleaseNoteInfo> source)
			: base(source)
		{ }

		public ReleaseNoteList AsReadOnly()
		{
			// An already read-only list is returned as is, so repeated calls allocate no new
			// copies.
			if (IsReadOnly)
			{
				return this;
			}
			ReleaseNoteList result = new ReleaseNoteList(this);
			result.MakeReadOnly();
			return result;
		}
	}
}
