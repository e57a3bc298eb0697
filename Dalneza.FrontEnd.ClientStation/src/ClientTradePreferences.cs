using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// The trade region and the instrument types the client is interested in, chosen with a
    /// workspace (template) or taken from the current workspace.
    /// </summary>
    public class ClientTradePreferences
    {
        public ClientTradePreferences(TradeRegion tradeRegion, InstrumentTypes instrumentsOfInterest)
        {
            TradeRegion = tradeRegion;
            InstrumentsOfInterest = instrumentsOfInterest;
        }

        public TradeRegion TradeRegion { get; private set; }

        public InstrumentTypes InstrumentsOfInterest { get; private set; }
    }
}
