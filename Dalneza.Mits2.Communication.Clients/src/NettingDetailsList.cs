/*
 * Holds netting records indexed by a 64-bit key built from the opening and closing position ids,
 * with a read-only copy.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Read only collection for Dalneza.Mits2.Communication.Clients.NettingDetails
	/// </summary>
	public sealed class NettingDetailsList : IndexedListBase<long, NettingDetails>
	{
		public NettingDetailsList() {}

		private NettingDetailsList(IEnumerable<NettingDetails> source, bool readOnly = false) : base(source)
		{
			if (readOnly)
			{
				MakeReadOnly();
			}
		}

		public NettingDetailsList AsReadOnly()
		{
			if (IsReadOnly)
			{
				return this;
			}
			NettingDetailsList result = new NettingDetailsList(this);
			result.MakeReadOnly();
			return result;
		}

		/// <summary>
		/// The uint cast stops a negative closing id from sign-extending over the high half; for
		/// example opening 1 and closing -1 give 0x00000001FFFFFFFF.
		/// </summary>
		protected override long GetKey(NettingDetails nettingDetails)
		{
			// Key = [ OpeningPositionId (32 bits, MSB) ][ ClosingPositionId (32 bits, LSB) ]
			return (((long)nettingDetails.OpeningPositionId) << 32) | ((uint)nettingDetails.ClosingPositionId);
		}
	}
}
