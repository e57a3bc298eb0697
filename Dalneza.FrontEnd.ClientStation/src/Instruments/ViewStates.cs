/*
 * Lists instrument view states. Several names are aliases of the first three states, and the
 * further views start at 3.
 */
namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    public enum ViewStates
    {
        MixedView,
        ExchangeView,
        SectorView,

        // Names the callers use, and further views.
        Mixed = MixedView,
        SelectExchangeForPreciousMetalsSectorForBasicMaterials = MixedView,
        ByExchange = ExchangeView,
        SelectOnExchanges = ExchangeView,
        BySector = SectorView,
        SelectOnSectors = SectorView,
        All = 3,
        Chart = 4,
        FXRates = 5,
        InstrumentList = 6,
    }
}
