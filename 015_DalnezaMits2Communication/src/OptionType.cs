using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;


namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// These are sequential codes, not flags. For example, BinaryPut (3) equals VanillaPut |
    /// VanillaCall, so never combine or mask these values.
    /// </summary>
    [Serializable]
    public enum OptionType
    {
        None = 0x0,

        /// <summary>
        /// From 1 to 0x0E each put has an odd code and its call the next even code.
        /// </summary>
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
        /// DoubleBinaryNoTouch is 0x0F (15), the highest code, even though it is listed before 0x7
        /// to 0x0E. New members must avoid every number from 1 to 15.
        /// </summary>
        [ComAliasName("ClmCsDoubleBinaryNoTouch")]
        DoubleBinaryNoTouch = 0x0F,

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
        /// <summary>
        /// The double knock options take 0x0B to 0x0E in the same put-then-call order as the single
        /// knock options at 0x7 to 0x0A.
        /// </summary>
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
    }
}
