/*
 * Carries one instrument's alert state through an event. The constructor sets all four values
 * once, and the private setters keep them fixed afterwards.
 */
using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The alert state of an instrument, as an <see cref="IInstrumentStateProvider"/> reports it.
    /// </summary>
    public class InstrumentStateEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is checked, so a null instrument or alert text is passed on as given.
        /// </summary>
        public InstrumentStateEventArgs(Instrument instrument, bool inAlert, int iconIndex, string alertText)
        {
            Instrument = instrument;
            InAlert = inAlert;
            IconIndex = iconIndex;
            AlertText = alertText;
        }

        public Instrument Instrument { get; private set; }

        public bool InAlert { get; private set; }

        public int IconIndex { get; private set; }

        public string AlertText { get; private set; }
    }
}
