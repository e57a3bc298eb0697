/*
 * Numbers order durations from 0 to 18 as a serializable enum; codes 0 to 8 carry COM alias names,
 * and most later members are extra names for existing codes.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Serialized values are these numbers, so renumbering a member changes how saved durations
    /// read back.
    /// </summary>
    [Serializable]
    public enum DurationType
    {
        [ComAliasName("ClmUnknown")]
        None = 0,
        [ComAliasName("ClmGTCOrder")]
        Gtc = 1,
        /// <summary>
        /// GtcOrder shares 1 with Gtc, so the two compare equal and ToString on 1 may give either
        /// name.
        /// </summary>
        [Obsolete("Use Gtc")]
        GtcOrder = 1,
        [ComAliasName("ClmDayOrder")]
        DayOrder = 2,
        [ComAliasName("ClmFillOrKill")]
        FillOrKill = 3,
        [ComAliasName("ClmIOC")]
        Ioc = 4,
        [ComAliasName("ClmAtOpening")]
        AtOpening = 5,
        [ComAliasName("ClmAtClose")]
        AtClose = 6,
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Gtd")]
        [ComAliasName("ClmGTDOrder")]
        Gtd = 7,
        /// <summary>
        /// GoodTillDate shares 7 with Gtd in the same way, so switch statements cannot list both.
        /// </summary>
        [Obsolete("Use Gtd")]
        GoodTillDate = 7,
        /// <summary>
        /// Period and Custom alias this obsolete 8 without carrying the Obsolete attribute.
        /// </summary>
        [ComAliasName("ClmGFPOrder")]
        [Obsolete("Unused/unsupported")]
        GoodForPeriod = 8,
        GoodTillCancel = Gtc,
        Day = DayOrder,
        ImmediateOrCancel = Ioc,
        AtTheOpen = AtOpening,
        AtTheClose = AtClose,
        Unknown = None,
        /// <summary>
        /// The sTrD_ names reuse the codes above, except sTrD_AllNowOrCancel and sTrD_AllOrNone,
        /// which add 9 and 10.
        /// </summary>
        sTrD_Unspecified = None,
        sTrD_GoodTillCancel = Gtc,
        sTrD_GoodForDay = DayOrder,
        sTrD_FillOrKill = FillOrKill,
        sTrD_ImmOrCancel = Ioc,
        sTrD_GoodTillDate = Gtd,
        sTrD_AllNowOrCancel = 9,
        sTrD_AllOrNone = 10,
        Undefined = None,
        Unspecified = None,
        Empty = None,
        /// <summary>
        /// Every name from DAY to EndOfDay is 2, so a switch on duration can hold only one case for
        /// them.
        /// </summary>
        DAY = DayOrder,
        DO = DayOrder,
        Day_Only = DayOrder,
        OrderDay = DayOrder,
        GoodForDay = DayOrder,
        Today = DayOrder,
        TillEndOfDay = DayOrder,
        EndOfDay = DayOrder,
        Date = Gtd,
        GTD = Gtd,
        GoodTillCustom = Gtd,
        /// <summary>
        /// The GTC spellings all resolve to 1.
        /// </summary>
        GTC = Gtc,
        GoodTillCancelled = Gtc,
        GoodUntilCancel = Gtc,
        GoodUntilCanceled = Gtc,
        Good_Till_Cancel = Gtc,
        IOC = Ioc,
        IoC = Ioc,
        ImmediateOrKill = Ioc,
        FillorKill = FillOrKill,
        /// <summary>
        /// AllOrNone is 10 through sTrD_AllOrNone.
        /// </summary>
        AllOrNone = sTrD_AllOrNone,
        Period = GoodForPeriod,
        Custom = GoodForPeriod,
        /// <summary>
        /// DayFOK to PriceStreamDependent add 11 to 18; GoodForWeek then reuses 14 from EndOfWeek.
        /// </summary>
        DayFOK = 11,
        DayNoDelay = 12,
        DayOrCancel = 13,
        EndOfWeek = 14,
        EndOfMonth = 15,
        EndOfQuarter = 16,
        FAS = 17,
        PriceStreamDependent = 18,
        GoodForWeek = EndOfWeek,
    }
}
