namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary> Defines the possible states of an instrument group
    /// - None : Not initialized.
    /// - Static : When entire content must be supplied by user (error if not).
    /// - Position : When a group contain a dynamic set of instruments tracking the open positions in the book.
    /// - General : When a group contain instrument based on a dynamic set of filtering criteria.
    /// </summary>
    public enum InstrumentGroupType
    {
        /// <summary>
        /// Values are stored as plain numbers, so existing ones must not be renumbered.
        /// </summary>
        None = 0x00,
        Static = 0x01,
        Position = 0x02,
        General = 0x03,

        // Names the instrument builder uses
        Regular = Static,
        InstrumentGroup = General,

        // Names the instrument tree and news use
        InstrumentPairsCollection = 0x04,
        SourceBased = Static,
        InstrumentsCollection = Static,
        Positions = Position,
        PositionsSourceBased = Position,
        Category = General,
        Instrument = General,
        StocksAndContracts = General
    }
}
