namespace Dalneza.FrontEnd.ClientStation.Types
{
    public enum ClientStationFeature
    {
        /// <summary>
        /// The values are explicit, so reordering leaves them unchanged.
        /// </summary>
        TradeMaker = 0,
        MarginPreview = 1,
        NonOptionBoardForexOptions = 2
    }
}
