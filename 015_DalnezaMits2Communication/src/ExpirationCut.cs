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
        Unknown         = 9,
    }
}
