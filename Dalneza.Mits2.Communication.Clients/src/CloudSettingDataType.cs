namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants for the cloud setting-value data type.
    /// </summary>
    public enum CloudSettingDataType : short
    {
        /// <summary>
        /// None is -1 so that zero means Int.
        /// </summary>
        None = -1,
        Int = 0,
        String = 1,
        /// <summary>
        /// Sent by the server for a stored value it cannot interpret; the entry carries a message.
        /// </summary>
        Error = 2,
        Integer = Int,
        IntegerValue = Int,
        StringValue = String,
    }
}
