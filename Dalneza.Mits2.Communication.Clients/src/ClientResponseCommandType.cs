namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines constants that identify the type of client response command.
    /// </summary>
    public enum ClientResponseCommandType
    {
        /// <summary>
        /// Zero is the default. The documented responses start at 1.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Urlas have not been resolved by the server.
        /// </summary>
        Unresolved = 1,

        /// <summary>
        /// Invalid response.
        /// </summary>
        Invalid = 2,

        /// <summary>
        /// Response containing a URL to show.
        /// </summary>
        ShowUrl = 3,

        /// <summary>
        /// Module-specific response.
        /// </summary>
        Module = 4,

        /// <summary>
        /// Login-combine-pace response.
        /// </summary>
        LoginPace = 5,

        // Other names of the same commands
        None = Unknown,
        Open = Unresolved,
        LoadModuleFromPanel = Unresolved,
        Error = Invalid,
        Undefined = Invalid,
        NavigationWindow = ShowUrl,
        LoadModuleFromUrl = Module,
        SendLoginPace = LoginPace,
    }
}
