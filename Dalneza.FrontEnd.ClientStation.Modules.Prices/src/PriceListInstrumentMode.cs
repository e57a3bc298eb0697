namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Indicates the mode for the price list instrument.
    /// </summary>
    public enum PriceListInstrumentMode
    {
        /// <summary>
        /// Instrument is displayed as a normal instrument.
        /// </summary>
        Normal,

        /// <summary>
        /// Instrument is displayed in the left column in a group.
        /// </summary>
        Group,
    }
}
