namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    /// <summary>
    /// Whether a request names one subscription or all of them; sent as a byte.
    /// </summary>
    internal enum OptionBoardUnsubscribeMode : byte
    {
        Specified = 0,
        All = 1
    }
}
