namespace Dalneza.FrontEnd.ClientStation.Netting
{
    /// <summary>    Looks up instrument definitions known locally or from the data server. </summary>
    public class DefaultNetInstrumentLookUp : IProvideNetInstrumentLookUp
    {
        /// <summary>
        /// Resolves through the shell's shared instrument store; the netter uses this to map orders
        /// to instrument data.
        /// </summary>
        public Dalneza.Mits2.Communication.Clients.InstrumentData GetInstrument(Dalneza.Mits2.Communication.Clients.Instrument instrument)
        {
            return ClientStation.Shell.Instruments.GetInstrument(instrument);
        }
    }
}
