/*
 * Carries a message text and a numeric icon value for shell messages.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces
{
    public class ShellMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public int Icon { get; set; }
    }
}
