namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Error codes reported with connection errors: no error, and the Windows socket codes.
    /// </summary>
    public static class ErrorCode
    {
        public const int NoError = 0;
        public const int WSAECONNRESET = 10054;
        public const int WSAETIMEDOUT = 10060;
        public const int WSAHOST_NOT_FOUND = 11001;
    }
}
