/*
 * Holds forex DMA instrument entries, looked up by Uic and client class together, with a read-only
 * copy.
 */
using System.Collections.Generic;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.ForexDmaInstrumentInfo
	/// </summary>
	public sealed class ForexDmaInstrumentList : ListBase<ForexDmaInstrumentInfo>
	{
		public ForexDmaInstrumentList()
		{
		}

		/// <summary>
		/// Private, so lists are built from a source only through AsReadOnly.
		/// </summary>
		private ForexDmaInstrumentList(IEnumerable<ForexDmaInstrumentInfo> source) : base(source)
		{
		}

		public ForexDmaInstrumentList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			ForexDmaInstrumentList result = new ForexDmaInstrumentList(this);
			result.MakeReadOnly();
			return result;
		}

		public ForexDmaInstrumentInfo Find(int uic, int clientClassForex)
		{
			// Both Uic and ClientClassForex must match; the first such entry wins, else the
			// default value.
			return InnerList.Find(mi => ( (mi.Uic == uic) && (mi.ClientClassForex == clientClassForex) ));
		}
	}
}
