namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One instrument group (index) record; its instruments are InstrumentGroupEntryBaseData
    /// records with the same IndicesId.
    /// </summary>
    public sealed class InstrumentGroupBaseData
    {
        public int IndicesId { get; set; }
        public string Name { get; set; }
        public int Uic { get; set; }
        public int TradeRegionId { get; set; }
        public int CollectionId { get; set; }
    }
}
