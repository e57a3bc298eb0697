using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Encapsulates constants that define the supported order duration date types.
    /// </summary>
    [Flags]
    public enum DurationPeriod
    {
        /// <summary>
        /// Orders with no expiry date.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// Indicates that the order has a custom expiry date.
        /// </summary>
        CustomDate = 0x1,

        /// <summary>
        /// Indicates that the order has an expiry date in one week (7 days) from the trade date.
        /// </summary>
        OneWeek = 0x2,

        /// <summary>
        /// Indicates that the order has an expiry date in one month from the trade date.
        /// </summary>
        OneMonth = 0x4,

        /// <summary>
        /// Indicates that the order has an expiry date on the end of the week.
        /// </summary>
        EndWeek = 0x8,

        /// <summary>
        /// Indicates that the order has an expiry date at the end of the month.
        /// </summary>
        EndMonth = 0x10,

        /// <summary>
        /// Indicates that the order has an expiry date at the end of the year.
        /// </summary>
        EndYear = 0x20,

        /// <summary>
        /// Indicates that the order has an expiry date at the end of the contract
        /// </summary>
        EndContract = 0x40,

        /// <summary>
        /// Orders with any expiry date.
        /// </summary>
        All = 0x7f,

        /// <summary>
        /// Orders with mixed expiry dates.
        /// </summary>
        Default = 0x3f,
        Day = 0x80,

        // Names the client modules use: the periods above, and new periods with their own bits
        CurrentDay = 0x100,
        Tomorrow = 0x200,
        GoodWeek = 0x400,
        GoodMonth = 0x800,
        CurrentWeek = 0x1000,
        CurrentMonth = 0x2000,
        Tenor = 0x4000,
        EndOfQuarter = 0x8000,
        EndOfHalfYear = 0x10000,
        EndOfSession = 0x20000,
        Unknown = None,
        Unspecified = None,
        Invalid = None,
        Infinity = None,
        Custom = CustomDate,
        Daily = CustomDate,
        GoodTillAnotherDate = CustomDate,
        LastTradingDate = CustomDate,
        Week = OneWeek,
        NextWeek = OneWeek,
        Month = OneMonth,
        NextMonth = OneMonth,
        EndOfWeek = EndWeek,
        EndOfMonth = EndMonth,
        EndOfYear = EndYear,
        ExpiryDate = EndContract,
        Today = Day,
        OneDay = Day,
        GoodForDay = Day,
        DeadlineTime = Day
    }
}
