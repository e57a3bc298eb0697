namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines the various price value type.
    /// </summary>
    public enum PriceValueFormat
    {
        /// <summary>
        /// Zero means no format. The implicit values run Price=1, PipsOrTicks=2, Percentage=3, so
        /// inserting a member would renumber the ones after it.
        /// </summary>
        None = 0,
        Price,
        PipsOrTicks,
        Percentage,

        // Names the order forms use: the formats above, and the forex forms' further formats
        PiPointDays = 4,
        Xau = 5,
        Xag = 6,
        NotDefined = None,
        Absolute = Price,
        AbsolutePrice = Price,
        UnitPrice = Price,
        Standard = Price,
        PipsInTerms = PipsOrTicks,
        Points = PipsOrTicks,
        Ticks = PipsOrTicks,
        PriceDistance = PipsOrTicks,
        PiPipette = PipsOrTicks,
        Percentile = Percentage,
        PricePercentage = Percentage,
    }
}
