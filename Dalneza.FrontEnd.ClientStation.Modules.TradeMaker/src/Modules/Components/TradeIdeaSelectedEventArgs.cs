using System;

namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    /// <summary>
    /// Raised when the selected trade idea changes. DelayMarkAsRead is true when the grid moved the
    /// selection itself rather than the user, so the idea is not marked as read yet.
    /// </summary>
    public class TradeIdeaSelectedEventArgs : EventArgs
    {
        public TradeIdeaSelectedEventArgs(bool delayMarkAsRead)
        {
            DelayMarkAsRead = delayMarkAsRead;
        }

        public bool DelayMarkAsRead { get; private set; }
    }
}
