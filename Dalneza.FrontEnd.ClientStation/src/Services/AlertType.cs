/*
 * Two alert kinds, 0 and 1; every added name aliases one, so Instrument and RecommendationSent
 * both equal TradeMakerAlert.
 */
namespace Dalneza.FrontEnd.ClientStation.Services
{
    public enum AlertType {
        News2Alert,
        TradeMakerAlert,

        // Further members the callers use.
        News = News2Alert,
        TradeMaker = TradeMakerAlert,
        Instrument = TradeMakerAlert,
        InstrumentGroup = TradeMakerAlert,
        RecommendationSent = TradeMakerAlert,
    }
}
