/*
 * Codes for option kinds. Codes 1 to 15 carry ComAliasName aliases and are written in mixed order,
 * later names alias those codes, and 16 to 60 are plain sequential codes, so every integer from 0
 * to 60 has a name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;


namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Though written in hex, the values are codes, not bits: BinaryPut 0x3 is not VanillaPut |
    /// VanillaCall.
    /// </summary>
    [Serializable]
    public enum OptionType
    {
        /// <summary>
        /// None is 0, so default(OptionType) is None.
        /// </summary>
        None = 0x0,

        [ComAliasName("ClmCsVanillaPut")]
        VanillaPut = 0x1,

        [ComAliasName("ClmCsVanillaCall")]
        VanillaCall = 0x2,

        [ComAliasName("ClmCsBinaryPut")]
        BinaryPut = 0x3,

        [ComAliasName("ClmCsBinaryCall")]
        BinaryCall = 0x4,

        [ComAliasName("ClmCsOneTouch")]
        OneTouch = 0x5,


        [ComAliasName("ClmCsNoTouch")]
        NoTouch = 0x6,

        /// <summary>
        /// DoubleBinaryNoTouch is 0x0F (15) yet listed between NoTouch 6 and KnockInPut 7. Its
        /// number, not its place, fixes its value.
        /// </summary>
        [ComAliasName("ClmCsDoubleBinaryNoTouch")]
        DoubleBinaryNoTouch = 0x0F,

        /// <summary>
        /// The SuppressMessage attributes only quiet naming rule CA1702 for the compound words
        /// quoted in MessageId and have no effect at run time.
        /// </summary>
        [ComAliasName("ClmCsKnockInPut")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InPut")]
        KnockInPut = 0x7,

        [ComAliasName("ClmCsKnockInCall")]
        KnockInCall = 0x8,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OutPut")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "KnockOut")]
        [ComAliasName("ClmCsKnockOutPut")]
        KnockOutPut = 0x9,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OutCall")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "KnockOut")]
        [ComAliasName("ClmCsKnockOutCall")]
        KnockOutCall = 0x0A,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "InPut")]
        [ComAliasName("ClmCsDoubleKnockInPut")]
        DoubleKnockInPut = 0x0B,

        [ComAliasName("ClmCsDoubleKnockInCall")]
        DoubleKnockInCall = 0x0C,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OutPut")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "KnockOut")]
        [ComAliasName("ClmCsDoubleKnockOutPut")]
        DoubleKnockOutPut = 0x0D,
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "OutCall")]
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "KnockOut")]
        [ComAliasName("ClmCsDoubleKnockOutCall")]
        DoubleKnockOutCall = 0x0E,
        /// <summary>
        /// From here down, a name set equal to another member adds no new value, so ToString on 2
        /// may give VanillaCall, Call or SimpleCall.
        /// </summary>
        Call = VanillaCall,
        Put = VanillaPut,
        SimpleCall = VanillaCall,
        SimplePut = VanillaPut,
        Undefined = None,
        UNKNOWN = None,
        /// <summary>
        /// DoubleNoTouch is another name for 15.
        /// </summary>
        DoubleNoTouch = DoubleBinaryNoTouch,
        /// <summary>
        /// BinaryUpCall and BinaryUpPut reuse 4 and 3, while BinaryDownCall and BinaryDownPut below
        /// get their own codes, 20 and 21.
        /// </summary>
        BinaryUpCall = BinaryCall,
        BinaryUpPut = BinaryPut,
        /// <summary>
        /// Codes 16 to 60 are explicit and consecutive and carry no ComAliasName. A new code above
        /// 60 leaves every existing number intact.
        /// </summary>
        BarrierDownUp = 16,
        BarrierInOut = 17,
        BarrierOutIn = 18,
        BarrierUpDown = 19,
        BinaryDownCall = 20,
        BinaryDownPut = 21,
        Classic = 22,
        CommodityCall = 23,
        CommodityPut = 24,
        Digital = 25,
        DorsanixXauEurCall = 26,
        DorsanixXauEurDigitalCall = 27,
        DorsanixXauEurDigitalPut = 28,
        DorsanixXauEurPut = 29,
        DorsanixXauUsdCall = 30,
        DorsanixXauUsdDigitalCall = 31,
        DorsanixXauUsdDigitalPut = 32,
        DorsanixXauUsdPut = 33,
        DoubleBarrierDownUp = 34,
        DoubleBarrierInOut = 35,
        DoubleBarrierOutIn = 36,
        DoubleBarrierUpDown = 37,
        DoubleOneTouch = 38,
        GoOut = 39,
        IndexCall = 40,
        IndexFutures = 41,
        IndexPut = 42,
        MarGbpUsdSpxRangeCall = 43,
        MarGbpUsdSpxRangePut = 44,
        MarGbpUsdSpxVanillaCall = 45,
        MarGbpUsdSpxVanillaPut = 46,
        MarUsdJpySpxRangeCall = 47,
        MarUsdJpySpxRangePut = 48,
        MarUsdJpySpxVanillaCall = 49,
        MarUsdJpySpxVanillaPut = 50,
        NoTouchClassic = 51,
        OneTouchCall = 52,
        OneTouchClassic = 53,
        OneTouchPut = 54,
        OutsideOneTouch = 55,
        Spot = 56,
        SpotIndexFlatOrOneTouch = 57,
        SpotIndexRangeTrade = 58,
        StayIn = 59,
        Touch = 60,
    }
}
