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

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        PricePercentage = Percentage,
        Ticks = PipsOrTicks,
        UnitPrice = Price,
    }
}
