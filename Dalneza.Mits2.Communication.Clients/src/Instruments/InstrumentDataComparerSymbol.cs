/*
 * Orders instrument records for symbol-based listings by a chain of tie-breaks: category, then
 * membership of a shared continuous series, then preferences among multi-leg instruments, then
 * option-chain order, and finally symbol. The preferred base UIC, the preferred series UICs and
 * the minimum expiry are fixed by the constructor and read on every Compare. The optional cache is
 * used only to look up leg expiries. A negative result places the first argument earlier.
 */
using Dalneza.Mits2.Communication.Clients.Internal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    internal class InstrumentDataComparerSymbol : Comparer<InstrumentData>
    {
        /// <summary>
        /// A value of -1 means no preferred base. That switches off the whole leg section and the
        /// preferred-base test for options.
        /// </summary>
        private readonly int _preferredBaseUic;
        private readonly int[] _preferredContinuousSeriesUics;
        /// <summary>
        /// A null argument is stored as default(DateTime), which Compare treats as meaning there is
        /// no minimum expiry.
        /// </summary>
        private readonly DateTime _preferredMinExpiryDate;
        private readonly InstrumentCacheData _cache;

        public InstrumentDataComparerSymbol(int preferredBaseUic = -1,
            int[] preferredContinuousSeriesUics = null,
            DateTime? preferredMinExpiryDate = null,
            InstrumentCacheData cache = null)
        {
            _preferredBaseUic = preferredBaseUic;
            _preferredContinuousSeriesUics = preferredContinuousSeriesUics;
            _preferredMinExpiryDate = preferredMinExpiryDate ?? default(DateTime);
            _cache = cache;
        }

        public override int Compare(InstrumentData ix, InstrumentData iy)
        {
            // A null is reported as equal to anything, so it is not pushed to either end of the
            // order.
            if (ReferenceEquals(ix, iy))
                return 0;
            if (ix == null || iy == null)
                return 0;

            // Subtracting the categories puts the lower category value first.
            int retVal = ix.InstrumentCategory - iy.InstrumentCategory;
            if (retVal != 0)
                return retVal;

            // Within one continuous series, the series' own instrument (its Uic equals
            // ContinuousInstrumentUic) comes first. The rest follow by ascending expiry.
            if (ix.ContinuousInstrumentUic != -1
                && ix.ContinuousInstrumentUic == iy.ContinuousInstrumentUic)
            {
                if (ix.Uic == ix.ContinuousInstrumentUic)
                    return -1;
                if (iy.Uic == iy.ContinuousInstrumentUic)
                    return 1;

                return DateTime.Compare(ix.ExpiryDate, iy.ExpiryDate);
            }

            if (_preferredBaseUic != -1
                && ix.HasUnderlyingLegs
                && iy.HasUnderlyingLegs)
            {
                int cmp = 0;
                bool isFirstLeg = false;

                // An instrument whose legs all appear in the preferred series list sorts before
                // one that has any leg outside it. If both or neither qualify, the comparison
                // falls through.
                if (_preferredContinuousSeriesUics != null)
                {
                    bool anyNonContiguousX = ix.UnderlyingLegs.Legs.Any(l => !_preferredContinuousSeriesUics.Contains(l.Uic));
                    bool anyNonContiguousY = iy.UnderlyingLegs.Legs.Any(l => !_preferredContinuousSeriesUics.Contains(l.Uic));
                    if (!anyNonContiguousX && anyNonContiguousY)
                        return -1;
                    if (anyNonContiguousX && !anyNonContiguousY)
                        return 1;
                }

                // Legs are compared position by position up to the longer list, and a missing leg
                // reads as -1. Example: with legs [100, 200] against [100, 300] and preferred base
                // 300, position 0 matches, then position 1 returns 1, so the second instrument
                // sorts first.
                for (int i = 0; i < Math.Max(ix.UnderlyingLegs.Legs.Count, iy.UnderlyingLegs.Legs.Count); i++)
                {
                    int ixLeft = i < ix.UnderlyingLegs.Legs.Count ? ix.UnderlyingLegs.Legs[i].Uic : -1;
                    int iyRight = i < iy.UnderlyingLegs.Legs.Count ? iy.UnderlyingLegs.Legs[i].Uic : -1;

                    if (ixLeft != iyRight)
                    {
                        if (ixLeft == _preferredBaseUic)
                            return -1;
                        if (iyRight == _preferredBaseUic)
                            return 1;

                        // Leg expiries act as a tie-break only when the first legs matched, no
                        // expiry result is held yet, a cache exists and both instruments have a
                        // leg at this position.
                        if (isFirstLeg && cmp == 0 && _cache != null
                            && i < ix.UnderlyingLegs.Legs.Count && i < iy.UnderlyingLegs.Legs.Count)
                        {
                            var cachedLegX = InstrumentCache.GetInstrument(ixLeft, ix.UnderlyingLegs.Legs[i].InstrumentType, _cache, InstrumentTypes.Undefined);
                            if (cachedLegX.IsValid)
                            {
                                var cachedLegY = InstrumentCache.GetInstrument(iyRight, iy.UnderlyingLegs.Legs[i].InstrumentType, _cache, InstrumentTypes.Undefined);
                                if (cachedLegY.IsValid)
                                {
                                    cmp = DateTime.Compare(cachedLegX.ExpiryDate, cachedLegY.ExpiryDate);
                                    // The minimum expiry can override expiry order. If one leg
                                    // expires before the minimum and the other after it, the later
                                    // leg wins even though its expiry is later.
                                    if (_preferredMinExpiryDate != default(DateTime) && cmp != 0)
                                    {
                                        if (cmp < 0)
                                        {
                                            if (DateTime.Compare(cachedLegX.ExpiryDate, _preferredMinExpiryDate) < 0
                                                && DateTime.Compare(cachedLegY.ExpiryDate, _preferredMinExpiryDate) > 0)
                                            {
                                                return 1;
                                            }
                                        }
                                        else if (DateTime.Compare(cachedLegY.ExpiryDate, _preferredMinExpiryDate) < 0
                                            && DateTime.Compare(cachedLegX.ExpiryDate, _preferredMinExpiryDate) > 0)
                                        {
                                            return -1;
                                        }
                                    }
                                    cmp = DateTime.Compare(cachedLegX.ExpiryDate, cachedLegY.ExpiryDate);
                                }
                            }
                        }
                    }
                    else if (i == 0)
                    {
                        isFirstLeg = true;
                    }
                }

                // The held expiry result applies only if no later position matched the preferred
                // base.
                if (cmp != 0)
                    return cmp;
            }

            // Options on different bases put the preferred base first, or else fall through to the
            // symbol. Options on the same base order by expiry, then ascending strike, then the
            // enum value of the trade type.
            if (ix.BaseInstrumentUic != -1 
                && ix.IsOption
                && iy.IsOption)
            {
                if (ix.BaseInstrumentUic != iy.BaseInstrumentUic)
                {
                    if (ix.BaseInstrumentUic == _preferredBaseUic)
                        return -1;
                    if (iy.BaseInstrumentUic == _preferredBaseUic) 
                        return 1;
                }
                else if (ix.BaseInstrumentUic == iy.BaseInstrumentUic)
                {                        
                    var res = DateTime.Compare(ix.ExpiryDate, iy.ExpiryDate);
                    if (res != 0)
                        return res;

                    if (ix.ContractOptionStrike != iy.ContractOptionStrike)
                    {
                        return ix.ContractOptionStrike > iy.ContractOptionStrike ? 1 : -1;
                    }

                    if (ix.ContractOptionTradeType != iy.ContractOptionTradeType)
                        return (int)ix.ContractOptionTradeType < (int)iy.ContractOptionTradeType ? -1 : 1;
                }
            }

            // As the last tie-break, symbols are compared ignoring case, using the invariant
            // culture.
            retVal = string.Compare(ix.Symbol, iy.Symbol, StringComparison.InvariantCultureIgnoreCase);
            if (retVal != 0)
                return retVal;

            return 0;
        }
    }
}
