/*
 * Orders instrument legs so that pairs of option legs are ranked by expiry, then put or call, then
 * strike. Any pair it cannot rank that way falls back to each leg's original sort index.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation
{
	public class DefiningLegComparer : IComparer<IInstrumentLeg>
	{
		public int Compare(IInstrumentLeg x, IInstrumentLeg y)
		{
			if (x.InstrumentData != null && x.InstrumentData.IsOption
				&& y.InstrumentData != null && y.InstrumentData.IsOption)
			{
				// We want the most recent month dates earlier.
				if (x.InstrumentData.ExpiryDate != y.InstrumentData.ExpiryDate)
				{
					// A later expiry sorts first: if x expires after y, x gets -1 and is placed
					// ahead.
					return (x.InstrumentData.ExpiryDate > y.InstrumentData.ExpiryDate) ? -1 : 1;
				}
				else if (x.InstrumentData.ContractOptionTradeType != y.InstrumentData.ContractOptionTradeType)
				{
					// At the same expiry, a put sorts ahead of a call.
					return x.InstrumentData.ContractOptionTradeType == Mits2.Communication.PutCallType.Put ? -1 : 1;
				}
				else if (x.InstrumentData.ContractOptionTradeType == Mits2.Communication.PutCallType.Call
					&& y.InstrumentData.ContractOptionTradeType == Mits2.Communication.PutCallType.Call)
				{
					// Calls have reversed strike order.
					if (x.InstrumentData.ContractOptionStrike != y.InstrumentData.ContractOptionStrike)
					{
						// Two calls with strikes 100 and 110 give CompareTo -1, negated to 1, so
						// the 110 call comes first; equal strikes fall through to the index.
						return -1 * x.InstrumentData.ContractOptionStrike.CompareTo(y.InstrumentData.ContractOptionStrike);
					}
				}
				else if (x.InstrumentData.ContractOptionStrike != y.InstrumentData.ContractOptionStrike)
				{
					// Reached for two legs of the same type other than call, such as two puts,
					// which sort by ascending strike.
					return x.InstrumentData.ContractOptionStrike.CompareTo(y.InstrumentData.ContractOptionStrike);
				}
			}

			// Used for non-option legs, legs without instrument data, and option legs that tie on
			// every key above.
			return x.OriginalSortIndex.CompareTo(y.OriginalSortIndex);
		}
	}
}
