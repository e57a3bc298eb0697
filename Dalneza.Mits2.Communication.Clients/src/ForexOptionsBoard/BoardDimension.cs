using System;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    /// <summary>
    /// Expiry values use the low byte and strike and barrier values use the next byte. Expiry2 and
    /// Strike2 keep bits free for a second axis of each.
    /// </summary>
    [Serializable]
    public enum BoardDimension
    {
        None = 0x00000000,
        Expiry = 0x00000001,
        Expiry2 = 0x00000002, // !Intentionally not used, in the future this will allow for a 2D layout.
        Strike = 0x00000100,
        Strike2 = 0x00000200, // !Intentionally not used, in the future this will allow for a 2D layout.
        Barrier = 0x00000400,
        ExpirationDate = Expiry,
        DealDate = 0x00000004,
        StrikePrice = Strike,
        Volatility = 0x00000800
    }
}
