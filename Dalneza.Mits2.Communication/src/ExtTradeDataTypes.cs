/*
 * Byte-sized codes for the kinds of extended trade data. The values 9 and 11 are unused.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum ExtTradeDataTypes : byte
    {
        UnknownType = 0,
        NewInstrBasic = 1,
        Greeks = 2,
        PriceInfo = 3,
        OptionRFQ = 4,
        SpotRFQ = 5,
        AmountDiff = 6,
        IncrementalSubscription = 7, 
        IncrementalUpdate = 8,
        AlgorithmicStrategyData = 10,
        RawAlgorithmicStrategyData = 12,
        /// <summary>
        /// These last three names are aliases with the same byte as an earlier member, so either
        /// name gives the same value.
        /// </summary>
        NewInstrumentBasic = NewInstrBasic,
        OptionsGreeks = Greeks,
        Algorithmic = AlgorithmicStrategyData,         
    }
}
