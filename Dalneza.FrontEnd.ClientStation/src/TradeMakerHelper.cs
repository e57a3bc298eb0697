using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TradeMakerHelper
    {
        /// <summary>
        /// Gets the flag indicating that this instrument can be used (passed to TradeMaker)
        /// </summary>
        /// <param name="instrumentData">The data to analyze</param>
        /// <returns>True if the instrument is tradable</returns>
        public static bool IsInstrumentOkForTm(InstrumentData instrumentData)
        {
            // Tradability is the sole condition for passing an instrument to TradeMaker.
            return instrumentData.IsTradable;
        }
    }
}
