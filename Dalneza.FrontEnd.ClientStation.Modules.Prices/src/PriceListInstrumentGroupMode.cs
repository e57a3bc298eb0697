namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Specifies the instrument group mode. The group mode is
    /// used by the Price display module to exclude instruments from
    /// the module's current instrument list depending on if the
    /// instrument is an individual member of a group.
    /// </summary>
    public enum PriceListInstrumentGroupMode
    {
        /// <summary>
        /// The instrument is not a member of a group.
        /// </summary>
        None = 0,

        /// <summary>
        /// The instrument is a member of a group.
        /// </summary>
        Group = 1,

        /// <summary>
        /// Is a member of a collection
        /// </summary>
        Collection = 2
    }
}
