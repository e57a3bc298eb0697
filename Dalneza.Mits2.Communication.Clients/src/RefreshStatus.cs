/*
 * Three refresh states with many aliases: UpToDate, Loaded, NotInProgress and Unchanged all equal
 * DataAvailable, which is 0.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public enum RefreshStatus
    {
        DataAvailable,
        Pending,
        Error,
        UpToDate = DataAvailable,
        RefreshRequested = Pending,
        SendFailed = Error,
        Loaded = DataAvailable,
        NotInProgress = DataAvailable,
        Unchanged = DataAvailable
    }
}
