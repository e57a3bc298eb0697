namespace Dalneza.Mits2.Communication.Enums
{
    /// <summary>
    /// List of flags sent with messages to identify subtype for a given instrument type.
    /// Sent as eg instrumentPropertiesMessage.SubType field.
    /// </summary>
    /// <remarks>
    /// Also, it doesnt make sense to treat Energy as just another spot(stock, forex, CFD).
    /// Take the SpotDisplayProvider-InstrumentBitmask or something out of generic connect-control<br/>
    /// Needs to know the instrument type/content and decide on the fly WHICH bitmask to use. (not hardcode it's one)
    /// </remarks>
    enum SubType
    {
        /// <summary>
        /// Each value n matches InstrumentSubTypeMask flag 2^n, so None maps to NoSubType (1) and
        /// Fund 14 gives 16384. Values 12 and 15 are unused in both enums.
        /// </summary>
        None = 0,

        Etf = 1,

        Rights = 2,
        
        Warrant = 3,

        Etn = 4,

        Etc = 5,

        Continuous = 6,
        
        StockOption = 7,

        FutureOption = 8,

        StockIndexOption = 9,

        PreciousMetals = 10,

        FutureStrategy = 11,

        Ndf = 13,

        Fund = 14,

        ZeroDiscountBonds = 16,

        MixedDiscountBonds = 17,

        DiscountedBonds = 18,
        
        SpanishSicav = 19,
    }
}
