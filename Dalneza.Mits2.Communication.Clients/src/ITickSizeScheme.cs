namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Tick size rules that depend on price level.
    /// </summary>
    public interface ITickSizeScheme
    {
        /// <summary>
        /// Tick size at the given price without regard to direction.
        /// </summary>
        double GetTickSize(double price);

        /// <summary>Gets the tick size for a given price and action (i.e. buy, sell, mid ,leg)</summary>
        double GetTickSize(double price, PriceDirection direction);

        /// <summary>Gets the entire price range for a given price and action (i.e. buy, sell, mid ,leg) and returns lowPrice and highPrice in outparameters.</summary>
        /// <returns>The tick size which has been used to calculate the range.</returns>
        double GetTickSizeRange(double price, PriceDirection direction, out double lowPrice, out double highPrice);
    }
}
