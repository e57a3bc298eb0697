namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public static class UIMessageUtils
    {
        /// <summary>
        /// Callers pick the severity shown for an on-screen message from these three values.
        /// </summary>
        public enum MessageType { Error, Warning, Information }
    }
}
