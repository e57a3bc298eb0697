using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Tells that the data of a subscription changed; <see cref="Data"/> is the default value when
    /// there is no data for it (any more).
    /// </summary>
    public class InstrumentAlerterEventArgs<T, TSubscription> : EventArgs
    {
        public InstrumentAlerterEventArgs(TSubscription instrument, T data)
        {
            Instrument = instrument;
            Data = data;
        }

        public TSubscription Instrument { get; private set; }

        public T Data { get; private set; }
    }
}
