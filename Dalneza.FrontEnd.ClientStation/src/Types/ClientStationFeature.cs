namespace Dalneza.FrontEnd.ClientStation.Types
{
    public enum ClientStationFeature
    {
        /// <summary>
        /// The values are explicit, so reordering leaves them unchanged.
        /// </summary>
        TradeMaker = 0,
        MarginPreview = 1,
        NonOptionBoardForexOptions = 2,

        // Further members the callers use.
        AllocationKeyPreview = 3,
        AllowTradingDisabling = 4,
        ClientAllocations = 5,
        CurrentOrderPreview = 6,
        EnableTac = 7,
        // The Shell's name of the TradeMaker feature (on when the TradeMaker dialog module is listed).
        OldMarketMaker = TradeMaker,
        // The Shell's and the FX ticket's names of the FX options feature (on when a Trade.Forex.Options ticket module is listed).
        OptionParameters = NonOptionBoardForexOptions,
        OptionTradeMaker = 10,
        OptionsEnabled = NonOptionBoardForexOptions,
        PreAllocation = 12,
        PreviewPositionBuildUp = 13,
        TradeMakerAdvertising = 14,
        TradeProps = 15,
    }
}
