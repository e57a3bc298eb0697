namespace Dalneza.Mits2.Communication.Clients
{


    /// <summary>
    /// How a group's members are arranged: by exchange, by sector, or both mixed.
    /// </summary>
    public enum InstrumentGroupViewState
    {
        None = 0,
        Exchange,
        Sector,
        Mixed,

        // Names the instrument builder uses
        Static = None,
        FullByExchange = Exchange,
        WithoutExchangeButWithSector = Sector,
        Full = None,

        // Names the instrument tree uses for its views
        Standard = Exchange,
        Chart = Sector,
        InstrumentList = Mixed
    }
}
