using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Carries a message to show to the user about an error.
    /// </summary>
    public class ErrorMessageEventArgs : EventArgs
    {
        public ErrorMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
