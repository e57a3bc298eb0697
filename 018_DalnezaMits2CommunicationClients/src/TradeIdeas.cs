using System;

namespace Dalneza.Mits2.Communication.Clients {
    [Serializable]
    public enum TradeIdeaState {
        /// <summary>
        /// Open is 0 and therefore the default.
        /// </summary>
        Open,
        Closed,
        Active = Open
    }

    /// <summary>
    /// Each state is one bit. ReadWhileActive is 0x01 + 0x02 = 0x03.
    /// </summary>
    [Serializable, Flags]
    // ReSharper disable once InconsistentNaming
    public enum TradeIdeaUserState {
        None = 0,
        Read = 0x0001,
        Active = 0x0002,
        Taken = 0x0004,
        ReadWhileActive = Read + Active,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        Favorite = 0x8,
        Hidden = 0x10,
        Seen = Read,
    }
}
