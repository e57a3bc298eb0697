/*
 * Carries an alert icon index and an alert text as event data, both set once in the constructor.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class InstrumentAlertArgs : EventArgs
    {
        public InstrumentAlertArgs(int alertIconIndex, string alertText)
        {
            AlertIconIndex = alertIconIndex;
            AlertText = alertText;
        }

        public int AlertIconIndex { get; private set; }
        public string AlertText { get; private set; }
    }
}
