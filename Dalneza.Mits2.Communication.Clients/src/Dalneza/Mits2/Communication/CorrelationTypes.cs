using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for types of correlation.
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum CorrelationTypes : long
    {
        /// <summary>
        /// This is a 64-bit flags enum. Bits 2 and 3 are not assigned, so new flags must not reuse
        /// existing bit positions.
        /// </summary>
        None = 0,
        Allocation = 1L << 0,
        Synthetic = 1L << 1,
        Hedge = 1L << 4, // according to EDS
        PartnerHedge = 1L << 5, // according to EDS
        /// <summary>
        /// The comment marks this flag as compound; it is still a single bit here, not a
        /// combination of the hedge bits.
        /// </summary>
        AutoHedge = 1L << 6, // compound according to EDS
        ManualHedge = 1L << 7, // compound according to EDS
        Exercise = 1L << 8, // according to EDS
        Assignment = 1L << 9, // according to EDS
        AutoExercise = 1L << 10, // compound according to EDS
        AutoAssignment = 1L << 11, // compound according to EDS
        AutoAbandonment = 1L << 12, // compound according to EDS
        Split = 1L << 13, // according to EDS
        Rebooking = 1L << 14, // permanent reference + "soft link" according to EDS
        SocialTrade = 1L << 15, // according to EDS
        Strategy = 1L << 16,
        AutoTrade = 1L << 17, // according to EDS
        /// <summary>
        /// The bit is reserved under this name, so keep it in place to preserve the meaning of the
        /// bits above it.
        /// </summary>
        ReservedName_PrimeTrade = 1L << 18,
        TradingFloor = 1L << 19,
        TraianaDropCopyTrade = 1L << 20,
        ClientDefault = 1L << 21,
        ClosingTrade = 1L << 22,
        /// <summary>
        /// The purpose of this flag is to identify DMA(Direct Market Access) trades
        /// </summary>
        FxDmaTrade = 1L << 23,
        /// <summary>
        /// The purpose of this flag is to aggregate partially filled Market or ML orders and the cancelled orders exploded into FIX trades 1,2,6,S
        /// Only for internal use on prod when gateways perform order explosion
        /// </summary>
        PartiallyFilledAndExploded = 1L << 24,

        // Names the client modules use: the flags above, and new flags from bit 25
        Exit = 1L << 25,
        Linked = 1L << 26,
        HasStopLossCorrelationPart = 1L << 27,
        IsStopLossOrder = 1L << 28,
        HasTakeProfitCorrelationPart = 1L << 29,
        IsTakeProfitOrder = 1L << 30,
        PreTradeRisk = 1L << 31,
        FXOptAlgoOrder = 1L << 32,
        Unknown = None,
        Allocator = Allocation,
        TreatAsAllocationKey = Allocation,
        FromLinkedOrder = SocialTrade,
        HasSocialTradeCorrelationPart = SocialTrade,
        CloseOut = ClosingTrade,
    }
}
