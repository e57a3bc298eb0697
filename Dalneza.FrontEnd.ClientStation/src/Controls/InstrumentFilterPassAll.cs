using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    /// <summary>
    /// Instrument filter that keeps every instrument.
    /// </summary>
    public class InstrumentFilterPassAll : IInstrumentFilter
    {
        public bool Allow(Instrument instrument)
        {
            return true;
        }
    }
}
