using System;
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// List of instruments that can hand out a frozen snapshot.
	/// </summary>
	public sealed class InstrumentDataList : ListBase<InstrumentData>
	{
		public InstrumentDataList()
		{

		}


		public InstrumentDataList(int capacity)
			: base(capacity)
		{

		}


		public InstrumentDataList(IEnumerable<InstrumentData> source)
			: base(source)
		{

		}

		/// <summary>
		/// Returns itself if already read-only, otherwise a read-only copy; the original stays
		/// writable.
		/// </summary>
		public InstrumentDataList AsReadOnly()
		{
			if (IsReadOnly) return this;
			var result = new InstrumentDataList(this);
			result.MakeReadOnly();
			return result;
		}

		/// <summary>
		/// A new writable list of the instruments that match, in list order.
		/// </summary>
		public InstrumentDataList FindAll(Predicate<InstrumentData> match)
		{
			var result = new InstrumentDataList();
			FindAll(match, result);
			return result;
		}

		/// <summary>
		/// Removes later entries equal to an earlier one (same symbol and a shared type bit), so the
		/// first of each stays in place.
		/// </summary>
		public void RemoveDuplicates()
		{
			CheckReadOnly();
			var seen = new HashSet<InstrumentData>();
			InnerList.RemoveAll(instrument => !seen.Add(instrument));
		}
	}
}
