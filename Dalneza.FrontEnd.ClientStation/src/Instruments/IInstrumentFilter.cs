using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    /// <summary>
    /// Summary description for IInstrumentFilter.
    /// </summary>
    public interface IInstrumentFilter
    {
        /// <summary>
        /// Returns true to keep the instrument.
        /// </summary>
        bool Allow(Instrument instrument);
    }
}
