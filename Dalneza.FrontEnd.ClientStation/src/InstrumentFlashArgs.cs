/*
 * Event data holding one flag, set at construction, telling whether the alert icon shows.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class InstrumentFlashArgs : EventArgs
    {
        public bool ShowAlertIcon { get; private set; }
        public InstrumentFlashArgs(bool showAlertIcon)
        {
            ShowAlertIcon = showAlertIcon;
        }
    }
}
