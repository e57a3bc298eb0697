using System;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// The protocol of a message: the version byte of the message header.
    /// </summary>
    [Serializable]
    public enum ProtocolType : byte
    {
        None = 0,
        ClmTradeProtocol2_0 = 7,
    }
}
