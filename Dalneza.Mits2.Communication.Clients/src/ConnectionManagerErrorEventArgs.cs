/*
 * Carries the failure kind and its text for AutomaticReconnectFailed, fixed at construction. The
 * text may be empty.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    public class ConnectionManagerErrorEventArgs : EventArgs
    {
        public ConnectionManagerErrors Error { get; private set; }

        public string ErrorText { get; private set; }

        public ConnectionManagerErrorEventArgs(ConnectionManagerErrors error, string errorText)
        {
            Error = error;
            ErrorText = errorText;
        }
    }
}
