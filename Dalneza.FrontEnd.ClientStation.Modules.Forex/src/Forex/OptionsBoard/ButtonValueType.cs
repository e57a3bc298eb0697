namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
    /// <summary>
    /// This enumeration defines the different values that can be 
    ///  displayed on the option-tiles.
    /// </summary>
    public enum ButtonValueType
    {
        /// <summary>
        /// Show the number of the real (exact) Bid/Ask Price.
        /// </summary>
        Price,
        /// <summary>
        /// Show the number of the Bid/Ask Premium.
        /// </summary>
        Premium,
        /// <summary>
        /// Show the Bid/Ask Price as a percentage.
        /// </summary>
        Percent
    }
}
