namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One instrument of an instrument group, in the group's display order.
    /// </summary>
    public sealed class InstrumentGroupEntryBaseData
    {
        public int IndicesId { get; set; }
        public int Uic { get; set; }
        public InstrumentTypes InstrumentType { get; set; }
        public int DisplayOrder { get; set; }
    }
}
