namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Codes passed with a user message: the message is shown once the window it belongs to has
    /// closed (DisplayOnClosed), and stays modal to the application (Modal).
    /// </summary>
    internal static class UserMessageFlags
    {
        public const int Modal = 0x0001;
        public const int DisplayOnClosed = 0x2000;
    }
}
