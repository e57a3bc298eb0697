/*
 * Numbers the expiry cut as a serializable code from 0 to 14, with later members giving further
 * names to those codes.
 */
using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Unknown is 9, not 0. An unset field reads as None.
    /// </summary>
    [Serializable]
    public enum ExpirationCut
    {
        None            = 0,
        NewYork         = 1,
        Tokyo           = 2,
        Warsaw          = 3,
        Budapest        = 4,
        PreciousMetals  = 5,
        Turkey          = 6,
        Mexico          = 7,
        Moscow          = 8,
        /// <summary>
        /// An unset cut reads as None, so treating 0 and 9 alike means testing for both.
        /// </summary>
        Unknown         = 9,
        Unset = None,
        UNKNOWN = Unknown,
        NY = NewYork,
        New_York = NewYork,
        UsaNewYork = NewYork,
        TenAMNewYork = NewYork,
        StandardExpiryCut = NewYork,
        NipponTokyo = Tokyo,
        EuropeWarsaw = Warsaw,
        EuropeBudapest = Budapest,
        EuropeTurkey = Turkey,
        MexicoCity = Mexico,
        EuropeMoscow = Moscow,
        Paris_Moscow = Moscow,
        /// <summary>
        /// The newer cuts run on from 10, past Unknown, to UxBridge = 14.
        /// </summary>
        Wellington = 10,
        Melbourne_Wellington = 11,
        Ballard_Dubai = 12,
        Tallin_Riga = 13,
        UxBridge = 14,
    }
}
