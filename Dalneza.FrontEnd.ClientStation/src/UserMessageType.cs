namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The file is named TradingType.cs, but the type it declares is UserMessageType.
    /// </summary>
    public enum UserMessageType
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,
        Information,
        Warning,
        Error,

        // Further members the callers use.
        Info,
    }
}
