using System;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// A message for the shell's message bar with its icon. NoMessage is the one instance that means
    /// "clear the current message"; handlers compare it by reference.
    /// </summary>
    public class UserMessageEventArgs : EventArgs
    {
        public static readonly UserMessageEventArgs NoMessage = new UserMessageEventArgs(string.Empty, StatusIcon.Information);

        public UserMessageEventArgs(string message, StatusIcon icon)
        {
            Message = message;
            Icon = icon;
        }

        public string Message { get; private set; }

        public StatusIcon Icon { get; private set; }
    }
}
