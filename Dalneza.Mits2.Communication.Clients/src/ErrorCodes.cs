namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Error codes the caches report with their lists and updates; zero means no error.
    /// </summary>
    public static class ErrorCodes
    {
        public const int ERROR_SUCCESS = 0;
        public const int All_Succesfull = ERROR_SUCCESS;
    }
}
