using System;
using System.Collections.Generic;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class SymbolConstructionLegComparer : IComparer<InstrumentData>
    {

        /// <summary>
        /// Compares two instruments by breaking up the instrument into:
        ///  - option: all legs of the same expiry are grouped together,
        ///            then grouped by put/call type, each sorted by strike
        ///  - other: instruments are compared by Instrument.CompareTo
        /// </summary>
        /// <returns>
        /// Less than zero if the x parameter is less than the y parameter,
        /// zero if the x parameter is equal to the y parameter, and
        /// greater than zero if the x parameter is greater than the y parameter.
        /// </returns>
        public int Compare(InstrumentData x, InstrumentData y)
        {
            // Option ordering applies only when both sides are options; any null or non-option
            // pair falls through to InstrumentData.CompareTo, which throws if x is null.
            if (x != null && x.IsOption && y != null && y.IsOption)
            {
                if (x.ExpiryDate != y.ExpiryDate)
                {
                    if (x.ExpiryDate < y.ExpiryDate)
                        return -1;
                    else
                        return 1;
                }
                else
                if (x.ContractOptionTradeType != y.ContractOptionTradeType)
                {
                    // Within one expiry, calls sort before puts.
                    if (x.ContractOptionTradeType == PutCallType.Call)
                        return -1;
                    else
                        return 1;
                }
                else
                if (x.ContractOptionStrike != y.ContractOptionStrike)
                    return x.ContractOptionStrike.CompareTo(y.ContractOptionStrike);
            }
            // Also reached by two options with equal expiry, type and strike, so ties are broken
            // by the instrument's own ordering.
            return x.CompareTo(y);
        }
    }
}
