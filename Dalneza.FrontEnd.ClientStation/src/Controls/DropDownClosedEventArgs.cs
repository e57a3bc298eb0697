/*
 * Event data for a closed drop-down that carries its close reason, which only the constructor
 * sets.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class DropDownClosedEventArgs : EventArgs
    {
        public DropDownClosedEventArgs(DropDownCloseReason reason)
        {
            Reason = reason;
        }

        public DropDownCloseReason Reason{ get; private set; }
    }
}
