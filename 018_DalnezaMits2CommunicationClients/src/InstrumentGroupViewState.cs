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
        Full = Mixed,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        Chart = 10,
        InstrumentList = 11,
        Standard = 12,
    }
}
