namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines operations which can be done on the cloud settings, read/write.
    /// </summary>
    public enum CloudReadWriteOperation : byte
    {
        /// <summary>
        /// There is no zero member, so a default-initialised value is not a valid operation.
        /// </summary>
        Read = 1,
        Write = 2,
    }
}
