/*
 * Checks SubTypeHelper's mapping between InstrumentSubTypes and InstrumentSubTypeMask in both
 * directions: sub types with a mask of their own survive a round trip, while a CFD sub type gets
 * Undefined and a mask with two bits set maps to None.
 */
using Dalneza.Mits2.Communication.Enums;
using Dalneza.Mits2.Communication.Helpers;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>Instrument sub types against the server's sub-type masks (Dalneza.Mits2.Communication.Common).</summary>
    public class SubTypeHelperTests
    {
        [Fact]
        public void SubTypesWithAMaskRoundTrip()
        {
            // Each of these sub types maps to a mask and back to the same sub type.
            foreach (var subType in new[] { InstrumentSubTypes.ForexMetal, InstrumentSubTypes.Etf, InstrumentSubTypes.Etn, InstrumentSubTypes.Warrant })
                Assert.Equal(subType, SubTypeHelper.MapToInstrumentSubTypes(SubTypeHelper.MapToSubTypeMask(subType)));
        }

        [Fact]
        public void CfdSubTypesAndCombinedMasksAreNotRecovered()
        {
            // A CFD sub type maps to the Undefined mask, so it cannot be recovered.
            Assert.Equal(InstrumentSubTypeMask.Undefined, SubTypeHelper.MapToSubTypeMask(InstrumentSubTypes.CfdOnForexFutures));
            // A mask combining two sub types maps to None, not to either one of them.
            Assert.Equal(InstrumentSubTypes.None, SubTypeHelper.MapToInstrumentSubTypes(InstrumentSubTypeMask.Etf | InstrumentSubTypeMask.Etn));
        }
    }
}
