namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines constants for disclaimer system subcommands.
    /// </summary>
    public enum DisclaimerSystemSubCommands : byte
    {
        /// <summary>
        /// Zero is the default for an uninitialised value.
        /// </summary>
        Unknown = 0,
        Request = 1,
        Response = 2,
        DisclaimerData = Request,
        Respond = Response,
        ResponseAcknowledge = 3
    }
}
