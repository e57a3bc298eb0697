namespace Dalneza.FrontEnd.ClientStation.Instruments
{
    public enum ViewStates
    {
        /// <summary>
        /// MixedView is the default value, 0.
        /// </summary>
        MixedView,
        ExchangeView,
        SectorView
    }
}
