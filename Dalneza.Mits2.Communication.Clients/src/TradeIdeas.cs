using System;

namespace Dalneza.Mits2.Communication.Clients {
    [Serializable]
    public enum TradeIdeaState {
        /// <summary>
        /// Open is 0 and therefore the default.
        /// </summary>
        Open,
        Closed,
        Active = Open,
        New = Open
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

        // Names the client modules use: the states above, and new flags
        Favorite = 0x0008,
        Hidden = 0x0010,
        ClosedNew = None,
        OpenNew = Active,
        ClosedRead = Read,
        OpenRead = ReadWhileActive,
        RemoveNew = Read,
        Seen = Read,
        Looked = Read,
        Handled = Read,
        Workedon = Taken
    }
}
