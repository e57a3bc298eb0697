/*
 * Converts instrument subtypes to mask values and back, with one switch for each direction. Any
 * value without its own case falls to the default, which is Undefined going forward and None going
 * back. The two maps are not exact inverses: None goes forward to Undefined, but only NoSubType
 * comes back as None. The three CFD subtypes also collapse to Undefined, so a round trip loses
 * them.
 */
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Helpers
{
    public static class SubTypeHelper
    {
        public static InstrumentSubTypeMask MapToSubTypeMask(InstrumentSubTypes subType)
        {
            switch (subType)
            {
                // None maps to Undefined, not to NoSubType.
                case InstrumentSubTypes.None:
                    return InstrumentSubTypeMask.Undefined;
                // The names differ here: ForexMetal maps to PreciousMetals, and the reverse switch
                // maps it back.
                case InstrumentSubTypes.ForexMetal:
                    return InstrumentSubTypeMask.PreciousMetals;
                case InstrumentSubTypes.Etc:
                    return InstrumentSubTypeMask.Etc;
                case InstrumentSubTypes.Continuous:
                    return InstrumentSubTypeMask.Continuous;
                case InstrumentSubTypes.Etf:
                    return InstrumentSubTypeMask.Etf;
                case InstrumentSubTypes.Etn:
                    return InstrumentSubTypeMask.Etn;
                // These three CFD subtypes have no mask of their own. For example,
                // CfdOnForexFutures goes to Undefined and then comes back as None.
                case InstrumentSubTypes.CfdOnForexFutures:
                case InstrumentSubTypes.CfdOnInterestRatesOrBonds:
                case InstrumentSubTypes.CfdOnFuturesStockIndices:
                    return InstrumentSubTypeMask.Undefined;
                case InstrumentSubTypes.Rights:
                    return InstrumentSubTypeMask.Rights;
                case InstrumentSubTypes.Warrant:
                    return InstrumentSubTypeMask.Warrant;
                default:
                    return InstrumentSubTypeMask.Undefined;
            }
        }

        public static InstrumentSubTypes MapToInstrumentSubTypes(InstrumentSubTypeMask instrumentSubTypeMask)
        {
            switch (instrumentSubTypeMask)
            {
                // This is the only mask case that yields None explicitly; Undefined reaches None
                // through the default.
                case InstrumentSubTypeMask.NoSubType:
                    return InstrumentSubTypes.None;
                case InstrumentSubTypeMask.PreciousMetals:
                    return InstrumentSubTypes.ForexMetal;
                case InstrumentSubTypeMask.Etc:
                    return InstrumentSubTypes.Etc;
                case InstrumentSubTypeMask.Continuous:
                    return InstrumentSubTypes.Continuous;
                case InstrumentSubTypeMask.Etf:
                    return InstrumentSubTypes.Etf;
                case InstrumentSubTypeMask.Etn:
                    return InstrumentSubTypes.Etn;
                case InstrumentSubTypeMask.Rights:
                    return InstrumentSubTypes.Rights;
                case InstrumentSubTypeMask.Warrant:
                    return InstrumentSubTypes.Warrant;
                default:
                    return InstrumentSubTypes.None;
            }
        }
    }
}
