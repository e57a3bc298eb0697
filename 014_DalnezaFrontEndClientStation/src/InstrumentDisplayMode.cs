namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Summary description for InstrumentDisplayMode.
    /// </summary>
    public enum InstrumentDisplayMode
    {
        /// <summary>
        /// Tradable is the default value, 0.
        /// </summary>
        Tradable,
        SmartMode,
        All
    }
}
