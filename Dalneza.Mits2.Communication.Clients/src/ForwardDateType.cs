/*
 * Forward date choices for orders, stored as a byte, so every value must fit in 0 to 255. Fixed
 * tenors, IMM dates, spot, today and tomorrow each have their own number. The later names are
 * aliases: Default and SpotDate equal Spot (13), Today equals TOD (14), and Custom, Specific and
 * FromValueDate equal SelectedDate (1).
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines the constants that determine the forward date type for orders.
    /// </summary>
    [Serializable]
    public enum ForwardDateType : byte
    {
        None               = 0,
        SelectedDate       = 1,
        OneWeek            = 2,
        TwoWeeks           = 3,
        ThreeWeeks         = 4,
        OneMonth           = 5,
        TwoMonths          = 6,
        ThreeMonths        = 7,
        SixMonths          = 8,
        Imm1               = 9,    // all the IMM days will be handled dynamically in OrderSettings flags
        Imm2               = 10,
        Imm3               = 11,
        Imm4               = 12,
        Spot               = 13,
        SpotDate           = Spot,
        TOD                = 14,
        TOM                = 15,
        OvernightSpot      = 16,
        Option             = 17,
        ImmPerp1           = 18,
        ImmPerp2           = 19,
        TwelveMonths       = 20,
        Undefined          = None,
        Custom             = SelectedDate,
        Specific           = SelectedDate,
        FromValueDate      = SelectedDate,
        ImmFirst           = Imm1,
        ImmSecond          = Imm2,
        Default            = Spot,
        Today              = TOD,
        Imm                = Imm1,
        /// <summary>
        /// Date equals ThreeMonths (7), so a comparison against either name matches both.
        /// </summary>
        Date               = ThreeMonths
    }
}
