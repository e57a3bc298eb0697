/*
 * Declares shared enumerations, the ObjectCreator delegate that builds an object from an IDataRow,
 * and the IOptionCacheConnectionHandler contract.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    #region Enumerations

    internal enum DefaultPackType
    {
        None = 0,
        Double
    }

    /// <summary>
    /// PackSizeType is stored as a byte, with values running from 0 to 8 here.
    /// </summary>
    public enum PackSizeType : byte
    {
        None = 0,
        Byte,
        Int16,
        UInt16,
        Int32,
        UInt32,
        NInt16,
        NInt32,
        Double
    }

    public enum ConnectionManagerErrors
    {
        None = 0,
        ReconnectFailed,
        AuthenticatinoTokenFailedToReceive,
        AuthenticatinoSessionExpiered,
        UnsupportedAuthenticationMethod,
        ReconnectAttemptsUsedUp
    }

    public enum ConnectionManagerState
    {
        Idle,
        Connecting,
        WatingToReconnect,
        ReconnectingToFeds,
        ReconnectingToSso,
    }

    #endregion

    public delegate T ObjectCreator<T>(IDataRow row);

    /// <summary>
    /// CacheDataStatus is numbered from NoData = 0 up to RequiresRefresh = 3.
    /// </summary>
    internal enum CacheDataStatus
    {
        NoData = 0,
        WaitingForData,
        DataAvailable,
        RequiresRefresh
    }

    #region Specialized Contracts

    public interface IOptionCacheConnectionHandler : IDisposable
    {
        OptionCache OptionCache { get; set; }
        bool RequestByOptionRootId(int optionRootId, byte[] dataHash);
        void Invalidate();

        IConnectionSubObject SubObject { get;  }
    }

    #endregion

    /// <summary>
    /// MinSize members carry the explicit values 2 and 4, not sequential ones.
    /// </summary>
    internal enum MinSize
    {
        String = 2,
        DataTable = 4,
    }
}
