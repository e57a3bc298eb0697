namespace Dalneza.Mits2.Communication.Clients.Internal
{
    /// <summary>
    /// One collection of instrument groups, with the group shown when no other applies.
    /// </summary>
    public sealed class InstrumentGroupCollectionBaseData
    {
        public int CollectionId { get; set; }
        public string Name { get; set; }
        public int FallbackIndicesId { get; set; }
    }
}
